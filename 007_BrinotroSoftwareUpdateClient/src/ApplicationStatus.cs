using System;
using System.IO;
using System.Text;
using System.Xml;

namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// What the update checker remembers between runs: when it last checked for updates.
    /// </summary>
    public class ApplicationStatus
    {
        #region Members
        private DateTime _lastUpdateCheck = DateTime.MinValue;
        #endregion

        #region Defaults
        public static string DefaultStatusFile
        {
            get { return Path.Combine(CsuUtilities.DataDirectory, "Status.xml"); }
        }
        #endregion

        #region Properties
        /// <summary>
        /// Gets and sets the time of the last completed update check.
        /// </summary>
        public DateTime LastUpdateCheck
        {
            get { return _lastUpdateCheck; }
            set { _lastUpdateCheck = value; }
        }
        #endregion

        #region Serialization
        /// <summary>
        /// A missing file gives a new status; an unreadable one throws IOException or XmlException.
        /// </summary>
        public static ApplicationStatus ReadFromDefaultFile()
        {
            ApplicationStatus status = new ApplicationStatus();
            if (File.Exists(DefaultStatusFile))
            {
                using (XmlReader reader = XmlReader.Create(DefaultStatusFile))
                {
                    reader.MoveToContent();
                    if (reader.Name == "CSUStatus" && reader.GetAttribute("LastUpdateCheck") != null)
                        status._lastUpdateCheck = XmlConvert.ToDateTime(reader.GetAttribute("LastUpdateCheck"), XmlDateTimeSerializationMode.Local);
                }
            }
            return status;
        }

        /// <summary>
        /// Writes the status file, creating its folder first.
        /// </summary>
        public void WriteDefaultStatusFile()
        {
            Directory.CreateDirectory(Path.GetDirectoryName(DefaultStatusFile));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            using (XmlWriter writer = XmlWriter.Create(DefaultStatusFile, settings))
            {
                writer.WriteStartElement("CSUStatus");
                writer.WriteAttributeString("FileFormat", new Version(1, 0).ToString());
                writer.WriteAttributeString("LastUpdateCheck", XmlConvert.ToString(_lastUpdateCheck, XmlDateTimeSerializationMode.Local));
                writer.WriteEndElement();
            }
        }
        #endregion
    }
}
