/*
 * Reads the command-line switches (/c, /d and /p= with a path), opens the error and session logs
 * under the common application data folder, loads the update plans from the named plan file and
 * runs the installer window. Other code reads all of this through the static properties. When the
 * window closes, the plan file is deleted if /d was given, unless SaveUpdatePlanState has cleared
 * that flag after writing the in-memory plans back to the file. The logs must be opened before
 * anything logs, because SessionLog and ErrorLog are null until then.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;
using System.IO;
using Brinotro.SoftwareUpdate.Client;
using System.Net.Cache;


namespace Brinotro.SoftwareUpdate
{
    static class UpdateInstallerApplication
    {

        static ClientLogFile _sessionLog=null;
        static ClientLogFile _errorLog=null;

        static string _updatePlanFileName=null;
        static bool _isContinuation=false;
        static bool _deleteUpdateFileOnCompletion=false;
        static LinkedList<ApplicationUpdatePlan> _updatePlans=null;

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Switches are matched case-insensitively and unknown arguments are ignored; if /p=
            // appears twice, the later one wins.
            foreach (string s in args)
            {
                if (s.ToLower() == "/c")
                {
                    _isContinuation = true;
                }
                else if (s.ToLower() == "/d")
                {
                    _deleteUpdateFileOnCompletion = true;
                }
                else if (s.ToLower().StartsWith("/p="))
                {
                    // Only the comparison is lowercased; Substring(3) cuts the original text, so
                    // "/P=C:\Plans\a.xml" yields "C:\Plans\a.xml" with its case kept.
                    _updatePlanFileName = s.Substring(3);
                }
            }

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            
            // This has to run before any LogLine call below, since both log fields are null until
            // it returns.
            InitializeLogFiles();

            // With no /p= switch or a missing file, Main only logs and returns without opening the
            // form.
            if (_updatePlanFileName == null)
            {
                _sessionLog.LogLine("No update plan file name was specified.  Update installer is exiting.");

            }
            else if (!File.Exists(_updatePlanFileName))
            {
                _sessionLog.LogLine("The update plan file does not exist.  Update installer is exiting.");
            }
            else
            {
				try
                {
					// A plan file that cannot be loaded ends the installer before its window opens.
					_updatePlans = UpdatePlansSerializer.LoadFromFile(_updatePlanFileName);
				}
				catch (Exception ex)
				{
					_sessionLog.LogLine("The update plan file could not be read: " + ex.Message + "  Update installer is exiting.");
					// Returning here skips the finally block below, so a plan file that fails to
					// load is kept even under /d.
					return;
				}

                try
                {
                    Application.Run(new MainUpdateInstallerForm());
                }
                finally
                {
                    // The flag is read through the property after the form has closed, so a
                    // SaveUpdatePlanState call during the run, which clears it, keeps the file.
                    if (DeleteUpdateFileOnCompletion && File.Exists(UpdatePlanFileName))
                    {
                        // Delete failures are swallowed, so they cannot hide an exception thrown
                        // by Application.Run.
                        try
                        {
                            File.Delete(UpdatePlanFileName);
                        }
                        catch
                        {
						}
                    }
                }
            }
        }


        static public bool IsContinuation
        {
            get
            {
                return _isContinuation;
            }
        }

        static public bool DeleteUpdateFileOnCompletion
        {
            get 
            {
                return _deleteUpdateFileOnCompletion;
            }
        }

        /// <summary>
        /// This is null until Main has loaded the plan file, which happens before the form is
        /// created.
        /// </summary>
        static public LinkedList<ApplicationUpdatePlan> UpdatePlans
        {
            get
            {
                return _updatePlans;
            }
        }

        static public string UpdatePlanFileName
        {
            get
            {
                return _updatePlanFileName;
            }
        }

        static public ClientLogFile SessionLog
        {
            get
            {
                return _sessionLog;
            }
        }

        static public ClientLogFile ErrorLog
        {
            get
            {
                return _errorLog;
            }
        }

        static private ClientLogFile InitializeLogFile(string fileName)
        {
            // The path is CommonApplicationData, then Brinotro, CSU and Logs, joined with the
            // platform separator; CreateDirectory also creates any missing parent folders.
            string logsDir=Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData)
                    +Path.DirectorySeparatorChar
                    + "Brinotro" + Path.DirectorySeparatorChar
                    + "CSU"+Path.DirectorySeparatorChar
                    + "Logs";

            if (!Directory.Exists(logsDir))
            {
                Directory.CreateDirectory(logsDir);
            }

            ClientLogFile file=new ClientLogFile();
            file.AddTimestampByDefault=true;
            // Errors from creating the directory or opening the file are not caught here, so a log
            // that cannot be opened ends Main before the plan file is read.
            file.Open(Path.Combine(logsDir, fileName));
			return file;
		}

        static private void InitializeLogFiles()
        {
            _errorLog = InitializeLogFile("Errors.log");
            _sessionLog = InitializeLogFile("Session.log");
        }

        /// <summary>
        /// Overwrites the plan file named by /p= with the plans as they are now in memory, and keeps
        /// it even under /d, so that the installer started again on it goes on from there.
        /// </summary>
        static public void SaveUpdatePlanState()
        {
			// When no plans were loaded there is nothing to write, and the /d flag is left
			// unchanged.
			if (_updatePlans != null)
			{
				SessionLog.LogLine("Saving session state for automatic restart.");
				UpdatePlansSerializer.SaveToFile(UpdatePlanFileName, _updatePlans);
				// Clearing the flag stops the finally block in Main from deleting the file that
				// was just written.
				_deleteUpdateFileOnCompletion = false;
			}
			else
			{
				SessionLog.LogLine("No updates have begun but CSU has been asked to close by an external program");
			}
        }

    }
}
