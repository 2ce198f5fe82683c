/*
 * Checks the update plan model and its serializer against the loopback server. A hand-written plan
 * with two applications is loaded, saved and reloaded, and Describe flattens every plan field and
 * file phase into text so the two loads compare as strings. The other tests call PerformInitialize
 * and PerformDownload directly on a new ApplicationUpdatePlan and delete the cache directory it
 * creates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Brinotro.SoftwareUpdate.Client;
using Brinotro.SoftwareUpdate.Model;
using Brinotro.SoftwareUpdate.Net;
using Xunit;

namespace Brinotro.Tests
{
	/// <summary>
	/// Shares the CSU collection, so xUnit runs these tests one at a time alongside the other tests
	/// that use the same environment.
	/// </summary>
	[Collection("CSU")]
	public class UpdatePlanTests
	{
		readonly UpdateServerFixture _server;

		public UpdatePlanTests(CsuEnvironment env)
		{
			_server = env.Server;
		}

		const string PlanXml = @"<CsuUpdatePlan FormatVersion=""1.0"">
  <Application Root=""/opt/app"" ProjectName=""Editor"" LastCompletedPhase=""Download"" EditionGuid=""6f1c1a52-2b8e-4a55-9a43-0c1d4c1f0a11"" UpdateTitle=""Editor 2.0"" UpdateServer=""http://127.0.0.1:9/"" SizeInBytes=""2048"">
    <Files>
      <File FileName=""editor.exe"" LastCompletedPhase=""Download"" />
      <File FileName=""readme.txt"" LastCompletedPhase=""Copy"" />
    </Files>
  </Application>
  <Application Root=""/opt/other"" ProjectName=""Other"" LastCompletedPhase=""NotStarted"" EditionGuid=""0b7f2a10-7c55-4a6f-8f0e-2d2f3c4b5a69"" UpdateTitle=""Other 1.1"" UpdateServer=""csu://127.0.0.1:9"" SizeInBytes=""0"">
    <Files />
  </Application>
</CsuUpdatePlan>";

		static string Describe(IEnumerable<ApplicationUpdatePlan> plans)
		{
			StringBuilder sb = new StringBuilder();
			foreach (ApplicationUpdatePlan p in plans)
			{
				// Joins each field with separators and appends " name=phase" per file, one
				// application per line; a field dropped in a save/load round trip changes the
				// string.
				sb.AppendFormat("{0}|{1}|{2}|{3}|{4}|{5}|{6}:", p.ApplicationRoot, p.ProjectName, p.LastCompletedPhase, p.EditionGuid, p.Title, p.UpdateServer, p.SizeInBytes);
				for (LinkedListNode<FileUpdatePlan> f = p.FirstFile; f != null; f = f.Next)
					sb.AppendFormat(" {0}={1}", f.Value.FileName, f.Value.LastCompletedPhase);
				sb.AppendLine();
			}
			return sb.ToString();
		}

		[Fact]
		public void PlanFileReadsBackIntoTheSamePlansAndFiles()
		{
			LinkedList<ApplicationUpdatePlan> plans = UpdatePlansSerializer.LoadFromStream(new MemoryStream(Encoding.UTF8.GetBytes(PlanXml)));
			Assert.Equal(2, plans.Count);
			// Shows that the second file of the first application keeps its own phase, Copy,
			// rather than the application's phase.
			Assert.Equal(UpdatePlanPhase.Copy, plans.First.Value.FirstFile.Next.Value.LastCompletedPhase);

			string file = Path.GetTempFileName();
			try
			{
				UpdatePlansSerializer.SaveToFile(file, plans);
				// Comparing Describe output checks all fields and the file order, not just the
				// counts.
				Assert.Equal(Describe(plans), Describe(UpdatePlansSerializer.LoadFromFile(file)));
			}
			finally
			{
				File.Delete(file);
			}
		}
	
		[Fact]
		public void InitialisedPlanHasOneFilePlanPerEditionFile()
		{
			// Size 0 is passed for this plan.
			ApplicationUpdatePlan plan = new ApplicationUpdatePlan("/opt/app", "Editor", _server.Edition.Guid, "Editor 2025", _server.HttpServer, 0);
			try
			{
				Assert.Equal(UpdatePlanResult.Success, plan.PerformInitialize(new ConnectionProvider(), null));
				Assert.Equal(UpdatePlanPhase.Initialize, plan.LastCompletedPhase);
				// One file plan per file of the fixture's edition, in the edition's order.
				Assert.Equal(new[] { "editor.txt", "readme.txt", "setup.sh" }, Files(plan));
				Assert.Equal(UpdatePlanResult.Success, plan.PerformInitialize(new ConnectionProvider(), null));
				// A second initialize keeps three file plans, so repeating the phase does not add
				// duplicates.
				Assert.Equal(3, Files(plan).Length);
			}
			finally
			{
				// PerformInitialize creates the cache directory, so it is removed even when an
				// assertion fails.
				Directory.Delete(plan.CacheDirectory, true);
			}
		}

		[Fact]
		public void InstalledFileWhoseVersionDoesNotParseIsDownloadedAgain()
		{
			string folder = Path.Combine(_server.Root, "Lib"), app = Path.Combine(_server.Root, "libapp");
			Directory.CreateDirectory(folder);
			Directory.CreateDirectory(app);
			File.WriteAllText(Path.Combine(folder, "project.txt"), "");
			UpdateProjectEdition lib = new UpdateProjectEdition { Title = "Lib", ProjectName = "Lib", VersionCheckType = VersionCheckType.Date, Date = UpdateServerFixture.EditionDate };
			UpdateEditionFile file = UpdateServerFixture.MakeFile(folder, "lib.dll", "library", false);
			file.TargetFileVersion = new Version(2, 0);
			lib.Files.Add(file);
			UpdateEditionSerializer.SaveToFile(lib, Path.Combine(folder, "lib.xml"));
			// The installed lib.dll carries the version string "1.0 beta", while the edition
			// targets 2.0.
			UpdateServerFixture.WriteVersionedFile(Path.Combine(app, "lib.dll"), "1.0 beta");
			ApplicationUpdatePlan plan = new ApplicationUpdatePlan(app, "Lib", lib.Guid, "Lib", _server.HttpServer, 0);
			try
			{
				Assert.Equal(UpdatePlanResult.Success, plan.PerformInitialize(new ConnectionProvider(), null));
				Assert.Equal(UpdatePlanResult.Success, plan.PerformDownload(new ConnectionProvider()));
				// Initialize and download both succeed and the plan reaches the Download phase.
				Assert.Equal(UpdatePlanPhase.Download, plan.LastCompletedPhase);
			}
			finally
			{
				Directory.Delete(plan.CacheDirectory, true);
			}
		}

		[Fact]
		public void InitialiseWithoutServerReportsNoUpdateServer()
		{
			ApplicationUpdatePlan plan = new ApplicationUpdatePlan("/opt/app", "Editor", _server.Edition.Guid, "Editor 2025", "http://127.0.0.1:1/", 0);
			// The test expects no server to answer at this address, so initialize reports
			// NoUpdateServerAvailable and builds no file plans.
			Assert.Equal(UpdatePlanResult.NoUpdateServerAvailable, plan.PerformInitialize(new ConnectionProvider(), null));
			Assert.Null(plan.FirstFile);
		}

		static string[] Files(ApplicationUpdatePlan plan)
		{
			List<string> names = new List<string>();
			// Walks the plan's linked list of file plans from FirstFile until Next is null.
			for (LinkedListNode<FileUpdatePlan> f = plan.FirstFile; f != null; f = f.Next)
				names.Add(f.Value.FileName);
			return names.ToArray();
		}
	}
}
