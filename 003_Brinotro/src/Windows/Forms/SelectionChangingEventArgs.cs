/*
 * Carries a selection change that has not happened yet, with the start and end both before and
 * after it. Being a CancelEventArgs, it lets a handler set Cancel to stop the change. The
 * four-argument constructor starts with Cancel false, and the positions cannot change after
 * construction.
 */
using System.ComponentModel;

namespace Brinotro.Windows.Forms
{
    public class SelectionChangingEventArgs : CancelEventArgs
    {
        private DocumentPosition _oldStart;
        private DocumentPosition _oldEnd;
        private DocumentPosition _newStart;
        private DocumentPosition _newEnd;

        public SelectionChangingEventArgs(DocumentPosition oldStart, DocumentPosition oldEnd,
            DocumentPosition newStart, DocumentPosition newEnd)
            : this(oldStart, oldEnd, newStart, newEnd, false)
        {
        }

        /// <summary>
        /// cancel becomes the initial Cancel value through the base constructor.
        /// </summary>
        public SelectionChangingEventArgs(DocumentPosition oldStart, DocumentPosition oldEnd,
            DocumentPosition newStart, DocumentPosition newEnd, bool cancel)
            : base(cancel)
        {
            _oldStart = oldStart;
            _oldEnd = oldEnd;
            _newStart = newStart;
            _newEnd = newEnd;
        }

        public DocumentPosition OldStart
        {
            get { return _oldStart; }
        }

        public DocumentPosition OldEnd
        {
            get { return _oldEnd; }
        }

        public DocumentPosition NewStart
        {
            get { return _newStart; }
        }

        public DocumentPosition NewEnd
        {
            get { return _newEnd; }
        }
    }
}
