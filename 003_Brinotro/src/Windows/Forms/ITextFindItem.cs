namespace Brinotro.Windows.Forms
{
	/// <summary>
	/// Represents an item that can be found using the text find algorithm.
	/// </summary>
	public interface ITextFindItem
	{
		/// <summary>
		/// Gets the sequence of characters to be searched.
		/// </summary>
		string Text { get; }
		/// <summary>
		/// Gets the index of the selection start within the <see cref="F:Text"/> property.
		/// </summary>
		int SelectionStart { get; }
		/// <summary>
		/// Gets the length within the <see cref="F:Text"/> property of the current selection.
		/// </summary>
		int SelectionLength { get; }
		/// <summary>
		/// Invoked when a find and replace operation wants to replace the located text with
		/// other text.
		/// </summary>
		bool Replace(int startAt, int length, string replaceWith);
		/// <summary>
		/// Invoked when the text find delegate matches the characters starting at
		/// the <paramref name="startAt"/> position up to the specified <paramref name="length"/>.
		/// </summary>
		void FoundAt(int startAt, int length);
	}
}
