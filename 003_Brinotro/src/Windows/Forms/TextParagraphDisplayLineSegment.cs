/*
 * Pairs a styled character run of a paragraph with the GDI text metric of the font it is drawn in.
 * The text range and style come from the run, and the height, ascent and descent come from the
 * metric. The display line uses the ascent and descent to put segments on a common baseline.
 */
using Brinotro.DocumentModel;
using Brinotro.Win32;
using System.Drawing;

namespace Brinotro.Windows.Forms
{
    public class TextParagraphDisplayLineSegment : ParagraphDisplayLineSegment
    {

        private CharacterParagraphSegment _segment;
        private TextMetric _textMetric;

        /// <summary>
        /// Location and size start empty. The parser uses the other constructor to place and size
        /// segments directly.
        /// </summary>
        public TextParagraphDisplayLineSegment(CharacterParagraphSegment paraSegment, TextMetric textMetric)
            : this(paraSegment, textMetric, new Point(), new Size())
        {
        }
        
        /// <summary>
        /// The base receives the run's paragraph, so the segment always belongs to the same
        /// paragraph as its run.
        /// </summary>
        public TextParagraphDisplayLineSegment(CharacterParagraphSegment paraSegment, TextMetric textMetric, Point location, Size size)
            : base(paraSegment.Paragraph, location, size)
        {
            _segment = paraSegment;
            _textMetric = textMetric;
        }


        public CharacterParagraphSegment Segment
        {
            get { return _segment; }
        }

        public CharacterStyleOverride Style
        {
            get { return _segment.Style; }
        }

        public override CharacterRange TextRange
        {
            get { return _segment.TextRange; }
        }

        public TextMetric TextMetric
        {
            get { return _textMetric; }
        }

        public int FontTextHeight
        {
            get { return _textMetric.Height; }
        }

        public int FontCellDescent
        {
            get { return _textMetric.Descent; }
        }

        public int FontCellAscent
        {
            get { return _textMetric.Ascent; }
        }
    }
}
