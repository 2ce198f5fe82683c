/*
 * Event delegate and arguments that carry the Exception behind a connection failure to
 * subscribers.
 */
using System;

namespace Brinotro.SoftwareUpdate.Model
{
	public delegate void ConnectionErrorEventHandler(object sender, ConnectionErrorEventArgs e);

	public class ConnectionErrorEventArgs : EventArgs
	{
		private Exception _exception;

		public ConnectionErrorEventArgs(Exception exception)
		{
			_exception = exception;
		}

		public Exception Exception
		{
			get { return _exception; }
		}
	}
}
