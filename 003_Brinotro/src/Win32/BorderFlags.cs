using System;

namespace Brinotro.Win32
{
	/// <summary>
	/// Contains a list of border flags used by the DrawItem function.
	/// </summary>
	[Flags]
	public enum BorderFlags : uint
	{
		/// <summary>
		/// Fill left side of rectangle.
		/// </summary>
		Left = 0x0001,
		/// <summary>
		/// Fill top of rectangle.
		/// </summary>
		Top = 0x0002,
		/// <summary>
		/// Fill right side of rectangle.
		/// </summary>
		Right = 0x0004,
		/// <summary>
		/// Fill bottom of rectangle.
		/// </summary>
		Bottom = 0x0008,
		/// <summary>
		/// Fill diagonal of rectangle.
		/// </summary>
		Diagonal = 0x0010,
		/// <summary>
		/// Fill top-left side of rectangle.
		/// </summary>
		TopLeft = 0x0003,
		/// <summary>
		/// Fill top-right side of rectangle.
		/// </summary>
		TopRight = 0x0006,
		/// <summary>
		/// Fill bottom-left side of rectangle.
		/// </summary>
		BottomLeft = 0x0009,
		/// <summary>
		/// Fill bottom-right side of rectangle.
		/// </summary>
		BottomRight = 0x000C,
		/// <summary>
		/// Fill entire rectangle.
		/// </summary>
		Rect = 0x000F,
		/// <summary>
		/// Fill top-right and bottom-left side of rectangle.
		/// </summary>
		DiagonalEndTopRight = 0x0016,
		/// <summary>
		/// Fill top-left and bottom-right side of rectangle.
		/// </summary>
		DiagonalEndTopLeft = 0x0013,
		/// <summary>
		/// Fill bottom-left and top-right side of rectangle.
		/// </summary>
		DiagonalEndBottomLeft = 0x0019,
		/// <summary>
		/// Fill bottom-right and top-left side of rectangle.
		/// </summary>
		DiagonalEndBottomRight = 0x001C,
		/// <summary>
		/// Fill interior of rectangle.
		/// </summary>
		Middle = 0x0800,
		/// <summary>
		/// Use soft buttons instead of tiles.
		/// </summary>
		Soft = 0x1000,
		/// <summary>
		/// Use simple border.
		/// </summary>
		Adjust = 0x2000,
		/// <summary>
		/// Use flat borders.
		/// </summary>
		Flat = 0x4000,
		/// <summary>
		/// Use a one-dimensional border.
		/// </summary>
		Mono = 0x8000,
	}
}
