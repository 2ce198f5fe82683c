using System;
using System.IO;
using System.Text;

namespace Brinotro.Core.IO {
	/// <summary>
	/// Provides string-based path manipulation
	/// </summary>
	public class PathHelper {
		/// <summary>
		/// Converts a given full path to a relative path
		/// </summary>
		/// <param name="absolutePath">The path to convert to a relative path</param>
		/// <param name="relativeToPath">The path the absolute path should be relative to</param>
		public static string FullPathToRelativePath(string absolutePath, string relativeToPath) {
			return FullPathToRelativePath(absolutePath, relativeToPath, false);
		}

		/// <summary>
		/// Converts a given full path to a relative path
		/// </summary>
		/// <param name="absolutePath">The path to convert to a relative path</param>
		/// <param name="relativeToPath">The path the absolute path should be relative to</param>
		/// <param name="caseSensitive">A value indicating whether the method should use a case-sensitive comparison</param>
		public static string FullPathToRelativePath(string absolutePath, string relativeToPath, bool caseSensitive) {
			// Both arguments are treated as file paths: only their directory parts are compared,
			// and absolutePath's file name is added back at the end.
			string fileName = Path.GetFileName(absolutePath);

			absolutePath = Path.GetDirectoryName(absolutePath);
			relativeToPath = Path.GetDirectoryName(relativeToPath);

			string absRoot = Path.GetPathRoot(absolutePath);
			string relRoot = Path.GetPathRoot(relativeToPath);

			// can not convert if they aren't on the same root
			if (absRoot != relRoot)
				return absolutePath + @"\" + fileName;

			string relPath = relativeToPath.StartsWith(relRoot) ? relativeToPath.Substring(relRoot.Length) : relativeToPath;
			string absPath = absolutePath.StartsWith(absRoot) ? absolutePath.Substring(absRoot.Length) : absolutePath;

			char[] sep = "\\/".ToCharArray();
			string[] relParts = relPath.Split(sep);
			string[] absParts = absPath.Split(sep);

			int commonCount = 0;

			// compare to see how many are equal in return
			for (int i = 0; i < relParts.Length; i++) {
				// Parts are compared one by one from the root until they first differ, ignoring
				// case unless caseSensitive is set.
				if (absParts.Length <= i)
					break;

				// not equal to match
				if (string.Compare(relParts[i], absParts[i], caseSensitive ? StringComparison.Ordinal : StringComparison.OrdinalIgnoreCase) != 0)
					break;

				commonCount++;
			}

			// Here the target directory is an ancestor of the base, or the same directory. With
			// the same directory, the result is just the file name, or ".\" if there is none.
			if (commonCount >= absParts.Length) {
				if (commonCount == relParts.Length)
					return fileName != "" ? fileName : @".\";

				StringBuilder ret = new StringBuilder();

				// One "..\" is added for each base part below the shared prefix. For example,
				// target C:\a\f.txt and base C:\a\b\c\x give "..\..\f.txt".
				for (int relIndex = 0; relIndex < relParts.Length - commonCount; relIndex++)
					ret.Append(@"..\");

				ret.Append(fileName);

				return ret.ToString();
			} else {
				StringBuilder ret = new StringBuilder();

				// Climbs out of the base's extra parts, then goes down the target's remaining
				// parts. For example, target C:\a\x\f.txt and base C:\a\b\y give "..\x\f.txt".
				if (commonCount < relParts.Length) {
					for (int relIndex = commonCount; relIndex < relParts.Length; relIndex++)
						ret.Append(@"..\");

					for (int absIndex = commonCount; absIndex < absParts.Length; absIndex++) {
						ret.Append(absParts[absIndex]);
						ret.Append(@"\");
					}
				} else {
					for (int absIndex = commonCount; absIndex < absParts.Length; absIndex++) {
						ret.Append(absParts[absIndex]);
						ret.Append(@"\");
					}
				}

				ret.Append(fileName);

				return ret.ToString();
			}
		}

		/// <summary>
		/// Determines whether or not the specified path is relative
		/// </summary>
		/// <param name="path">The path to check for relativity</param>
		/// <returns>true, if the specified path is relative. false if otherwise.</returns>
		/// <remarks>The method true for any paths that start with "." or do not contain a path root.
		/// Paths that began with ".\", "..\\..\\", or "\" are all considered to be relative paths.</remarks>
		public static bool IsRelativePath(string path) {
			// A rooted path such as "\x" still has the root "\", so it counts as not relative
			// despite the remarks above.
			return path.StartsWith(".") || Path.GetPathRoot(path) == "";
		}

		/// <summary>
		/// Converts the specified relative path into an absolute file system path
		/// </summary>
		/// <param name="relativePath">The relative path to convert into an absolute path</param>
		/// <param name="relativeToPath">The base path to use when resolving the relative path</param>
		/// <returns>An absolute path based on the given relative path and its base path</returns>
		public static string RelativePathToFullPath(string relativePath, string relativeToPath) {
			if (!IsRelativePath(relativePath))
				return relativePath;

			// Adds the separator so that "C:\dir" + "f" becomes "C:\dir\f" rather than "C:\dirf".
			if (!relativeToPath.EndsWith("\\"))
				relativeToPath += "\\";

			return Path.GetFullPath(relativeToPath + relativePath);
		}
	}
}
