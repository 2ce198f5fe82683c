/*
 * Three line spacing choices; Single is zero, so it is the default.
 */
using System;

namespace Brinotro.DocumentModel
{
	public enum LineSpacingMode : int
	{
		Single,
		SinglePlusHalf,
		Double
	}
}
