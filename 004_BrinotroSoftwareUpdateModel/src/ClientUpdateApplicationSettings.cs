/*
 * Holds one client application's project name and target directory, taken from the root attributes
 * of an XML settings document, and reports the installed edition's date or version. An edition
 * file name is either a path under the target directory or a bracketed registry path.
 * CurrentEditionDate and CurrentEditionVersion both use IsRegistryEditionFile to pick the source,
 * and GetRegistryEditionFileValue to read registry values. Only ReadFromFile turns TargetDirectory
 * into an absolute path; ReadFromStream and ReadFromXml leave it as written.
 */
using System;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using Microsoft.Win32;

namespace Brinotro.SoftwareUpdate.Model
{
    public class ClientUpdateApplicationSettings
    {
        private string _targetDirectory = "";
        private string _projectName = "";
        /// <summary>
        /// Matches a bracketed registry path: group 1 is the hive abbreviation, group 2 the subkey
        /// path, group 3 the value name after the last backslash. For [HKLM\Software\App\Edition]
        /// the greedy group 2 backs off to Software\App, so group 3 is Edition. A name with no
        /// second backslash, such as [HKCU\Edition], does not match and is treated as a file name.
        /// </summary>
        private Regex _registryRegex = new Regex(@"^\[(HKLM|HKCU|HKCR|HKU|HKCC)\\([^\]]+)\\([^\[\\]+)\]$", RegexOptions.Compiled);

        public string TargetDirectory { get {
            return _targetDirectory;
        } set {
            _targetDirectory = value;
        } }

        public string ProjectName { get {
            return _projectName;
        } set {
            _projectName = value;
        } }

        /// <summary>
        /// Returns DateTime.MinValue when the file is missing, the registry value can't be read, or
        /// the value doesn't convert to a date. For a plain file the result is its last write time;
        /// the file's content is not read.
        /// </summary>
        public DateTime CurrentEditionDate(string editionFileName)
        {
            object value = null;
            if (IsRegistryEditionFile(editionFileName))
            {
                value = GetRegistryEditionFileValue(editionFileName);
            }
            else
            {
                string fileName = Path.Combine(_targetDirectory, editionFileName);
                if (File.Exists(fileName))
                {
                    value = File.GetLastWriteTime(fileName);
                }
            }
            if (value != null)
            {
                DateTime date;
                try
                {
                    date = Convert.ToDateTime(value);
                }
                catch
                {
                    date = DateTime.MinValue;
                }
                return date;
            }
            return DateTime.MinValue;
        }

        protected bool IsRegistryEditionFile(string editionFileName)
        {
            return this._registryRegex.IsMatch(editionFileName);
        }
        
        /// <summary>
        /// Returns null when the name doesn't match or the read fails. Otherwise it returns the raw
        /// registry object, or the string "0.0" when the key exists but has no value of that name.
        /// </summary>
        protected object GetRegistryEditionFileValue(string editionFileName)
        {
            object result;
            Match m = this._registryRegex.Match(editionFileName);
            if (m.Success)
            {
                RegistryKey rootkey;
                switch (m.Groups[1].Value) 
                {
                    case "HKLM":
                        rootkey = Registry.LocalMachine;
                        break;
                    case "HKCU":
                        rootkey = Registry.CurrentUser;
                        break;
                    case "HKCR":
                        rootkey = Registry.ClassesRoot;
                        break;
                    case "HKU":
                        rootkey = Registry.Users;
                        break;
                    case "HKCC":
                        rootkey = Registry.CurrentConfig;
                        break;
                    default:
                        rootkey = Registry.CurrentUser;
                        break;
                }
                // OpenSubKey returns null for a missing key. The GetValue call inside the try then
                // throws and is caught, so a missing key yields null instead of an exception.
                using (RegistryKey key = rootkey.OpenSubKey(m.Groups[2].Value)) 
                {
                    try
                    {
                        result = key.GetValue(m.Groups[3].Value, "0.0");
                    }
                    catch
                    {
                        result = null;
                    }
                }
            }
            else
            {
                result = null;
            }
            return result;
        }
        

