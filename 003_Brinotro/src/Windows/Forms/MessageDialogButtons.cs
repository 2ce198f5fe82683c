using System;

namespace Brinotro.Windows.Forms
{
	/// <summary>
	/// Contains the standard button types that can be displayed on message dialogs.
	/// </summary>
	[Flags]
	public enum MessageDialogButtons : int
	{
		/// <summary>
		/// Single-bit values, so several buttons combine with bitwise or.
		/// </summary>
		None = 0,
		Custom = 1,
		/// <summary>
		/// Displays an Abort button.
		/// </summary>
		Abort = 2,
		/// <summary>
		/// Displays a Retry button.
		/// </summary>
		Retry = 4,
		/// <summary>
		/// Displays an Ignore button.
		/// </summary>
		Ignore = 8,
		/// <summary>
		/// Displays an Ok button.
		/// </summary>
		OK = 16,
		/// <summary>
		/// Displays a Cancel button.
		/// </summary>
		Cancel = 32,
		/// <summary>
		/// Displays a Yes button.
		/// </summary>
		Yes = 64,
		/// <summary>
		/// Displays a No button.
		/// </summary>
		No = 128
	}
}
