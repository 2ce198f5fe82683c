/*
 * A three-state setting: Default, which is zero, or an explicit True or False.
 */
namespace Brinotro.DocumentModel
{
	public enum OverridableBoolCharacterStyle : int
	{
		Default,
		True,
		False
	}
}
