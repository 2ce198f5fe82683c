/*
 * Plain holder for a client update project's name, update server and edition file name; each
 * property reads or writes its field directly, with no checks.
 */
namespace Brinotro.SoftwareUpdate.Model
{
    public class ClientUpdateProjectSettings
    {
        private string _projectName = "";
        private string _updateServer = "";
        /// <summary>
        /// Defaults to Edition.txt, while the other two fields start empty.
        /// </summary>
        private string _editionFile = "Edition.txt";

        public string ProjectName
        {
            get { return _projectName; }
            set { _projectName = value; }
        }

        public string UpdateServer
        {
            get { return _updateServer; }
            set { _updateServer = value; }
        }

        public string EditionFile
        {
            get { return _editionFile; }
            set { _editionFile = value; }
        }
    }
}
