/*
 * Records a file's full path, whether it exists, its creation, write and access times and its
 * four-part file version, all read from the file system once, in the path-taking constructor. The
 * parameterless constructor and the property setters let a reader rebuild a record from saved
 * values without touching the disk. Equality through IEquatable compares only the path, ignoring
 * letter case.
 */
namespace Brinotro.Core.Applications
{
	using System;
	using System.Diagnostics;
	using System.IO;


	/// <summary>
	/// Contains information about a particular file.
	/// </summary>
	public class ApplicationFileInformation : IEquatable<ApplicationFileInformation>
	{
		// ======================================================================
		// Private variables.
		// ======================================================================
		private string _filename;
		private bool _fileExists;
		/// <summary>
		/// Stays 0.0, and the three times stay DateTime.MinValue, when the file is missing or the
		/// parameterless constructor is used.
		/// </summary>
		private Version _version = new Version();
		private DateTime _creationTime = DateTime.MinValue;
		private DateTime _modifiedTime = DateTime.MinValue;
		private DateTime _accessTime = DateTime.MinValue;



		// ======================================================================
		// Initialization.
		// ======================================================================
		public ApplicationFileInformation()
		{
		}

		public ApplicationFileInformation(string filename)
		{
			// The path is resolved to an absolute path, so Equals compares absolute paths; a
			// relative argument is resolved against the process's current directory at
			// construction time.
			this._filename = Path.GetFullPath(filename);
			_fileExists = File.Exists(_filename);

			if (_fileExists)
			{
				_creationTime = File.GetCreationTime(_filename);
				_modifiedTime = File.GetLastWriteTime(_filename);
				_accessTime = File.GetLastAccessTime(_filename);
				// Any failure while reading the version resource leaves the version at 0.0 instead
				// of failing the whole record.
				try
				{
					FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(_filename);
					_version = new Version(versionInfo.FileMajorPart, versionInfo.FileMinorPart, versionInfo.FileBuildPart, versionInfo.FilePrivatePart);
				}
				catch(Exception)
				{
					_version = new Version();
				}
			}
		}





		// ======================================================================
		// Properties.
		// ======================================================================
		public string Filename
		{
			get { return _filename; }
			set { _filename = value; }
		}

		public Version Version
		{
			get { return _version; }
			set { _version = value; }
		}

		public DateTime LastAccessTime
		{
			get { return _accessTime; }
			set { _accessTime = value; }
		}

		public DateTime LastModifiedTime
		{
			get { return _modifiedTime; }
			set { _modifiedTime = value; }
		}

		public DateTime CreationTime
		{
			get { return _creationTime; }
			set { _creationTime = value; }
		}

		public bool FileExists
		{
			get { return _fileExists; }
			set { _fileExists = value; }
		}




		/// <summary>
		/// Implemented explicitly, so it applies only when the object is seen as IEquatable, as
		/// List&lt;T&gt;.Contains does through the default equality comparer; two records whose
		/// paths differ only in case count as the same file.
		/// </summary>
		bool IEquatable<ApplicationFileInformation>.Equals(ApplicationFileInformation other)
		{
			return this._filename.Equals(other.Filename, StringComparison.OrdinalIgnoreCase);
		}
	}
}
