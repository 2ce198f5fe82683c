using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Brinotro.SoftwareUpdate;
using Brinotro.SoftwareUpdate.Client;
using Xunit;

namespace Brinotro.Tests
{
	[CollectionDefinition("CSU")]
	public class CsuCollection : ICollectionFixture<CsuEnvironment> { }

	/// <summary>
	/// The update server stand-in with project "Editor", an installed application with an old
	/// editor.txt, a discovery folder naming it, the project's settings and a licence in the
	/// licence manager stand-in's store. Everything it writes under CommonApplicationData is removed
	/// at the end.
	/// </summary>
	public class CsuEnvironment : IDisposable
	{
		public readonly UpdateServerFixture Server = new UpdateServerFixture();
		public readonly string AppDir, DiscoveryDir;
		public static readonly string LicenceFile = "/usr/share/Brinotro/Licensing/BRX100/T-0001.lic";
		public static readonly string BinDir = Path.GetDirectoryName(typeof(CsuEnvironment).Assembly.Location);

		public CsuEnvironment()
		{
			AppDir = Path.Combine(Server.Root, "app");
			DiscoveryDir = Path.Combine(Server.Root, "discovery");
			Directory.CreateDirectory(DiscoveryDir);
			File.WriteAllText(Path.Combine(DiscoveryDir, "editor.csu"), "<CSUProjectApplication ProjectName=\"Editor\" TargetDirectory=\"" + AppDir + "\"/>");
			Directory.CreateDirectory(Path.GetDirectoryName(LicenceFile));
			File.WriteAllText(LicenceFile, "ProductName=Brinotro Editor\nCustomerName=Ann Lee\nCustomerEmail=ann@example.com\nLicenseDate=2026-03-04\n");
			Reset(UpdateServerFixture.InstalledDate, Server.HttpServer);
		}

		/// <summary>
		/// Starts from a fresh CSU folder, with editor.txt dated as given and the project served
		/// from the given server.
		/// </summary>
		public void Reset(DateTime installedDate, string server)
		{
			Directory.CreateDirectory(Path.Combine(CsuUtilities.DataDirectory, "Logs"));
			foreach (string entry in Directory.GetFileSystemEntries(CsuUtilities.DataDirectory))
			{
				if (Directory.Exists(entry) && Path.GetFileName(entry) != "Logs")
					Directory.Delete(entry, true);
				else if (File.Exists(entry))
					File.Delete(entry);
			}
			foreach (string log in Directory.GetFiles(Path.Combine(CsuUtilities.DataDirectory, "Logs")))
				File.Delete(log);
			Directory.CreateDirectory(Path.Combine(CsuUtilities.DataDirectory, "Projects"));
			File.WriteAllText(Path.Combine(CsuUtilities.DataDirectory, "Projects/Editor-UpdateSettings.xml"),
				"<CSUUpdateProjectSettings FileFormat=\"1.0\" ProjectName=\"Editor\" UpdateServer=\"" + server + "\" EditionFile=\"\"/>");
			if (File.Exists(AppDir))
				File.Delete(AppDir);
			if (Directory.Exists(AppDir))
				Directory.Delete(AppDir, true);
			Directory.CreateDirectory(AppDir);
			File.WriteAllText(Path.Combine(AppDir, "editor.txt"), "old editor text\n");
			File.SetLastWriteTime(Path.Combine(AppDir, "editor.txt"), installedDate);
			if (File.Exists(ApplicationSettings.DefaultSettingsFile))
				File.Delete(ApplicationSettings.DefaultSettingsFile);
		}

		public static string SessionLog
		{
			get
			{
				string file = Path.Combine(CsuUtilities.DataDirectory, "Logs/Session.log");
				return File.Exists(file) ? File.ReadAllText(file) : "";
			}
		}

		/// <summary>
		/// Runs a program of the build under Mono and Xvfb's display, as a user starts it.
		/// </summary>
		public static Process Start(string exe, string args)
		{
			ProcessStartInfo info = new ProcessStartInfo("mono", "\"" + Path.Combine(BinDir, exe) + "\" " + args);
			info.UseShellExecute = false;
			return Process.Start(info);
		}

		/// <summary>
		/// Runs xdotool on Xvfb's display, as a user's keys and mouse, and waits for it.
		/// </summary>
		public static void Xdotool(string args)
		{
			using (Process p = Process.Start(new ProcessStartInfo("xdotool", args) { UseShellExecute = false }))
				p.WaitForExit(10000);
		}

		/// <summary>
		/// Pumps this thread's messages until the condition holds.
		/// </summary>
		public static void Pump(Func<bool> until, int timeoutMs = 30000)
		{
			Stopwatch watch = Stopwatch.StartNew();
			while (!until())
			{
				Assert.True(watch.ElapsedMilliseconds < timeoutMs, "timed out");
				Application.DoEvents();
				Thread.Sleep(20);
			}
		}

		/// <summary>
		/// Runs the action on the first open form of the type once it shows, from a timer, so a
		/// modal dialog can be driven and closed.
		/// </summary>
		public static void WhenShown<T>(Action<T> action) where T : Form
		{
			WhenShown(f => f is T, f => action((T)f));
		}

		/// <summary>
		/// The same for a form of a type the tests cannot name, such as Windows Forms' own message
		/// box, matched by its type name. Disposing the timer returned stops the wait.
		/// </summary>
		public static System.Windows.Forms.Timer WhenShown(string typeName, Action<Form> action)
		{
			return WhenShown(f => f.GetType().Name == typeName, action);
		}

		private static System.Windows.Forms.Timer WhenShown(Func<Form, bool> match, Action<Form> action)
		{
			System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 50 };
			timer.Tick += delegate
			{
				foreach (Form f in Application.OpenForms)
				{
					if (match(f) && f.Visible)
					{
						timer.Dispose();
						action(f);
						return;
					}
				}
			};
			timer.Start();
			return timer;
		}

		public static object Get(object target, string name)
		{
			Type type = target as Type ?? target.GetType();
			return type.GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).GetValue(target is Type ? null : target);
		}

		public static object Call(object target, string name, params object[] args)
		{
			Type type = target as Type ?? target.GetType();
			return type.GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Static | BindingFlags.Instance).Invoke(target is Type ? null : target, args);
		}

		public void Dispose()
		{
			Server.Dispose();
			File.Delete(LicenceFile);
			if (Directory.Exists(CsuUtilities.DataDirectory))
				Directory.Delete(CsuUtilities.DataDirectory, true);
			if (File.Exists(ApplicationSettings.DefaultSettingsFile))
				File.Delete(ApplicationSettings.DefaultSettingsFile);
		}
	}
}
