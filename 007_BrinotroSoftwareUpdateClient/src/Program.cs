/*
 * Runs the update client as a single Windows Forms instance. Command-line switches are parsed into
 * static flags, and if another instance is already registered under the COM ProgID, a check
 * request is forwarded to it and this process ends. Otherwise the log files are opened first,
 * because loading status and settings writes read errors to the error log. The process then
 * registers for restart with Windows and runs the message loop on an UpdaterApplicationContext.
 * Static properties expose the flags, logs, status and settings to the rest of the program, and
 * the COM application object is disposed when the loop ends.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.IO;
using Brinotro.Core.Interop;

namespace Brinotro.SoftwareUpdate.Client
{
    static class UpdateCheckApplication
    {
        private static ApplicationSettings _settings;
        private static ApplicationStatus _status;
        private static UpdaterApplicationContext _applicationContext = null;
        /// <summary>
        /// Created only in the first instance and disposed in the finally block of Main.
        /// </summary>
        private static ICsuApplicationInterface _csuRotApplication = null;
        private static ClientLogFile _errorLog = null;
        private static ClientLogFile _sessionLog = null;
        /// <summary>
        /// Main sets these once from the command line, and the read-only properties below expose
        /// them.
        /// </summary>
        private static bool _isInteractive = false;
        private static string _discoveryLocationOverride = "";
        private static bool _isStartup = false;
        private static bool _isRestart = false;
        private static bool _checkImmediately = false;
        private static bool _exitAfterCheck = false;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Subscribed before the instance check so that UI-thread exceptions are handled for
            // the whole run; the handler writes only once the error log exists.
            Application.ThreadException += new ThreadExceptionEventHandler(Application_ThreadException);

            // Switches compare without case, so /CHECK equals /check, and unknown arguments are
            // ignored. With several /discovery= arguments the last one wins, and the text after
            // the equals sign keeps its case, e.g. /Discovery=D:\Apps gives D:\Apps.
            foreach (string arg in args)
            {
                if (arg.ToLower() == "/startup") _isStartup = true;
                else if (arg.ToLower() == "/check") _checkImmediately = true;
                else if (arg.ToLower() == "/x") _exitAfterCheck = true;
                else if (arg.Equals("/restart", StringComparison.OrdinalIgnoreCase)) _isRestart = true;
                else if (arg.ToLower() == "/i") _isInteractive = true;
                else if (arg.ToLower().StartsWith("/discovery=")) _discoveryLocationOverride = arg.Substring("/discovery=".Length);
            }

            if (AlreadyRunning())
            {
                // The second process forwards only its /i and /discovery values; its /check, /x,
                // /startup and /restart are not passed on, and it then returns from Main.
                SendCommandToFirstInstance();
            }
            else
            {
                _csuRotApplication = new CsuApplication();
                try
                {
                    // Must come first, because LoadStatus and InitializeSettings write their read
                    // errors to _errorLog, which would otherwise still be null.
                    InitializeLogFiles();
                    LoadStatus();

                    // The restart command line is /restart followed by the original arguments,
                    // e.g. /check /x becomes /restart /check /x. A restarted process therefore
                    // sets _isRestart and keeps its session log instead of clearing it.
                    WindowsRestartManager.RegisterApplicationRestart("/restart " + string.Join(" ", args), ApplicationRestartFlags.None);
   
                    InitializeSettings();

                    _applicationContext = new UpdaterApplicationContext();
                    Application.Run(_applicationContext);
                }
                finally
                {
                    (_csuRotApplication as IDisposable).Dispose();
                }
            }
        }

        private static void SendCommandToFirstInstance()
        {
            ICsuApplicationInterface csu = SafeGetActiveObject();
            if (csu != null)
            {
                csu.CheckForUpdates(IsInteractive, DiscoveryLocationOverride);
            }
        }

        public static ApplicationSettings Settings
        {
            get { return _settings; }
        }

        /// <summary>
        /// Forwards to the running context; a call that arrives before Main has created the context
        /// is dropped silently.
        /// </summary>
        public static void BeginUpdateCheck(bool showInterface, string discoveryLocations)
        {
            if (_applicationContext != null)
            {
                _applicationContext.BeginUpdateCheck(showInterface, discoveryLocations);
            }
        }

        private static bool AlreadyRunning()
        {
            return (SafeGetActiveObject() != null);
        }

        /// <summary>
        /// Looks up the object in the running object table under the ProgID. Any failure, including
        /// no registered instance, yields null, which AlreadyRunning reads as no other instance.
        /// </summary>
        private static ICsuApplicationInterface SafeGetActiveObject()
        {
            ICsuApplicationInterface csu = null;
            try
            {
                csu = (ICsuApplicationInterface)Marshal.GetActiveObject("BrinotroSoftwareUpdate.Application");
            }
            catch
            {
            }
            return csu;
        }

        /// <summary>
        /// IO and XML errors are logged and replaced by default settings, so Settings is non-null
        /// afterwards; any other exception is not caught here and ends startup.
        /// </summary>
        private static void InitializeSettings()
        {
            try
            {
                _settings = ApplicationSettings.ReadDefaultSettingsFile();
            }
            catch (IOException ioex)
            {
                _errorLog.LogLine("Unable to read the default settings file: " + ApplicationSettings.DefaultSettingsFile);
                _errorLog.LogLine("  IO Error: " + ioex.Message);
            }
            catch (System.Xml.XmlException xmlex)
            {
                _errorLog.LogLine("Unable to read the default settings file: " + ApplicationSettings.DefaultSettingsFile);
                _errorLog.LogLine("  Xml Error: " + xmlex.Message);
            }

            if (_settings == null)
            {
                _settings = new ApplicationSettings();
            }
        }

        /// <summary>
        /// Because a handler is attached, Windows Forms does not show its default error dialog; the
        /// exception is only written to the error log, and a failure while logging is swallowed so
        /// the handler itself does not throw.
        /// </summary>
        private static void Application_ThreadException(object sender, System.Threading.ThreadExceptionEventArgs e)
        {
            if (_errorLog != null)
            {
                try
                {
                    _errorLog.LogLine(string.Format("An exception of type {0} was encountered in {1} with message \"{2}\"",
                        e.Exception.GetType().Name, e.Exception.TargetSite, e.Exception.Message));
                }
                catch
                {
                }
            }
        }

        public static ApplicationStatus Status
        {
            get { return _status; }
        }

        public static ClientLogFile ErrorLog
        {
            get { return _errorLog; }
        }

        public static ClientLogFile SessionLog
        {
            get { return _sessionLog; }
        }

        public static bool IsInteractive
        {
            get { return _isInteractive; }
        }

        public static string DiscoveryLocationOverride
        {
            get { return _discoveryLocationOverride; }
        }

        public static bool IsStartup
        {
            get { return _isStartup; }
        }

        public static bool IsRestart
        {
            get { return _isRestart; }
        }

        public static bool CheckImmediately
        {
            get { return _checkImmediately; }
        }

        public static bool ExitAfterCheck
        {
            get { return _exitAfterCheck; }
        }

        /// <summary>
        /// Creates CommonApplicationData\Brinotro\CSU\Logs if needed. Failures here are not
        /// caught, so they end startup.
        /// </summary>
        private static ClientLogFile InitializeLogFile(string fileName)
        {
            string dir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                        + Path.DirectorySeparatorChar + "Brinotro"
                        + Path.DirectorySeparatorChar + "CSU"
                        + Path.DirectorySeparatorChar + "Logs";

            // Create the logs directory
            if (!Directory.Exists(dir))
            {
                Directory.CreateDirectory(dir);
            }

            ClientLogFile log = new ClientLogFile();

            log.AddTimestampByDefault = true;
            log.Open(Path.Combine(dir, fileName));

            return log;
        }

        /// <summary>
        /// Both files live in the same Logs folder. The session log is emptied at each normal start
        /// but kept after a restart so its earlier entries survive, and a failure to clear it is
        /// ignored.
        /// </summary>
        private static void InitializeLogFiles()
        {
            _errorLog = InitializeLogFile("Errors.log");

            _sessionLog = InitializeLogFile("Session.log");

            if (!_isRestart)
            {
                try
                {
                    _sessionLog.ClearLog();
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Same fallback as InitializeSettings: an unreadable or malformed status file is logged
        /// and a fresh ApplicationStatus is used, so Status is non-null whenever this returns
        /// normally.
        /// </summary>
        public static void LoadStatus()
        {
            // Load the status information

            try
            {
                _status = ApplicationStatus.ReadFromDefaultFile();
            }
            catch (IOException ioex)
            {
                _errorLog.LogLine("Unable to read the status file: " + ApplicationStatus.DefaultStatusFile);
                _errorLog.LogLine("  IO Error: " + ioex.Message);
            }
            catch (System.Xml.XmlException xmlex)
            {
                _errorLog.LogLine("Unable to read the status file: " + ApplicationStatus.DefaultStatusFile);
                _errorLog.LogLine("  Xml Error: " + xmlex.Message);
            }

            if (_status == null)
            {
                _status = new ApplicationStatus();
            }
        }
    }
}
