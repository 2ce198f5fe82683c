using System;

namespace Brinotro.Win32
{
	/// <summary>
	/// Specifies text formatting options.
	/// </summary>
	[Flags]
	public enum DrawTextFormat : uint
	{
		/// <summary>
		/// Top-justifies text.
		/// </summary>
		Top = 0x0,
		/// <summary>
		/// Left-justifies text.
		/// </summary>
		Left = 0x0,
		/// <summary>
		/// Centers text horizontally in the middle of the rectangle.
		/// </summary>
		Center = 0x00000001,
		/// <summary>
		/// Right-justifies text
		/// </summary>
		Right = 0x00000002,
		/// <summary>
		/// Centers text vertically (works only for single-line text).
		/// </summary>
		VCenter = 0x00000004,
		/// <summary>
		/// Bottom-justifies text (works only for single-line text).
		/// </summary>
		Bottom = 0x00000008,
		/// <summary>
		/// Breaks words. Lines are automatically broken between words if a word
		/// would extend past the edge of the rectangle. A carriage return-line feed sequence
		/// also breaks the line.
		/// </summary>
		WordBreak = 0x00000010,
		/// <summary>
		/// Displays text on a single line only. Carriage returns and line feeds do not break
		/// the line.
		/// </summary>
		SingleLine = 0x00000020,
		/// <summary>
		/// Expands tabs. The default number of characters per tab is eight.
		/// </summary>
		ExpandTabs = 0x00000040,
		/// <summary>
		/// Generates a tab stop.
		/// </summary>
		TabStop = 0x00000080,
		/// <summary>
		/// Does not clip text at the boundaries of the bounding rectangle. This is a performance
		/// enhancement.
		/// </summary>
		NoClip = 0x00000100,
		/// <summary>
		/// Includes the font external leading in line height. Normally, external leading is not
		/// included in the height of a line of text.
		/// </summary>
		ExternalLeading = 0x00000200,
		/// <summary>
		/// Determines the height of the text, but does not draw it.
		/// </summary>
		CalcRect = 0x00000400,
		/// <summary>
		/// Ignores the ampersand (&) prefix character in the text.
		/// </summary>
		NoPrefix = 0x00000800,
		/// <summary>
		/// Uses the system font to calculate text metrics.
		/// </summary>
		Internal = 0x00001000,
		/// <summary>
		/// Duplicates the text-displaying characteristics of a multiline edit control. Specifically,
		/// the average character width is calculate in the same way as that for an edit control,
		/// and the function does not display a partially visible last line.
		/// </summary>
		EditControl = 0x00002000,
		/// <summary>
		/// For displayed text, replaces the center part of the text with ellipsis if the text
		/// cannot fit within the rectangle.
		/// </summary>
		PathEllipsis = 0x00004000,
		/// <summary>
		/// For displayed text, replaces the end of the end of the string with ellipsis if the text
		/// cannot fit within the rectangle.
		/// </summary>
		EndEllipsis = 0x00008000,
		/// <summary>
		/// Modifies the specified string to match the displayed text.
		/// </summary>
		ModifyString = 0x00010000,
		/// <summary>
		/// Layout in right-to-left reading order for bidirectional text when the font selected
		/// into the hdc is a Hebrew or Arabic font.
		/// </summary>
		RtlReading = 0x00020000,
		/// <summary>
		/// For displayed text, when ellipses are necessary to display a line of text, breaks words
		/// if possible.
		/// </summary>
		WordEllipsis = 0x00040000	// Win 98/NT
	}

}
