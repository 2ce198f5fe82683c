/*
 * Gives typed access to three positional attributes of a greeting reply: the protocol version, the
 * server version and the session mode, all stored as strings in the base class's attribute list.
 */
using System;

namespace Brinotro.SoftwareUpdate.Net
{
	public class ClientGreetingResponse: ProtocolResponse
	{
		public ClientGreetingResponse()
		{
			// protocol version + server version + mode
			SetMinAttributeCount (3);
		}
		
		public Version ProtocolVersion {
			get { return new Version (Attributes [0]); }
			set { Attributes [0] = value.ToString (); }
		}
		
		public Version ServerVersion {
			get { return new Version (Attributes [1]); }
			set { Attributes [1] = value.ToString (); }
		}
		
		public SessionMode Mode {
			get {
				// The match is case-insensitive, so "test" or "TEST" give Test, and any other
				// text, including the empty padding value, gives Standard.
				if (string.Compare ("Test", Attributes[2], StringComparison.OrdinalIgnoreCase) == 0)
					return SessionMode.Test;
				else
					return SessionMode.Standard;
			}
			set {
				switch (value) {
					case SessionMode.Test: Attributes[2] = "Test"; break;
					default: Attributes[2] = "Standard"; break;
				}
			}
		}
	}
}
