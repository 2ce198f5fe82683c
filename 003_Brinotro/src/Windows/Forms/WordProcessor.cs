using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using Brinotro.DocumentModel;

namespace Brinotro.Windows.Forms
{
	/// <summary>
	/// The word-processor editing control: shows a document through WpDocumentDisplayRenderer and
	/// edits it through its selection, with undo and redo of the transactions it runs.
	/// </summary>
	public class WordProcessor : ScrollableControl, IWPSelectableControl
	{
		private WordProcessorDocument _document;
		private WordProcessorSelection _selection;
		private WpDocumentDisplayRenderer _renderer;
		private Caret _caret;
		private Stack<WpTransaction> _undo = new Stack<WpTransaction>();
		private Stack<WpTransaction> _redo = new Stack<WpTransaction>();
		private bool _dragging;

		public WordProcessor()
		{
			SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.OptimizedDoubleBuffer | ControlStyles.UserPaint
				| ControlStyles.Selectable | ControlStyles.ResizeRedraw, true);
			BackColor = SystemColors.Window;
			Cursor = Cursors.IBeam;
			AutoScroll = true;
			_caret = new Caret(this, new Size(1, 16));
			WordProcessorDocument document = new WordProcessorDocument();
			document.Paragraphs.AddLast(new TextParagraph());
			Document = document;
		}

		/// <summary>
		/// Gets or sets the document the control edits; it must hold at least one paragraph.
		/// </summary>
		public WordProcessorDocument Document
		{
			get { return _document; }
			set
			{
				if (_renderer != null)
				{
					_renderer.SizeChanged -= Renderer_SizeChanged;
					_renderer.Dispose();
				}
				if (_selection != null)
					_selection.Changed -= Selection_Changed;
				_document = value;
				_undo.Clear();
				_redo.Clear();
				_renderer = new WpDocumentDisplayRenderer(_document, this);
				_renderer.SizeChanged += Renderer_SizeChanged;
				_renderer.Update();
				_selection = new WordProcessorSelection(_document);
				_selection.SetWordProcessor(this);
				_selection.Changed += Selection_Changed;
				AutoScrollMinSize = _renderer.Size;
				UpdateCaretPosition();
				Invalidate();
			}
		}

		public WordProcessorSelection Selection
		{
			get { return _selection; }
		}

		/// <summary>
		/// The renderer that lays out and paints the document.
		/// </summary>
		public WpDocumentDisplayRenderer Renderer
		{
			get { return _renderer; }
		}

		/// <summary>
		/// The document's text: the text paragraphs joined by "\r\n", as the selection counts
		/// indices.
		/// </summary>
		public override string Text
		{
			get
			{
				List<string> texts = new List<string>();
				for (Paragraph p = _document.Paragraphs.First; p != null; p = p.NextParagraph)
				{
					if (p is TextParagraph)
						texts.Add(((TextParagraph)p).Text);
				}
				return string.Join("\r\n", texts.ToArray());
			}
		}

		/// <summary>
		/// The text paragraph whose style new text paragraphs take: the given one, or the nearest
		/// text paragraph before it; null when there is none.
		/// </summary>
		public TextParagraph GetModelTextParagraph(Paragraph paragraph)
		{
			for (Paragraph p = paragraph; p != null; p = p.PreviousParagraph)
			{
				if (p is TextParagraph)
					return (TextParagraph)p;
			}
			return null;
		}

		/// <summary>
		/// Moves the caret to the end of the selection and scrolls it into view.
		/// </summary>
		public void UpdateCaretPosition()
		{
			DocumentPosition end = _selection.End;
			if (end.Paragraph == null || _renderer.DisplayObjectForParagraph(end.Paragraph) == null)
				return;
			DocumentPositionInformation info = _renderer.GetDocumentPositionInformation(end);
			Point pt = info.DocumentPoint;
			pt.Offset(AutoScrollPosition);
			_caret.Size = new Size(1, Math.Max(1, info.Height));
			_caret.Location = pt;
			_caret.IsVisible = Focused;
			if (pt.Y < 0 || pt.Y + info.Height > ClientSize.Height)
				AutoScrollPosition = new Point(-AutoScrollPosition.X, info.DocumentPoint.Y - ClientSize.Height / 2);
		}

