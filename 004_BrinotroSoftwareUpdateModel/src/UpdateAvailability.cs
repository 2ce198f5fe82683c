/*
 * Three rules, applied by UpdateProjectEdition.IsAvailableTo, for which installed editions receive
 * an update.
 */
namespace Brinotro.SoftwareUpdate.Model
{
	public enum UpdateAvailability
	{
		AnyEdition,
		AllPreviousEditions,
		SpecifiedEditions
	}
}
