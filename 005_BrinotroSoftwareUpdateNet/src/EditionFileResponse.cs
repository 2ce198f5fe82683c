/*
 * Redeclares FileStream as public so callers can supply the stream that a download fills.
 */
using System.Net.Sockets;
using System.IO;

using Brinotro.SoftwareUpdate.Model;

namespace Brinotro.SoftwareUpdate.Net
{
	public class EditionFileResponse: FileProtocolResponse
	{
		public new Stream FileStream
		{
			get { return base.FileStream; }
			set { base.FileStream = value; }
		}
	}
}
