/*
 * Updates one file belonging to an owning application update plan: it decides whether the file is
 * needed, gets a verified copy into a local cache, and installs it, then optionally registers its
 * COM components, runs it and deletes it. PerformDownload must move _lastCompletedPhase to
 * Download before PerformInstall will act. PerformInstall then walks the later phases in order,
 * falling from one switch case into the next, so a plan restored from XML with a later phase
 * resumes where it stopped. Progress, errors, in-use files, process start and exit, and
 * cancellation are raised as events, and the Invoke helpers turn a handler's Cancel or Result into
 * a return value. The edition file entry is looked up by name from the owner plan and cached, and
 * the started process is kept in a field so a later install call or a restored plan can wait on
 * it.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Windows.Forms;
using System.Security;
using System.Runtime.InteropServices;
using System.Text;
using System.Diagnostics;
using System.Security.Cryptography;
using System.IO.Compression;
using System.ComponentModel;
using Brinotro.SoftwareUpdate.Model;
using Brinotro.SoftwareUpdate.Net;
using Microsoft.Win32;

namespace Brinotro.SoftwareUpdate.Client
{
	public class FileUpdatePlan
	{
		[Flags]
		private enum MoveFileFlags
		{
			MOVEFILE_REPLACE_EXISTING = 1,
			MOVEFILE_COPY_ALLOWED = 2,
			MOVEFILE_DELAY_UNTIL_REBOOT = 4,
			MOVEFILE_WRITE_THROUGH = 8,
			MOVEFILE_CREATE_HARDLINK = 16,
			MOVEFILE_FAIL_IF_NOT_TRACKABLE = 32
		}

		/// <summary>
		/// Supplies the edition, server, project, cache directory, application root and logging
		/// that every phase uses.
		/// </summary>
		private ApplicationUpdatePlan _ownerPlan;
		private string _fileName;
		/// <summary>
		/// Only PerformDownload, PerformInstall, Reset, SetLastCompletedPhase and CreateFromXml
		/// change this value, and PerformInstall's switch uses it to decide where to resume.
		/// </summary>
		private UpdatePlanPhase _lastCompletedPhase = UpdatePlanPhase.NotStarted;
		private UpdateEditionFile _editionFile;
		/// <summary>
		/// Set by BeginExecuteFile or SetProcessId, and null when nothing has been started or the
		/// start failed.
		/// </summary>
		private Process _process;

		public FileUpdatePlan(ApplicationUpdatePlan ownerPlan, string fileName)
		{
			_ownerPlan = ownerPlan;
			_fileName = fileName;
		}

		public string FileName
		{
			get { return _fileName; }
		}

		public UpdatePlanPhase LastCompletedPhase
		{
			get { return _lastCompletedPhase; }
		}

		public int ProcessId
		{
			get
			{
				if (_process != null)
					return _process.Id;
				// int.MinValue stands for "no process", because no real process id is negative.
				return int.MinValue;
			}
		}

		internal void SetProcessId(int processId)
		{
			// Only positive ids are looked up. A lookup that throws, for example because the
			// process is no longer running, leaves _process as it was.
			if (processId > 0)
			{
				try
				{
					_process = Process.GetProcessById(processId);
				}
				catch
				{
				}
			}
		}

		internal void SetLastCompletedPhase(UpdatePlanPhase phase)
		{
			_lastCompletedPhase = phase;
		}

		public Brinotro.SoftwareUpdate.Model.UpdateEditionFile EditionFile
		{
			get
			{
				// The first access scans the owner's edition files for an exact, case-sensitive
				// name match and keeps it. When nothing matches, null is returned and is not
				// cached, so the next access scans again.
				if (_editionFile == null)
				{
					foreach (Brinotro.SoftwareUpdate.Model.UpdateEditionFile e in _ownerPlan.UpdateEdition.Files)
					{
						if (e.FileName == _fileName)
						{
							_editionFile = e;
							break;
						}
					}
				}
				return _editionFile;
			}
		}

		public event ConnectionErrorEventHandler Error;
		public event FileInUseEventHandler FileInUse;
		public event ProcessEventHandler ProcessStarted;
		public event ProcessEventHandler ProcessCompleted;
		public event UpdateEditionFileEventHandler DownloadStarted;
		public event ProgressEventHandler DownloadProgressChanged;
		public event UpdateEditionFileEventHandler DownloadCompleted;
		/// <summary>
		/// Handlers set Cancel to stop. PerformInstall polls this event between phases, and
		/// WaitForExecutionFinished polls it while a process runs.
		/// </summary>
		public event CancelEventHandler Continuing;

		public bool InvokeContinuing()
		{
			CancelEventArgs e = new CancelEventArgs();
			OnContinuing(e);
			// Returns true when no handler is attached or when no handler set Cancel.
			return !e.Cancel;
		}

		public void OnContinuing(CancelEventArgs e)
		{
			if (Continuing != null)
			{
				Continuing(this, e);
			}
		}

		public void OnError(ConnectionErrorEventArgs e)
		{
			if (Error != null)
			{
				Error(this, e);
			}
		}

		public void OnFileInUse(FileInUseEventArgs e)
		{
			if (FileInUse != null)
			{
				FileInUse(this, e);
			}
		}

		public System.Windows.Forms.DialogResult InvokeFileInUse(string fileName)
		{
			FileInUseEventArgs e = new FileInUseEventArgs(fileName);
			OnFileInUse(e);
			// Returns whatever DialogResult the handlers leave in the args. PerformInstall treats
			// Retry as "ask again" and Abort as a cancel.
			return e.Result;
		}

		public void OnDownloadStarted(UpdateEditionFileEventArgs e)
		{
			if (DownloadStarted != null)
			{
				DownloadStarted(this, e);
			}
		}

		public bool InvokeDownloadProgressChanged(long bytesReceived, long totalBytesToReceive)
		{
			ProgressEventArgs e = new ProgressEventArgs(bytesReceived, totalBytesToReceive);
			OnDownloadProgressChanged(e);
			// A false result makes Connection_EditionFileProgress disconnect the connection, which
			// stops the download.
			return !e.Cancel;
		}

		public void OnDownloadProgressChanged(ProgressEventArgs e)
		{
			if (DownloadProgressChanged != null)
			{
				DownloadProgressChanged(this, e);
			}
		}

		public void OnDownloadCompleted(UpdateEditionFileEventArgs e)
		{
			if (DownloadCompleted != null)
			{
				DownloadCompleted(this, e);
			}
		}

		public bool InvokeDownloadStarted()
		{
			UpdateEditionFileEventArgs e = new UpdateEditionFileEventArgs(this.EditionFile);
			OnDownloadStarted(e);
			return !e.Cancel;
		}

		public bool InvokeDownloadCompleted()
		{
			UpdateEditionFileEventArgs e = new UpdateEditionFileEventArgs(this.EditionFile);
			OnDownloadCompleted(e);
			return !e.Cancel;
		}

		public void OnProcessStarted(ProcessEventArgs e)
		{
			if (ProcessStarted != null)
			{
				ProcessStarted(this, e);
			}
		}

		public void OnProcessCompleted(ProcessEventArgs e)
		{
			if (ProcessCompleted != null)
			{
				ProcessCompleted(this, e);
			}
		}

		void Connection_Error(object sender, Brinotro.SoftwareUpdate.Model.ConnectionErrorEventArgs e)
		{
			OnError(e);
		}

		void Connection_EditionFileProgress(object sender, Brinotro.SoftwareUpdate.Model.ConnectionProgressEventArgs e)
		{
			// The sender is cast to ICsuClientConnection, so this handler is meant only for the
			// connection hooked in DownloadFile.
			if (!InvokeDownloadProgressChanged(e.BytesReceived, e.TotalBytesToReceive))
			{
				((ICsuClientConnection)sender).Disconnect();
			}
		}

		#region DllRegisterServer delegate

		// This is the declaration for a delegate which calls DllRegisterServer
		private delegate int DllRegisterServerInvoker();

		#endregion

		#region win32 api declarations

		/// <summary>
		/// Given a handle (hModule) to a DLL that has been successfully loaded, discover the address of the function named by procName with GetProcAddress.
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern IntPtr GetProcAddress(IntPtr hModule, string procName);

		/// <summary>
		/// The LoadLibrary function maps the specified executable module into the address space of the calling process. 
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern IntPtr LoadLibrary(string lpFileName);

		/// <summary>
		/// The FreeLibrary function decrements the reference count of the loaded dynamic-link library (DLL).
		/// </summary>
		[DllImport("kernel32.dll", SetLastError = true)]
		private static extern bool FreeLibrary(IntPtr hModule);

		// This declaration is for a Win32 function which changes the process' critical error handler
		[DllImport("kernel32.dll")]
		static extern uint SetErrorMode(uint uMode);

		// This is the Windows SEM_FAILCRITICALERR flag as a managed constant
		private const uint SEM_FAILCRITICALERRORS = 0x0001;

		// This function schedules a file to be moved on reboot.
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern bool MoveFileEx(string lpExistingFileName, string lpNewFileName, MoveFileFlags dwFlags);

		// This function gets the short path of a file
		[DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
		static extern uint GetShortPathName([MarshalAs(UnmanagedType.LPTStr)] string lpszLongPath, [MarshalAs(UnmanagedType.LPTStr)] StringBuilder lpszShortPath, uint cchBuffer);

		#endregion

		#region phases

		/// <summary>
		/// Rewinds only the phase; the cached edition file entry and any held process stay as they
		/// are.
		/// </summary>
		public void Reset()
		{
			_lastCompletedPhase = UpdatePlanPhase.NotStarted;
		}

		/// <summary>
		/// Has three outcomes. A file excluded by a rule is marked downloaded so install can skip
		/// past it. An out-of-date file gets a hash-verified copy in the cache, downloaded only
		/// when the cache lacks one. A current file only advances from NotStarted or Initialize, so
		/// a later phase restored from XML is not moved back.
		/// </summary>
		public UpdatePlanResult PerformDownload(ConnectionProvider connectionProvider)
		{
			UpdatePlanResult result = UpdatePlanResult.Success;

			// Check to see if the file should be included.
			if (!this.IncludeFile())
			{
				_ownerPlan.LogText("The file is being skipped due to an update rule.");
				// File not included.  Make sure we can skip ahead to Install phase.
				result = UpdatePlanResult.Success;
				_lastCompletedPhase = UpdatePlanPhase.Download;
			}
			else if (!this.FileIsCurrent())
			{
				// File is not current, download it.
				_ownerPlan.LogText("The file is out-of-date.");
				try
				{
					// Check the cache to see if the file is there
					if (!this.CacheIsCurrent())
					{
						// File does not exist in cache, connect to server
						// to download it.
						_ownerPlan.LogText("The local update cache is out-of-date.  Need to download this file.");
						_ownerPlan.LogText("Connecting to {0}", _ownerPlan.UpdateServer);
						// The connection is disposed when the block ends, including on the early
						// Fail return.
						using (ICsuClientConnection connection = connectionProvider.GetConnection(_ownerPlan.UpdateServer))
						{
							try
							{
								// Make sure current project is correct.
								if (connection.CurrentProjectName != _ownerPlan.ProjectName)
								{
									_ownerPlan.LogText("Selecting project: {0}", _ownerPlan.ProjectName);
									if (!connection.InitializeProject(_ownerPlan.ProjectName))
									{
										_ownerPlan.LogText("Select project failed.");
										return UpdatePlanResult.Fail;
									}
								}

								// Download the file.
								_ownerPlan.LogText("Downloading the file");
								if (this.DownloadFile(connection))
								{
									// If the file is compressed, decompress it.
									if (this.EditionFile.CompressionMethod != UpdateFileCompressionMethod.None)
									{
										_ownerPlan.LogText("Decompressing the file");
										this.DecompressCacheFile();
									}
									// Checking the hashes again means a transfer that completed
									// but produced different bytes still fails.
									if (this.CacheIsCurrent())
									{
										result = UpdatePlanResult.Success;
									}
									else
									{
										_ownerPlan.LogText("The downloaded file does not match its expected hash.");
										result = UpdatePlanResult.Fail;
									}
								}
								else
								{
									_ownerPlan.LogText("Download failed.");
									result = UpdatePlanResult.Fail;
								}
							}
							catch (OperationCanceledException)
							{
								connection.Disconnect();
								result = UpdatePlanResult.UserCancel;
							}
						}
					}
					else
					{
						_ownerPlan.LogText("Cache file is current: {0}", _fileName);
					}
				}
				catch (Exception ex)
				{
					_ownerPlan.LogText("An error has occurred: {0}", ex.Message);
					Connection_Error(this, new ConnectionErrorEventArgs(ex));
					result = UpdatePlanResult.Fail;
				}
				// The phase advances only on success, so a failed or cancelled download is tried
				// again on the next call.
				if (result == UpdatePlanResult.Success)
				{
					_lastCompletedPhase = UpdatePlanPhase.Download;
				}
			}
			else
			{
				// Local file is current.  Go to next step.
				_ownerPlan.LogText("File is current: {0}", _fileName);
				if (_lastCompletedPhase == UpdatePlanPhase.NotStarted || _lastCompletedPhase == UpdatePlanPhase.Initialize)
				{
					_lastCompletedPhase = UpdatePlanPhase.Download;
				}
			}

			_ownerPlan.LogText("File download result: {0}", result);
			return result;
		}

		/// <summary>
		/// Only files flagged IncludeIfExisting can be excluded. Such a file is installed only when
		/// a marker file exists, and the marker defaults to the target path itself, so the file
		/// replaces an existing copy but is never newly added.
		/// </summary>
		private bool IncludeFile()
		{
			bool include = true;
			if (this.EditionFile.IncludeIfExisting)
			{
				string includeIfExistingFileName;
				if (!String.IsNullOrEmpty(this.EditionFile.IncludeIfExistingFileName))
				{
					includeIfExistingFileName = this.EditionFile.IncludeIfExistingFileName;
				}
				else
				{
					includeIfExistingFileName = Path.Combine(this.EditionFile.TargetDirectory, this.EditionFile.FileName);
				}

				includeIfExistingFileName = PathTransform.Transform(includeIfExistingFileName, _ownerPlan.ApplicationRoot);
				_ownerPlan.LogText("Checking to see if file exists: {0}", includeIfExistingFileName);
				if (!File.Exists(includeIfExistingFileName))
				{
					// If we don't find the file, skip it by default
					_ownerPlan.LogText("The file does not exist.");
					include = false;
				}
			}
			return include;
		}

		private string GetDownloadFileName()
		{
			return Path.Combine(_ownerPlan.CacheDirectory, this.EditionFile.SourceFileName);
		}

		/// <summary>
		/// An uncompressed download is itself the final cache file. A compressed one is expanded to
		/// a second cache file named after the target FileName, so both files sit side by side in
		/// the cache directory.
		/// </summary>
		private string GetDecompressedCacheFileName()
		{
			if (this.EditionFile.CompressionMethod == UpdateFileCompressionMethod.None)
			{
				return this.GetDownloadFileName();
			}
			return Path.Combine(_ownerPlan.CacheDirectory, this.EditionFile.FileName);
		}

		/// <summary>
		/// Reading a cache file that does not exist returns false before any output file is
		/// created. The output is opened with OpenOrCreate, which does not truncate.
		/// </summary>
		private bool DecompressCacheFile()
		{
			string sourceFileName = this.GetDownloadFileName();
			string destinationFileName = this.GetDecompressedCacheFileName();
			if (!File.Exists(sourceFileName))
				return false;

			using (FileStream outStream = new FileStream(destinationFileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None))
			{
				using (FileStream zipStream = new FileStream(sourceFileName, FileMode.Open, FileAccess.Read, FileShare.Read))
				{
					using (GZipStream decipher = new GZipStream(zipStream, CompressionMode.Decompress))
					{
						// Decompression streams through a 32 KB buffer until Read returns 0.
						byte[] buffer = new byte[32768];
						int bytesRead = 0;
						while ((bytesRead = decipher.Read(buffer, 0, buffer.Length)) > 0)
						{
							outStream.Write(buffer, 0, bytesRead);
						}
					}
				}
				outStream.Flush();
				// Trimming to the written length removes leftover bytes from an older, longer
				// file, since OpenOrCreate kept them.
				outStream.SetLength(outStream.Position);
			}

			try
			{
				// Gives the decompressed copy the dates the edition lists for the target.
				// FileIsCurrent compares the installed file's last write time against
				// TargetFileModifiedDate.
				File.SetLastAccessTime(destinationFileName, this.EditionFile.TargetFileAccessDate);
				File.SetCreationTime(destinationFileName, this.EditionFile.TargetFileCreationDate);
				File.SetLastWriteTime(destinationFileName, this.EditionFile.TargetFileModifiedDate);
			}
			catch (IOException)
			{
				// The timestamps could not be set.
				return false;
			}

			return true;
		}

		private bool IsInitialized()
		{
			// True once any phase beyond NotStarted is recorded.
			return !(_lastCompletedPhase == UpdatePlanPhase.NotStarted);
		}

		private bool IsDownloaded()
		{
			// True once the plan has passed Initialize, meaning PerformDownload succeeded or the
			// file was skipped or already current.
			return !(_lastCompletedPhase == UpdatePlanPhase.NotStarted || _lastCompletedPhase == UpdatePlanPhase.Initialize);
		}

		/// <summary>
		/// Resumes at the case matching the last completed phase, and uses goto case to run each
		/// later phase. After each phase, a Continuing handler that cancels stops the chain with
		/// the phase kept for a later resume. A stop of that kind does not set userCanceled, so it
		/// reports Success, or RequireReboot if the reboot flag was already set.
		/// </summary>
		public UpdatePlanResult PerformInstall()
		{
			UpdatePlanResult result = UpdatePlanResult.NotInitialized;
			bool requireReboot = false;
			bool installFailed = false;
			bool userCanceled = false;
			// NotStarted and Initialize only log, and leave every flag false.
			switch (_lastCompletedPhase)
			{
				case UpdatePlanPhase.NotStarted:
					_ownerPlan.LogText("File plan not initialized: {0}", _fileName);
					break;
				case UpdatePlanPhase.Initialize:
					_ownerPlan.LogText("File plan not downloaded: {0}", _fileName);
					break;
				case UpdatePlanPhase.Download:
					if (!this.IncludeFile())
					{
						_ownerPlan.LogText("File is being skipped due to an update rule.");
					}
					else if (this.FileIsCurrent())
					{
						_ownerPlan.LogText("File is up-to-date.");
					}
					else
					{
						// Check to see if the file is in use
						_ownerPlan.LogText("Checking to see if the file is in use");
						bool canInstall = true;
						bool userAborted = false;
						// Retry asks again. OK and Ignore go on to install, and Abort marks a user
						// cancel.
						while (canInstall)
						{
							System.Windows.Forms.DialogResult userResult = CheckFileNotInUse();
							switch (userResult)
							{
								case System.Windows.Forms.DialogResult.OK:
								case System.Windows.Forms.DialogResult.Ignore:
									// Make sure we break out of loop
									canInstall = false;
									break;
								case System.Windows.Forms.DialogResult.Retry:
									// Stay in loop
									canInstall = true;
									break;
								case System.Windows.Forms.DialogResult.Abort:
									userAborted = true;
									canInstall = false;
									break;
							}
						}

						// The || short-circuits, so Continuing is raised only when the user did
						// not abort. Leaving with break keeps the phase at Download.
						if (userAborted || !InvokeContinuing())
						{
							if (userAborted)
								_ownerPlan.LogText("The user cancelled the update due to an in-use file.");
							userCanceled = true;
							break;
						}

						_ownerPlan.LogText("Installing the file");
						UpdatePlanResult installResult = this.InstallFile();
						if (installResult == UpdatePlanResult.RequireReboot)
						{
							requireReboot = true;
						}
						else if (installResult == UpdatePlanResult.Fail)
						{
							installFailed = true;
						}
					}
					// Mark this step done even if reboot required later
					if (!installFailed)
					{
						_lastCompletedPhase = UpdatePlanPhase.Copy;
					}

					// If something went wrong stop here
					if (installFailed || !this.InvokeContinuing())
						break;

					goto case UpdatePlanPhase.Copy;
				case UpdatePlanPhase.Copy:
					// Registration is attempted only when flagged, and its outcome is not checked.
					// When the flag is off, the phase stays Copy while control still falls through
					// to Register.
					if (this.EditionFile.RegisterComComponents)
					{
						_ownerPlan.LogText("Registering the COM components");
						RegisterComLibrary();
						_lastCompletedPhase = UpdatePlanPhase.Register;
					}

					// If something went wrong stop here
					if (installFailed || !this.InvokeContinuing())
						break;

					goto case UpdatePlanPhase.Register;
				case UpdatePlanPhase.Register:
					// A start that does not return Success marks the install failed and leaves the
					// phase at Register, so a later call starts the process again.
					if (this.EditionFile.ExecuteAfterDownload)
					{
						_ownerPlan.LogText("Executing the file");
						UpdatePlanResult executeResult = this.BeginExecuteFile();
						// If unable to exec something's wrong
						if (executeResult != UpdatePlanResult.Success)
						{
							installFailed = true;
						}
					}
					if (!installFailed)
					{
						_lastCompletedPhase = UpdatePlanPhase.ExecuteStarted;
					}

					// If something went wrong stop here
					if (installFailed || !this.InvokeContinuing())
						break;

					goto case UpdatePlanPhase.ExecuteStarted;
				case UpdatePlanPhase.ExecuteStarted:
					// On a resumed plan, _process comes from SetProcessId. If that lookup found
					// nothing, the wait is skipped.
					if (this.EditionFile.ExecuteAfterDownload && _process != null)
					{
						// Wait for process to finish
						_ownerPlan.LogText("Waiting for execution of process {0} to finish", _process.Id);
						UpdatePlanResult waitResult = this.WaitForExecutionFinished();
						if (waitResult == UpdatePlanResult.Fail)
						{
							installFailed = true;
						}
						else if (waitResult == UpdatePlanResult.RequireReboot)
						{
							requireReboot = true;
						}
					}

					// If something went wrong stop here
					if (installFailed || !this.InvokeContinuing())
						break;

					// Recorded only when the wait was not cut short by a Continuing cancel, so a
					// resumed plan waits on the process again.
					_lastCompletedPhase = UpdatePlanPhase.ExecuteCompleted;
					goto case UpdatePlanPhase.ExecuteCompleted;
				case UpdatePlanPhase.ExecuteCompleted:
					// The delete result is not checked, and Delete is recorded either way.
					if (this.EditionFile.ExecuteAfterDownload && this.EditionFile.DeleteAfterExecution)
					{
						_ownerPlan.LogText("Deleting the file");
						this.DeleteFile();
					}
					_lastCompletedPhase = UpdatePlanPhase.Delete;

					// If something went wrong stop here
					if (installFailed || !this.InvokeContinuing())
						break;

					goto case UpdatePlanPhase.Delete;
				case UpdatePlanPhase.Delete:
					_lastCompletedPhase = UpdatePlanPhase.Complete;
					break;
			}

			// Precedence is Fail over RequireReboot over UserCancel over Success. For example, a
			// file that needed a reboot whose process then failed reports Fail.
			if (installFailed)
			{
				result = UpdatePlanResult.Fail;
			}
			else if (requireReboot)
			{
				result = UpdatePlanResult.RequireReboot;
			}
			else if (userCanceled)
			{
				result = UpdatePlanResult.UserCancel;
			}
			else
			{
				result = UpdatePlanResult.Success;
			}

			_ownerPlan.LogText("Install file result: {0}", result);
			return result;
		}

		/// <summary>
		/// The loop is driven by eventArgs.Result, which starts at Retry. An IOException on copy
		/// raises FileInUse so a handler can pick Retry to copy again or Ignore to schedule the
		/// replacement at reboot. Any other choice ends the loop with Fail, and an access-denied
		/// error fails at once.
		/// </summary>
		private UpdatePlanResult InstallFile()
		{
			string targetFileName = this.GetTargetFileName();
			string sourceFileName = this.GetDecompressedCacheFileName();
			FileInUseEventArgs eventArgs = new FileInUseEventArgs(targetFileName, System.Windows.Forms.DialogResult.Retry);
			while (eventArgs.Result == System.Windows.Forms.DialogResult.Ignore || eventArgs.Result == System.Windows.Forms.DialogResult.Retry)
			{
				switch (eventArgs.Result)
				{
					case System.Windows.Forms.DialogResult.Retry:
						try
						{
							if (!Directory.Exists(Path.GetDirectoryName(targetFileName)))
							{
								Directory.CreateDirectory(Path.GetDirectoryName(targetFileName));
							}
							// A default FileAttributes value has no ReadOnly bit, so the restore
							// step is skipped when the target did not exist.
							FileAttributes targetFileAttributes = new FileAttributes();
							if (File.Exists(targetFileName))
							{
								targetFileAttributes = File.GetAttributes(targetFileName);
								// Temporarily remove the read-only attribute
								if ((targetFileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
								{
									// File.Copy with overwrite refuses a read-only target, so the
									// flag is cleared first and put back after the copy.
									File.SetAttributes(targetFileName, targetFileAttributes & ~FileAttributes.ReadOnly);
								}
							}
							File.Copy(sourceFileName, targetFileName, true);
							// Restore the target attributes
							if ((targetFileAttributes & FileAttributes.ReadOnly) == FileAttributes.ReadOnly)
							{
								File.SetAttributes(targetFileName, targetFileAttributes);
							}
							return UpdatePlanResult.Success;
						}
						catch (UnauthorizedAccessException ex)
						{
							OnError(new ConnectionErrorEventArgs(ex));
							return UpdatePlanResult.Fail;
						}
						catch (IOException)
						{
							// If no handler changes Result, it stays Retry and the copy is
							// attempted again immediately.
							OnFileInUse(eventArgs);
						}
						break;
					case System.Windows.Forms.DialogResult.Ignore:
						// On NT-based systems, MoveFileEx records a rename that runs at the next
						// boot. It moves the cache file itself into place, so that cache file is
						// consumed.
						if (IsMoveFileExCompatibleOS())
						{
							// A move that cannot be scheduled leaves the old file for good.
							if (!MoveFileEx(sourceFileName, targetFileName, MoveFileFlags.MOVEFILE_REPLACE_EXISTING | MoveFileFlags.MOVEFILE_DELAY_UNTIL_REBOOT))
							{
								OnError(new ConnectionErrorEventArgs(new Win32Exception(Marshal.GetLastWin32Error())));
								return UpdatePlanResult.Fail;
							}
						}
						else
						{
							// Get windows directory path
							string wininitFileName = Path.Combine( Path.GetFullPath( Environment.GetFolderPath(Environment.SpecialFolder.System) + Path.DirectorySeparatorChar + ".." ), "Wininit.ini");
							try
							{
								using (FileStream fileStream = new FileStream(wininitFileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.Read))
								{
									StreamReader reader = new StreamReader(fileStream);
									int renameLinePosition = -1;
									List<string> existingLines = new List<string>();
									string line;
									while ((line = reader.ReadLine()) != null)
									{
										existingLines.Add(line);
										// The section is matched case-insensitively after
										// trimming. If it appears more than once, the last one
										// wins because the position is overwritten. For example,
										// with lines "[boot]", "[Rename]", "a=b" the position is
										// 1, and the new entry is inserted at index 2, ahead of
										// "a=b".
										if (line.Trim().ToLower() == "[rename]")
										{
											renameLinePosition = existingLines.Count - 1;
										}
									}
									StringBuilder shortSourceFileName = new StringBuilder(1024);
									StringBuilder shortDestinationFileName = new StringBuilder(1024);
									// Short 8.3 forms are written, each read into a 1024-character
									// buffer.
									GetShortPathName(sourceFileName, shortSourceFileName, 1024);
									GetShortPathName(targetFileName, shortDestinationFileName, 1024);
									string newLine = String.Concat(shortDestinationFileName, "=", shortSourceFileName);
									if (renameLinePosition < 0)
									{
										existingLines.Add("[rename]");
										existingLines.Add(newLine);
									}
									else
									{
										existingLines.Insert(renameLinePosition + 1, newLine);
									}
									// The whole file is rewritten from the start, and SetLength
									// trims it in case the new text is shorter than the old.
									fileStream.Seek(0, SeekOrigin.Begin);
									StreamWriter writer = new StreamWriter(fileStream);
									foreach (string existingLine in existingLines)
									{
										writer.WriteLine(existingLine);
									}
									writer.Flush();
									fileStream.SetLength(fileStream.Position);
									fileStream.Flush();
								}
							}
							catch (IOException ex)
							{
								OnError(new ConnectionErrorEventArgs(ex));
								return UpdatePlanResult.Fail;
							}
						}
						// Both scheduling paths report RequireReboot, which PerformInstall turns
						// into the reboot flag.
						return UpdatePlanResult.RequireReboot;
				}
			}
			// Reached only after a FileInUse handler set a result other than Retry or Ignore.
			return UpdatePlanResult.Fail;
		}

		private bool IsMoveFileExCompatibleOS()
		{
			return (Environment.OSVersion.Platform == PlatformID.Win32NT);
		}

		private UpdatePlanResult BeginExecuteFile()
		{
			string executeFile;
			// An empty ExecuteFileName runs the installed target itself. Otherwise the named file
			// is run, resolved against the application root like the arguments are.
			if (this.EditionFile.ExecuteFileName == "")
			{
				executeFile = this.GetTargetFileName();
			}
			else
			{
				executeFile = PathTransform.Transform(this.EditionFile.ExecuteFileName, _ownerPlan.ApplicationRoot);
			}

			try
			{
				ProcessStartInfo startInfo = new ProcessStartInfo();
				startInfo.FileName = executeFile;
				startInfo.Arguments = PathTransform.Transform(this.EditionFile.ExecuteCommandLineArgs, _ownerPlan.ApplicationRoot);
				// Any exception while starting the process or hooking its events clears _process
				// and reports Fail.
				_process = Process.Start(startInfo);
				this.OnProcessStarted(new ProcessEventArgs(_process));
				_process.EnableRaisingEvents = true;
				// The Exited handler raises ProcessCompleted through the _process field, so it
				// reports whatever that field holds when the process exits.
				_process.Exited += delegate(object o, EventArgs e) { this.OnProcessCompleted(new ProcessEventArgs(_process)); };
				return UpdatePlanResult.Success;
			}
			catch
			{
				_process = null;
				return UpdatePlanResult.Fail;
			}
		}

		/// <summary>
		/// Polls in 300 ms waits so a Continuing cancel can interrupt. The exit code is matched as
		/// a string against space-separated lists, reboot codes first. For example, with reboot
		/// codes "5" and success codes "0 5", exit 5 gives RequireReboot, exit 0 gives Success and
		/// exit 1 gives Fail. An empty success list accepts any code.
		/// </summary>
		private UpdatePlanResult WaitForExecutionFinished()
		{
			UpdatePlanResult result;
			try
			{
				if (_process != null)
				{
					while (!_process.HasExited && this.InvokeContinuing())
					{
						_process.WaitForExit(300);
					}
					if (_process.HasExited)
					{
						string exitCode;
						try
						{
							exitCode = _process.ExitCode.ToString();
						}
						catch
						{
							// An exit code that cannot be read is treated as "0".
							exitCode = "0";
						}
						if (this.EditionFile.ExecuteRebootCodes != "")
						{
							List<string> rebootCodes = new List<string>(this.EditionFile.ExecuteRebootCodes.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
							if (rebootCodes.Contains(exitCode))
							{
								return UpdatePlanResult.RequireReboot;
							}
						}
						if (this.EditionFile.ExecuteSuccessCodes != "")
						{
							List<string> successCodes = new List<string>(this.EditionFile.ExecuteSuccessCodes.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
							if (!successCodes.Contains(exitCode))
							{
								return UpdatePlanResult.Fail;
							}
						}
						return UpdatePlanResult.Success;
					}
					else
					{
						// The process is still running because Continuing was cancelled.
						return UpdatePlanResult.UserCancel;
					}
				}
				else
				{
					result = UpdatePlanResult.Success;
				}
			}
			catch (ArgumentException)
			{
				// An ArgumentException anywhere in the wait is treated as success.
				result = UpdatePlanResult.Success;
			}

			return result;
		}

		/// <summary>
		/// Any exception is swallowed and reported only as false.
		/// </summary>
		private bool DeleteFile()
		{
			string targetFileName = this.GetTargetFileName();
			try
			{
				File.Delete(targetFileName);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		/// <summary>
		/// Call order matters here. A cancel from DownloadStarted stops the download before the
		/// progress handler is hooked. The handler then lets a progress cancel disconnect
		/// mid-transfer. The download gets the source file's dates, and a cancel from
		/// DownloadCompleted still turns the download into a failure.
		/// </summary>
		private bool DownloadFile(ICsuClientConnection connection)
		{
			// Notify the client
			if (!this.InvokeDownloadStarted())
				return false;

			// Handle the progress event
			connection.EditionFileProgress += Connection_EditionFileProgress;

			// Perform the download
			string cachedFileName = this.GetDownloadFileName();
			// Fetches the file by edition id and source name, and writes it straight to the cache
			// path.
			if (!connection.EditionFile(_ownerPlan.EditionGuid, this.EditionFile.SourceFileName, cachedFileName))
				return false;

			// Unhook the progress event
			connection.EditionFileProgress -= Connection_EditionFileProgress;

			// Ensure the timestamps are set correctly
			try
			{
				File.SetCreationTime(cachedFileName, this.EditionFile.SourceFileCreationDate);
				File.SetLastAccessTime(cachedFileName, this.EditionFile.SourceFileAccessDate);
				File.SetLastWriteTime(cachedFileName, this.EditionFile.SourceFileModifiedDate);
			}
			catch (IOException)
			{
				// The timestamps could not be set.
				return false;
			}

			// Notify the client that we're done
			if (!this.InvokeDownloadCompleted())
				return false;

			// Return success
			return true;
		}

		/// <summary>
		/// Both the SHA-1 and the MD5 of the decompressed cache file must equal the stored strings
		/// exactly. ByteArrayToHex produces lowercase hex, so stored hashes in another case never
		/// match.
		/// </summary>
		private bool CacheIsCurrent()
		{
			string cachedFileName = this.GetDecompressedCacheFileName();
			if (!File.Exists(cachedFileName))
				return false;

			string sha1Hash = this.EditionFile.UncompressedSha1Hash;
			string md5Hash = this.EditionFile.UncompressedMd5Hash;
			if (sha1Hash != this.GetSha1Hash(cachedFileName))
				return false;
			if (md5Hash != this.GetMd5Hash(cachedFileName))
				return false;

			return true;
		}

		#endregion

		#region private helper functions

		private string GetTargetFileName()
		{
			string targetPath = PathTransform.Transform(this.EditionFile.TargetDirectory, _ownerPlan.ApplicationRoot);
			return Path.Combine(targetPath, this.EditionFile.FileName);
		}

		private bool FileIsCurrent()
		{
			string targetPath = PathTransform.Transform(this.EditionFile.TargetDirectory, _ownerPlan.ApplicationRoot);
			string targetFileName = Path.Combine(targetPath, this.EditionFile.FileName);

			_ownerPlan.LogText("Checking if file is up to date: {0}", targetFileName);
			if (!File.Exists(targetFileName))
			{
				_ownerPlan.LogText("The file does not exist.");
				return false;
			}

			if (this.EditionFile.TargetFileVersion != null)
			{
				// Check the file version, if it's applicable
				// If file has nonstandard version info, this may be impossible
				FileVersionInfo info = FileVersionInfo.GetVersionInfo(targetFileName);
				Version currentTargetVersion;
				// Missing version info, or a version string that Version.TryParse cannot read,
				// makes the file count as out of date, so it is replaced.
				if (info.FileVersion == null || !Version.TryParse(info.FileVersion, out currentTargetVersion))
				{
					_ownerPlan.LogText("Installed file doesn't contain required version info.");
					return false;
				}
				_ownerPlan.LogText("Installed file version: {0}", currentTargetVersion);
				_ownerPlan.LogText("Update file version: {0}", this.EditionFile.TargetFileVersion);
				if (currentTargetVersion < this.EditionFile.TargetFileVersion)
					return false;
				// Version could be the same but the file actually different, subject to testing.
				if (currentTargetVersion == this.EditionFile.TargetFileVersion)
				{
					if (this.EditionFile.UncompressedSha1Hash != this.GetSha1Hash(targetFileName))
						return false;
					if (this.EditionFile.UncompressedMd5Hash != this.GetMd5Hash(targetFileName))
						return false;
				}
			}
			else
			{
				// Check the file modified date
				// Decent precision is required for this to be accurate
				DateTime targetFileDate = File.GetLastWriteTime(targetFileName);
				_ownerPlan.LogText("Installed file date: {0}", targetFileDate);
				_ownerPlan.LogText("Update file date: {0}", this.EditionFile.TargetFileModifiedDate);
				if (targetFileDate < this.EditionFile.TargetFileModifiedDate)
					return false;

				// Date could be the same but the file actually different, subject to testing.
				if (targetFileDate == this.EditionFile.TargetFileModifiedDate)
				{
					if (this.EditionFile.UncompressedSha1Hash != this.GetSha1Hash(targetFileName))
						return false;
					if (this.EditionFile.UncompressedMd5Hash != this.GetMd5Hash(targetFileName))
						return false;
				}
			}

			return true;
		}

		private string ByteArrayToHex(byte[] arr)
		{
			StringBuilder sb = new StringBuilder();
			foreach (byte b in arr)
			{
				// Two lowercase hex digits per byte, for example the bytes 0x0A and 0xFF become
				// "0aff".
				sb.Append(String.Format("{0:x2}", b));
			}
			return sb.ToString();
		}

		private string GetSha1Hash(string fileName)
		{
			// The file is opened with FileShare.Read, so hashing still works while another reader
			// has the file open.
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				SHA1CryptoServiceProvider hasher = new SHA1CryptoServiceProvider();
				byte[] hashBytes = hasher.ComputeHash(stream);
				return this.ByteArrayToHex(hashBytes);
			}
		}

		private string GetMd5Hash(string fileName)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				System.Security.Cryptography.MD5CryptoServiceProvider hasher = new System.Security.Cryptography.MD5CryptoServiceProvider();
				byte[] hashBytes = hasher.ComputeHash(stream);
				return this.ByteArrayToHex(hashBytes);
			}
		}

		/// <summary>
		/// Reports whether the file is in use; currently always reports it as free.
		/// </summary>
		private DialogResult CheckFileNotInUse()
		{
			return DialogResult.OK;
		}

		/// <summary>
		/// Call DllRegisterServer in the specified DLL, which registers the COM components in the DLL.
		/// </summary>
		private void RegisterComLibrary()
		{
			// Loads the installed target and calls its DllRegisterServer export when it has one.
			// If the library cannot be loaded or lacks the export, the method returns without
			// registering anything or raising an error, and the call's return value is not
			// inspected.
			string targetFileName = this.GetTargetFileName();

			// disables the error dialog when the DLL has no DllRegisterServer export
			uint oldErrorMode = SetErrorMode(SEM_FAILCRITICALERRORS);
			try
			{
				// try to load library to Memory
				IntPtr hLib = LoadLibrary(targetFileName);
				if (hLib != IntPtr.Zero)
				{
					try
					{
						// retrieve address from method DllRegisterServer
						IntPtr pAddrOfDllRegServer = GetProcAddress(hLib, "DllRegisterServer");
						if (pAddrOfDllRegServer != IntPtr.Zero)
						{
							DllRegisterServerInvoker registerServer = (DllRegisterServerInvoker)System.Runtime.InteropServices.Marshal.GetDelegateForFunctionPointer(pAddrOfDllRegServer, typeof(DllRegisterServerInvoker));
							registerServer();
						}
					}
					finally
					{
						// Freed in a finally block, so the library is released even when the
						// registration call throws.
						FreeLibrary(hLib);
					}
				}
			}
			finally
			{
				// Restore the previous error mode
				SetErrorMode(oldErrorMode);
			}
		}

		#endregion

		#region xml methods

		/// <summary>
		/// The reader must be positioned on an element with a FileName attribute and a
		/// LastCompletedPhase attribute. Enum.Parse throws if the phase is missing or unknown.
		/// ProcessId is optional, and a non-numeric value makes Convert.ToInt32 throw. The restored
		/// phase lets PerformInstall resume mid-chain, and the process id lets it wait on a process
		/// started earlier.
		/// </summary>
		public static FileUpdatePlan CreateFromXml(XmlReader reader, Version formatVersion, ApplicationUpdatePlan ownerPlan)
		{
			FileUpdatePlan result = new FileUpdatePlan(ownerPlan, reader.GetAttribute("FileName"));
			result._lastCompletedPhase = (UpdatePlanPhase)Enum.Parse(typeof(UpdatePlanPhase), reader.GetAttribute("LastCompletedPhase"));
			if (reader.GetAttribute("ProcessId") != null)
			{
				result.SetProcessId(Convert.ToInt32(reader.GetAttribute("ProcessId")));
			}
			return result;
		}

		#endregion
	}
}
