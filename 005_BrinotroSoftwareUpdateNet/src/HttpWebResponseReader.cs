/*
 * Reads an HTTP response body on demand in chunks of up to 64 KB and queues them in a linked list
 * of byte arrays. ReadLine, the Read overloads and ReadToEnd all consume from that one queue,
 * sharing _bufferOffset. Calls can therefore be mixed, and each one continues exactly where the
 * previous one stopped. The response stream is fetched lazily on the first read.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Net;
using System.IO;

namespace Brinotro.SoftwareUpdate.Net
{
	public class HttpWebResponseReader : IDisposable
	{
		private const int _bufferSize = 1024 * 64;
		
		private HttpWebResponse _httpResponse;
		
		private LinkedList<byte[]> _buffers = new LinkedList<byte[]>();
		/// <summary>
		/// Index of the last consumed byte in _buffers.First; -1 means nothing in that buffer has
		/// been consumed yet.
		/// </summary>
		private int _bufferOffset = -1;
		private Stream _stream;

		public HttpWebResponseReader(HttpWebResponse httpResponse)
		{
			if (httpResponse == null)
				throw new ArgumentNullException("httpResponse");
			
			_httpResponse = httpResponse;
		}
		
		private Stream Stream
		{
			get
			{
				if (_stream == null) _stream = _httpResponse.GetResponseStream();
				return _stream;
			}
		}
		
		public HttpWebResponse Response
		{
			get { return _httpResponse; }
		}
		
		private void ReadNextBuffer()
		{
			byte[] newBuffer = new byte[_bufferSize];
			int readLen = Stream.Read(newBuffer, 0, newBuffer.Length);
			byte[] nextBuffer;
			// A short read is copied into an array of exact length so that Length marks where the
			// data ends. A zero-byte read adds nothing, and callers take the still-empty list as
			// end of stream.
			if (readLen < newBuffer.Length)
			{
				if (readLen > 0)
				{
					nextBuffer = new byte[readLen];
					Array.Copy(newBuffer, 0, nextBuffer, 0, readLen);
				}
				else
					nextBuffer = null;
			}
			else
				nextBuffer = newBuffer;
				
			if (nextBuffer != null)
				_buffers.AddLast(nextBuffer);
		}
		
		public string ReadToEnd()
		{
			// Bytes already buffered by ReadLine or Read come first, then the rest of the stream,
			// which stays open.
			MemoryStream data = new MemoryStream ();
			byte[] chunk = new byte[_bufferSize];
			int n;
			while ((n = Read (chunk)) > 0)
				data.Write (chunk, 0, n);
			// The stream is rewound before decoding, and StreamReader detects a byte-order mark or
			// otherwise decodes UTF-8.
			data.Position = 0;
			using (StreamReader reader = new StreamReader (data))
				return reader.ReadToEnd ();
		}

		public string ReadLine()
		{
			StringBuilder sb = new StringBuilder();
			
			LinkedListNode<byte[]> cbuf = _buffers.First;
			bool nlFound = false;
			
			while (true)
			{
				if (cbuf == null)
				{
					ReadNextBuffer ();
					cbuf = _buffers.First;
					// The list was empty, so the newly added buffer is the first one and starts
					// unread.
					_bufferOffset = -1;
					if (cbuf == null)
						break;
				}
				
				int nstart = _bufferOffset + 1;
				for (int n = nstart; n < cbuf.Value.Length; n++)
				{
					_bufferOffset = n;
					if (cbuf.Value[n] == '\n')
					{
						nlFound = true;
						break;
					}
				}
				// Decodes from nstart through the newline but leaves the '\n' out. Example: nstart
				// 0 and '\n' at index 4 give _bufferOffset 4 and a count of 4+1-0-1 = 4 bytes.
				sb.Append (Encoding.UTF8.GetChars(cbuf.Value, nstart, _bufferOffset + 1 - nstart - (nlFound ? 1 : 0)));
				// A buffer that has been fully consumed is dropped, so the next pass starts on the
				// following buffer at offset -1.
				if (_bufferOffset == cbuf.Value.Length - 1)
				{
					_buffers.Remove (cbuf);
					_bufferOffset = -1;
				}
				
				if (nlFound)
					break;
					
				cbuf = _buffers.First;
			}
			// At end of stream this returns whatever was gathered, which may be an empty string.
			return sb.ToString();
		}
		
		public int Read (byte[] buffer)
		{
			return Read(buffer, 0);
		}
		
		public int Read (byte[] buffer, int startIndex)
		{
			return Read(buffer, startIndex, buffer.Length - startIndex);
		}
		
		/// <summary>
		/// Copies until length bytes are delivered, pulling more chunks as needed. It returns fewer
		/// than length only when the stream is exhausted.
		/// </summary>
		public int Read (byte[] buffer, int startIndex, int length)
		{
			int count = 0;
			
			if (length == 0)
				return count;
				
			LinkedListNode<byte[]> cbuf = _buffers.First;
			while (count < length)
			{
				if (cbuf == null)
				{
					ReadNextBuffer ();
					cbuf = _buffers.First;
					_bufferOffset = -1;
					if (cbuf == null)
						break;
				}
				
				// Bytes left in the current buffer, capped by what is still wanted. Example:
				// offset 9 in a 20-byte buffer leaves 10; if only 4 are wanted, 4 are copied and
				// the offset becomes 13.
				int ln = cbuf.Value.Length - (_bufferOffset + 1);
				if (ln > length - count) ln = length - count;
				Array.Copy (cbuf.Value, _bufferOffset + 1, buffer, startIndex + count, ln);
				_bufferOffset += ln;
				count += ln;
				
				if (_bufferOffset + 1 >= cbuf.Value.Length)
				{
					_buffers.Remove (cbuf);
					_bufferOffset = -1;
				}
								
				if (count == length)
					break;
				cbuf = _buffers.First;
			}
			return count;
		}

		public void Dispose ()
		{
		}
	}
}
