using System;
using System.Net.Sockets;
using System.Text;
using System.Collections.Generic;
using System.Threading;

namespace Brinotro.SoftwareUpdate.Net
{
	/// <summary>
	/// Socket bytes are kept as a queue of chunks, so ReadLine and Read can be mixed on one stream.
	/// Only the first chunk can be partly consumed.
	/// </summary>
	public class NetworkReader
	{
		private Socket _socket;
		// Store the data that was read in byte buffers
		private LinkedList<byte[]> _buffers = new LinkedList<byte[]>();
		// Position in the current byte buffers where we are at. We don't have a
		// per-byte position or index mostly because we need to read lines of text
		private int _bufferOffset = -1;

		public NetworkReader(Socket socket)
		{
			if (socket == null)
			{
				throw new ArgumentNullException("socket");
			}
			_socket = socket;
		}

		/// <summary>
		/// False once the connection has been closed on this side, or by the peer with no data
		/// left to read.
		/// </summary>
		public bool IsConnected
		{
			// A socket that polls readable with nothing available has been closed by the peer.
			get { return _socket.Connected && !(_socket.Poll(0, SelectMode.SelectRead) && _socket.Available == 0); }
		}

		/// <summary>
		/// Wait until there is data in the input stream. A closed connection, or no data within
		/// the socket's receive timeout when one is set, ends the wait with an IOException.
		/// </summary>
		private void WaitForAvailableData()
		{
			int waited = 0;
			while (_socket.Available <= 0)
			{
				// ReceiveTimeout is in milliseconds and is checked in 10 ms steps. A 5000 ms
				// timeout fails after about 500 sleeps; 0 waits indefinitely.
				if (!IsConnected || (_socket.ReceiveTimeout > 0 && waited >= _socket.ReceiveTimeout))
					throw new System.IO.IOException("The connection was closed or timed out before the data arrived");
				// Wait just a little
				Thread.Sleep(10);
				waited += 10;
			}
		}

		/// <summary>
		/// Read the next available bytes from the network stream
		/// </summary>
		private void ReadNextBuffer()
		{
			// First, wait until there is data available for reading
			WaitForAvailableData();

			// Read in a buffer that is as large as the currently available data
			int bytesToRead = _socket.Available;
			// Caps a single Receive at 32768 bytes.
			if (bytesToRead > 32768)
			{
				// Not too big
				bytesToRead = 32768;
			}
			byte[] buffer = new byte[bytesToRead];
			byte[] trimmedBuffer;
			int bytesRead = _socket.Receive(buffer);
			// Trimmed so that chunk Length always equals the bytes actually received.
			if (bytesRead < buffer.Length)
			{
				// We didn't need the entire buffer, trim it!
				trimmedBuffer = new byte[bytesRead];
				Array.Copy(buffer, trimmedBuffer, bytesRead);
			}
			else
			{
				trimmedBuffer = buffer;
			}
			_buffers.AddLast(trimmedBuffer);
		}

		/// <summary>
		/// Reads a line of ascii-encoded data (terminated by a \n chracter)
		/// </summary>
		/// <returns></returns>
		public string ReadLine()
		{
			StringBuilder resultString = new StringBuilder();
			bool lineComplete = false;

			LinkedListNode<byte[]> currentBuffer = _buffers.First;
			
			// If there are no buffers yet, read in the next bytes from the input stream
			while(true)
			{
				if (currentBuffer == null)
				{
					// Nothing is available yet
					WaitForAvailableData();
					ReadNextBuffer();
					currentBuffer = _buffers.First;
					_bufferOffset = -1;
				}

				// Resumes just after the last consumed byte; -1 means start at index 0.
				int startPosition = _bufferOffset + 1;
				// Process the available data in all buffers
				for (int i = startPosition; i < currentBuffer.Value.Length; i ++)
				{
					_bufferOffset = i;
					if (currentBuffer.Value[i] == '\n')
					{
						lineComplete = true;
						break;
					}
				}
				// Decode the available bytes
				resultString.Append(Encoding.UTF8.GetChars(currentBuffer.Value, startPosition, _bufferOffset + 1 - startPosition - (lineComplete ? 1 : 0)));

				// If needed, remove the current buffer
				if (_bufferOffset == currentBuffer.Value.Length - 1)
				{
					// A fully consumed chunk is dropped, so the next chunk's offset restarts.
					_buffers.Remove(currentBuffer);
					_bufferOffset = -1;
				}

				if (lineComplete)
				{
					break;
				}
				else
				{
					currentBuffer = _buffers.First;
				}
			}

			return resultString.ToString();
		}

		public int Read(byte[] buffer)
		{
			return Read(buffer, 0);
		}

		public int Read(byte[] buffer, int startIndex)
		{
			return Read(buffer, startIndex, buffer.Length - startIndex);
		}

		public int Read(byte[] buffer, int startIndex, int length)
		{
			int numBytesCopied = 0;
			// A zero length returns 0 without touching the socket.
			if (length == 0)
			{
				return numBytesCopied;
			}

			LinkedListNode<byte[]> currentBuffer = _buffers.First;

			// Returns only bytes already buffered or already available and never waits for more. A
			// result may be shorter than length or 0, so callers must loop.
			while(currentBuffer != null || _socket.Available > 0)
			{
				// If there are no buffers yet, read in the next bytes from the input stream
				if (currentBuffer == null)
				{
					ReadNextBuffer();
					currentBuffer = _buffers.First;
					_bufferOffset = -1;					
				}

				int bytesToCopy = currentBuffer.Value.Length - (_bufferOffset + 1);
				if (bytesToCopy > length - numBytesCopied)
				{
					bytesToCopy = length - numBytesCopied;
				}
				// Copy all data to the destination buffer
				Array.Copy(currentBuffer.Value, _bufferOffset + 1, buffer, startIndex + numBytesCopied, bytesToCopy);
				_bufferOffset += bytesToCopy;
				numBytesCopied += bytesToCopy;

				// If all bytes were read, remove the buffer
				if (_bufferOffset + 1>= currentBuffer.Value.Length)
				{
					// Remove this buffer
					_buffers.Remove(currentBuffer);
					_bufferOffset = -1;
				}

				if (numBytesCopied == length)
				{
					break;
				}
				else
				{
					currentBuffer = _buffers.First;
				}
			}

			return numBytesCopied;
		}
	}
}
