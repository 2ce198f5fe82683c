/*
 * Tests the software update client in this process, through its check window and dialogs, and as a
 * separate program started with command-line switches. The shared CSU fixture supplies the update
 * server, the discovery folder and the installed application. Each test's constructor resets them
 * to the fixture's installed date on the HTTP server, then calls the application's private
 * start-up steps by reflection in this order: log files, status, settings. Check starts a check of
 * the discovery folder and pumps messages until the form is idle. Tests read private controls,
 * call private handlers by name, and check the logs the client writes.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brinotro.SoftwareUpdate;
using Brinotro.SoftwareUpdate.Client;
using Brinotro.SoftwareUpdate.Net;
using Xunit;

namespace Brinotro.Tests
{
	/// <summary>
	/// The update checker (007) against stubs/CsuServer: the check window and its dialogs in this
	/// process, the program's command line as a separate process.
	/// </summary>
	[Collection("CSU")]
	public class UpdateCheckerTests
	{
		/// <summary>
		/// The application class is looked up by name in the form's assembly, so its private static
		/// methods can be called.
		/// </summary>
		static readonly Type App = typeof(CheckForUpdatesForm).Assembly.GetType("Brinotro.SoftwareUpdate.Client.UpdateCheckApplication");
		readonly CsuEnvironment _env;

		public UpdateCheckerTests(CsuEnvironment env)
		{
			_env = env;
			// xUnit creates a new instance for each test, so this reset runs before every test and
			// clears ignored editions, options and logs left by earlier ones.
			env.Reset(UpdateServerFixture.InstalledDate, env.Server.HttpServer);
			CsuEnvironment.Call(App, "InitializeLogFiles");
			CsuEnvironment.Call(App, "LoadStatus");
			CsuEnvironment.Call(App, "InitializeSettings");
		}

		CheckForUpdatesForm Check()
		{
			CheckForUpdatesForm form = new CheckForUpdatesForm();
			form.BeginUpdateCheck(_env.DiscoveryDir, true);
			// Waits until the busy flag has cleared and the working picture is hidden. Pump fails
			// the test after its default of 30 seconds.
			CsuEnvironment.Pump(() => !form.IsBusy() && ((PictureBox)CsuEnvironment.Get(form, "pictBoxWorking")).Visible == false);
			return form;
		}

		static ListView List(CheckForUpdatesForm form)
		{
			return (ListView)CsuEnvironment.Get(form, "lvUpdateItems");
		}

		[Fact]
		public void InteractiveCheckListsAvailableAndUnavailableEditionsAndAsksTheLicenceServer()
		{
			using (CheckForUpdatesForm form = Check())
			{
				ListViewItem[] rows = List(form).Items.Cast<ListViewItem>().ToArray();
				// Two rows: the available edition is ticked, the unavailable one is not, and the
				// warning panel for unavailable editions is shown.
				Assert.Equal(new[] { "Editor 2025", "Editor Pro" }, rows.Select(r => r.Text).ToArray());
				Assert.True(rows[0].Checked);
				Assert.False(rows[1].Checked);
				Assert.True(((Panel)CsuEnvironment.Get(form, "pnlUnavailableWarning")).Visible);
				Assert.True(form.Visible);

				// A click on the greyed row's box leaves it unticked, and out of the plan.
				Rectangle row = List(form).GetItemRect(1);
				// Eight pixels in from the row's left edge, at half its height, lands on the row's
				// check box. The point is converted to screen coordinates for a real mouse click
				// on the display.
				Point box = List(form).PointToScreen(new Point(row.Left + 8, row.Top + row.Height / 2));
				CsuEnvironment.Xdotool("mousemove --sync " + box.X + " " + box.Y + " click 1");
				Stopwatch wait = Stopwatch.StartNew();
				// Pumps for one second so the click's messages reach the list before the tick is
				// checked.
				CsuEnvironment.Pump(() => wait.ElapsedMilliseconds > 1000);
				Assert.False(rows[1].Checked);
				// Closes any message box that processing shows, so the handler call below can
				// return.
				CsuEnvironment.WhenShown("MessageBoxForm", b => b.Close());
				CsuEnvironment.Call(form, "btnProcess_Click", form, EventArgs.Empty);
				LinkedList<ApplicationUpdatePlan> plans = (LinkedList<ApplicationUpdatePlan>)CsuEnvironment.Get(form, "_updatePlans");
				// Only the ticked edition became a plan, so the greyed row stayed out.
				Assert.Equal(new[] { "Editor 2025" }, plans.Select(p => p.Title).ToArray());
			}
			Assert.Contains("License check for T-0001", CsuEnvironment.SessionLog);
			// The licence from the fixture's store was checked with the licence server, and its
			// refusal is logged with the error code.
			Assert.Contains("License error 0x84456743 for T-0001.", CsuEnvironment.SessionLog);
		}

		[Fact]
		public void IgnoredUpdateIsHiddenAndRestoredInTheManager()
		{
			using (CheckForUpdatesForm form = Check())
			{
				List(form).Items[0].Selected = true;
				// Ignoring the selected row records the server's edition by GUID and removes its
				// row from the list.
				CsuEnvironment.Call(form, "menuEditIgnoreSelectedUpdates_Click", form, EventArgs.Empty);
				Assert.Equal(_env.Server.Edition.Guid, IgnoredEditionHelper.GetIgnoredEditionList().Single().Guid);
				Assert.DoesNotContain(List(form).Items.Cast<ListViewItem>(), r => r.Text == "Editor 2025");

				// The manager dialog is modal, so its steps are queued on a timer before
				// ManageIgnoredUpdates opens it: select the entry, remove it, and confirm.
				CsuEnvironment.WhenShown<IgnoredUpdateManagerDialog>(d =>
				{
					ListBox list = (ListBox)CsuEnvironment.Get(d, "lstIgnored");
					Assert.Equal("Editor 2025", list.Items[0]);
					list.SelectedIndex = 0;
					((Button)CsuEnvironment.Get(d, "btnRemove")).PerformClick();
					((Button)CsuEnvironment.Get(d, "btnOK")).PerformClick();
				});
				CsuEnvironment.Call(form, "ManageIgnoredUpdates");
				Assert.Empty(IgnoredEditionHelper.GetIgnoredEditionList());
				Assert.Contains(List(form).Items.Cast<ListViewItem>(), r => r.Text == "Editor 2025");
			}

			// The "up to date" row is no update to ignore.
			_env.Reset(new DateTime(2030, 1, 1), _env.Server.HttpServer);
			using (CheckForUpdatesForm form = Check())
			{
				List(form).Items[0].Selected = true;
				CsuEnvironment.Call(form, "menuEditIgnoreSelectedUpdates_Click", form, EventArgs.Empty);
				Assert.Equal("Your software is up to date", List(form).Items[0].Text);
				// Ignoring that row records nothing.
				Assert.Empty(IgnoredEditionHelper.GetIgnoredEditionList());
			}
		}

		[Fact]
		public void DetailsDialogShowsTheItem()
		{
			using (CheckForUpdatesForm form = Check())
			{
				string shown = null;
				CsuEnvironment.WhenShown<UpdateItemDetailsDialog>(d =>
				{
					shown = ((Label)CsuEnvironment.Get(d, "lblTitle")).Text + "|" + ((Label)CsuEnvironment.Get(d, "lblEdition")).Text;
					d.Close();
				});
				// The row's Tag holds its UpdateItem, which the dialog shows as a title and an
				// edition date.
				UpdateItemDetailsDialog.ShowDetails((UpdateItem)List(form).Items[0].Tag);
				Assert.StartsWith("Editor 2025|Edition date: ", shown);
			}
		}

		[Fact]
		public void OptionsAreSavedAndReadBack()
		{
			CsuEnvironment.WhenShown<OptionsDialog>(d =>
			{
				((CheckBox)CsuEnvironment.Get(d, "chkCheckAutomatically")).Checked = false;
				((ComboBox)CsuEnvironment.Get(d, "cboInterval")).SelectedItem = "Week";
				((CheckBox)CsuEnvironment.Get(d, "chkShowUnavailableUpdates")).Checked = false;
				((Button)CsuEnvironment.Get(d, "btnOK")).PerformClick();
			});
			// SetOptions shows the dialog modally. The timer queued above sets the fields and
			// clicks OK, and the settings are then written to the default file.
			OptionsDialog.SetOptions();
			ApplicationSettings saved = ApplicationSettings.ReadDefaultSettingsFile();
			Assert.False(saved.CheckAutomatically);
			Assert.Equal(ApplicationSettings.IntervalType.Week, saved.Interval);
			// Saving makes the settings folder where there is none yet.
			string fresh = Path.Combine(Path.GetTempPath(), "settings-" + Guid.NewGuid().ToString("N"));
			saved.WriteToFile(Path.Combine(fresh, "Settings.xml"));
			Assert.Equal(ApplicationSettings.IntervalType.Week, ApplicationSettings.ReadFromFile(Path.Combine(fresh, "Settings.xml")).Interval);
			Directory.Delete(fresh, true);
			// With unavailable updates no longer shown, a new check lists only the available
			// edition.
			using (CheckForUpdatesForm form = Check())
				Assert.Equal(new[] { "Editor 2025" }, List(form).Items.Cast<ListViewItem>().Select(r => r.Text).ToArray());
		}

		[Fact]
		public void CheckAndExitEndsAfterTheCheckOfTheGivenFoldersOnly()
		{
			_env.Reset(new DateTime(2030, 1, 1), _env.Server.HttpServer);
			// /check with /x runs one check and exits, and /discovery limits the check to the
			// given folder, as the log lines below confirm.
			using (Process p = CsuEnvironment.Start("BrinotroSoftwareUpdateClient.exe", "/check /x /discovery=" + _env.DiscoveryDir))
				Assert.True(p.WaitForExit(60000));
			string log = CsuEnvironment.SessionLog;
			Assert.Contains("Adding discovery folder: " + _env.DiscoveryDir, log);
			Assert.DoesNotContain("Adding discovery folder: /Brinotro", log);
			Assert.Contains("End of update check.", log);
			// A successful check stores its time in the status file.
			Assert.True(ApplicationStatus.ReadFromDefaultFile().LastUpdateCheck > DateTime.Now.AddMinutes(-1));

			// A check that fails (csu:// cannot ask for item versions) is logged and not recorded.
			_env.Reset(new DateTime(2030, 1, 1), _env.Server.TcpServer);
			using (Process p = CsuEnvironment.Start("BrinotroSoftwareUpdateClient.exe", "/check /x /discovery=" + _env.DiscoveryDir))
				Assert.True(p.WaitForExit(60000));
			// The failure goes to Errors.log, and no status file exists afterwards, so the failed
			// check's time is not stored.
			Assert.Contains("The update check failed", File.ReadAllText(Path.Combine(CsuUtilities.DataDirectory, "Logs/Errors.log")));
			Assert.False(File.Exists(ApplicationStatus.DefaultStatusFile));
		}

		[Fact]
		public void StartupChecksOnlyWhenTheIntervalIsDue()
		{
			_env.Reset(new DateTime(2030, 1, 1), _env.Server.HttpServer);
			// A last check two hours ago counts as not due, so the /startup process does not
			// check. It is still running after 8 seconds and is then killed.
			new ApplicationStatus { LastUpdateCheck = DateTime.Now.AddHours(-2) }.WriteDefaultStatusFile();
			using (Process p = CsuEnvironment.Start("BrinotroSoftwareUpdateClient.exe", "/startup /x /discovery=" + _env.DiscoveryDir))
			{
				Assert.False(p.WaitForExit(8000));
				p.Kill();
			}
			Assert.DoesNotContain("Beginning update check.", CsuEnvironment.SessionLog);

			// Two days back counts as due, so the same start runs a check and exits.
			new ApplicationStatus { LastUpdateCheck = DateTime.Now.AddDays(-2) }.WriteDefaultStatusFile();
			using (Process p = CsuEnvironment.Start("BrinotroSoftwareUpdateClient.exe", "/startup /x /discovery=" + _env.DiscoveryDir))
				Assert.True(p.WaitForExit(60000));
			Assert.Contains("End of update check.", CsuEnvironment.SessionLog);
		}
	}
}
