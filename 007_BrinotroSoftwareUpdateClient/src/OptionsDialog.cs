/*
 * Shows the update checker's settings in a modal form. When the user confirms with OK, it copies
 * the controls back into the shared UpdateCheckApplication.Settings object and writes that object
 * to the default settings file. The interval list holds the IntervalType names, so the current
 * value is selected by its name and the chosen text is parsed back into the enum.
 */
using System;
using System.Windows.Forms;

namespace Brinotro.SoftwareUpdate.Client {
    /// <summary>
    /// Edits the update checker's settings and saves them to the default settings file.
    /// </summary>
    public partial class OptionsDialog : Form {
        public OptionsDialog() {
            InitializeComponent();
            cboInterval.Items.AddRange(Enum.GetNames(typeof(ApplicationSettings.IntervalType)));
            ApplicationSettings settings = UpdateCheckApplication.Settings;
            chkCheckAutomatically.Checked = settings.CheckAutomatically;
            cboInterval.SelectedItem = settings.Interval.ToString();
            chkLaunchOnStartup.Checked = settings.LaunchOnStartup;
            chkShowUnavailableUpdates.Checked = settings.ShowUnavailableUpdates;
        }

        public static void SetOptions() {
            using (OptionsDialog dialog = new OptionsDialog()) {
                // Cancel or closing the window leaves every setting untouched.
                if (dialog.ShowDialog() != DialogResult.OK)
                    return;
                // The settings object is shared, so the new values apply in memory even if the
                // file write below fails.
                ApplicationSettings settings = UpdateCheckApplication.Settings;
                settings.CheckAutomatically = dialog.chkCheckAutomatically.Checked;
                settings.Interval = (ApplicationSettings.IntervalType) Enum.Parse(typeof(ApplicationSettings.IntervalType), (string) dialog.cboInterval.SelectedItem);
                settings.LaunchOnStartup = dialog.chkLaunchOnStartup.Checked;
                settings.ShowUnavailableUpdates = dialog.chkShowUnavailableUpdates.Checked;
                // A failed write is reported to the user instead of being thrown to the caller.
                try {
                    settings.WriteDefaultSettingsFile();
                } catch (Exception ex) {
                    MessageBox.Show("The options could not be saved.\n\n" + ex.Message, "Brinotro Software Update", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                }
            }
        }
    }
}
