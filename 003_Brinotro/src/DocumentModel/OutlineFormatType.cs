namespace Brinotro.DocumentModel
{
	/// <summary>
	/// Contains a list of outline formats.
	/// </summary>
	public enum OutlineFormatType : int
	{
		/// <summary>
		/// Uses a filled ellipse (a dot).
		/// </summary>
		FilledEllipse,
		/// <summary>
		/// Uses an empty ellipse (a circle).
		/// </summary>
		EmptyEllipse,
		/// <summary>
		/// Uses a filled square (a box).
		/// </summary>
		FilledSquare,
		/// <summary>
		/// Uses a diamond.
		/// </summary>
		Diamond,
		/// <summary>
		/// Uses a star.
		/// </summary>
		Star,
		/// <summary>
		/// Uses a bullseye.
		/// </summary>
		Bullseye,
		/// <summary>
		/// Uses an enumerated integer.
		/// </summary>
		Integer,
		/// <summary>
		/// Uses a lower case alpha character.
		/// </summary>
		LowerAlpha,
		/// <summary>
		/// Uses an upper case alpha character.
		/// </summary>
		UpperAlpha,
		/// <summary>
		/// Uses a lower case roman numeral.
		/// </summary>
		LowerRoman,
		/// <summary>
		/// Uses an upper case roman numeral.
		/// </summary>
		UpperRoman
	}
}
