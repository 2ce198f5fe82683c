/*
 * Finds installed applications that take part in updates, asks their update servers which editions
 * are newer than what is on the machine, and sorts the answers into available and unavailable
 * lists. CheckForUpdates drives the run, and GetUpdatesToProcess scans discovery folders for .csu
 * files and groups them by project, loading each project's settings once through
 * GetUpdateSettingsForProject. Each project then gets one connection per server, a licence report,
 * and a version query built by GetLocalItemCheckValues from file versions, dates or registry
 * values read by GetRegistryValue. Results stay in the instance lists until the next check calls
 * Reset, and progress goes to the session log passed in.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brinotro.Core.Applications;
using Brinotro.SoftwareUpdate.Model;
using Brinotro.SoftwareUpdate.Net;
using System.Text;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// Holds the results of the last check; the same instance can be reused, since each
    /// CheckForUpdates call clears both result lists first.
    /// </summary>
    public class UpdateChecker
    {
        public UpdateChecker()
        {
            this._projectSettingsDir = this.DefaultProjectSettingsDirectory;
        }
        private string _projectSettingsDir;

        private List<UpdateItem> _availableUpdates = new List<UpdateItem>();
        private List<UpdateItem> _unavailableUpdates = new List<UpdateItem>();
        private ClientLogFile _errorLog = null;
        /// <summary>
        /// Searched after the two built-in Common Files CSU folders, and still searched when
        /// IgnoreDefaultDiscoveryDirectories is true.
        /// </summary>
        private List<string> _customDiscoveryDirectories = new List<string>();
        /// <summary>
        /// When true, GetUpdatesToProcess skips the Program Files and Common Files Brinotro folders
        /// and Discovery.txt, but still searches both Common Files Brinotro\CSU folders and the
        /// custom ones.
        /// </summary>
        private bool _ignoreDefaultDiscoveryDirectories = false;
        private ClientLogFile _sessionLogFile = null;
        /// <summary>
        /// Set by CheckForUpdates when an available CSU update caused other available updates to be
        /// removed from the list.
        /// </summary>
        private bool _hasPossibleOtherUpdates = false;

        public bool HasPossibleOtherUpdates
        {
            get { return _hasPossibleOtherUpdates; }
        }

        protected string DefaultProjectSettingsDirectory
        {
            get
            {
                // Resolves to CommonApplicationData\Brinotro\CSU\Projects.
                // GetUpdateSettingsForProject builds the same path by hand rather than reading
                // this value, so changing ProjectSettingsDirectory does not change where project
                // settings are loaded from.
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                          "Brinotro" + Path.DirectorySeparatorChar + "CSU" + Path.DirectorySeparatorChar + "Projects");
            }
        }

        public string ProjectSettingsDirectory
        {
            get { return _projectSettingsDir; }
            set { _projectSettingsDir = value; }
        }

        public List<string> CustomDiscoveryDirectories
        {
            get { return this._customDiscoveryDirectories; }
        }

        public bool IgnoreDefaultDiscoveryDirectories
        {
            get { return this._ignoreDefaultDiscoveryDirectories; }
            set { this._ignoreDefaultDiscoveryDirectories = value; }
        }

        public ClientLogFile ErrorLog
        {
            get { return this._errorLog; }
            set { this._errorLog = value; }
        }

        /// <summary>
        /// Both lists are handed out directly, so a caller that changes them changes the checker's
        /// results.
        /// </summary>
        public bool UpdatesAreAvailable { get { return _availableUpdates.Count > 0; } }
        public List<UpdateItem> AvailableUpdates
        {
            get { return _availableUpdates; }
        }
        public bool UpdatesAreUnavailable { get { return _unavailableUpdates.Count > 0; } }
        public List<UpdateItem> UnavailableUpdates
        {
            get { return _unavailableUpdates; }
        }

        private void ClearLog()
        {
            if (_sessionLogFile != null)
            {
                try
                {
                    this._sessionLogFile.ClearLog();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Writes to the session log of the current check if one was given; logging errors are
        /// swallowed so they never stop a check.
        /// </summary>
        private void LogText(string line)
        {
            if (_sessionLogFile != null)
            {
                try
                {
                    this._sessionLogFile.LogLine(line);
                }
                catch
                {
                }
            }
        }

        public void Reset()
        {
            this._availableUpdates.Clear();
            this._unavailableUpdates.Clear();
        }

        /// <summary>
        /// Stores log as the session log for this and later LogText calls, and null turns session
        /// logging off. An empty project list returns before licensing starts, so the licensing
        /// system is only initialized when there is work, and once initialized it is shut down in
        /// the finally below.
        /// </summary>
        public void CheckForUpdates(ClientLogFile log)
        {
            this._sessionLogFile = log;

            LogText("Beginning update check.");

            try
            {
                Reset();

                List<ClientUpdateSettings> updates = GetUpdatesToProcess();
                if (updates.Count == 0)
                {
                    LogText("There were no update projects found to check.");
                    return;
                }

                LogText("Initializing licensing system.");
                BrinotroLicensing.Initialize();
                // Connections are cached by lower-cased server name, so projects whose server
                // names differ only in case share one connection. A failed connect is not cached,
                // so a later project on the same server makes a new attempt.
                Dictionary<string, ICsuClientConnection> connections = new Dictionary<string, ICsuClientConnection>();

                try
                {
                    foreach (ClientUpdateSettings update in updates)
                    {
                        // The configured server may be replaced by an override from
                        // FindOverriddenServer; the cache key and the log messages use the
                        // resulting name.
                        string server = Brinotro.SoftwareUpdate.CsuUtilities.FindOverriddenServer(update.ProjectSettings.UpdateServer);

                        ICsuClientConnection connection;
                        if (connections.ContainsKey(server.ToLower()))
                        {
                            connection = connections[server.ToLower()];
                        }
                        else
                        {
                            connection = CsuClientConnectionBase.Create(server);
                            connection.Error += new ConnectionErrorEventHandler(Connection_Error);
                            try
                            {
                                LogText(string.Format("Connecting to update server: {0}", server));

                                connection.Connect();
                            }
                            catch(Exception ex)
                            {
                                LogText(string.Format("Unable to connect to {0}.", server));
                                if (_errorLog != null)
                                {
                                    this._errorLog.LogLine("Unable to connect to update server " + server, true);
                                    this._errorLog.LogLine("  " + ex.GetType().Name + ": " + ex.Message);
                                }
                             
                                // Skips only this project; the remaining projects are still
                                // checked.
                                continue;
                            }
                            connections.Add(server.ToLower(), connection);
                        }

                        LogText(string.Format("Initializing project \"{0}\"", update.ProjectSettings.ProjectName));
                        // A project the server cannot initialize is skipped together with its
                        // licence report and its applications.
                        if (!connection.InitializeProject(update.ProjectSettings.ProjectName))
                        {
                            LogText("Initialize failed.");
                            continue;
                        }

                        try
                        {
                            // Check licenses
                            foreach (string licenseSchema in connection.ProjectLicenseCodes)
                            {
                                // Licence IDs are enumerated per schema: the previous ID is passed
                                // in, starting with null, and the next one is written into
                                // outputId, whose capacity is 64 characters, until
                                // GetNextLicenseId returns false.
                                string licenseId = null;
                                StringBuilder outputId = new StringBuilder(64);
                                while (BrinotroLicensing.GetNextLicenseId(licenseSchema, licenseId, outputId, true))
                                {
                                    licenseId = outputId.ToString();
                                    // The verification state is read before notifying, so the
                                    // server is told whether this ID still needs a verification
                                    // code.
                                    bool verified = BrinotroLicensing.IsLicenseVerified(licenseSchema, outputId.ToString());

                                    string code;
                                    bool permanent;

                                    LogText(string.Format("License check for {0}", licenseId));
                                    // The third argument is true when the licence is not yet
                                    // verified. A permanent rejection disables the licence with
                                    // the returned code. Otherwise, when the server answers, an
                                    // unverified licence is verified with that code.
                                    if (connection.NotifyLicense(licenseSchema, licenseId, !verified, out code, out permanent) || permanent)
                                    {
                                        // Reached when the server accepted the notice, or reported
                                        // a permanent rejection even though the call failed; a
                                        // failed call without a permanent rejection changes
                                        // nothing.
                                        if (permanent)
                                        {
                                            LogText(string.Format("License error 0x84456743 for {0}.", licenseId));
                                            BrinotroLicensing.DisableLicense(licenseSchema, licenseId, code);
                                        }
                                        else if (!verified)
                                        {
                                            // On failure the licensing library's last error code
                                            // is logged as a number, and the check continues
                                            // either way.
                                            if (!BrinotroLicensing.VerifyLicense(licenseSchema, licenseId, code))
                                            {
                                                uint lastError = BrinotroLicensing.GetLastErrorCode();
                                                LogText(string.Format("Unable to verify license {0}, error {1}", licenseId, lastError));
                                            }
                                            else
                                            {
                                                LogText(string.Format("License {0} has been verified.", licenseId));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        catch (System.Runtime.InteropServices.SEHException ex)
                        {
                            // Only SEHException from the native licensing calls is caught here,
                            // and the project's applications are still checked afterwards; other
                            // exceptions leave the whole check through the finally blocks.
                            LogText(string.Format("An error occured during license verification: {0}", ex.Message));
                            _errorLog.LogLine("An error occured during the license verification step for project " + update.ProjectSettings.ProjectName, true);
                            _errorLog.LogLine("  " + ex.GetType().Name + ": " + ex.Message);
                        }

                        // Each .csu file of the project is checked separately against its own
                        // target directory, so a project installed in two places can yield an item
                        // per installation.
                        foreach (ClientUpdateApplicationSettings application in update.ApplicationSettings)
                        {
                            // The server's item list decides what is read on this machine; items
                            // that cannot be read are left out of currentVersions rather than sent
                            // empty.
                            List<ItemVersion> currentVersions = GetLocalItemCheckValues(connection.ProjectItemVersionInfo, application.TargetDirectory);

                            LogText("Checking for available updates.");
                            List<UpdateEditionInfo> availableUpdates = connection.AvailableEditions(currentVersions);
                            if (availableUpdates.Count > 0)
                            {
                                foreach (UpdateEditionInfo editionInfo in availableUpdates)
                                {
                                    UpdateItem item = new Brinotro.SoftwareUpdate.Client.UpdateItem(update.ProjectSettings, application, editionInfo);
                                    // Editions the server flags as unavailable are kept in a
                                    // separate list rather than dropped.
                                    if (editionInfo.IsUnavailable)
                                    {
                                        LogText(string.Format("Unavailable update found: {0}", item.AvailableEdition.Title));
                                        this._unavailableUpdates.Add(item);
                                    }
                                    else
                                    {
                                        LogText(string.Format("Available update found: {0}", item.AvailableEdition.Title));
                                        this._availableUpdates.Add(item);
                                    }
                                }
                            }
                            else
                            {
                                LogText("No updates are available.");
                            }
                        }
                    }

                    UpdateItem csuUpdate;
                    // A pending CSU update takes precedence: every other available update is
                    // removed and the unavailable list is emptied. E.g. with CSU plus two other
                    // items available, count is 3 and one item remains, so HasPossibleOtherUpdates
                    // becomes true; with CSU alone it becomes false. The name is compared exactly,
                    // so a project named csu does not match.
                    if ((csuUpdate = this._availableUpdates.Find(
                        delegate(UpdateItem item)
                        {
                            return item.ProjectSettings.ProjectName == "CSU";
                        }
                        )) != null)
                    {
                        int count = this._availableUpdates.Count;
                        this._availableUpdates.RemoveAll(
                            delegate(UpdateItem item)
                            {
                                return item.ProjectSettings.ProjectName != "CSU";
                            }
                        );
                        this._hasPossibleOtherUpdates = (count != this._availableUpdates.Count);
                        this._unavailableUpdates.Clear();
                    }
                }
                finally
                {
                    // Runs even when a project loop throws, so the licensing system is shut down
                    // and every cached connection is disposed before the exception leaves.
                    LogText("Uninitializing the licensing system.");
                    BrinotroLicensing.Uninitialize();

                    LogText("Disconnecting from the server.");
                    foreach (ICsuClientConnection connection in connections.Values)
                        connection.Dispose();
                }
            }
            finally
            {
                LogText("End of update check.");
            }
        }

        /// <summary>
        /// Splits a path such as HKEY_LOCAL_MACHINE\Software\A\B\Ver into hive, key Software\A\B
        /// and value name Ver, because the key group is greedy and stops at the last backslash. A
        /// trailing backslash, as in HKEY_LOCAL_MACHINE\Software\A\, tests only that the key
        /// exists; without it the last part is read as a value name. Returns null when the text
        /// does not match, the key or value is missing, or reading throws.
        /// </summary>
        protected string GetRegistryValue(string regPath)
        {
            string value = null;
            Match match = _registryRegex.Match(regPath);
            if (match.Success)
            {
                string path, valueName;
                RegistryKey hive;
                // The regular expression admits only these five hive names in upper case, so text
                // like hkey_local_machine does not match and yields null.
                switch (match.Groups[1].Value)
                {
                    case "HKEY_LOCAL_MACHINE":
                        hive = Registry.LocalMachine;
                        break;
                    case "HKEY_CURRENT_USER":
                        hive = Registry.CurrentUser;
                        break;
                    case "HKEY_CLASSES_ROOT":
                        hive = Registry.ClassesRoot;
                        break;
                    case "HKEY_USERS":
                        hive = Registry.Users;
                        break;
                    case "HKEY_CURRENT_CONFIG":
                        hive = Registry.CurrentConfig;
                        break;
                    default:
                        hive = Registry.CurrentUser;
                        break;
                }

                path = match.Groups[2].Value;

                try
                {
                    using (RegistryKey rk = hive.OpenSubKey(path))
                    {
                        if (rk != null)
                        {
                            // Key-presence test: an empty but non-null result lets the caller
                            // count the item as found.
                            if (string.IsNullOrEmpty(match.Groups[3].Value))
                            {
                                // They want to get the presence of the registry key rather
                                // than a value
                                value = "";
                            }
                            else
                            {
                                // (Inconsistently, you do use the value "(Default)" to get 
                                // the registry key's unnamed value, but you don't use it to
                                // test the registry key's existance.)
                                valueName = match.Groups[3].Value == "(Default)" ? null : match.Groups[3].Value;

                                // A missing value gives null and so a null result; a present value
                                // of any registry type is turned into text with ToString.
                                object regValue = rk.GetValue(valueName, null);
                                if (regValue != null)
                                {
                                    value = regValue.ToString();
                                }
                            }
                        }
                    }
                }
                catch
                {
                }
            }
            return value;
        }


        /// <summary>
        /// Builds the version list sent to AvailableEditions: one entry per item that could be
        /// read, keyed by the item name from the server rather than by the resolved local path.
        /// </summary>
        private List<ItemVersion> GetLocalItemCheckValues(IEnumerable<ItemVersionInfo> items, string applicationDirectory)
        {
            List<ItemVersion> versions = new List<ItemVersion>();
            foreach (ItemVersionInfo item in items)
            {
                // Item names are resolved against the application's target directory by
                // PathTransform, and the result is used for both files and registry paths.
                string path = PathTransform.Transform(item.ItemName, applicationDirectory);
                string sVersion;
                object objectVersion;

                try
                {
                    switch (item.ItemType)
                    {
                        case ItemVersionInfoType.File:
                            if (File.Exists(path))
                            {
                                switch (item.VersionCheckType)
                                {
                                    case AvailabilityCheckType.Version:
                                        // A file without a version resource yields a null
                                        // FileVersion and is skipped below; version text that
                                        // System.Version cannot parse throws and is skipped by the
                                        // catch.
                                        sVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(path).FileVersion;
                                        break;
                                    case AvailabilityCheckType.Date:
                                        // Written in the sortable s format so that
                                        // Convert.ToDateTime can parse it back below; the time is
                                        // local and in whole seconds.
                                        sVersion = File.GetLastWriteTime(path).ToString("s");
                                        break;
                                    case AvailabilityCheckType.Exists:
                                        // The text is the resolved path itself, which later
                                        // becomes the reported version of an existing file.
                                        sVersion = path;
                                        break;
                                    case AvailabilityCheckType.Text:
                                        sVersion = "1"; // assume it is up to date
                                        break;
                                    default:
                                        sVersion = null;
                                        break;
                                }
                            }
                            else
                            {
                                sVersion = null;
                            }
                            break;
                        case ItemVersionInfoType.RegistryValue:
                            // Registry items are parsed with the item's VersionCheckType as well.
                            // A Text or Exists item counts as present whenever the
                            // key or value exists, and Version is parsed with new Version.
                            sVersion = GetRegistryValue(path);
                            break;
                        default:
                            LogText("Unable to get the version information for an unknown type: " + path);
                            // continue here moves on to the next item, so nothing is added for an
                            // unknown item type.
                            continue;
                    }

                    if (sVersion != null)
                    {
                        switch (item.VersionCheckType)
                        {
                            case AvailabilityCheckType.Date:
                                objectVersion = Convert.ToDateTime(sVersion);
                                break;
                            case AvailabilityCheckType.Version:
                                objectVersion = new Version(sVersion);
                                break;
                            case AvailabilityCheckType.Exists:
                                objectVersion = sVersion;
                                break;
                            case AvailabilityCheckType.Text:
                                // Text items are sent with an empty string whatever was read, so
                                // only their presence reaches the server.
                                objectVersion = "";
                                break;
                            default:
                                throw new NotImplementedException("unknown version type");
                        }

                        LogText(string.Format("Obtained local version info: {0}, {1}", path, objectVersion));
                    }
                    else
                    {
                        LogText("Unable to get the version information. The item may not exist: " + path);
                        continue;
                    }
                }
                catch
                {
                    // Any exception for one item, including NotImplementedException for an unknown
                    // check type, skips only that item.
                    LogText("Unable to get the version information because an exception was thrown: " + path);
                    continue;
                }

                if (objectVersion != null)
                {
                    versions.Add(new ItemVersion()
                    {
                        ItemName = item.ItemName,
                        Version = objectVersion
                    });
                }
            }

            return versions;
        }

        /// <summary>
        /// Handles the Error event of every connection this checker creates. An exception with an
        /// empty message is logged by its type name instead, e.g. No message for TimeoutException.
        /// </summary>
        private void Connection_Error(object sender, ConnectionErrorEventArgs e)
        {
            LogText(string.Format("An error occurred: {0}", e.Exception.Message));
            if (_errorLog != null)
            {
                this._errorLog.LogLine("An error occurred in target " + e.Exception.TargetSite, true);
                this._errorLog.LogLine("  " + (e.Exception.Message.Length == 0
                    ? "No message for " + e.Exception.GetType().Name : e.Exception.Message));
            }
        }

        /// <summary>
        /// Returns the entry for projectName from existingSettings, matching names with case, or
        /// loads projectName-UpdateSettings.xml from CommonApplicationData\Brinotro\CSU\Projects
        /// and appends a new entry. A load failure throws to the caller before anything is added,
        /// so a later .csu file of the same project tries the file again.
        /// </summary>
        private ClientUpdateSettings GetUpdateSettingsForProject(string projectName, List<ClientUpdateSettings> existingSettings)
        {
            // See if the project settings already exist
            foreach (ClientUpdateSettings settings in existingSettings)
            {
                if (settings.ProjectSettings.ProjectName == projectName)
                {
                    return settings;
                }
            }

            // Load the project settings from the file.
            string fileName = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                + Path.DirectorySeparatorChar + "Brinotro"
                + Path.DirectorySeparatorChar + "CSU"
                + Path.DirectorySeparatorChar + "Projects"
                + Path.DirectorySeparatorChar + projectName + "-UpdateSettings.xml";

            LogText(string.Format("Loading project settings for \"{0}\" from \"{1}\"", projectName, fileName));
            ClientUpdateProjectSettings projectSettings = ClientUpdateProjectSerializer.LoadFromFile(fileName);

            // Create the new settings
            ClientUpdateSettings clientSettings = new ClientUpdateSettings(projectSettings);

            // Add it to the list
            existingSettings.Add(clientSettings);

            // Return it
            return clientSettings;
        }

        /// <summary>
        /// Adds folderPath and, recursively, every folder below it, skipping paths already listed.
        /// The duplicate test compares exact text, so paths differing only in case are kept twice;
        /// a missing folder is only logged.
        /// </summary>
        private void AddFolderForDiscoverySearch(string folderPath, List<string> discoveryFolders)
        {
            if (Directory.Exists(folderPath))
            {
                if (!discoveryFolders.Contains(folderPath))
                {
                    LogText(string.Format("Adding discovery folder: {0}", folderPath));
                    discoveryFolders.Add(folderPath);
                }

                try
                {
                    // All for subdirectories to the list
                    string[] scannableSubfolders = Directory.GetDirectories(folderPath, "*", SearchOption.AllDirectories);
                    foreach (string folder in scannableSubfolders)
                    {
                        // Subfolders are added without a log line, unlike the folder passed in.
                        if (Directory.Exists(folder))
                        {
                            if (!discoveryFolders.Contains(folder))
                            {
                                discoveryFolders.Add(folder);
                            }
                        }
                    }
                }
                catch (UnauthorizedAccessException)
                {
                    // ignore all unauthorized access exceptions; we just want to proceed, but there's no way to test if the caller
                    // has permissions to read the directory when we call Directory.GetDirectories above
                }
                catch (IOException)
                {
                    // The directory may have been deleted just after our test for the Existence of the directory
                }
            }
            else
            {
                LogText(string.Format("Discovery folder skipped because it does not exist: {0}", folderPath));
            }
        }


        /// <summary>
        /// Collects discovery folders in a fixed order, then reads every .csu file at the top level
        /// of each folder and groups the application settings by project. The folder order decides
        /// the order of projects, and of applications within a project, and so the order of the
        /// checks.
        /// </summary>
        private List<ClientUpdateSettings> GetUpdatesToProcess()
        {
            List<ClientUpdateSettings> updates = new List<ClientUpdateSettings>();

            List<string> discoveryFolders = new List<string>();

            // ProgramFiles(x86) is set only on 64-bit Windows, so its presence selects the extra
            // x86 folders. ProgramW6432 and CommonProgramW6432 give the 64-bit folders even to a
            // 32-bit process, and when they are absent the special folders are used.
            string programFilesX86 = Environment.GetEnvironmentVariable("ProgramFiles(x86)");
            string programFilesBitCommonX86 = Environment.GetEnvironmentVariable("CommonProgramFiles(x86)");

            string programFilesNative = Environment.GetEnvironmentVariable("ProgramW6432")
                ?? Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
            string programFilesBitCommon = Environment.GetEnvironmentVariable("CommonProgramW6432")
                ?? Environment.GetFolderPath(Environment.SpecialFolder.CommonProgramFiles);

            bool isOsX64 = programFilesX86 != null;

            AddFolderForDiscoverySearch(
                programFilesBitCommon
                + Path.DirectorySeparatorChar + "Brinotro"
                + Path.DirectorySeparatorChar + "CSU",
                discoveryFolders
                );

            if (isOsX64)
            {
                AddFolderForDiscoverySearch(
                    programFilesBitCommonX86
                    + Path.DirectorySeparatorChar + "Brinotro"
                    + Path.DirectorySeparatorChar + "CSU",
                    discoveryFolders
                    );
            }

            foreach (string discoveryDirectory in this._customDiscoveryDirectories)
            {
                AddFolderForDiscoverySearch(discoveryDirectory, discoveryFolders);
            }

            if (!_ignoreDefaultDiscoveryDirectories)
            {
                AddFolderForDiscoverySearch(programFilesNative
                    + Path.DirectorySeparatorChar + "Brinotro", discoveryFolders);

                // Common Files\Brinotro contains the CSU folder added above; its repeated paths
                // are skipped by the duplicate test.
                AddFolderForDiscoverySearch(programFilesBitCommon
                    + Path.DirectorySeparatorChar + "Brinotro", discoveryFolders);

                if (isOsX64)
                {
                    AddFolderForDiscoverySearch(programFilesX86
                        + Path.DirectorySeparatorChar + "Brinotro", discoveryFolders);
                    AddFolderForDiscoverySearch(programFilesBitCommonX86
                        + Path.DirectorySeparatorChar + "Brinotro", discoveryFolders);
                }

                string ini = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                    + Path.DirectorySeparatorChar + "Brinotro"
                    + Path.DirectorySeparatorChar + "CSU"
                    + Path.DirectorySeparatorChar + "Discovery.txt";
                if (File.Exists(ini))
                {
                    try
                    {
                        // Each line of Discovery.txt names one folder, and blank or missing
                        // folders are logged as skipped; an IO error skips the whole file.
                        string[] directories = File.ReadAllLines(ini);
                        foreach (string directory in directories)
                        {
                            AddFolderForDiscoverySearch(directory, discoveryFolders);
                        }
                    }
                    catch (IOException)
                    {
                    }
                }
            }

            foreach (string folder in discoveryFolders)
            {
                // Checked again because a folder can disappear between listing and scanning.
                if (!Directory.Exists(folder))
                    continue;

                try
                {
                    // Only files directly in each folder are read; subfolders are covered by their
                    // own entries in the list.
                    string[] csuFiles = Directory.GetFiles(folder, "*.csu", SearchOption.TopDirectoryOnly);
                    foreach (string file in csuFiles)
                    {
                        try
                        {
                            LogText(string.Format("Found application configuration file: {0}", file));

                            // A file that cannot be read is logged and skipped, and a project
                            // whose settings cannot be loaded drops just this application.
                            ClientUpdateApplicationSettings applicationSettings = ClientUpdateApplicationSettings.ReadFromFile(file);
                            LogText(string.Format("  for project \"{0}\" with target directory \"{1}\"",
                                applicationSettings.ProjectName, applicationSettings.TargetDirectory));

                            try
                            {
                                ClientUpdateSettings settings = this.GetUpdateSettingsForProject(applicationSettings.ProjectName, updates);
                                settings.ApplicationSettings.Add(applicationSettings);
                            }
                            catch (Exception)
                            {
                                this.LogText(string.Format("Unable to load project settings for project \"{0}\"", applicationSettings.ProjectName));
                            }
                        }
                        catch (Exception)
                        {
                            LogText(string.Format("Unable to load application configuration settings from file {0}", file));
                        }
                    }
                }
                catch (IOException)
                {
                }
                catch (UnauthorizedAccessException)
                {
                }
            }

            return updates;
        }

        /// <summary>
        /// Group 1 is one of the five hive names, matched with case; group 2 is the key path up to
        /// the last backslash; optional group 3 is a value name with no backslash or opening
        /// bracket.
        /// </summary>
        private Regex _registryRegex = new Regex(@"^(HKEY_(?:LOCAL_MACHINE|CURRENT_USER|CLASSES_ROOT|USERS|CURRENT_CONFIG))\\([^\]]+)\\([^\[\\]+)?$", RegexOptions.Compiled);
    }
}
