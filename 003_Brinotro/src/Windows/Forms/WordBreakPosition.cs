/*
 * Before and After are single bits; Any holds their combined value, three.
 */
namespace Brinotro.Windows.Forms
{
	public enum WordBreakPosition : int
	{
		Before = 1, After = 2, Any = 3
	}
}
