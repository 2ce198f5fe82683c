/*
 * Base class for update-server connections: the static Create factory picks an HTTP or CSU-server
 * subclass from the server string, and subclasses supply the transport operations declared
 * abstract here. Shared helpers gather client details for those subclasses: a machine identifier
 * from the licensing library, the computer name, a text summary of installed licenses, and a
 * test-mode flag read from a developer INI file. A connection may be owned by a
 * ConnectionProvider; Dispose hands it back to that owner, or disconnects it directly when there
 * is none. Failures in the license summary are reported through the Error event rather than
 * thrown.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Brinotro.SoftwareUpdate.Model;
using System.Windows.Forms;
using System.Web;
using System.Text;

namespace Brinotro.SoftwareUpdate.Net
{
    #region CsuClientConnectionBase
    public abstract class CsuClientConnectionBase : ICsuClientConnection, IDisposable
    {
        private ConnectionProvider _owner;

        /// <summary>
        /// With no owner, Dispose disconnects the connection itself instead of releasing it to a
        /// provider.
        /// </summary>
        public CsuClientConnectionBase(string serverString) : this(serverString, null) { }

        public CsuClientConnectionBase(string serverString, ConnectionProvider owner)
        {
            _serverString = serverString;
            _owner = owner;
        }

        /// <summary>
        /// A connection can have only one owner; attaching a second time throws, so detach first to
        /// move it to another provider.
        /// </summary>
        internal void AttachToProvider(ConnectionProvider owner)
        {
            if (_owner == null)
                _owner = owner;
            else
                throw new InvalidOperationException("Connection is already attached to a provider");
        }

        /// <summary>
        /// Only the current owner can detach; a call from any other provider is silently ignored.
        /// </summary>
        internal void DetachFromProvider(ConnectionProvider owner)
        {
            if (_owner == owner)
                _owner = null;
        }

        /// <summary>
        /// Initializes the licensing library, reads the identifier into a 64-character buffer and
        /// always uninitializes in the finally block. Any failure, including a false result from
        /// GetMachineIdentifier, yields an empty string instead of an exception.
        /// </summary>
        protected string GetClientIdentifier()
        {
            System.Text.StringBuilder buffer = new System.Text.StringBuilder(64);
            try
            {
                Core.Applications.BrinotroLicensing.Initialize();
                try
                {
                    if (Core.Applications.BrinotroLicensing.GetMachineIdentifier(buffer))
                        return buffer.ToString();
                    else
                        throw new Exception("Can't get machine identifier");
                }
                finally
                {
                    Core.Applications.BrinotroLicensing.Uninitialize();
                }
            }
            catch (Exception)
            {
                return "";
            }
        }

        protected string GetComputerName()
        {
            return Environment.MachineName;
        }

        /// <summary>
        /// Builds one line per license, with fields separated by '|': id, product code, license
        /// date, product expiry and update expiry, with dates in sortable "s" format. An expiry
        /// field is left empty when its subscription flag is off, e.g.
        /// "ID|CODE|2020-01-05T00:00:00||" keeps five fields. Returns whatever was built before any
        /// exception, which is passed to InvokeError.
        /// </summary>
        protected string GetLicenseSummary()
        {
            System.Text.StringBuilder builder = new StringBuilder();
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + System.IO.Path.DirectorySeparatorChar + "Brinotro" + System.IO.Path.DirectorySeparatorChar + "Licensing";
            try
            {
                if (Directory.Exists(dir))
                    foreach (string sub in Directory.GetDirectories(dir))
                    {
                        // Drops the parent path and its separator, leaving only the subfolder
                        // name, which is passed to the licensing calls.
                        string s = sub.Substring(dir.Length + 1);

                        string lastId = null;
                        System.Text.StringBuilder buffer = new StringBuilder(64);
                        // Walks the licenses of this subfolder by passing the previous id back in;
                        // lastId must advance each pass or the loop would keep returning the same
                        // entry.
                        while (Core.Applications.BrinotroLicensing.GetNextLicenseId(s, lastId, buffer,false))
                        {
                            Core.Applications.LicenseData info = Core.Applications.LicenseData.Create();
                            if (Core.Applications.BrinotroLicensing.GetLicenseInfo(s, buffer.ToString(), ref info))
                            {
                                builder.Append(info.GetId());
                                builder.Append('|');
                                builder.Append(info.GetProductCode());
                                builder.Append('|');
                                builder.Append(info.licenseDate.AsDateTime().ToString("s"));
                                builder.Append('|');
                                if (info.bIsProductSubscription)
                                    builder.Append(info.productExpiration.AsDateTime().ToString("s"));
                                builder.Append('|');
                                if (info.bIsUpdateSubscription)
                                    builder.Append(info.updateExpiration.AsDateTime().ToString("s"));
                                builder.AppendLine();
                            }
                            lastId = info.GetId();
                        }
                    }
            }
            catch (Exception ex)
            {
                InvokeError(ex);
            }
            // Return the builder as a string
            return builder.ToString();
        }

        /// <summary>
        /// Returns true only when Developer.ini exists and its [Testing] section has Enabled=True
        /// (case-insensitive). A missing file, missing key or any read error gives false; the first
        /// Enabled key found in that section decides the result.
        /// </summary>
        protected virtual bool IsTestMode()
        {
            // Try and read the developer settings file from the CSU data dir
            try
            {
                string tempDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + System.IO.Path.DirectorySeparatorChar + "Brinotro" +
                    System.IO.Path.DirectorySeparatorChar + "CSU" + System.IO.Path.DirectorySeparatorChar + "Developer.ini";

                // Must exist
                if (!File.Exists(tempDir))
                    return false;

                // Otherwise, read and look for testing == true
                using (FileStream fs = File.OpenRead(tempDir))
                {
                    StreamReader reader = new StreamReader(fs);

                    // Scan for stuff, very basic initialization format right now
                    string currentSection = null;
                    string line;
                    while ((line = reader.ReadLine()) != null)
                    {
                        line = line.Trim();
                        // A bracketed line switches the current section; key/value lines before
                        // the first section header are ignored.
                        if (line.StartsWith("[") && line.EndsWith("]"))
                            currentSection = line.Substring(1, line.Length - 2);
                        else if (line.Trim() != "")
                            if (currentSection != null && currentSection.Equals("Testing", StringComparison.OrdinalIgnoreCase))
                            {
                                // Should be a KVP
                                int equalsIdx = line.IndexOf('=');
                                if (equalsIdx >= 0)
                                {
                                    // Splits on the first '=', so "Enabled = true" yields key
                                    // "Enabled" and value "true".
                                    string key = line.Substring(0, equalsIdx).Trim(), val = line.Substring(equalsIdx + 1).Trim();
                                    if (key.Equals("Enabled", StringComparison.OrdinalIgnoreCase))
                                        return val.Equals("True", StringComparison.OrdinalIgnoreCase);
                                }
                            }
                    }
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        public static ICsuClientConnection Create(string serverString)
        {
            return Create(serverString, null);
        }

        public static ICsuClientConnection Create(string serverString, ConnectionProvider owner)
        {
            if (serverString.StartsWith("http://"))
                return new HttpCsuClientConnection(serverString, owner);
            if (serverString.StartsWith("csu://") || serverString.EndsWith(":9200"))
                return new CsuServerClientConnection(serverString, owner);
            else
                throw new NotImplementedException("The connection type has not been implemented");
        }

        #region ICsuClientConnection Members

        public abstract void Connect();

        public abstract void Disconnect();

        public abstract bool IsConnected { get; }

        public abstract bool InitializeProject(string projectName);

        public abstract string CurrentProjectName { get; }

        public abstract bool EditionFile(System.Guid editionId, string fileName, System.IO.Stream targetStream);
        /// <summary>
        /// Returns the subclass's success flag; the target file is opened even when the download
        /// then fails.
        /// </summary>
        public bool EditionFile(System.Guid editionId, string fileName, string targetFilename)
        {
            // Open a stream on the target file
            bool success = false;
            // OpenOrCreate does not truncate an existing file, so older content longer than the
            // new data would remain.
            using (FileStream targetStream = new FileStream(targetFilename, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write, System.IO.FileShare.None))
            {
                success = EditionFile(editionId, fileName, targetStream);

                // Cutting the file at the write position removes leftover bytes from a longer
                // previous file; on failure the file is left as written.
                if (success)
                    targetStream.SetLength(targetStream.Position);
            }
            return success;
            
        }

        public abstract UpdateProjectEdition EditionDetails(System.Guid editionId);

        public abstract IEnumerable<string> ProjectLicenseCodes { get; }
        public abstract IEnumerable<ItemVersionInfo> ProjectItemVersionInfo { get; }

        public abstract List<UpdateEditionInfo> AvailableEditions(System.Version currentEdition, DateTime currentDate);

        public abstract List<UpdateEditionInfo> AvailableEditions(IEnumerable<ItemVersion> itemVersions);

        public abstract bool NotifyLicense(string productCode, string licenseId, bool requiresVerification, out string verificationCode, out bool bRejected);


        #region Event raisers

        /// <summary>
        /// Raising with no subscribers does nothing, so errors go unreported unless a handler is
        /// attached.
        /// </summary>
        public void OnError(ConnectionErrorEventArgs e)
        {
            if (Error != null)
                Error(this, e);
        }

        public void OnEditionFileProgress(ConnectionProgressEventArgs e)
        {
            if (EditionFileProgress != null) EditionFileProgress(this, e);
        }
        #endregion
        /// <summary>
        /// Wraps the exception in event args and raises Error; used by GetLicenseSummary to report
        /// failures without throwing.
        /// </summary>
        public void InvokeError(Exception exception)
        {
            OnError(new ConnectionErrorEventArgs(exception));
        }
        #region IDisposable Members

        /// <summary>
        /// An owned connection is handed back to its provider, which then decides whether to
        /// disconnect; an unowned one is disconnected only if still connected.
        /// </summary>
        public void Dispose()
        {
            if (_owner != null)
                _owner.ReleaseConnection(this);
            else if (IsConnected)
                Disconnect();
        }

        #endregion

        private string _serverString;

        public string ServerString
        {
            get { return _serverString; }
        }
        public event SoftwareUpdate.Model.ConnectionProgressEventHandler EditionFileProgress;

        public event SoftwareUpdate.Model.ConnectionErrorEventHandler Error;
    }
    #endregion
}
