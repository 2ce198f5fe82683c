/*
 * Tests the WordProcessor control hosted in a shown form, feeding it keys, characters and mouse
 * clicks through its protected event handlers. Each test starts from a new form and control,
 * created in the constructor and disposed after the test. Every simulated input runs
 * Application.DoEvents so pending layout and painting finish before the next step or assertion.
 * The checks read the resulting text, the paragraph list, the selection and the positions the
 * renderer reports.
 */
using System;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Brinotro.DocumentModel;
using Brinotro.Windows.Forms;
using Xunit;

namespace Brinotro.Tests
{
	/// <summary>
	/// The WordProcessor control (003) in a form, driven with keys as a user types them, laying out
	/// and painting through the GDI stand-in.
	/// </summary>
	public class WordProcessorTests : IDisposable
	{
		/// <summary>
		/// The form is 400 pixels high, which is what makes the forty-line test scroll.
		/// </summary>
		readonly Form _form = new Form { Width = 500, Height = 400 };
		readonly WordProcessor _wp = new WordProcessor { Dock = DockStyle.Fill };

		public WordProcessorTests()
		{
			_form.Controls.Add(_wp);
			_form.Show();
			_wp.Focus();
			// Pending messages are processed so the control is created, shown and laid out before
			// a test sends input.
			Application.DoEvents();
		}

		public void Dispose()
		{
			_form.Dispose();
		}

		void Type(string text)
		{
			foreach (char c in text)
				Invoke("OnKeyPress", new KeyPressEventArgs(c));
		}

		void Key(Keys key)
		{
			Invoke("OnKeyDown", new KeyEventArgs(key));
		}

		void Invoke(string method, EventArgs e)
		{
			// The handlers are protected, so they are reached through reflection; DoEvents
			// afterwards lets the control finish any work queued by the input.
			typeof(WordProcessor).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(_wp, new object[] { e });
			Application.DoEvents();
		}

		[Fact]
		public void TypedKeysReachTheDocumentAndEnterSplitsAParagraph()
		{
			Type("Hello world");
			Assert.Equal("Hello world", _wp.Text);
			// Two Lefts from the end of "Hello world" put the caret between "wor" and "ld", so
			// Enter splits there and "!" opens the second paragraph, giving "Hello wor\r\n!ld".
			Key(Keys.Left);
			Key(Keys.Left);
			Key(Keys.Enter);
			Type("!");
			Assert.Equal("Hello wor\r\n!ld", _wp.Text);
			Assert.Equal(2, _wp.Document.Paragraphs.Count);
		}

		[Fact]
		public void DeleteAndBackspaceRemoveCharactersAndBreaksAndUndoPutsThemBack()
		{
			Type("ab");
			Key(Keys.Enter);
			Type("cd");
			Key(Keys.Home);
			// Backspace at the start of "cd" removes the paragraph break, joining "ab" and "cd";
			// Delete then removes the "c" after the caret.
			Key(Keys.Back);
			Assert.Equal("abcd", _wp.Text);
			Key(Keys.Delete);
			Assert.Equal("abd", _wp.Text);
			// Undo puts the text back where it was deleted, wherever the caret is now.
			Key(Keys.End);
			// The first undo restores the deleted "c", the second the paragraph break, and redo
			// removes the break again.
			Key(Keys.Control | Keys.Z);
			Assert.Equal("abcd", _wp.Text);
			Key(Keys.Control | Keys.Z);
			Assert.Equal("ab\r\ncd", _wp.Text);
			Key(Keys.Control | Keys.Y);
			Assert.Equal("abcd", _wp.Text);

			// A page break deleted with the caret on it comes back on undo and goes again on redo;
			// deleting nothing at the end of the document undoes to nothing.
			PageBreak pageBreak = new PageBreak();
			// The break and the "ef" paragraph are added straight to the document, and the caret
			// is set on the break.
			_wp.Document.Paragraphs.AddLast(pageBreak);
			_wp.Document.Paragraphs.AddLast(new TextParagraph("ef"));
			_wp.Selection.SetSelection(new DocumentPosition(pageBreak, 0));
			Key(Keys.Delete);
			Assert.Equal(2, _wp.Document.Paragraphs.Count);
			Key(Keys.Control | Keys.Z);
			Assert.IsType<PageBreak>(_wp.Document.Paragraphs.First.NextParagraph);
			Key(Keys.Control | Keys.Y);
			Assert.Equal(2, _wp.Document.Paragraphs.Count);
			// Ctrl+End puts the caret at the end of "ef", where Delete has nothing to remove.
			Key(Keys.Control | Keys.End);
			Key(Keys.Delete);
			Key(Keys.Control | Keys.Z);
			Assert.Equal("abcd\r\nef", _wp.Text);
		}

