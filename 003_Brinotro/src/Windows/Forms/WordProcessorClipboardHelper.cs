/*
 * Builds clipboard text for the stretch of a word processor document between two positions, which
 * callers may pass in either order. GetPlainText starts at the earlier position and follows
 * NextParagraph links, copying text from text paragraphs and ending each paragraph it leaves with
 * "\r\n". GetXml and GetRtf order their positions by paragraph only.
 */
using System;
using System.Text;
using System.Windows.Forms;

using Brinotro.DocumentModel;

namespace Brinotro.Windows.Forms
{
    public class WordProcessorClipboardHelper
    {
        public static string GetPlainText(WordProcessorDocument document, DocumentPosition startPos, DocumentPosition endPos)
        {
            // Positions are swapped to put the earlier one first, by paragraph order or, within
            // one paragraph, by index.
            if (endPos.Paragraph.IsBefore(startPos.Paragraph) || (endPos.Paragraph == startPos.Paragraph && endPos.InsertIndex < startPos.InsertIndex))
            {
                DocumentPosition tmp = startPos;
                startPos = endPos;
                endPos = tmp;
            }
            StringBuilder sb = new StringBuilder();
            // The loop stops at a break in the end paragraph or when the paragraph chain runs out.
            // Paragraphs that are not TextParagraph add neither text nor a line break.
            for (Paragraph p = startPos.Paragraph; p != null; p = p.NextParagraph)
            {
                if (p is TextParagraph)
                {
                    if (p == startPos.Paragraph)
                    {
                        if (p == endPos.Paragraph)
                        {
                            // If both positions are in one paragraph and the start is at that
                            // paragraph's end, nothing is selected and the result is empty.
                            if (startPos.IsEndOfParagraph) break;
                            // When the end is at the paragraph end, the paragraph length serves as
                            // its index. For example, start 1 and end 4 in "Hello" copy
                            // Substring(1, 3), which is "ell".
                            sb.Append(((TextParagraph)p).Text.Substring(startPos.InsertIndex, (endPos.IsEndOfParagraph ? p.Length : endPos.InsertIndex) - startPos.InsertIndex));
                            break;
                        }
                        else
                        {
                            // If the start is at the paragraph end, this paragraph contributes
                            // only its line break.
                            if (!startPos.IsEndOfParagraph)
                            {
                                sb.Append(((TextParagraph)p).Text.Substring(startPos.InsertIndex));
                            }
                            sb.Append("\r\n");
                        }
                    }
                    else
                    {
                        if (p == endPos.Paragraph)
                        {
                            sb.Append(((TextParagraph)p).Text.Substring(0, endPos.Index));
                            break;
                        }
                        else
                        {
                            // Paragraphs between the start and end paragraphs are copied whole,
                            // each followed by a line break.
                            sb.Append(((TextParagraph)p).Text);
                            sb.Append("\r\n");
                        }
                    }
                }
            }
            return sb.ToString();
        }

        public static string GetXml(WordProcessorDocument document, DocumentPosition startPos, DocumentPosition endPos)
        {
            // Only paragraph order is compared here, so two positions in the same paragraph keep
            // the order they were given.
            if (endPos.Paragraph.IsBefore(startPos.Paragraph))
            {
                DocumentPosition tmp = startPos;
                startPos = endPos;
                endPos = tmp;
            }
            return "";
        }

        public static string GetRtf(WordProcessorDocument document, DocumentPosition startPos, DocumentPosition endPos)
        {
            if (endPos.Paragraph.IsBefore(startPos.Paragraph))
            {
                DocumentPosition tmp = startPos;
                startPos = endPos;
                endPos = tmp;
            }
            return "";
        }
    }
}
