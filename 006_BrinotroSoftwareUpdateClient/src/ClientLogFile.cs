using System;
using System.IO;
using System.Text;

namespace Brinotro.SoftwareUpdate.Client
{
	/// <summary>
	/// A text log that the checker and the installer append to at the same time. Each line is
	/// written and flushed on its own, so two processes and several threads can share the file.
	/// </summary>
	public class ClientLogFile
	{
		private string _fileName;
		private bool _addTimestampByDefault;
		private readonly object _lock = new object();

		/// <summary>
		/// Gets and sets whether LogLine(line) starts the line with the time.
		/// </summary>
		public bool AddTimestampByDefault
		{
			get { return _addTimestampByDefault; }
			set { _addTimestampByDefault = value; }
		}

		/// <summary>
		/// Sets the file lines are appended to; it is created when missing. Its folder must exist.
		/// </summary>
		public void Open(string fileName)
		{
			_fileName = fileName;
			Write(null, FileMode.Append);
		}

		public void LogLine(string line)
		{
			LogLine(line, _addTimestampByDefault);
		}

		/// <summary>
		/// Appends a line, starting it with the time when addTimestamp is true.
		/// </summary>
		public void LogLine(string line, bool addTimestamp)
		{
			Write((addTimestamp ? DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " " : "") + line + Environment.NewLine, FileMode.Append);
		}

		/// <summary>
		/// Empties the log.
		/// </summary>
		public void ClearLog()
		{
			Write(null, FileMode.Create);
		}

		private void Write(string text, FileMode mode)
		{
			lock (_lock)
			{
				using (FileStream stream = new FileStream(_fileName, mode, FileAccess.Write, FileShare.ReadWrite | FileShare.Delete))
				{
					if (text != null)
					{
						byte[] bytes = Encoding.UTF8.GetBytes(text);
						stream.Write(bytes, 0, bytes.Length);
					}
				}
			}
		}
	}
}
