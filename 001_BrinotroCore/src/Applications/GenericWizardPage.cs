/*
 * Turns a set of optional callbacks and fixed settings into a wizard page. The constructor
 * captures a control, three delegates, a more-pages flag and button captions. The interface
 * members either return those stored values or invoke the matching delegate. A wizard host calls
 * PageLoadedNotification, Validate and GetNextPage, and each one copes with a missing delegate by
 * doing nothing, accepting the page, or reporting no next page.
 */
using System.Resources;
using System.Windows.Forms;

namespace Brinotro.Core.Applications
{
    public class GenericWizardPage : IGenericWizardPage
    {
        Control _control;
        PageLoadedNotificationDelegate _loadedDelegate;
        ValidateDelegate _validateDelegate;
        GetPageDelegate _nextPageDelegate;
        bool _expectMorePages;
        string _nextButtonText;
        string _backButtonText;
        string _cancelButtonText;

        /// <summary>
        /// Shorter form that forwards to the full constructor, so all three caption properties of a
        /// page built this way return null.
        /// </summary>
        public GenericWizardPage(
            Control control,
            PageLoadedNotificationDelegate loadedDelegate,
            ValidateDelegate validateDelegate,
            GetPageDelegate nextPageDelegate,
            bool expectMorePages)
            : this(
            control,
            loadedDelegate,
            validateDelegate,
            nextPageDelegate,
            expectMorePages,
            null,
            null,
            null)
        {

        }

        public GenericWizardPage(
            Control control,
            PageLoadedNotificationDelegate loadedDelegate,
            ValidateDelegate validateDelegate,
            GetPageDelegate nextPageDelegate,
            bool expectMorePages,
            string nextButtonText,
            string backButtonText,
            string cancelButtonText)
        {
            _control = control;
            _loadedDelegate = loadedDelegate;
            _validateDelegate = validateDelegate;
            _nextPageDelegate = nextPageDelegate;
            _expectMorePages = expectMorePages;
            _nextButtonText = nextButtonText;
            _backButtonText = backButtonText;
            _cancelButtonText = cancelButtonText;
        }

        #region IGenericWizardPage Members

        public Control Control
        {
            get { return _control; }
        }

        public void PageLoadedNotification()
        {
            // A page built without a load callback simply ignores the notification.
            if (_loadedDelegate != null)
                _loadedDelegate();
        }

        public bool Validate()
        {
            // A page built without a validator always reports true.
            return _validateDelegate == null ? true : _validateDelegate();
        }

        public IGenericWizardPage GetNextPage()
        {
            // A null result means there is no next page, both when no delegate was given and when
            // the delegate itself returns null.
            if (_nextPageDelegate != null)
                return _nextPageDelegate();
            return null;
        }

        public bool ExpectMorePages
        {
            get { return _expectMorePages; }
        }



        public string NextButtonText
        {
            get { return _nextButtonText; }
        }

        public string BackButtonText
        {
            get { return _backButtonText; }
        }

        public string CancelButtonText
        {
            get { return _cancelButtonText; }
        }
        #endregion
    }
}
