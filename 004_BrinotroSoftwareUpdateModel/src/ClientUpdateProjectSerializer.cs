/*
 * Reads and writes client update project settings as a single XML element whose attributes hold
 * the project name, update server and edition file, plus a file-format version that is always
 * written as 1.0. The file methods open the file and pass the stream to the stream methods. Those
 * wrap it in an XmlReader or XmlWriter and hand off to the XML methods, where the attributes are
 * actually read or written. Saving overwrites the file in place and cuts off any leftover bytes.
 * Loading requires the root element name to match and skips any child content.
 */
using System;
using System.Text;
using System.IO;
using System.Xml;

namespace Brinotro.SoftwareUpdate.Model
{
	public class ClientUpdateProjectSerializer
	{
		public static ClientUpdateProjectSettings LoadFromFile(string fileName)
		{
			// FileShare.None locks the file while it is read, and the finally block closes it even
			// if parsing throws.
			FileStream stream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
			try
			{
				return LoadFromStream(stream);
			}
			finally
			{
				stream.Close();
			}
		}
		public static ClientUpdateProjectSettings LoadFromStream(Stream stream)
		{
			return LoadFromXml(XmlTextReader.Create(stream));
		}
		public static void SaveToFile(ClientUpdateProjectSettings projectSettings, string fileName)
		{
			// OpenOrCreate does not truncate an existing file, so the length is trimmed after
			// writing.
			FileStream stream = File.Open(fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None);

			try
			{
				SaveToStream(projectSettings, stream);
				// Cuts the file at the end of the new XML. If the old file was 500 bytes and the
				// new XML is 300, bytes 300 to 499 would otherwise remain.
				stream.SetLength(stream.Position);
				stream.Flush();
			}
			finally
			{
				stream.Close();
			}
		}
		public static void SaveToStream(ClientUpdateProjectSettings projectSettings, Stream stream)
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			// Leaves the caller's stream open, since SaveToFile closes it itself after truncating.
			settings.CloseOutput = false;
			settings.Encoding = Encoding.UTF8;
			settings.Indent = true;
			settings.IndentChars = "\t";
			settings.NewLineOnAttributes = true;

			XmlWriter writer = XmlTextWriter.Create(stream, settings);
			SaveToXml(projectSettings, writer);
			stream.Flush();
		}
		public static void SaveToXml(ClientUpdateProjectSettings projectSettings, XmlWriter writer)
		{
			writer.WriteStartElement("CSUUpdateProjectSettings");
			writer.WriteAttributeString("FileFormat", new Version(1, 0).ToString());
			writer.WriteAttributeString("ProjectName", projectSettings.ProjectName);
			writer.WriteAttributeString("UpdateServer", projectSettings.UpdateServer);
			writer.WriteAttributeString("EditionFile", projectSettings.EditionFile);
			writer.WriteEndElement();
			writer.Flush();
		}

		public static ClientUpdateProjectSettings LoadFromXml(XmlReader reader)
		{
			ClientUpdateProjectSettings projectSettings = new ClientUpdateProjectSettings();
	
			// find root element.
			reader.MoveToContent();
			if (reader.Name != "CSUUpdateProjectSettings")
			{
				throw new InvalidDataException("Stream does not contain valid xml");
			}
			// A missing or malformed FileFormat attribute makes the Version constructor throw, so
			// such input fails the load.
			Version fileFormat = new Version(reader.GetAttribute("FileFormat"));
			projectSettings.ProjectName = reader.GetAttribute("ProjectName");
			// UpdateServer is assigned only when the attribute is present, so otherwise the new
			// object's own value is kept.
			if (reader.GetAttribute("UpdateServer") != null)
			{
				projectSettings.UpdateServer = reader.GetAttribute("UpdateServer");
			}
			projectSettings.EditionFile = reader.GetAttribute("EditionFile");

			bool done = false;
			// Consumes nodes until the closing root tag or the end of input. SaveToXml writes the
			// root with no content, so no EndElement is reported for it, and the loop then ends
			// when Read returns false.
			while (!done)
			{
				if (!reader.Read())
				{
					done = true;
				}
				else
				{
					switch (reader.NodeType)
					{
						case XmlNodeType.Element:
							break;
						case XmlNodeType.EndElement:
							if (reader.Name == "CSUUpdateProjectSettings")
							{
								done = true;
							}
							break;
					}
				}
			}

			return projectSettings;
		}
	}
}
