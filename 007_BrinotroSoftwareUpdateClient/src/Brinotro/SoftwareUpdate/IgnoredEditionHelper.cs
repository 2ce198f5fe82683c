/*
 * Stores the ignored editions as one Edition element per entry under an IgnoredEditions root, with
 * each field held as a string attribute. GetIgnoredEditionList parses the file into new
 * UpdateEditionInfo objects, and SetIgnoredEditionList rewrites the whole file from the list it is
 * given. Callers therefore read the list, change it, then write all of it back. Both methods must
 * use the same attribute names and date mode for an entry to survive the round trip.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using Brinotro.SoftwareUpdate.Model;
using Brinotro.SoftwareUpdate.Net;

namespace Brinotro.SoftwareUpdate
{
    /// <summary>
    /// Keeps the editions the user chose to ignore, in IgnoredEditions.xml beside the other CSU
    /// files.
    /// </summary>
    public static class IgnoredEditionHelper
    {
        public static string IgnoredEditionFile
        {
            get { return Path.Combine(CsuUtilities.DataDirectory, "IgnoredEditions.xml"); }
        }

        public static List<UpdateEditionInfo> GetIgnoredEditionList()
        {
            List<UpdateEditionInfo> editions = new List<UpdateEditionInfo>();
            // A missing file means nothing is ignored yet, so an empty list is returned rather
            // than an error.
            if (!File.Exists(IgnoredEditionFile))
                return editions;

            XmlDocument document = new XmlDocument();
            document.Load(IgnoredEditionFile);
            // Only Edition elements directly under the IgnoredEditions root are read; other
            // elements are skipped.
            foreach (XmlElement element in document.SelectNodes("/IgnoredEditions/Edition"))
            {
                UpdateEditionInfo edition = new UpdateEditionInfo();
                // A missing or malformed attribute makes this parse, or those below, throw, so one
                // bad entry fails the whole load.
                edition.Guid = new Guid(element.GetAttribute("Guid"));
                edition.Title = element.GetAttribute("Title");
                edition.Version = new Version(element.GetAttribute("Version"));
                // Unspecified mode on both read and write keeps the stored date as written, with
                // no local-time conversion.
                edition.Date = XmlConvert.ToDateTime(element.GetAttribute("Date"), XmlDateTimeSerializationMode.Unspecified);
                edition.DateDisplayFormat = element.GetAttribute("DateDisplayFormat");
                edition.VersionCheckType = (VersionCheckType)Enum.Parse(typeof(VersionCheckType), element.GetAttribute("VersionCheckType"));
                editions.Add(edition);
            }
            return editions;
        }

        public static void SetIgnoredEditionList(List<UpdateEditionInfo> editions)
        {
            // The data folder may not exist yet; CreateDirectory does nothing when it already
            // does.
            Directory.CreateDirectory(Path.GetDirectoryName(IgnoredEditionFile));
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            // XmlWriter.Create replaces any existing file, so entries left out of the list are
            // dropped from it.
            using (XmlWriter writer = XmlWriter.Create(IgnoredEditionFile, settings))
            {
                writer.WriteStartElement("IgnoredEditions");
                foreach (UpdateEditionInfo edition in editions)
                {
                    writer.WriteStartElement("Edition");
                    writer.WriteAttributeString("Guid", edition.Guid.ToString());
                    writer.WriteAttributeString("Title", edition.Title);
                    writer.WriteAttributeString("Version", edition.Version.ToString());
                    writer.WriteAttributeString("Date", XmlConvert.ToString(edition.Date, XmlDateTimeSerializationMode.Unspecified));
                    writer.WriteAttributeString("DateDisplayFormat", edition.DateDisplayFormat);
                    writer.WriteAttributeString("VersionCheckType", edition.VersionCheckType.ToString());
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();
            }
        }
    }
}