		void Click(int x, int y)
		{
			Invoke("OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
			Invoke("OnMouseUp", new MouseEventArgs(MouseButtons.Left, 1, x, y, 0));
		}

		[Fact]
		public void TypingRightOfALinesEndAppendsToTheLine()
		{
			Type("First line");
			Key(Keys.Enter);
			Type("Second line");
			Point end = _wp.Renderer.GetDocumentPositionInformation(_wp.Selection.End).DocumentPoint;
			// The click is near the right edge, two pixels below the top of the last line, well to
			// the right of its text.
			Click(_wp.ClientSize.Width - 20, end.Y + 2);
			Assert.True(_wp.Selection.End.IsAfterCharacter);
			Type("XYZ");
			Assert.Equal("First line\r\nSecond lineXYZ", _wp.Text);
		}

		[Fact]
		public void ScrolledWindowPaintsTheTextItShows()
		{
			// Forty lines are taller than the form, so typing them scrolls the control and
			// AutoScrollPosition.Y turns negative.
			for (int i = 0; i < 40; i++)
			{
				Type("line " + i);
				Key(Keys.Enter);
			}
			Assert.True(_wp.AutoScrollPosition.Y < 0);
			using (Bitmap shown = new Bitmap(_wp.ClientSize.Width, _wp.ClientSize.Height))
			{
				using (Graphics g = Graphics.FromImage(shown))
					Invoke("OnPaint", new PaintEventArgs(g, _wp.ClientRectangle));
				// Painting the scrolled view must still draw text: at least one dark pixel.
				Assert.Contains(Enumerable.Range(0, shown.Height).SelectMany(y => Enumerable.Range(0, shown.Width).Select(x => shown.GetPixel(x, y))), c => c.R < 128);
			}
		}

		[Fact]
		public void DownVisitsEachLine()
		{
			Type("Line a");
			Key(Keys.Enter);
			Type("Line b");
			_wp.Document.Paragraphs.AddLast(new PageBreak());
			_wp.Document.Paragraphs.AddLast(new TextParagraph("Line c"));
			_wp.Document.Paragraphs.AddLast(new TextParagraph("Line d"));
			// The caret starts at the first paragraph; each Down must land on the next line, and
			// the page break counts as one stop.
			_wp.Selection.SetSelection(new DocumentPosition(_wp.Document.Paragraphs.First, 0));
			string visited = "";
			for (int i = 0; i < 5; i++)
			{
				visited += (_wp.Selection.End.Paragraph is PageBreak ? "break" : ((TextParagraph)_wp.Selection.End.Paragraph).Text) + "|";
				Key(Keys.Down);
			}
			Assert.Equal("Line a|Line b|break|Line c|Line d|", visited);
		}

		[Fact]
		public void CopyAndPasteASelection()
		{
			Type("one two");
			Key(Keys.Home);
			// Three Shift+Right from the start of "one two" select "one".
			Key(Keys.Shift | Keys.Right);
			Key(Keys.Shift | Keys.Right);
			Key(Keys.Shift | Keys.Right);
			Assert.Equal("one", _wp.Selection.Text);
			Key(Keys.Control | Keys.C);
			Key(Keys.End);
			Assert.True(_wp.Selection.CanPaste);
			Key(Keys.Control | Keys.V);
			Assert.Equal("one twoone", _wp.Text);
			// A selection made from right to left.
			for (int i = 0; i < 3; i++)
				Key(Keys.Shift | Keys.Left);
			Assert.Equal("one", _wp.Selection.Text);
		}

		int Top(Paragraph paragraph)
		{
			// Top and Left read the renderer's point for the start of a paragraph.
			return _wp.Renderer.GetDocumentPositionInformation(new DocumentPosition(paragraph, 0)).DocumentPoint.Y;
		}

		int Left(Paragraph paragraph)
		{
			return _wp.Renderer.GetDocumentPositionInformation(new DocumentPosition(paragraph, 0)).DocumentPoint.X;
		}

		[Fact]
		public void LineSpacingAndNumberWidthsMoveTheText()
		{
			Type("a");
			Key(Keys.Enter);
			Type("b");
			TextParagraph first = (TextParagraph)_wp.Document.Paragraphs.First;
			int single = Top(first.NextParagraph);
			first.Style.LineSpacing = LineSpacingMode.Double;
			Application.DoEvents();
			Assert.True(Top(first.NextParagraph) > single);

			// Numbered paragraphs share the width of the widest number as soon as it appears: here
			// VIII., when the eighth paragraph is numbered too. (The widths are not rounded to
			// stops here.)
			_wp.Document.NumberingSpacing = 0.01f;
			for (int i = 0; i < 6; i++)
				_wp.Document.Paragraphs.AddLast(new TextParagraph("item"));
			for (Paragraph p = first; p != _wp.Document.Paragraphs.Last; p = p.NextParagraph)
				((TextParagraph)p).Style.BulletStyle = BulletsAndNumberingStyle.Numbering;
			// Typing makes the control lay out again with seven numbers before the eighth is
			// numbered VIII.
			Type("!");
			((TextParagraph)_wp.Document.Paragraphs.Last).Style.BulletStyle = BulletsAndNumberingStyle.Numbering;
			// The first and the last paragraph must start at the same x, so the width of the
			// widest number is shared.
			Assert.Equal(Left(_wp.Document.Paragraphs.Last), Left(first));
		}

		[Fact]
		public void FindAndReplaceInTheControl()
		{
			Type("cat hat cat catalogue");
			TextFindReplace find = new TextFindReplace { FindItem = new WordProcessorFindItem(_wp), IsMatchWholeWord = true };
			Key(Keys.Control | Keys.Home);
			Assert.True(find.FindNext("hat") >= 0);
			Assert.Equal("hat", _wp.Selection.Text);
			Key(Keys.Home);
			// With whole word on, "catalogue" is not matched, so only the two "cat" words are
			// replaced.
			Assert.Equal(2, find.ReplaceAll("cat", "dog"));
			Assert.Equal("dog hat dog catalogue", _wp.Text);
		}

		[Fact]
		public void DocumentSizeAndCaretGrowWithTheText()
		{
			Type("x");
			// Size is the renderer's laid-out document size after one character.
			Size small = _wp.Renderer.Size;
			Point caret = _wp.Renderer.GetDocumentPositionInformation(_wp.Selection.End).DocumentPoint;
			Type("xxxxxxxx");
			Assert.True(_wp.Renderer.GetDocumentPositionInformation(_wp.Selection.End).DocumentPoint.X > caret.X);
			for (int i = 0; i < 5; i++)
				Key(Keys.Enter);
			// Five new paragraphs must make the document taller and move the caret lower.
			Assert.True(_wp.Renderer.Size.Height > small.Height);
			Assert.True(_wp.Renderer.GetDocumentPositionInformation(_wp.Selection.End).DocumentPoint.Y > caret.Y);
		}
	}
}
