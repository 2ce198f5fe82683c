/*
 * Holds one exception's source, target method name, message and stack trace together with a user's
 * description and system information, and writes them to or reads them back from an XML document
 * whose root element is BrinotroErrorReport. Save writes the user description first, then the
 * Exception section, then lets SystemInformation.WriteXml add its own section before closing the
 * root. Load walks every node and picks elements by name, handing the Exception element to
 * LoadException and the SystemInformation element to SystemInformation.ReadXml. The file-name
 * overloads open and close the file around the stream overloads, which leave the stream open.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.IO.Compression;

namespace Brinotro.Core.Applications
{
	#region ExceptionReport

    /// <summary>
    /// Error information, with the user's description and system information, that can be
    /// saved to and loaded from an XML error report.
    /// </summary>
	public class ExceptionReport
	{
		/// <summary>
		/// Created up front because Load and LoadException fill this object in place instead of
		/// replacing it.
		/// </summary>
		private ExceptionInfo _exceptionInfo = new ExceptionInfo();
		private string _userDescription = "";
		/// <summary>
		/// Must exist before Load runs, since loading calls ReadXml on this instance.
		/// </summary>
		private SystemInformation _systemInformation = new SystemInformation();
		
		public ExceptionReport()
		{

		}

		public ExceptionReport(Exception exception)
		{
			_exceptionInfo = new ExceptionInfo(exception);
		}

 
		public string UserDescription
		{
			get { return _userDescription; }
			set { _userDescription = value; }
		}

		public SystemInformation SystemInformation
		{
			get { return _systemInformation; }
			set { _systemInformation = value; }
		}

		public ExceptionInfo Exception
		{
			get { return _exceptionInfo; }
		}

        #region Save & Load
		public void Load(string filename)
		{
			FileStream filestream = File.OpenRead(filename);
			try
			{
				Load(filestream);
			}
			finally
			{
				// Closing in finally releases the file even when parsing throws.
				filestream.Close();
			}
		}

		public void Load(Stream stream)
		{
			XmlReader reader = XmlReader.Create(stream);
			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						if(reader.Name=="UserDescription")
						{
							// ReadString collects the element's text, including CDATA content,
							// which is how Save writes it.
							_userDescription= reader.ReadString();
						}
						else if(reader.Name=="SystemInformation")
						{
							_systemInformation.ReadXml(reader);
						}
						else if(reader.Name=="Exception")
						{
							LoadException(reader);
						}
						break;

					case XmlNodeType.EndElement:
						if(reader.Name=="BrinotroErrorReport")
						{
							// Once the root element closes, the stream is positioned at its end.
							stream.Seek(0, SeekOrigin.End);
						}
					break;
				}

			}


		}

		private void LoadException(XmlReader reader)
		{
			// An empty element has no end tag, so reading on would run past it into the rest of
			// the document looking for an Exception end tag.
			if(reader.IsEmptyElement)
				return;

			while(reader.Read())
			{

				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						if(reader.Name=="Source")
						{
							_exceptionInfo.Source=reader.ReadString();
						}
						else if(reader.Name=="Target")
						{
							_exceptionInfo.Target=reader.ReadString();
						}
						else if(reader.Name=="Message")
						{
							_exceptionInfo.Message=reader.ReadString();
						}
						else if(reader.Name=="StackTrace")
						{
							// XML readers hand back line breaks as a single \n, so this restores
							// \r\n; a \r\n that is already present is kept as one. For example
							// "a\nb" becomes "a\r\nb", and "a\r\nb" passes through "a\r\r\nb" and
							// ends as "a\r\nb".
							_exceptionInfo.StackTrace = reader.ReadString().Replace("\n", "\r\n").Replace("\r\r\n", "\r\n");
						}

						break;

					case XmlNodeType.EndElement:
						if(reader.Name=="Exception")
						{
							// Stopping at this end tag leaves the reader for Load to carry on with
							// the next element.
							return;
						}
						break;
				}
			}
		}

		public void Save(string filename)
		{
			// File.Create overwrites any existing report of the same name.
			FileStream filestream = File.Create(filename);
			try
			{
				Save(filestream);
			}
			finally
			{
				filestream.Close();
			}
		}

		public void Save(Stream stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			// The caller keeps ownership of the stream; closing the writer in finally leaves it
			// open.
			settings.CloseOutput = false;
			settings.Encoding = Encoding.UTF8;
			settings.Indent = true;
			settings.NewLineOnAttributes = true;
			XmlWriter writer = XmlWriter.Create(stream, settings);
			try
			{
				writer.WriteStartElement("BrinotroErrorReport");

				writer.WriteStartElement("UserDescription");
				// Written as CDATA so that Load can read the text back with ReadString.
				writer.WriteCData(_userDescription);
				writer.WriteEndElement();

				writer.WriteStartElement("Exception");
				writer.WriteStartElement("Source");
				writer.WriteCData(_exceptionInfo.Source);
				writer.WriteEndElement();
				writer.WriteStartElement("Target");
				writer.WriteCData(_exceptionInfo.Target);
				writer.WriteEndElement();
				writer.WriteStartElement("Message");
				writer.WriteCData(_exceptionInfo.Message);
				writer.WriteEndElement();
				writer.WriteStartElement("StackTrace");
				writer.WriteCData(_exceptionInfo.StackTrace);
				writer.WriteEndElement(); //StackTrace
				writer.WriteEndElement(); //Exception
 
				_systemInformation.WriteXml(writer);
				writer.WriteEndElement();
			}
			finally
			{
				writer.Flush();
				writer.Close();
			}
		}
        #endregion
    }
    #endregion

    #region ExceptionInfo

    /// <summary>
    /// Exception information to include in the exception report that is included with an ExceptionReport.
    /// </summary>
    public class ExceptionInfo
    {
        private string _source = "";
        private string _target = "";
        private string _stackTrace = "";
        private string _message = "";

        public ExceptionInfo()
        {

        }

        /// <summary>
        /// Only this exception's own fields are copied; inner exceptions are not captured.
        /// </summary>
        public ExceptionInfo(Exception e)
        {
            _source = e.Source;
            // TargetSite is null for an exception that was never thrown; the target stays empty.
            _target = e.TargetSite != null ? e.TargetSite.Name : "";
            _message = e.Message;
            _stackTrace = e.StackTrace;
        }

        public string Source
        {
            get { return _source; }
            set { _source = value; }
        }

        public string Target
        {
            get { return _target; }
            set { _target = value; }
        }

        public string Message
        {
            get { return _message; }
            set { _message = value; }
        }

        public string StackTrace
        {
            get { return _stackTrace; }
            set { _stackTrace = value; }
        }

    }
    #endregion
}
