using System;

namespace Brinotro.DocumentModel
{
	/// <summary>
	/// Bit flags naming which character style settings take part; All is 0x07FF, every bit from
	/// FontBold to WordBreakStyle. A new member needs a new bit and All widened to cover it.
	/// </summary>
	[Flags]
	public enum CharacterStyleAttributes : uint
	{
		/// <summary>
		/// No character style attributes apply.
		/// </summary>
		None = 0,
		/// <summary>
		/// Specifies that the font bold setting applies.
		/// </summary>
		FontBold = 0x0001,
		/// <summary>
		/// Specifies that the font italic setting applies.
		/// </summary>
		FontItalic = 0x0002,
		/// <summary>
		/// Specifies that the font underline setting applies.
		/// </summary>
		FontUnderline = 0x0004,
		/// <summary>
		/// Specifies that the font strikeout setting applies.
		/// </summary>
		FontStrikeout = 0x0008,
		/// <summary>
		/// Specifies that the font family setting applies.
		/// </summary>
		FontFamily = 0x0010,
		/// <summary>
		/// Specifies that the font size setting applies.
		/// </summary>
		FontSize = 0x0020,
		/// <summary>
		/// Specifies that the font color setting applies.
		/// </summary>
		FontColor = 0x0040,
		/// <summary>
		/// Specifies that the background color setting applies.
		/// </summary>
		BackgroundColor = 0x0080,
		/// <summary>
		/// Specifies that the protected setting applies.
		/// </summary>
		Protected = 0x0100,
		/// <summary>
		/// Specifies that the display mode setting applies.
		/// </summary>
		DisplayMode = 0x0200,
		/// <summary>
		/// Specifies that the word break style setting applies.
		/// </summary>
		WordBreakStyle = 0x0400,
		/// <summary>
		/// Specifies that all character style attribute settings apply.
		/// </summary>
		All = 0x07FF,
	}
}
