/*
 * Drives a license-verification wizard that takes the user from a method-choice page to phone or
 * email instructions, then to a verification-code page and a results page. The constructor builds
 * every page once and stores it by name. The next-page, validate and loaded callbacks look pages
 * up by that name and cast their controls to read what the user entered. Choosing email sends an
 * HTML request over SMTP with the license details and the machine identifier, and the sender is
 * remembered so that revisiting the page does not resend it. Initialize must run before the
 * results page loads, because that page's callback uses the stored wizard.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Brinotro.Core.Applications;
using System.Drawing;
using System.Net.Mail;

namespace LicenseViewer
{
    public class VerifyLicenseWizardHandler : IGenericWizardHandler
    {
        /// <summary>
        /// The license whose product code and identifier are verified and whose details fill the
        /// email request.
        /// </summary>
        private LicenseData _licenseData;
        /// <summary>
        /// Set only by Initialize and null until then.
        /// </summary>
        private IGenericWizard _wizard;

        /// <summary>
        /// Pages keyed by name. Every navigation callback indexes this map, so renaming a key here
        /// means changing each lookup too.
        /// </summary>
        private Dictionary<String, IGenericWizardPage> _pages = new Dictionary<string, IGenericWizardPage>();

        /// <summary>
        /// Sender of the last request that was sent without error, or null if none has been sent.
        /// </summary>
        private MailAddress _mailSentFrom;

        /// <summary>
        /// Each page pairs a control with optional loaded, validate and next-page callbacks. The
        /// final flag is false only for the two pages that get no next-page callback.
        /// </summary>
        public VerifyLicenseWizardHandler(LicenseData data)
        {
            _licenseData = data;
            _pages.Add("Type", new GenericWizardPage(new VerifyWizardTypePage(), null, null, 
                new GetPageDelegate(Type_NextPage), true));
            _pages.Add("Phone", new GenericWizardPage(new VerifyWizardPhonePage(data), null, null, 
                new GetPageDelegate(Phone_NextPage), true));
            _pages.Add("Email", new GenericWizardPage(new VerifyWizardEmailPage(data), null,
                Email_Validate, new GetPageDelegate(Email_NextPage), true));
            _pages.Add("EmailSent", new GenericWizardPage(new VerifyWizardEmailSentPage(), 
                null, null, null, false));
            _pages.Add("Code", new GenericWizardPage(new VerifyWizardVerificationCodePage(), null, 
                Code_Validate, new GetPageDelegate(Code_NextPage), true));
            _pages.Add("Results", new GenericWizardPage(new VerifyWizardResultsPage(),
                Results_PageLoaded, null, null, false));
        }

        /// <summary>
        /// Phone wins if both options report selected. If neither is selected, the user goes
        /// straight to entering a code they already have.
        /// </summary>
        private IGenericWizardPage Type_NextPage()
        {
            VerifyWizardTypePage page = (VerifyWizardTypePage)_pages["Type"].Control;
            if (page.IsVerifyByPhone)
            {
                return _pages["Phone"];
            }
            if (page.IsVerifyByEmail)
            {
                return _pages["Email"];
            }
            return _pages["Code"];
        }

        private IGenericWizardPage Phone_NextPage()
        {
            return _pages["Code"];
        }

        /// <summary>
        /// Returns false to keep the user on the email page. The checks run in this order: already
        /// sent from the same address, blank input, unparsable address, then sending. Only a
        /// successful send records the sender, so a failed attempt is retried in full the next
        /// time.
        /// </summary>
        private Boolean Email_Validate()
        {
            VerifyWizardEmailPage page = (VerifyWizardEmailPage)_pages["Email"].Control;
            String emailAddress = page.EmailAddress;

            if ((_mailSentFrom != null) && (_mailSentFrom.Address == emailAddress))
            {
                // The request was already sent from this address; move on without
                // sending it again.
                return true;
            }

            // The blank check comes before parsing so that whitespace-only input gets this message
            // rather than the format message.
            if (emailAddress.Trim().Length == 0)
            {
                MessageBox.Show(Application.OpenForms[0], "You must enter a valid email address.",
                    "Invalid Email Address", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            MailAddress from;

            try
            {
                from = new MailAddress(emailAddress);
            }
            catch (FormatException)
            {
                MessageBox.Show(Application.OpenForms[0], "The email address does not " +
                    "appear to be in a valid format.",
                    "Invalid Email Address", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }

            // Any exception while building or sending the message, including SMTP or configuration
            // failures, gets the same message and keeps the user on the page.
            try
            {
                StringBuilder htmlBuilder = new StringBuilder();
                htmlBuilder.AppendLine("<html><body>");

                htmlBuilder.Append("A user is attempting to manually verify a Brightline " +
                    "software license.  ");

                htmlBuilder.Append("Please provide a verification code for the following " +
                    "license information.");

                htmlBuilder.AppendLine("<br />");
                htmlBuilder.AppendLine("<br />");

                htmlBuilder.AppendLine("Product Code: " + _licenseData.GetProductCode());
                htmlBuilder.AppendLine("<br />");
                htmlBuilder.AppendLine("Product Name: " + _licenseData.GetProductName());
                htmlBuilder.AppendLine("<br />");
                htmlBuilder.AppendLine("Customer Name: " + _licenseData.GetCustomerName());
                htmlBuilder.AppendLine("<br />");
                htmlBuilder.AppendLine("Company Name: " + _licenseData.GetCompanyName());
                htmlBuilder.AppendLine("<br />");
                htmlBuilder.AppendLine("Customer Email: " + _licenseData.GetCustomerEmail());
                htmlBuilder.AppendLine("<br />");
                htmlBuilder.AppendLine("Registration Date: " + _licenseData.licenseDate.AsDateTime().ToString("d"));
                htmlBuilder.AppendLine("<br />");
                htmlBuilder.AppendLine("License Identifier: " + _licenseData.GetId());
                htmlBuilder.AppendLine("<br />");

                // The buffer, with an initial capacity of 64, is handed to the licensing library,
                // and whatever it holds afterward is sent as the activation code.
                StringBuilder activation = new StringBuilder(64);
                BrinotroLicensing.GetMachineIdentifier(activation);
                htmlBuilder.AppendLine("Activation Code: " + activation.ToString());
                htmlBuilder.AppendLine("<br />");
                htmlBuilder.AppendLine("<br />");

                htmlBuilder.AppendLine("This message was created " + DateTime.Now.ToString("R"));
                htmlBuilder.AppendLine("</body></html>");

                // The user's own address is the sender, so a reply carrying the code goes back to
                // them.
                MailMessage message = new MailMessage(from, new MailAddress("verifylicense@licensing.example"));
                message.Subject = "License verification code request";
                message.Body = htmlBuilder.ToString();
                message.IsBodyHtml = true;

                // Host and port come from the program's configuration (system.net/mailSettings),
                // which names the licensing mail server.
                SmtpClient client = new SmtpClient();
                client.Send(message);

            }
            catch (Exception)
            {
                MessageBox.Show(Application.OpenForms[0], "There was a problem sending the email message. Make sure that your\n" +
                    "network connection is active and that your firewall and anti-virus\n" +
                    "programs allow outgoing mail.",
                    "Invalid Email Address", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                return false;
            }

            // Recorded only here, after Send has returned without throwing.
            _mailSentFrom = from;

            return true;
        }

        private IGenericWizardPage Email_NextPage()
        {
            return _pages["Code"];
        }

        private IGenericWizardPage Code_NextPage()
        {
            return _pages["Results"];
        }

        /// <summary>
        /// Checks the typed code against the license's product code and identifier through the
        /// licensing library. On failure it shows the library's last error code and returns false,
        /// so the wizard stays on the code page.
        /// </summary>
        private Boolean Code_Validate()
        {
            VerifyWizardVerificationCodePage page = (VerifyWizardVerificationCodePage)_pages["Code"].Control;
            String code = page.VerificationCode;
            if (!BrinotroLicensing.VerifyLicense(_licenseData.GetProductCode(),
                _licenseData.GetId(), code))
            {
                MessageBox.Show(_pages["Code"].Control, "The license could not be verified.  Please make sure that your verification code " +
                    "was entered correctly and try again.\n\n" + "The error code was " + BrinotroLicensing.GetLastErrorCode(), "Verify License",
                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

                return false;
            }

            return true;
        }

        /// <summary>
        /// Turns off Back once verification has succeeded, so the user cannot return to the code
        /// page. This needs Initialize to have set the wizard first.
        /// </summary>
        private void Results_PageLoaded()
        {
            _wizard.BackEnabled = false;
        }

        #region IGenericWizardHandler Members

        public string Description
        {
            get
            {
                return "This wizard will guide you through the process of verifying your Brightline Press software license.\r\n\r\nNOTE: Typically the verification process happens automatically.  You should only need to run this wizard if directed to do so by Technical Support.";
            }
        }

        /// <summary>
        /// Does nothing, consistent with ShowHelp returning false.
        /// </summary>
        public void DoHelp()
        {
            // Intentionally left blank.
        }

        /// <summary>
        /// Navigation always starts at the method-choice page.
        /// </summary>
        public IGenericWizardPage GetFirstPage()
        {
            return _pages["Type"];
        }

        public void Initialize(IGenericWizard wizard)
        {
            _wizard = wizard;
        }

        public bool ShowHelp
        {
            get { return false; }
        }

        /// <summary>
        /// No image is supported, so WizardImage returns null.
        /// </summary>
        public bool SupportsWizardImage
        {
            get { return false; }
        }

        public string Title
        {
            get { return "Verify Software License"; }
        }

        public System.Drawing.Image WizardImage
        {
            get { return null; }
        }

        #endregion
    }
}
