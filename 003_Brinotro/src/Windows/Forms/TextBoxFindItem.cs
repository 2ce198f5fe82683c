/*
 * Lets the find-and-replace logic search and edit a TextBox by reading the box's text and
 * selection, writing replacements back through Text, and showing each match by selecting it and
 * scrolling to it.
 */
using System.Collections.Generic;

using System.Windows.Forms;

namespace Brinotro.Windows.Forms
{
    public class TextBoxFindItem : ITextFindItem
    {
        private TextBox _textbox;

        public TextBoxFindItem(TextBox textbox)
        {
            _textbox = textbox;
        }

        public string Text
        {
            get
            {
                return _textbox.Text;
            }
        }

        public int SelectionStart
        {
            get
            {
                return _textbox.SelectionStart;
            }
        }

        public int SelectionLength
        {
            get
            {
                return _textbox.SelectionLength;
            }
        }

        public int Length
        {
            get
            {
                return _textbox.Text.Length;
            }
        }

        public bool Replace(int startAt, int length, string replaceWith)
        {
            // Rebuilds the whole text, so "abc" with startAt 1, length 1 and "XY" becomes "aXYc".
            _textbox.Text = _textbox.Text.Remove(startAt, length).Insert(startAt, replaceWith);

            // leave cursor at end of replacement
            _textbox.SelectionStart = startAt + replaceWith.Length;
            // With a zero-length selection, the next find starts right after the replacement
            // instead of matching the same text again.
            _textbox.SelectionLength = 0;

            return true;
        }

        public void FoundAt(int startAt, int length)
        {
            _textbox.SelectionStart = startAt;
            _textbox.SelectionLength = length;

            _textbox.ScrollToCaret();
        }
    }
}
