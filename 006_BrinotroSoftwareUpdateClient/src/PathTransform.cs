using System;
using System.IO;

namespace Brinotro.SoftwareUpdate.Client
{
	/// <summary>
	/// Resolves the paths an edition names against the application's root folder.
	/// </summary>
	public static class PathTransform
	{
		/// <summary>
		/// An empty path gives the root, a relative path is resolved against it, and registry
		/// paths (HKEY_...) and absolute paths stay as they are.
		/// </summary>
		public static string Transform(string path, string applicationRoot)
		{
			if (String.IsNullOrEmpty(path))
				return applicationRoot;
			if (path.StartsWith("HKEY_", StringComparison.OrdinalIgnoreCase) || Path.IsPathRooted(path))
				return path;
			return Path.Combine(applicationRoot, path);
		}
	}
}
