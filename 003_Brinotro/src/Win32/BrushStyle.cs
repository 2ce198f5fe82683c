namespace Brinotro.Win32
{
	/// <summary>
	/// Contains values specifying brush styles.
	/// </summary>
	public enum BrushStyle : uint
	{
		/// <summary>
		/// Specifies a solid brush.
		/// </summary>
		Solid = 0,
		/// <summary>
		/// Specifies a hollow brush.
		/// </summary>
		Hollow = 1,
		/// <summary>
		/// Specifies a hollow brush.
		/// </summary>
		Null = 1,
		/// <summary>
		/// Specifies a hatch brush.
		/// </summary>
		Hatched = 2,
		/// <summary>
		/// Specifies a pattern brush defined by a memory bitmap.
		/// </summary>
		Pattern = 3,
		/// <summary>
		/// Specifies a pattern brush defined by a device independent bitmap (DIB) specification.
		/// </summary>
		Indexed = 4,
		/// <summary>
		/// Specifies a DIB brush pattern.
		/// </summary>
		DibPattern,
		/// <summary>
		/// Members from here take implicit values following Indexed = 4 and DibPattern, so
		/// reordering them changes their numbers. Hollow and Null share the value 1.
		/// </summary>
		DibPatternPt,
		/// <summary>
		/// Specifies an 8-by-8 brush pattern.
		/// </summary>
		Pattern8x8,
		/// <summary>
		/// Specifies an 8-by-8 device-dependent monochrome brush pattern.
		/// </summary>
		DibPattern8x8,
		/// <summary>
		/// Specifies a brush is defined by a device-independent color and a hatch style.
		/// </summary>
		MonoPattern
	}
}
