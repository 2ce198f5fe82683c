/*
 * Looks up the first licence of the product code given as the first argument and runs the
 * verification wizard on it. Licensing is initialized first and uninitialized in finally, which
 * also covers the early return.
 */
using System;
using System.Text;
using System.Windows.Forms;
using Brinotro.Core.Applications;

namespace LicenseViewer
{
    static class Program
    {
        /// <summary>
        /// Runs the licence verification wizard for the first licence of the product code given
        /// as the first argument.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            BrinotroLicensing.Initialize();
            try
            {
                string productCode = args.Length > 0 ? args[0] : "";
                StringBuilder licenseId = new StringBuilder(64);
                LicenseData data = LicenseData.Create();
                // Short-circuits: an empty code skips both lookups, and a missing licence id or
                // missing licence info ends with the message instead of the wizard.
                if (productCode == "" || !BrinotroLicensing.GetNextLicenseId(productCode, null, licenseId, false)
                    || !BrinotroLicensing.GetLicenseInfo(productCode, licenseId.ToString(), ref data))
                {
                    MessageBox.Show("No license for the product \"" + productCode + "\" is installed on this computer.",
                        "Verify Software License", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                    return;
                }

                // Run blocks until the wizard closes, so Uninitialize comes after it.
                Application.Run(new GenericWizardForm(new VerifyLicenseWizardHandler(data)));
            }
            finally
            {
                BrinotroLicensing.Uninitialize();
            }
        }
    }
}
