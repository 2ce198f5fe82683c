using System.ComponentModel;
using Brinotro.SoftwareUpdate.Model;

namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// The method that will handle an update edition file event.
    /// </summary>
    public delegate void UpdateEditionFileEventHandler(object sender, UpdateEditionFileEventArgs e);

    /// <summary>
    /// Names the edition file; a handler sets Cancel to stop.
    /// </summary>
    public class UpdateEditionFileEventArgs : CancelEventArgs
    {
        private UpdateEditionFile _editionFile;

        public UpdateEditionFileEventArgs(UpdateEditionFile editionFile)
        {
            _editionFile = editionFile;
        }

        /// <summary>
        /// The edition file concerned.
        /// </summary>
        public UpdateEditionFile EditionFile
        {
            get { return _editionFile; }
        }
    }
}
