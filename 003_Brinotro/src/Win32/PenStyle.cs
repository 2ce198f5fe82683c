using System;

namespace Brinotro.Win32
{
	/// <summary>
	/// Contains values used to specify pen styles.
	/// </summary>
	[Flags]
	public enum PenStyle : uint
	{
		/// <summary>
		/// Solid pen.
		/// </summary>
		Solid = 0,
		/// <summary>
		/// Dashed pen.
		/// </summary>
		Dash = 1,
		/// <summary>
		/// Dotted pen.
		/// </summary>
		Dot = 2,
		/// <summary>
		/// Dash-dotted pen.
		/// </summary>
		DashDot = 3,
		/// <summary>
		/// Dash-double-dotted pen.
		/// </summary>
		DashDotDot = 4,
		/// <summary>
		/// Invisible pen.
		/// </summary>
		Null = 5,
		/// <summary>
		/// Solid pen compatible with geometric line support.
		/// </summary>
		InsideFrame = 6,
		/// <summary>
		/// User-defined style. This style is not supported.
		/// </summary>
		UserStyle = 7,
		/// <summary>
		/// Alternatingly set pixels.
		/// </summary>
		Alternate = 8,
		/// <summary>
		/// Use round end caps in geometric pens.
		/// </summary>
		EndcapRound = 0x0,
		/// <summary>
		/// Use square end caps in geometric pens.
		/// </summary>
		EndcapSquare = 0x0100,
		/// <summary>
		/// Use flat end caps in geometric pens.
		/// </summary>
		EndcapFlat = 0x0200,
		/// <summary>
		/// Use round line joins in geometric pens.
		/// </summary>
		JoinRound = 0x0000,
		/// <summary>
		/// Use beveled line joins in geometric pens.
		/// </summary>
		JoinBevel = 0x1000,
		/// <summary>
		/// Use mitered line joins in geometric pens.
		/// </summary>
		JoinMiter = 0x2000,
		/// <summary>
		/// Non-GDI pen.
		/// </summary>
		Cosmetic = 0x0,
		/// <summary>
		/// GDI pen.
		/// </summary>
		Geometric = 0x00010000
	}
}
