/*
 * A wizard page: its control, load notification, validation, next-page lookup, more-pages flag and
 * button captions.
 */
using System.Windows.Forms;

namespace Brinotro.Core.Applications
{
    public interface IGenericWizardPage
    {
        Control Control { get; }
        void PageLoadedNotification();

        bool Validate();

        IGenericWizardPage GetNextPage();

        bool ExpectMorePages { get; }

        string NextButtonText { get; }
        string BackButtonText { get; }
        string CancelButtonText { get; }
    }
}
