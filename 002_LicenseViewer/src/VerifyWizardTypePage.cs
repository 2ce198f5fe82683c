using System.Windows.Forms;

namespace LicenseViewer
{
    /// <summary>
    /// The first page: how the user reaches Support, by phone or by e-mail, or neither when the
    /// user already holds a verification code.
    /// </summary>
    public partial class VerifyWizardTypePage : UserControl
    {
        public VerifyWizardTypePage()
        {
            InitializeComponent();
        }

        public bool IsVerifyByPhone
        {
            get { return rdoPhone.Checked; }
        }

        public bool IsVerifyByEmail
        {
            get { return rdoEmail.Checked; }
        }
    }
}
