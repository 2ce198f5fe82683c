/*
 * Drives the licence verification wizard page by page in this process, reading and clicking its
 * private controls by field name, and checks the e-mail request it sends. The constructor writes a
 * licence file into the product's store folder and Dispose deletes the folder. Licence reads that
 * licence through the licensing API, and Open shows the wizard on it. Message boxes are closed
 * from a timer that also captures their text. The mail test runs the wizard in a second
 * application domain whose configuration sends mail to a local SMTP sink on a free port.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Windows.Forms;
using Brinotro.Core.Applications;
using LicenseViewer;
using Xunit;

namespace Brinotro.Tests
{
	/// <summary>
	/// The licence verification wizard (002) in the real wizard form, on a licence placed in the
	/// licence manager stand-in's store, which refuses every verification code.
	/// </summary>
	[Collection("CSU")]
	public class LicenseViewerTests : IDisposable
	{
		const string Product = "BRXLV";
		static readonly string Store = "/usr/share/Brinotro/Licensing/" + Product;

		public LicenseViewerTests()
		{
			Directory.CreateDirectory(Store);
			File.WriteAllText(Path.Combine(Store, "LV-42.lic"), "ProductName=Brinotro Viewer\nCompanyName=Acme\nCustomerName=Ann Lee\nCustomerEmail=ann@example.com\nLicenseDate=2026-03-04\n");
		}

		public void Dispose()
		{
			Directory.Delete(Store, true);
		}

		static LicenseData Licence()
		{
			// Initialize comes first. GetNextLicenseId then writes the first licence id for the
			// product into the builder, here LV-42 from the constructor's file, and GetLicenseInfo
			// fills data for that id.
			BrinotroLicensing.Initialize();
			StringBuilder id = new StringBuilder(64);
			LicenseData data = LicenseData.Create();
			Assert.True(BrinotroLicensing.GetNextLicenseId(Product, null, id, false));
			Assert.True(BrinotroLicensing.GetLicenseInfo(Product, id.ToString(), ref data));
			return data;
		}

		static GenericWizardForm Open()
		{
			// Show, rather than ShowDialog, keeps the form non-modal, so the test can click
			// through it on its own thread.
			GenericWizardForm form = new GenericWizardForm(new VerifyLicenseWizardHandler(Licence()));
			form.Show();
			return form;
		}

		/// <summary>
		/// Clicks the form's private Next button, found by field name, which runs the same handler
		/// as a user's click.
		/// </summary>
		static void Next(GenericWizardForm form)
		{
			((Button)CsuEnvironment.Get(form, "btnNext")).PerformClick();
		}

		static T Control<T>(Control page, string name) where T : Control
		{
			return (T)CsuEnvironment.Get(page, name);
		}

		/// <summary>
		/// Closes the next message box once it shows and gives its text.
		/// </summary>
		static Func<string> CloseMessageBox()
		{
			// The message box is modal, so the click that opens it does not return until the timer
			// has closed it. By then text is set and the returned function can read it.
			string text = null;
			CsuEnvironment.WhenShown("MessageBoxForm", box =>
			{
				text = (string)CsuEnvironment.Get(box, "msgbox_text");
				box.Close();
			});
			return () => text;
		}

		[Fact]
		public void PhonePathShowsTheDetailsAndReachesTheCodePage()
		{
			using (GenericWizardForm form = Open())
			{
				// The wizard starts on the type page. Next without a choice goes to the phone
				// page, so phone is the preselected path.
				Assert.IsType<VerifyWizardTypePage>(form.CurrentPage.Control);
				Next(form);
				VerifyWizardPhonePage phone = Assert.IsType<VerifyWizardPhonePage>(form.CurrentPage.Control);
				Assert.Contains("License Identifier: LV-42", Control<TextBox>(phone, "txtDetails").Text);
				Assert.True(form.BackEnabled);
				Next(form);
				Assert.IsType<VerifyWizardVerificationCodePage>(form.CurrentPage.Control);
				((Button)CsuEnvironment.Get(form, "btnBack")).PerformClick();
				// Back returns the same page instance, so pages are kept rather than rebuilt.
				Assert.Same(phone, form.CurrentPage.Control);
			}
		}

		[Fact]
		public void EmailPathWithAnEmptyAddressStaysOnTheEmailPage()
		{
			using (GenericWizardForm form = Open())
			{
				Control<RadioButton>(form.CurrentPage.Control, "rdoEmail").Checked = true;
				Next(form);
				VerifyWizardEmailPage page = Assert.IsType<VerifyWizardEmailPage>(form.CurrentPage.Control);
				// The address field starts out with the customer's e-mail address from the licence
				// file.
				Assert.Equal("ann@example.com", page.EmailAddress);
				// A single space counts as no address, so the page refuses it.
				Control<TextBox>(page, "txtEmail").Text = " ";
				Func<string> shown = CloseMessageBox();
				Next(form);
				Assert.Equal("You must enter a valid email address.", shown());
				Assert.Same(page, form.CurrentPage.Control);
			}
		}

		[Fact]
		public void VerificationCodeIsRefusedWithTheErrorCodeShown()
		{
			using (GenericWizardForm form = Open())
			{
				Control<RadioButton>(form.CurrentPage.Control, "rdoCode").Checked = true;
				Next(form);
				Control<TextBox>(form.CurrentPage.Control, "txtCode").Text = "1234-5678";
				Func<string> shown = CloseMessageBox();
				Next(form);
				// The message ends with the numeric value of InvalidData, the result the licensing
				// call returned for this code.
				Assert.EndsWith("The error code was " + (uint)BrinotroLicensingResult.InvalidData, shown());
				Assert.IsType<VerifyWizardVerificationCodePage>(form.CurrentPage.Control);
			}
		}

		/// <summary>
		/// Runs the e-mail step in an application domain whose configuration, as the program's
		/// LicenseViewer.exe.config does, names the mail server: here the SMTP sink on loopback.
		/// </summary>
		public class EmailDriver : MarshalByRefObject
		{
			/// <summary>
			/// Runs inside the second domain and returns only the name of the page type reached.
			/// </summary>
			public string Send(string address)
			{
				using (GenericWizardForm form = Open())
				{
					Control<RadioButton>(form.CurrentPage.Control, "rdoEmail").Checked = true;
					Next(form);
					Control<TextBox>(form.CurrentPage.Control, "txtEmail").Text = address;
					Next(form);
					return form.CurrentPage.Control.GetType().Name;
				}
			}
		}

		[Fact]
		public void EmailRequestArrivesWithTheProductCodeAndLicenceIdentifier()
		{
			string mail = Path.Combine(Path.GetTempPath(), "mail-" + Guid.NewGuid().ToString("N"));
			// A free port lets the sink listen without clashing with anything else on the machine.
			int port = UpdateServerFixture.FreePort();
			new SmtpSink.Program(mail).Start(port);

			string bin = CsuEnvironment.BinDir;
			string config = Path.Combine(mail, "LicenseViewer.exe.config");
			// Copies the program's configuration with the mail host and port replaced by loopback
			// and the sink's port.
			File.WriteAllText(config, File.ReadAllText(Path.Combine(bin, "LicenseViewer.exe.config"))
				.Replace("host=\"mail.licensing.example\" port=\"25\"", "host=\"127.0.0.1\" port=\"" + port + "\""));
			AppDomain domain = AppDomain.CreateDomain("LicenseViewer", null, new AppDomainSetup { ApplicationBase = bin, ConfigurationFile = config });
			try
			{
				// Creates EmailDriver inside the new domain and returns a proxy, so Send runs
				// there under the edited configuration.
				EmailDriver driver = (EmailDriver)domain.CreateInstanceFromAndUnwrap(typeof(EmailDriver).Assembly.Location, typeof(EmailDriver).FullName);
				// Reaching the code page means the wizard finished sending and moved on.
				Assert.Equal("VerifyWizardVerificationCodePage", driver.Send("ann@example.com"));
			}
			finally
			{
				AppDomain.Unload(domain);
			}
			// Single fails unless exactly one message file was written.
			string message = File.ReadAllText(Directory.GetFiles(mail, "*.eml").Single());
			Assert.Contains("RCPT TO:<verifylicense@licensing.example>", message);
			Assert.Contains("Product Code: " + Product, message);
			Assert.Contains("License Identifier: LV-42", message);
			Directory.Delete(mail, true);
		}
	}
}
