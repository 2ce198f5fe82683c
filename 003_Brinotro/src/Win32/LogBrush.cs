namespace Brinotro.Win32
{
	/// <summary>
	/// Defines the style, color, and pattern of a physical brush.
	/// </summary>
	public struct LogBrush
	{
		/// <summary>
		/// Brush type.
		/// </summary>
		public BrushStyle lbStyle;
		/// <summary>
		/// Color value.
		/// </summary>
		public int lbColor;
		/// <summary>
		/// Hatch orientation if the brush is a hatched brush.
		/// </summary>
		public HatchStyle lbHatch;
	}
}
