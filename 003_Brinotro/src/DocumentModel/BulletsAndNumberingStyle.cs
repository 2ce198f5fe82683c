/*
 * Four paragraph list styles; None is zero, so it is the default value.
 */
namespace Brinotro.DocumentModel
{
	public enum BulletsAndNumberingStyle : int
	{
		None, Bullets, Numbering, HiddenNumbering
	}
}
