/*
 * Carries one edition's install into one application through phases. PerformInitialize fetches the
 * edition details from the update server and builds a FileUpdatePlan per edition file,
 * PerformDownload fetches each file, and PerformInstall installs them and then writes the
 * edition's registry settings. Each Perform method records the phase it completed, which
 * CreateFromXml reads back with the file plans. File plan events are passed on through this plan's
 * events, and per-file download progress is summed into a total across files. GenerateUpdatePlans
 * orders the plans so editions others depend on come first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Xml;
using Brinotro.SoftwareUpdate.Model;
using Brinotro.SoftwareUpdate.Net;
using Microsoft.Win32;

namespace Brinotro.SoftwareUpdate.Client
{
	/// <summary>
	/// The plan to install one edition into one application: the edition's files, each with its
	/// own plan, and the phase reached, which the plan file keeps between runs.
	/// </summary>
	public class ApplicationUpdatePlan
	{
		private string _applicationRoot;
		private string _projectName;
		/// <summary>
		/// Set by the Perform methods as each phase succeeds, or read back by CreateFromXml.
		/// </summary>
		private UpdatePlanPhase _lastCompletedPhase = UpdatePlanPhase.NotStarted;
		private Guid _editionGuid;
		private string _title;
		private string _updateServer;
		/// <summary>
		/// The edition's total size; download totals are capped at it, and total progress is raised
		/// only when it is above zero.
		/// </summary>
		private long _sizeInBytes;
		/// <summary>
		/// File plans in the edition's file order; download and install walk them in this order.
		/// </summary>
		private LinkedList<FileUpdatePlan> _files = new LinkedList<FileUpdatePlan>();
		private UpdateProjectEdition _updateEdition;
		/// <summary>
		/// Set by PerformInitialize; before that LogText writes nothing.
		/// </summary>
		private ClientLogFile _log;

		public ApplicationUpdatePlan(string applicationRoot, string projectName, Guid editionGuid, string title, string updateServer, long sizeInBytes)
		{
			_applicationRoot = applicationRoot;
			_projectName = projectName;
			_editionGuid = editionGuid;
			_title = title;
			_updateServer = updateServer;
			_sizeInBytes = sizeInBytes;
		}

		#region Properties

		public string ApplicationRoot
		{
			get { return _applicationRoot; }
		}

		public string ProjectName
		{
			get { return _projectName; }
		}

		public UpdatePlanPhase LastCompletedPhase
		{
			get { return _lastCompletedPhase; }
		}

		public Guid EditionGuid
		{
			get { return _editionGuid; }
		}

		public string Title
		{
			get { return _title; }
		}

		public string UpdateServer
		{
			get { return _updateServer; }
		}

		public long SizeInBytes
		{
			get { return _sizeInBytes; }
		}

		public LinkedListNode<FileUpdatePlan> FirstFile
		{
			get { return _files.First; }
		}

		/// <summary>
		/// The edition's details, fetched from the update server by PerformInitialize.
		/// </summary>
		public UpdateProjectEdition UpdateEdition
		{
			get { return _updateEdition; }
		}

		/// <summary>
		/// The folder the edition's files are downloaded to.
		/// </summary>
		public string CacheDirectory
		{
			// The data directory, then Cache, then the edition guid in its default hyphenated
			// form.
			get { return Path.Combine(CsuUtilities.DataDirectory, "Cache" + Path.DirectorySeparatorChar + _editionGuid.ToString()); }
		}

		#endregion

		#region Events

		public event ConnectionErrorEventHandler Error;
		public event FileInUseEventHandler FileInUse;
		public event ProcessEventHandler ProcessStarted;
		public event ProcessEventHandler ProcessCompleted;
		public event UpdateEditionFileEventHandler DownloadStarted;
		public event ProgressEventHandler DownloadProgressChanged;
		public event UpdateEditionFileEventHandler DownloadCompleted;
		public event ProgressEventHandler TotalProgressChanged;
		public event CancelEventHandler Continuing;

		#endregion

		public void LogText(string text)
		{
			if (_log != null)
				_log.LogLine(text);
		}

		public void LogText(string format, params object[] args)
		{
			// The text goes through String.Format, so literal braces in it must be doubled.
			LogText(String.Format(format, args));
		}

		/// <summary>
		/// Drops the edition details; PerformInitialize fetches them again.
		/// </summary>
		public void CleanEditionDetailsCache()
		{
			// The file plans stay, so a later PerformInitialize fetches the details but does not
			// remake the files.
			_updateEdition = null;
		}

		#region Phases

		/// <summary>
		/// Fetches the edition's details and makes one file plan per edition file. Called again
		/// before each stage, it only fetches what it lacks.
		/// </summary>
		public UpdatePlanResult PerformInitialize(ConnectionProvider connectionProvider, ClientLogFile log)
		{
			// The log is taken on every call, even when the details are already held.
			_log = log;
			// With details already held, no connection is made.
			if (_updateEdition == null)
			{
				LogText("Getting the details of {0} from {1}", _title, _updateServer);
				ICsuClientConnection connection;
				try
				{
					connection = connectionProvider.GetConnection(_updateServer);
				}
				catch (Exception ex)
				{
					// A connection attempt that throws is reported through Error and gives
					// NoUpdateServerAvailable.
					LogText("Could not connect to {0}: {1}", _updateServer, ex.Message);
					OnError(this, new ConnectionErrorEventArgs(ex));
					return UpdatePlanResult.NoUpdateServerAvailable;
				}
				// The connection is disposed on each way out of this block, the early returns
				// included.
				using (connection)
				{
					// An unconnected connection gives the same result as a throw, but without an
					// Error event.
					if (!connection.IsConnected)
						return UpdatePlanResult.NoUpdateServerAvailable;
					// InitializeProject is called only when the server's current project differs;
					// its failure gives Fail.
					if (connection.CurrentProjectName != _projectName && !connection.InitializeProject(_projectName))
					{
						LogText("Select project failed.");
						return UpdatePlanResult.Fail;
					}
					_updateEdition = connection.EditionDetails(_editionGuid);
				}
				// Null details stay unset, so the next call tries the server again.
				if (_updateEdition == null)
				{
					LogText("The edition details could not be read.");
					return UpdatePlanResult.Fail;
				}
			}

			// File plans are made once; a plan read from xml already has them.
			if (_files.Count == 0)
			{
				foreach (UpdateEditionFile editionFile in _updateEdition.Files)
					AddFile(new FileUpdatePlan(this, editionFile.FileName));
			}
			// Made on each call; an existing folder is left as it is.
			Directory.CreateDirectory(CacheDirectory);
			// Only a fresh plan moves to Initialize; a plan resumed at a later phase keeps its
			// phase.
			if (_lastCompletedPhase == UpdatePlanPhase.NotStarted)
				_lastCompletedPhase = UpdatePlanPhase.Initialize;
			return UpdatePlanResult.Success;
		}

		/// <summary>
		/// Downloads each file the application lacks into the cache.
		/// </summary>
		public UpdatePlanResult PerformDownload(ConnectionProvider connectionProvider)
		{
			// Source sizes of the files already downloaded in this call.
			long done = 0;
			foreach (FileUpdatePlan file in _files)
			{
				long fileSize = file.EditionFile.SourceFileSize;
				// Adds the current file's bytes to the finished files' sizes, capped at the plan
				// size: with 300 done, 50 received and a total of 1000, it reports 350 of 1000. A
				// cancel on the total is copied back so the file's download can stop.
				ProgressEventHandler fileProgress = delegate(object sender, ProgressEventArgs e)
				{
					ProgressEventArgs total = new ProgressEventArgs(Math.Min(done + e.BytesReceived, _sizeInBytes), _sizeInBytes);
					OnTotalProgressChanged(total);
					e.Cancel |= total.Cancel;
				};
				file.DownloadProgressChanged += fileProgress;
				LogText("Download file: {0}", file.FileName);
				UpdatePlanResult result = file.PerformDownload(connectionProvider);
				// Detached after each file, so this handler sees no other file's progress.
				file.DownloadProgressChanged -= fileProgress;
				// The first failing file ends the phase; the files after it are not tried and the
				// phase is not updated.
				if (result != UpdatePlanResult.Success)
					return result;
				// The full source size is added whatever byte counts the progress events reported.
				done += fileSize;
				OnTotalProgressChanged(new ProgressEventArgs(Math.Min(done, _sizeInBytes), _sizeInBytes));
			}
			_lastCompletedPhase = UpdatePlanPhase.Download;
			return UpdatePlanResult.Success;
		}

		/// <summary>
		/// Installs each downloaded file, then applies the edition's registry settings.
		/// </summary>
		public UpdatePlanResult PerformInstall()
		{
			bool requireReboot = false;
			foreach (FileUpdatePlan file in _files)
			{
				UpdatePlanResult result = file.PerformInstall();
				// Fail and UserCancel stop at once; RequireReboot is remembered and installing
				// goes on.
				if (result == UpdatePlanResult.Fail || result == UpdatePlanResult.UserCancel)
					return result;
				if (result == UpdatePlanResult.RequireReboot)
					requireReboot = true;
				// A file that returned without reaching Complete is treated as cancelled by the
				// user.
				if (file.LastCompletedPhase != UpdatePlanPhase.Complete)
					return UpdatePlanResult.UserCancel;
			}
			// Recorded before the registry step, so a registry failure leaves the plan at Install.
			_lastCompletedPhase = UpdatePlanPhase.Install;

			try
			{
				// Settings go in order; an exception stops at that setting, leaving earlier ones
				// applied.
				foreach (RegistrySettings setting in _updateEdition.Registry)
					ApplyRegistrySetting(setting);
			}
			catch (Exception ex)
			{
				LogText("The registry settings could not be applied: {0}", ex.Message);
				OnError(this, new ConnectionErrorEventArgs(ex));
				return UpdatePlanResult.Fail;
			}
			_lastCompletedPhase = UpdatePlanPhase.Complete;
			// A reboot request from any file reaches the result once the registry step succeeds.
			return requireReboot ? UpdatePlanResult.RequireReboot : UpdatePlanResult.Success;
		}

		private void ApplyRegistrySetting(RegistrySettings setting)
		{
			RegistryKey hive;
			switch (setting.Hive)
			{
				case Brinotro.SoftwareUpdate.Model.RegistryHive.ClassesRoot: hive = Registry.ClassesRoot; break;
				case Brinotro.SoftwareUpdate.Model.RegistryHive.CurrentUser: hive = Registry.CurrentUser; break;
				case Brinotro.SoftwareUpdate.Model.RegistryHive.Users: hive = Registry.Users; break;
				case Brinotro.SoftwareUpdate.Model.RegistryHive.CurrentConfiguration: hive = Registry.CurrentConfig; break;
				// Any hive not listed above maps to LocalMachine.
				default: hive = Registry.LocalMachine; break;
			}

			// A value setting acts on one named value; any other setting acts on the whole key.
			RegistryValueSettings value = setting as RegistryValueSettings;
			LogText("Registry {0}: {1}\\{2} {3}", setting.Action, hive.Name, setting.KeyPath, value != null ? value.Name : "");
			if (setting.Action == RegistryAction.Delete)
			{
				if (value == null)
				{
					// Deletes the key with all its subkeys; with false, a missing key raises no
					// exception.
					hive.DeleteSubKeyTree(setting.KeyPath, false);
					return;
				}
				using (RegistryKey key = hive.OpenSubKey(setting.KeyPath, true))
				{
					// A missing key has no value to delete, and with false a missing value raises
					// no exception.
					if (key != null)
						key.DeleteValue(value.Name, false);
				}
				return;
			}

			// Opens or creates the key for writing; a setting without a value only makes sure the
			// key exists.
			using (RegistryKey key = hive.CreateSubKey(setting.KeyPath))
			{
				if (value == null)
					return;
				// Dword values go through Convert.ToInt32, which throws on text that is no number
				// in range; every other type is written as a string.
				if (value.ValueType == RegistryValueType.Dword)
					key.SetValue(value.Name, Convert.ToInt32(value.Value), RegistryValueKind.DWord);
				else
					key.SetValue(value.Name, value.Value, RegistryValueKind.String);
			}
		}

		#endregion

		#region File plans

		private void AddFile(FileUpdatePlan file)
		{
			// Each forwarded event keeps the file plan as its sender.
			file.Error += OnError;
			file.FileInUse += delegate(object sender, FileInUseEventArgs e) { if (FileInUse != null) FileInUse(sender, e); };
			file.ProcessStarted += delegate(object sender, ProcessEventArgs e) { if (ProcessStarted != null) ProcessStarted(sender, e); };
			file.ProcessCompleted += delegate(object sender, ProcessEventArgs e) { if (ProcessCompleted != null) ProcessCompleted(sender, e); };
			file.DownloadStarted += delegate(object sender, UpdateEditionFileEventArgs e) { if (DownloadStarted != null) DownloadStarted(sender, e); };
			file.DownloadProgressChanged += delegate(object sender, ProgressEventArgs e) { if (DownloadProgressChanged != null) DownloadProgressChanged(sender, e); };
			file.DownloadCompleted += delegate(object sender, UpdateEditionFileEventArgs e) { if (DownloadCompleted != null) DownloadCompleted(sender, e); };
			file.Continuing += delegate(object sender, CancelEventArgs e) { if (Continuing != null) Continuing(sender, e); };
			_files.AddLast(file);
		}

		private void OnError(object sender, ConnectionErrorEventArgs e)
		{
			if (Error != null)
				Error(sender, e);
		}

		private void OnTotalProgressChanged(ProgressEventArgs e)
		{
			// A plan that knows no total size has no total progress.
			if (TotalProgressChanged != null && _sizeInBytes > 0)
				TotalProgressChanged(this, e);
		}

		#endregion

		#region Generation and xml

		/// <summary>
		/// Makes one plan per update, with the editions that others depend on first.
		/// </summary>
		public static LinkedList<ApplicationUpdatePlan> GenerateUpdatePlans(List<UpdateItem> items)
		{
			LinkedList<ApplicationUpdatePlan> plans = new LinkedList<ApplicationUpdatePlan>();
			// Works on a copy, so the caller's list keeps its items.
			List<UpdateItem> remaining = new List<UpdateItem>(items);
			while (remaining.Count > 0)
			{
				// The first item no other remaining item must come before; with a cycle, the first.
				UpdateItem next = remaining.Find(item => !remaining.Exists(other => other != item
					&& item.AvailableEdition.EditionDependencies.Exists(d => d.EditionGuid == other.AvailableEdition.Guid))) ?? remaining[0];
				// One item leaves per pass, so each item gives exactly one plan; if A depends on
				// B, B has no remaining dependency and is taken first, then A.
				remaining.Remove(next);
				// The server is the project's update server passed through
				// CsuUtilities.FindOverriddenServer.
				plans.AddLast(new ApplicationUpdatePlan(next.ApplicationSettings.TargetDirectory, next.ProjectSettings.ProjectName,
					next.AvailableEdition.Guid, next.AvailableEdition.Title,
					CsuUtilities.FindOverriddenServer(next.ProjectSettings.UpdateServer), next.AvailableEdition.SizeInBytes));
			}
			return plans;
		}

		/// <summary>
		/// Reads a plan from its Application element, on which the reader stands, up to the
		/// element's end.
		/// </summary>
		public static ApplicationUpdatePlan CreateFromXml(XmlReader reader, Version formatVersion)
		{
			// A missing EditionGuid attribute makes the Guid constructor throw, while a missing
			// SizeInBytes converts to 0.
			ApplicationUpdatePlan plan = new ApplicationUpdatePlan(reader.GetAttribute("Root"), reader.GetAttribute("ProjectName"),
				new Guid(reader.GetAttribute("EditionGuid")), reader.GetAttribute("UpdateTitle"), reader.GetAttribute("UpdateServer"),
				Convert.ToInt64(reader.GetAttribute("SizeInBytes")));
			// The phase is parsed by name, and an unknown name throws.
			plan._lastCompletedPhase = (UpdatePlanPhase)Enum.Parse(typeof(UpdatePlanPhase), reader.GetAttribute("LastCompletedPhase"));
			// An empty Application element has no File children and no end tag to read up to.
			if (reader.IsEmptyElement)
				return plan;

			while (reader.Read())
			{
				// Each File element is given to FileUpdatePlan.CreateFromXml; other nodes are
				// skipped, and the Application end tag ends the loop.
				if (reader.NodeType == XmlNodeType.Element && reader.Name == "File")
					plan.AddFile(FileUpdatePlan.CreateFromXml(reader, formatVersion, plan));
				else if (reader.NodeType == XmlNodeType.EndElement && reader.Name == "Application")
					break;
			}
			return plan;
		}

		#endregion
	}
}
