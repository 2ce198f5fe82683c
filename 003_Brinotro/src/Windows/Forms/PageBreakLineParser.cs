/*
 * Lays out a page break as one full-width line holding a single segment. The segment's height is
 * the text height of a 7-point Arial font measured on the given device context, and the line has
 * two units of padding above and below.
 */
using System;
using Brinotro.DocumentModel;
using System.Windows.Forms;
using System.Drawing;
using Brinotro.Win32;

namespace Brinotro.Windows.Forms
{
    public class PageBreakLineParser : IParagraphLineParser
    {
        #region IParagraphLineParser Members

        public ParagraphDisplay Parse(Paragraph paragraph, IntPtr hDC, int maxWidth)
        {
            if (!(paragraph is PageBreak)) throw new ArgumentException("Paragraph must be a PageBreak");
            ParagraphDisplay answer = new ParagraphDisplay(paragraph, null);
            PageBreakDisplayLine line = new PageBreakDisplayLine();
            PageBreakDisplayLineSegment segment = new PageBreakDisplayLineSegment(paragraph);

            using (Font topheader = new Font("Arial", 7))
            {
                // ToHfont creates a GDI font handle that the caller must delete. The previous font
                // is selected back first, because a font should not be deleted while it is still
                // selected into the DC.
                IntPtr hHeaderFont = topheader.ToHfont();
                IntPtr hOldFont = GDI.SelectObject(hDC, hHeaderFont);
                TextMetric tmHeader = new TextMetric();
                GDI.GetTextMetrics(hDC, ref tmHeader);
                GDI.SelectObject(hDC, hOldFont);
                GDI.DeleteObject(hHeaderFont);
                segment.Height = tmHeader.Height;
            }

            segment.Width = maxWidth;
            segment.Left = 0;
            segment.Top = 0;

            line.AppendSegment(segment);
            Padding borders = new Padding(0, 2, 0, 2);

            answer.OuterPadding = borders;
            answer.MaximumWidth = maxWidth;


            answer.AppendLine(line);
            return answer;
        }

        #endregion
    }
}
