/*
 * Measures the width reserved for a paragraph's numbering text on a device context. Paragraphs
 * that are not Numbering, or whose numbering text is empty, get zero; otherwise the text is
 * measured in the paragraph's default character font and the width plus a small padding is rounded
 * up to whole increments, taken from the document's numbering spacing in the shorter overload.
 */
using System;
using Brinotro.DocumentModel;
using Brinotro.Win32;
using System.Drawing;

namespace Brinotro.Windows.Forms
{
	public class NumberingMeasurer
	{
		public static int GetNumberingWidth(IntPtr hDC, TextParagraph paragraph)
		{
			return GetNumberingWidth(hDC, paragraph, UnitConverter.InchesToPixelsX(hDC, paragraph.Document.NumberingSpacing));
		}

		public static int GetNumberingWidth(IntPtr hDC, TextParagraph paragraph, int incrementPixels)
		{
			if (paragraph.Style.BulletStyle != BulletsAndNumberingStyle.Numbering)
			{
				return 0;
			}
			String numbering = paragraph.NumberingText;
			if (numbering == "")
			{
				return 0;
			}
			int padding = UnitConverter.InchesToPixelsX(hDC, 0.05f);
			Font font = paragraph.Style.DefaultCharacterStyle.ToFont(paragraph.Document.DefaultFont);
			IntPtr hFont = font.ToHfont();
			IntPtr hOldFont = GDI.SelectObject(hDC, hFont);
			int fit = 0;
			int[] dx = new int[numbering.Length];
			Size extent = new Size();
			GDI.GetTextExtentExPoint(hDC, numbering, numbering.Length, -1,
				ref fit, ref dx[0], ref extent);
			GDI.SelectObject(hDC, hOldFont);
			GDI.DeleteObject(hFont);
			int width = 0;
			// Rounds up to a multiple of the increment: an extent of 37 plus padding 5 with
			// increment 20 steps through 20, 40 and stops at 60.
			while (width < extent.Width + padding)
			{
				width += incrementPixels;
			}
			return width;
		}

		public NumberingMeasurer()
		{
		}
	}
}
