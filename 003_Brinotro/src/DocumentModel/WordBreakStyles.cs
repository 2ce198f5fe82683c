namespace Brinotro.DocumentModel
{
	/// <summary>
	/// Contains a list of different word-breaking approaches.
	/// </summary>
	public enum WordBreakStyles : int
	{
		/// <summary>
		/// Uses default word-breaking detection algorithm.
		/// </summary>
		Default = 0,
		/// <summary>
		/// Uses the Windows 98/NT standard word breaking algorithm (Windows 95/98 OSes
		/// will default to <see cref="F:Default"/> behavior). This word breaking behavior is more consistent
		/// with what is used in Windows applications.
		/// </summary>
		Standard = 1,
		/// <summary>
		/// A break is never allowed within a run of text.
		/// </summary>
		NoBreaks = 2
	}
}
