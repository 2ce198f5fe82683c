/*
 * Returns true only when every bit of flag is set.
 */
namespace Brinotro.Core
{
	public class EnumHelper
	{
		public static bool FlagIsSet(uint flags, uint flag)
		{
			return ((flags & flag) == flag);
		}
	}
}
