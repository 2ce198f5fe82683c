/*
 * Sums the lengths of a display line's segments and lines its text segments up on one shared
 * baseline. CalculateSize runs the base sizing and then, unless the line is between BeginUpdate
 * and EndUpdate, moves each text segment down by the gap between the line's largest ascent and its
 * own ascent. It then sets the line height to the largest ascent plus the largest descent.
 * Example: ascents 12 and 16 put the first segment at Y 4 and the second at Y 0.
 */
using System.Collections.Generic;
using Brinotro.DocumentModel;
using Brinotro.Win32;
using System.Drawing;

namespace Brinotro.Windows.Forms
{
    public class TextParagraphDisplayLine : ParagraphDisplayLine
    {
        /// <summary>
        /// Adds up the character range lengths of all segments, walking from FirstSegment along
        /// NextSegment.
        /// </summary>
        public int TextLength
        {
            get
            {
                int length = 0;
                for (ParagraphDisplayLineSegment s = this.FirstSegment; s != null; s = s.NextSegment)
                {
                    length += s.TextRange.Length;
                }
                return length;
            }
        }

        /// <summary>
        /// The baseline pass is skipped while updating, so segments can be appended one by one
        /// without re-aligning after each.
        /// </summary>
        protected override void CalculateSize()
        {
            base.CalculateSize();
            if (!this.IsUpdating)
            {
                SetSegmentsToCommonBaseline();
            }
        }
        
        private void SetSegmentsToCommonBaseline()
        {
            int maxAscent = this.MaxCellAscent;
            int maxDescent = this.MaxCellDescent;
            for (ParagraphDisplayLineSegment s = this.FirstSegment; s != null; s = s.NextSegment)
            {
                // Keeps each segment's X. Segments that are not text segments stay at Y 0.
                Point newLocation = new Point(s.Left, 0);
                if (s is TextParagraphDisplayLineSegment)
                {
                    newLocation.Y = maxAscent - ((TextParagraphDisplayLineSegment)s).FontCellAscent;
                }
                s.Location = newLocation;
            }
            // The height is assigned only when it differs from the ascent-plus-descent total.
            if (maxDescent + maxAscent != this.Size.Height)
            {
                this.Size = new Size(this.Size.Width, maxAscent + maxDescent);
            }
        }
        
        /// <summary>
        /// Returns 0 when the line holds no text segments. Non-text segments never count toward
        /// this value or toward MaxCellDescent.
        /// </summary>
        public int MaxCellAscent
        {
            get
            {
                int max = 0;
                for (LinkedListNode<ParagraphDisplayLineSegment> node = this.Segments.First; node != null; node = node.Next)
                {
                    if (node.Value is TextParagraphDisplayLineSegment)
                    {
                        int h = ((TextParagraphDisplayLineSegment)node.Value).FontCellAscent;
                        if (max < h)
                        {
                            max = h;
                        }
                    }
                }
                return max;
            }
        }

        public int MaxCellDescent
        {
            get
            {
                int max = 0;
                for (LinkedListNode<ParagraphDisplayLineSegment> node = this.Segments.First; node != null; node = node.Next)
                {
                    if (node.Value is TextParagraphDisplayLineSegment)
                    {
                        int h = ((TextParagraphDisplayLineSegment)node.Value).FontCellDescent;
                        if (max < h)
                        {
                            max = h;
                        }
                    }
                }
                return max;
            }
        }
    }
}
