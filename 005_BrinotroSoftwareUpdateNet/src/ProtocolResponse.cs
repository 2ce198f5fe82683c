/*
 * Base for protocol replies, holding an error code, an error message and a list of positional
 * string attributes. Replies are read either from an HTTP response, where headers carry the result
 * and the first body line carries the attributes, or from a network line of the form "OK attrs" or
 * "ERROR code message". WriteToStream produces that same line form. Subclasses call
 * SetMinAttributeCount so that their indexed properties stay in range.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;

namespace Brinotro.SoftwareUpdate.Net
{
	public abstract class ProtocolResponse
	{
		private string _errorMessage = "";
		private ProtocolError _error;
		private List<string> _attributes = new List<string>();
		
		/// <summary>
		/// Only pads with empty strings; it never removes attributes.
		/// </summary>
		protected void SetMinAttributeCount (int count)
		{
			while (_attributes.Count < count)
				_attributes.Add ("");
		}
		
		protected List<string> Attributes
		{
			get { return _attributes; }
		}
		
		public ProtocolError Error
		{
			get { return _error; }
			set { _error = value; }
		}
		
		public string ErrorMessage
		{
			get { return _errorMessage; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("ErrorMessage");
				_errorMessage = value;
			}
		}
		
		public bool IsError
		{
			get { return _error != ProtocolError.NoError; }
		}
		
		public bool IsSuccess
		{
			get { return !IsError; }
		}
		
		public virtual void ReadFromHttpResponse (HttpWebResponseReader reader, Version protocolVersion)
		{
			// Any other content type leaves the response unchanged.
			if (reader.Response.ContentType == "text/csu-response")
			{
				// Read headers
				try {
					_error = (ProtocolError) Enum.Parse (typeof(ProtocolError), reader.Response.GetResponseHeader ("X-Csu-Result-Code"));
				} catch {
					_error = ProtocolError.ProtocolError;
					_errorMessage = "Invalid result";
				}
				
				// For any error, this also replaces the "Invalid result" text set just above with
				// the header value.
				if (_error != ProtocolError.NoError)
					_errorMessage = reader.Response.GetResponseHeader ("X-Csu-Error-Message");
				
				if (IsError) return;
				
				string line = reader.ReadLine ();
				
				// Read attributes
				List<string> attributes = new List<string> ();
				if (line.Length > 0)
					attributes.AddRange (ProtocolHelper.DecodeAttributeLine (line));
				
				// Received values overwrite attributes by position and extra ones are appended.
				// Positions beyond the received count keep their previous values, such as the
				// padding.
				for (int n=0; n<attributes.Count; n++) {
					if (Attributes.Count > n)
						Attributes [n] = attributes [n];
					else
						Attributes.Add (attributes [n]);
				}
			}
		}
		
		public virtual void ReadFromNetwork (NetworkReader reader, Version protocolVersion)
		{
			string res = reader.ReadLine ();
			string line;
			
			// The word before the first space is the status. The rest, starting with that space,
			// is decoded as attributes; for example "ERROR Timeout x" gives the status "ERROR".
			if (res.Contains (" "))
				line = res.Substring (0, res.IndexOf (' '));
			else
				line = res;

			List<string> attributes = new List<string> ();
			if (res.Length > line.Length)
				attributes.AddRange (ProtocolHelper.DecodeAttributeLine (res.Substring (line.Length)));
			
			switch (line) {
				case "OK":
					for (int n=0; n<attributes.Count; n++) {
						if (Attributes.Count > n)
							Attributes [n] = attributes [n];
						else
							Attributes.Add (attributes [n]);
					}
					break;
				case "ERROR":
					if (attributes.Count > 0) {
						try {
							_error = (ProtocolError) Enum.Parse (typeof(ProtocolError), attributes [0]);
						} catch (ArgumentException) {
							_error = ProtocolError.ProtocolError;
							_errorMessage = "Unknown error code: " + attributes [0];
						}
					}
					// A second attribute overrides the message, including the "Unknown error code"
					// text.
					if (attributes.Count > 1)
						_errorMessage = attributes [1];
					break;
				default:
					_error = ProtocolError.ProtocolError;
					_errorMessage = "Unknown response type: " + line;
					break;
			}
		}
		
		public virtual void WriteToStream (NetworkStream stream, Version protocolVersion)
		{
			// Lines end with a single LF. The writer is flushed but not disposed, because
			// disposing it would close the network stream.
			StreamWriter sw = new StreamWriter (stream);
			sw.NewLine = "\n";
			
			if (IsError) {
				// The message is left out when it is empty, matching the optional second attribute
				// that ReadFromNetwork accepts.
				sw.Write ("ERROR " + ProtocolHelper.EncodeAttribute (_error.ToString ()) + (_errorMessage != "" ? " " + ProtocolHelper.EncodeAttribute (_errorMessage) : ""));
			} else {
				sw.Write ("OK");
				foreach (string att in Attributes)
					sw.Write (" " + ProtocolHelper.EncodeAttribute (att));
			}
			sw.WriteLine ();
			sw.Flush ();
		}
	}
}
