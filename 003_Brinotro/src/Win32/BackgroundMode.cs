namespace Brinotro.Win32
{
	/// <summary>
	/// Contains values relating to background filling modes.
	/// </summary>
	public enum BackgroundMode : int
	{
		/// <summary>
		/// Background remains untouched, text output does not reference the background
		/// color.
		/// </summary>
		Transparent = 1,
		/// <summary>
		/// Background filled with background color, text output uses the background color
		/// for fill.
		/// </summary>
		Opaque = 2
	}
}
