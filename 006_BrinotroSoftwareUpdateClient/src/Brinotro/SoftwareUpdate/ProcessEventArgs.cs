using System;
using System.Diagnostics;

namespace Brinotro.SoftwareUpdate
{
    /// <summary>
    /// The method that will handle a process event.
    /// </summary>
    public delegate void ProcessEventHandler(object sender, ProcessEventArgs e);

    /// <summary>
    /// Names the process an update started.
    /// </summary>
    public class ProcessEventArgs : EventArgs
    {
        private Process _process;

        public ProcessEventArgs(Process process)
        {
            _process = process;
        }

        /// <summary>
        /// The process concerned.
        /// </summary>
        public Process Process
        {
            get { return _process; }
        }
    }
}
