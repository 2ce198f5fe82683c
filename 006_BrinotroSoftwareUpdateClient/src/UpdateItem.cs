using Brinotro.SoftwareUpdate.Model;
using Brinotro.SoftwareUpdate.Net;

namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// Contains data to describe an update that is available to be installed.
    /// </summary>
    public class UpdateItem
    {
        /// <summary>
        /// All three values are set only by the constructor and exposed read-only, so an item keeps
        /// the settings and edition it was created with.
        /// </summary>
        private ClientUpdateProjectSettings _projectSettings;
        private ClientUpdateApplicationSettings _applicationSettings;
        private UpdateEditionInfo _availableEdition;

        /// <summary>
        /// Contains the project settings.
        /// </summary>
        public ClientUpdateProjectSettings ProjectSettings
        {
            get { return _projectSettings; }
        }

        /// <summary>
        /// Contains the applicastion settings.
        /// </summary>
        public ClientUpdateApplicationSettings ApplicationSettings
        {
            get { return _applicationSettings; }
        }

        /// <summary>
        /// Contains the available edition information.
        /// </summary>
        public UpdateEditionInfo AvailableEdition
        {
            get { return _availableEdition; }
        }
        
        /// <summary>
        /// Initializes a new instance of the UpdateItem class.
        /// </summary>
        /// <param name="projectSettings">The project settings.</param>
        /// <param name="applicationSettings">The applicastion settings.</param>
        /// <param name="availableEdition">The available edition information.</param>
        public UpdateItem(ClientUpdateProjectSettings projectSettings, ClientUpdateApplicationSettings applicationSettings,
            UpdateEditionInfo availableEdition)
        {
            // No argument is checked here, so a null argument leaves the matching property null.
            this._projectSettings = projectSettings;
            this._applicationSettings = applicationSettings;
            this._availableEdition = availableEdition;
        }
    }
}
