/*
 * Provides the file-transfer layer for responses whose body is a raw byte payload following the
 * attributes. FileStream must be assigned before a read; the read truncates it and fills it with
 * the announced number of bytes, raising DownloadProgress after each chunk. A write sends the base
 * response with the stream's length, then copies the stream from its current position.
 * ResponseProgressEventArgs carries each progress report.
 */
using System;

using System.Net.Sockets;
using System.IO;

namespace Brinotro.SoftwareUpdate.Net
{
	public class ResponseProgressEventArgs: EventArgs
	{
		private long _totalBytesToReceive;
		private long _bytesReceived;

		public ResponseProgressEventArgs(long bytesReceived, long totalBytesToReceive): base()
		{
			_bytesReceived = bytesReceived;
			_totalBytesToReceive = totalBytesToReceive;
		}

		public long BytesReceived
		{
			get { return _bytesReceived; }
		}

		public long TotalBytesToReceive
		{
			get { return _totalBytesToReceive; }
		}

		public int PercentComplete
		{
			// This is an integer percentage: for example, 50 of 200 bytes gives 25. A total of
			// zero or less reports 100 so that no division by zero occurs.
			get { return (int)(_totalBytesToReceive > 0 ? _bytesReceived * 100 / _totalBytesToReceive : 100); }
		}
	}

	public abstract class FileProtocolResponse: ProtocolResponse
	{
		public FileProtocolResponse(): base()
		{
			SetMinAttributeCount(1);
		}

		/// <summary>
		/// It must be set, writable and seekable before any read, because the reads call Seek and
		/// SetLength on it.
		/// </summary>
		private Stream _fileStream;
		protected Stream FileStream
		{
			get { return _fileStream; }
			set { _fileStream = value; }
		}

		/// <summary>
		/// Raised after every chunk is read, with the cumulative byte count and the announced
		/// total.
		/// </summary>
		public event ResponseProgressEventHandler DownloadProgress;
		public void OnDownloadProgress(ResponseProgressEventArgs e)
		{
			if (DownloadProgress != null)
			{
				DownloadProgress(this, e);
			}
		}

		public override void ReadFromHttpResponse(HttpWebResponseReader reader, Version protocolVersion)
		{
			base.ReadFromHttpResponse(reader, protocolVersion);
			if (IsError)
			{
				return;
			}

			long receivedFileSize;
			// A csu-response body announces its payload size in the first attribute, while other
			// content types use the HTTP Content-Length. When that length is unknown (-1), the
			// loop reads nothing.
			if (reader.Response.ContentType == "text/csu-response")
			{
				receivedFileSize = Convert.ToInt32(Attributes[0]);
			}
			else
			{
				receivedFileSize = reader.Response.ContentLength;
			}

			// Write the remainding of the input stream to a temporary
			// file on disk
			_fileStream.Seek(0, SeekOrigin.Begin);
			// Truncating first drops any earlier content, so the stream ends up holding only this
			// payload.
			_fileStream.SetLength(0);
			long bytesProcessed = 0L;
			byte[] buffer = new byte[65536];
			int bytesRead;
			while (bytesProcessed < receivedFileSize)
			{
				// Read all available in the stream
				int bytesToRead = buffer.Length;
				if (receivedFileSize - bytesProcessed < bytesToRead)
				{
					// The last chunk is capped at the remaining size so that nothing past the
					// payload is consumed. For example, 100000 bytes are read as 65536 and then
					// 34464.
					bytesToRead = (int)(receivedFileSize - bytesProcessed);
				}
				bytesRead = reader.Read(buffer, 0, bytesToRead);
				// Over HTTP, a read that returns nothing means the body ended before the announced
				// size.
				if (bytesRead <= 0)
				{
					Error = ProtocolError.ProtocolError;
					ErrorMessage = "Unexpected end of response data";
					break;
				}
				bytesProcessed += bytesRead;
				if (bytesRead > 0)
				{
					_fileStream.Write(buffer, 0, bytesRead);
				}
				OnDownloadProgress(new ResponseProgressEventArgs(bytesProcessed, receivedFileSize));
			}
			_fileStream.Flush();
		}
		public override void ReadFromNetwork(NetworkReader reader, Version protocolVersion)
		{
			base.ReadFromNetwork(reader, protocolVersion);
			if (IsError)
			{
				return;
			}

			if (Attributes.Count < 1)
			{
				Error = ProtocolError.ProtocolError;
				ErrorMessage = "Invalid number of response attributes";
				return;
			}
			long receivedFileSize;
			try
			{
				receivedFileSize = Convert.ToInt64(Attributes[0]);
			}
			catch (FormatException)
			{
				Error = ProtocolError.ProtocolError;
				ErrorMessage = "Data length is not a valid integer value";
				return;
			}

			// Write the remainding of the input stream to a temporary
			// file on disk
			_fileStream.Seek(0, SeekOrigin.Begin);
			_fileStream.SetLength(0);
			long bytesProcessed = 0L;
			byte[] buffer = new byte[8192];
			int bytesRead;
			// When NetworkReader.Read returns zero while the connection is still open, this loop
			// immediately reads again until data arrives.
			while (bytesProcessed < receivedFileSize)
			{
				// Read all available in the stream
				int bytesToRead = buffer.Length;
				if (receivedFileSize - bytesProcessed < bytesToRead)
				{
					bytesToRead = (int)(receivedFileSize - bytesProcessed);
				}
				bytesRead = reader.Read(buffer, 0, bytesToRead);
				// A zero read only means no data yet, unless the connection has been closed.
				if (bytesRead == 0 && !reader.IsConnected)
				{
					Error = ProtocolError.ProtocolError;
					ErrorMessage = "Unexpected end of response data";
					break;
				}
				bytesProcessed += bytesRead;
				if (bytesRead > 0)
				{
					_fileStream.Write(buffer, 0, bytesRead);
				}
				OnDownloadProgress(new ResponseProgressEventArgs(bytesProcessed, receivedFileSize));
			}
			_fileStream.Flush();
		}

		public override void WriteToStream(NetworkStream stream, Version protocolVersion)
		{
			if (! IsError)
			{
				// The length is recorded only for non-error responses, and those are the only ones
				// whose payload is sent below.
				Attributes[0] = _fileStream.Length.ToString();
			}
			base.WriteToStream(stream, protocolVersion);
			if (IsError)
			{
				return;
			}

			byte[] buffer = new byte [8192];
			int bytesRead = 0;
			// Copying starts at the current position, so the stream must be rewound first;
			// EditionDetailsResponse does this before its base call.
			while (_fileStream.Position < _fileStream.Length)
			{
				bytesRead = _fileStream.Read(buffer, 0, buffer.Length);
				if (bytesRead > 0)
				{
					stream.Write(buffer, 0, bytesRead);
				}
			}
			stream.Flush();
		}
	}
}
