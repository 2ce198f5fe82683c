using System;

namespace Brinotro.DocumentModel
{
	/// <summary>
	/// Contains a list of paragraph style attributes that can be part of an attribute string passed to
	/// an event.
	/// </summary>
	[Flags]
	public enum TextParagraphStyleAttributes : uint
	{
		/// <summary>
		/// Specifies the amount of space before each paragraph.
		/// </summary>
		SpaceBefore = 0x00000001,
		/// <summary>
		/// Specifies the amount of space after each paragraph.
		/// </summary>
		SpaceAfter = 0x00000002,
		/// <summary>
		/// All, 0x7FFF, covers every bit from SpaceBefore through Border; a new flag must widen it.
		/// </summary>
		MarginLeft = 0x00000004,
		MarginRight = 0x00000008,
		Padding = 0x00000010,
		IndentMode = 0x00000020,
		Indent = 0x00000040,
		BulletStyle = 0x00000080,
		OutlineLevel = 0x00000100,
		ResetNumbering = 0x00000200,
		HorizontalAlignment = 0x00000400,
		LineSpacing = 0x00000800,
		CharacterStyle = 0x00001000,
		FullNumbering = 0x00002000,
		Border = 0x00004000,
		None = 0x00000000,
		All = 0x00007FFF
	}
}
