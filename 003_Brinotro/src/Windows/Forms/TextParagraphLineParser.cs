/*
 * Splits one measured paragraph into display lines that fit a given width and builds the
 * positioned, styled segments of each line. It first converts the paragraph's padding and margins
 * to pixels and reserves room for bullets or numbering and for a first-line indent. It then walks
 * the cumulative character extents: a line ends once its text is wider than the room left, is cut
 * back to an allowed word break, and keeps its trailing plain spaces. Lines that are justified and
 * not the last are split at word starts so the leftover width can be spread over the gaps. An
 * empty paragraph gets a single zero-width line.
 */
using System;
using System.Collections.Generic;
using Brinotro.DocumentModel;
using System.Drawing;
using System.Windows.Forms;
using Brinotro.Win32;

namespace Brinotro.Windows.Forms
{
    public class TextParagraphLineParser
    {
        /// <summary>
        /// Set from the measurements at the start of each ParseMeasurements call and read by the
        /// rest of that call.
        /// </summary>
        private TextParagraph _paragraph;

        /// <summary>
        /// Matches the ValidWordBreakDelegate signature, so the measurements arrive as object and
        /// are cast back. It returns false if any style run reported at this index has
        /// WordBreakStyle NoBreaks, which keeps a line from being cut inside text styled to stay
        /// whole.
        /// </summary>
        private bool AllowWordBreaksAtIndex(string s, int index, object measurements)
        {
            LinkedListNode<CharacterParagraphSegment> node = ((TextParagraphMeasurements)measurements).GetParagraphSegments(index, index).First;
            while (node != null)
            {
                if (node.Value.Style.WordBreakStyle == WordBreakStyles.NoBreaks)
                {
                    return false;
                }
                node = node.Next;
            }
            return true;
        }

        /// <summary>
        /// Only a plain space counts as non-printable. A tab or any other character returns false
        /// at once. A space whose run draws a background colour, strikeout or underline also
        /// returns false, because something visible is painted across it.
        /// </summary>
        private bool IsNonPrintableIndex(string text, int index, TextParagraphMeasurements measurements)
        {
            if(text[index] != ' ')
            {
                return false;
            }
            LinkedListNode<CharacterParagraphSegment> node = measurements.GetParagraphSegments(index, index).First;
            while(node != null)
            {
                if(node.Value.Style.BackgroundColor != Color.Empty ||
                    node.Value.Style.FontStrikeout == OverridableBoolCharacterStyle.True ||
                    node.Value.Style.FontUnderline == OverridableBoolCharacterStyle.True)
                {
                    return false;
                }
                node = node.Next;
            }
            return true;
        }

