using System;

namespace Brinotro.DocumentModel
{
	/// <summary>
	/// The base of every paragraph of a document, a header or a footer: its place in a Paragraphs
	/// list, its named attributes and its pagination style. Every edit asks OnChanging first and
	/// ends with OnChanged.
	/// </summary>
	public abstract class Paragraph
	{
		private WordProcessorDocument _document;
		private Paragraphs _list;
		private Paragraph _next;
		private Paragraph _previous;
		private DocumentAttributes _attributes = new DocumentAttributes();
		private ParagraphStyle _paragraphStyle = new ParagraphStyle();

		protected Paragraph()
		{
			_paragraphStyle.Changing += delegate(object sender, CancelParagraphStyleEventArgs e) { e.Cancel = !OnChanging(); };
			_paragraphStyle.Changed += delegate(object sender, ParagraphStyleEventArgs e) { OnChanged(); };
		}

		/// <summary>
		/// Gets the length of the paragraph's text.
		/// </summary>
		public abstract int Length { get; }

		/// <summary>
		/// Gets the document of the list the paragraph is in; null while it is in none.
		/// </summary>
		public WordProcessorDocument Document
		{
			get { return _document; }
		}

		/// <summary>
		/// Gets the list the paragraph is in; null while it is in none.
		/// </summary>
		protected internal Paragraphs List
		{
			get { return _list; }
		}

		public Paragraph NextParagraph
		{
			get { return _next; }
		}

		public Paragraph PreviousParagraph
		{
			get { return _previous; }
		}

		public DocumentAttributes Attributes
		{
			get { return _attributes; }
		}

		public ParagraphStyle ParagraphStyle
		{
			get { return _paragraphStyle; }
		}

		/// <summary>
		/// Whether this paragraph comes before the other in the same list.
		/// </summary>
		public bool IsBefore(Paragraph other)
		{
			return other != null && _list != null && other._list == _list && _list.OrderOf(this) < _list.OrderOf(other);
		}

		/// <summary>
		/// Whether this paragraph comes after the other in the same list.
		/// </summary>
		public bool IsAfter(Paragraph other)
		{
			return other != null && other.IsBefore(this);
		}

		internal void Link(Paragraphs list, Paragraph previous, Paragraph next)
		{
			_list = list;
			_document = list == null ? null : list.Document;
			_previous = previous;
			_next = next;
		}

		internal void SetNext(Paragraph next)
		{
			_next = next;
		}

		internal void SetPrevious(Paragraph previous)
		{
			_previous = previous;
		}

		public event CancelParagraphEventHandler Changing;
		public event ParagraphEventHandler Changed;

		/// <summary>
		/// Asks whether the paragraph may change; false when a handler cancels.
		/// </summary>
		protected virtual bool OnChanging()
		{
			CancelParagraphEventArgs e = new CancelParagraphEventArgs(this);
			if (Changing != null)
				Changing(this, e);
			return !e.Cancel;
		}

		/// <summary>
		/// Tells the paragraph's listeners, and its document, that it changed.
		/// </summary>
		protected virtual void OnChanged()
		{
			ParagraphEventArgs e = new ParagraphEventArgs(this);
			if (Changed != null)
				Changed(this, e);
			if (_list != null)
				_list.OnParagraphChanged(e);
		}
	}
}
