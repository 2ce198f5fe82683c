/*
 * Takes a snapshot of the running environment at construction: product name and version, OS name,
 * version and service pack, runtime version, processor count, and file records for the entry
 * assembly's modules and everything it references, followed recursively. AsXmlElement turns that
 * snapshot into a SystemInformation element, and WriteXml writes it to an XmlWriter. ReadXml reads
 * the same layout back and overwrites the snapshot with the saved values. Each read method
 * consumes one element up to its matching end tag, nested in the same order the writer uses.
 * Supporting file lists are filled only by reading; construction leaves them empty.
 */
namespace Brinotro.Core.Applications
{
	// Namespaces.
	using System;
	using System.Collections.Generic;
	using System.IO;
	using System.Globalization;
	using System.Reflection;
	using System.Windows.Forms;
	using System.Xml;


	/// <summary>
	/// Contains information about the system that this application is running on.
	/// </summary>
	public class SystemInformation
	{
		// ======================================================================
		// Initialization.
		// ======================================================================
		public SystemInformation()
		{
			// Field initializers run before this body, so InitializeSystemInfo rereads the same
			// sources and adds the OS name, which no initializer sets.
			InitializeSystemInfo();
			InitializeApplicationFiles();
		}
		


		// ======================================================================
		// Private variables.
		// ======================================================================
		private string _productName = Application.ProductName;
		private string _productVersion = Application.ProductVersion;
		private string _osName;
		private Version _osVersion = Environment.OSVersion.Version;
		private string _osServicePack = Environment.OSVersion.ServicePack;
		private Version _dotNetVersion = Environment.Version;
		private int _numberOfProcessors = Environment.ProcessorCount;
		
		/// <summary>
		/// Filled from the entry assembly at construction, and replaced by ReadFileList when a
		/// saved Files list is read.
		/// </summary>
		private List<ApplicationFileInformation> _applicationFileInformation = new List<ApplicationFileInformation>();
		/// <summary>
		/// Maps a list name to its files; AsXmlElement writes each entry as one SupportingFileList
		/// element.
		/// </summary>
		private Dictionary<string, List<ApplicationFileInformation>> _supportingFiles = new Dictionary<string, List<ApplicationFileInformation>>();



		


		// ======================================================================
		// Private methods.
		// ======================================================================
		/// <summary> Called by the constructor to initialize system information. </summary>
		private void InitializeSystemInfo()
		{
			_productName = Application.ProductName;
			_productVersion = Application.ProductVersion;
			_dotNetVersion = Environment.Version;
			_numberOfProcessors = Environment.ProcessorCount;

			OperatingSystem osInfo = Environment.OSVersion;
			_osVersion = osInfo.Version;
			_osServicePack = osInfo.ServicePack;
			// Unix platforms get no detail beyond the bare name.
			if (osInfo.Platform == PlatformID.Unix)
			{
				_osName = "Unix";
			}
			else
			{
				_osName = "Windows";
				switch (osInfo.Platform)
				{
					case PlatformID.Win32NT:
						// Version 6.0 gives Vista and 6.1 gives 7; any other version with major 6
						// or higher is reported as "7 or newer", so 10.0 yields "Windows 7 or
						// newer".
						if (osInfo.Version.Major >= 6)
						{
							if (osInfo.Version.Major == 6 && osInfo.Version.Minor == 0)
								_osName += " Vista";
							else if (osInfo.Version.Major == 6 && osInfo.Version.Minor == 1)
								_osName += " 7";
							else
								_osName += " 7 or newer";
						}
						else if (osInfo.Version.Major == 5)
						{
							// Minor versions 0, 1 and 2 map to 2000, XP and .NET Server; any other
							// minor under major 5 falls back to XP, and majors below 5 become NT.
							if (osInfo.Version.Major == 5 && osInfo.Version.Minor == 0)
								_osName += " 2000";
							else if (osInfo.Version.Major == 5 && osInfo.Version.Minor == 1)
								_osName += " XP";
							else if (osInfo.Version.Major == 5 && osInfo.Version.Minor == 2)
								_osName += " .NET Server";
							else
								_osName += " XP";
						}
						else
							_osName += " NT";
						break;

					case PlatformID.Win32S:
						_osName += " Win32S";
						break;

					case PlatformID.Win32Windows:
						// 4.90 gives ME and 4.10 gives 98, and any version with minor 0 gives 95;
						// any other version keeps plain "Windows".
						if (osInfo.Version.Major == 4 && osInfo.Version.Minor == 90)
							_osName += " ME";
						else if (osInfo.Version.Major == 4 && osInfo.Version.Minor == 10)
							_osName += " 98";
						else if (osInfo.Version.Minor == 0)
							_osName += " 95";
						break;

					case PlatformID.WinCE:
						_osName += " CE";
						break;
				}
			}
		}

