/*
 * Event delegate and arguments reporting bytes received against the expected total, with a derived
 * percentage.
 */
using System;

namespace Brinotro.SoftwareUpdate.Model
{
	public delegate void ConnectionProgressEventHandler(object sender, ConnectionProgressEventArgs e);

	public class ConnectionProgressEventArgs : EventArgs
	{
		private long _totalBytesToReceive;
		private long _bytesReceived;

		public ConnectionProgressEventArgs(long bytesReceived, long totalBytesToReceive)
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
			// Multiplies before dividing in long arithmetic so integer division keeps precision:
			// 512 of 2048 gives 51200 / 2048 = 25. A total of zero or less reports 100.
			get { return (int)(_totalBytesToReceive > 0 ? (_bytesReceived * 100 / _totalBytesToReceive) : 100); }
		}
	}
}
