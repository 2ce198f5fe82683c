/*
 * Saves a word processor document as XML and loads it back. WriteDocument builds each part as a
 * detached XmlElement and writes it under a BrinotroXMLWPData root, leaving out attributes equal
 * to their reading defaults and elements left empty, unless Verbose forces them. ReadDocument
 * walks the same stream with a forward-only XmlReader and hands each known element to a matching
 * Read method. Each Read method with a loop returns at the end tag of its own element, so the
 * caller's loop carries on after the element it delegated. The writer and reader are created over
 * the inherited Stream on first use and then reused. Document attribute values pass through typed
 * text prefixes and then through the WriteAttribute and ReadAttribute events, which let handlers
 * change the stored form.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Xml;
using System.Text;

namespace Brinotro.DocumentModel
{
	public class WordProcessorDocumentXmlSerializer: WordProcessorDocumentSerializer
	{
		public WordProcessorDocumentXmlSerializer(System.IO.Stream stream)
			: base(stream)
		{
		}

		/// <summary>
		/// Raises WriteAttribute only when a handler is attached; handlers run in subscription
		/// order on the same args object.
		/// </summary>
		protected void OnWriteAttribute(WPAttributeEventArgs e)
		{
			if (WriteAttribute != null) WriteAttribute(this, e);
		}

		protected void OnReadAttribute(WPAttributeEventArgs e)
		{
			if (ReadAttribute != null) ReadAttribute(this, e);
		}

		/// <summary>
		/// Wraps the prepared text in event args, raises WriteAttribute, and copies whatever e.Data
		/// holds afterwards back into data, so with no handler data keeps the prefixed form from
		/// PreprocessWriteAttribute.
		/// </summary>
		protected void InvokeWriteAttribute(string name, object value, ref string data)
		{
			WPAttributeEventArgs e = new WPAttributeEventArgs(name, value, data);
			OnWriteAttribute(e);
			data = e.Data;
		}
		/// <summary>
		/// Mirror of InvokeWriteAttribute: value arrives already decoded by
		/// PreprocessReadAttribute, and whatever e.Value holds after ReadAttribute becomes the
		/// stored value; data is passed so handlers can decode types the prefixes do not cover.
		/// </summary>
		protected void InvokeReadAttribute(string name, string data, ref object value)
		{
			WPAttributeEventArgs e = new WPAttributeEventArgs(name, value, data);
			OnReadAttribute(e);
			value = e.Value;
		}

		/// <summary>
		/// Decodes the type prefix written by PreprocessWriteAttribute; each Substring length
		/// equals its prefix length, so "__INT:42" yields the int 42 and "__STRING:" yields an
		/// empty string. Text with no known prefix leaves value untouched, so it stays null unless
		/// a ReadAttribute handler sets it. Malformed numbers, booleans or dates raise the Convert
		/// exception to the caller.
		/// </summary>
		protected void PreprocessReadAttribute(string name, string data, ref object value)
		{
			if (data.StartsWith("__STRING:"))
				value = data.Substring(9);
			else if (data.StartsWith("__INT:"))
				value = Convert.ToInt32(data.Substring(6));
			else if (data.StartsWith("__BOOL:"))
				value = Convert.ToBoolean(data.Substring(7));
			else if (data.StartsWith("__DATETIME:"))
				value = Convert.ToDateTime(data.Substring(11));
			else if (data == "__NULL:")
				value = null;
		}

		/// <summary>
		/// Gives each supported type a prefix so the reader can restore the same type: 42 becomes
		/// "__INT:42", true becomes "__BOOL:True" and null becomes "__NULL:". Any other type leaves
		/// data empty, and the attribute is then written without a value unless a WriteAttribute
		/// handler fills data. Dates use DateTime.ToString with the current culture, and the reader
		/// parses them with Convert.ToDateTime.
		/// </summary>
		protected void PreprocessWriteAttribute(string name, object value, ref string data)
		{
			if (value is string)
				data = "__STRING:" + value;
			else if (value is int)
				data = "__INT:" + ((int)value).ToString();
			else if (value is bool)
				data = "__BOOL:" + ((bool)value).ToString();
			else if (value is DateTime)
				data = "__DATETIME:" + ((DateTime)value).ToString();
			else if (value == null)
				data = "__NULL:";
		}

		/// <summary>
		/// Created by RecreateWriter on first use of the XmlWriter property, with the PrettyPrint
		/// value current at that moment.
		/// </summary>
		private XmlWriter _xmlWriter = null;
		/// <summary>
		/// Created by RecreateReader on first use of the XmlReader property; its position is shared
		/// by all the Read methods, which move it forward in turn.
		/// </summary>
		private XmlReader _xmlReader = null;
		private bool _isPrettyPrint = true;
		private bool _isVerbose = false;
		/// <summary>
		/// Serves only as a factory for the detached elements the Get methods build; those elements
		/// are written out with WriteTo and never added to this document.
		/// </summary>
		private XmlDocument _xmlDocument = null;
		/// <summary>
		/// Set by ReadDocument from the root's FormatVersion attribute; holds 0.0 before any read.
		/// </summary>
		private Version _readFormatVersion = new Version();

		public event WPAttributeEventHandler WriteAttribute;
		public event WPAttributeEventHandler ReadAttribute;

		protected XmlWriter XmlWriter
		{
			get
			{
				// A PrettyPrint change after this first access has no effect on the existing
				// writer until RecreateWriter runs again.
				if (_xmlWriter == null) RecreateWriter();
				return _xmlWriter;
			}
		}

		protected XmlDocument XmlDocument
		{
			get
			{
				if (_xmlDocument == null) _xmlDocument = new XmlDocument();
				return _xmlDocument;
			}
		}

		protected XmlReader XmlReader
		{
			get
			{
				// The reader starts from the stream's position at the moment it is first created.
				if (_xmlReader == null) RecreateReader();
				return _xmlReader;
			}
		}

		protected Version ReadFormatVersion
		{
			get
			{
				return _readFormatVersion;
			}
			set
			{
				_readFormatVersion = value;
			}
		}

		/// <summary>
		/// When true, the root gets a Verbose marker and most attributes are written even when they
		/// equal their default; font Name and Size and character range values are still left out at
		/// their defaults.
		/// </summary>
		public bool Verbose
		{
			get
			{
				return _isVerbose;
			}

			set
			{
				_isVerbose = value;
			}
		}


		/// <summary>
		/// Defaults to true, giving tab-indented output with one attribute per line.
		/// </summary>
		public bool PrettyPrint
		{
			get
			{
				return _isPrettyPrint;
			}

			set
			{
				_isPrettyPrint = value;
			}
		}

		protected void RecreateWriter()
		{
			XmlWriterSettings settings = new XmlWriterSettings();
			settings.CheckCharacters = true;
			settings.ConformanceLevel = ConformanceLevel.Document;
			settings.Encoding = UTF8Encoding.UTF8;
			// Indenting and putting each attribute on its own line both follow PrettyPrint; the
			// reader ignores the added whitespace.
			settings.Indent = PrettyPrint;
			settings.IndentChars = "\t";
			settings.NewLineOnAttributes = PrettyPrint;

			// The writer targets the inherited Stream directly from its current position;
			// WriteDocument later trims anything left past the end of what it wrote.
			_xmlWriter = XmlWriter.Create(Stream, settings);
		}

		protected void RecreateReader()
		{
			XmlReaderSettings settings = new XmlReaderSettings();
			settings.CheckCharacters = true;
			settings.ConformanceLevel = ConformanceLevel.Document;
			settings.IgnoreComments = true;
			settings.IgnoreProcessingInstructions = true;
			// Comments, processing instructions and whitespace-only text are skipped, so the Read
			// loops never meet those node types.
			settings.IgnoreWhitespace = true;
			settings.ValidationFlags = System.Xml.Schema.XmlSchemaValidationFlags.None;
			settings.ValidationType = ValidationType.None;

			// The StreamReader decodes the stream as UTF-8, the same encoding the writer uses.
			_xmlReader = XmlReader.Create(new System.IO.StreamReader(Stream, UTF8Encoding.UTF8), settings);
		}

		/// <summary>
		/// True when the element has no attributes and no child nodes; the Get methods use it to
		/// leave out elements that would carry nothing but defaults.
		/// </summary>
		protected bool ElementIsEmpty(XmlElement el)
		{
			return (el.Attributes.Count == 0) && (el.FirstChild == null);
		}

		public override void WriteDocument(WordProcessorDocument document, WordProcessorDocumentContent content)
		{
			XmlWriter.WriteStartElement("BrinotroXMLWPData");

			XmlWriter.WriteAttributeString("Content", content.ToString());
			XmlWriter.WriteAttributeString("FormatVersion", new Version(2, 4).ToString());
			if (Verbose) XmlWriter.WriteAttributeString("Verbose", true.ToString());

			XmlElement el;

			//write the attributes
			if (content == WordProcessorDocumentContent.Document)
			{
				// Document-wide attributes and layout are written only for full-document content;
				// header, footer and body follow for every content kind.
				el = GetDocumentAttributesElement(document.Attributes);
				if (!ElementIsEmpty(el)) el.WriteTo(XmlWriter);

				WriteDocumentLayout(document);
			}

			XmlElement pageHeader = XmlDocument.CreateElement("PageHeader");
			// The header is written only when its Paragraphs child holds paragraphs; the wrapper
			// itself is not tested, since it always contains that child.
			XmlElement pageHeaderParagraphs = GetParagraphsElement(document.PageHeader.Paragraphs);
			pageHeader.AppendChild(pageHeaderParagraphs);
			if (!ElementIsEmpty(pageHeaderParagraphs)) pageHeader.WriteTo(XmlWriter);

			XmlElement pageFooter = XmlDocument.CreateElement("PageFooter");
			XmlElement pageFooterParagraphs = GetParagraphsElement(document.PageFooter.Paragraphs);
			pageFooter.AppendChild(pageFooterParagraphs);
			if (!ElementIsEmpty(pageFooterParagraphs)) pageFooter.WriteTo(XmlWriter);

			//write all the paraggraphs
			XmlElement paragraphsElement = GetParagraphsElement(document.Paragraphs);
			// The body paragraphs come last; ReadDocument dispatches by element name, so the order
			// of these top-level parts is not needed to read them back.
			if (!ElementIsEmpty(paragraphsElement)) paragraphsElement.WriteTo(XmlWriter);

			XmlWriter.WriteEndElement();

			// Flush pushes buffered output into the stream, and SetLength then cuts off any bytes
			// beyond the new end, which matters when a longer earlier document is overwritten in
			// place.
			XmlWriter.Flush();
			Stream.SetLength(Stream.Position);
		}
		
		protected void WriteDocumentLayout(WordProcessorDocument document)
		{
			XmlElement docElement = XmlDocument.CreateElement("DocumentLayout");
			// Each flag is written only when it differs from the default ReadDocumentLayout
			// assumes, IsColor true and IsLandscape false, or when Verbose is set.
			if (!document.IsColor || Verbose) docElement.SetAttribute("IsColor", document.IsColor.ToString());
			if (document.IsLandscape || Verbose) docElement.SetAttribute("IsLandscape", document.IsLandscape.ToString());

			// These defaults, Times New Roman at 12 points and regular style, are the same ones
			// ReadFont falls back to.
			XmlElement fontElement = GetFontElement(document.DefaultFont, "DefaultFont", "Times New Roman", 12.0f, FontStyle.Regular);
			if (!ElementIsEmpty(fontElement)) docElement.AppendChild(fontElement);

			XmlElement foreColorElement;
			// The colour is stored with ColorTranslator.ToHtml; on reading, an absent ForeColor
			// element leaves DefaultFontColor untouched, while a ForeColor without Value gives
			// black.
			if (document.DefaultFontColor != Color.Empty || Verbose)
			{
				foreColorElement = XmlDocument.CreateElement("ForeColor");
				foreColorElement.SetAttribute("Value", ColorTranslator.ToHtml(document.DefaultFontColor));
				docElement.AppendChild(foreColorElement);
			}

			// Margins are compared with DefaultPageMargins, the same values ReadPageMargins uses
			// for missing sides.
			XmlElement pageMarginsElement = GetPageMarginsElement(document.PageMargins, PageMargins.DefaultPageMargins);
			if (!ElementIsEmpty(pageMarginsElement)) docElement.AppendChild(pageMarginsElement);

			XmlElement numberingElement = XmlDocument.CreateElement("Numbering");
			// Written when false, since the reader's default is true.
			if (!document.UniformNumberSpacing || Verbose) numberingElement.SetAttribute("UniformSpacing", document.UniformNumberSpacing.ToString());
			// The 0.25 default matches the fallback in ReadDocumentLayout; the float is formatted
			// with the current culture.
			if (document.NumberingSpacing != 0.25f || Verbose) numberingElement.SetAttribute("SpacingInterval", document.NumberingSpacing.ToString());
			if (!ElementIsEmpty(numberingElement)) docElement.AppendChild(numberingElement);

			// The whole layout element is left out when every part matched its default.
			if (!ElementIsEmpty(docElement)) docElement.WriteTo(XmlWriter);
		}

		/// <summary>
		/// Records only differences from the given defaults. For example, a bold 12-point Arial
		/// font against the defaults used by WriteDocumentLayout gives Name="Arial" and Bold="True"
		/// and nothing else. Each style flag is compared with the matching bit of defaultStyle.
		/// </summary>
		protected XmlElement GetFontElement(Font font, string elementName, string defaultName, float defaultSize, FontStyle defaultStyle)
		{
			XmlElement el = XmlDocument.CreateElement(elementName);
			if (font.Name != defaultName) el.SetAttribute("Name", font.Name);
			if (font.SizeInPoints != defaultSize) el.SetAttribute("Size", font.SizeInPoints.ToString());
			if (font.Bold != ((defaultStyle & FontStyle.Bold) == FontStyle.Bold) || Verbose) el.SetAttribute("Bold", font.Bold.ToString());
			if (font.Italic != ((defaultStyle & FontStyle.Italic) == FontStyle.Italic) || Verbose) el.SetAttribute("Italic", font.Italic.ToString());
			if (font.Underline != ((defaultStyle & FontStyle.Underline) == FontStyle.Underline) || Verbose) el.SetAttribute("Underline", font.Underline.ToString());
			if (font.Strikeout != ((defaultStyle & FontStyle.Strikeout) == FontStyle.Strikeout) || Verbose) el.SetAttribute("Strikeout", font.Strikeout.ToString());

			return el;
		}

		protected XmlElement GetParagraphsElement(Paragraphs paragraphs)
		{
			XmlElement el = XmlDocument.CreateElement("Paragraphs");
			for (Paragraph para = paragraphs.First; para != null; para = para.NextParagraph)
			{
				// Paragraphs are visited from First through NextParagraph; a paragraph that is
				// neither a TextParagraph nor a PageBreak produces no element.
				if (para is TextParagraph)
					el.AppendChild(GetTextParagraphElement((TextParagraph)para));
				else if (para is PageBreak)
					el.AppendChild(GetPageBreakElement((PageBreak)para));
			}
			return el;
		}

		protected XmlElement GetParagraphStyleElement(ParagraphStyle style)
		{
			XmlElement styleEl = XmlDocument.CreateElement("ParagraphStyle");

			// Only the two keep flags are stored, each compared against the ParagraphStyle
			// defaults that ReadParagraphStyle also falls back to.
			if (style.KeepWithFollowing != ParagraphStyle.DefaultKeepWithFollowing || Verbose) styleEl.SetAttribute("KeepWithFollowing", style.KeepWithFollowing.ToString());
			if (style.KeepTogether != ParagraphStyle.DefaultKeepTogether || Verbose) styleEl.SetAttribute("KeepTogether", style.KeepTogether.ToString());

			return styleEl;
		}

		/// <summary>
		/// Groups the text paragraph settings into child elements, and each child is added only
		/// when it ended up with an attribute or child of its own.
		/// </summary>
		protected XmlElement GetTextParagraphStyleElement(TextParagraphStyle style)
		{
			XmlElement styleEl = XmlDocument.CreateElement("TextParagraphStyle");

			XmlElement indentEl = XmlDocument.CreateElement("Indentation");
			if (style.IndentMode != ParagraphIndentMode.FirstLine || Verbose) indentEl.SetAttribute("Mode", style.IndentMode.ToString());
			// Numeric values are formatted with the current culture, and SafeAttributeFloat parses
			// them back with the current culture as well.
			if (style.Indent != 0.0f || Verbose) indentEl.SetAttribute("Amount", style.Indent.ToString());
			if (!ElementIsEmpty(indentEl)) styleEl.AppendChild(indentEl);

			XmlElement spacingEl = XmlDocument.CreateElement("LineSpacing");
			if (style.LineSpacing != LineSpacingMode.Single || Verbose) spacingEl.SetAttribute("Mode", style.LineSpacing.ToString());
			if (!ElementIsEmpty(spacingEl)) styleEl.AppendChild(spacingEl);

			XmlElement spacingMarginEl = XmlDocument.CreateElement("Spacing");
			if (style.SpaceBefore != 0.0f || Verbose) spacingMarginEl.SetAttribute("Top", style.SpaceBefore.ToString());
			if (style.SpaceAfter != 0.0f || Verbose) spacingMarginEl.SetAttribute("Bottom", style.SpaceAfter.ToString());
			if (style.MarginLeft != 0 || Verbose) spacingMarginEl.SetAttribute("Left", style.MarginLeft.ToString());
			if (style.MarginRight != 0 || Verbose) spacingMarginEl.SetAttribute("Right", style.MarginRight.ToString());
			// Stored as "Left,Top,Right,Bottom"; the reader takes the four values back in that
			// order.
			// The values are written with the invariant culture, whose decimal point cannot be
			// taken for the separator.
			if (!style.Padding.IsEmpty || Verbose) spacingMarginEl.SetAttribute("InnerPadding", style.Padding.Left.ToString(CultureInfo.InvariantCulture) + "," + style.Padding.Top.ToString(CultureInfo.InvariantCulture) + "," + style.Padding.Right.ToString(CultureInfo.InvariantCulture) + "," + style.Padding.Bottom.ToString(CultureInfo.InvariantCulture));
			if (!ElementIsEmpty(spacingMarginEl)) styleEl.AppendChild(spacingMarginEl);

			XmlElement alignmentEl = XmlDocument.CreateElement("Alignment");
			if (style.HorizontalAlignment != ParagraphAlignment.Left || Verbose) alignmentEl.SetAttribute("Horizontal", style.HorizontalAlignment.ToString());
			if (!ElementIsEmpty(alignmentEl)) styleEl.AppendChild(alignmentEl);

			XmlElement bulletsEl = XmlDocument.CreateElement("BulletsAndNumbering");
			// Enum values are stored by member name and parsed back by name with Enum.Parse.
			if (style.BulletStyle != BulletsAndNumberingStyle.None || Verbose) bulletsEl.SetAttribute("Mode", style.BulletStyle.ToString());
			if (style.OutlineLevel > 0 || Verbose) bulletsEl.SetAttribute("OutlineLevel", style.OutlineLevel.ToString());
			if (style.ResetNumbering || Verbose) bulletsEl.SetAttribute("ResetNumbering", style.ResetNumbering.ToString());
			if (!ElementIsEmpty(bulletsEl)) styleEl.AppendChild(bulletsEl);

			// Border and default character style reuse the edge and override helpers, and each is
			// omitted when nothing in it differs from its default.
			XmlElement borderEl = GetBordersElement(style.Border);
			if (!ElementIsEmpty(borderEl)) styleEl.AppendChild(borderEl);

			XmlElement styleOverrideEl = GetCharacterStyleOverrideElement(style.DefaultCharacterStyle);
			if (!ElementIsEmpty(styleOverrideEl)) styleEl.AppendChild(styleOverrideEl);

			return styleEl;
		}

		/// <summary>
		/// Writes up to four edge elements in left, top, right, bottom order; ReadBorder matches
		/// them by name, so that order is not needed to read them.
		/// </summary>
		private XmlElement GetBordersElement(Border border)
		{
			XmlElement borderEl = XmlDocument.CreateElement("Border");

			XmlElement leftEdgeEl = GetBorderEdgeElement("LeftEdge", border.Left);
			if (!ElementIsEmpty(leftEdgeEl)) borderEl.AppendChild(leftEdgeEl);

			XmlElement topEdgeEl = GetBorderEdgeElement("TopEdge", border.Top);
			if (!ElementIsEmpty(topEdgeEl)) borderEl.AppendChild(topEdgeEl);

			XmlElement rightEdgeEl = GetBorderEdgeElement("RightEdge", border.Right);
			if (!ElementIsEmpty(rightEdgeEl)) borderEl.AppendChild(rightEdgeEl);

			XmlElement bottomEdgeEl = GetBorderEdgeElement("BottomEdge", border.Bottom);
			if (!ElementIsEmpty(bottomEdgeEl)) borderEl.AppendChild(bottomEdgeEl);

			return borderEl;
		}

		/// <summary>
		/// The defaults here, style None, width 0.5 and an empty colour, are the ones
		/// ReadBorderEdge assumes when an attribute is missing.
		/// </summary>
		private XmlElement GetBorderEdgeElement(string edgeName, BorderEdge edge)
		{
			XmlElement edgeEl = XmlDocument.CreateElement(edgeName);

			if (Verbose || edge.Style != BorderEdgeStyle.None) edgeEl.SetAttribute("Style", edge.Style.ToString());
			if (Verbose || edge.Width != 0.5f) edgeEl.SetAttribute("Width", edge.Width.ToString());
			// Color.Empty marks an unset colour and is skipped; any other colour is stored as HTML
			// colour text, which SafeAttributeColor turns back with ColorTranslator.FromHtml.
			if (Verbose || edge.Color != Color.Empty) edgeEl.SetAttribute("Color", ColorTranslator.ToHtml(edge.Color));

			return edgeEl;
		}

		/// <summary>
		/// Each property is written only when it overrides something: a non-null family, a bool
		/// state other than Default, a size above zero, a non-empty colour, a display mode other
		/// than All or a break style other than Default. ReadCharacterStyleOverride uses these same
		/// values as fallbacks, so an omitted attribute reads back as not overridden.
		/// </summary>
		protected XmlElement GetCharacterStyleOverrideElement(CharacterStyleOverride styleOverride)
		{
			XmlElement styleEl = XmlDocument.CreateElement("CharacterStyle");

			if (styleOverride.FontFamily != null || Verbose) styleEl.SetAttribute("FontFamily", styleOverride.FontFamily);
			if (styleOverride.FontBold != OverridableBoolCharacterStyle.Default || Verbose) styleEl.SetAttribute("FontBold", styleOverride.FontBold.ToString());
			if (styleOverride.FontItalic != OverridableBoolCharacterStyle.Default || Verbose) styleEl.SetAttribute("FontItalic", styleOverride.FontItalic.ToString());
			if (styleOverride.FontSize > 0.0f || Verbose) styleEl.SetAttribute("FontSize", styleOverride.FontSize.ToString());
			if (styleOverride.FontUnderline != OverridableBoolCharacterStyle.Default || Verbose) styleEl.SetAttribute("FontUnderline", styleOverride.FontUnderline.ToString());
			if (styleOverride.FontStrikeout != OverridableBoolCharacterStyle.Default || Verbose) styleEl.SetAttribute("FontStrikeout", styleOverride.FontStrikeout.ToString());
			if (styleOverride.FontColor != Color.Empty || Verbose) styleEl.SetAttribute("FontColor", ColorTranslator.ToHtml(styleOverride.FontColor));
			if (styleOverride.BackgroundColor != Color.Empty || Verbose) styleEl.SetAttribute("BackgroundColor", ColorTranslator.ToHtml(styleOverride.BackgroundColor));
			if (styleOverride.DisplayMode != StyleDisplayMode.All || Verbose) styleEl.SetAttribute("DisplayMode", styleOverride.DisplayMode.ToString());
			if (styleOverride.WordBreakStyle != WordBreakStyles.Default || Verbose) styleEl.SetAttribute("WordBreakStyle", styleOverride.WordBreakStyle.ToString());

			return styleEl;
		}

		/// <summary>
		/// First and Length are left out when zero, and ReadCharacterRange reads a missing value as
		/// zero; neither depends on Verbose.
		/// </summary>
		protected XmlElement GetCharacterRangeElement(CharacterRange range)
		{
			XmlElement rangeEl = XmlDocument.CreateElement("Range");

			if (range.First != 0) rangeEl.SetAttribute("First", range.First.ToString());
			if (range.Length != 0) rangeEl.SetAttribute("Length", range.Length.ToString());
			return rangeEl;
		}

		/// <summary>
		/// Each assignment becomes a StyleAssignment holding its Range and CharacterStyle, written
		/// in linked-list order.
		/// </summary>
		protected XmlElement GetCharacterStyleAssignmentsElement(LinkedList<CharacterStyleAssignment> styleAssignments)
		{
			XmlElement assignmentsEl = XmlDocument.CreateElement("StyleAssignments");

			for (LinkedListNode<CharacterStyleAssignment> node = styleAssignments.First; node != null; node = node.Next)
			{
				XmlElement assignmentEl = XmlDocument.CreateElement("StyleAssignment");

				XmlElement rangeEl = GetCharacterRangeElement(node.Value.Range);
				if (!ElementIsEmpty(rangeEl)) assignmentEl.AppendChild(rangeEl);

				XmlElement styleEl = GetCharacterStyleOverrideElement(node.Value.Style);
				if (!ElementIsEmpty(styleEl)) assignmentEl.AppendChild(styleEl);

				if (!ElementIsEmpty(assignmentEl)) assignmentsEl.AppendChild(assignmentEl);

				assignmentsEl.AppendChild(assignmentEl);
			}

			return assignmentsEl;
		}

		/// <summary>
		/// Maps one hex digit, in either letter case, to 0 through 15; any other character counts
		/// as 0.
		/// </summary>
		protected int HexDigitValue(char hexDigit)
		{
			switch (hexDigit)
			{
				case '0':
					return 0;
				case '1':
					return 1;
				case '2':
					return 2;
				case '3':
					return 3;
				case '4':
					return 4;
				case '5':
					return 5;
				case '6':
					return 6;
				case '7':
					return 7;
				case '8':
					return 8;
				case '9':
					return 9;
				case 'A':
					return 10;
				case 'a':
					return 10;
				case 'B':
					return 11;
				case 'b':
					return 11;
				case 'C':
					return 12;
				case 'c':
					return 12;
				case 'D':
					return 13;
				case 'd':
					return 13;
				case 'E':
					return 14;
				case 'e':
					return 14;
				case 'F':
					return 15;
				case 'f':
					return 15;
				default:
					return 0; //unsupported char.
			}
		}

		/// <summary>
		/// Adds each digit times 16 raised to its position from the right, so "e9" gives 14 × 16 +
		/// 9 = 233 and "2013" gives 2 × 4096 + 16 + 3 = 8211.
		/// </summary>
		protected int HexToDecimal(string hex)
		{
			char[] characters = hex.ToCharArray();
			int value = 0;
			for (int i = 0; i < characters.Length; i++)
			{
				value += HexDigitValue(characters[i]) * (int)Math.Pow(16, characters.Length - i - 1);
			}
			return value;
		}

		//Normalizes lone CR or LF characters into CR LF line endings.
		private string FixBrokenLineEndings(string s)
		{
			// The pattern matches a \n with no \r before it or a \r with no \n after it, so
			// "a\nb\rc" becomes "a\r\nb\r\nc" while an existing \r\n is left alone.
			Regex regex = new Regex("((?<!\\r)\\n|\\r(?!\\n))");
			return regex.Replace(s, "\r\n");
		}

		/// <summary>
		/// Turns each &amp;#x...; sequence back into one character, the reverse of
		/// EscapeCharacterEntities, so "caf&amp;#xe9;" becomes "café". Replace swaps every
		/// occurrence of a matched sequence at once, and the cast to char keeps only the low 16
		/// bits of the number.
		/// </summary>
		protected string UnescapeCharacterEntities(string s)
		{
			Regex regex = new Regex("&#" + "x([A-Fa-f0-9]+);"); //looking for a non case specific hexadecimal number
			MatchCollection matches = regex.Matches(s);

			foreach (Match match in matches)
			{
				s = s.Replace(match.Value, ((char)HexToDecimal(match.Groups[1].Value)).ToString());
			}

			return s;
		}

		//XML docs use escape sequences to specify Unicode characters that are not ASCII
		//but we would just output the raw unicode chars so I am just going to convert
		//them all to the &#x<HEXDIGITS>; sequence.
		protected string EscapeCharacterEntities(string s)
		{
			// Replaces every character above 126 with &#x, its lowercase hex code and a semicolon,
			// so "café" becomes "caf&#xe9;". changedSize tracks how much longer the builder has
			// grown than the original, here 5 per escaped character, so i + changedSize points at
			// the same character in the builder. Each UTF-16 code unit is handled alone, so a
			// character outside the Basic Multilingual Plane becomes two sequences.
			StringBuilder b = new StringBuilder(s);
			char[] list = s.ToCharArray();
			int changedSize = 0;
			for (int i = 0; i < list.Length; i++)
			{
				if (list[i] > 126)
				{
					b.Remove(i + changedSize, 1);
					string esc = "&#x" + Convert.ToString(list[i], 16) + ";";
					b.Insert(i + changedSize, esc);
					changedSize += esc.Length - 1;
				}
			}

			return b.ToString();
		}

		/// <summary>
		/// Builds the element in the order attributes, paragraph style, text style, Contents,
		/// StyleAssignments; Contents is always present, even for empty text, while the other parts
		/// are omitted when empty.
		/// </summary>
		protected XmlElement GetTextParagraphElement(TextParagraph paragraph)
		{
			XmlElement paraEl = XmlDocument.CreateElement("TextParagraph");

			XmlElement attributesEl = GetDocumentAttributesElement(paragraph.Attributes);
			if (!ElementIsEmpty(attributesEl)) paraEl.AppendChild(attributesEl);

			XmlElement paraStyleEl = GetParagraphStyleElement(paragraph.ParagraphStyle);
			if (!ElementIsEmpty(paraStyleEl)) paraEl.AppendChild(paraStyleEl);

			XmlElement styleEl = GetTextParagraphStyleElement(paragraph.Style);
			if (!ElementIsEmpty(styleEl)) paraEl.AppendChild(styleEl);

			XmlElement contentsEl = XmlDocument.CreateElement("Contents");
			// The text is escaped before going into CDATA, so only characters with codes up to 126
			// appear inside the section.
			contentsEl.AppendChild(XmlDocument.CreateCDataSection(EscapeCharacterEntities(paragraph.Text)));
			paraEl.AppendChild(contentsEl);

			// StyleAssignments follows Contents, so on reading the paragraph text is already set
			// when ApplyCharacterStyle runs for each range.
			XmlElement styleAssignEl = GetCharacterStyleAssignmentsElement(paragraph.GetStyleAssignments());
			if (!ElementIsEmpty(styleAssignEl)) paraEl.AppendChild(styleAssignEl);

			return paraEl;
		}

		/// <summary>
		/// A page break carries only attributes and the keep flags, the two children ReadPageBreak
		/// looks for.
		/// </summary>
		protected XmlElement GetPageBreakElement(PageBreak paragraph)
		{
			XmlElement pageBreakEl = XmlDocument.CreateElement("PageBreak");

			XmlElement attributesEl = GetDocumentAttributesElement(paragraph.Attributes);
			if (!ElementIsEmpty(attributesEl)) pageBreakEl.AppendChild(attributesEl);

			XmlElement paraStyleEl = GetParagraphStyleElement(paragraph.ParagraphStyle);
			if (!ElementIsEmpty(paraStyleEl)) pageBreakEl.AppendChild(paraStyleEl);

			return pageBreakEl;
		}

		/// <summary>
		/// Each entry becomes an Attribute element named by its key; the value text, after the type
		/// prefix and the WriteAttribute handlers, goes into a CDATA child only when non-empty, so
		/// the element is still written, childless, when data ends up null or empty.
		/// </summary>
		protected XmlElement GetDocumentAttributesElement(DocumentAttributes attributes)
		{
			XmlElement attrsEl = XmlDocument.CreateElement("DocumentAttributes");

			foreach (KeyValuePair<string, object> pair in (IEnumerable<KeyValuePair<string, object>>)attributes)
			{
				XmlElement attrEl = XmlDocument.CreateElement("Attribute");
				attrEl.SetAttribute("Name", pair.Key);
				string data = "";
				PreprocessWriteAttribute(pair.Key, pair.Value, ref data);
				InvokeWriteAttribute(pair.Key, pair.Value, ref data);

				if (data != null && data != "")
				{
					attrEl.AppendChild(XmlDocument.CreateCDataSection(data));
				}
				attrsEl.AppendChild(attrEl);
			}

			return attrsEl;
		}

		/// <summary>
		/// Compares each side with the supplied defaults; WriteDocumentLayout passes
		/// DefaultPageMargins, which ReadPageMargins also uses as fallbacks.
		/// </summary>
		protected XmlElement GetPageMarginsElement(PageMargins pageMargins, PageMargins defaultMargins)
		{
			XmlElement pageEl = XmlDocument.CreateElement("Page");
			if (pageMargins.Left != defaultMargins.Left || Verbose) pageEl.SetAttribute("MarginLeft", pageMargins.Left.ToString());
			if (pageMargins.Top != defaultMargins.Top || Verbose) pageEl.SetAttribute("MarginTop", pageMargins.Top.ToString());
			if (pageMargins.Right != defaultMargins.Right || Verbose) pageEl.SetAttribute("MarginRight", pageMargins.Right.ToString());
			if (pageMargins.Bottom != defaultMargins.Bottom || Verbose) pageEl.SetAttribute("MarginBottom", pageMargins.Bottom.ToString());
			return pageEl;
		}

		/// <summary>
		/// Replaces the document's body, header, footer and attributes with what the stream holds.
		/// BeginChange and EndChange bracket the whole load, and the finally block runs EndChange
		/// even when reading throws, by which point the old content has already been cleared.
		/// </summary>
		public override void ReadDocument(WordProcessorDocument document)
		{
			document.BeginChange();
			try
			{
				document.Paragraphs.Clear();
				document.PageHeader.Paragraphs.Clear();
				document.PageFooter.Paragraphs.Clear();
				document.Attributes.Clear();

				// ReadToFollowing skips ahead to the root element; if the stream has none,
				// DoInvalidFormatException throws.
				if (!XmlReader.ReadToFollowing("BrinotroXMLWPData")) DoInvalidFormatException();

				Enum.Parse(typeof(WordProcessorDocumentContent), XmlReader.GetAttribute("Content"));
				string version = XmlReader.GetAttribute("FormatVersion");

				// Version needs at least two parts, so a missing attribute becomes "0.0" and a
				// bare "2" becomes "2.0".
				if (version == null) version = "0";
				if (!version.Contains(".")) version += ".0";
				ReadFormatVersion = new Version(version);

				//read all the paggraphs
				while (XmlReader.Read())
				{
					// Each known top-level element goes to its reader, which leaves the XmlReader
					// on that element's end tag. Unknown elements are not skipped as a block, so
					// the loop walks into their children and still dispatches any known name it
					// finds there.
					switch (XmlReader.NodeType)
					{
						case XmlNodeType.Element:
							if (XmlReader.Name == "DocumentLayout")
								ReadDocumentLayout(document);
							else if (XmlReader.Name == "PageHeader")
								ReadPageHeader(document.PageHeader);
							else if (XmlReader.Name == "PageFooter")
								ReadPageFooter(document.PageFooter);
							else if (XmlReader.Name == "Paragraphs")
								ReadParagraphs(document.Paragraphs);
							else if (XmlReader.Name == "DocumentAttributes")
								ReadDocumentAttributes(document.Attributes);
							break;

						case XmlNodeType.EndElement:
							// The root's end tag ends the load; if the stream runs out first, Read
							// returns false and the method ends the same way.
							if (XmlReader.Name == "BrinotroXMLWPData")
								return;
							break;
					}
				}
			}
			finally
			{
				document.EndChange();
			}
		}



		/// <summary>
		/// A missing attribute gives defaultValue, and so does text Convert.ToBoolean rejects; it
		/// accepts True and False in any letter case, the form bool.ToString writes.
		/// </summary>
		protected bool SafeAttributeBool(string name, bool defaultValue)
		{
			string valueStr = XmlReader.GetAttribute(name);
			if (valueStr == null) return defaultValue;
			try
			{
				return Convert.ToBoolean(valueStr);
			}
			catch (FormatException)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Any exception from ColorTranslator.FromHtml, such as on an unknown colour name, falls
		/// back to defaultValue.
		/// </summary>
		protected Color SafeAttributeColor(string name, Color defaultValue)
		{
			string valueStr = XmlReader.GetAttribute(name);
			if (valueStr == null) return defaultValue;
			try
			{
				return ColorTranslator.FromHtml(valueStr);
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Parses the enum member by name; an unknown name or any other parse error yields
		/// defaultValue.
		/// </summary>
		protected OverridableBoolCharacterStyle SafeAttributeOverridableBool(string name, OverridableBoolCharacterStyle defaultValue)
		{
			string valueStr = XmlReader.GetAttribute(name);
			if (valueStr == null) return defaultValue;
			try
			{
				return (OverridableBoolCharacterStyle)Enum.Parse(typeof(OverridableBoolCharacterStyle), valueStr);
			}
			catch (Exception)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Parses with the current culture, the same culture the writers use when formatting
		/// floats; text that is not a number gives defaultValue.
		/// </summary>
		protected float SafeAttributeFloat(string name, float defaultValue)
		{
			string valueStr = XmlReader.GetAttribute(name);
			if (valueStr == null) return defaultValue;
			try
			{
				return (float)Convert.ToDouble(valueStr);
			}
			catch (FormatException)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Only FormatException is caught, so a number outside the int range raises
		/// OverflowException to the caller.
		/// </summary>
		protected int SafeAttributeInt(string name, int defaultValue)
		{
			string valueStr = XmlReader.GetAttribute(name);
			if (valueStr == null) return defaultValue;
			try
			{
				return Convert.ToInt32(valueStr);
			}
			catch (FormatException)
			{
				return defaultValue;
			}
		}

		/// <summary>
		/// Does no parsing; an attribute present but empty comes back as an empty string rather
		/// than the default.
		/// </summary>
		protected string SafeAttributeString(string name, string defaultValue)
		{
			string valueStr = XmlReader.GetAttribute(name);
			if (valueStr == null) return defaultValue;
			return valueStr;
		}

		/// <summary>
		/// Attributes are read while the reader is still on DocumentLayout, before Read moves it on
		/// to the children.
		/// </summary>
		protected void ReadDocumentLayout(WordProcessorDocument document)
		{
			document.IsColor = SafeAttributeBool("IsColor", true);
			document.IsLandscape = SafeAttributeBool("IsLandscape", false);
			// An empty element such as <DocumentLayout/> produces no EndElement node, so without
			// this check the loop would read on into the following siblings looking for one. The
			// same check guards every looping reader below.
			if (XmlReader.IsEmptyElement) return;

			while (XmlReader.Read())
			{
				switch (XmlReader.NodeType)
				{
					case XmlNodeType.Element:
						// Only the child elements present change the document; a missing ForeColor
						// or Numbering element leaves the current values as they were.
						if (XmlReader.Name == "DefaultFont")
						{
							Font font = null;
							// ReadFont only reads attributes, so the reader stays on DefaultFont
							// and the loop carries on from there.
							ReadFont(ref font, "DefaultFont");
							document.DefaultFont = font;
						}
						else if (XmlReader.Name == "ForeColor")
						{
							document.DefaultFontColor = SafeAttributeColor("Value", Color.Black);
						}
						else if (XmlReader.Name == "Page")
						{
							// A fresh PageMargins is filled and then assigned, so any side missing
							// from the element takes the DefaultPageMargins value rather than the
							// document's previous one.
							PageMargins pageMargins = new PageMargins();
							ReadPageMargins(ref pageMargins);
							document.PageMargins = pageMargins;
						}
						else if (XmlReader.Name == "Numbering")
						{
							document.UniformNumberSpacing = SafeAttributeBool("UniformSpacing", true);
							document.NumberingSpacing = SafeAttributeFloat("SpacingInterval", 0.25f);
						}
						break;

					case XmlNodeType.EndElement:
						if (XmlReader.Name == "DocumentLayout")
							return;
						break;
				}
			}
		}

		/// <summary>
		/// Stops at the PageHeader end tag; a Paragraphs child inside is handled here, not by the
		/// top-level loop in ReadDocument.
		/// </summary>
		protected void ReadPageHeader(PageBanner header)
		{
			if (XmlReader.IsEmptyElement) return;
			while (XmlReader.Read())
			{
				switch (XmlReader.NodeType)
				{
					case XmlNodeType.Element:
						if (XmlReader.Name == "Paragraphs")
						{
							ReadParagraphs(header.Paragraphs);
						}
						break;

					case XmlNodeType.EndElement:
						if (XmlReader.Name == "PageHeader")
							return;
						break;
				}
			}
		}

		/// <summary>
		/// Same walk as ReadPageHeader, ending at the PageFooter end tag.
		/// </summary>
		protected void ReadPageFooter(PageBanner footer)
		{
			if (XmlReader.IsEmptyElement) return;
			while (XmlReader.Read())
			{
				switch (XmlReader.NodeType)
				{
					case XmlNodeType.Element:
						if (XmlReader.Name == "Paragraphs")
						{
							ReadParagraphs(footer.Paragraphs);
						}
						break;

					case XmlNodeType.EndElement:
						if (XmlReader.Name == "PageFooter")
							return;
						break;
				}
			}
		}

		/// <summary>
		/// Combines the four flag attributes into a FontStyle and builds a new font from Name and
		/// Size, using Times New Roman and 12 points when those are missing, then hands it back
		/// through font.
		/// </summary>
		protected void ReadFont(ref Font font, string elementName)
		{
			FontStyle fontStyle = FontStyle.Regular;
			if (SafeAttributeBool("Bold", false)) fontStyle |= FontStyle.Bold;
			if (SafeAttributeBool("Italic", false)) fontStyle |= FontStyle.Italic;
			if (SafeAttributeBool("Underline", false)) fontStyle |= FontStyle.Underline;
			if (SafeAttributeBool("Strikeout", false)) fontStyle |= FontStyle.Strikeout;
			font = new Font(SafeAttributeString("Name", "Times New Roman"), SafeAttributeFloat("Size", 12.0f), fontStyle);
		}

		/// <summary>
		/// Every side missing from the element takes the DefaultPageMargins value, the same default
		/// the writer compares against.
		/// </summary>
		protected void ReadPageMargins(ref PageMargins pageMargins)
		{
			pageMargins.Left = SafeAttributeFloat("MarginLeft", PageMargins.DefaultPageMargins.Left);
			pageMargins.Top = SafeAttributeFloat("MarginTop", PageMargins.DefaultPageMargins.Top);
			pageMargins.Right = SafeAttributeFloat("MarginRight", PageMargins.DefaultPageMargins.Right);
			pageMargins.Bottom = SafeAttributeFloat("MarginBottom", PageMargins.DefaultPageMargins.Bottom);
		}

		/// <summary>
		/// Each paragraph is appended to the list before its children are read, so it is already in
		/// the list if reading its contents throws.
		/// </summary>
		protected void ReadParagraphs(Paragraphs paragraphs)
		{
			if (XmlReader.IsEmptyElement) return;

			while (XmlReader.Read())
			{
				switch (XmlReader.NodeType)
				{
					case XmlNodeType.Element:
						if (XmlReader.Name == "TextParagraph")
						{
							TextParagraph paragraph = new TextParagraph();
							paragraphs.AddLast(paragraph);
							ReadTextParagraph(paragraph);
						}
						else if (XmlReader.Name == "PageBreak")
						{
							PageBreak paragraph = new PageBreak();
							paragraphs.AddLast(paragraph);
							ReadPageBreak(paragraph);
						}
						break;

					case XmlNodeType.EndElement:
						if (XmlReader.Name == "Paragraphs")
							return;
						break;
				}
			}
		}

		/// <summary>
		/// Always throws an XmlException naming the reader's current node and value; it never
		/// returns.
		/// </summary>
		protected void DoInvalidFormatException()
		{
			throw new XmlException("Invalid document format in node " + XmlReader.Name + " with value " + XmlReader.Value);
		}

		/// <summary>
		/// Only attributes are read; ParagraphStyle has no children, so the reader is left on that
		/// element for the caller's loop.
		/// </summary>
		protected void ReadParagraphStyle(ParagraphStyle style)
		{
			style.KeepWithFollowing = SafeAttributeBool("KeepWithFollowing", ParagraphStyle.DefaultKeepWithFollowing);
			style.KeepTogether = SafeAttributeBool("KeepTogether", ParagraphStyle.DefaultKeepTogether);
		}

		/// <summary>
		/// Each child element present resets its own settings, with missing attributes taking
		/// defaults; children that are absent leave the style's earlier values.
		/// </summary>
		protected void ReadTextParagraphStyle(TextParagraphStyle style)
		{
			if (XmlReader.IsEmptyElement) return;

			while (XmlReader.Read())
			{
				switch (XmlReader.NodeType)
				{
					case XmlNodeType.Element:
						if (XmlReader.Name == "Indentation")
						{
							if (XmlReader.GetAttribute("Mode") != null)
							{
								// Enum.Parse throws ArgumentException on an unknown name, which is
								// turned into the FirstLine default.
								try
								{
									style.IndentMode = (ParagraphIndentMode)Enum.Parse(typeof(ParagraphIndentMode), XmlReader.GetAttribute("Mode"));
								}
								catch (ArgumentException)
								{
									style.IndentMode = ParagraphIndentMode.FirstLine;
								}
							}
							else
							{
								style.IndentMode = ParagraphIndentMode.FirstLine;
							}
							style.Indent = SafeAttributeFloat("Amount", 0.0f);
						}
						else if (XmlReader.Name == "LineSpacing")
						{
							if (XmlReader.GetAttribute("Mode") != null)
							{
								try
								{
									style.LineSpacing = (LineSpacingMode)Enum.Parse(typeof(LineSpacingMode), XmlReader.GetAttribute("Mode"));
								}
								catch (ArgumentException)
								{
									style.LineSpacing = LineSpacingMode.Single;
								}
							}
							else
							{
								style.LineSpacing = LineSpacingMode.Single;
							}
						}
						else if (XmlReader.Name == "Spacing" || XmlReader.Name == "Padding")
						{
							// Both Spacing, which the writer uses, and Padding are accepted with
							// the same attributes.
							style.SpaceBefore = SafeAttributeFloat("Top", 0.0f);
							style.SpaceAfter = SafeAttributeFloat("Bottom", 0.0f);
							style.MarginLeft = SafeAttributeFloat("Left", 0.0f);
							style.MarginRight = SafeAttributeFloat("Right", 0.0f);

							// A missing InnerPadding becomes "0,0,0,0"; text that does not split
							// into exactly four parts, or a part that will not parse, leaves
							// Padding unchanged.
							string[] padding = SafeAttributeString("InnerPadding", "0,0,0,0").Split(',');
							if (padding.Length == 4)
							{
								try
								{
									style.Padding = new ParagraphPadding((float)Convert.ToDouble(padding[0], CultureInfo.InvariantCulture), (float)Convert.ToDouble(padding[1], CultureInfo.InvariantCulture), (float)Convert.ToDouble(padding[2], CultureInfo.InvariantCulture), (float)Convert.ToDouble(padding[3], CultureInfo.InvariantCulture));
								}
								catch (FormatException)
								{
								}
							}
						}
						else if (XmlReader.Name == "Alignment")
						{
							if (XmlReader.GetAttribute("Horizontal") != null)
							{
								try
								{
									style.HorizontalAlignment = (ParagraphAlignment)Enum.Parse(typeof(ParagraphAlignment), XmlReader.GetAttribute("Horizontal"));
								}
								catch (ArgumentException)
								{
									style.HorizontalAlignment = ParagraphAlignment.Left;
								}
							}
							else
							{
								style.HorizontalAlignment = ParagraphAlignment.Left;
							}
						}
						else if (XmlReader.Name == "BulletsAndNumbering")
						{
							if (XmlReader.GetAttribute("Mode") != null)
							{
								try
								{
									style.BulletStyle = (BulletsAndNumberingStyle)Enum.Parse(typeof(BulletsAndNumberingStyle), XmlReader.GetAttribute("Mode"));
								}
								catch (ArgumentException)
								{
									style.BulletStyle = BulletsAndNumberingStyle.None;
								}
							}
							else
							{
								style.BulletStyle = BulletsAndNumberingStyle.None;
							}
							// A missing OutlineLevel reads as 1, while a missing ResetNumbering
							// reads as false.
							style.OutlineLevel = SafeAttributeInt("OutlineLevel", 1);
							style.ResetNumbering = SafeAttributeBool("ResetNumbering", false);
						}
						else if (XmlReader.Name == "Border")
						{
							ReadBorder(style.Border);
						}
						else if (XmlReader.Name == "CharacterStyle")
						{
							ReadCharacterStyleOverride(style.DefaultCharacterStyle);
						}
						break;

					case XmlNodeType.EndElement:
						if (XmlReader.Name == "TextParagraphStyle")
							return;
						break;
				}
			}
		}

		/// <summary>
		/// Each edge element found updates the matching side of the given border in place; edges
		/// not present keep their current values.
		/// </summary>
		private void ReadBorder(Border border)
		{
			if (XmlReader.IsEmptyElement) return;

			while (XmlReader.Read())
			{
				switch (XmlReader.NodeType)
				{
					case XmlNodeType.Element:
						if (XmlReader.Name == "LeftEdge")
						{
							ReadBorderEdge("LeftEdge", border.Left);
						}
						else if (XmlReader.Name == "TopEdge")
						{
							ReadBorderEdge("TopEdge", border.Top);
						}
						else if (XmlReader.Name == "RightEdge")
						{
							ReadBorderEdge("RightEdge", border.Right);
						}
						else if (XmlReader.Name == "BottomEdge")
						{
							ReadBorderEdge("BottomEdge", border.Bottom);
						}
						break;
					case XmlNodeType.EndElement:
						if (XmlReader.Name == "Border")
							return;
						break;
				}
			}
		}

		/// <summary>
		/// A missing Style, or an unknown name that makes Enum.Parse throw ArgumentException, gives
		/// None; width and colour fall back to the same defaults GetBorderEdgeElement compares
		/// against.
		/// </summary>
		private void ReadBorderEdge(string edgeName, BorderEdge edge)
		{
			try
			{
				if (XmlReader.GetAttribute("Style") == null)
				{
					edge.Style = BorderEdgeStyle.None;
				}
				else
				{
					edge.Style = (BorderEdgeStyle)Enum.Parse(typeof(BorderEdgeStyle), XmlReader.GetAttribute("Style"));
				}
			}
			catch (ArgumentException)
			{
				edge.Style = BorderEdgeStyle.None;
			}

			edge.Width = SafeAttributeFloat("Width", 0.5f);
			edge.Color = SafeAttributeColor("Color", Color.Empty);
		}

		/// <summary>
		/// A missing First or Length reads as zero, matching what GetCharacterRangeElement leaves
		/// out.
		/// </summary>
		protected void ReadCharacterRange(ref CharacterRange range)
		{
			range.First = SafeAttributeInt("First", 0);
			range.Length = SafeAttributeInt("Length", 0);
		}

		/// <summary>
		/// Every property is assigned, so each attribute the writer left out comes back as its
		/// not-overridden value instead of keeping an earlier setting.
		/// </summary>
		protected void ReadCharacterStyleOverride(CharacterStyleOverride styleOverride)
		{
			styleOverride.FontFamily = SafeAttributeString("FontFamily", null);
			styleOverride.FontSize = SafeAttributeFloat("FontSize", 0.0f);
			styleOverride.FontBold = SafeAttributeOverridableBool("FontBold", OverridableBoolCharacterStyle.Default);
			styleOverride.FontItalic = SafeAttributeOverridableBool("FontItalic", OverridableBoolCharacterStyle.Default);
			styleOverride.FontUnderline = SafeAttributeOverridableBool("FontUnderline", OverridableBoolCharacterStyle.Default);
			styleOverride.FontStrikeout = SafeAttributeOverridableBool("FontStrikeout", OverridableBoolCharacterStyle.Default);
			styleOverride.FontColor = SafeAttributeColor("FontColor", Color.Empty);
			styleOverride.BackgroundColor = SafeAttributeColor("BackgroundColor", Color.Empty);
			if (XmlReader.GetAttribute("DisplayMode") != null)
			{
				try
				{
					styleOverride.DisplayMode = (StyleDisplayMode)Enum.Parse(typeof(StyleDisplayMode), XmlReader.GetAttribute("DisplayMode"));
				}
				catch (Exception)
				{
					styleOverride.DisplayMode = StyleDisplayMode.All;
				}
			}
			else
			{
				styleOverride.DisplayMode = StyleDisplayMode.All;
			}

			if (XmlReader.GetAttribute("WordBreakStyle") != null)
			{
				try
				{
					styleOverride.WordBreakStyle = (WordBreakStyles)Enum.Parse(typeof(WordBreakStyles), XmlReader.GetAttribute("WordBreakStyle"));
				}
				catch (Exception)
				{
					styleOverride.WordBreakStyle = WordBreakStyles.Default;
				}
			}
			else
			{
				styleOverride.WordBreakStyle = WordBreakStyles.Default;
			}
		}

		/// <summary>
		/// Collects a Range and a CharacterStyle from the children in whichever order they appear,
		/// then applies them in the finally block, so the style is applied when the end tag is
		/// reached and also when reading throws partway. A Length of zero, including a missing
		/// Range element, applies nothing.
		/// </summary>
		protected void ReadTextParagraphStyleAssignment(TextParagraph paragraph)
		{
			if (XmlReader.IsEmptyElement) return;

			CharacterRange range = new CharacterRange();
			CharacterStyleOverride styleOverride = new CharacterStyleOverride();

			try
			{
				while (XmlReader.Read())
				{
					switch (XmlReader.NodeType)
					{
						case XmlNodeType.Element:
							if (XmlReader.Name == "Range")
								ReadCharacterRange(ref range);
							else if (XmlReader.Name == "CharacterStyle")
								ReadCharacterStyleOverride(styleOverride);
							break;

						case XmlNodeType.EndElement:
							if (XmlReader.Name == "StyleAssignment")
								return;
							break;
					}
				}
			}
			finally
			{
				if (range.Length > 0)
					paragraph.ApplyCharacterStyle(range, styleOverride);
			}
		}

		/// <summary>
		/// Reads each StyleAssignment in turn until the StyleAssignments end tag.
		/// </summary>
		protected void ReadTextParagraphStyleAssignments(TextParagraph paragraph)
		{
			if (XmlReader.IsEmptyElement) return;

			while (XmlReader.Read())
			{
				switch (XmlReader.NodeType)
				{
					case XmlNodeType.Element:
						if (XmlReader.Name == "StyleAssignment")
						{
							ReadTextParagraphStyleAssignment(paragraph);
						}
						break;

					case XmlNodeType.EndElement:
						if (XmlReader.Name == "StyleAssignments")
							return;
						break;
				}
			}
		}


		/// <summary>
		/// Dispatches each known child to its reader and returns at the TextParagraph end tag; an
		/// empty &lt;TextParagraph/&gt; leaves the new paragraph with its defaults.
		/// </summary>
		protected void ReadTextParagraph(TextParagraph paragraph)
		{
			if (XmlReader.IsEmptyElement) return;

			while (XmlReader.Read())
			{
				switch (XmlReader.NodeType)
				{
					case XmlNodeType.Element:
						if (XmlReader.Name == "DocumentAttributes")
						{
							ReadDocumentAttributes(paragraph.Attributes);
						}
						else if (XmlReader.Name == "ParagraphStyle")
						{
							ReadParagraphStyle(paragraph.ParagraphStyle);
						}
						else if (XmlReader.Name == "TextParagraphStyle")
						{
							ReadTextParagraphStyle(paragraph.Style);
						}
						else if (XmlReader.Name == "Contents")
						{
							// ReadString returns the CDATA text; XML parsing turns each \r\n into
							// \n, so FixBrokenLineEndings restores \r\n before the escaped
							// sequences are turned back into characters.
							paragraph.Text = UnescapeCharacterEntities(FixBrokenLineEndings(XmlReader.ReadString()));
						}
						else if (XmlReader.Name == "StyleAssignments")
						{
							ReadTextParagraphStyleAssignments(paragraph);
						}
						break;

					case XmlNodeType.EndElement:
						if (XmlReader.Name == "TextParagraph")
							return;
						break;
				}
			}
		}

		/// <summary>
		/// Reads only the attributes and paragraph style of a page break, stopping at the PageBreak
		/// end tag.
		/// </summary>
		protected void ReadPageBreak(PageBreak paragraph)
		{
			if (XmlReader.IsEmptyElement) return;

			while (XmlReader.Read())
			{
				switch (XmlReader.NodeType)
				{
					case XmlNodeType.Element:
						if (XmlReader.Name == "DocumentAttributes")
						{
							ReadDocumentAttributes(paragraph.Attributes);
						}
						else if (XmlReader.Name == "ParagraphStyle")
						{
							ReadParagraphStyle(paragraph.ParagraphStyle);
						}
						break;

					case XmlNodeType.EndElement:
						if (XmlReader.Name == "PageBreak")
							return;
						break;
				}
			}
		}


		/// <summary>
		/// Each Attribute element sets one entry by its Name, with the value decoded by
		/// PreprocessReadAttribute and then by the ReadAttribute handlers.
		/// </summary>
		protected void ReadDocumentAttributes(DocumentAttributes attributes)
		{
			if (XmlReader.IsEmptyElement) return;

			while (XmlReader.Read())
			{
				switch (XmlReader.NodeType)
				{
					case XmlNodeType.Element:
						if (XmlReader.Name == "Attribute")
						{
							// Name must be fetched before ReadString, which moves the reader off
							// the element. An Attribute with no CDATA child gives an empty data
							// string, so its value stays null unless a handler sets it.
							string attributeName = XmlReader.GetAttribute("Name");
							object attributeValue = null;
							string data = XmlReader.ReadString();
							PreprocessReadAttribute(attributeName, data, ref attributeValue);
							InvokeReadAttribute(attributeName, data, ref attributeValue);
							attributes[attributeName] = attributeValue;
						}
						break;

					case XmlNodeType.EndElement:
						if (XmlReader.Name == "DocumentAttributes")
							return;
						break;
				}
			}
		}




	}
}