		#region Undo

		/// <summary>
		/// Runs a transaction and keeps it for undo.
		/// </summary>
		public void Run(WpTransaction transaction)
		{
			transaction.Redo(this);
			_undo.Push(transaction);
			_redo.Clear();
		}

		public void Undo()
		{
			if (_undo.Count == 0)
				return;
			WpTransaction transaction = _undo.Pop();
			transaction.Undo(this);
			_redo.Push(transaction);
		}

		public void Redo()
		{
			if (_redo.Count == 0)
				return;
			WpTransaction transaction = _redo.Pop();
			transaction.Redo(this);
			_undo.Push(transaction);
		}

		#endregion

		#region Painting and layout

		private void Renderer_SizeChanged(object sender, EventArgs e)
		{
			AutoScrollMinSize = _renderer.Size;
		}

		private void Selection_Changed(object sender, EventArgs e)
		{
			UpdateCaretPosition();
			Invalidate();
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			e.Graphics.Clear(BackColor);
			// The renderer takes the clip in document coordinates.
			Rectangle clip = e.ClipRectangle;
			clip.Offset(-AutoScrollPosition.X, -AutoScrollPosition.Y);
			_renderer.Render(e.Graphics, clip, AutoScrollPosition);
		}

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
			UpdateCaretPosition();
		}

		#endregion

		#region Mouse

		private DocumentPosition PositionAt(Point client)
		{
			return _renderer.DocumentPositionAtPoint(new Point(client.X - AutoScrollPosition.X - Padding.Left, client.Y - AutoScrollPosition.Y - Padding.Top));
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			Focus();
			if (e.Button != MouseButtons.Left)
				return;
			DocumentPosition pos = PositionAt(e.Location);
			if (pos.Paragraph == null)
				return;
			if ((ModifierKeys & Keys.Shift) == Keys.Shift)
				_selection.SetSelection(_selection.Start, pos);
			else
				_selection.SetSelection(pos);
			_dragging = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			if (!_dragging)
				return;
			DocumentPosition pos = PositionAt(e.Location);
			if (pos.Paragraph != null)
				_selection.SetSelection(_selection.Start, pos);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			_dragging = false;
		}

		protected override void OnDoubleClick(EventArgs e)
		{
			base.OnDoubleClick(e);
			_dragging = false;
			SelectWordAt(_selection.End);
		}

		/// <summary>
		/// Selects the word around a position, between the word breaks on either side.
		/// </summary>
		public void SelectWordAt(DocumentPosition pos)
		{
			TextParagraph paragraph = pos.Paragraph as TextParagraph;
			if (paragraph == null || paragraph.Length == 0)
				return;
			string text = paragraph.Text;
			int start = Math.Max(0, WordBreakHelper.FindPreviousWordBreak(text, Math.Min(pos.Index + 1, text.Length), WordBreakPosition.Before));
			int end = WordBreakHelper.FindNextWordBreak(text, start, WordBreakPosition.Before);
			if (end < 0)
				end = text.Length;
			_selection.SetSelection(new DocumentPosition(paragraph, start), new DocumentPosition(paragraph, end));
		}

		#endregion

		#region Keyboard

		/// <summary>
		/// The keys that move the caret, or with Shift extend the selection.
		/// </summary>
		private static readonly Keys[] NavigationKeys = { Keys.Left, Keys.Right, Keys.Up, Keys.Down, Keys.Home, Keys.End, Keys.PageUp, Keys.PageDown };

		protected override bool IsInputKey(Keys keyData)
		{
			Keys key = keyData & Keys.KeyCode;
			return key == Keys.Enter || key == Keys.Tab || Array.IndexOf(NavigationKeys, key) >= 0 || base.IsInputKey(keyData);
		}

		/// <summary>
		/// Every character is text to type, not a mnemonic of the form around.
		/// </summary>
		protected override bool IsInputChar(char charCode)
		{
			return true;
		}

		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			if (e.Handled || e.KeyChar < ' ' && e.KeyChar != '\t')
				return;
			FlattenSelection();
			_selection.Replace(e.KeyChar);
			e.Handled = true;
		}

		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);
			if (e.Handled)
				return;
			e.Handled = true;
			FlattenSelection();
			if (e.Control)
			{
				switch (e.KeyCode)
				{
					case Keys.C: _selection.CopyToClipboard(); return;
					case Keys.X: _selection.CutToClipboard(); return;
					case Keys.V: _selection.PasteFromClipboard(); return;
					case Keys.A: _selection.SelectAll(); return;
					case Keys.Z: Undo(); return;
					case Keys.Y: Redo(); return;
				}
			}
			switch (e.KeyCode)
			{
				case Keys.Enter:
					_selection.Replace("\r\n");
					return;
				case Keys.Delete:
					Run(WpDeleteAction.Perform(this));
					return;
				case Keys.Back:
					if (_selection.IsEmpty)
					{
						DocumentPosition previous = Step(_selection.End, -1);
						if (previous == _selection.End)
							return;
						_selection.SetSelection(previous);
					}
					Run(WpDeleteAction.Perform(this));
					return;
			}
			if (Array.IndexOf(NavigationKeys, e.KeyCode) < 0)
			{
				e.Handled = false;
				return;
			}
			DocumentPosition pos = Move(_selection.End, e.KeyCode);
			if (e.Shift)
				_selection.SetSelection(_selection.Start, pos);
			else
				_selection.SetSelection(pos);
		}

		/// <summary>
		/// A click right of a line's end gives an after-character position; edits and moves act
		/// at the same place taken as before the next character, as the End key gives it.
		/// </summary>
		private void FlattenSelection()
		{
			_selection.SetSelection(Flat(_selection.Start), Flat(_selection.End));
		}

		private static DocumentPosition Flat(DocumentPosition pos)
		{
			return pos.IsAfterCharacter ? new DocumentPosition(pos.Paragraph, pos.InsertIndex) : pos;
		}

		/// <summary>
		/// The position one character before or after, across paragraph ends.
		/// </summary>
		private static DocumentPosition Step(DocumentPosition pos, int direction)
		{
			Paragraph p = pos.Paragraph;
			if (direction < 0)
			{
				if (pos.Index > 0)
					return new DocumentPosition(p, pos.Index - 1);
				return p.PreviousParagraph == null ? pos : new DocumentPosition(p.PreviousParagraph, p.PreviousParagraph.Length);
			}
			if (pos.Index < p.Length)
				return new DocumentPosition(p, pos.Index + 1);
			return p.NextParagraph == null ? pos : new DocumentPosition(p.NextParagraph, 0);
		}

		private DocumentPosition Move(DocumentPosition pos, Keys key)
		{
			switch (key)
			{
				case Keys.Left: return Step(pos, -1);
				case Keys.Right: return Step(pos, 1);
				case Keys.Home: return new DocumentPosition(pos.Paragraph, 0);
				case Keys.End: return new DocumentPosition(pos.Paragraph, pos.Paragraph.Length);
			}
			// Up and Down go from the caret's display line to the one above or below it; a
			// paragraph such as a page break can be taller than its line.
			DocumentPositionInformation info = _renderer.GetDocumentPositionInformation(pos);
			ParagraphDisplayLine line = info.LineSegment.Line;
			ParagraphDisplay display = line.ParagraphDisplay;
			Point pt = new Point(info.DocumentPoint.X, line.LineToParagraph(line.Location).Y);
			switch (key)
			{
				case Keys.Up: pt.Y -= 1; break;
				case Keys.Down: pt.Y = (line.NextLine == null ? display.Location.Y + display.Size.Height : line.LineToParagraph(line.NextLine.Location).Y) + 1; break;
				case Keys.PageUp: pt.Y -= ClientSize.Height; break;
				case Keys.PageDown: pt.Y += ClientSize.Height; break;
			}
			if (pt.Y < 0)
				return new DocumentPosition(_document.Paragraphs.First, 0);
			DocumentPosition moved = _renderer.DocumentPositionAtPoint(pt);
			return moved.Paragraph == null ? pos : moved;
		}

		#endregion

		protected override void Dispose(bool disposing)
		{
			if (disposing && _renderer != null)
			{
				_renderer.Dispose();
				_renderer = null;
			}
			base.Dispose(disposing);
		}
	}
}
