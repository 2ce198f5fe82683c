/*
 * Two registry operations: setting a value or deleting it.
 */
namespace Brinotro.SoftwareUpdate.Model
{
	public enum RegistryAction
	{
		Set,
		Delete
	}
}
