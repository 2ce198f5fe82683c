/*
 * Wraps XmlFieldCollectionSerializer with file handling. Reading opens the named file and parses
 * it. Writing creates the file as tab-indented UTF-8 XML and passes the file's directory, with a
 * trailing backslash, as the base directory. Each method closes its file in a finally block, so a
 * failed parse or write still releases it.
 */
#region Using Directives

using System.IO;
using System.Text;
using System.Xml;

using Brinotro.Core.Expressions;
#endregion

namespace Brinotro.Core.IO
{
	public class XmlFileFieldCollectionSerializer
	{
		public static FieldCollection ReadFieldCollectionFile(string filename)
		{
			FileStream fileStream = new FileStream(filename, FileMode.Open, FileAccess.Read);
			XmlTextReader reader = new XmlTextReader(fileStream);
			// With XmlResolver set to null, the reader does not fetch external DTDs or entities
			// while parsing.
			reader.XmlResolver = null;

			try
			{
				XmlFieldCollectionSerializer serializer = new XmlFieldCollectionSerializer();
				return serializer.ReadFieldCollection(reader);
			}
			finally
			{
				fileStream.Close();
			}
		}

		public static void WriteFieldCollectionFile(FieldCollection fields, string filename)
		{
			WriteFieldCollectionFile(fields, filename, true);
		}

		public static void WriteFieldCollectionFile(FieldCollection fields, string filename, bool overwrite)
		{
			// Without overwrite, an existing file is kept and the write fails with an IOException.
			XmlTextWriter writer = new XmlTextWriter(new FileStream(filename, overwrite ? FileMode.Create : FileMode.CreateNew), Encoding.UTF8);

			try
			{
				writer.Formatting = Formatting.Indented;
				writer.Indentation = 1;
				writer.IndentChar = '\t';

				XmlFieldCollectionSerializer serializer = new XmlFieldCollectionSerializer();
				serializer.WriteFieldCollection(writer, fields, Path.GetDirectoryName(filename) + @"\");
			}
			finally
			{
				writer.Close();
			}
		}
	}
}
