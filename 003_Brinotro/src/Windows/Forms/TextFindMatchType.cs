namespace Brinotro.Windows.Forms
{
	/// <summary>
	/// Contains a list of matching types for a text find operation.
	/// </summary>
	public enum TextFindMatchType : int
	{
		/// <summary>
		/// Match individual words. When used, separate words using the space character.
		/// </summary>
		Words,
		/// <summary>
		/// Match an entire phrase or sequence of characters.
		/// </summary>
		Phrase
	}
}