		/// <summary>
		/// Adds a record of a missing assembly to the ApplicationFileInformation
		/// </summary>
		private void AddMissingAssemblyToApplicationFiles(string moduleName)
		{
			// moduleName here is an assembly display name rather than a path, so the record holds
			// that name resolved under the current directory, and FileExists shows whether a file
			// exists at that spot.
			ApplicationFileInformation fi = new ApplicationFileInformation(moduleName);
			_applicationFileInformation.Add(fi);
		}

		/// <summary>
		/// Adds the specified assembly, and all referenced assemblies to the ApplicationFileInformation
		/// </summary>
		/// <param name="assembly"></param>
		private void AddAssemblyToApplicationFiles(Assembly assembly)
		{
			ApplicationFileInformation fi;
			// GetModules(false) leaves out resource modules.
			foreach (Module module in assembly.GetModules(false))
			{
				fi = new ApplicationFileInformation(module.FullyQualifiedName);
				// Returning on a module that is already listed also skips that assembly's
				// references, which stops shared or circular references from being walked twice;
				// Contains compares paths ignoring case.
				if (_applicationFileInformation.Contains(fi))
					return;
				_applicationFileInformation.Add(fi);
			}

			foreach (AssemblyName refAssemblyName in assembly.GetReferencedAssemblies())
			{
				try
				{
					// ReflectionOnlyLoad reads metadata without running the assembly's code; any
					// failure, such as a reference that cannot be found, is recorded as a missing
					// entry under the reference's display name.
					AddAssemblyToApplicationFiles(Assembly.ReflectionOnlyLoad(refAssemblyName.FullName));
				}
				catch (Exception)
				{
					AddMissingAssemblyToApplicationFiles(refAssemblyName.FullName);
				}
			}
		}

		/// <summary> Called by the constructor to initialize the application file information. </summary>
		private void InitializeApplicationFiles()
		{
			// Assembly.GetEntryAssembly returns null when the process was not started from a
			// managed executable, such as under some hosts or test runners; then no files are listed.
			if (Assembly.GetEntryAssembly() != null)
				AddAssemblyToApplicationFiles(Assembly.GetEntryAssembly());
		}








		// ======================================================================
		// Properties.
		// ======================================================================
		public string ProductName
		{
			get { return _productName; }
			set { _productName = value; }
		}

		public string ProductVersion
		{
			get { return _productVersion; }
			set { _productVersion = value; }
		}

		/// <summary> Gets a list of .EXE and .DLL files that are executing for this application. </summary>
		public List<ApplicationFileInformation> ApplicationFiles
		{
			// Returns the live list, so changes callers make to it show up in later XML output.
			get { return _applicationFileInformation; }
		}

		public Dictionary<string, List<ApplicationFileInformation>> SupportingFileLists
		{
			get { return _supportingFiles; }
		}

		public string OperatingSystemName
		{
			get { return _osName; }
			set { _osName = value; }
		}

		public Version OperatingSystemVersion
		{
			get { return _osVersion; }
			set { _osVersion = value; }
		}

		public string OperatingSystemServicePack
		{
			get { return _osServicePack; }
			set { _osServicePack = value; }
		}

		public Version DotNetVersion
		{
			get { return _dotNetVersion; }
			set { _dotNetVersion = value; }
		}

		public int NumberOfProcessors
		{
			get { return _numberOfProcessors; }
			set { _numberOfProcessors = value; }
		}




		// ======================================================================
		// Public methods.
		// ======================================================================
		/// <summary> Writes system information to an XML document. </summary>
		public XmlElement AsXmlElement(XmlDocument xmlDoc)
		{
			XmlElement el;

			// Create system information element.
			XmlElement rootEl = xmlDoc.CreateElement("SystemInformation");

			// Create .NET element
			el = xmlDoc.CreateElement("DotNetVersion");
			el.InnerText = DotNetVersion.ToString();
			rootEl.AppendChild(el);

			// Create operating system element.
			XmlElement opSystemEl = xmlDoc.CreateElement("OperatingSystem");
			rootEl.AppendChild(opSystemEl);

			// Create operating system name element.
			el = xmlDoc.CreateElement("Name");
			el.InnerText = OperatingSystemName;
			opSystemEl.AppendChild(el);

			// Create operating system version element.
			el = xmlDoc.CreateElement("Version");
			el.InnerText = OperatingSystemVersion.ToString();
			opSystemEl.AppendChild(el);

			// Create operating system service pack element.
			el = xmlDoc.CreateElement("ServicePack");
			el.InnerText = OperatingSystemServicePack;
			opSystemEl.AppendChild(el);

			// Create processor count element.
			el = xmlDoc.CreateElement("NumberOfProcessors");
			el.InnerText = NumberOfProcessors.ToString();
			rootEl.AppendChild(el);


			// Create application element.
			XmlElement appEl = xmlDoc.CreateElement("Application");
			appEl.SetAttribute("ProductName", ProductName);
			appEl.SetAttribute("ProductVersion", ProductVersion.ToString());
			rootEl.AppendChild(appEl);

			// Create application files element.
			AddApplicationFilesToDom(appEl, _applicationFileInformation);

			// Create supporting files elements.
			XmlElement supFilesEl = xmlDoc.CreateElement("SupportingFiles");
			rootEl.AppendChild(supFilesEl);
			// Each entry becomes a SupportingFileList element named by its key, holding a Files
			// element built the same way as the application's own.
			foreach(string s in _supportingFiles.Keys)
			{
				el = xmlDoc.CreateElement("SupportingFileList");
				el.SetAttribute("Name", s);
				supFilesEl.AppendChild(el);

				AddApplicationFilesToDom(el, _supportingFiles[s]);
			}

			// Done!
			return rootEl;
		}



