/*
 * Holds the settings for one file in an update edition. These cover where the file goes, how it is
 * compressed, hashes of its compressed and uncompressed forms, whether and how to run it after
 * download, and size, version and timestamps recorded for a target and a source file. Every member
 * is a plain property with no validation or logic, so keeping related fields consistent, such as
 * the compression method and the compressed hashes, is up to callers. UpdateProjectEdition keeps a
 * list of these and sums their SourceFileSize to report its total size.
 */
using System;

namespace Brinotro.SoftwareUpdate.Model
{
    public class UpdateEditionFile
	{
		private string _fileName;
		public string FileName
		{
			get { return _fileName; }
			set { _fileName = value; }
		}

		private string _targetDirectory;
		public string TargetDirectory
		{
			get { return _targetDirectory; }
			set { _targetDirectory = value; }
		}

		/// <summary>
		/// Unless set, this is None, the enum's first member.
		/// </summary>
		private UpdateFileCompressionMethod _compressionMethod;
		public UpdateFileCompressionMethod CompressionMethod
		{
			get { return _compressionMethod; }
			set { _compressionMethod = value; }
		}

		/// <summary>
		/// Hashes are kept as strings; this class neither computes nor checks them.
		/// </summary>
		private string _uncompressedSha1Hash;
		public string UncompressedSha1Hash
		{
			get { return _uncompressedSha1Hash; }
			set { _uncompressedSha1Hash = value; }
		}

		private string _compressedSha1Hash;
		public string CompressedSha1Hash
		{
			get { return _compressedSha1Hash; }
			set { _compressedSha1Hash = value; }
		}

		private string _uncompressedMd5Hash;
		public string UncompressedMd5Hash
		{
			get { return _uncompressedMd5Hash; }
			set { _uncompressedMd5Hash = value; }
		}

		private string _compressedMd5Hash;
		public string CompressedMd5Hash
		{
			get { return _compressedMd5Hash; }
			set { _compressedMd5Hash = value; }
		}

		private bool _executeAfterDownload = false;
		public bool ExecuteAfterDownload
		{
			get { return _executeAfterDownload; }
			set { _executeAfterDownload = value; }
		}
		/// <summary>
		/// Exit codes are held as one unparsed string and start empty, while ExecuteFileName and
		/// ExecuteCommandLineArgs start null.
		/// </summary>
		private string _executeSuccessCodes = "";
		public string ExecuteSuccessCodes
		{
			get { return _executeSuccessCodes; }
			set { _executeSuccessCodes = value; }
		}
		private string _executeRebootCodes = "";
		public string ExecuteRebootCodes
		{
			get { return _executeRebootCodes; }
			set { _executeRebootCodes = value; }
		}

		private string _executeFileName;
		public string ExecuteFileName
		{
			get { return _executeFileName; }
			set { _executeFileName = value; }
		}

		private string _executeCommandLineArgs;
		public string ExecuteCommandLineArgs
		{
			get { return _executeCommandLineArgs; }
			set { _executeCommandLineArgs = value; }
		}

		private bool _deleteAfterExecution;
		public bool DeleteAfterExecution
		{
			get { return _deleteAfterExecution; }
			set { _deleteAfterExecution = value; }
		}

		private bool _registerComComponents;
		public bool RegisterComComponents
		{
			get { return _registerComComponents; }
			set { _registerComComponents = value; }
		}

		/// <summary>
		/// Stays null until assigned, since Version is a reference type.
		/// </summary>
		private Version _targetFileVersion;
		public Version TargetFileVersion
		{
			get { return _targetFileVersion; }
			set { _targetFileVersion = value; }
		}

		private long _targetFileSize;
		public long TargetFileSize
		{
			get { return _targetFileSize; }
			set { _targetFileSize = value; }
		}

		/// <summary>
		/// DateTime fields start at DateTime.MinValue until assigned.
		/// </summary>
		private DateTime _targetFileCreationDate;
		public DateTime TargetFileCreationDate
		{
			get { return _targetFileCreationDate; }
			set { _targetFileCreationDate = value; }
		}

		private DateTime _targetFileModifiedDate;
		public DateTime TargetFileModifiedDate
		{
			get { return _targetFileModifiedDate; }
			set { _targetFileModifiedDate = value; }
		}

		private DateTime _targetFileAccessDate;
		public DateTime TargetFileAccessDate
		{
			get { return _targetFileAccessDate; }
			set { _targetFileAccessDate = value; }
		}

		private string _sourceFileName;
		public string SourceFileName
		{
			get { return _sourceFileName; }
			set { _sourceFileName = value; }
		}

		/// <summary>
		/// UpdateProjectEdition.SizeInBytes adds up this size, not TargetFileSize.
		/// </summary>
		private long _sourceFileSize;
		public long SourceFileSize
		{
			get { return _sourceFileSize; }
			set { _sourceFileSize = value; }
		}

		private DateTime _sourceFileCreationDate;
		public DateTime SourceFileCreationDate
		{
			get { return _sourceFileCreationDate; }
			set { _sourceFileCreationDate = value; }
		}

		private DateTime _sourceFileModifiedDate;
		public DateTime SourceFileModifiedDate
		{
			get { return _sourceFileModifiedDate; }
			set { _sourceFileModifiedDate = value; }
		}

		private DateTime _sourceFileAccessDate;
		public DateTime SourceFileAccessDate
		{
			get { return _sourceFileAccessDate; }
			set { _sourceFileAccessDate = value; }
		}

		/// <summary>
		/// Auto-properties that stay false and null until set.
		/// </summary>
		public bool IncludeIfExisting
		{
			get;
			set;
		}

		public string IncludeIfExistingFileName
		{
			get;
			set;
		}
	}
}
