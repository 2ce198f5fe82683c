namespace Brinotro.Windows.Forms
{
	using System.Collections.Generic;
	
	/// <summary>
	/// Represents a page in a display.
	/// </summary>
	public class DocumentPages : IEnumerable<DocumentPage>
	{
		#region Fields

		/// <summary>
		/// Pages are kept in the order they were added; the paginator adds them in page-number
		/// order.
		/// </summary>
		private List<DocumentPage> _pages = new List<DocumentPage>();

		#endregion

		#region Properties

		/// <summary>
		/// Gets the page at the specified index.
		/// </summary>
		public DocumentPage this[int index]
		{
			get {return this._pages[index];}
		}

		/// <summary>
		/// Gets the number of pages in the collection.
		/// </summary>
		public int Count
		{
			get {return this._pages.Count;}
		}

		#endregion

		#region Methods
		/// <summary>
		/// Adds the specified page to this collection.
		/// </summary>
		public void Add(DocumentPage page)
		{
			this._pages.Add(page);
		}

		/// <summary>
		/// Removes the specified page from this collection.
		/// </summary>
		public void Remove(DocumentPage page)
		{
			// Only the first matching page is removed, by reference; a missing page is ignored.
			this._pages.Remove(page);
		}

		/// <summary>
		/// Removes the page at the specified index from this collection.
		/// </summary>
		public void RemoveAt(int index)
		{
			// An out-of-range index throws ArgumentOutOfRangeException.
			this._pages.RemoveAt(index);
		}

		/// <summary>
		/// Clears this collection from all pages.
		/// </summary>
		public void Clear()
		{
			this._pages.Clear();
		}

		/// <summary>
		/// Returns the enumerator for this collection.
		/// </summary>
		/// <returns>
		/// An <see cref="IEnumerator{DocumentPage}"/> to iterate this collection.
		/// </returns>
		public IEnumerator<DocumentPage> GetEnumerator()
		{
			return _pages.GetEnumerator();
		}

		/// <summary>
		/// The non-generic enumerator forwards to the generic one, so foreach over either interface
		/// yields the same pages.
		/// </summary>
		System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
		{
			return this.GetEnumerator();
		}
		#endregion
	}
}