		/// <summary>
		/// Appends one Files element under parentEl with one File element per record; times use the
		/// sortable "s" pattern, which puts a dash at index 4, the mark ConvertDateTime checks for.
		/// </summary>
		private void AddApplicationFilesToDom(XmlElement parentEl, List<ApplicationFileInformation> files)
		{
			// Create application files element.
			XmlElement appFilesEl = parentEl.OwnerDocument.CreateElement("Files");
			parentEl.AppendChild(appFilesEl);

			// For each file, add an element to the document.
			XmlElement el;
			XmlElement el2;
			foreach(ApplicationFileInformation file in files)
			{
				// Create main element.
				el = parentEl.OwnerDocument.CreateElement("File");
				el.SetAttribute("Filename", file.Filename);
				// bool.ToString yields "True" or "False", which Convert.ToBoolean in
				// ReadApplicationFile reads back.
				el.SetAttribute("Exists", file.FileExists.ToString());

				// Create version element.
				el2 = parentEl.OwnerDocument.CreateElement("Version");
				el2.InnerText = file.Version.ToString();
				el.AppendChild(el2);

				// Create file creation time element.
				el2 = parentEl.OwnerDocument.CreateElement("CreationTime");
				el2.InnerText = file.CreationTime.ToString("s");
				el.AppendChild(el2);

				// Create file edit time element.
				el2 = parentEl.OwnerDocument.CreateElement("ModifiedTime");
				el2.InnerText = file.LastModifiedTime.ToString("s");
				el.AppendChild(el2);

				// Create file access time element.
				el2 = parentEl.OwnerDocument.CreateElement("AccessTime");
				el2.InnerText = file.LastAccessTime.ToString("s");
				el.AppendChild(el2);

				// Add main element to document.
				appFilesEl.AppendChild(el);
			}
		}

		public void WriteXml(System.Xml.XmlWriter writer)
		{
			// The temporary XmlDocument only creates the nodes; WriteTo copies the element and its
			// children into the writer.
			XmlDocument doc = new XmlDocument();
			XmlElement el = AsXmlElement(doc);
			el.WriteTo(writer);
		}