        /// <summary>
        /// maxWidth is the full width in pixels, and paddings and offsets are subtracted from it
        /// for every line. numberingHelper is used only for numbered paragraphs when the document
        /// asks for uniform number spacing.
        /// </summary>
        public ParagraphDisplay ParseMeasurements(TextParagraphMeasurements measurements, IntPtr hDC, int maxWidth, UniformNumberingHelper numberingHelper)
        {
            _paragraph = measurements.Paragraph;

            ParagraphDisplay paragraphDisplay = new ParagraphDisplay(_paragraph, measurements);

            // Converts the style's inch values to device pixels. The horizontal totals of both
            // paddings reduce the room on every line.
            paragraphDisplay.InnerPadding = new Padding(
                UnitConverter.InchesToPixelsX(hDC, _paragraph.Style.Padding.Left),
                UnitConverter.InchesToPixelsX(hDC, _paragraph.Style.Padding.Top),
                UnitConverter.InchesToPixelsX(hDC, _paragraph.Style.Padding.Right),
                UnitConverter.InchesToPixelsX(hDC, _paragraph.Style.Padding.Bottom));

            paragraphDisplay.OuterPadding = new Padding(
                UnitConverter.InchesToPixelsX(hDC, _paragraph.Style.MarginLeft),
                UnitConverter.InchesToPixelsY(hDC, _paragraph.Style.SpaceBefore),
                UnitConverter.InchesToPixelsX(hDC, _paragraph.Style.MarginRight),
                UnitConverter.InchesToPixelsY(hDC, _paragraph.Style.SpaceAfter));

            paragraphDisplay.MaximumWidth = maxWidth;

            // rowLoc is where the next segment is placed. Its X starts at the numbering width plus
            // any first-line indent, and it is reset to 0 after each line, so these offsets narrow
            // only the first line.
            Point rowLoc = new Point();

            // figure out how much space to leave for numbering (if applicable)
            switch (_paragraph.Style.BulletStyle)
            {
                case BulletsAndNumberingStyle.Bullets:
                    // Bullets take the fixed, document-wide numbering spacing.
                    rowLoc.X = UnitConverter.InchesToPixelsX(hDC, _paragraph.Document.NumberingSpacing);

                    paragraphDisplay.NumberingWidth = rowLoc.X;
                    break;
                case BulletsAndNumberingStyle.Numbering:
                    // With uniform spacing, the helper records this paragraph's number width and
                    // returns the shared width for its outline level, so numbered paragraphs at
                    // one level start their text at the same X.
                    int numWidth = NumberingMeasurer.GetNumberingWidth(hDC, _paragraph);
                    if (_paragraph.Document.UniformNumberSpacing)
                    {
                        numberingHelper.SetCurrentNumberingWidth(_paragraph, numWidth);
                        rowLoc.X = numberingHelper.GetCurrentNumberingWidth(_paragraph.Style.OutlineLevel);
                    }
                    else
                    {
                        rowLoc.X = numWidth;
                    }

                    paragraphDisplay.NumberingWidth = rowLoc.X;
                    break;
            }

            // Only a positive indent in FirstLine mode moves the text. Other modes leave rowLoc
            // unchanged here.
            if (_paragraph.Style.Indent > 0)
            {
                switch (_paragraph.Style.IndentMode)
                {
                    case ParagraphIndentMode.FirstLine:
                        rowLoc.X += UnitConverter.InchesToPixelsX(hDC, _paragraph.Style.Indent);
                        break;
                }
            }


            TextParagraphDisplayLine paragraphLine = new TextParagraphDisplayLine();

            if (_paragraph.Length > 0)
            {
                string text = _paragraph.Text;

                int startAt = 0;                // th e position where we begin checking this row
                int lastPreviousLimit = 0;      // th e position of the "high water mark" for already-accepted text so we don't rollback over already-accepted text when fidning a new word break.
                while (startAt < _paragraph.Length)
                {
                    // Remembers whether the previous character was a space or tab, so a run of
                    // several of them counts as one gap.
                    bool whiteSpaceIndex = false;
                    // Number of gaps between words on the current line. Justification divides the
                    // leftover width by it.
                    int numWhiteSpace = 0;
                    int endAt = startAt;    // the position where ->this<- row ends.
                    for(int index = startAt; index < _paragraph.Length; index++)
                    {
                        bool exit = false;

                        TextCharacterMeasurement measurement = measurements[index];

                        // Extent is cumulative from the paragraph start, so subtracting the
                        // previous line's end gives the width from this line's start through
                        // index. Example: maxWidth 500, paddings totalling 40 and rowLoc.X 30 make
                        // the line overflow once that width passes 430.
                        if (measurement.Extent - lastPreviousLimit > maxWidth - (paragraphDisplay.InnerPadding.Horizontal + paragraphDisplay.OuterPadding.Horizontal + rowLoc.X))
                        {
                            // At this point endAt is the last character that still fit, or startAt
                            // when the first character alone overflows. If that character is not
                            // an After break, or lies in NoBreaks text, the code looks back for
                            // the nearest allowed break.
                            if (!WordBreakHelper.IsWordBreakAtIndex(text, endAt, WordBreakPosition.After) || !AllowWordBreaksAtIndex(text, endAt, measurements))
                            {
                                int nextWordBreak = WordBreakHelper.FindPreviousWordBreak(text, endAt, WordBreakPosition.After, new ValidWordBreakDelegate(AllowWordBreaksAtIndex), measurements);
                                // A break at or before startAt, or none at all (-1), would leave
                                // nothing on the line, so the cut then stays at endAt, inside the
                                // word.
                                if (nextWordBreak > startAt)
                                {
                                    endAt = nextWordBreak;
                                    // With the cut moved back to an earlier break, one gap is
                                    // taken off the count that justification divides by.
                                    numWhiteSpace--;
                                }
                            }
                            // Steps forward over plain spaces and stops on the last one, so a run
                            // of trailing spaces stays on this line. When the character at endAt
                            // is not a plain space, endAt moves back one instead.
                            while (endAt < text.Length - 1)
                            {
                                if (!IsNonPrintableIndex(text, endAt, measurements))
                                {
                                    endAt--;
                                    break;
                                }
                                endAt++;
                            }
                            // The stepping above can leave endAt before startAt. Clamping keeps at
                            // least one character per line, so startAt always advances and the
                            // outer loop ends.
                            if (endAt < startAt)
                            {
                                endAt = startAt;
                            }
                            exit = true;
                        }
                        else if (index == _paragraph.Length - 1)
                        {
                            // Everything from startAt to the paragraph end fits, so this is the
                            // last line.
                            endAt = index;
                            exit = true;
                        }
                        else
                        {
                            if (!exit && (text[index] == ' ' || text[index] == '\t'))
                            {
                                // Whitespace at the very start of a line is not counted as a gap
                                // between words.
                                if (index > startAt && !whiteSpaceIndex)
                                {
                                    numWhiteSpace++;
                                }
                                whiteSpaceIndex = true;
                            }
                            else
                            {
                                whiteSpaceIndex = false;
                            }
                        }
                        
                        if (exit)
                        {
                            // Inclusive range from startAt through endAt.
                            CharacterRange lineRange = new CharacterRange(startAt, endAt - startAt + 1);

                            // Steps back over trailing plain spaces, stopping at index 0, so
                            // spaces kept at the line end do not count as visible text.
                            paragraphLine.LastPrintableIndex = lineRange.First + lineRange.Length - 1;
                            while (paragraphLine.LastPrintableIndex > 0 && IsNonPrintableIndex(text, paragraphLine.LastPrintableIndex, measurements))
                            {
                                paragraphLine.LastPrintableIndex--;
                            }


                            // Style runs that overlap the line, in their stored order.
                            LinkedList<CharacterParagraphSegment> lineSegments = measurements.GetParagraphSegments(lineRange);
                            // The last line is the one whose range reaches the paragraph end. It
                            // is never justified.
                            bool isLastLine = lineRange.First + lineRange.Length >= _paragraph.Length;

                            // CalculateSize skips the baseline pass between BeginUpdate and
                            // EndUpdate. The finally block still ends the update if building
                            // segments throws.
                            paragraphLine.BeginUpdate();
                            try
                            {
                                // Holds the paragraph extent at the end of the previous segment,
                                // so each segment's width is the extent at its last character
                                // minus this value. It starts at the end of the previous line.
                                int extentCorrect = lastPreviousLimit;
                                // Slack left on the line: maxWidth minus both paddings, the offset
                                // and the line's measured width. Example: width 500, no padding,
                                // offset 0, text 440 gives 60, and with 3 gaps 20 per gap.
                                int nRightExtentSpace = maxWidth - (paragraphDisplay.InnerPadding.Horizontal + paragraphDisplay.OuterPadding.Horizontal) - rowLoc.X - (lineRange.Length > 0 ? measurements[lineRange.First + lineRange.Length - 1].Extent - (measurements[lineRange.First].Extent - measurements[lineRange.First].Width) : 0);
                                // Each gap's share of the leftover width, kept as a decimal so
                                // fractions add up. Example: 61 pixels over 3 gaps gives 20.333
                                // each.
                                decimal nSpaceWidth = numWhiteSpace > 0 ? ((decimal)nRightExtentSpace / numWhiteSpace) : 0;
                                // Running sum of shares. Its integer part minus nTotalExtraSpace
                                // is the extra for the next gap. With 20.333 the totals become 20,
                                // 40 and 61, and the extras 20, 20 and 21, so all of the leftover
                                // width is used.
                                decimal nAccumulatedSpace = 0;
                                int nTotalExtraSpace = 0;
                                
                                // chop the segments on a per-character basis if we're justifying the row - 
                                // this is necessary for stretching segments to cover the remainder of the row
                                LinkedListNode<CharacterParagraphSegment> paraSegment = lineSegments.First;
                                while (paraSegment != null)
                                {
                                    // Runs can span several lines, so each run is clipped to this
                                    // line's range.
                                    CharacterRange newRange = CharacterRangeHelper.Intersection(lineRange, paraSegment.Value.TextRange);
                                    if (newRange.Length > 0)
                                    {
                                        // The metric recorded for this run while measuring. It
                                        // supplies the segment height.
                                        TextMetric tm = measurements.GetTextMetric(paraSegment.Value);

                                        if (_paragraph.Style.HorizontalAlignment == ParagraphAlignment.Justify &&
                                            !isLastLine && numWhiteSpace > 0)
                                        {
                                            // Splits the run at each word start so each piece can
                                            // carry its own extra gap width. The step one past the
                                            // run's end closes its last piece, even when the run
                                            // ends with the first character of a word.
                                            int segmentStart = newRange.First;
                                            for (int i = newRange.First; i <= newRange.First + newRange.Length; i++)
                                            {
                                                bool runEnd = i == newRange.First + newRange.Length;
                                                // '\0' stands for "no character" past the run end or
                                                // before index 0 and is never whitespace.
                                                char current = runEnd ? '\0' : _paragraph.Text[i];
                                                char previous = i > 0 ? _paragraph.Text[i - 1] : '\0';
                                                if (runEnd ||
                                                    ((current != ' ' && current != '\t') && (previous == ' ' || previous == '\t')))
                                                {
                                                    int length = i - segmentStart;
                                                    if (length > 0)
                                                    {
                                                        CharacterRange range = new CharacterRange(segmentStart, length);

                                                        int extraSpace = 0;
                                                        // No share is given at or before the line's first
                                                        // character, and none once the leftover width is
                                                        // used up.
                                                        if ((runEnd ? i - 1 : i) > lineRange.First && nRightExtentSpace > nTotalExtraSpace)
                                                        {
                                                            nAccumulatedSpace += nSpaceWidth;
                                                            if (Math.Truncate(nAccumulatedSpace) > nTotalExtraSpace)
                                                            {
                                                                extraSpace = (int)Math.Truncate(nAccumulatedSpace) - nTotalExtraSpace;
                                                            }
                                                            nTotalExtraSpace += extraSpace;
                                                            // Caps the running total at the leftover width by
                                                            // trimming this piece's extra.
                                                            if (nTotalExtraSpace > nRightExtentSpace)
                                                            {
                                                                extraSpace -= nTotalExtraSpace - nRightExtentSpace;
                                                                nTotalExtraSpace = nRightExtentSpace;

                                                            }
                                                        }

                                                        TextCharacterMeasurement m = measurements[range.First + range.Length - 1];
                                                        // The piece width is its natural text width,
                                                        // measured up to its last character, plus the extra
                                                        // gap width.
                                                        int newSegmentWidth = m.Extent - extentCorrect + extraSpace;

                                                        paragraphLine.AppendSegment(new TextParagraphDisplayLineSegment(
                                                            new CharacterParagraphSegment(_paragraph, paraSegment.Value.Style, range),
                                                            tm, rowLoc, new Size(newSegmentWidth, tm.Height)));

                                                        // extentCorrect advances by the natural width only,
                                                        // so the next piece is measured against true text
                                                        // extents and not against the stretched position.
                                                        extentCorrect += paragraphLine.LastSegment.Width - extraSpace;

                                                        // The X position advances by the full width, so the
                                                        // following piece is drawn after the widened gap.
                                                        rowLoc.X += paragraphLine.LastSegment.Width;
                                                    }

                                                    // The next piece begins at this word start.
                                                    segmentStart = i;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // ok to just blast in another segment here
                                            paragraphLine.AppendSegment(new TextParagraphDisplayLineSegment(
                                                new CharacterParagraphSegment(_paragraph, paraSegment.Value.Style, newRange),
                                                tm, rowLoc, new Size(measurements[newRange.First + newRange.Length - 1].Extent - extentCorrect, tm.Height)));
                                            // Same extent tracking as the justified path, but with
                                            // no extra space.
                                            extentCorrect += paragraphLine.LastSegment.Width;
                                            rowLoc.X += paragraphLine.LastSegment.Width;
                                        }

                                    }
                                    paraSegment = paraSegment.Next;
                                }
                            }
                            finally
                            {
                                paragraphLine.EndUpdate();
                            }


                            paragraphDisplay.AppendLine(paragraphLine);

                            // A fresh line object for the next row. The finished one now belongs
                            // to the display.
                            paragraphLine = new TextParagraphDisplayLine();

                            // Widths on the next line are measured from the extent at this line's
                            // last character.
                            lastPreviousLimit = measurements[endAt].Extent;
                            // Numbering and first-line indent apply only to the first line.
                            rowLoc = new Point(0,0);

                            // Leaves the character loop. The outer loop then starts the next line
                            // right after endAt.
                            break;
                        }

                        endAt = index;
                    }

                    startAt = endAt + 1;
                }
            }
            else
            {
                // just display an empty row
                
                LinkedList<CharacterParagraphSegment> lineSegments = measurements.GetParagraphSegments(new CharacterRange());
                // Takes the metric of the first run reported for an empty range, so the empty line
                // gets that font's height.
                TextMetric tm = measurements.GetTextMetric(lineSegments.First.Value);

                // A zero-width segment still gives the line a height and a style for the caret.
                paragraphLine.AppendSegment(new TextParagraphDisplayLineSegment(
                    new CharacterParagraphSegment(lineSegments.First.Value.Paragraph, lineSegments.First.Value.Style, new CharacterRange(0, 0)),
                    tm, rowLoc, new Size(0, tm.Height)));

                paragraphDisplay.AppendLine(paragraphLine);

            }
            return paragraphDisplay;
        }
    }
}
