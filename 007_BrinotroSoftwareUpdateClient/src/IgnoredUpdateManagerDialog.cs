/*
 * Lets the user restore ignored updates. The dialog edits its own copy of the list, shown by title
 * in the same order. ManageIgnoredEditionList copies that edited list back into the caller's list
 * and saves it only after OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using Brinotro.SoftwareUpdate.Net;

namespace Brinotro.SoftwareUpdate.Client {
    /// <summary>
    /// Lists the ignored updates and lets the user restore them, so they are offered again.
    /// </summary>
    public partial class IgnoredUpdateManagerDialog : Form {
        private List<UpdateEditionInfo> _editions;

        public IgnoredUpdateManagerDialog(List<UpdateEditionInfo> ignoredEditions) {
            InitializeComponent();
            // Cancel leaves the caller's list untouched because the dialog edits this copy; its
            // indices match the list box items one to one.
            _editions = new List<UpdateEditionInfo>(ignoredEditions);
            foreach (UpdateEditionInfo edition in _editions)
                lstIgnored.Items.Add(edition.Title);
        }

        /// <summary>
        /// Saves and returns true when the user removed entries and pressed OK.
        /// </summary>
        public static bool ManageIgnoredEditionList(List<UpdateEditionInfo> ignoredEditions) {
            using (IgnoredUpdateManagerDialog dialog = new IgnoredUpdateManagerDialog(ignoredEditions)) {
                // Removing is the only change possible, so an equal count means nothing was
                // restored and nothing is saved.
                if (dialog.ShowDialog() != DialogResult.OK || dialog._editions.Count == ignoredEditions.Count)
                    return false;
                ignoredEditions.Clear();
                ignoredEditions.AddRange(dialog._editions);
                Brinotro.SoftwareUpdate.IgnoredEditionHelper.SetIgnoredEditionList(ignoredEditions);
                return true;
            }
        }

        private void lstIgnored_SelectedIndexChanged(object sender, EventArgs e) {
            btnRemove.Enabled = lstIgnored.SelectedIndices.Count > 0;
        }

        private void btnRemove_Click(object sender, EventArgs e) {
            // Takes the first selected index on each pass because every removal renumbers the
            // rest: selecting 1 and 3 removes 1, then the old 3 as 2.
            while (lstIgnored.SelectedIndices.Count > 0) {
                int index = lstIgnored.SelectedIndices[0];
                _editions.RemoveAt(index);
                lstIgnored.Items.RemoveAt(index);
            }
        }
    }
}
