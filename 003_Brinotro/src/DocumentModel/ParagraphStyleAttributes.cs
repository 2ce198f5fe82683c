using System;

namespace Brinotro.DocumentModel
{
	[Flags]
	public enum ParagraphStyleAttributes
	{
		/// <summary>
		/// All equals KeepWithFollowing only, so KeepTogether is not included in it.
		/// </summary>
		KeepWithFollowing = 0x1,
		KeepTogether = 0x2,
		All = 0x1
	}
}
