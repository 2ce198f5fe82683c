using System;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using Brinotro.SoftwareUpdate.Model;

namespace Brinotro.Tests
{
	/// <summary>
	/// A folder of update projects served by stubs/CsuServer on loopback: project "Editor" with one
	/// edition (by date) that needs no licence code, holding a gzip file, a plain file and a
	/// registry setting, and a second edition that requires the code of the licence the tests hold.
	/// </summary>
	public class UpdateServerFixture : IDisposable
	{
		/// <summary>
		/// A GUID in "N" format is 32 hex digits without dashes, giving each fixture its own root
		/// folder.
		/// </summary>
		public readonly string Root = Path.Combine(Path.GetTempPath(), "csu-" + Guid.NewGuid().ToString("N"));
		public readonly string HttpServer, TcpServer;
		public readonly UpdateProjectEdition Edition = new UpdateProjectEdition(), LicensedEdition = new UpdateProjectEdition();
		public static readonly DateTime InstalledDate = new DateTime(2024, 1, 1), EditionDate = new DateTime(2025, 6, 1);
		public const string Text = "new editor text\n", Readme = "read me\n";

		public UpdateServerFixture()
		{
			string project = Path.Combine(Root, "Editor");
			Directory.CreateDirectory(project);
			File.WriteAllText(Path.Combine(project, "project.txt"), "LicenseCodes=BRX100\nItem=0|editor.txt|1\n");

			Edition.Title = "Editor 2025";
			Edition.ProjectName = "Editor";
			Edition.VersionCheckType = VersionCheckType.Date;
			Edition.Date = EditionDate;
			Edition.Files.Add(MakeFile(project, "editor.txt", Text, true));
			Edition.Files.Add(MakeFile(project, "readme.txt", Readme, false));
			// The edition runs a setup script once it is installed.
			UpdateEditionFile setup = MakeFile(project, "setup.sh", "echo ran > \"$(dirname \"$0\")/setup-ran.txt\"\n", false);
			// After download, /bin/sh runs setup.sh, which writes setup-ran.txt next to itself;
			// AssertInstalled checks for that file.
			setup.ExecuteAfterDownload = true;
			setup.ExecuteFileName = "/bin/sh";
			setup.ExecuteCommandLineArgs = "setup.sh";
			Edition.Files.Add(setup);
			// The key path holds the edition's GUID, and AssertInstalled reads it back and then
			// deletes the parent key.
			Edition.Registry.Add(new RegistryValueSettings { Hive = Brinotro.SoftwareUpdate.Model.RegistryHive.CurrentUser, Action = RegistryAction.Set, KeyPath = @"Software\BrinotroTests\" + Edition.Guid, Name = "Installed", ValueType = RegistryValueType.String, Value = "2025" });
			UpdateEditionSerializer.SaveToFile(Edition, Path.Combine(project, "edition1.xml"));

			LicensedEdition.Title = "Editor Pro";
			LicensedEdition.ProjectName = "Editor";
			LicensedEdition.VersionCheckType = VersionCheckType.Date;
			// Dated one day after the first edition, on 2025-06-02.
			LicensedEdition.Date = EditionDate.AddDays(1);
			LicensedEdition.RequiredLicenseCodes = "BRX100";
			UpdateEditionSerializer.SaveToFile(LicensedEdition, Path.Combine(project, "edition2.xml"));

			// Both ports are chosen before either server starts, and the URLs are built from them
			// afterwards.
			int httpPort = FreePort(), tcpPort = FreePort();
			CsuServer.Program server = new CsuServer.Program(Root);
			server.StartHttp(httpPort);
			server.StartTcp(tcpPort);
			HttpServer = "http://127.0.0.1:" + httpPort + "/";
			TcpServer = "csu://127.0.0.1:" + tcpPort;
		}

		internal static UpdateEditionFile MakeFile(string folder, string name, string text, bool gzip)
		{
			byte[] data = Encoding.UTF8.GetBytes(text);
			UpdateEditionFile file = new UpdateEditionFile();
			file.FileName = name;
			file.TargetDirectory = "";
			// A gzip file's source is stored as name + ".gz", while the target name stays
			// unchanged.
			file.SourceFileName = gzip ? name + ".gz" : name;
			file.CompressionMethod = gzip ? UpdateFileCompressionMethod.GZip : UpdateFileCompressionMethod.None;
			// Both hashes cover the uncompressed bytes, so they match the installed file and not
			// the stored source.
			file.UncompressedSha1Hash = Hex(new SHA1CryptoServiceProvider().ComputeHash(data));
			file.UncompressedMd5Hash = Hex(new MD5CryptoServiceProvider().ComputeHash(data));
			file.TargetFileModifiedDate = EditionDate;
			file.SourceFileModifiedDate = file.SourceFileCreationDate = file.SourceFileAccessDate = EditionDate;
			file.TargetFileCreationDate = file.TargetFileAccessDate = EditionDate;
			// When gzip is set, the GZipStream wraps the file stream; disposing it writes the gzip
			// trailer and closes the file before its length is read below.
			using (FileStream stream = File.Create(Path.Combine(folder, file.SourceFileName)))
			using (Stream output = gzip ? (Stream)new GZipStream(stream, CompressionMode.Compress) : stream)
				output.Write(data, 0, data.Length);
			// The size on disk, which for gzip is the compressed length.
			file.SourceFileSize = new FileInfo(Path.Combine(folder, file.SourceFileName)).Length;
			return file;
		}

		/// <summary>
		/// Writes a library whose version resource holds the given file version string.
		/// </summary>
		internal static void WriteVersionedFile(string path, string fileVersion)
		{
			// The dynamic assembly is saved into the target's folder under a unique name.
			System.Reflection.Emit.AssemblyBuilder assembly = AppDomain.CurrentDomain.DefineDynamicAssembly(
				new System.Reflection.AssemblyName("v" + Guid.NewGuid().ToString("N")), System.Reflection.Emit.AssemblyBuilderAccess.Save, Path.GetDirectoryName(path));
			assembly.SetCustomAttribute(new System.Reflection.Emit.CustomAttributeBuilder(typeof(System.Reflection.AssemblyFileVersionAttribute).GetConstructor(new[] { typeof(string) }), new object[] { fileVersion }));
			// Builds the Win32 version resource from the assembly's attributes, including the raw
			// file version string set just above.
			assembly.DefineVersionInfoResource();
			// The module file has the same name as the assembly file, so Save writes a single file
			// at the given path.
			assembly.DefineDynamicModule(Path.GetFileName(path), Path.GetFileName(path));
			assembly.Save(Path.GetFileName(path));
		}

		static string Hex(byte[] bytes)
		{
			// BitConverter yields "AB-01"; with the dashes removed and lowercased, that becomes
			// "ab01".
			return BitConverter.ToString(bytes).Replace("-", "").ToLowerInvariant();
		}

		internal static int FreePort()
		{
			// Binding to port 0 takes a free port, which is read back and then released for the
			// caller to use.
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		public void Dispose()
		{
			Directory.Delete(Root, true);
		}
	}
}
