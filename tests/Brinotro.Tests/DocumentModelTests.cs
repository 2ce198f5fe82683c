/*
 * Builds word-processor documents in code and checks their structure, header field evaluation,
 * outline numbering, character styles under edits, and round trips through the XML and plain-text
 * serializers. Build makes one sample document: a bold-prefixed numbered title, a page break, a
 * second paragraph, a header with a page-number field, margins, landscape orientation, a font and
 * attributes. Texts flattens a paragraph chain into strings, and SaveAndRead writes XML to memory
 * and reads it back through CreateSerializer. CreateSerializer picks the reader from the stream's
 * content, which is why both the XML and the text tests go through it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using Brinotro.DocumentModel;
using Xunit;

namespace Brinotro.Tests
{
	/// <summary>
	/// The word-processor document model (003) and its XML and text files.
	/// </summary>
	public class DocumentModelTests
	{
		static WordProcessorDocument Build()
		{
			WordProcessorDocument document = new WordProcessorDocument();
			TextParagraph title = new TextParagraph("Report title");
			title.Style.OutlineLevel = 1;
			title.Style.BulletStyle = BulletsAndNumberingStyle.Numbering;
			CharacterStyleOverride bold = new CharacterStyleOverride();
			bold.FontBold = OverridableBoolCharacterStyle.True;
			// The range (0, 6) covers the first six characters, "Report". Character 0 is therefore
			// bold and character 6, the space, is not, as checked after reading back.
			title.ApplyCharacterStyle(new CharacterRange(0, 6), bold);
			title.ParagraphStyle.KeepWithFollowing = true;
			title.Attributes["Author"] = "Ann";
			document.Paragraphs.AddLast(title);
			document.Paragraphs.AddLast(new PageBreak());
			document.Paragraphs.AddLast(new TextParagraph("Second page"));
			document.PageHeader.Paragraphs.AddLast(new TextParagraph("Page {$PageNumber$}"));
			// The third argument is the right margin, which the XML test reads back as 0.75.
			document.PageMargins = new PageMargins(0.5f, 1f, 0.75f, 1.25f);
			document.IsLandscape = true;
			document.DefaultFont = new Font("Arial", 10f);
			document.Attributes["Client"] = "Acme";
			return document;
		}

		static string[] Texts(Paragraphs paragraphs)
		{
			List<string> texts = new List<string>();
			// Paragraphs form a linked chain. The loop follows NextParagraph from First until
			// null, and any paragraph that is not a TextParagraph is shown as the page-break
			// marker.
			for (Paragraph p = paragraphs.First; p != null; p = p.NextParagraph)
				texts.Add(p is TextParagraph ? ((TextParagraph)p).Text : "<page break>");
			return texts.ToArray();
		}

		static WordProcessorDocument SaveAndRead(WordProcessorDocument document)
		{
			MemoryStream stream = new MemoryStream();
			new WordProcessorDocumentXmlSerializer(stream) { PrettyPrint = true }.WriteDocument(document);
			// Rewinds the stream so the reader starts at the beginning of what was just written.
			stream.Position = 0;
			WordProcessorDocument back = new WordProcessorDocument();
			// CreateSerializer picks the serializer from the stream, so this also checks that XML
			// output is recognised as XML.
			WordProcessorDocumentSerializer.CreateSerializer(stream).ReadDocument(back);
			return back;
		}

		[Fact]
		public void DocumentBuiltInCodeKeepsOrderAndEvaluatesHeaderFields()
		{
			WordProcessorDocument document = Build();
			Assert.Equal(new[] { "Report title", "<page break>", "Second page" }, Texts(document.Paragraphs));
			Assert.True(document.Paragraphs.First.IsBefore(document.Paragraphs.Last));
			Assert.True(document.Paragraphs.Last.IsAfter(document.Paragraphs.First));
			// A header paragraph reports the owning document as its Document, not the header.
			Assert.Same(document, document.PageHeader.Paragraphs.First.Document);

			// EvaluateFields returns a new paragraph chain with each key replaced by its value's
			// text. The header's own paragraphs keep the field, as the next assertion shows.
			Paragraphs header = document.PageHeader.EvaluateFields(new Dictionary<string, object> { { "{$PageNumber$}", 3 } });
			Assert.Equal(new[] { "Page 3" }, Texts(header));
			Assert.Equal(new[] { "Page {$PageNumber$}" }, Texts(document.PageHeader.Paragraphs));
			// A value that holds its own key is put in once.
			System.Threading.Tasks.Task<Paragraphs> again = System.Threading.Tasks.Task.Run(() => document.PageHeader.EvaluateFields(new Dictionary<string, object> { { "{$PageNumber$}", "{$PageNumber$}!" } }));
			// The ten-second wait turns endless re-substitution of the key into a test failure
			// rather than a hang.
			Assert.True(again.Wait(10000));
			Assert.Equal(new[] { "Page {$PageNumber$}!" }, Texts(again.Result));
		}

		[Fact]
		public void XmlFileKeepsStylesLayoutAndAttributes()
		{
			WordProcessorDocument document = Build();
			TextParagraph second = (TextParagraph)document.Paragraphs.Last;
			second.Style.Padding = new ParagraphPadding(0.5f, 0.25f, 0.5f, 0.25f);
			// A culture whose decimal mark is a comma writes the file.
			System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
			// The previous culture is restored in finally, so later code on this thread is not
			// affected by the switch.
			System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
			WordProcessorDocument back;
			try { back = SaveAndRead(document); }
			finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
			// Reading 0.25 back while the file was written with a comma decimal mark shows that
			// the numbers in the file do not depend on the thread's culture.
			Assert.Equal(0.25f, ((TextParagraph)back.Paragraphs.Last).Style.Padding.Top);
			Assert.Equal(new[] { "Report title", "<page break>", "Second page" }, Texts(back.Paragraphs));
			TextParagraph title = (TextParagraph)back.Paragraphs.First;
			Assert.True(title.CharacterStyleAt(0).FontBold);
			// Character 6 is the first one past the bold range (0, 6).
			Assert.False(title.CharacterStyleAt(6).FontBold);
			Assert.Equal(BulletsAndNumberingStyle.Numbering, title.Style.BulletStyle);
			Assert.True(title.ParagraphStyle.KeepWithFollowing);
			Assert.Equal("Ann", title.Attributes["Author"]);
			Assert.Equal("Acme", back.Attributes["Client"]);
			Assert.Equal(new[] { "Page {$PageNumber$}" }, Texts(back.PageHeader.Paragraphs));
			Assert.True(back.IsLandscape);
			Assert.Equal(0.75f, back.PageMargins.Right);
			Assert.Equal(10f, back.DefaultFont.Size);
		}

		[Fact]
		public void PlainTextFileAndConversions()
		{
			MemoryStream stream = new MemoryStream();
			// Writes the sample document as plain text. The numbered title is written with its
			// numbering label in front.
			new WordProcessorDocumentTextSerializer(stream).WriteDocument(Build());
			stream.Position = 0;
			WordProcessorDocumentSerializer serializer = WordProcessorDocumentSerializer.CreateSerializer(stream);
			Assert.IsType<WordProcessorDocumentTextSerializer>(serializer);
			WordProcessorDocument back = new WordProcessorDocument();
			serializer.ReadDocument(back);
			// The level-1 numbered title comes back as "I." plus optional spaces before its text,
			// so in a plain-text file the numbering becomes part of the paragraph text.
			Assert.Matches(@"^I\.\s*Report title$", ((TextParagraph)back.Paragraphs.First).Text);
			Assert.Equal("Second page", ((TextParagraph)back.Paragraphs.Last).Text);

			// ToXml wraps text containing a CRLF break in an XML document. ToPlainText turns it
			// back, and splitting on the platform newline gives one entry per line.
			string xml = WordProcessorDocumentSerializer.ToXml("one\r\ntwo");
			Assert.StartsWith("<?xml ", xml);
			Assert.Equal(new[] { "one", "two" }, WordProcessorDocumentSerializer.ToPlainText(xml).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));
		}

		[Fact]
		public void OutlineNumberingCountsPerLevel()
		{
			WordProcessorDocument document = new WordProcessorDocument();
			// With levels 1, 2, 2, 1, 2, level-1 items count in Roman numerals and the level-2
			// count starts again at A after each new level-1 item, giving I., A., B., II., A.
			foreach (int level in new[] { 1, 2, 2, 1, 2 })
			{
				TextParagraph p = new TextParagraph("item");
				p.Style.BulletStyle = BulletsAndNumberingStyle.Numbering;
				p.Style.OutlineLevel = level;
				document.Paragraphs.AddLast(p);
			}
			TextParagraph[] items = new[] { 0, 1, 2, 3, 4 }.Select(i => Nth(document, i)).ToArray();
			Assert.Equal(new[] { "I.", "A.", "B.", "II.", "A." }, items.Select(p => p.NumberingText).ToArray());
			// FullNumbering puts the parent level's label in front, so the last item reads II.A.
			items[4].Style.FullNumbering = true;
			Assert.Equal("II.A.", items[4].NumberingText);
		}

		static TextParagraph Nth(WordProcessorDocument document, int n)
		{
			Paragraph p = document.Paragraphs.First;
			// Walks n links from the first paragraph, so n = 0 gives the first paragraph.
			while (n-- > 0)
				p = p.NextParagraph;
			return (TextParagraph)p;
		}

		[Fact]
		public void XmlReadingKeepsLoneLineFeedsAndUniformSpacingOff()
		{
			WordProcessorDocument document = new WordProcessorDocument();
			document.Paragraphs.AddLast(new TextParagraph("x"));
			document.UniformNumberSpacing = false;
			// Replace edits the written XML to put lone line feeds inside the paragraph's CDATA
			// text. The reader splits that text into three paragraphs.
			string xml = WordProcessorDocumentSerializer.ToXml(document, WordProcessorDocumentContent.Document).Replace("<![CDATA[x]]>", "<![CDATA[a\nb\nc]]>");
			WordProcessorDocument back = new WordProcessorDocument();
			WordProcessorDocumentSerializer.CreateSerializer(new MemoryStream(Encoding.UTF8.GetBytes(xml))).ReadDocument(back);
			Assert.Equal(new[] { "a", "b", "c" }, Texts(back.Paragraphs));
			// The false value written for UniformNumberSpacing is read back as false.
			Assert.False(back.UniformNumberSpacing);
		}

		[Fact]
		public void SettingTextKeepsTheStyleOfTheLastCharacter()
		{
			TextParagraph p = new TextParagraph("abc");
			CharacterStyleOverride bold = new CharacterStyleOverride();
			bold.FontBold = OverridableBoolCharacterStyle.True;
			p.ApplyCharacterStyle(new CharacterRange(0, 3), bold);
			// After the whole text is replaced, the new last character, at index 2, keeps the bold
			// style the old text had.
			p.Text = "xyz";
			Assert.True(p.CharacterStyleAt(2).FontBold);
		}

		[Fact]
		public void EditsKeepTheStylesOfTheTextAroundThem()
		{
			CharacterStyleOverride bold = new CharacterStyleOverride(), italic = new CharacterStyleOverride(), underline = new CharacterStyleOverride();
			bold.FontBold = italic.FontItalic = underline.FontUnderline = OverridableBoolCharacterStyle.True;
			TextParagraph p = new TextParagraph("abcdef");
			p.ApplyCharacterStyle(new CharacterRange(0, 2), bold);
			p.ApplyCharacterStyle(new CharacterRange(2, 2), italic);
			p.ApplyCharacterStyle(new CharacterRange(4, 2), underline);
			// Clearing "cd" leaves "ab" bold and "ef" underlined, and nothing italic.
			p.Clear(2, 2);
			// After Clear(2, 2) the text is "abef", four characters, so indices 0 to 3 cover all
			// of it.
			Assert.Equal(new[] { true, true, false, false }, Enumerable.Range(0, 4).Select(i => p.CharacterStyleAt(i).FontBold).ToArray());
			Assert.Equal(new[] { false, false, true, true }, Enumerable.Range(0, 4).Select(i => p.CharacterStyleAt(i).FontUnderline).ToArray());
			Assert.DoesNotContain(Enumerable.Range(0, 4), i => p.CharacterStyleAt(i).FontItalic);
			// A longer replacement of "ab" pushes "ef"'s style on with it.
			p.Replace(new CharacterRange(0, 2), "xyz");
			// Replacing two characters with three turns the text into "xyzef" and moves the
			// underline from indices 2–3 to 3–4. The new "xyz" gets no underline.
			Assert.Equal(new[] { false, false, false, true, true }, Enumerable.Range(0, 5).Select(i => p.CharacterStyleAt(i).FontUnderline).ToArray());

			// Edits of a new style, of a new default character style and of a copy's style all
			// reach the paragraph's listeners.
			int changes = 0;
			p.Changed += delegate { changes++; };
			p.Style = new TextParagraphStyle();
			p.Style.HorizontalAlignment = ParagraphAlignment.Center;
			p.Style.DefaultCharacterStyle = new CharacterStyleOverride();
			p.Style.DefaultCharacterStyle.FontBold = OverridableBoolCharacterStyle.True;
			Assert.Equal(3, changes);
			// The clone's style edit brings the total to 4. Had it also reached the original
			// paragraph's handler, the shared counter would be 5.
			TextParagraph copy = p.Clone();
			copy.Changed += delegate { changes++; };
			copy.Style.HorizontalAlignment = ParagraphAlignment.Right;
			Assert.Equal(4, changes);
		}
	}
}
