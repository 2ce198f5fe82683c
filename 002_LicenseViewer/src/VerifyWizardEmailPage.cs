using System.Windows.Forms;
using Brinotro.Core.Applications;

namespace LicenseViewer
{
    /// <summary>
    /// Asks for the address the verification code request is sent from, filled in with the
    /// customer's e-mail address.
    /// </summary>
    public partial class VerifyWizardEmailPage : UserControl
    {
        public VerifyWizardEmailPage(LicenseData data)
        {
            InitializeComponent();
            txtEmail.Text = data.GetCustomerEmail();
        }

        public string EmailAddress
        {
            get { return txtEmail.Text; }
        }
    }
}
