/*
 * Marks a caret spot in a paragraph as a character index plus a flag for whether it sits after
 * that character. It derives an insertion offset and paragraph-boundary tests from these and
 * compares positions by value.
 */
using System;

namespace Brinotro.Windows.Forms
{
    public struct DocumentPosition
    {
        private Brinotro.DocumentModel.Paragraph _paragraph;
        private int _index;
        private bool _isAfterCharacter;

        public DocumentPosition(Brinotro.DocumentModel.Paragraph paragraph, int index)
            : this(paragraph, index, false)
        {
        }
        public DocumentPosition(Brinotro.DocumentModel.Paragraph paragraph, int index, bool isAfterCharacter)
        {
            _paragraph = paragraph;
            _index = index;
            _isAfterCharacter = isAfterCharacter;
        }

        public Brinotro.DocumentModel.Paragraph Paragraph
        {
            get { return _paragraph; }
        }
        public int Index
        {
            get { return _index; }
        }
        public int InsertIndex
        {
            // The after flag adds one only when the paragraph has text. Index 3 after a character
            // in a five-character paragraph gives 4, while an empty paragraph gives the index
            // unchanged. This needs a non-null paragraph.
            get { return Index + (_isAfterCharacter && _paragraph.Length > 0 ? 1 : 0); }
        }
        public bool IsEndOfParagraph
        {
            // With length 5, index 4 marked after gives insert index 5 and counts as the end, but
            // index 5 marked before does not.
            get { return InsertIndex > _paragraph.Length || InsertIndex == _paragraph.Length && IsAfterCharacter; }
        }
        public bool IsBeginningOfParagraph
        {
            get { return InsertIndex == 0 && IsBeforeCharacter; }
        }
        public bool IsBeforeCharacter
        {
            get { return !_isAfterCharacter; }
        }

        public bool IsAfterCharacter
        {
            get { return _isAfterCharacter; }
        }

        public bool IsEmpty
        {
            get { return this == Empty; }
        }

        public static bool operator ==(DocumentPosition pos1, DocumentPosition pos2)
        {
            return Object.ReferenceEquals(pos1, pos2)
                || pos1._paragraph == pos2._paragraph && pos1._index == pos2._index
                && pos1._isAfterCharacter == pos2._isAfterCharacter;
        }
        public static bool operator !=(DocumentPosition pos1, DocumentPosition pos2)
        {
            return !(pos1 == pos2);
        }
        public override int GetHashCode()
        {
            // The side flag is left out, so positions differing only in it share a hash, which
            // still agrees with equality.
            return (_paragraph != null ? _paragraph.GetHashCode() : 0) | _index.GetHashCode();
        }
        public override bool Equals(object obj)
        {
            return obj is DocumentPosition && (DocumentPosition)obj == this;
        }

        /// <summary>
        /// Default value with a null paragraph, index 0 and the before side, which IsEmpty compares
        /// against.
        /// </summary>
        public static DocumentPosition Empty = new DocumentPosition();
    }
}
