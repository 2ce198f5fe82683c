/*
 * Names five registry root hives that can be selected.
 */
namespace Brinotro.SoftwareUpdate.Model
{
	public enum RegistryHive
	{
		ClassesRoot,
		CurrentUser,
		LocalMachine,
		Users,
		CurrentConfiguration
	}
}
