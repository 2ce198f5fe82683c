using System.Windows.Forms;

namespace LicenseViewer
{
    /// <summary>
    /// Takes the verification code that Support gave.
    /// </summary>
    public partial class VerifyWizardVerificationCodePage : UserControl
    {
        public VerifyWizardVerificationCodePage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The code as typed, without the dashes and spaces that the licence manager does not take.
        /// </summary>
        public string VerificationCode
        {
            get { return txtCode.Text.Replace("-", "").Replace(" ", ""); }
        }
    }
}
