/*
 * Runs the update plans held by UpdateInstallerApplication in a small borderless window with
 * rounded corners, using two background workers: every plan is downloaded first, then every plan
 * is installed. On load, each plan's LastCompletedPhase decides whether to start downloading, go
 * straight to installing, or only show the finished layout. The download worker's completion
 * handler starts the install worker only when nothing was cancelled and nothing threw; otherwise
 * it, and every install completion, ends in LayoutForClosing, which offers Close or the two
 * restart buttons. Worker threads reach the controls through setters that marshal themselves onto
 * the UI thread with Invoke. A cancel is shared through _isCancelled, the workers'
 * CancellationPending flags and the running installer process. Hide fades the window out and shows
 * the tray icon; clicking the icon or activating the form fades it back in.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO.Compression;
using System.Drawing.Drawing2D;
using Brinotro.SoftwareUpdate.Net;
using Brinotro.SoftwareUpdate.Client;
using Brinotro.SoftwareUpdate.Model;
namespace Brinotro.SoftwareUpdate {
    public partial class MainUpdateInstallerForm : Form {

        /// <summary>
        /// Reset at the start of each install run and set when any plan asks for a reboot;
        /// LayoutForClosing and the install completion handler read it to choose the restart
        /// buttons and the restart message.
        /// </summary>
        private bool _requiresReboot = false;
        /// <summary>
        /// When the worker reports cancelled, this tells Failed apart from a user cancel.
        /// </summary>
        private InstallResult _installResult = InstallResult.Success;

        /// <summary>
        /// One provider shared by every plan's PerformInitialize and PerformDownload, in both
        /// workers.
        /// </summary>
        private ConnectionProvider _connectionProvider = new ConnectionProvider();
        /// <summary>
        /// Set only by Cancel. The download progress handler and the download completion handler
        /// both read it, so a cancel still counts after the worker has stopped polling
        /// CancellationPending.
        /// </summary>
        private bool _isCancelled = false;

        /// <summary>
        /// Set when a plan raises ProcessStarted and cleared when it raises ProcessCompleted, so
        /// Cancel only targets a child process that has not reported completion.
        /// </summary>
        private Process _activeInstallerProcess = null;

        public MainUpdateInstallerForm() {
            InitializeComponent();
            // The advertisement is hidden before the position is computed, so the bottom-right
            // placement below uses the reduced height.
            HideCommercial();

            // The manifest resource name must match the embedded icon; the 16x16 icon is converted
            // to a bitmap for the picture box beside the title label.
            pictIcon.Image = new Icon(GetType().Assembly.GetManifestResourceStream("Brinotro.SoftwareUpdate.Client.Resources.CSU.ico"), new Size(16, 16)).ToBitmap();
            // Puts the window 5 pixels in from the right and bottom edges of the primary screen's
            // working area, which excludes the taskbar; the designer's Manual start position keeps
            // this location.
            Location = new Point(Screen.PrimaryScreen.WorkingArea.Right - this.Width - 5, Screen.PrimaryScreen.WorkingArea.Bottom - this.Height - 5);
        }

        /// <summary>
        /// Shrinks the form by the gap between the title label's bottom and the advertisement's
        /// bottom. At the designer's sizes that is 115 - 26 = 89, so Height drops by 89 and the
        /// bottom-anchored controls move up with the form's bottom edge.
        /// </summary>
        private void HideCommercial() {
            var heightDelta = -(this.pictAdvertisement.Bounds.Bottom - this.label1.Bottom);
            pictAdvertisement.Visible = false;
            Height += heightDelta;
        }
        /// <summary>
        /// The inverse of HideCommercial. The Visible check keeps repeated calls from growing the
        /// form more than once.
        /// </summary>
        private void ShowCommercial() {
            if (!pictAdvertisement.Visible) {
                var heightDelta = pictAdvertisement.Bounds.Bottom - this.label1.Bottom;
                pictAdvertisement.Visible = true;
                Height += heightDelta;
            }
        }
        /// <summary>
        /// A worker stops only at its own CancellationPending checks, through the Continuing event,
        /// or through the download progress handler, so a step already running keeps going until it
        /// next checks. The flag is set first so those handlers see the cancel at once.
        /// </summary>
        private void Cancel() {
            _isCancelled = true;
            if (bgwkrDownloader.IsBusy) {
                bgwkrDownloader.CancelAsync();
            }

            if (bgwkrInstaller.IsBusy) {
                bgwkrInstaller.CancelAsync();

                // If we're installing, the child process should be stopped as well
                if (_activeInstallerProcess != null) {
                    try {
                        // Looking the process up again by id makes a process that has already
                        // exited raise an error, which the empty catch absorbs. CloseMainWindow
                        // asks the installer to close; it returns false when there is no main
                        // window to send to, and only then is the process killed.
                        var proc = Process.GetProcessById(_activeInstallerProcess.Id);
                        if (proc != null) {
                            if (!proc.CloseMainWindow()) {
                                proc.Kill();
                            }
                        }
                    }
                    catch {
                        // Don't worry about errors, they probably mean the process quit after the cancellation and
                        // we queried for the child process...
                    }
                }
            }
        }
        /// <summary>
        /// Used by the Cancel button to decide between cancelling and closing, and by FormClosing
        /// to decide whether plan state must be saved.
        /// </summary>
        protected bool IsRunning() {
            return bgwkrDownloader.IsBusy || bgwkrInstaller.IsBusy;
        }
        /// <summary>
        /// Shows the final state whatever the outcome. Opacity is restored so a window faded out by
        /// Hide becomes visible again to show the result.
        /// </summary>
        private void LayoutForClosing() {
            lblStatusHeader.Text = "Updates Completed";
            progbarStatus.Visible = false;
            btnHide.Visible = false;
            // When a reboot is needed, Cancel is hidden so only the restart choices remain, on its
            // row: Mono does not move hidden anchored buttons when HideCommercial shrinks the form.
            if (_requiresReboot) {
                btnRestartNow.Top = btnRestartLater.Top = btnCancel.Top;
                btnCancel.Visible = false;
                btnRestartLater.Visible = true;
                btnRestartNow.Visible = true;
            } else {
                // Without a reboot, the same button becomes Close; btnCancel_Click closes the form
                // once no worker is busy.
                btnCancel.Text = "Close";
                btnCancel.Enabled = true;
            }

            if (Opacity < 1.0f) Opacity = 1.0f;
        }
        /// <summary>
        /// Called on the UI thread before the download worker starts, so the bar begins at 0 and
        /// Cancel is usable.
        /// </summary>
        private void LayoutForDownloading() {
            lblStatusHeader.Text = "Downloading Updates";
            lblStatusDescription.Text = "";
            lblStatusDetail.Text = "";
            progbarStatus.Value = 0;
            progbarStatus.Visible = true;
            lblStatusDescription.Visible = true;
            lblStatusDetail.Visible = true;
            btnCancel.Enabled = true;
            btnCancel.Visible = true;
        }
        /// <summary>
        /// Same reset as LayoutForDownloading with a different header; it runs before the install
        /// worker starts, both from Load and from the download completion handler.
        /// </summary>
        private void LayoutForInstalling() {
            lblStatusHeader.Text = "Installing Updates";
            lblStatusDescription.Text = "";
            lblStatusDetail.Text = "";
            progbarStatus.Value = 0;
            progbarStatus.Visible = true;
            lblStatusDescription.Visible = true;
            lblStatusDetail.Visible = true;
            btnCancel.Enabled = true;
            btnCancel.Visible = true;
        }
        private void SetProgressMainText(String text) {
            // When called from a worker, this re-invokes itself on the UI thread with the blocking
            // Invoke, so the worker waits until the label is set. Update repaints at once instead
            // of waiting for the next paint message.
            if (lblStatusDescription.InvokeRequired) this.Invoke(new SetTextDelegate(SetProgressMainText), new object[] { text });
            else {
                lblStatusDescription.Text = text;
                lblStatusDescription.Update();
            }
        }
        private void SetProgressToMarquee(bool marquee) {
            if (progbarStatus.InvokeRequired) progbarStatus.Invoke(new BoolDelegate(SetProgressToMarquee), new object[] { marquee });
            else {
                // Marquee animates at the designer's MarqueeAnimationSpeed of 75 and ignores
                // Value; Continuous shows Value.
                progbarStatus.Style = marquee ? ProgressBarStyle.Marquee : ProgressBarStyle.Continuous;
            }
        }
        private void SetProgress(long current, long total) {
            if (progbarStatus.InvokeRequired) this.Invoke(new SetProgressDelegate(SetProgress), new object[] { current, total });
            else {
                // Floors the ratio, so 1 of 3 shows 33; a total of zero shows 100. The value must
                // stay within 0..100, so current must not exceed total or the setter throws.
                progbarStatus.Value = total > 0 ? (int)Math.Floor(((float)current / total * 100.0f)) : 100;
                // The percent is read back from the bar, so the text always matches it. For 250 of
                // 1000 the bar shows 25 and, in an English culture, the text reads "250/1,000
                // (25%) complete".
                SetProgressSubText(String.Format("{0:N0}/{1:N0} ({2}%) complete", current, total, progbarStatus.Value));
            }
        }
        private void SetProgressSubText(String text) {
            if (lblStatusDetail.InvokeRequired) this.Invoke(new SetTextDelegate(SetProgressSubText), new object[] { text });
            else {
                lblStatusDetail.Text = text;
                // An empty string hides the detail label, so clearing it takes no space.
                lblStatusDetail.Visible = text != "";
                lblStatusDetail.Update();
            }
        }
        #region Threaded Helpers
        /// <summary>
        /// Delegate types for the Invoke calls that move control updates onto the UI thread.
        /// </summary>
        private delegate void SetProgressDelegate(long current, long total);
        private delegate void SetTextDelegate(String text);
        private delegate void FileInUseDelegate(object sender, FileInUseEventArgs e);
        private delegate void BoolDelegate(bool val);
        #endregion
        #region Abstract Member Overrides
        /// <summary>
        /// Other close reasons pass through here without action.
        /// </summary>
        private void MainUpdateInstallerForm_FormClosing(object sender, FormClosingEventArgs e) {
            // The system is ending the session while updates run: keep where they stopped.
            if (e.CloseReason == CloseReason.WindowsShutDown && IsRunning()) {
                UpdateInstallerApplication.SaveUpdatePlanState();
            }
        }

        /// <summary>
        /// Flag value for ExitWindowsEx that asks for a restart rather than a shutdown or log-off.
        /// </summary>
        private const uint EWX_REBOOT = 0x02;
        // SHTDN_REASON_MAJOR_APPLICATION | SHTDN_REASON_MINOR_INSTALLATION | SHTDN_REASON_FLAG_PLANNED
        private const uint SHTDN_REASON_INSTALLATION = 0x80040002;

        /// <summary>
        /// ExitWindowsEx returns false when it cannot start the restart, for example when the
        /// process lacks the shutdown privilege.
        /// </summary>
        [DllImport("user32.dll", SetLastError = true)]
        private static extern bool ExitWindowsEx(uint uFlags, uint dwReason);

        private void btnRestartNow_Click(object sender, EventArgs e) {
            // On failure the user is told to restart by hand; either way the form closes, since
            // the restart, when accepted, proceeds without it.
            if (!ExitWindowsEx(EWX_REBOOT, SHTDN_REASON_INSTALLATION)) {
                MessageBox.Show(this, "The system could not be restarted. Please restart it yourself to complete the updates.",
                                "Brinotro Software Update", MessageBoxButtons.OK, MessageBoxIcon.Warning);
            }
            Close();
        }

        private void btnRestartLater_Click(object sender, EventArgs e) {
            Close();
        }
        #endregion
        #region Background Function (FUN!)
        /// <summary>
        /// Runs on the install worker's thread. The bar is set to 0 of the plan count and then
        /// switched to marquee, so it only animates while plans install; with no plans, SetProgress
        /// shows 100 before the switch.
        /// </summary>
        private void InstallUpdates_DoWork(object sender, DoWorkEventArgs e) {
            _requiresReboot = false;
            _installResult = InstallResult.Success;

            SetProgressMainText("");
            SetProgressSubText("");
            SetProgress(0, UpdateInstallerApplication.UpdatePlans.Count);
            SetProgressToMarquee(true);

            foreach (var updatePlan in UpdateInstallerApplication.UpdatePlans) {
                if (bgwkrInstaller.CancellationPending) {
                    e.Cancel = true;
                    _installResult = InstallResult.UserCancel;
                    break;
                }

                // The header shows the plan title and the detail line shows where it installs to.
                SetProgressMainText("Installing " + updatePlan.Title + "...");
                SetProgressSubText("to " + updatePlan.ApplicationRoot);
                // Handlers are attached before PerformInitialize so that file-in-use prompts,
                // cancel polls and child-process tracking all cover this plan's whole run.
                updatePlan.FileInUse += ProjectUpdatePlan_FileInUse;
                updatePlan.Continuing += ProjectUpdatePlan_Continuing;
                updatePlan.ProcessStarted += ProjectUpdatePlan_ProcessStarted;
                updatePlan.ProcessCompleted += (o, pea) => {
                    _activeInstallerProcess = null;
                };
                // Initializes the plan with the shared connection provider and session log; the
                // cancel check below then runs before any install work starts.
                updatePlan.PerformInitialize(_connectionProvider, UpdateInstallerApplication.SessionLog);
                    if (bgwkrInstaller.CancellationPending) {
                        e.Cancel = true;
                        _installResult = InstallResult.UserCancel;
                        break;
                    }

                    // Success and any unlisted result leave the flags alone and move on to the
                    // next plan. After RequireReboot the loop keeps going, and a later Fail or
                    // UserCancel overwrites _installResult while _requiresReboot stays true.
                    switch (updatePlan.PerformInstall()) {
                        // Trace for three plans returning Success, RequireReboot and Fail: the
                        // third sets Failed and Cancel and the loop stops. The completion handler
                        // then reports failure, while LayoutForClosing still shows the restart
                        // buttons because _requiresReboot stayed true.
                        case UpdatePlanResult.Fail:
                            _installResult = InstallResult.Failed;
                            e.Cancel = true;
                            break;
                        case UpdatePlanResult.RequireReboot:
                            e.Cancel = false;
                            _installResult = InstallResult.RequiresReboot;
                            _requiresReboot = true;
                            break;
                        case UpdatePlanResult.UserCancel:
                            e.Cancel = true;
                            _installResult = InstallResult.UserCancel;
                            break;
                    }

                    // A break inside the switch only leaves the switch, so this check is what
                    // stops the foreach after Fail or UserCancel.
                    if (e.Cancel) {
                        break;
                    }
            }

        }

        /// <summary>
        /// Raised by the plan, possibly off the UI thread; the reference is only stored, for Cancel
        /// to use.
        /// </summary>
        private void ProjectUpdatePlan_ProcessStarted(object sender, ProcessEventArgs e) {
            _activeInstallerProcess = e.Process;
        }

        /// <summary>
        /// The plan raises this to ask whether to go on, and it gets the worker's cancel state
        /// back. Application.DoEvents then runs on the UI thread through the blocking Invoke and
        /// handles pending window messages, such as a click on Cancel, before the plan continues.
        /// </summary>
        private void ProjectUpdatePlan_Continuing(object sender, CancelEventArgs e) {
            e.Cancel = bgwkrInstaller.CancellationPending;
            this.Invoke(new EmptyDelegate(() => {
                Application.DoEvents();
            }));
        }

        /// <summary>
        /// Off the UI thread, this re-invokes itself with the blocking Invoke, so the plan's thread
        /// waits until the user picks Abort, Retry or Ignore. e.Result holds that choice when the
        /// event returns to the plan.
        /// </summary>
        private void ProjectUpdatePlan_FileInUse(object sender, FileInUseEventArgs e) {
            if (this.InvokeRequired) {
                this.Invoke(new FileInUseDelegate(ProjectUpdatePlan_FileInUse), new object[] { sender, e });
            } else {
                e.Result = MessageBox.Show(this, "A file being updated is currently in use.\n\n" + e.FileName,
                                           "Brinotro Software Update", MessageBoxButtons.AbortRetryIgnore, MessageBoxIcon.Warning);
                
            }
        }
        /// <summary>
        /// Passes the plan's byte counts to SetProgress, which moves the update onto the UI thread
        /// and formats the detail line.
        /// </summary>
        private void UpdatePlan_TotalProgressChanged(object sender, ProgressEventArgs e) {
            SetProgress(e.BytesReceived, e.TotalBytesToReceive);
        }

        /// <summary>
        /// Also called by both completion handlers, which wrap a worker's exception. A null
        /// TargetSite concatenates as empty. An IOException with an empty message logs "No message
        /// for IOException".
        /// </summary>
        private void UpdatePlan_Error(object sender, ConnectionErrorEventArgs e) {
            // Errors are only logged here; they don't cancel the install.
            UpdateInstallerApplication.ErrorLog.LogLine("An error occurred in target " + e.Exception.TargetSite, true);
            UpdateInstallerApplication.ErrorLog.LogLine("   " + (e.Exception.Message.Length == 0 ? "No message for " + e.Exception.GetType().Name : e.Exception.Message));
        }
        private void UpdatePlan_DownloadCompleted(object sender, UpdateEditionFileEventArgs e) {
            // Clear out the status
            SetProgressSubText("");
        }
        /// <summary>
        /// Marquee was switched on when this plan began initializing; turning it off lets the byte
        /// progress from TotalProgressChanged show on the bar.
        /// </summary>
        private void UpdatePlan_DownloadStarted(object sender, UpdateEditionFileEventArgs e) {
            // Stop the progress bar from marqueeing
            SetProgressToMarquee(false);

            // Show the file being downloaded
            SetProgressMainText(e.EditionFile.FileName);
        }
        /// <summary>
        /// Only ever sets Cancel to true, so this handler never withdraws a cancel the plan already
        /// holds.
        /// </summary>
        private void UpdatePlan_DownloadProgressChanged(object sender, ProgressEventArgs e) {
            if (bgwkrDownloader.CancellationPending || _isCancelled) {
                e.Cancel = true;
            }
        }
        #endregion
        /// <summary>
        /// Once LayoutForClosing relabels this button as Close, no worker is busy and the click
        /// closes the form. The form's AcceptButton is this button, so Enter does the same.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e) {
            if (IsRunning()) {
                Cancel();
            } else {
                Close();
            }
        }
        /// <summary>
        /// Runs on the download worker's thread. Cancellation is checked between every step,
        /// because a step already running finishes before the check; each stop sets e.Cancel, which
        /// the completion handler reads as Cancelled.
        /// </summary>
        private void DownloadUpdates_DoWork(object sender, DoWorkEventArgs e) {
            SetProgressToMarquee(false);

            e.Cancel = false;

            // Every plan is downloaded before any install begins, since the install worker only
            // starts from this worker's completion handler.
            foreach (var updatePlan in UpdateInstallerApplication.UpdatePlans) {
                if (bgwkrDownloader.CancellationPending) {
                    e.Cancel = true;
                    break;
                }

                // Marquee shows while the plan connects; the DownloadStarted handler switches it
                // off once a file starts.
                SetProgressMainText(String.Format("Initializing downloads for {0}", updatePlan.Title));
                SetProgressToMarquee(true);

                // Hook up our event handlers for progress and reporting
                updatePlan.Error += UpdatePlan_Error;
                updatePlan.DownloadProgressChanged += UpdatePlan_DownloadProgressChanged;
                updatePlan.DownloadStarted += UpdatePlan_DownloadStarted;
                updatePlan.DownloadCompleted += UpdatePlan_DownloadCompleted;
                updatePlan.TotalProgressChanged += UpdatePlan_TotalProgressChanged;

                if (bgwkrDownloader.CancellationPending) {
                    e.Cancel = true;
                    break;
                }

                // Get the connection
                var initResult = updatePlan.PerformInitialize(_connectionProvider, UpdateInstallerApplication.SessionLog);
                // Any initialization result other than Success marks the run cancelled and stops
                // the loop, so no install follows.
                if (initResult == UpdatePlanResult.Success) {
                        if (bgwkrDownloader.CancellationPending) {
                            e.Cancel = true;
                            break;
                        }

                        // Get the file; a failed or cancelled download cancels the process.
                        switch (updatePlan.PerformDownload(_connectionProvider)) {
                            case UpdatePlanResult.Fail:
                            case UpdatePlanResult.NoUpdateServerAvailable:
                            case UpdatePlanResult.UserCancel:
                                e.Cancel = true;
                                break;
                        }

                        if (bgwkrDownloader.CancellationPending) {
                            e.Cancel = true;
                            break;
                        }
                } else {
                    e.Cancel = true;
                    break;
                }

                if (bgwkrDownloader.CancellationPending) {
                    e.Cancel = true;
                    break;
                }
            }
        }
        /// <summary>
        /// Runs on the UI thread. A thrown exception takes precedence and is logged through
        /// UpdatePlan_Error. Otherwise a cancelled run is told apart by _installResult: Fail sets
        /// both Cancel and Failed and shows the failure text, while a user cancel shows the cancel
        /// text.
        /// </summary>
        private void InstallUpdates_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            lblStatusHeader.Text = "Update Completed";
            SetProgressSubText("");
            if (e.Error != null) {
                UpdatePlan_Error(this, new ConnectionErrorEventArgs(e.Error));
                SetProgressMainText("Installation of the updates failed.");
            } else if (!e.Cancelled) {
                if (_requiresReboot) {
                    SetProgressMainText("The system must be restarted for the updates to be completed.");
                } else {
                    SetProgressMainText("The updates were installed successfully.");
                }
            } else {
                if (_installResult == InstallResult.Failed) {
                    SetProgressMainText("Installation of the updates failed.");
                } else {
                    SetProgressMainText("Updates were cancelled before they finished installing.");
                }
            }
            LayoutForClosing();
        }
        private void DownloadUpdates_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e) {
            // Clears the download texts before the next layout fills them in again.
            SetProgressMainText("");
            SetProgressSubText("");
            // _isCancelled is checked as well, because a cancel can arrive after the worker's last
            // poll. A download that threw does not go on to install.
            if (!_isCancelled && !e.Cancelled && e.Error == null) {
                LayoutForInstalling();
                bgwkrInstaller.RunWorkerAsync();
            } else {
                LayoutForClosing();
                if (e.Error != null) {
                    UpdatePlan_Error(this, new ConnectionErrorEventArgs(e.Error));
                    SetProgressMainText("Downloading the updates failed.");
                } else if (_isCancelled || e.Cancelled) {
                    SetProgressMainText("Updates were cancelled before they finished installing.");
                }
            }
        }
        /// <summary>
        /// A plan still at NotStarted or Initialize is not downloaded; every other phase counts as
        /// downloaded. With no plans this returns true.
        /// </summary>
        private bool DownloadCompleted() {
            bool completed = true;
            foreach (var updatePlan in UpdateInstallerApplication.UpdatePlans) {
                if (updatePlan.LastCompletedPhase == UpdatePlanPhase.Initialize || updatePlan.LastCompletedPhase == UpdatePlanPhase.NotStarted) {
                    completed = false;
                    break;
                }
            }
            return completed;
        }
        /// <summary>
        /// True only when every plan reached Complete; with no plans it also returns true.
        /// </summary>
        private bool InstallCompleted() {
            bool completed = true;
            foreach (var updatePlan in UpdateInstallerApplication.UpdatePlans) {
                if (updatePlan.LastCompletedPhase != UpdatePlanPhase.Complete) {
                    completed = false;
                    break;
                }
            }
            return completed;
        }


        /// <summary>
        /// Choosing by each plan's last completed phase lets a run whose plans are already past
        /// download go straight to installing. With no plans both checks return true, and only the
        /// closing layout shows.
        /// </summary>
        private void MainUpdateInstallerForm_Load(object sender, EventArgs e) {
            if (!DownloadCompleted()) {
                LayoutForDownloading();
                bgwkrDownloader.RunWorkerAsync();
            } else if (!InstallCompleted()) {
                LayoutForInstalling();
                bgwkrInstaller.RunWorkerAsync();
            } else {
                LayoutForClosing();
            }
        }

        /// <summary>
        /// Opens the link with the system's default handler; any failure to start it is ignored.
        /// </summary>
        private void lnkLabelBrinotro_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e) {
            try {
                Process.Start("http://www.publisher.example");
            }
            catch {
            }
        }

        /// <summary>
        /// Fades out on the UI thread in 20 steps of 0.05 at 50 ms each, about a second during
        /// which the window handles no input. The form stays open but invisible while the tray icon
        /// appears.
        /// </summary>
        private void DisappearWindow() {
            if (this.IsDisposed) return;

            this.notifyIcon.Visible = true;
            while (Opacity > 0) {
                Opacity -= 0.05;
                Thread.Sleep(50);
            }
        }
        /// <summary>
        /// Fades in with 10 steps of 0.1, about half a second. When the form is already opaque the
        /// loop is skipped, but it is still brought to the front and the tray icon is hidden.
        /// </summary>
        private void AppearWindow() {
            if (this.IsDisposed) return;

            while (Opacity < 1) {
                Opacity += 0.1;
                Thread.Sleep(50);
            }
            this.BringToFront();
            this.notifyIcon.Visible = false;
        }

        private void btnHide_Click(object sender, EventArgs e) {
            DisappearWindow();
        }

        private void notifyIcon_Click(object sender, EventArgs e) {
            AppearWindow();
        }

        /// <summary>
        /// Fills the whole client area with the TransparencyKey color, Green in the designer, so
        /// those pixels show through. It then fills and outlines a path whose four 20x20 arcs give
        /// corners of radius 10. The -21 offsets keep the right and bottom arcs, and the 1-pixel
        /// outline, inside the client area.
        /// </summary>
        protected override void OnPaint(PaintEventArgs e) {
            base.OnPaint(e);
            // Draw the brush
            using (Brush trans = new SolidBrush(this.TransparencyKey))
            using (Brush fore = new SolidBrush(this.BackColor))
            using (Brush border = new SolidBrush(Color.Black)) {
                e.Graphics.FillRectangle(trans, ClientRectangle);

                var path = new GraphicsPath();
                path.AddArc(new Rectangle(0, 0, 20, 20), 180, 90);
                path.AddArc(new Rectangle(ClientSize.Width - 21, 0, 20, 20), 270, 90);
                path.AddArc(new Rectangle(ClientSize.Width - 21, ClientSize.Height - 21, 20, 20), 0, 90);
                path.AddArc(new Rectangle(0, ClientSize.Height - 21, 20, 20), 90, 90);
                path.AddLine(new Point(0, ClientSize.Height - 50), new Point(0, 10));

                e.Graphics.FillPath(fore, path);

                using (Pen pen = new Pen(border, 1f)) {
                    e.Graphics.DrawPath(pen, path);
                }
            }
        }

        private void MainUpdateInstallerForm_Deactivate(object sender, EventArgs e) {
        }

        /// <summary>
        /// Each activation runs AppearWindow, so focusing the faded window brings it back.
        /// </summary>
        private void MainUpdateInstallerForm_Activated(object sender, EventArgs e) {
            AppearWindow();
        }

        
        #region Scary Delegates
        /// <summary>
        /// Parameterless delegate used by the Continuing handler to run DoEvents on the UI thread.
        /// </summary>
        private delegate void EmptyDelegate();
        #endregion
    }
}
