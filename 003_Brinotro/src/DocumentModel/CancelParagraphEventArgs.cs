/*
 * Event data that pairs a Paragraph with the inherited Cancel flag, so a handler can inspect the
 * paragraph and set Cancel to veto.
 */
using System.ComponentModel;

namespace Brinotro.DocumentModel
{
    public class CancelParagraphEventArgs : CancelEventArgs
    {
        private Paragraph _paragraph;

        /// <summary>
        /// Cancel starts false unless a handler sets it.
        /// </summary>
        public CancelParagraphEventArgs(Paragraph paragraph)
            : this(paragraph, false)
        {
        }

        public CancelParagraphEventArgs(Paragraph paragraph, bool cancel)
            : base(cancel)
        {
            // Stored as given, without a null check.
            _paragraph = paragraph;
        }

        public Paragraph Paragraph
        {
            get { return _paragraph; }
        }
    }

}
