/*
 * Bundles a document position with the display line segment that shows it. It also holds that
 * spot's coordinates relative to the segment, its line, its paragraph and the whole document. The
 * values are fixed at construction, which only this assembly can perform.
 */
using System.Drawing;
using Brinotro.DocumentModel;

namespace Brinotro.Windows.Forms
{
    public struct DocumentPositionInformation
    {
        private DocumentPosition _position;
        private ParagraphDisplayLineSegment _displaySegment;
        private Point _segmentPoint;
        private Point _linePoint;
        private Point _paragraphPoint;
        private Point _documentPoint;

        internal DocumentPositionInformation(DocumentPosition position, ParagraphDisplayLineSegment displaySegment,
            Point segmentPoint, Point linePoint, Point paragraphPoint, Point documentPoint)
        {
            _position = position;
            _displaySegment = displaySegment;
            _segmentPoint = segmentPoint;
            _linePoint = linePoint;
            _paragraphPoint = paragraphPoint;
            _documentPoint = documentPoint;
        }

        public DocumentPosition Position
        {
            get { return _position; }
        }

        public ParagraphDisplayLineSegment LineSegment
        {
            get { return _displaySegment; }
        }

        /// <summary>
        /// Line, ParagraphDisplay and Paragraph are read through the segment on every call, so they
        /// follow the segment's current line. A default instance has no segment, and these
        /// properties then throw NullReferenceException.
        /// </summary>
        public ParagraphDisplayLine Line
        {
            get
            {
                return _displaySegment.Line;
            }
        }

        public ParagraphDisplay ParagraphDisplay
        {
            get
            {
                return _displaySegment.Line.ParagraphDisplay;
            }
        }

        public Paragraph Paragraph
        {
            get
            {
                return _displaySegment.Paragraph;
            }
        }

        public Point SegmentPoint
        {
            get { return _segmentPoint; }
        }

        public Point LinePoint
        {
            get { return _linePoint; }
        }

        public Point ParagraphPoint
        {
            get { return _paragraphPoint; }
        }

        public Point DocumentPoint
        {
            get { return _documentPoint; }
        }

        /// <summary>
        /// Same as the segment's height, so a default instance throws here too.
        /// </summary>
        public int Height
        {
            get { return LineSegment.Height; }
        }
    }
}
