/*
 * Connects the find-and-replace logic to a WordProcessor. Text comes from the processor, and the
 * selection is read as its start index plus a length taken from its end index. Replacing and
 * showing a match both work by setting that selection.
 */
using System;

namespace Brinotro.Windows.Forms
{
    public class WordProcessorFindItem : ITextFindItem
    {
        WordProcessor _wordProcessor;

        public WordProcessorFindItem(WordProcessor wordProcessor)
        {
            _wordProcessor = wordProcessor;
        }

        public WordProcessor WordProcessor
        {
            get
            {
                return _wordProcessor;
            }
        }

        public string Text
        {
            get
            {
                return _wordProcessor.Text;
            }
        }

        public int SelectionStart
        {
            get
            {
                return _wordProcessor.Selection.StartIndex;
            }
        }

        public int SelectionLength
        {
            get
            {
                return _wordProcessor.Selection.EndIndex - _wordProcessor.Selection.StartIndex;
            }
        }

        public bool Replace(int startAt, int length, string replaceWith)
        {
            // Replacing repaints the whole processor, while FoundAt only invalidates the
            // selection.
            _wordProcessor.Invalidate();
            try
            {
                _wordProcessor.Selection.SetSelection(startAt, false, startAt + length, true);
                // The selection's result is passed back, so false here makes
                // TextFindReplace.Replace return -1 and ends ReplaceAll.
                return _wordProcessor.Selection.Replace(replaceWith);
            }
            finally
            {
                // Validate is in finally, so it pairs with Invalidate even if replacing throws.
                _wordProcessor.Selection.Validate();
            }
        }

        public void FoundAt(int startAt, int length)
        {
            _wordProcessor.Selection.Invalidate();
            try
            {
                _wordProcessor.Selection.SetSelection(startAt, false, startAt + length, true);
            }
            finally
            {
                _wordProcessor.Selection.Validate();
            }
        }
    }
}
