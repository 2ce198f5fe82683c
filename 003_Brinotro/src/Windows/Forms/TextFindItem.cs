using System.Collections.Generic;

namespace Brinotro.Windows.Forms
{
    /// <summary>
    /// Searches a plain string with no UI; the last match, or the place after the last replacement,
    /// stands as the selection, so each search goes on from there.
    /// </summary>
    public class TextFindItem : ITextFindItem
    {
        string _text = "";
        int _startAt;
        int _length;

        public TextFindItem(string text)
        {
            _text = text;
        }

        public string Text
        {
            get
            {
                return _text;
            }
        }

        public int StartAt
        {
            get
            {
                return _startAt;
            }
            set
            {
                _startAt = value;
            }
        }

        /// <summary>
        /// The last match found, or the place after the last replacement: where the search goes on.
        /// </summary>
        public int SelectionStart
        {
            get
            {
                return _startAt;
            }
        }

        public int SelectionLength
        {
            get
            {
                return _length;
            }
        }

        /// <summary>
        /// Returns StartAt whichever direction is asked for.
        /// </summary>
        public int GetStartAt(bool searchUp)
        {
            return _startAt;
        }

        public int Length
        {
            get
            {
                return _text.Length;
            }
        }

        public bool Replace(int startAt, int length, string replaceWith)
        {
            // Replaces length characters at startAt; both must lie inside the current text or
            // Remove throws.
            _text = _text.Remove(startAt, length);
            _text = _text.Insert(startAt, replaceWith);
            _startAt = startAt + replaceWith.Length;
            _length = 0;
            return true;
        }

        /// <summary>
        /// A plain string has no selection, so the match is kept as this item's selection.
        /// </summary>
        public void FoundAt(int startAt, int length)
        {
            _startAt = startAt;
            _length = length;
        }
    }
}
