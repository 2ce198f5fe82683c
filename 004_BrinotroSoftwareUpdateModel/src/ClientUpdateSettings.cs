/*
 * Pairs one project's settings with the settings of its client applications. ApplicationSettings
 * returns the list itself, so callers add entries to it directly; the project settings are fixed
 * at construction.
 */
using System.Collections.Generic;

namespace Brinotro.SoftwareUpdate.Model
{
    public class ClientUpdateSettings
    {
        private ClientUpdateProjectSettings _projectSettings;
        private List<ClientUpdateApplicationSettings> _applicationSettings = new List<ClientUpdateApplicationSettings>();

        public ClientUpdateSettings(ClientUpdateProjectSettings projectSettings)
        {
            _projectSettings = projectSettings;
        }

        public ClientUpdateProjectSettings ProjectSettings { get { return _projectSettings; } }

        public List<ClientUpdateApplicationSettings> ApplicationSettings { get { return _applicationSettings; } } 
    }
}
