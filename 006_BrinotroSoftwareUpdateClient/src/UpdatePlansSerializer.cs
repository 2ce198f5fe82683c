/*
 * Writes a sequence of application update plans as an XML document and reads such a document back
 * into a linked list. Saving passes from file to stream to XmlWriter, and loading from file to
 * stream to XmlReader, with each layer opening and disposing its own resource. The root element
 * carries a format version, which loading parses and hands to ApplicationUpdatePlan.CreateFromXml
 * for each Application element. File plans are written in list order, starting at FirstFile.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// Provides method that serialize an instance of <see cref="LinkedList{T}"/> to an XML stream and
    /// deserialize from an xml strean
    /// </summary>
    public class UpdatePlansSerializer
    {
        public static void SaveToFile(string fileName, IEnumerable<ApplicationUpdatePlan> updatePlans) {
            // OpenOrCreate keeps the old contents of an existing file, so SaveToStream has to trim
            // any bytes left past the new document.
            using(FileStream stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None)) {
                SaveToStream(stream, updatePlans);
            }
        }

        public static void SaveToStream(Stream stream, IEnumerable<ApplicationUpdatePlan> updatePlans) {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            settings.NewLineOnAttributes = true;

            using(XmlWriter writer = XmlWriter.Create(stream, settings)) {
                SaveToXml(writer, updatePlans);

                // SaveToXml has already flushed the writer, so Position marks the end of the new
                // XML. Cutting the length there removes the stale tail: a 500-byte plan written
                // over a 900-byte file leaves a 500-byte file. The stream must support seeking and
                // SetLength.
                stream.Flush();
                stream.SetLength(stream.Position);
            }
        }

        public static void SaveToXml(XmlWriter writer, IEnumerable<ApplicationUpdatePlan> updatePlans) {
            writer.WriteStartElement("CsuUpdatePlan");
            writer.WriteAttributeString("FormatVersion", "1.0");

            foreach (ApplicationUpdatePlan updatePlan in updatePlans) {
                writer.WriteStartElement("Application");
                writer.WriteAttributeString("Root", updatePlan.ApplicationRoot);
                writer.WriteAttributeString("ProjectName", updatePlan.ProjectName);
                // The phase is stored as its ToString text, and loading has to parse that same
                // text.
                writer.WriteAttributeString("LastCompletedPhase", updatePlan.LastCompletedPhase.ToString());
                writer.WriteAttributeString("EditionGuid", updatePlan.EditionGuid.ToString());
                writer.WriteAttributeString("UpdateTitle", updatePlan.Title);
                writer.WriteAttributeString("UpdateServer", updatePlan.UpdateServer);
                writer.WriteAttributeString("SizeInBytes", updatePlan.SizeInBytes.ToString());

                writer.WriteStartElement("Files");
                for (LinkedListNode<FileUpdatePlan> node = updatePlan.FirstFile; node != null; node = node.Next) {
                    writer.WriteStartElement("File");
                    writer.WriteAttributeString("FileName", node.Value.FileName);
                    writer.WriteAttributeString("LastCompletedPhase", node.Value.LastCompletedPhase.ToString());
                    // A ProcessId of zero or below leaves the attribute out, so its absence means
                    // no process is recorded.
                    if (node.Value.ProcessId > 0) {
                        writer.WriteAttributeString("ProcessId", node.Value.ProcessId.ToString());
                    }
                    writer.WriteEndElement();
                }
                writer.WriteEndElement();

                writer.WriteEndElement();
            }
            
            writer.WriteEndElement();
            writer.Flush();
        }

        public static LinkedList<ApplicationUpdatePlan> LoadFromFile(string fileName) {
            using(FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read)) {
                return LoadFromStream(stream);
            }
        }

        public static LinkedList<ApplicationUpdatePlan> LoadFromStream(Stream stream) {
            using(XmlReader reader = XmlReader.Create(stream)) {
                return LoadFromXml(reader);
            }
        }

        public static LinkedList<ApplicationUpdatePlan> LoadFromXml(XmlReader reader) {
            LinkedList<ApplicationUpdatePlan> updatePlans = new LinkedList<ApplicationUpdatePlan>();

            // MoveToContent skips the XML declaration and whitespace, so the name check looks at
            // the root element.
            reader.MoveToContent();
            if (reader.Name != "CsuUpdatePlan") {
                throw new InvalidDataException();
            }

            // A missing or malformed FormatVersion makes the Version constructor throw before any
            // plan is read.
            Version formatVersion = new Version(reader.GetAttribute("FormatVersion"));

            // Each Application element is passed to ReadApplication, and reading stops at the
            // root's closing tag.
            while (reader.Read()) {
                switch (reader.NodeType) {
                    case XmlNodeType.Element:
                        if (reader.Name == "Application") {
                            updatePlans.AddLast(ReadApplication(reader, formatVersion));
                        }
                        break;
                    case XmlNodeType.EndElement:
                        if (reader.Name == "CsuUpdatePlan") {
                            return updatePlans;
                        }
                        break;
                }
            }

            // Reached when no closing root tag is met; for example, a self-closing CsuUpdatePlan
            // element has no EndElement node, so an empty list is returned.
            return updatePlans;
        }


        /// <summary>
        /// Passes the parsed format version on, so that plan parsing can depend on the document's
        /// format.
        /// </summary>
        private static ApplicationUpdatePlan ReadApplication(XmlReader reader, Version formatVersion) {
            return ApplicationUpdatePlan.CreateFromXml(reader, formatVersion);
        }
    }
}
