/*
 * Carries the one paragraph that an added, removed or changed paragraph event concerns, for
 * Paragraphs, Paragraph and the document to pass on.
 */
using System;

namespace Brinotro.DocumentModel
{
    public class ParagraphEventArgs : EventArgs
    {
        private Paragraph _paragraph;

        public ParagraphEventArgs(Paragraph paragraph)
        {
            _paragraph = paragraph;
        }

        /// <summary>
        /// The paragraph concerned.
        /// </summary>
        public Paragraph Paragraph
        {
            get { return _paragraph; }
        }
    }
}
