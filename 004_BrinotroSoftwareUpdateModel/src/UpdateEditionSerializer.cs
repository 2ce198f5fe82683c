/*
 * Converts an UpdateProjectEdition to and from XML rooted at CSUProjectEditionSettings. The
 * edition's scalar fields become root attributes, and its collections become the
 * NoLicenseSettings, Description, Files, Dependencies, EditionsAvailableTo and Registry child
 * elements. Saving runs SaveToFile, SaveToStream, SaveToXml and then one Write helper per
 * collection. Loading runs LoadFromFile, LoadFromStream and LoadFromXml, which hands each child
 * element to its Read helper; that helper consumes nodes up to its own end element and returns.
 * Attribute names on both sides must match exactly, because on load a missing attribute becomes a
 * default or raises an exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml;
using System.IO;

namespace Brinotro.SoftwareUpdate.Model
{
    public class UpdateEditionSerializer
    {
        public static UpdateProjectEdition LoadFromFile(string fileName)
        {
            using (FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.None))
            {
                UpdateProjectEdition edition =  LoadFromStream(stream);
                // Both loading and saving record the file path on the edition, here only after
                // parsing succeeds.
                edition.SetEditionFileName(fileName);
                return edition;
            }
        }

        public static UpdateProjectEdition LoadFromStream(Stream stream)
        {
            // The reader uses default settings, so whitespace nodes are reported; the Read loops
            // pass over them because no case handles them.
            return LoadFromXml(XmlReader.Create(stream));
        }
        
        public static void SaveToFile(UpdateProjectEdition edition, string fileName)
        {
            using (FileStream stream = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
            {
                SaveToStream(edition, stream);
                // OpenOrCreate does not truncate an existing file, so the file is cut at the
                // current position. Without this, writing 800 bytes over a 1000-byte file would
                // leave 200 stale bytes of the old XML after the new root.
                stream.SetLength(stream.Position);
                stream.Flush();
                edition.SetEditionFileName(fileName);
            }
        }

        public static void SaveToStream(UpdateProjectEdition edition, Stream stream)
        {
            // CloseOutput is false because SaveToFile still needs the stream for SetLength after
            // the writer is disposed. NewLineOnAttributes puts each attribute on its own
            // tab-indented line.
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.CloseOutput = false;
            settings.Encoding = Encoding.UTF8;
            settings.Indent = true;
            settings.IndentChars = "\t";
            settings.NewLineOnAttributes = true;

            using (XmlWriter writer = XmlWriter.Create(stream, settings))
            {
                SaveToXml(edition, writer);
                stream.Flush();
            }
        }

        public static void SaveToXml(UpdateProjectEdition edition, XmlWriter writer)
        {
            writer.WriteStartElement("CSUProjectEditionSettings");
            // FileFormat is always written as 1.1. LoadFromXml requires it, since new Version of a
            // missing attribute throws.
            writer.WriteAttributeString("FileFormat", new Version(1,1).ToString());
            writer.WriteAttributeString("Guid", edition.Guid.ToString());
            writer.WriteAttributeString("ProjectName", edition.ProjectName);
            writer.WriteAttributeString("Title", edition.Title);
            writer.WriteAttributeString("Version", edition.Version.ToString());
            // Dates use the "s" sortable pattern yyyy-MM-ddTHH:mm:ss, with no time zone and no
            // fractional seconds; Convert.ToDateTime parses this form back on load.
            writer.WriteAttributeString("Date", edition.Date.ToString("s"));
            writer.WriteAttributeString("DateDisplayFormat", edition.DateDisplayFormat);
            // Enums are written by name and booleans as True or False, the forms that Enum.Parse
            // and Convert.ToBoolean read back in LoadFromXml.
            writer.WriteAttributeString("VersionCheckType", edition.VersionCheckType.ToString());
            writer.WriteAttributeString("Availability", edition.Availability.ToString());
            // This attribute name must stay identical to the one LoadFromXml reads. If they
            // differ, the flag loads as false, because Convert.ToBoolean of a missing (null)
            // attribute returns false.
            writer.WriteAttributeString("ReplacePreviousAvaiableVersions", edition.ReplacesPreviousAvailableVersions.ToString());
            writer.WriteAttributeString("IsTestMode", edition.IsTestMode.ToString());
            writer.WriteAttributeString("IsEnabled", edition.IsEnabled.ToString());
            writer.WriteAttributeString("RequiredLicenseCodes", edition.RequiredLicenseCodes);
            writer.WriteAttributeString("AvailabilityGroup", edition.AvailabilityGroup);

            writer.WriteStartElement("NoLicenseSettings");
            writer.WriteAttributeString("URL", edition.NoLicenseUrl);
            // The message and the description are written as CDATA, and LoadFromXml gets their
            // text back with ReadString.
            writer.WriteCData(edition.NoLicenseMessage);
            writer.WriteEndElement(); // NoLicenseSettings

            writer.WriteStartElement("Description");
            writer.WriteCData(edition.Description);
            writer.WriteEndElement(); // Description

            // Collection elements are always written; an empty collection becomes a self-closing
            // element, which the Read helpers catch with their IsEmptyElement check.
            WriteFiles(writer, edition.Files);

            WriteDependencies(writer, edition.EditionDependencies);

            WriteEditionsAvailableTo(writer, edition.EditionsAvailableTo);

            WriteRegistrySettings(writer, edition.Registry);

            writer.WriteEndElement(); // CSUProjectEditionSettings
            writer.Flush();
        }

        private static void WriteRegistrySettings(XmlWriter writer, List<RegistrySettings> settings)
        {
            writer.WriteStartElement("Registry");
            foreach (var item in settings)
            {
                var value = item as RegistryValueSettings;
                // A RegistryValueSettings entry becomes a Value element and any other entry a Key
                // element. ReadRegistrySettings uses that element name to rebuild the same type,
                // so the subtype survives a round trip.
                var name = value != null ? "Value" : "Key";
                writer.WriteStartElement(name);
                writer.WriteAttributeString("Action", item.Action.ToString());
                writer.WriteAttributeString("Hive", item.Hive.ToString());
                writer.WriteAttributeString("KeyPath", item.KeyPath);
                if (value != null)
                {
                    writer.WriteAttributeString("ValueName", value.Name);
                    writer.WriteAttributeString("Value", value.Value);
                    writer.WriteAttributeString("ValueType", value.ValueType.ToString());
                }
                writer.WriteEndElement();
            }
            writer.WriteEndElement();
        }

        private static void WriteFiles(XmlWriter writer, List<UpdateEditionFile> files)
        {
            writer.WriteStartElement("Files");
            foreach (UpdateEditionFile file in files)
            {
                writer.WriteStartElement("File");
                writer.WriteAttributeString("CompressedMd5Hash", file.CompressedMd5Hash);
                writer.WriteAttributeString("CompressedSha1Hash", file.CompressedSha1Hash);
                writer.WriteAttributeString("CompressionMethod", file.CompressionMethod.ToString());
                writer.WriteAttributeString("DeleteAfterExecution", file.DeleteAfterExecution.ToString());
                writer.WriteAttributeString("ExecuteAfterDownload", file.ExecuteAfterDownload.ToString());
                writer.WriteAttributeString("ExecuteFileName", file.ExecuteFileName);
                writer.WriteAttributeString("ExecuteSuccessCodes", file.ExecuteSuccessCodes);
                writer.WriteAttributeString("ExecuteRebootCodes", file.ExecuteRebootCodes);
                writer.WriteAttributeString("ExecuteCommandLineArgs", file.ExecuteCommandLineArgs);
                writer.WriteAttributeString("RegisterComComponents", file.RegisterComComponents.ToString());
                writer.WriteAttributeString("IncludeIfExisting", file.IncludeIfExisting.ToString());
                writer.WriteAttributeString("IncludeIfExistingFileName", file.IncludeIfExistingFileName);
                writer.WriteAttributeString("FileName", file.FileName);
                // A null TargetFileVersion is left out, and ReadFiles sets the property only when
                // the attribute exists, so null survives a round trip.
                if (file.TargetFileVersion != null)
                {
                	writer.WriteAttributeString("TargetFileVersion", file.TargetFileVersion.ToString());
                }
                writer.WriteAttributeString("TargetFileAccessDate", file.TargetFileAccessDate.ToString("s"));
                writer.WriteAttributeString("TargetFileCreationDate", file.TargetFileCreationDate.ToString("s"));
                // The property is TargetFileModifiedDate but the attribute is TargetFileWriteDate,
                // and likewise SourceFileWriteDate below; ReadFiles reads the same attribute
                // names.
                writer.WriteAttributeString("TargetFileWriteDate", file.TargetFileModifiedDate.ToString("s"));
                writer.WriteAttributeString("TargetFileSize", file.TargetFileSize.ToString());
                writer.WriteAttributeString("SourceFileAccessDate", file.SourceFileAccessDate.ToString("s"));
                writer.WriteAttributeString("SourceFileCreationDate", file.SourceFileCreationDate.ToString("s"));
                writer.WriteAttributeString("SourceFileWriteDate", file.SourceFileModifiedDate.ToString("s"));
                writer.WriteAttributeString("SourceFileName", file.SourceFileName);
                writer.WriteAttributeString("SourceFileSize", file.SourceFileSize.ToString());
                writer.WriteAttributeString("TargetDirectory", file.TargetDirectory);
                writer.WriteAttributeString("UncompressedMd5Hash", file.UncompressedMd5Hash);
                writer.WriteAttributeString("UncompressedSha1Hash", file.UncompressedSha1Hash);
                writer.WriteEndElement(); // File
            }
            writer.WriteEndElement(); // Files
        }

        private static void WriteDependencies(XmlWriter writer, List<UpdateEditionDependency> dependencies)
        {
            writer.WriteStartElement("Dependencies");
            foreach (UpdateEditionDependency dependency in dependencies)
            {
                writer.WriteStartElement("Dependency");
                writer.WriteAttributeString("ProjectName", dependency.ProjectName);
                writer.WriteAttributeString("EditionGuid", dependency.EditionGuid.ToString());
                // EditionVersion and EditionDate are both written whatever the check type;
                // ReadDependencies uses VersionCheckType to decide which one it reads.
                writer.WriteAttributeString("EditionVersion", dependency.EditionVersion.ToString());
                writer.WriteAttributeString("EditionDate", dependency.EditionDate.ToString("s"));
                writer.WriteAttributeString("VersionCheckType", dependency.VersionCheckType.ToString());
                writer.WriteEndElement(); // Dependency
            }
            writer.WriteEndElement(); // Dependencies
        }

        /// <summary>
        /// Guid, Version and DateTime items get an attribute. Any other item is written as an
        /// empty element, which ReadEditionsAvailableTo skips on load.
        /// </summary>
        private static void WriteEditionsAvailableTo(XmlWriter writer, List<object> editions)
        {
            writer.WriteStartElement("EditionsAvailableTo");
            foreach (object item in editions)
            {
                writer.WriteStartElement("EditionAvailableTo");
                // A DateTime uses the same "s" pattern as the other dates, so
                // ReadEditionsAvailableTo can read it back with Convert.ToDateTime.
                if (item is Guid)
                    writer.WriteAttributeString("EditionGuid", item.ToString());
                else if (item is Version)
                    writer.WriteAttributeString("Version", item.ToString());
                else if (item is DateTime)
                    writer.WriteAttributeString("Date", ((DateTime)item).ToString("s"));

                writer.WriteEndElement(); // EditionAvailableTo
            }
            writer.WriteEndElement(); // EditionsAvailableTo
        }
        
        public static UpdateProjectEdition LoadFromXml(XmlReader reader)
        {
            UpdateProjectEdition edition = new UpdateProjectEdition();

            reader.MoveToContent();
            // MoveToContent skips the XML declaration, so this tests the root element. Any other
            // root name stops the load with InvalidDataException.
            if (reader.Name != "CSUProjectEditionSettings")
                throw new InvalidDataException("Stream does not contain valid xml");
            // FileFormat and Version are mandatory: new Version(null) throws, so a document
            // missing either attribute can't be loaded.
            Version fileFormat = new Version(reader.GetAttribute("FileFormat"));
            // Guid, DateDisplayFormat and RequiredLicenseCodes are assigned only when present. A
            // missing attribute keeps whatever the new UpdateProjectEdition already holds.
            if (reader.GetAttribute("Guid") != null) 
            	edition.Guid = new Guid(reader.GetAttribute("Guid"));
            edition.ProjectName = reader.GetAttribute("ProjectName");
            edition.Title = reader.GetAttribute("Title");
            edition.Version = new Version(reader.GetAttribute("Version"));
            // A missing Date attribute gives DateTime.MinValue, since Convert.ToDateTime of null
            // returns it.
            edition.Date = Convert.ToDateTime(reader.GetAttribute("Date"));
            if (reader.GetAttribute("DateDisplayFormat") != null) {
                edition.DateDisplayFormat = reader.GetAttribute("DateDisplayFormat");
            }
            // Enum.Parse throws ArgumentNullException, which derives from ArgumentException, for a
            // missing attribute, and ArgumentException for an unknown name. Either way the value
            // falls back to VersionCheckType.Version here, and to AllPreviousEditions for
            // Availability below.
            try
            {
            	edition.VersionCheckType = (VersionCheckType)Enum.Parse(typeof(VersionCheckType), reader.GetAttribute("VersionCheckType"));
            }
            catch (ArgumentException)
            {
            	edition.VersionCheckType = VersionCheckType.Version;
            }
            try 
            {
            	edition.Availability = (UpdateAvailability)Enum.Parse(typeof(UpdateAvailability), reader.GetAttribute("Availability"));
            }
            catch (ArgumentException)
            {
            	edition.Availability = UpdateAvailability.AllPreviousEditions;
            }
            edition.ReplacesPreviousAvailableVersions = Convert.ToBoolean(reader.GetAttribute("ReplacePreviousAvaiableVersions"));
            edition.IsTestMode = Convert.ToBoolean(reader.GetAttribute("IsTestMode"));
            edition.IsEnabled = Convert.ToBoolean(reader.GetAttribute("IsEnabled"));
            // A missing AvailabilityGroup becomes an empty string, not null.
            edition.AvailabilityGroup = reader.GetAttribute("AvailabilityGroup") ?? "";
            if (reader.GetAttribute("RequiredLicenseCodes") != null) {
            	edition.RequiredLicenseCodes = reader.GetAttribute("RequiredLicenseCodes");
            }

            // Walks the document node by node until the root's end element or the end of input.
            // Recognized child elements are handed off; an unknown element is not, but its
            // children are still visited by this loop.
            bool done = false;
            while (!done)
            {
                if (!reader.Read())
                {
                    done = true;
                    continue;
                }
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "Description")
                        {
                            // ReadString joins the element's text and CDATA content and leaves the
                            // reader on the Description end element, which falls to the EndElement
                            // case and is ignored.
                            edition.Description = reader.ReadString();
                        }
                        else if (reader.Name == "NoLicenseSettings")
                        {
                            // The URL attribute must be read before ReadString, which moves the
                            // reader off the element and its attributes.
                            edition.NoLicenseUrl = reader.GetAttribute("URL");
                            edition.NoLicenseMessage = reader.ReadString();
                        }
                        else if (reader.Name == "Files")
                        {
                            ReadFiles(reader, edition.Files, fileFormat);
                        }
                        else if (reader.Name == "Dependencies") 
                        {
                            ReadDependencies(reader, edition.EditionDependencies, fileFormat);
                        }
                        else if (reader.Name == "EditionsAvailableTo")
                        {
                            ReadEditionsAvailableTo(reader, edition.EditionsAvailableTo, fileFormat);
                        }
                        else if (reader.Name == "Registry")
                        {
                            ReadRegistrySettings(reader, edition.Registry, fileFormat);
                        }
                        break;
                    case XmlNodeType.EndElement:
                        // Only the root's end element ends the loop. End elements left behind by
                        // ReadString or by the Read helpers land here and are passed over.
                        if (reader.Name == "CSUProjectEditionSettings")
                            done = true;
                        break;
                }
            }
            return edition;
        }

        private static void ReadRegistrySettings(XmlReader reader, List<RegistrySettings> registrySettings, Version fileFormat)
        {
            // A self-closing element such as <Registry /> has no end element. Reading on would
            // consume the following siblings and the root's end while looking for one, so the
            // method returns at once.
            if (reader.IsEmptyElement)
                return;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        // Value elements become RegistryValueSettings and Key elements become
                        // RegistrySettings. Any other element is skipped by the continue, which
                        // goes straight to the next Read of the while loop.
                        RegistrySettings setting = reader.Name == "Value" ? new RegistryValueSettings() : reader.Name == "Key" ? new RegistrySettings() : null;
                        if (setting == null) continue;
                        // Unlike the enums in LoadFromXml, these have no fallback. A missing or
                        // unknown Action, Hive or ValueType makes Enum.Parse throw, and the
                        // exception propagates out of LoadFromXml.
                        setting.Action = (RegistryAction)Enum.Parse(typeof(RegistryAction), reader.GetAttribute("Action"));
                        setting.Hive = (RegistryHive)Enum.Parse(typeof(RegistryHive), reader.GetAttribute("Hive"));
                        setting.KeyPath = reader.GetAttribute("KeyPath");
                        var value = setting as RegistryValueSettings;
                        if (value != null)
                        {
                            value.Name = reader.GetAttribute("ValueName");
                            value.Value = reader.GetAttribute("Value");
                            value.ValueType = (RegistryValueType)Enum.Parse(typeof(RegistryValueType), reader.GetAttribute("ValueType"));
                        }
                        registrySettings.Add(setting);
                        continue;
                    case XmlNodeType.EndElement:
                        // Returning on the Registry end element leaves the reader there, and
                        // LoadFromXml's loop steps past it with its next Read.
                        if (reader.Name == "Registry")
                            return;
                        break;
                    default:
                        break;
                }
            }
        }
        
        private static void ReadFiles(XmlReader reader, List<UpdateEditionFile> files, Version fileFormat)
        {
            // Same early exit for a self-closing Files element.
            if (reader.IsEmptyElement)
                return;
            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "File")
                        {
                            // Missing attributes follow the Convert rules: booleans become false,
                            // sizes 0, dates DateTime.MinValue and plain strings null. The three
                            // Execute* strings tested for presence keep the values of the new
                            // UpdateEditionFile.
                            UpdateEditionFile file = new UpdateEditionFile();
                            file.CompressedMd5Hash = reader.GetAttribute("CompressedMd5Hash");
                            file.CompressedSha1Hash = reader.GetAttribute("CompressedSha1Hash");
                            try
                            {
                            	// A missing or unrecognized CompressionMethod falls back to GZip,
                            	// through the same ArgumentException catch used in LoadFromXml.
                            	file.CompressionMethod = (UpdateFileCompressionMethod)Enum.Parse(typeof(UpdateFileCompressionMethod), reader.GetAttribute("CompressionMethod"));
                            }
                            catch (ArgumentException)
                            {
                            	file.CompressionMethod = UpdateFileCompressionMethod.GZip;
                            }
                            file.DeleteAfterExecution = Convert.ToBoolean(reader.GetAttribute("DeleteAfterExecution"));
                            file.ExecuteAfterDownload = Convert.ToBoolean(reader.GetAttribute("ExecuteAfterDownload"));
                            if (reader.GetAttribute("ExecuteFileName") != null) 
                            {
                            	file.ExecuteFileName = reader.GetAttribute("ExecuteFileName");
                            }
                            if (reader.GetAttribute("ExecuteSuccessCodes") != null) 
                            {
                            	file.ExecuteSuccessCodes = reader.GetAttribute("ExecuteSuccessCodes");
                            }
                            if (reader.GetAttribute("ExecuteRebootCodes") != null) 
                            {
                            	file.ExecuteRebootCodes = reader.GetAttribute("ExecuteRebootCodes");
                            }
                            file.ExecuteCommandLineArgs = reader.GetAttribute("ExecuteCommandLineArgs");
                            file.RegisterComComponents = Convert.ToBoolean(reader.GetAttribute("RegisterComComponents"));
                            file.IncludeIfExisting = Convert.ToBoolean(reader.GetAttribute("IncludeIfExisting"));
                            file.IncludeIfExistingFileName = reader.GetAttribute("IncludeIfExistingFileName");
                            file.FileName = reader.GetAttribute("FileName");
                            file.TargetFileAccessDate = Convert.ToDateTime(reader.GetAttribute("TargetFileAccessDate"));
                            file.TargetFileCreationDate = Convert.ToDateTime(reader.GetAttribute("TargetFileCreationDate"));
                            file.TargetFileModifiedDate = Convert.ToDateTime(reader.GetAttribute("TargetFileWriteDate"));
                            file.TargetFileSize = Convert.ToInt64(reader.GetAttribute("TargetFileSize"));
                            if (reader.GetAttribute("TargetFileVersion") != null)
                            {
                            	// TargetFileVersion is optional, but when the attribute is present
                            	// and malformed, the Version constructor throws.
                            	file.TargetFileVersion = new Version(reader.GetAttribute("TargetFileVersion"));
                            }
                            file.TargetDirectory = reader.GetAttribute("TargetDirectory");
                            file.SourceFileAccessDate = Convert.ToDateTime(reader.GetAttribute("SourceFileAccessDate"));
                            file.SourceFileCreationDate = Convert.ToDateTime(reader.GetAttribute("SourceFileCreationDate"));
                            file.SourceFileModifiedDate = Convert.ToDateTime(reader.GetAttribute("SourceFileWriteDate"));
                            file.SourceFileName = reader.GetAttribute("SourceFileName");
                            file.SourceFileSize = Convert.ToInt64(reader.GetAttribute("SourceFileSize"));
                            file.UncompressedMd5Hash = reader.GetAttribute("UncompressedMd5Hash");
                            file.UncompressedSha1Hash = reader.GetAttribute("UncompressedSha1Hash");
                            
                            files.Add(file);
                        }
                        break;
                    
                    case XmlNodeType.EndElement:
                        if (reader.Name == "Files") 
                            return;
                        break;

                    default:
                        break;
                }
            }
        }
        
        private static void ReadDependencies(XmlReader reader, List<UpdateEditionDependency> dependencies, Version fileFormat)
        {
            // Same early exit for a self-closing Dependencies element.
            if (reader.IsEmptyElement)
                return;

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "Dependency")
                        {
							// Starts at Version, so a missing or unrecognized VersionCheckType,
							// swallowed by the catch below, selects the version branch.
							VersionCheckType versionCheck = VersionCheckType.Version;
							try {
								versionCheck = (VersionCheckType)Enum.Parse(typeof(VersionCheckType), reader.GetAttribute("VersionCheckType"));
							}
							catch (ArgumentException) { // Don't worry about invalid data
							}
							// Without an EditionGuid attribute the dependency gets Guid.Empty.
							Guid editionGuid = Guid.Empty;
							if (reader.GetAttribute("EditionGuid") != null) {
								editionGuid = new Guid(reader.GetAttribute("EditionGuid"));
							}
							
							// The check type picks the constructor. With VersionCheckType Date,
							// only EditionDate is read and EditionVersion is ignored. Any other
							// type reads EditionVersion, and a missing EditionVersion makes new
							// Version throw.
							if (versionCheck == VersionCheckType.Date)
                            {
                            	dependencies.Add(new UpdateEditionDependency(reader.GetAttribute("ProjectName"), editionGuid, Convert.ToDateTime(reader.GetAttribute("EditionDate"))));
                            }
                            else
                            {
                            	dependencies.Add(new UpdateEditionDependency(reader.GetAttribute("ProjectName"), editionGuid, new Version(reader.GetAttribute("EditionVersion"))));
                            }
                        }
                        break;
                    
                    case XmlNodeType.EndElement:
                        if (reader.Name == "Dependencies") 
                            return;
                        break;

                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Loads a List of EditionAvailableTo entries from xml in the given reader.
        /// The entries read are added to the editions List.
        /// </summary>
        private static void ReadEditionsAvailableTo(XmlReader reader, List<object> editions, Version fileFormat)
        {
            // Same early exit for a self-closing EditionsAvailableTo element.
            if (reader.IsEmptyElement)
                return;

            while (reader.Read())
            {
                switch (reader.NodeType)
                {
                    case XmlNodeType.Element:
                        if (reader.Name == "EditionAvailableTo")
                        {
                            // The list holds boxed Guid, Version or DateTime items. Attributes are
                            // tested in the order EditionGuid, Version, Date, and only the first
                            // one present is added: an element with both EditionGuid and Version
                            // yields just the Guid, and one with none adds nothing.
                            if (reader.GetAttribute("EditionGuid") != null)
                            {
                                editions.Add(new Guid(reader.GetAttribute("EditionGuid")));
                            }
                            else if (reader.GetAttribute("Version") != null)
                            {
                            	editions.Add(new Version(reader.GetAttribute("Version")));
                            }
                            else if (reader.GetAttribute("Date") != null)
                            {
                            	editions.Add(Convert.ToDateTime(reader.GetAttribute("Date")));
                            }
                        }
                        break;

                    case XmlNodeType.EndElement:
                        if (reader.Name == "EditionsAvailableTo")
                            return;
                        break;

                    default:
                        break;
                }
            }
            
        }
    }
}
