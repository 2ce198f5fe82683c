/*
 * Bit flags for two paragraph keep rules; All combines both bits into three.
 */
using System;

namespace Brinotro.DocumentModel
{
	[Flags]
	public enum ParagraphStyleAttributes
	{
		KeepWithFollowing = 0x1,
		KeepTogether = 0x2,
		All = KeepWithFollowing | KeepTogether
	}
}
