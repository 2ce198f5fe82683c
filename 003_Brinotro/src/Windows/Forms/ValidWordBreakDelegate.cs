/*
 * Callback taking a string, an index into it and caller data, returning bool.
 */
using System;

namespace Brinotro.Windows.Forms
{
	public delegate bool ValidWordBreakDelegate(String s, int index, object data);
}
