/*
 * Converts a FieldCollection to and from XML in which each "field" element's "type" attribute
 * picks the field class and its text holds the value. Writing emits a root carrying format-version
 * and then one "fields" element. Reading hands the reader to ReadFields at each "fields" element,
 * and ReadFields adds fields until that element's end tag. Any type name not recognised on read
 * becomes a TextField.
 */
#region Using Directives

using System;
using System.Xml;

using Brinotro.Core.Expressions;

#endregion

namespace Brinotro.Core.IO
{
	/// <summary>
	/// Reads and writes a field list as XML, with a "brinotro-fields" root holding a "fields"
	/// element of "field" children.
	/// </summary>
	public class XmlFieldCollectionSerializer
	{
		private string _baseDirectory;

		int SERIALIZER_VERSION = 1;

		private void ReadFields(XmlReader reader, FieldCollection fields)
		{
			ReadFields(reader, fields, SERIALIZER_VERSION);
		}

		private void ReadFields(XmlReader reader, FieldCollection fields, int formatVersion)
		{
			// A self-closing <fields/> has no end tag, so without this return the loop would read
			// on and take in later field elements.
			if (reader.IsEmptyElement)
				return;

			while (reader.Read())
			{
				switch (reader.NodeType)
				{
					case XmlNodeType.Element:
						{
							if (reader.Name == "field")
							{
								Field field;

								string fieldType = reader.GetAttribute("type");

								if (fieldType == "boolean")
									field = new BooleanField();
								else if (fieldType == "date")
									field = new DateField();
								else if (fieldType == "datetime")
									field = new DateTimeField();
								else if (fieldType == "number")
									field = new NumberField();
								else
									field = new TextField();

								field.Name = reader.GetAttribute("name");

								// ReadString consumes the element's text and leaves the reader on
								// its end tag; a self-closing field yields an empty string.
								field.SetValue(reader.ReadString());

								fields.Add(field);
							}
							break;
						}
					case XmlNodeType.EndElement:
						{
							if (reader.Name == "fields")
								return;
							break;
						}
				}
			}
		}

		public FieldCollection ReadFieldCollection(XmlReader reader)
		{
			FieldCollection fields = new FieldCollection();

			reader.MoveToContent();
			// A root without format-version reads as version 0, and a non-numeric value makes
			// Convert.ToInt32 throw a FormatException.
			int formatVersion = Convert.ToInt32(reader.GetAttribute("format-version") ?? "0");

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					// Every "fields" element, at any depth, is read into the same collection;
					// "field" elements outside one are ignored.
					if (reader.Name == "fields")
						ReadFields(reader, fields, formatVersion);
				}
			}

			return fields;
		}

		public void WriteFieldCollection(XmlWriter writer, FieldCollection fields, string baseDirectory)
		{
			_baseDirectory = baseDirectory;

			writer.WriteStartDocument();
			writer.WriteStartElement("brinotro-fields");
			writer.WriteAttributeString("format-version", SERIALIZER_VERSION.ToString());

			WriteFields(writer, fields);

			writer.WriteEndElement();
			writer.WriteEndDocument();
		}

		private void WriteFields(XmlWriter writer, FieldCollection fields)
		{
			writer.WriteStartElement("fields");

			foreach (Field field in fields)
			{
				writer.WriteStartElement("field");

				// A field of none of the four checked types is written as "text", which ReadFields
				// turns back into a TextField.
				string type = "text";

				if (field is BooleanField)
					type = "boolean";
				else if (field is DateField)
					type = "date";
				else if (field is DateTimeField)
					type = "datetime";
				else if (field is NumberField)
					type = "number";

				writer.WriteAttributeString("name", field.Name);
				writer.WriteAttributeString("type", type);
				// A number is stored in full, not as its rounded, grouped display text.
				writer.WriteString(field is NumberField ? field.AsDouble().ToString("R") : field.AsString());
				writer.WriteEndElement();
			}

			writer.WriteEndElement();
		}
	}
}
