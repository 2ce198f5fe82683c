using System;

namespace Brinotro.DocumentModel
{
	/// <summary>
	/// Contains a list of modes a formatted item can be displayed in.
	/// </summary>
	[Flags]
	public enum StyleDisplayMode : int
	{
		/// <summary>
		/// Formatted item is displayed on screen.
		/// </summary>
		Screen = 1,
		/// <summary>
		/// Formatted item is displayed in printed output.
		/// </summary>
		Print = 0x2,
		/// <summary>
		/// Formatted item is displayed in default mode
		/// (i.e., must operate in all modes).
		/// </summary>
		Default = 4,
		/// <summary>
		/// Formatted item can be displayed in all modes.
		/// </summary>
		All = 3
	}
}
