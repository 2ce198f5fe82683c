using System;
using System.Windows.Forms;

namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// The method that will handle a file in use event.
    /// </summary>
    public delegate void FileInUseEventHandler(object sender, FileInUseEventArgs e);

    /// <summary>
    /// Names the file in use and carries the user's answer: Abort, Retry or Ignore.
    /// </summary>
    public class FileInUseEventArgs : EventArgs
    {
        private string _fileName;
        private DialogResult _result;

        public FileInUseEventArgs(string fileName) : this(fileName, DialogResult.OK) { }

        public FileInUseEventArgs(string fileName, DialogResult result)
        {
            _fileName = fileName;
            _result = result;
        }

        /// <summary>
        /// The file that is in use.
        /// </summary>
        public string FileName
        {
            get { return _fileName; }
        }

        /// <summary>
        /// The user's answer; OK means the file is not in use.
        /// </summary>
        public DialogResult Result
        {
            get { return _result; }
            set { _result = value; }
        }
    }
}
