using System;

namespace Brinotro.Windows.Forms
{
	/// <summary>
	/// Contains different formats data can be placed in and retrieved from the clipboard.
	/// </summary>
	[Flags]
	public enum ClipboardModes : int
	{
		/// <summary>
		/// Clipboard contains plain text.
		/// </summary>
		PlainText = 1,
		/// <summary>
		/// Clipboard contains Rich Text.
		/// </summary>
		Rtf = 2,
		/// <summary>
		/// Clipboard contains word processor text.
		/// </summary>
		WordProcessor = 4,
		/// <summary>
		/// Clipboard contains data in any format.
		/// </summary>
		Any = 7
	}
}
