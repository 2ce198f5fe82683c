using System.Windows.Forms;

namespace LicenseViewer
{
    /// <summary>
    /// Reports that the licence was verified.
    /// </summary>
    public partial class VerifyWizardResultsPage : UserControl
    {
        public VerifyWizardResultsPage()
        {
            InitializeComponent();
        }
    }
}
