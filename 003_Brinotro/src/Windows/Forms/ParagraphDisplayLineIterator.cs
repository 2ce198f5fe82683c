using System.Collections;
using System.Collections.Generic;

namespace Brinotro.Windows.Forms
{
	/// <summary>
	/// Provides support for iterating a sequence of <see cref="ParagraphDisplayLine"/>.
	/// </summary>
	public class ParagraphDisplayLineIterator
	{
		/// <summary>
		/// Lines are found by reference through Find, which is a linear search, so each lookup
		/// costs O(n) and a line added twice resolves to its first occurrence.
		/// </summary>
		private LinkedList<ParagraphDisplayLine> _lines = new LinkedList<ParagraphDisplayLine>();

		/// <summary>
		/// Adds the specified lines to this iterator.
		/// </summary>
		/// <param name="range">
		/// The <see cref="ParagraphDisplayLine"/> objects to add.
		/// </param>
		public void AddRange( IEnumerable<ParagraphDisplayLine> range )
		{
			foreach ( ParagraphDisplayLine line in range )
				AddLast( line );
		}

		/// <summary>
		/// Adds a line as the first line in the iterator.
		/// </summary>
		/// <param name="line">
		/// The <see cref="ParagraphDisplayLine"/> to add.
		/// </param>
		public void AddFirst( ParagraphDisplayLine line )
		{
			_lines.AddFirst( line );
		}

		/// <summary>
		/// Adds a line as the last line in the iterator.
		/// </summary>
		/// <param name="line">
		/// The <see cref="ParagraphDisplayLine"/> to add.
		/// </param>
		public void AddLast( ParagraphDisplayLine line )
		{
			_lines.AddLast( line );
		}

		/// <summary>
		/// Adds a line before the specified line line in the iterator.
		/// </summary>
		/// <param name="line">
		/// The <see cref="ParagraphDisplayLine"/> before which the new line
		/// will be added.
		/// </param>
		/// <param name="newLine">
		/// The <see cref="ParagraphDisplayLine"/> to add.
		/// </param>
		public void AddBefore( ParagraphDisplayLine line, ParagraphDisplayLine newLine )
		{
			// When the reference line is absent, Find returns null and LinkedList.AddBefore throws
			// ArgumentNullException.
			_lines.AddBefore( _lines.Find( line ), newLine );
		}

		/// <summary>
		/// Adds a line after the specified line line in the iterator.
		/// </summary>
		/// <param name="line">
		/// The <see cref="ParagraphDisplayLine"/> after which the new line
		/// will be added.
		/// </param>
		/// <param name="newLine">
		/// The <see cref="ParagraphDisplayLine"/> to add.
		/// </param>
		public void AddAfter( ParagraphDisplayLine line, ParagraphDisplayLine newLine )
		{
			// This throws in the same way as AddBefore when the reference line is not in the list.
			_lines.AddAfter( _lines.Find( line ), newLine );
		}

		/// <summary>
		/// Clears this iterator.
		/// </summary>
		public void Clear()
		{
			_lines.Clear();
		}

		/// <summary>
		/// Gets the number of lines in the iterator.
		/// </summary>
		public int LineCount
		{
			get{ return _lines.Count; }
		}

		/// <summary>
		/// Gets the first line in the iterator.
		/// </summary>
		public ParagraphDisplayLine FirstLine
		{
			get
			{
				// An empty iterator returns null rather than throwing.
				if ( _lines.First != null )
					return _lines.First.Value;
				return null;
			}
		}

		/// <summary>
		/// Gets the last line in the iterator.
		/// </summary>
		public ParagraphDisplayLine LastLine
		{
			get
			{
				if ( _lines.Last != null )
					return _lines.Last.Value;
				return null;
			}
		}

		/// <summary>
		/// Gets the line that follows the specified line in the iterator.
		/// </summary>
		/// <param name="line">
		/// A <see cref="ParagraphDisplayLine"/> whose next line to retrieve.
		/// </param>
		/// <returns>
		/// A <see cref="ParagraphDisplayLine"/> indicating the next line, or null
		/// if no next line exists.
		/// </returns>
		public ParagraphDisplayLine NextLine( ParagraphDisplayLine line )
		{
			// A line that is not in the iterator yields null, the same as the last line, so
			// callers cannot tell the two apart.
			LinkedListNode<ParagraphDisplayLine> n = _lines.Find( line );
			if ( n != null )
			{
				n = n.Next;
				if ( n != null )
					return n.Value;
			}
			return null;
		}
	}

}
