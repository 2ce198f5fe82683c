/*
 * Tracks a selection as a start and an end DocumentPosition inside one document and raises a
 * cancelable Changing before each move and Changed after it. Each time the end moves, a paragraph
 * style and a character style are rebuilt from the end paragraph, and their Changed handlers push
 * later edits to those styles across the ordered range between the document's BeginChange and
 * EndChange. Clear, Replace and paste first delete the ordered range, then insert at the end
 * position and move the caret, while Invalidate and Validate bracket the edit. A flat index counts
 * each text paragraph as its length plus two. It converts positions to integers and back for
 * SelectionInfo and the integer SetSelection overloads.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Brinotro.DocumentModel;

namespace Brinotro.Windows.Forms
{
	/// <summary>
	/// Start may come after End, as after dragging backwards, and Normalize returns an ordered copy
	/// for the code that walks paragraphs.
	/// </summary>
	public class WordProcessorSelection : System.ICloneable
	{
		private WordProcessor _wordProcessor;
		/// <summary>
		/// Taken from the start paragraph's document by the constructor and by SetSelection, and
		/// read by IndexToDocumentPosition and Replace.
		/// </summary>
		private WordProcessorDocument _document;
		private DocumentPosition _start;
		private DocumentPosition _end;
		/// <summary>
		/// Replaced on each call to SetEndPosition, so callers reading ParagraphStyle or TextStyle
		/// see the formatting at the end position.
		/// </summary>
		private TextParagraphStyle _paragraphStyle;
		private CharacterStyle _textStyle;
		/// <summary>
		/// Nesting depth of Invalidate calls; IsInvalid is true while it is above zero.
		/// </summary>
		private int _invalidCount;

		/// <summary>
		/// Handlers receive the current and proposed positions and can veto the move by setting
		/// Cancel.
		/// </summary>
		public SelectionChangingHandler Changing;
		public EventHandler Changed;

		/// <summary>
		/// Starts as a collapsed caret at index 0 of the document's first paragraph.
		/// </summary>
		public WordProcessorSelection( WordProcessorDocument document )
			: this(
				new DocumentPosition( document.Paragraphs.First, 0 ) )
		{
		}

		public WordProcessorSelection( WordProcessorSelection selection )
			: this( selection.Start, selection.End )
		{
		}

		public WordProcessorSelection( Paragraph paragraph, int index )
			: this(
				paragraph, index, paragraph, index )
		{
		}

		public WordProcessorSelection( Paragraph startParagraph, int startIndex, Paragraph endParagraph, int endIndex )
			: this(
				new DocumentPosition( startParagraph, startIndex ),
				new DocumentPosition( endParagraph, endIndex ) )
		{
		}

		public WordProcessorSelection( DocumentPosition pos )
			: this( pos, pos )
		{
		}

		/// <summary>
		/// Mixing documents throws, but the check is skipped when either position has no paragraph.
		/// </summary>
		public WordProcessorSelection( DocumentPosition startPos, DocumentPosition endPos )
		{
			if ( (startPos.Paragraph != null) && (endPos.Paragraph != null) )
			{
				if ( startPos.Paragraph.Document != endPos.Paragraph.Document )
					throw new ArgumentException(
						"paragraphs must be contained in the same document" );
				_document = startPos.Paragraph.Document;
			}
			this.SetSelection( startPos, endPos );
		}

		internal void SetWordProcessor( WordProcessor wp )
		{
			_wordProcessor = wp;
		}

		/// <summary>
		/// An empty position in either argument means that end is not moving, so the event reports
		/// its current value; the Start setter, for example, passes Empty for the end. Returns true
		/// when no handler is attached.
		/// </summary>
		protected virtual bool OnChanging( DocumentPosition newSelStart, DocumentPosition newSelEnd )
		{
			if ( Changing != null )
			{
				SelectionChangingEventArgs e = new SelectionChangingEventArgs(
					_start, _end,
					newSelStart.IsEmpty ? _start : newSelStart,
					newSelEnd.IsEmpty ? _end : newSelEnd,
					false );
				Changing( this, e );
				return !e.Cancel;
			}
			return true;
		}

		protected virtual void OnChanged()
		{
			if ( Changed != null )
				Changed( this, new EventArgs() );
		}

		#region Operating System Clipboard Interaction

		#region Data
		#endregion

		#region Events
		public event CancelEventHandler CuttingToClipboard;
		public virtual void OnCuttingToClipboard( CancelEventArgs e )
		{
			if ( this.CuttingToClipboard != null )
				this.CuttingToClipboard( this, e );
		}

		public event CancelEventHandler CopyingToClipboard;
		public virtual void OnCopyingToClipboard( CancelEventArgs e )
		{
			if ( this.CopyingToClipboard != null )
				this.CopyingToClipboard( this, e );
		}

		public event CancelEventHandler PastingFromClipboard;
		public virtual void OnPastingFromClipboard( CancelEventArgs e )
		{
			if ( this.PastingFromClipboard != null )
				this.PastingFromClipboard( this, e );
		}
		#endregion

		#region Properties
		private ClipboardModes _copyMode = ClipboardModes.Any;
		public ClipboardModes CopyMode
		{
			get
			{
				return _copyMode;
			}
			set
			{
				_copyMode = value;
			}
		}
		#endregion

		#region Methods
		/// <summary>
		/// Compares only the two positions in their stored order, so a selection and its Reverse
		/// are not equal unless collapsed.
		/// </summary>
		public override bool Equals( object obj )
		{
			return obj is WordProcessorSelection &&
				((WordProcessorSelection)obj)._start == _start &&
				((WordProcessorSelection)obj)._end == _end;
		}

		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}
		#endregion

		#endregion

		#region Main API
		/// <summary>
		/// A collapsed caret; a selection with an empty position counts as null, not empty.
		/// </summary>
		public bool IsEmpty
		{
			get
			{
				return !this.IsNull && (_start == _end);
			}
		}

		public bool IsNull
		{
			get
			{
				return _start.IsEmpty || _end.IsEmpty;
			}
		}

		/// <summary>
		/// Both ends must be set and lie in the same, non-null document.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return !IsNull && (_start.Paragraph.Document == _end.Paragraph.Document) &&
					(_start.Paragraph.Document != null) ;
			}
		}

		public WordProcessorDocument Document
		{
			get
			{
				return _document;
			}
		}

		public DocumentPosition Start
		{
			get
			{
				return _start;
			}
			// Unlike the End setter, this skips SetEndPosition, so the cached styles and _document
			// stay as they were.
			set
			{
				if ( (_start != value) && this.OnChanging( value, DocumentPosition.Empty ) )
				{
					_start = value;
					this.OnChanged();
				}
			}
		}

		public DocumentPosition End
		{
			get
			{
				return _end;
			}
			// Goes through SetEndPosition so that ParagraphStyle and TextStyle follow the new
			// caret.
			set
			{
				if ( (_end != value) && this.OnChanging( DocumentPosition.Empty, value ) )
				{
					this.SetEndPosition( value );
					this.OnChanged();
				}
			}
		}

		public int StartIndex
		{
			get
			{
				return DocumentPositionToIndex( Start );
			}
		}

		public int EndIndex
		{
			get
			{
				return DocumentPositionToIndex( End );
			}
		}

		public string Text
		{
			get
			{
				return WordProcessorClipboardHelper.GetPlainText( this.Document, this.Start, this.End );
			}
		}

		public SelectionInfo GetSelectionInfo()
		{
			return new SelectionInfo( this );
		}

		public TextParagraphStyle ParagraphStyle
		{
			get
			{
				return _paragraphStyle;
			}
		}

		public CharacterStyle TextStyle
		{
			get
			{
				return _textStyle;
			}
		}

		/// <summary>
		/// Inclusive at both ends of the ordered range: for (P,2) to (P,5), position (P,5) is
		/// inside and (P,6) is not.
		/// </summary>
		public bool PositionIsInSelection( DocumentPosition pos )
		{
			if ( this.Normalize().Start.Paragraph.IsBefore( pos.Paragraph ) ||
				((this.Normalize().Start.Paragraph == pos.Paragraph) && (this.Normalize().Start.Index <= pos.Index) ) )
			{
				if ( this.Normalize().End.Paragraph.IsAfter( pos.Paragraph ) )
					return true;
				if ( this.Normalize().End.Paragraph == pos.Paragraph )
					return this.Normalize().End.Index >= pos.Index;
			}
			return false;
		}
		#endregion

		#region Collapsed Text Index helpers
		/// <summary>
		/// Adds the length plus two of every earlier text paragraph to pos.Index; other paragraph
		/// kinds add nothing. With earlier lengths 3 and 4 and pos.Index 1 the result is 1 + 5 + 6
		/// = 12.
		/// </summary>
		private int DocumentPositionToIndex( DocumentPosition pos )
		{
			int n = pos.Index;
			for ( Paragraph para = pos.Paragraph.PreviousParagraph; para != null; para = para.PreviousParagraph )
				if ( para is TextParagraph )
					n += ((TextParagraph)para).Length + 2;
			return n;
		}

		/// <summary>
		/// Inverse of DocumentPositionToIndex: each text paragraph owns the range [n, n + Length +
		/// 2) and an offset in its two trailing slots is clamped to Length. With lengths 3 and 4,
		/// index 4 gives (first, 3) and index 6 gives (second, 1). Negative input becomes 0,
		/// indexes past the end give the end of the last paragraph, and a document with no
		/// paragraphs throws.
		/// </summary>
		private DocumentPosition IndexToDocumentPosition( int index )
		{
			if ( index < 0 )
				index = 0;
			int n = 0;
			for ( Paragraph para = _document.Paragraphs.First; para != null; para = para.NextParagraph )
			{
				if ( para is TextParagraph )
				{
					if ( (index >= n) && (index < n + ((TextParagraph)para).Length + 2) )
					{
						int paraIndex = index - n;
						if ( paraIndex > ((TextParagraph)para).Length )
							paraIndex = ((TextParagraph)para).Length;
						return new DocumentPosition( para, paraIndex );
					}
					n += para.Length + 2;
				}
			}
			if ( _document.Paragraphs.Last != null )
				return new DocumentPosition( _document.Paragraphs.Last, _document.Paragraphs.Last.Length );
			throw new IndexOutOfRangeException();
		}

		#endregion

		/// <summary>
		/// The paragraph style is copied through the TextParagraphStyle constructor, and non-text
		/// paragraphs get default styles. Subscribing here is what turns a later property change on
		/// ParagraphStyle or TextStyle into reformatting of the selected text.
		/// </summary>
		private void SetEndPosition( DocumentPosition end )
		{
			_end = end;
			if ( _end.Paragraph is TextParagraph )
			{
				_paragraphStyle = new TextParagraphStyle( ((TextParagraph)_end.Paragraph).Style );
				_textStyle = ((TextParagraph)_end.Paragraph).CharacterStyleAt( _end.Index );
			}
			else
			{
				_paragraphStyle = new TextParagraphStyle();
				_textStyle = new CharacterStyle();
			}
			_paragraphStyle.Changed += new TextParagraphStyleEventHandler( paragraphStyle_Changed );
			_textStyle.Changed += new AttributeEventHandler<CharacterStyle, CharacterStyleAttributes>( textStyle_Changed );
		}

		/// <summary>
		/// Applies only the changed attributes, taken through GetOverride. The first paragraph gets
		/// Start.Index to its end, middle paragraphs get all their text and the last gets 0 to
		/// End.Index. With Start (P1,2) in a 10-character P1 and End (P3,4), that gives P1 (2,8),
		/// all of P2 and P3 (0,4).
		/// </summary>
		private void textStyle_Changed( object sender, AttributeEventArgs<CharacterStyle, CharacterStyleAttributes> e )
		{
			bool isEmpty = this.IsEmpty;

			WordProcessorSelection normalizedSel = this.Normalize();

			normalizedSel.Document.BeginChange();
			try
			{
				for ( Paragraph p = normalizedSel.Start.Paragraph; p != null; p = p.NextParagraph )
				{
					if ( p is TextParagraph )
					{
						TextParagraph tp = (TextParagraph)p;
						if ( p == normalizedSel.Start.Paragraph )
						{
							if ( p == normalizedSel.End.Paragraph )
							{
								// When the selection is empty the range length is 0, so the change
								// lands at the caret position only. Otherwise the range runs from
								// Start up to, not including, End.
								tp.ApplyCharacterStyle(
									new CharacterRange(
										normalizedSel.Start.Index,
										(isEmpty ? 0 : normalizedSel.End.Index - normalizedSel.Start.Index) ),
									this._textStyle.GetOverride( e.Attributes ) );
								break;
							}
							else
								tp.ApplyCharacterStyle(
									new CharacterRange( normalizedSel.Start.Index, tp.Length - normalizedSel.Start.Index ),
									_textStyle.GetOverride( e.Attributes ) );
						}
						else
						{
							if ( p == normalizedSel.End.Paragraph )
							{
								tp.ApplyCharacterStyle(
									new CharacterRange( 0, normalizedSel.End.Index ),
									_textStyle.GetOverride( e.Attributes ) );
								break;
							}
							else
								tp.ApplyCharacterStyle( _textStyle.GetOverride( e.Attributes ) );
						}
					}
					// Stops the walk when the end paragraph is not a TextParagraph, because then
					// the branches above never reach their break.
					if ( p == normalizedSel.End.Paragraph )
						break;
				}
			}
			finally
			{
				normalizedSel.Document.EndChange();
			}
			this.OnChanged();
		}

		/// <summary>
		/// Copies the changed paragraph and character attributes into every text paragraph from the
		/// ordered start to the end paragraph inclusive.
		/// </summary>
		private void paragraphStyle_Changed( object sender, TextParagraphStyleEventArgs e )
		{
			WordProcessorSelection normalizedSel = this.Normalize();

			normalizedSel.Document.BeginChange();
			try
			{
				for ( Paragraph p = normalizedSel.Start.Paragraph; p != null; p = p.NextParagraph )
				{
					if ( p is TextParagraph )
						((TextParagraph)p).Style.CopyFrom(
							_paragraphStyle, e.TextStyleAttributes, e.CharacterStyleAttributes );
					if ( p == normalizedSel.End.Paragraph )
						break;
				}
			}
			finally
			{
				normalizedSel.Document.EndChange();
			}
			this.OnChanged();
		}

		#region Access methods
		public void SetSelection( DocumentPosition pos )
		{
			this.SetSelection( pos, pos );
		}

		/// <summary>
		/// Returns without raising events when nothing moves. _start and _document are set before
		/// SetEndPosition, so the rebuilt styles and the Changed handlers see the whole new
		/// selection.
		/// </summary>
		public void SetSelection( DocumentPosition startPos, DocumentPosition endPos )
		{
			if ( (startPos == _start) && (endPos == _end) )
				return;
			if ( this.OnChanging( startPos, endPos ) )
			{
				_start = startPos;
				_document = startPos.Paragraph.Document;
				this.SetEndPosition( endPos );
				this.OnChanged();
			}
		}

		public void SetSelection( int index, bool isAfterChar )
		{
			this.SetSelection( index, isAfterChar, index, isAfterChar );
		}

		/// <summary>
		/// Each flat index is turned into a position by IndexToDocumentPosition.
		/// </summary>
		public void SetSelection( int startIndex, bool isStartAfterChar, int endIndex, bool isEndAfterChar )
		{
			this.SetSelection(
				IndexToDocumentPosition( startIndex ),
				IndexToDocumentPosition( endIndex ));
		}

		/// <summary>
		/// Spans from offset 0 of the first paragraph to the full length of the last, so the
		/// document needs at least one paragraph.
		/// </summary>
		public void SelectAll()
		{
			Paragraph firstPara = this.Document.Paragraphs.First;
			Paragraph lastPara = this.Document.Paragraphs.Last;
			this.SetSelection(
				new DocumentPosition( firstPara, 0 ),
				new DocumentPosition( lastPara, lastPara.Length ) );
		}
		#endregion

		#region Clipboard Operations
		/// <summary>
		/// An empty selection leaves the clipboard untouched. Otherwise the clipboard is cleared
		/// and refilled with one data object holding each format enabled in CopyMode. The custom
		/// format name must match the one CanPaste checks.
		/// </summary>
		private void DoCopyToClipboard()
		{
			if ( this.IsEmpty )
				return;
			WordProcessorSelection normalized = this.Normalize();
			Clipboard.Clear();
			System.Windows.Forms.DataObject dataObj = new System.Windows.Forms.DataObject();
			if ( (_copyMode & ClipboardModes.PlainText) == ClipboardModes.PlainText )
				dataObj.SetData( DataFormats.Text,
					WordProcessorClipboardHelper.GetPlainText( Document, normalized.Start, normalized.End ) );
			if ( (_copyMode & ClipboardModes.WordProcessor) == ClipboardModes.WordProcessor )
				dataObj.SetData( "BrinotroWPXMLData",
					WordProcessorClipboardHelper.GetXml( Document, Start, End ) );
			Clipboard.SetDataObject( dataObj );
		}

		/// <summary>
		/// A CopyingToClipboard handler can cancel before anything is written.
		/// </summary>
		public void CopyToClipboard()
		{
			CancelEventArgs e = new CancelEventArgs();
			this.OnCopyingToClipboard( e );
			if ( e.Cancel )
				return;
			this.DoCopyToClipboard();
		}

		/// <summary>
		/// Copies before clearing, so the text is on the clipboard before it leaves the document. A
		/// cancel from a handler stops both steps.
		/// </summary>
		public void CutToClipboard()
		{
			CancelEventArgs e = new CancelEventArgs();
			this.OnCuttingToClipboard( e );
			if ( e.Cancel )
				return;
			this.DoCopyToClipboard();
			Clear();
		}

		/// <summary>
		/// The selection is cleared first so the pasted text replaces it, and only the plain-text
		/// format is read here. If the caret sits on a non-text paragraph, a new text paragraph is
		/// added after it to receive the text. The caret then moves by the text's length in flat
		/// indexes.
		/// </summary>
		public void PasteFromClipboard()
		{
			CancelEventArgs e = new CancelEventArgs();
			this.OnPastingFromClipboard( e );
			if ( e.Cancel )
				return;

			Invalidate();
			try
			{
				this.Clear();
				if ( Clipboard.ContainsData( DataFormats.Text ) )
				{
					String text = Clipboard.GetText( TextDataFormat.Text );
					TextParagraph destPara;
					if ( this.End.Paragraph is TextParagraph )
						destPara = (TextParagraph)this.End.Paragraph;
					else
					{
						destPara = new TextParagraph();
						this.Document.Paragraphs.AddAfter( this.End.Paragraph, destPara );
					}
					destPara.Insert( text, this.End.Index );
					this.SetSelection( this.EndIndex + text.Length, false );
				}
			}
			finally
			{
				Validate();
			}
		}

		public bool CanCopy
		{
			get
			{
				return !this.IsEmpty;
			}
		}

		public bool CanCut
		{
			get
			{
				return CanCopy;
			}
		}

		/// <summary>
		/// The same format name that DoCopyToClipboard writes.
		/// </summary>
		public bool CanPaste
		{
			get
			{
				// The same format name that DoCopyToClipboard writes.
				return Clipboard.ContainsData( "BrinotroWPXMLData" ) || Clipboard.ContainsText();
			}
		}
		#endregion

		#region Replace/Clear
		/// <summary>
		/// After the clear, the caret position decides placement: at offset 0 it goes before the
		/// paragraph, at its end after it, and in the middle before the paragraph returned by
		/// Split. It goes before a page break. The new paragraph is then selected whole. Returns
		/// false if Clear fails.
		/// </summary>
		public bool Replace( Paragraph paragraph )
		{
			this.Invalidate();
			try
			{
				if ( !this.Clear() )
					return false;
				if ( _end.Paragraph is TextParagraph )
				{
					if ( _end.Index == 0 )
						_document.Paragraphs.AddBefore( _end.Paragraph, paragraph );
					else if ( _end.Index == _end.Paragraph.Length )
						_document.Paragraphs.AddAfter( _end.Paragraph, paragraph );
					else
						_document.Paragraphs.AddBefore(
							((TextParagraph)_end.Paragraph).Split( _end.Index ), paragraph );
				}
				else if ( _end.Paragraph is PageBreak )
				{
					_document.Paragraphs.AddBefore( _end.Paragraph, paragraph );
				}
				this.SetSelection( new DocumentPosition( paragraph, 0 ), new DocumentPosition( paragraph, paragraph.Length ) );
				return true;
			}
			finally
			{
				this.Validate();
			}
		}

		public bool Replace( char c )
		{
			return this.Replace( c, null );
		}

		public bool Replace( char c, CharacterStyleOverride style )
		{
			return this.Replace( c.ToString(), style );
		}

		public bool Replace( string s )
		{
			return this.Replace( s, null );
		}

		/// <summary>
		/// The flat EndIndex is read after the clear but before the insert, so it marks where the
		/// text begins. With EndIndex 7 and s "ab", the caret ends at flat index 9. A paragraph
		/// kind other than text or page break throws NotImplementedException.
		/// </summary>
		public bool Replace( string s, CharacterStyleOverride style )
		{
			Invalidate();
			try
			{
				if ( !this.Clear() )
					return false;
				int index = this.EndIndex;
				if ( _end.Paragraph is TextParagraph )
				{
					if ( !((TextParagraph)_end.Paragraph).Insert( s, _end.InsertIndex, style ) )
						return false;
				}
				else if ( !(_end.Paragraph is PageBreak) )
					throw new NotImplementedException( "paragraph type not implemented" );
				// The caret moves past the inserted text, counted as flat offsets, so that a line
				// break in s takes it into the paragraph split off.
				this.SetSelection( index + s.Length, _end.IsAfterCharacter );
				return true;
			}
			finally
			{
				Validate();
			}
		}

		/// <summary>
		/// An empty selection returns true with no events. Within one paragraph only the span
		/// between the InsertIndex values is removed. Across paragraphs the start is cut to its
		/// end, middle paragraphs of any kind are removed, and the end is cut from 0 and joined
		/// onto a text start paragraph. A failed Clear, Join or Remove returns false at once, with
		/// the earlier steps already applied.
		/// </summary>
		public bool Clear()
		{
			if ( this.IsEmpty )
				return true;
			Invalidate();
			try
			{
				//delete selection
				WordProcessorSelection normalized = this.Normalize();

				Paragraph p;
				for ( p = normalized.Start.Paragraph; p != null; )
				{
					if ( p == normalized.Start.Paragraph )
					{
						if ( p == normalized.End.Paragraph )
						{
							//selecting within a single paragraph
							if ( !(p is TextParagraph) )
								break;
							if ( ((TextParagraph)p).Clear( normalized.Start.InsertIndex, normalized.End.InsertIndex - normalized.Start.InsertIndex ) )
								break;
							else
								return false;
						}
						else
						{
							//selection starts in this paragraph
							if ( !(p is TextParagraph) )
							{
								p = p.NextParagraph;
								continue;
							}
							if ( normalized.Start.InsertIndex < normalized.Start.Paragraph.Length )
							{
								if ( !((TextParagraph)p).Clear(
									normalized.Start.InsertIndex,
									normalized.Start.Paragraph.Length - normalized.Start.InsertIndex ) )
									return false;
							}
							p = p.NextParagraph;
							continue;
						}
					}
					else if ( p == normalized.End.Paragraph )
					{
						//selection ends in this paragraph
						if ( p is TextParagraph )
						{
                            if (!((TextParagraph)p).Clear(0, normalized.End.InsertIndex))
                            {
								return false;
							}
						}
						if ( normalized.Start.Paragraph == p )
							break;
						// join the end paragraph onto the start paragraph (if we can)
						if ( !(normalized.Start.Paragraph is TextParagraph) )
							break;
						if ( ((TextParagraph)normalized.Start.Paragraph).Join( (TextParagraph)p ) )
							break;
						return false;
					}

					// delete this paragraph completely
					Paragraph deleteParagraph = p;
					// Advances before removing, while the paragraph is still linked to the one
					// after it.
					p = p.NextParagraph;
					if ( !deleteParagraph.Document.Paragraphs.Remove( deleteParagraph ) )
						return false;
				}

				// Collapses to the ordered start, where the joined text now continues.
				this.SetSelection( normalized.Start );
			}
			finally
			{
				this.Validate();
			}
			return true;
		}
		
		#endregion

		/// <summary>
		/// Returns a new selection with the ends swapped and leaves this one unchanged.
		/// </summary>
		public WordProcessorSelection Reverse()
		{
			return new WordProcessorSelection( _end, _start );
		}

		/// <summary>
		/// Always returns a new object, even when this selection is already in order.
		/// </summary>
		public WordProcessorSelection Normalize()
		{
			WordProcessorSelection temp = new WordProcessorSelection( this );
			if ( !temp.IsNormal )
				temp = temp.Reverse();
			return temp;
		}

		internal void Invalidate()
		{
			_invalidCount++;
		}

		/// <summary>
		/// Never goes below zero, so an extra Validate does no harm.
		/// </summary>
		internal void Validate()
		{
			if ( _invalidCount > 0 )
				_invalidCount--;
		}

		public bool IsInvalid
		{
			get
			{
				return _invalidCount > 0;
			}
		}

		/// <summary>
		/// Within one paragraph equal indexes count as normal; otherwise the end paragraph must
		/// come after the start paragraph.
		/// </summary>
		public bool IsNormal
		{
			get
			{
				if ( this.Start.Paragraph == this.End.Paragraph )
					return this.Start.Index <= this.End.Index;
				return this.End.Paragraph.IsAfter( this.Start.Paragraph );
			}
		}

		#region System.ICloneable Interface
		public WordProcessorSelection Clone()
		{
			return (WordProcessorSelection)((ICloneable)this).Clone();
		}

		/// <summary>
		/// The copy gets the same positions but no handlers and no word processor.
		/// </summary>
		object ICloneable.Clone()
		{
			return new WordProcessorSelection( this.Start, this.End );
		}
		#endregion
	}

	/// <summary>
	/// Snapshot of flat indexes and after-character flags taken when it was built; its setters
	/// change only the snapshot, never the selection.
	/// </summary>
	public struct SelectionInfo
	{
		private int _startIndex;
		private int _endIndex;
		bool _startIsAfterChar;
		bool _endIsAfterChar;

		public SelectionInfo( WordProcessorSelection selection )
		{
			_startIndex = selection.StartIndex;
			_startIsAfterChar = selection.Start.IsAfterCharacter;
			_endIndex = selection.EndIndex;
			_endIsAfterChar = selection.End.IsAfterCharacter;
		}

		public int StartIndex
		{
			get
			{
				return _startIndex;
			}
			set
			{
				_startIndex = value;
			}
		}

		public int EndIndex
		{
			get
			{
				return _endIndex;
			}
			set
			{
				_endIndex = value;
			}
		}

		public bool StartIsAfterChar
		{
			get
			{
				return _startIsAfterChar;
			}
			set
			{
				_startIsAfterChar = value;
			}
		}

		public bool EndIsAfterChar
		{
			get
			{
				return _endIsAfterChar;
			}
			set
			{
				_endIsAfterChar = value;
			}
		}
	}
}
