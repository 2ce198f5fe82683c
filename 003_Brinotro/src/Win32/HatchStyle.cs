namespace Brinotro.Win32
{
	/// <summary>
	/// Specifies hatch styles.
	/// </summary>
	public enum HatchStyle : int
	{
		/// <summary>
		/// Specifies a horizontal hatch.
		/// </summary>
		Horizontal = 0,
		/// <summary>
		/// Specifies a vertical hatch.
		/// </summary>
		Vertical = 1,
		/// <summary>
		/// Specifies a forward diagonal hatch with a 45-degree slope.
		/// </summary>
		ForwardDiagonal = 2,
		/// <summary>
		/// Specifies a backward diagonal hatch with a 45-degree slope.
		/// </summary>
		BackwardDiagonal = 3,
		/// <summary>
		/// Specifies cross-hatching.
		/// </summary>
		Cross = 4,
		/// <summary>
		/// Specifies diagonal cross-hatching.
		/// </summary>
		DiagonalCross = 5
	}
}
