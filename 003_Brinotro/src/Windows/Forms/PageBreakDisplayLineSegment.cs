/*
 * A line segment type for page breaks that adds nothing beyond the base segment.
 */
using System.Windows.Forms;
using Brinotro.DocumentModel;

namespace Brinotro.Windows.Forms
{
	public class PageBreakDisplayLineSegment : ParagraphDisplayLineSegment
	{
		public PageBreakDisplayLineSegment(Paragraph paragraph)
			: base(paragraph)
		{
		}
	}
}
