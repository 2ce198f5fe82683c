using System.Windows.Forms;

namespace LicenseViewer
{
    /// <summary>
    /// Tells the user that the request was sent.
    /// </summary>
    public partial class VerifyWizardEmailSentPage : UserControl
    {
        public VerifyWizardEmailSentPage()
        {
            InitializeComponent();
        }
    }
}
