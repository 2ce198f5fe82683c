/*
 * Shows one update's available edition in a read-only modal window: its title (prefixed "TEST " in
 * test mode), a version or edition date, its size and its description. For an edition marked
 * unavailable it adds a licence message. That message becomes a clickable link to the edition's
 * NoLicenseUrl only when the address is not empty. ShowDetails is the entry point and ignores a
 * null item.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using Brinotro.SoftwareUpdate.Model;
using Brinotro.SoftwareUpdate.Net;

namespace Brinotro.SoftwareUpdate.Client {
    /// <summary>
    /// Shows what an update is: title, edition, size, description and, for an update the user
    /// has no licence for, the message and address the edition gives.
    /// </summary>
    public partial class UpdateItemDetailsDialog : Form {
        private UpdateEditionInfo _edition;

        public UpdateItemDetailsDialog(UpdateItem item) {
            InitializeComponent();
            _edition = item.AvailableEdition;
            lblTitle.Text = (_edition.IsTestMode ? "TEST " : "") + _edition.Title;
            // Editions compared by date show the date in the edition's own display format; the
            // others show their Version.
            lblEdition.Text = _edition.VersionCheckType == VersionCheckType.Date
                ? "Edition date: " + _edition.Date.ToString(_edition.DateDisplayFormat)
                : "Version: " + _edition.Version;
            // N0 groups thousands with no decimals, e.g. 1234567 shows as "1,234,567" under an
            // English culture.
            lblSize.Text = String.Format("Size: {0:N0} bytes", _edition.SizeInBytes);
            txtDescription.Text = _edition.Description;
            if (_edition.IsUnavailable) {
                lnkNoLicense.Text = _edition.NoLicenseMessage != "" ? _edition.NoLicenseMessage : "You do not have a licence for this update.";
                // A link area of length zero leaves the whole message as plain text, so there is
                // nothing to click when no address is given.
                lnkNoLicense.LinkArea = new LinkArea(0, _edition.NoLicenseUrl != "" ? lnkNoLicense.Text.Length : 0);
                lnkNoLicense.Visible = true;
            }
        }

        public static void ShowDetails(UpdateItem item) {
            if (item == null)
                return;
            using (UpdateItemDetailsDialog dialog = new UpdateItemDetailsDialog(item)) {
                dialog.ShowDialog();
            }
        }

        private void lnkNoLicense_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                // The address is opened through the shell; any failure is swallowed and the dialog
                // stays open.
                Process.Start(_edition.NoLicenseUrl);
            } catch {
            }
        }
    }
}
