using System;

namespace Brinotro.Win32
{
	/// <summary>
	/// Contains values for border settings used by the DrawEdge method.
	/// </summary>
	[Flags]
	public enum EdgeBorders : uint
	{
		/// <summary>
		/// Creates a raised outer edge.
		/// </summary>
		RaisedOuter = 1,
		/// <summary>
		/// Creates a sunken outer edge.
		/// </summary>
		SunkenOuter = 2,
		/// <summary>
		/// Creates a raised inner edge.
		/// </summary>
		RaisedInner = 4,
		/// <summary>
		/// Creates a sunken inner edge.
		/// </summary>
		SunkenInner = 8,
		/// <summary>
		/// Combines RaisedOuter and SunkenInner.
		/// </summary>
		Bump = 9,
		/// <summary>
		/// Combines SunkenOuter and RaisedInner.
		/// </summary>
		Etched = 6,
		/// <summary>
		/// Combines RaisedOuter and RaisedInner.
		/// </summary>
		Raised = 5,
		/// <summary>
		/// Combines SunkenOuter and SunkenInner.
		/// </summary>
		Sunken = 10
	}
}