		/// <summary>
		/// Expects the reader on the SystemInformation start tag and returns on its end tag, so the
		/// caller's loop continues after that element.
		/// </summary>
		public void ReadXml(System.Xml.XmlReader reader)
		{
			// Escape if empty
			if (reader.IsEmptyElement)
				return;

			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						if (reader.Name == "DotNetVersion")
							_dotNetVersion = new Version(reader.ReadString());
						else if (reader.Name == "OperatingSystem")
							ReadOperatingSystem(reader);
						else if (reader.Name == "NumberOfProcessors")
							this._numberOfProcessors = Convert.ToInt32(reader.ReadString());
						else if (reader.Name == "Application")
							ReadApplication(reader);
						else if (reader.Name == "SupportingFiles")
							ReadSupportingFiles(reader);
						break;

					case XmlNodeType.EndElement:
						if (reader.Name == "SystemInformation")
							return;
						break;
				}
			}
		}

		/// <summary>
		/// Values missing from the saved OperatingSystem element keep what was already there.
		/// </summary>
		protected void ReadOperatingSystem(XmlReader reader)
		{
			// Escape if empty
			if (reader.IsEmptyElement)
				return;

			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						if (reader.Name == "Name")
							_osName = reader.ReadString();
						else if (reader.Name == "Version")
							_osVersion = new Version(reader.ReadString());
						else if (reader.Name == "ServicePack")
							_osServicePack = reader.ReadString();
						break;

					case XmlNodeType.EndElement:
						if (reader.Name == "OperatingSystem")
							return;
						break;
				}
			}
		}

		protected void ReadApplication(XmlReader reader)
		{
			// Read while the reader is still on the Application start tag; a missing attribute
			// sets the field to null.
			this._productName = reader.GetAttribute("ProductName");
			this._productVersion = reader.GetAttribute("ProductVersion");

			// Escape if empty
			if (reader.IsEmptyElement)
				return;

			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						// Files is the only child read here; its contents replace the current
						// application file list.
						if (reader.Name == "Files")
							ReadFileList(reader, this._applicationFileInformation);
						break;

					case XmlNodeType.EndElement:
						if (reader.Name == "Application")
							return;
						break;
				}
			}
		}

		private void ReadSupportingFiles(XmlReader reader)
		{
			// Escape if empty
			if (reader.IsEmptyElement)
				return;

			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						if (reader.Name == "SupportingFileList")
							ReadSupportingFileList(reader);
						break;

					case XmlNodeType.EndElement:
						if (reader.Name == "SupportingFiles")
							return;
						break;
				}
			}
		}

		private void ReadSupportingFileList(XmlReader reader)
		{
			List<ApplicationFileInformation> fileList = new List<ApplicationFileInformation>();
			// Registered before the contents are read, so an empty element still yields an empty
			// list; a name that is already in the dictionary, or a missing Name attribute, makes
			// Add throw.
			_supportingFiles.Add(reader.GetAttribute("Name"), fileList);

			// Escape if empty
			if (reader.IsEmptyElement)
				return;

			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						if (reader.Name == "Files")
							ReadFileList(reader, fileList);
						break;

					case XmlNodeType.EndElement:
						if (reader.Name == "SupportingFileList")
							return;
						break;
				}
			}
		}

		/// <summary>
		/// Clears the target first, so a second Files element under the same parent replaces the
		/// first instead of adding to it.
		/// </summary>
		private void ReadFileList(XmlReader reader, List<ApplicationFileInformation> fileList)
		{
			// Clear existing list.
			fileList.Clear();

			// Escape if empty
			if (reader.IsEmptyElement)
				return;

			// Read list.
			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						if (reader.Name == "File")
						{
							// Uses the parameterless constructor, so nothing is read from disk and
							// every value comes from the XML.
							ApplicationFileInformation fileInfo = new ApplicationFileInformation();
							ReadApplicationFile(reader, fileInfo);
							fileList.Add(fileInfo);
						}
						break;

					case XmlNodeType.EndElement:
						if (reader.Name == "Files")
							return;
						break;
				}
			}
		}

		/// <summary> Converts a string into a date, trying to use a culture-neutral format. </summary>
		internal static DateTime ConvertDateTime(string s)
		{
			// Text with a dash at index 4, as the "s" pattern writes, goes to Convert.ToDateTime
			// under the current culture; anything else is parsed as en-US. Only a FormatException
			// maps to DateTime.MinValue.
			try
			{
				if (s.Length > 4 && s[4] == '-')
					return Convert.ToDateTime(s);

				CultureInfo ci = new CultureInfo("en-US", true);
				// Month comes before day, so in "3/7/..." the 3 is the month.
				ci.DateTimeFormat.ShortDatePattern = "M/d/yyyy";
				return DateTime.Parse(s, ci);
			}
			catch(FormatException)
			{
				return DateTime.MinValue;
			}
		}

		private void ReadApplicationFile(XmlReader reader, ApplicationFileInformation fileInfo)
		{
			fileInfo.Filename = reader.GetAttribute("Filename");
			// Convert.ToBoolean accepts "True" or "False" in any letter case, and a missing
			// attribute (null) converts to false.
			fileInfo.FileExists = Convert.ToBoolean(reader.GetAttribute("Exists"));

			// Escape if empty
			if (reader.IsEmptyElement)
				return;

			while(reader.Read())
			{
				switch(reader.NodeType)
				{
					case XmlNodeType.Element:
						// A File element with no Version child keeps the 0.0 default from the
						// field initializer.
						if (reader.Name == "Version")
							fileInfo.Version = new Version(reader.ReadString());
						else if (reader.Name == "CreationTime")
							fileInfo.CreationTime = ConvertDateTime(reader.ReadString());
						else if (reader.Name == "ModifiedTime")
							fileInfo.LastModifiedTime = ConvertDateTime(reader.ReadString());
						else if (reader.Name == "AccessTime")
							fileInfo.LastAccessTime = ConvertDateTime(reader.ReadString());
						break;

					case XmlNodeType.EndElement:
						if (reader.Name == "File")
							return;
						break;
				}
			}
		}
	}
}
