/*
 * Contract that builds a ParagraphDisplay from a paragraph, a device context and maximum width.
 */
using System;
using Brinotro.DocumentModel;

namespace Brinotro.Windows.Forms
{
	public interface IParagraphLineParser
	{
		ParagraphDisplay Parse(Paragraph paragraph, IntPtr hDC, int maxWidth);
	}
}
