/*
 * Supplies a wizard's title, description, optional image and help, receives the host via
 * Initialize, and provides its first page.
 */
using System.Windows.Forms;
using System.Drawing;

namespace Brinotro.Core.Applications
{
    public interface IGenericWizardHandler
    {
        string Title { get; }
        string Description { get; }
        void Initialize(IGenericWizard wizard);
        IGenericWizardPage GetFirstPage();      
        Image WizardImage { get; }
        void DoHelp();
        bool SupportsWizardImage { get; }
 	    bool ShowHelp { get; }
    }   
}
