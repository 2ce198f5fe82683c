/*
 * Runs a software-update scan on a background worker, shows the results as a checklist and hands
 * the chosen updates to a separate installer. BeginUpdateCheck sets the checker's discovery
 * folders, loads the ignored-edition list, shows a placeholder row and starts the worker; DoWork
 * scans while holding a lock on the checker; CheckForUpdates_RunWorkerCompleted fills the list or
 * shows a status row and records the check time. Each update row keeps its UpdateItem in Tag, and
 * the grey text colour is the only mark of an unlicensed row. Installing keeps the generated plans
 * in _updatePlans, so a session-end message can save them to UpdatePlanFileName.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using Brinotro.SoftwareUpdate.Model;
using Brinotro.SoftwareUpdate.Net;
using System.Reflection;
using System.Resources;
using System.Drawing;


namespace Brinotro.SoftwareUpdate.Client {
    public partial class CheckForUpdatesForm : Form {
        #region Enumerations
        public enum UpdateStatus {
            Idle,
            CheckingForUpdates,
            WaitingForUserAction,
            PreparingToUpdate,
            DownloadingUpdates,
            InstallingUpdates,
            WaitingForRestart,
        }
        #endregion Enumerations
        #region Fields
        /// <summary>
        /// Button message that makes a button draw the elevation shield; the constructor sends it
        /// to the install button.
        /// </summary>
        private const uint BCM_SETSHIELD = 0x160C;
        
        /// <summary>
        /// Null until LoadIgnoredEditions runs, so FindIgnoredEdition and the ignore handlers must
        /// only run after BeginUpdateCheck has loaded it.
        /// </summary>
        private List<UpdateEditionInfo> _ignoredEditions = null;
        
        private UpdateChecker _updateChecker = new UpdateChecker();
        private ConnectionProvider _connectionProvider = new ConnectionProvider();
        
        /// <summary>
        /// Stays null until the install button builds plans; SaveUpdatePlanForRestart checks for
        /// null to tell whether there is anything to save.
        /// </summary>
        private LinkedList<ApplicationUpdatePlan> _updatePlans = null;
        
        /// <summary>
        /// Rows painted in this colour are treated as unavailable by ItemCheck, ItemChecked and
        /// UnavailableCount, so no other row may use it.
        /// </summary>
        private static Color __DISABLED_ITEM_COLOR = SystemColors.GrayText;
        
        private bool _isCancelled = false;

        /// <summary>
        /// Kept from BeginUpdateCheck so the completion handler knows whether to show the form when
        /// nothing was found.
        /// </summary>
        private bool _showInterface = false;

        #endregion

        #region Constructors

        public CheckForUpdatesForm() {
            InitializeComponent();
            
            // Load resources
            this.Icon = new Icon(this.GetType().Assembly.GetManifestResourceStream(
                "Brinotro.SoftwareUpdate.Client.Resources.CSU.ico"));
            
            // Reads the same embedded icon a second time at 48x48 and turns it into a bitmap for
            // the header picture.
            this.pictBoxImage.Image = new Icon(this.GetType().Assembly.GetManifestResourceStream(
                "Brinotro.SoftwareUpdate.Client.Resources.CSU.ico"), new Size(48, 48)).ToBitmap();
            
            // Set up the shield icon
            if (System.Environment.OSVersion.Platform == PlatformID.Win32NT
                && System.Environment.OSVersion.Version.Major >= 6) {
                    // Reading Handle creates the button's window if it does not exist yet, so the
                    // message has a real target; the check limits this to NT version 6 and later.
                    SendMessage(new HandleRef(this.btnInstallUpdates,
                        this.btnInstallUpdates.Handle), BCM_SETSHIELD, IntPtr.Zero, new IntPtr(1));
            }
        }
        
        
        private string UpdatePlanFileName {
            get {
                // Builds the path CommonApplicationData, then Brinotro, then CSU, then
                // UpdatePlan.xml; every part is fixed, so each run uses the same file.
                return Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + Path.DirectorySeparatorChar +
                    "Brinotro" + Path.DirectorySeparatorChar + "CSU" + Path.DirectorySeparatorChar + "UpdatePlan.xml";
            }
        }
        #endregion
        #region Base Overrides
        protected override void WndProc(ref Message m) {
            switch (m.Msg) {
                case 0x011:         // received a WM_QUERYENDSESSION; someone needs CSU quitting
                    if ((m.LParam.ToInt64() & 0x1) == 1) {     // shutting down!
                        UpdateCheckApplication.SessionLog.LogLine("CSU is being requested to shutdown.");
                        // The plans are saved while the shutdown query is being handled, before
                        // base.WndProc sends the default reply.
                        SaveUpdatePlanForRestart();
                    }
                    break;
                default:
                    break;
            }
            
            // Every message, including the session-end query, still reaches the base handler, so
            // normal window behaviour is kept.
            base.WndProc(ref m);
        }
        #endregion
        #region Non-Interface Members
        #region Thread Synchronization
        /// <summary>
        /// Blocks the UI thread until the worker stops, and swallows any exception raised along the
        /// way.
        /// </summary>
        private void KillWorker(BackgroundWorker worker) {
            try {
                if (worker.IsBusy) {
                    worker.CancelAsync();
                    while (worker.IsBusy) {
                        Thread.Sleep(100);
                        // BackgroundWorker clears IsBusy in its completion callback, which is
                        // posted to the UI thread; pumping messages here lets that callback run so
                        // the loop can end.
                        Application.DoEvents();
                    }
                }
            } catch {
            }
        }
        #endregion Thread Synchronization
        
        #region Session State Serialization
        /// <summary>
        /// Serializes all the update plans, explaining the state of our current run,
        /// so we can resume it later if needed.
        /// </summary>
        private void SaveUpdatePlanForRestart() {
            if (_updatePlans != null) {
                UpdateCheckApplication.SessionLog.LogLine("Saving session state for automatic restart.");
                
                UpdatePlansSerializer.SaveToFile(UpdatePlanFileName, _updatePlans);
            } else {
                UpdateCheckApplication.SessionLog.LogLine("No updates have begun but CSU has been asked to close by an external program");
            }
        }
        #endregion
        #region UI Methods
        /// <summary>
        /// Repaints the form on each progress report and, once _isCancelled is set, asks the
        /// reporting worker to stop.
        /// </summary>
        private void BackgroundWorker_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            if (_isCancelled)
                ((BackgroundWorker) sender).CancelAsync();
            
            this.Update();
        }
        /// <summary>
        /// Shows a single placeholder row with checkboxes off so it cannot be ticked, hides the
        /// unlicensed warning and gives the list the full panel height again, undoing the shrink
        /// done in LoadUpdatesForSelection.
        /// </summary>
        private void LayoutForChecking() {
            lvUpdateItems.BeginUpdate();
            try {
                lvUpdateItems.Items.Clear();
                lvUpdateItems.CheckBoxes = false;
                ListViewItem li = new ListViewItem();
                li.Text = "Checking for updates...";
                li.SubItems.Add("");
                li.SubItems.Add("");
                lvUpdateItems.Items.Add(li);
                pnlUnavailableWarning.Visible = false;
                lvUpdateItems.Height = pnlSelectUpdates.Height - lvUpdateItems.Top;
            } finally {
                lvUpdateItems.EndUpdate();
            }
            pnlSelectUpdates.Visible = true;
        }
        
        /// <summary>
        /// Counts unavailable updates that are not on the ignored list; _ignoredEditions must
        /// already be loaded.
        /// </summary>
        private int GetVisibleUnavailableUpdateCount() {
            int count = 0;
            foreach (UpdateItem item in _updateChecker.UnavailableUpdates) {
                if (FindIgnoredEdition(item.AvailableEdition.Guid) != null) {
                    // ignored editions should all be excluded from the count
                } else
                    count++;
            }
            return count;
        }
        
        /// <summary>
        /// Turns checkboxes back on after LayoutForChecking and empties the list for
        /// LoadUpdatesForSelection to fill.
        /// </summary>
        private void LayoutForSelection() {
            lvUpdateItems.CheckBoxes = true;
            lvUpdateItems.Items.Clear();
        }
        #endregion
        #region System Update Methods
        /// <summary>
        /// An empty discoveryLocations argument falls back to the application's override; if both
        /// are empty, the checker uses its default folders.
        /// </summary>
        public void BeginUpdateCheck(string discoveryLocations, bool showInterface) {
            _showInterface = showInterface;
            btnInstallUpdates.Enabled = false;
            UpdateCheckApplication.SessionLog.ClearLog();
            UpdateCheckApplication.SessionLog.LogLine(string.Format("Updater version: {0}", FileVersionInfo.GetVersionInfo(Application.ExecutablePath).FileVersion));
			
            _updateChecker.CustomDiscoveryDirectories.Clear();
            _updateChecker.ErrorLog = UpdateCheckApplication.ErrorLog;
            
            string discoLoc = (!string.IsNullOrEmpty(discoveryLocations)) ? discoveryLocations : UpdateCheckApplication.DiscoveryLocationOverride;
            if (!string.IsNullOrEmpty(discoLoc)) {
                // Splits on the platform path separator, so on Windows "C:\a;D:\b" gives two
                // folders, and only those are searched.
                string[] checkDirs = discoLoc.Split(Path.PathSeparator);
                _updateChecker.CustomDiscoveryDirectories.AddRange(checkDirs);
                _updateChecker.IgnoreDefaultDiscoveryDirectories = true;
            } else
                _updateChecker.IgnoreDefaultDiscoveryDirectories = false;

            // start the worker thread to check for software updates
            LoadIgnoredEditions();
            // The ignored list is loaded before the worker starts, because the completion handler
            // filters rows against it.
            LayoutForChecking();
            
            pictBoxWorking.Visible = true;
            // RunWorkerAsync throws InvalidOperationException if a scan is already running; the
            // View menu disables Refresh while IsBusy is true.
            bgwkrCheckForUpdates.RunWorkerAsync();
            
            if (showInterface)
                Show();
        }
        
        /// <summary>
        /// If the stored list cannot be read, an empty list is used, so later lookups never see
        /// null.
        /// </summary>
        private void LoadIgnoredEditions() {
            try {
                _ignoredEditions = Brinotro.SoftwareUpdate.IgnoredEditionHelper.GetIgnoredEditionList();
            } catch {
                _ignoredEditions = new List<UpdateEditionInfo>();
            }
        }
        
        /// <summary>
        /// A linear search by Guid that returns the first match, or null when the edition is not
        /// ignored.
        /// </summary>
        private UpdateEditionInfo FindIgnoredEdition(Guid guid) {
            return _ignoredEditions.Find(delegate(UpdateEditionInfo item)
            { return item.Guid == guid; });
        }
        
        /// <summary>
        /// Runs on the UI thread once the scan ends. When any update is found, available or
        /// unlicensed, the selection list is shown; otherwise a single "up to date" row is shown,
        /// or, when the scan failed, a row that says so, and the check is not recorded.
        /// </summary>
        private void CheckForUpdates_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            pictBoxWorking.Visible = false;
            if (e.Error != null) {
                UpdateCheckApplication.ErrorLog.LogLine("The update check failed", true);
                UpdateCheckApplication.ErrorLog.LogLine("  " + e.Error.GetType().Name + ": " + e.Error.Message);
            }
            
            if (e.Error == null && (_updateChecker.UpdatesAreAvailable || _updateChecker.UpdatesAreUnavailable)) {
                LayoutForSelection();
                LoadUpdatesForSelection();
                
                // Rows are added already checked, so this is true whenever at least one available
                // update survives the ignored filter.
                btnInstallUpdates.Enabled = lvUpdateItems.CheckedItems.Count > 0;
                
                // An empty list while updates are available means every available update is
                // ignored; this case is only reached when unavailable rows are hidden or are also
                // all ignored.
                if (lvUpdateItems.Items.Count == 0 && _updateChecker.UpdatesAreAvailable) {
                    if (this.Visible && MessageBox.Show(this, "The only available updates are on your ignored update list." +
                                    "\nWould you like to manage your ignored update list now?",
                                    "Brinotro Software Update", MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes) {
                                ManageIgnoredUpdates();
                    } else {
                        // Returning here also skips recording LastUpdateCheck at the end of the
                        // method.
                        CheckAndCloseForm();
                        return;
                    }
                }
                
                Show();
                BringToFront();
            } else {
                lvUpdateItems.Items.Clear();
                ListViewItem li = new ListViewItem();
                li.Text = e.Error == null ? "Your software is up to date" : "The update check could not be completed";
                li.SubItems.Add("");
                li.SubItems.Add("");
                lvUpdateItems.Items.Add(li);
                // In a hidden (background) run with nothing to show, the form closes without ever
                // appearing.
                if (_showInterface || this.Visible) {
                    Show();
                    BringToFront();
                } else {
                    CheckAndCloseForm();
                }
            }
            if (e.Error != null)
                return;
            // Reached only on a scan without errors that did not close early, so failed checks
            // leave the previous timestamp in place.
            UpdateCheckApplication.Status.LastUpdateCheck = DateTime.Now;
            UpdateCheckApplication.Status.WriteDefaultStatusFile();
        }
        
        /// <summary>
        /// The single close path used by the buttons, the install handler and the completion
        /// handler.
        /// </summary>
        private void CheckAndCloseForm () {
			this.Close();
        }
        
        /// <summary>
        /// Runs on a pool thread, and any exception ends up in RunWorkerCompleted's e.Error; the
        /// lock keeps other code that locks the same checker from using it during the scan.
        /// </summary>
        private void CheckForUpdates_DoWork(object sender, DoWorkEventArgs e) {
            Monitor.Enter(_updateChecker);
            try {
                _updateChecker.CheckForUpdates(UpdateCheckApplication.SessionLog);
            } finally {
                Monitor.Exit(_updateChecker);
            }
        }
        
        /// <summary>
        /// Available updates are listed first, checked by default and tagged with their UpdateItem;
        /// unavailable ones follow, greyed and unchecked. Ignored editions are left out of both.
        /// </summary>
        private void LoadUpdatesForSelection() {
            lvUpdateItems.BeginUpdate();
            try {
                lvUpdateItems.Items.Clear();
                foreach (UpdateItem item in _updateChecker.AvailableUpdates) {
                    // if iter this is currently in ignored list, skip it
                    if (FindIgnoredEdition(item.AvailableEdition.Guid) != null)
                        continue;
                    
                    ListViewItem li = new ListViewItem();
                    li.Text = (item.AvailableEdition.IsTestMode ? "TEST " : "") +
                            item.AvailableEdition.Title;
                            
                    // The Edition column shows either the date, in the edition's own display
                    // format, or the version, depending on how that edition is compared.
                    if (item.AvailableEdition.VersionCheckType == VersionCheckType.Date)
                        li.SubItems.Add(item.AvailableEdition.Date.ToString(item.AvailableEdition.DateDisplayFormat));
                    else
                        li.SubItems.Add(item.AvailableEdition.Version.ToString());

                    li.SubItems.Add(LongToMBString(item.AvailableEdition.SizeInBytes));
                    li.SubItems.Add("");
                    // The Tag is what the install, dependency and detail handlers read back, so
                    // every update row must carry its UpdateItem here.
                    li.Tag = item;
                    li.Checked = true;
                    
                    lvUpdateItems.Items.Add(li);
                }
                
                // Show unavailable updates last, when the options ask for them
                if (_updateChecker.UpdatesAreUnavailable && UpdateCheckApplication.Settings.ShowUnavailableUpdates) {
                    int numUnavailUpdates = 0;
                    foreach (UpdateItem item in _updateChecker.UnavailableUpdates) {
                        // if item this is currently in ignored list, skip it
                        if (FindIgnoredEdition(item.AvailableEdition.Guid) != null)
                            continue;
                        
                        ListViewItem li = new ListViewItem();
                        li.Text = (item.AvailableEdition.IsTestMode ? "TEST " : "") +
                                item.AvailableEdition.Title;
						
                        // Disable this item
                        li.ForeColor = __DISABLED_ITEM_COLOR;

						// Unavailable rows get no Size column, since they cannot be installed.
						if (item.AvailableEdition.VersionCheckType == VersionCheckType.Date)
							li.SubItems.Add(item.AvailableEdition.Date.ToString(item.AvailableEdition.DateDisplayFormat));
						else
							li.SubItems.Add(item.AvailableEdition.Version.ToString());
						
						li.Tag = item;
                        
		                lvUpdateItems.Items.Add(li);
						numUnavailUpdates++;
                    }
					if (numUnavailUpdates > 0) {
						// Shrinks the list so it ends 6 pixels above the warning panel, making
						// room for the panel to show.
						lvUpdateItems.Height = pnlUnavailableWarning.Top - 6 - lvUpdateItems.Top;
						pnlUnavailableWarning.Visible = true;
					}
                }
                
                // select the first item
                if (lvUpdateItems.Items.Count > 0) {
                    lvUpdateItems.Items[0].Selected = true;
                    lvUpdateItems.Items[0].Focused = true;
                }
                
            } finally {
                lvUpdateItems.EndUpdate();
            }
        }
        
        /// <summary>
        /// Divides by 1024 and then by 1000: 5,242,880 gives 5.12, rounded to 5.1, so "5.1MB";
        /// 500,000 gives 0.5, which is below 1, so "&lt; 1MB"; 2,048,000,000 gives 2000, which is
        /// above 1000, so it is divided again and gives "2GB".
        /// </summary>
        private string LongToMBString(long value) {
            string result;
            
            float amount = (float)Math.Round(value / 1024f / 1000f, 1);
            if (amount > 1000f) 
                result = Math.Round(value / 1024f / 1000f / 1000f, 1) + "GB";
            else {
                if (amount < 1f)
                    result = "< 1";
                else
                    result = amount.ToString();
                result += "MB";
            }
            
            return result;
        }
        
        #endregion        
        #endregion
        #region Delegates
        private delegate void EmptyDelegate();
        private delegate void SetTextDelegate(string text);

        delegate void FileInUseDelegate(object sender, FileInUseEventArgs e);
        #endregion Delegates
        #region Events
        private void lvUpdateItems_SelectedIndexChanged(object sender, EventArgs e) {
        }

        /// <summary>
        /// ItemCheck fires before the check state changes, so forcing NewValue back to Unchecked
        /// keeps greyed (unavailable) items from being ticked; a click that Mono's ListView ticks
        /// anyway is undone in ItemChecked. An item counts as disabled only
        /// by its ForeColor matching __DISABLED_ITEM_COLOR, so that colour must stay unique to
        /// unavailable rows.
        /// </summary>
        private void lvUpdateItems_ItemCheck(object sender, ItemCheckEventArgs e) {
            // Setting Checked on other rows inside CheckDependentItems raises this event again for
            // those rows, so the dependency changes cascade through chains.
            if (lvUpdateItems.Items[e.Index].ForeColor == __DISABLED_ITEM_COLOR
                        && e.NewValue == CheckState.Checked) {
                e.NewValue = CheckState.Unchecked;
                return;
            }
            
            // Ensure check state of components required by this component
            if (e.NewValue == CheckState.Checked)
                CheckDependentItems((UpdateItem) lvUpdateItems.Items[e.Index].Tag);
            else 
                UncheckDependentItems((UpdateItem) lvUpdateItems.Items[e.Index].Tag);
        }
        
        /// <summary>
        /// Shared by the install button and File &gt; Install Selected Updates. Only checked rows
        /// are sent, and unavailable rows can never be checked.
        /// </summary>
        private void btnProcess_Click(object sender, EventArgs e) {
            List<UpdateItem> itemsToCheck = new List<UpdateItem>();
            foreach (ListViewItem li in lvUpdateItems.Items) {
                if (li.Checked)
                    itemsToCheck.Add((UpdateItem) li.Tag);
            }

            // The plans are also kept in the field, so a session-end query that arrives while the
            // installer runs can still save them.
            LinkedList<ApplicationUpdatePlan> plans = _updatePlans = ApplicationUpdatePlan.GenerateUpdatePlans(itemsToCheck);

            string tempPlanFile = Path.GetTempFileName();
            // The installer receives this temp file through the /p= argument, so it has to be
            // written before the process starts.
            UpdatePlansSerializer.SaveToFile(tempPlanFile, plans);
            
            // conserve memory
            foreach (ApplicationUpdatePlan plan in plans)
                plan.CleanEditionDetailsCache();
            
            ProcessStartInfo psi = new ProcessStartInfo();
            psi.Arguments = string.Format("/d /p=\"{0}\"", tempPlanFile);
            // The installer is expected next to the running executable and is launched through the
            // shell.
            psi.FileName = Path.Combine(
                Path.GetDirectoryName(Application.ExecutablePath), "CsuInst.exe");
            psi.UseShellExecute = true;
            
            try {
                Process.Start(psi);
            } catch {
                MessageBox.Show(this, "An error occurred while trying to install the udpates.", "Error", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
			// The form closes whether or not the installer started.
			CheckAndCloseForm();
        }
        
        private void DoDoEvents() {
            Application.DoEvents();
        }
        
        /// <summary>
        /// Runs after the state has changed, and undoes any tick on a grey row. Rows whose Tag is
        /// not an UpdateItem end in the NullReferenceException branch, which disables install.
        /// </summary>
        private void lvUpdateItems_ItemChecked(object sender, ItemCheckedEventArgs e) {
            if (e.Item.Checked && e.Item.ForeColor == __DISABLED_ITEM_COLOR) {
                e.Item.Checked = false;
                return;
            }
            try {
                btnInstallUpdates.Enabled = lvUpdateItems.CheckedItems.Count > 0;
                
                // Ensure check state of components required by this component
                if (e.Item.Checked)
                    CheckDependentItems((UpdateItem) e.Item.Tag);
                else 
                    UncheckDependentItems((UpdateItem) e.Item.Tag);
            } catch (NullReferenceException) {
                btnInstallUpdates.Enabled = false;
            }
        }
        
        /// <summary>
        /// Checks each other row whose project name, comparison type and exact version or date
        /// match one of this item's edition dependencies, so whatever the item requires gets
        /// installed with it.
        /// </summary>
        private void CheckDependentItems(UpdateItem item) {
            foreach (ListViewItem li in lvUpdateItems.Items) {
                if (li == null)
                    continue;
                    
                UpdateItem dependantItem = (UpdateItem) li.Tag;
                if (dependantItem == item)
                    continue;
                foreach (UpdateEditionDependency dep in item.AvailableEdition.EditionDependencies) {
                    if (dep.VersionCheckType != dependantItem.AvailableEdition.VersionCheckType)
                        continue;
                    if (dependantItem.ProjectSettings.ProjectName != dep.ProjectName)
                        continue;
                        
                    if (dep.VersionCheckType == VersionCheckType.Version && dependantItem.AvailableEdition.Version == dep.EditionVersion)
                            li.Checked = true;
                    else if (dep.VersionCheckType == VersionCheckType.Date && dependantItem.AvailableEdition.Date == dep.EditionDate)
                            li.Checked = true;
                }
            }
        }
        /// <summary>
        /// The reverse of CheckDependentItems: unchecks every row whose own dependencies point at
        /// this item's project and exact version or date, since those rows can't be installed
        /// without it.
        /// </summary>
        private void UncheckDependentItems(UpdateItem item) {
            foreach (ListViewItem li in lvUpdateItems.Items) {
                UpdateItem dependantItem = (UpdateItem) li.Tag;
                if (dependantItem == item)
                    continue;
                foreach (UpdateEditionDependency dep in dependantItem.AvailableEdition.EditionDependencies) {
                    if (dep.VersionCheckType != item.AvailableEdition.VersionCheckType)
                        continue;
                    if (item.ProjectSettings.ProjectName != dep.ProjectName)
                        continue;
                        
                    if (dep.VersionCheckType == VersionCheckType.Version && item.AvailableEdition.Version == dep.EditionVersion)
                            li.Checked = false;
                    else if (dep.VersionCheckType == VersionCheckType.Date && item.AvailableEdition.Date == dep.EditionDate)
                            li.Checked = false;
                }
            }
        }
        
        private void ctxmenuIgnoreSelectedUpdates_Click(object sender, EventArgs e) {
        }

        private void ctxmenuMoreInformation_Click(object sender, EventArgs e) {
            if (lvUpdateItems.FocusedItem == null)
                return;
            
            UpdateItemDetailsDialog.ShowDetails((UpdateItem) lvUpdateItems.FocusedItem.Tag);
        }
        /// <summary>
        /// On a true result from the dialog, the list is read back from storage and the rows are
        /// rebuilt, so newly un-ignored editions reappear.
        /// </summary>
        private void ManageIgnoredUpdates() {
            if (IgnoredUpdateManagerDialog.ManageIgnoredEditionList(_ignoredEditions)) {
                LoadIgnoredEditions();
                LayoutForSelection();
                LoadUpdatesForSelection();
                btnInstallUpdates.Enabled = lvUpdateItems.CheckedItems.Count > 0;
            }
        }
        private void ctxmenuManagedIgnoredUpdates_Click(object sender, EventArgs e) {
            ManageIgnoredUpdates();
        }
        private void aboutToolStripMenuItem_Click(object sender, EventArgs e) {
            AboutDialog.ShowAbout();
        }
        private void menuToolsManageIgnoredUpdateList_Click(object sender, EventArgs e) {
            ManageIgnoredUpdates();
        }
        private void menuToolsOptions_Click(object sender, EventArgs e) {
            OptionsDialog.SetOptions();
        }
        private void menuViewRefresh_Click(object sender, EventArgs e) {
            BeginUpdateCheck(UpdateCheckApplication.DiscoveryLocationOverride, true);
        }
        private void menuViewMoreInformation_Click(object sender, EventArgs e) {
            if (lvUpdateItems.FocusedItem == null)
                return;
            
            UpdateItemDetailsDialog.ShowDetails((UpdateItem) lvUpdateItems.FocusedItem.Tag);
        }
        #endregion
        #region Operations

        private void menuFileClose_Click(object sender, EventArgs e) {
            Close();
        }
        /// <summary>
        /// Determines if an update check is currently in progress
        /// </summary>
        public bool IsBusy() {
            return bgwkrCheckForUpdates.IsBusy;
        }
        private void menuFile_DropDownOpening(object sender, EventArgs e) {
            // Disabled while a scan runs or while nothing is checked.
            menuFileInstallSelectedUpdates.Enabled = !IsBusy() && lvUpdateItems.CheckedItems.Count > 0;
        }
        private void menuEditIgnoreSelectedUpdates_Click(object sender, EventArgs e) {
            // Each pass takes element 0 because removing a row also removes it from SelectedItems.
            // The loop stops once the selection is empty. A status row has no update: it is only
            // deselected.
            while (lvUpdateItems.SelectedItems.Count > 0) {
                UpdateItem item = lvUpdateItems.SelectedItems[0].Tag as UpdateItem;
                if (item == null) {
                    lvUpdateItems.SelectedItems[0].Selected = false;
                    continue;
                }
                _ignoredEditions.Add(item.AvailableEdition);
                lvUpdateItems.SelectedItems[0].Remove();
            }
            try {
                // A failed save is ignored; the in-memory list and the rows already removed stay
                // as they are for this session.
                Brinotro.SoftwareUpdate.IgnoredEditionHelper.SetIgnoredEditionList(_ignoredEditions);
            } catch {
            }
            
            btnInstallUpdates.Enabled = lvUpdateItems.CheckedItems.Count > 0;
            
        }
        private void menuView_DropDownOpening(object sender, EventArgs e) {
            menuViewRefresh.Enabled = !IsBusy();
            menuViewMoreInformation.Enabled = !IsBusy()
                && lvUpdateItems.FocusedItem != null;
        }
        /// <summary>
        /// Counts rows by their grey colour alone.
        /// </summary>
        private int UnavailableCount(bool countOnlyVisibleItems) {
            int i = 0;
            
            foreach (ListViewItem li in lvUpdateItems.Items) {
                if (li.ForeColor == __DISABLED_ITEM_COLOR)
                    i++;
            }
            
            return i;
        }
        private void lvUpdateItems_Resize(object sender, EventArgs e) {
            // Centres the spinner on the list; for example, a list 505 wide with a 36-wide spinner
            // gives x = 252 - 18 = 234.
            pictBoxWorking.Location = new Point(
                 lvUpdateItems.Width / 2 - pictBoxWorking.Width / 2,
                 lvUpdateItems.Height / 2 - pictBoxWorking.Height / 2 + lvUpdateItems.Top
            );
        }
        private void lvUpdateItems_DoubleClick(object sender, EventArgs e) {
        	if (lvUpdateItems.FocusedItem == null) return;
        	
			UpdateItem item = lvUpdateItems.FocusedItem.Tag as UpdateItem;
			if (item != null) {
				// Only unlicensed editions with a non-empty URL open a page, and any failure to
				// start it is ignored.
				if (item.AvailableEdition.IsUnavailable && item.AvailableEdition.NoLicenseUrl != "") {
					try {
						System.Diagnostics.Process.Start(item.AvailableEdition.NoLicenseUrl);
					} catch {
						// just ignore...
					}
				}
			}
        }
        private void btnClose_Click(object sender, EventArgs e) {
            CheckAndCloseForm();
        }
        private void menuTools_DropDownOpening(object sender, EventArgs e) {
            // Ignoring works on the selection, not the checkmarks, so the item is enabled whenever
            // a row is selected.
            menuToolsIgnoreSelectedUpdates.Enabled = lvUpdateItems.SelectedItems.Count > 0;
        }
        #endregion
    }
}
