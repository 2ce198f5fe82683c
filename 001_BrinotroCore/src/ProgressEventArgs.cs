/*
 * Progress event data holding a current position, its maximum and a message, set once in the
 * constructor and exposed read-only.
 */
using System;

namespace Brinotro.Core
{
	public class ProgressEventArgs : EventArgs
	{
		private int _current;
		private int _maximum;
		private string _message;

		public ProgressEventArgs(int current, int maximum, string message)
		{
			_current = current;
			_maximum = maximum;
			_message = message;
		}

		public int Current
		{
			get { return _current; }
		}

		public int Maximum
		{
			get { return _maximum; }
		}

		public string Message
		{
			get { return _message; }
		}
	}
}
