namespace Brinotro.DocumentModel
{
	/// <summary>
	/// Contains a list of horizontal alignments.
	/// </summary>
	public enum ParagraphAlignment : int
	{
		/// <summary>
		/// Center is the first member and so the zero value.
		/// </summary>
		Center, Left, Right, Justify
	}
}
