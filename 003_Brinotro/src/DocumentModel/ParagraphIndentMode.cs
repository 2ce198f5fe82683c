namespace Brinotro.DocumentModel
{
	/// <summary>
	/// Contains a list of indentation modes.
	/// </summary>
	public enum ParagraphIndentMode : int
	{
		/// <summary>
		/// The user specifies the amount of the first line of text is indented
		/// while the following lines of text are even with the left paragraph margin.
		/// </summary>
		FirstLine,
		/// <summary>
		/// The user specifies the amount the first line of text is indented to the left
		/// of the left paragraph margin, while all the following lines are even to a position
		/// defined from the page origin.
		/// </summary>
		Hanging
	}
}
