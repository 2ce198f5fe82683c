using System.Collections.Generic;

namespace Brinotro.Windows.Forms
{
    /// <summary>
    /// Searches a plain string with no UI; the selection is always empty, so every search starts at
    /// index 0.
    /// </summary>
    public class TextFindItem : ITextFindItem
    {
        string _text = "";
        int _startAt;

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

        public int SelectionStart
        {
            get
            {
                return 0;
            }
        }

        public int SelectionLength
        {
            get
            {
                return 0;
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
            return true;
        }

        /// <summary>
        /// There is nothing to select in a plain string, so a match is not recorded anywhere.
        /// </summary>
        public void FoundAt(int startAt, int length)
        {
        }
    }
}
