/*
 * Shows a modal box naming the update checker and its running version, which is read from
 * Application.ProductVersion.
 */
using System.Windows.Forms;

namespace Brinotro.SoftwareUpdate.Client {
    /// <summary>
    /// Names the update checker and its version.
    /// </summary>
    public partial class AboutDialog : Form {
        public AboutDialog() {
            InitializeComponent();
            // Set after InitializeComponent, which creates lblVersion and gives it no text.
            lblVersion.Text = "Version " + Application.ProductVersion;
        }

        public static void ShowAbout() {
            using (AboutDialog dialog = new AboutDialog()) {
                dialog.ShowDialog();
            }
        }
    }
}