        /// <summary>
        /// Returns new Version(), that is 0.0, whenever nothing usable is found. Registry values go
        /// through ToString, so a registry string "2.1" gives 2.1, and the "0.0" default for a
        /// missing value name gives 0.0.
        /// </summary>
        public Version CurrentEditionVersion(string editionFileName)
        {
            object value = null;
            if (IsRegistryEditionFile(editionFileName))
            {
                value = GetRegistryEditionFileValue(editionFileName);
            }
            else 
            {
            string fileName = Path.Combine(_targetDirectory, editionFileName);
            if (File.Exists(fileName))
            {
                System.Diagnostics.FileVersionInfo v = System.Diagnostics.FileVersionInfo.GetVersionInfo(fileName);
                // FileVersionInfo reports null for files without a version resource, for example a
                // plain text edition file. A version string that does not parse yields 0.0.
                Version fileVersion;
                if (v.FileVersion != null)
                    return Version.TryParse(v.FileVersion, out fileVersion) ? fileVersion : new Version();
                // Reached only for files without a version resource. The whole text of the file is
                // taken as the version string, and an IOException leaves value null, so 0.0 is
                // returned.
                try
                {
                    value = File.ReadAllText(fileName);
                }
                catch (IOException)
                {
                }
            }
            }
            
            if (value != null) 
            {
            	if (!(value is string))
            		value = value.ToString();
            	try 
            	{
            		// The catches below swallow parse failures, such as a single component like
            		// "5", non-numeric parts or out-of-range numbers, and fall through to 0.0.
            		return new Version((string)value);
            	}
            	catch (ArgumentException)
            	{ }
            	catch (FormatException)
            	{ }
            	catch (OverflowException)
            	{ }
            }
            return new Version();
        }

        /// <summary>
        /// Opens the file exclusively and closes it in the finally, because ReadFromStream leaves
        /// the stream open. TargetDirectory is resolved against the settings file's folder:
        /// C:\app\client.xml with TargetDirectory ..\bin gives C:\bin, and an empty value gives
        /// C:\app.
        /// </summary>
        public static ClientUpdateApplicationSettings ReadFromFile(string fileName)
        {
            FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.None);
            try
            {
                ClientUpdateApplicationSettings settings = ReadFromStream(stream);
                settings._targetDirectory = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(fileName), settings._targetDirectory));
                return settings;
            }
            finally
            {
                stream.Close();
            }
        }

        public static ClientUpdateApplicationSettings ReadFromStream(Stream stream)
        {
            XmlReaderSettings xmlsettings = new XmlReaderSettings();
            xmlsettings.CloseInput = false;
            xmlsettings.IgnoreComments = true;
            xmlsettings.IgnoreProcessingInstructions = true;
            xmlsettings.IgnoreWhitespace = true;
            XmlReader reader = XmlReader.Create(stream, xmlsettings);

            return ReadFromXml(reader);
        }

        /// <summary>
        /// Reads only the root element's attributes. A root with another name yields an instance
        /// whose fields are both empty, and a missing ProjectName attribute leaves ProjectName
        /// null.
        /// </summary>
        public static ClientUpdateApplicationSettings ReadFromXml(XmlReader reader)
        {
            ClientUpdateApplicationSettings settings = new ClientUpdateApplicationSettings();

            reader.MoveToContent();
            if (reader.Name == "CSUProjectApplication")
            {
                settings._projectName = reader.GetAttribute("ProjectName");
                // A missing TargetDirectory stays empty, which ReadFromFile takes as the file's folder.
                settings._targetDirectory = reader.GetAttribute("TargetDirectory") ?? "";
            }

            return settings;
        }
    }
}
