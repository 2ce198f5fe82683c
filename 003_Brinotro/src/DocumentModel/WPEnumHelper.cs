using System;

namespace Brinotro.DocumentModel
{
	public static class WPEnumHelper
	{
		/// <summary>
		/// Whether every bit of flag is set in value.
		/// </summary>
		public static bool FlagIsSet<T>(T value, T flag) where T : struct
		{
			ulong f = Convert.ToUInt64(flag);
			return (Convert.ToUInt64(value) & f) == f;
		}
	}
}
