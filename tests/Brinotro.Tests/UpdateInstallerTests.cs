/*
 * Drives the update installer end to end against the loopback update server held by the
 * environment. Some tests start the checker or the installer as separate processes and steer their
 * window with simulated key presses. Others set the installer application's private static fields
 * by reflection, then build its form inside the test process. A test writes a plan file naming the
 * Editor edition, lets the installer work through it, and checks the files, registry value and
 * session log it leaves. The constructor resets the environment before each test, Dispose deletes
 * the recorded plans, and tests that block the application folder call Unblock before they end.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Brinotro.SoftwareUpdate;
using Brinotro.SoftwareUpdate.Client;
using Brinotro.SoftwareUpdate.Model;
using Microsoft.Win32;
using Xunit;

namespace Brinotro.Tests
{
	/// <summary>
	/// The installer (008) on plans against stubs/CsuServer: the programs as a user starts them,
	/// and the installer window in this process.
	/// </summary>
	[Collection("CSU")]
	public class UpdateInstallerTests : IDisposable
	{
		/// <summary>
		/// Paths of plan files written during a test; Dispose deletes each one, including plans the
		/// installer may already have removed.
		/// </summary>
		readonly List<string> _plans = new List<string>();
		/// <summary>
		/// Looked up by full name from the assembly that holds MainUpdateInstallerForm, so Open can
		/// reach the application's non-public static fields and its log setup.
		/// </summary>
		static readonly Type App = typeof(MainUpdateInstallerForm).Assembly.GetType("Brinotro.SoftwareUpdate.UpdateInstallerApplication");
		readonly CsuEnvironment _env;

		public UpdateInstallerTests(CsuEnvironment env)
		{
			_env = env;
			// Each test starts from the installed date with the HTTP server as the update source;
			// HidesToTheTrayAndComesBack resets again with a later date.
			env.Reset(UpdateServerFixture.InstalledDate, env.Server.HttpServer);
		}

		public void Dispose()
		{
			// File.Delete does not throw when the file is already gone, so plans deleted by the
			// installer on completion pass through here.
			_plans.ForEach(File.Delete);
		}

		/// <summary>
		/// Presses the key in the visible window titled as the programs are, when there is one.
		/// </summary>
		static void PressKey(string key)
		{
			// The title pattern is anchored at both ends, so only a window with exactly this name
			// matches, and windowfocus --sync waits for focus to move before the key is sent; with
			// no such window, no key is sent.
			CsuEnvironment.Xdotool("search --onlyvisible --name \"^Brinotro Software Update$\" windowfocus --sync key " + key);
		}

		static bool InstallerRunning()
		{
			// Identifies the installer by reading each mono process's command line from /proc; a
			// process that exits or cannot be read between listing and reading throws, and the
			// catch counts it as not the installer.
			return Process.GetProcesses().Any(p => { try { return p.ProcessName == "mono" && File.ReadAllText("/proc/" + p.Id + "/cmdline").Contains("CsuInst.exe"); } catch { return false; } });
		}

		void AssertInstalled()
		{
			// The session log is the failure message, so a missing readme shows what the installer
			// logged; setup-ran.txt exists only if the edition's setup script ran after download.
			Assert.True(File.Exists(Path.Combine(_env.AppDir, "readme.txt")), CsuEnvironment.SessionLog);
			Assert.Equal(UpdateServerFixture.Text, File.ReadAllText(Path.Combine(_env.AppDir, "editor.txt")));
			Assert.Equal(UpdateServerFixture.Readme, File.ReadAllText(Path.Combine(_env.AppDir, "readme.txt")));
			Assert.True(File.Exists(Path.Combine(_env.AppDir, "setup-ran.txt")));
			using (RegistryKey key = Registry.CurrentUser.OpenSubKey(@"Software\BrinotroTests\" + _env.Server.Edition.Guid))
				Assert.Equal("2025", key.GetValue("Installed"));
			// The test key is removed so the next test's registry check does not see this run's
			// value.
			Registry.CurrentUser.DeleteSubKeyTree(@"Software\BrinotroTests");
		}

		string WritePlan(string server)
		{
			// Writes a one-application plan into a new temp file, rooted at the environment's
			// application folder and pointing at the given server, and records it for Dispose.
			string plan = Path.GetTempFileName();
			_plans.Add(plan);
			UpdatePlansSerializer.SaveToFile(plan, new[] { new ApplicationUpdatePlan(_env.AppDir, "Editor", _env.Server.Edition.Guid, "Editor 2025", server, _env.Server.Edition.SizeInBytes) });
			return plan;
		}

		[Fact]
		public void CheckersInstallButtonHandsThePlanToTheInstallerWhichInstallsOverHttp()
		{
			using (Process checker = CsuEnvironment.Start("BrinotroSoftwareUpdateClient.exe", "/i /check /x /discovery=" + _env.DiscoveryDir))
			{
				CsuEnvironment.Pump(() => CsuEnvironment.SessionLog.Contains("End of update check."));
				// Alt+I is the check window's Install Updates button.
				CsuEnvironment.Pump(() => { if (!InstallerRunning()) PressKey("alt+i"); return checker.WaitForExit(500); });
			}
			// Waits for both a copied file and the logged registry step before checking that the
			// installer fetched the edition details.
			CsuEnvironment.Pump(() => File.Exists(Path.Combine(_env.AppDir, "readme.txt")) && CsuEnvironment.SessionLog.Contains("Registry Set"));
			Assert.Contains("Getting the details of Editor 2025", CsuEnvironment.SessionLog);
			// Return closes the finished installer window; it is pressed repeatedly until no
			// installer process is left.
			CsuEnvironment.Pump(() => { PressKey("Return"); return !InstallerRunning(); });
			AssertInstalled();
		}

		[Fact]
		public void PlanThatCannotBeReadEndsTheInstaller()
		{
			string plan = Path.GetTempFileName();
			// A well-formed XML root that is not a plan makes loading fail; the installer must
			// then exit on its own within 30 seconds and log the read error.
			File.WriteAllText(plan, "<not-a-plan/>");
			using (Process installer = CsuEnvironment.Start("CsuInst.exe", "/p=\"" + plan + "\""))
				Assert.True(installer.WaitForExit(30000));
			Assert.Contains("The update plan file could not be read", CsuEnvironment.SessionLog);
			File.Delete(plan);
		}

		/// <summary>
		/// Sets up the installer's state in this process and opens its window on the plans.
		/// </summary>
		MainUpdateInstallerForm Open(string plan, bool delete)
		{
			// Sets the same state the installer's start-up would: log files, plan path, whether to
			// delete the plan on completion, and the plans loaded from it, all before the form is
			// constructed and shown.
			CsuEnvironment.Call(App, "InitializeLogFiles");
			App.GetField("_updatePlanFileName", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, plan);
			App.GetField("_deleteUpdateFileOnCompletion", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, delete);
			App.GetField("_updatePlans", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).SetValue(null, UpdatePlansSerializer.LoadFromFile(plan));
			MainUpdateInstallerForm form = new MainUpdateInstallerForm();
			form.Show();
			return form;
		}

		static string Status(MainUpdateInstallerForm form)
		{
			// Reads the form's non-public status label by field name; a renamed field makes this
			// throw.
			return ((Label)CsuEnvironment.Get(form, "lblStatusDescription")).Text;
		}

		static bool Busy(MainUpdateInstallerForm form)
		{
			return (bool)CsuEnvironment.Call(form, "IsRunning");
		}

		/// <summary>
		/// Puts a file where the application folder should be, so that copying into it fails as a
		/// file in use does, and answers each of the installer's questions with the given button.
		/// </summary>
		System.Windows.Forms.Timer _answer;

		List<string> BlockAndAnswer(string button)
		{
			// The folder is removed recursively first, because a file cannot be created at a path
			// a directory still holds.
			Directory.Delete(_env.AppDir, true);
			File.WriteAllText(_env.AppDir, "in the way");
			List<string> asked = new List<string>();
			Answer(button, asked);
			return asked;
		}

		void Answer(string button, List<string> asked)
		{
			// Registers a handler for the next MessageBoxForm. It records the box's text and
			// clicks the button whose text, without the & accelerator mark, equals the argument.
			// It then calls Answer again, replacing _answer, so every later question gets the same
			// answer until Unblock disposes the timer.
			_answer = CsuEnvironment.WhenShown("MessageBoxForm", box =>
			{
				asked.Add((string)CsuEnvironment.Get(box, "msgbox_text"));
				if (button == "Abort")
				{
					// The system ends the session while the installer waits for the answer.
					Form installer = Application.OpenForms.OfType<MainUpdateInstallerForm>().First();
					// For Abort, the form's closing handler runs with a shutdown reason before the
					// click, so the installer meets the session end while its question is still
					// open.
					CsuEnvironment.Call(installer, "MainUpdateInstallerForm_FormClosing", installer, new FormClosingEventArgs(CloseReason.WindowsShutDown, false));
				}
				((Button[])CsuEnvironment.Get(box, "buttons")).First(b => b != null && b.Text.Replace("&", "") == button).PerformClick();
				Answer(button, asked);
			});
		}

		void Unblock()
		{
			// The answering timer is stopped first; the blocking file is then deleted before the
			// directory is recreated, since both cannot hold the same path.
			_answer.Dispose();
			File.Delete(_env.AppDir);
			Directory.CreateDirectory(_env.AppDir);
		}

		[Fact]
		public void FileInUseAsksAndAPlanSavedAtSessionEndGoesOnFromWhereItStopped()
		{
			string plan = WritePlan(_env.Server.HttpServer);
			// Abort answers the file-in-use question while a shutdown close is under way, which
			// the test expects to leave the plan saved.
			List<string> asked = BlockAndAnswer("Abort");
			using (MainUpdateInstallerForm form = Open(plan, true))
			{
				// Waits until at least one question was asked and the form has stopped running.
				CsuEnvironment.Pump(() => asked.Count > 0 && !Busy(form));
				Assert.Equal("A file being updated is currently in use.\n\n" + Path.Combine(_env.AppDir, "editor.txt"), asked[0]);
				Assert.Equal("Installation of the updates failed.", Status(form));
			}
			Assert.True(File.Exists(plan));
			// The saved plan records Download as its first file's last completed phase, so a later
			// run has only the steps after download left to do.
			Assert.Equal(UpdatePlanPhase.Download, UpdatePlansSerializer.LoadFromFile(plan).First.Value.FirstFile.Value.LastCompletedPhase);

			Unblock();
			// The session log is removed so the assertions below see only the resumed run.
			File.Delete(Path.Combine(CsuUtilities.DataDirectory, "Logs/Session.log"));
			using (Process installer = CsuEnvironment.Start("CsuInst.exe", "/d /p=\"" + plan + "\""))
			{
				CsuEnvironment.Pump(() => CsuEnvironment.SessionLog.Contains("Registry Set"));
				CsuEnvironment.Pump(() => { PressKey("Return"); return installer.WaitForExit(500); });
			}
			// No download entry in the fresh log shows that the resumed run skipped the download
			// phase.
			Assert.DoesNotContain("Download file:", CsuEnvironment.SessionLog);
			AssertInstalled();
			// The installer removed the plan file after finishing.
			Assert.False(File.Exists(plan));
		}

		[Fact]
		public void IgnoringAFileInUseNeedsARestartWhichTheButtonsOffer()
		{
			// Ignore skips the file in use, which leaves the updates needing a restart.
			List<string> asked = BlockAndAnswer("Ignore");
			// The parent of the system folder plus Wininit.ini; the finally block deletes it
			// whatever the outcome.
			string wininit = Path.Combine(Path.GetFullPath(Environment.GetFolderPath(Environment.SpecialFolder.System) + Path.DirectorySeparatorChar + ".."), "Wininit.ini");
			try
			{
				using (MainUpdateInstallerForm form = Open(WritePlan(_env.Server.HttpServer), false))
				{
					// Also stops waiting when Cancel has become Close, so a run that ends without
					// a restart fails the assertions below instead of hanging.
					CsuEnvironment.Pump(() => !Busy(form) && (((Button)CsuEnvironment.Get(form, "btnRestartNow")).Visible || ((Button)CsuEnvironment.Get(form, "btnCancel")).Text == "Close"));
					Assert.NotEmpty(asked);
					Assert.Equal("The system must be restarted for the updates to be completed.", Status(form));

					Button now = (Button)CsuEnvironment.Get(form, "btnRestartNow"), later = (Button)CsuEnvironment.Get(form, "btnRestartLater");
					Assert.True(later.Visible);
					// Both restart buttons must lie inside the client area; their bounds appear in
					// the failure message.
					Assert.True(form.ClientRectangle.Contains(now.Bounds) && form.ClientRectangle.Contains(later.Bounds), now.Bounds + " " + later.Bounds + " in " + form.ClientRectangle);
					string requests = Path.Combine(CsuEnvironment.BinDir, "restart-requests.txt");
					// Deleted first so that the file's existence after the click comes from this
					// click alone.
					File.Delete(requests);
					now.PerformClick();
					Assert.True(File.Exists(requests));
					// Restart Now disposes the form.
					Assert.True(form.IsDisposed);
				}
			}
			finally
			{
				File.Delete(wininit);
				Unblock();
			}
		}

		[Fact]
		public void CancelEndsACsuDownloadAndWithoutItTheDownloadInstallsWhole()
		{
			// A project of its own whose edition holds a large file, so that Cancel comes mid-download.
			string folder = Path.Combine(_env.Server.Root, "Big");
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "project.txt"), "");
			UpdateProjectEdition big = new UpdateProjectEdition { Title = "Big", ProjectName = "Big", VersionCheckType = VersionCheckType.Date, Date = UpdateServerFixture.EditionDate };
			big.Files.Add(UpdateServerFixture.MakeFile(folder, "big.bin", new string('x', 32 << 20), false));
			UpdateEditionSerializer.SaveToFile(big, Path.Combine(folder, "big.xml"));
			string plan = Path.GetTempFileName();
			_plans.Add(plan);
			UpdatePlansSerializer.SaveToFile(plan, new[] { new ApplicationUpdatePlan(_env.AppDir, "Big", big.Guid, "Big", _env.Server.TcpServer, 32 << 20) });

			using (Process installer = CsuEnvironment.Start("CsuInst.exe", "/p=\"" + plan + "\""))
			{
				// Return is sent only once the download has started, so it lands on Cancel
				// mid-transfer.
				CsuEnvironment.Pump(() => CsuEnvironment.SessionLog.Contains("Download file:"));
				// Return presses the window's Cancel button, and once the updates have stopped, Close.
				PressKey("Return");
				// A 10 s limit applies to this wait.
				CsuEnvironment.Pump(() => { PressKey("Return"); return installer.WaitForExit(500); }, 10000);
			}
			// A cancelled download leaves no partial big.bin in the application folder.
			Assert.False(File.Exists(Path.Combine(_env.AppDir, "big.bin")));

			// Without Cancel, the same download over csu:// installs whole.
			using (Process installer = CsuEnvironment.Start("CsuInst.exe", "/p=\"" + plan + "\""))
			{
				// The uncancelled run waits until a file install result is logged.
				CsuEnvironment.Pump(() => CsuEnvironment.SessionLog.Contains("Install file result:"));
				CsuEnvironment.Pump(() => { PressKey("Return"); return installer.WaitForExit(500); });
			}
			// Compared as a long against FileInfo.Length: the full 33,554,432 bytes must arrive.
			Assert.Equal(32L << 20, new FileInfo(Path.Combine(_env.AppDir, "big.bin")).Length);
		}

		[Fact]
		public void HidesToTheTrayAndComesBack()
		{
			// Resets with an installed date of 2030-01-01, later than the edition date of
			// 2025-06-01.
			_env.Reset(new DateTime(2030, 1, 1), _env.Server.HttpServer);
			using (MainUpdateInstallerForm form = Open(WritePlan(_env.Server.HttpServer), false))
			{
				// The private click handlers are invoked directly; hiding makes the form fully
				// transparent and shows the tray icon, and clicking the icon restores opacity 1.0
				// and hides it.
				CsuEnvironment.Call(form, "btnHide_Click", form, EventArgs.Empty);
				Assert.True(form.Opacity <= 0);
				Assert.True(((NotifyIcon)CsuEnvironment.Get(form, "notifyIcon")).Visible);
				CsuEnvironment.Call(form, "notifyIcon_Click", form, EventArgs.Empty);
				Assert.Equal(1.0, form.Opacity);
				Assert.False(((NotifyIcon)CsuEnvironment.Get(form, "notifyIcon")).Visible);
				// Waits for the installer to go idle before the using block disposes the form.
				CsuEnvironment.Pump(() => !Busy(form));
			}
		}
	}
}
