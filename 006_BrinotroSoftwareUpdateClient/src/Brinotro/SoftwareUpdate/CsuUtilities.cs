using System;
using System.IO;

namespace Brinotro.SoftwareUpdate
{
	/// <summary>
	/// Helpers shared by the update checker and the installer.
	/// </summary>
	public static class CsuUtilities
	{
		/// <summary>
		/// The CSU data folder, which holds Developer.ini and the other CSU files.
		/// </summary>
		public static string DataDirectory
		{
			get { return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "Brinotro" + Path.DirectorySeparatorChar + "CSU"); }
		}

		/// <summary>
		/// Returns the server to use for a project's update server. ServerOverrides.ini beside
		/// Developer.ini may name another for it, one "server=override" line each.
		/// </summary>
		public static string FindOverriddenServer(string updateServer)
		{
			string overrideFile = Path.Combine(DataDirectory, "ServerOverrides.ini");
			if (File.Exists(overrideFile))
			{
				foreach (string line in File.ReadAllLines(overrideFile))
				{
					int equalsIdx = line.IndexOf('=');
					if (equalsIdx > 0 && line.Substring(0, equalsIdx).Trim().Equals(updateServer, StringComparison.OrdinalIgnoreCase))
						return line.Substring(equalsIdx + 1).Trim();
				}
			}
			return updateServer;
		}
	}
}
