using System.ComponentModel;

namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// The method that will handle a progress event.
    /// </summary>
    public delegate void ProgressEventHandler(object sender, ProgressEventArgs e);

    /// <summary>
    /// Bytes done of a total; a handler sets Cancel to stop the transfer.
    /// </summary>
    public class ProgressEventArgs : CancelEventArgs
    {
        private long _bytesReceived;
        private long _totalBytesToReceive;

        public ProgressEventArgs(long bytesReceived, long totalBytesToReceive)
        {
            _bytesReceived = bytesReceived;
            _totalBytesToReceive = totalBytesToReceive;
        }

        /// <summary>
        /// The bytes received so far.
        /// </summary>
        public long BytesReceived
        {
            get { return _bytesReceived; }
        }

        /// <summary>
        /// The bytes to receive in all.
        /// </summary>
        public long TotalBytesToReceive
        {
            get { return _totalBytesToReceive; }
        }
    }
}
