using System;
using System.Collections.Generic;
using System.IO;
using Brinotro.SoftwareUpdate.Model;
using Xunit;

namespace Brinotro.Tests
{
	/// <summary>
	/// 004's update model: an edition file and an application file read back as written.
	/// </summary>
	public class UpdateModelTests
	{
		[Fact]
		public void EditionAndApplicationFilesReadBack()
		{
			string dir = Path.Combine(Path.GetTempPath(), "model-" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(dir);
			try
			{
				UpdateProjectEdition edition = new UpdateProjectEdition { ProjectName = "Editor", Title = "Editor 2025", VersionCheckType = VersionCheckType.Date, Date = new DateTime(2025, 6, 1) };
				Guid earlier = Guid.NewGuid();
				edition.EditionsAvailableTo.Add(earlier);
				UpdateEditionSerializer.SaveToFile(edition, Path.Combine(dir, "edition.xml"));
				Assert.Equal(new object[] { earlier }, UpdateEditionSerializer.LoadFromFile(Path.Combine(dir, "edition.xml")).EditionsAvailableTo);

				// Dependencies on the same dated edition are one, whatever version they carry.
				HashSet<UpdateEditionDependency> dependencies = new HashSet<UpdateEditionDependency> { new UpdateEditionDependency(edition) };
				edition.Version = new Version(2, 0);
				Assert.False(dependencies.Add(new UpdateEditionDependency(edition)));

				// Without TargetDirectory the application is the file's own folder; a version
				// resource that does not parse counts as 0.0.
				File.WriteAllText(Path.Combine(dir, "editor.csu"), "<CSUProjectApplication ProjectName=\"Editor\"/>");
				ClientUpdateApplicationSettings application = ClientUpdateApplicationSettings.ReadFromFile(Path.Combine(dir, "editor.csu"));
				Assert.Equal(dir, application.TargetDirectory);
				UpdateServerFixture.WriteVersionedFile(Path.Combine(dir, "editor.dll"), "2.1 beta");
				Assert.Equal(new Version(), application.CurrentEditionVersion("editor.dll"));
			}
			finally
			{
				Directory.Delete(dir, true);
			}
		}
	}
}
