/*
 * Fills a read-only box with the licence's product, customer and licence details plus this
 * machine's identifier, one item per line, for the user to read out.
 */
using System.Windows.Forms;
using Brinotro.Core.Applications;

namespace LicenseViewer
{
    /// <summary>
    /// Shows the licence details that the user reads to Support on the phone.
    /// </summary>
    public partial class VerifyWizardPhonePage : UserControl
    {
        public VerifyWizardPhonePage(LicenseData data)
        {
            InitializeComponent();
            System.Text.StringBuilder activation = new System.Text.StringBuilder(64);
            // The machine identifier is written into the builder and shown as the Activation Code
            // line.
            BrinotroLicensing.GetMachineIdentifier(activation);
            txtDetails.Lines = new string[] {
                "Product Code: " + data.GetProductCode(),
                "Product Name: " + data.GetProductName(),
                "Customer Name: " + data.GetCustomerName(),
                "Company Name: " + data.GetCompanyName(),
                "License Identifier: " + data.GetId(),
                "Activation Code: " + activation.ToString() };
        }
    }
}
