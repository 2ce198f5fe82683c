/*
 * Describes one edition of an update project: its identity, display text, a version or date that
 * orders it, the files and registry settings it carries, and rules for which installed editions
 * may receive it. IsLaterThan compares two editions by date or by version, depending on
 * VersionCheckType. IsAvailableTo tests an installed edition's value against the Availability
 * rule, using the same version or date field. Collections are exposed as mutable lists with no
 * setters, so callers fill them in place.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace Brinotro.SoftwareUpdate.Model
{
	public class UpdateProjectEdition
	{
		/// <summary>
		/// Each new instance gets a fresh Guid, which the setter can replace.
		/// </summary>
		private Guid _guid = Guid.NewGuid();
		public Guid Guid
		{
			get { return _guid; }
			set { _guid = value; }
		}

		private string _editionFileName = "";
		public string EditionFileName
		{
			get { return _editionFileName; }
		}
		/// <summary>
		/// Derived from EditionFileName on each read, so it follows SetEditionFileName.
		/// </summary>
		public string EditionDirectory
		{
			get { return Path.GetDirectoryName(_editionFileName); }
		}
		/// <summary>
		/// EditionFileName has no setter, so this method is the only way to change it.
		/// </summary>
		public void SetEditionFileName(string fileName)
		{
			_editionFileName = fileName;
		}

		private string _projectName = "";
		public string ProjectName
		{
			get { return _projectName; }
			set { _projectName = value; }
		}

		private string _title = "";
		public string Title
		{
			get { return _title; }
			set { _title = value; }
		}

		private string _description = "";
		public string Description
		{
			get { return _description; }
			set { _description = value; }
		}

		/// <summary>
		/// new Version() is 0.0 and Date starts at MinValue, so an unset edition compares as the
		/// earliest of its kind.
		/// </summary>
		private Version _version = new Version();
		private VersionCheckType _versionCheckType;
		public Version Version
		{
			get { return _version; }
			set { _version = value; }
		}

		private DateTime _date = DateTime.MinValue;
		public DateTime Date
		{
			get { return _date; }
			set { _date = value; }
		}

		private string _dateDisplayFormat = "";
		public string DateDisplayFormat
		{
			get { return _dateDisplayFormat; }
			set { _dateDisplayFormat = value; }
		}

		public VersionCheckType VersionCheckType
		{
			get { return _versionCheckType; }
			set { _versionCheckType = value; }
		}

		private string _availabilityGroup = "";
		public string AvailabilityGroup
		{
			get { return _availabilityGroup; }
			set { _availabilityGroup = value; }
		}

		private bool _replacesPreviousAvailableVersions = true;
		public bool ReplacesPreviousAvailableVersions
		{
			get { return _replacesPreviousAvailableVersions; }
			set { _replacesPreviousAvailableVersions = value; }
		}

		private bool _isTestMode = false;
		public bool IsTestMode
		{
			get { return _isTestMode; }
			set { _isTestMode = value; }
		}

		private List<UpdateEditionFile> _files = new List<UpdateEditionFile>();
		public List<UpdateEditionFile> Files
		{
			get { return _files; }
		}

		/// <summary>
		/// Recomputed on every read by summing SourceFileSize over Files; an empty list gives 0.
		/// </summary>
		public long SizeInBytes
		{
			get
			{
				long size = 0;
				foreach (UpdateEditionFile editionFile in _files)
				{
					size += editionFile.SourceFileSize;
				}
				return size;
			}
		}

		private List<UpdateEditionDependency> _editionDependencies = new List<UpdateEditionDependency>();
		public List<UpdateEditionDependency> EditionDependencies
		{
			get { return _editionDependencies; }
		}

		private UpdateAvailability _availability;
		public UpdateAvailability Availability
		{
			get { return _availability; }
			set { _availability = value; }
		}

		/// <summary>
		/// Holds DateTime or Version values boxed as object. IsAvailableTo matches only entries
		/// whose runtime type equals that of the queried value.
		/// </summary>
		private List<object> _editionsAvailableTo = new List<object>();
		public List<object> EditionsAvailableTo
		{
			get { return _editionsAvailableTo; }
		}

		/// <summary>
		/// Returns true, without comparing values, when the other edition uses a different check
		/// type. With matching types, this edition's Date or Version must be strictly greater: 2.1
		/// against 2.0 gives true, and equal values give false.
		/// </summary>
		public bool IsLaterThan(UpdateProjectEdition edition)
		{
			if (edition.VersionCheckType == VersionCheckType)
			{
				if (edition.VersionCheckType == VersionCheckType.Date)
				{
					return edition.Date < Date;
				}
				else
				{
					return edition.Version < Version;
				}
			}
			else
			{
				return true;
			}
		}

		public bool IsAvailableTo(object editionValue)
		{
			switch (_availability)
			{
				// A value of the matching kind counts unless it equals this edition's own value. A
				// value of the other kind gives false, and a value that is neither DateTime nor
				// Version gives true.
				case UpdateAvailability.AnyEdition:
					if (editionValue is DateTime)
					{
						return VersionCheckType == VersionCheckType.Date && (DateTime)editionValue != _date;
					}
					else if (editionValue is Version)
					{
						return VersionCheckType == VersionCheckType.Version && (Version)editionValue != _version;
					}
					return true;
				// Requires a strictly earlier value of the matching kind: with this edition at
				// 2.0, an installed 1.5 gives true and 2.0 gives false. Other types fall through
				// to false.
				case UpdateAvailability.AllPreviousEditions:
					if (editionValue is DateTime)
					{
						return _versionCheckType == VersionCheckType.Date && (DateTime)editionValue < _date;
					}
					else if (editionValue is Version)
					{
						return _versionCheckType == VersionCheckType.Version && (Version)editionValue < _version;
					}
					break;

				// VersionCheckType is not consulted here; only the list decides. GetType is called
				// on editionValue, so a null value raises NullReferenceException when the list is
				// not empty.
				case UpdateAvailability.SpecifiedEditions:
					foreach (object o in _editionsAvailableTo)
					{
						if (editionValue.GetType() == o.GetType())
						{
							if (editionValue is DateTime && (DateTime)o == (DateTime)editionValue)
							{
								return true;
							}
							else if (editionValue is Version && (Version)o == (Version)editionValue)
							{
								return true;
							}
						}
					}
					break;
			}
			return false;
		}

		private bool _isEnabled = true;
		public bool IsEnabled
		{
			get { return _isEnabled; }
			set { _isEnabled = value; }
		}

		private string _noLicenseUrl = "";
		public string NoLicenseUrl
		{
			get { return _noLicenseUrl; }
			set { _noLicenseUrl = value; }
		}

		private string _noLicenseMessage = "";
		public string NoLicenseMessage
		{
			get { return _noLicenseMessage; }
			set { _noLicenseMessage = value; }
		}

		/// <summary>
		/// Held as one unparsed string; this class does not interpret it.
		/// </summary>
		private string _requiredLicenseCodes = "";
		public string RequiredLicenseCodes
		{
			get { return _requiredLicenseCodes; }
			set { _requiredLicenseCodes = value; }
		}

		private List<RegistrySettings> _registry = new List<RegistrySettings>();
		public List<RegistrySettings> Registry
		{
			get { return _registry; }
		}
	}
}
