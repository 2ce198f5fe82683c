/*
 * Transfers an UpdateProjectEdition as a serialized byte payload. Reading hands the base class a
 * fresh MemoryStream to fill, rewinds it and deserializes the edition, and the using block
 * disposes the buffer even on the early error return. Writing serializes the edition into a
 * buffer, records its length in the first attribute and lets the base class send it.
 */
using System;
using System.Net.Sockets;
using System.IO;

using Brinotro.SoftwareUpdate.Model;

namespace Brinotro.SoftwareUpdate.Net
{
	public class EditionDetailsResponse: FileProtocolResponse
	{
		private UpdateProjectEdition _edition;
		public UpdateProjectEdition Edition
		{
			get { return _edition; }
			set { _edition = value; }
		}

		public override void ReadFromHttpResponse(HttpWebResponseReader reader, Version protocolVersion)
		{
			using (FileStream = new MemoryStream())
			{
				base.ReadFromHttpResponse(reader, protocolVersion);
				if (IsError)
				{
					return;
				}

				// Reset the file stream
				FileStream.Seek(0, SeekOrigin.Begin);
				_edition = UpdateEditionSerializer.LoadFromStream(FileStream);
			}
		}

		public override void ReadFromNetwork(NetworkReader reader, Version protocolVersion)
		{
			using (FileStream = new MemoryStream())
			{
				base.ReadFromNetwork(reader, protocolVersion);
				if (IsError)
				{
					return;
				}

				// Reset the file stream
				FileStream.Seek(0, SeekOrigin.Begin);
				_edition = UpdateEditionSerializer.LoadFromStream(FileStream);
			}
		}

		public override void WriteToStream(NetworkStream stream, Version protocolVersion)
		{
			FileStream = new MemoryStream();
			try
			{
				UpdateEditionSerializer.SaveToStream(_edition, FileStream);
				// Rewinding matters because the base writer copies from the current position to
				// the end; without it, no payload bytes would be sent.
				FileStream.Seek(0, SeekOrigin.Begin);
				Attributes[0] = FileStream.Length.ToString();
				base.WriteToStream(stream, protocolVersion);
			}
			finally
			{
				FileStream.Close();
			}
		}
	}
}
