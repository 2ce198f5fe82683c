/*
 * Measures every character of a paragraph with GDI and offers per-character widths and cumulative
 * extents, plus the style runs and their font metrics. MeasureParagraph gets the runs for the
 * display mode and, for each run, selects its font into the DC, records its TextMetric and
 * measures its text. Run-relative extents are shifted by the extent of the character before the
 * run, so the runs must come in text order for the extents to be cumulative across the paragraph.
 * A paragraph with no text has no array and a Count of 0.
 */
using System;
using System.Collections.Generic;
using Brinotro.DocumentModel;
using Brinotro.Win32;
using System.Drawing;

namespace Brinotro.Windows.Forms
{
    /// <summary>
    /// Holds the width, height and cumulative extent of a single measured character
    /// </summary>
    public struct TextCharacterMeasurement
    {
        private short _width;
        private short _height;
        private int _extent;

        /// <summary>
        /// Width and height are stored as short, the cumulative extent as int.
        /// </summary>
        public TextCharacterMeasurement(short width, short height, int extent)
        {
            _width = width;
            _height = height;
            _extent = extent;
        }

        public short Width
        {
            get
            {
                return _width;
            }
            set
            {
                _width = value;
            }
        }

        public short Height
        {
            get
            {
                return _height;
            }
            set
            {
                _height = value;
            }
        }

        public int Extent
        {
            get
            {
                return _extent;
            }
            set
            {
                _extent = value;
            }
        }

    }

    
    /// <summary>
    /// Measures the widths and heights of all characters in a given paragraph - returning an
    /// indexable array that can be queried about the sizes of each character and the cumlative
    /// width (_extent_) of the paragraph at a given index
    /// </summary>
    public class TextParagraphMeasurements
    {
        private TextParagraph _paragraph;
        private TextCharacterMeasurement[] _measurements;
        private LinkedList<CharacterParagraphSegment> _segments = new LinkedList<CharacterParagraphSegment>();
        private Dictionary<CharacterParagraphSegment, TextMetric> _textMetrics = new Dictionary<CharacterParagraphSegment, TextMetric>();

        private TextParagraphMeasurements(TextParagraph paragraph)
        {
            _paragraph = paragraph;
            // The array is created only for a non-empty paragraph.
            if (_paragraph.Length > 0)
            {
                _measurements = new TextCharacterMeasurement[_paragraph.Length];
            }
        }

        public TextParagraph Paragraph
        {
            get { return _paragraph; }
        }

        public int Count
        {
            get { return _measurements == null ? 0 : _measurements.Length; }
        }

        public TextCharacterMeasurement this[int index]
        {
            get { return _measurements[index]; }
        }

        /// <summary>
        /// Extent through the range's last character minus the extent before its first one.
        /// Example: range (3, 4) gives extent[6] minus extent[2]. An empty range at 0 gives 0.
        /// </summary>
        public int GetTextWidth(CharacterRange range)
        {
            int extentFirst = range.First > 0 ? _measurements[range.First - 1].Extent : 0;
            int extentLast = range.First + range.Length > 0 ? _measurements[range.First + range.Length - 1].Extent : 0;
            return extentLast - extentFirst;
        }

        public LinkedList<CharacterParagraphSegment> GetParagraphSegments()
        {
            return GetParagraphSegments(0, _paragraph.Text.Length);
        }

        public LinkedList<CharacterParagraphSegment> GetParagraphSegments(int startAt, int endAt)
        {
            // endAt is exclusive, so (index, index) asks for an empty range at index.
            return GetParagraphSegments(new CharacterRange(startAt, endAt - startAt));
        }

        /// <summary>
        /// Keeps the stored order of runs, so callers see them in text order.
        /// </summary>
        public LinkedList<CharacterParagraphSegment> GetParagraphSegments(CharacterRange range)
        {
            LinkedList<CharacterParagraphSegment> result = new LinkedList<CharacterParagraphSegment>();
            LinkedListNode<CharacterParagraphSegment> node = _segments.First;
            while (node != null)
            {
                if (CharacterRangeHelper.Intersects(range, node.Value.TextRange))
                {
                    result.AddLast(node.Value);
                }
                node = node.Next;
            }
            return result;
        }

        public TextMetric GetTextMetric(CharacterParagraphSegment segment)
        {
            // Keys are the run objects stored while measuring, so a run created elsewhere is not
            // found and the dictionary throws.
            return _textMetrics[segment];
        }

        public static TextParagraphMeasurements MeasureParagraph(TextParagraph paragraph, IntPtr hDC, StyleDisplayMode displayMode)
        {

            TextParagraphMeasurements measurements = new TextParagraphMeasurements(paragraph);

            // Runs derive their fonts from the paragraph's default character style. This base font
            // is disposed after all runs are measured.
            using (Font drawingFont = paragraph.Style.DefaultCharacterStyle.ToFont(paragraph.Document.DefaultFont))
            {

                // make sure to set any specific formatting information to cause the creation of extra segments IF formatting overrides are in place
                // (for example, bullets/numbering enabled, or moniker/markup showing)
                measurements._segments = paragraph.GetSegments(displayMode);

                LinkedListNode<CharacterParagraphSegment> node = measurements._segments.First;
                while (node != null)
                {

                    using (Font font = node.Value.Style.ToFont(drawingFont))
                    {
                        // first, calculate (using GDI) individual character metrics based on current formatting style
                        IntPtr hFont = font.ToHfont();
                        IntPtr hOldFont = GDI.SelectObject(hDC, hFont);
                        try
                        {
                            TextMetric tm = new TextMetric();
                            GDI.GetTextMetrics(hDC, ref tm);
                            measurements._textMetrics.Add(node.Value, tm);

                            CharacterRange range = node.Value.TextRange;
                            if (range.Length > 0)
                            {
                                string text = ((TextParagraph)node.Value.Paragraph).Text.Substring(range.First, range.Length);

                                int[] extents = new int[text.Length];
                                Size fontExtent = new Size();
                                int actualChars = 0;

                                // Passing extents[0] by ref hands GDI the start of the array.
                                // Int32.MaxValue as the limit lets every character fit, and
                                // actualChars returns how many extents were filled.
                                GDI.GetTextExtentExPoint(hDC, text, text.Length, Int32.MaxValue, ref actualChars, ref extents[0], ref fontExtent);

                                // Extent before the run, taken from the previous run's last
                                // character. This is why runs must be measured in text order.
                                int previousExtent = range.First > 0 ? measurements._measurements[range.First - 1].Extent : 0;

    							// Widths are differences of consecutive run-relative extents.
    							// Example: extents 7, 14 and 20 after a previous extent of 100
    							// give widths 7, 7 and 6 and extents 107, 114 and 120.
    							for(int index = 0; index < actualChars; index++)
							    {
                                    // A ref local writes the struct straight into the array.
                                    // Assigning to a copy would leave the array unchanged.
                                    ref TextCharacterMeasurement measurement = ref measurements._measurements[range.First + index];
                                    measurement = new TextCharacterMeasurement(
										(short)(extents[index] - (index > 0 ? extents[index - 1] : 0)), (short)fontExtent.Height, extents[index] + previousExtent);
							    }

                            }
                        }
                        finally
                        {
                            GDI.SelectObject(hDC, hOldFont);
                            GDI.DeleteObject(hFont);
                        }
                    }
                    node = node.Next;
                }
            }
            return measurements;

        }
    }
}
