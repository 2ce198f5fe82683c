/*
 * Keeps a doubly linked list of paragraphs with its first, last and count, relinking neighbours
 * through Link, SetNext and SetPrevious. Inserts raise BeforeParagraphAdded before linking and
 * ParagraphAdded after. Removals ask ParagraphRemoving, which may cancel, then raise
 * ParagraphRemoved. Each insert or removal drops the order map that OrderOf rebuilds for IsBefore.
 */
using System;
using System.Collections.Generic;

namespace Brinotro.DocumentModel
{
	/// <summary>
	/// The linked list of paragraphs of a document's body, a header or a footer. Each paragraph is
	/// in one list at most.
	/// </summary>
	public class Paragraphs
	{
		private WordProcessorDocument _document;
		private Paragraph _first;
		private Paragraph _last;
		private int _count;
		// Order numbers for IsBefore, made again after a change to the list.
		private Dictionary<Paragraph, int> _order;

		public Paragraphs(WordProcessorDocument document)
		{
			_document = document;
		}

		public WordProcessorDocument Document
		{
			get { return _document; }
		}

		public Paragraph First
		{
			get { return _first; }
		}

		public Paragraph Last
		{
			get { return _last; }
		}

		public int Count
		{
			get { return _count; }
		}

		public event ParagraphEventHandler BeforeParagraphAdded;
		public event ParagraphEventHandler ParagraphAdded;
		public event CancelParagraphEventHandler ParagraphRemoving;
		public event ParagraphEventHandler ParagraphRemoved;
		public event ParagraphEventHandler ParagraphChanged;

		public void AddLast(Paragraph paragraph)
		{
			// In an empty list _last is null, so the new paragraph becomes both first and last.
			Insert(paragraph, _last, null);
		}

		public void AddAfter(Paragraph existing, Paragraph paragraph)
		{
			Insert(paragraph, existing, existing.NextParagraph);
		}

		public void AddBefore(Paragraph existing, Paragraph paragraph)
		{
			Insert(paragraph, existing.PreviousParagraph, existing);
		}

		private void Insert(Paragraph paragraph, Paragraph previous, Paragraph next)
		{
			// A paragraph already in a list, this one included, is refused before any event fires.
			if (paragraph.List != null)
				throw new InvalidOperationException("The paragraph is already in a list.");

			ParagraphEventArgs e = new ParagraphEventArgs(paragraph);
			if (BeforeParagraphAdded != null)
				BeforeParagraphAdded(this, e);

			paragraph.Link(this, previous, next);
			if (previous == null) _first = paragraph; else previous.SetNext(paragraph);
			if (next == null) _last = paragraph; else next.SetPrevious(paragraph);
			_count++;
			// Dropping the map makes the next OrderOf count the list again.
			_order = null;

			if (ParagraphAdded != null)
				ParagraphAdded(this, e);
		}

		/// <summary>
		/// Removes the paragraph; false when a ParagraphRemoving handler cancels.
		/// </summary>
		public bool Remove(Paragraph paragraph)
		{
			// A paragraph of another list, or of none, gives false without asking any handler.
			if (paragraph.List != this)
				return false;

			CancelParagraphEventArgs cancel = new CancelParagraphEventArgs(paragraph);
			if (ParagraphRemoving != null)
				ParagraphRemoving(this, cancel);
			if (cancel.Cancel)
				return false;

			Paragraph previous = paragraph.PreviousParagraph, next = paragraph.NextParagraph;
			if (previous == null) _first = next; else previous.SetNext(next);
			if (next == null) _last = previous; else next.SetPrevious(previous);
			paragraph.Link(null, null, null);
			_count--;
			_order = null;

			if (ParagraphRemoved != null)
				ParagraphRemoved(this, new ParagraphEventArgs(paragraph));
			return true;
		}

		/// <summary>
		/// Removes every paragraph, with the same events as Remove.
		/// </summary>
		public void Clear()
		{
			while (_first != null)
			{
				// Stopping at a cancelled removal keeps the loop from retrying the same first
				// paragraph forever; it and the paragraphs after it stay.
				if (!Remove(_first))
					break;
			}
		}

		internal int OrderOf(Paragraph paragraph)
		{
			// Numbers the list from 0 on first use, so three paragraphs get 0, 1 and 2; later
			// calls read the map until the list changes.
			if (_order == null)
			{
				_order = new Dictionary<Paragraph, int>();
				int n = 0;
				for (Paragraph p = _first; p != null; p = p.NextParagraph)
					_order[p] = n++;
			}
			// A paragraph not in this list has no entry, so the lookup throws; IsBefore checks the
			// list first.
			return _order[paragraph];
		}

		internal void OnParagraphChanged(ParagraphEventArgs e)
		{
			if (ParagraphChanged != null)
				ParagraphChanged(this, e);
		}
	}
}
