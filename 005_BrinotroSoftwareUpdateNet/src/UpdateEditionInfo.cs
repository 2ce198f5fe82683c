/*
 * Holds edition metadata and a comparer that sorts date-checked editions before version-checked
 * ones, and defines the line-based command protocol. ProtocolCommand keeps a command name and a
 * positional list of string attributes, and each subclass maps typed properties onto fixed slots
 * in that list. ReadFromNetwork reads one line, picks the subclass from the first word, fills its
 * attributes through ProtocolHelper.DecodeAttributeLine, pads them back to the subclass minimum
 * and then validates. WriteToStream does the reverse: it writes the name and the encoded
 * attributes, and ends the line with LF.
 */
using System;
using System.Collections.Generic;
using Brinotro.SoftwareUpdate.Model;

namespace Brinotro.SoftwareUpdate.Net
{
    /// <summary>
    /// Any date-checked edition sorts before any other edition, whatever their values: that pairing
    /// returns -1 in one order and 1 in the other. Two date editions compare by Date, and two
    /// non-date editions compare by Version, so a sorted list starts with all date editions.
    /// </summary>
    public class UpdateEditionInfoComparer : IComparer<UpdateEditionInfo>
    {
        public int Compare( UpdateEditionInfo x, UpdateEditionInfo y )
        {
            if ( x.VersionCheckType == VersionCheckType.Date )
            {
                if ( y.VersionCheckType == VersionCheckType.Date )
                    return x.Date.CompareTo( y.Date );
                else
                    return -1;
            }
            else
            {
                if ( y.VersionCheckType == VersionCheckType.Date )
                    return 1;
                else
                    return x.Version.CompareTo( y.Version );
            }
        }
    }

    /// <summary>
    /// Raised by ReadFromNetwork when the first word of a line names no known command, or when
    /// ValidateCommand rejects the command.
    /// </summary>
    public class ProtocolException : ApplicationException
    {
        public ProtocolException( string message ) : base( message )
        {
        }
    }

    /// <summary>
    /// The parameterless constructor leaves strings empty, Guid at Guid.Empty, Date at
    /// DateTime.MinValue, Version at 0.0 and the dependency list empty.
    /// </summary>
    public class UpdateEditionInfo
    {
        private VersionCheckType _versionCheckType;
        private long _sizeInBytes;
        private bool _isTestMode;
        private bool _isUnavailable;

        private Guid _guid = Guid.Empty;
        private string _title = "";
        private Version _version = new Version();
        private string _description = "";
        private DateTime _date = DateTime.MinValue;
        private string _dateDisplayFormat = "";
        private string _requiredLicenseCodes = "";
        private string _noLicenseUrl = "";
        private string _noLicenseMessage = "";

        private List<UpdateEditionDependency> _editionDependencies = new List<UpdateEditionDependency>();

        //public constructors

        public UpdateEditionInfo()
        {
        }

        /// <summary>
        /// Forwards to the full constructor with null dependencies, which leaves the dependency
        /// list empty.
        /// </summary>
        public UpdateEditionInfo( Guid guid, string title, Version version, DateTime date, string dateDisplayFormat, VersionCheckType versionCheckType, string description, long sizeInBytes, string requiredLicenseCodes, bool isTestMode, bool isUnavailable, string noLicenseUrl, string noLicenseMessage )
            : this( guid, title, version, date, dateDisplayFormat, versionCheckType, description, sizeInBytes, requiredLicenseCodes, isTestMode, isUnavailable, noLicenseUrl, noLicenseMessage, null )
        {
        }

        public UpdateEditionInfo( Guid guid, string title, Version version, DateTime date, string dateDisplayFormat, VersionCheckType versionCheckType, string description, long sizeInBytes, string requiredLicenseCodes, bool isTestMode, bool isUnavailable, string noLicenseUrl, string noLicenseMessage, IEnumerable<UpdateEditionDependency> editionDependencies )
        {
            _guid = guid;
            _title = title;
            _version = version;
            _date = date;
            _dateDisplayFormat = dateDisplayFormat;
            _versionCheckType = versionCheckType;
            _description = description;
            _sizeInBytes = sizeInBytes;
            _requiredLicenseCodes = requiredLicenseCodes;
            _isTestMode = isTestMode;
            _isUnavailable = isUnavailable;
            _noLicenseUrl = noLicenseUrl;
            _noLicenseMessage = noLicenseMessage;

            // The dependencies are copied into this object's own list. Later changes to the
            // caller's collection don't reach it, and null leaves the list empty.
            if ( editionDependencies != null )
                _editionDependencies.AddRange( editionDependencies );
        }

        //public properties

        public Guid Guid
        {
            get { return _guid; }
            set { _guid = value; }
        }

        public string Title
        {
            get { return _title; }
            set { _title = value; }
        }

        public Version Version
        {
            get { return _version; }
            set { _version = value; }
        }

        public DateTime Date
        {
            get { return _date; }
            set { _date = value; }
        }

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

        public string Description
        {
            get { return _description; }
            set { _description = value; }
        }

        public long SizeInBytes
        {
            get { return _sizeInBytes; }
            set { _sizeInBytes = value; }
        }

        /// <summary>
        /// There is no setter. Callers change dependencies through the returned list, which is this
        /// instance's own list.
        /// </summary>
        public List<UpdateEditionDependency> EditionDependencies
        {
            get { return _editionDependencies; }
        }

        public string RequiredLicenseCodes
        {
            get { return _requiredLicenseCodes; }
            set { _requiredLicenseCodes = value; }
        }

        public bool IsTestMode
        {
            get { return _isTestMode; }
            set { _isTestMode = value; }
        }

        public bool IsUnavailable
        {
            get { return _isUnavailable; }
            set { _isUnavailable = value; }
        }

        public string NoLicenseUrl
        {
            get { return _noLicenseUrl; }
            set { _noLicenseUrl = value; }
        }

        public string NoLicenseMessage
        {
            get { return _noLicenseMessage; }
            set { _noLicenseMessage = value; }
        }

        //public methods

        public static UpdateEditionInfo FromUpdateProjectEdition( UpdateProjectEdition edition, bool isUnavailable )
        {
            // The unavailability flag comes from the parameter, not from the edition. Fields and
            // properties are assigned interchangeably, since these setters only store the value.
            UpdateEditionInfo editionInfo = new UpdateEditionInfo();

            editionInfo.Guid = edition.Guid;
            editionInfo.Title = edition.Title;
            editionInfo.Version = edition.Version;
            editionInfo.Description = edition.Description;
            editionInfo.SizeInBytes = edition.SizeInBytes;
            // The edition's dependencies are appended to the list created by the field
            // initializer, so the result holds its own list.
            editionInfo.EditionDependencies.AddRange( edition.EditionDependencies );
            editionInfo._date = edition.Date;
            editionInfo._dateDisplayFormat = edition.DateDisplayFormat;
            editionInfo._versionCheckType = edition.VersionCheckType;
            editionInfo._requiredLicenseCodes = edition.RequiredLicenseCodes;
            editionInfo._isTestMode = edition.IsTestMode;
            editionInfo._isUnavailable = isUnavailable;
            editionInfo._noLicenseUrl = edition.NoLicenseUrl;
            editionInfo._noLicenseMessage = edition.NoLicenseMessage;

            return editionInfo;
        }
    }

    /// <summary>
    /// Base of every protocol command: a name plus ordered string attributes. Subclasses expose
    /// typed properties over fixed positions in the attribute list.
    /// </summary>
    public abstract class ProtocolCommand
    {
        private string _commandName;
        private List<string> _attributes = new List<string>();

        protected ProtocolCommand()
        { }

        #region protected methods

        /// <summary>
        /// Pads the list with empty strings up to count and never removes entries. Subclass
        /// constructors call it so their indexed properties work on a fresh command without going
        /// out of range.
        /// </summary>
        protected void SetMinAttributeCount( int count )
        {
            while ( _attributes.Count < count )
                _attributes.Add( "" );
        }

        #endregion protected methods

        #region public functions

        public static ProtocolCommand ReadFromNetwork( NetworkReader reader, Version protocolVersion )
        {
            // Trimming removes surrounding whitespace, including any line-ending characters, so
            // the command name starts at index 0.
            string commandLine = reader.ReadLine().Trim();
            string commandName;

            // The name is everything before the first space, or the whole line if it has no space.
            // An empty line gives an empty name, which ends in the unknown-command exception.
            if ( commandLine.Contains( " " ) )
                commandName = commandLine.Substring( 0, commandLine.IndexOf( ' ' ) );
            else
                commandName = commandLine;

            ProtocolCommand command = null;

            switch ( commandName )
            {
                case "HELLO":
                    command = new ClientGreetingCommand();
                    break;
                case "GOODBYE":
                    command = new GoodbyeCommand();
                    break;
                case "SELECTPROJECT":
                    command = new SelectProjectCommand();
                    break;
                case "DESELECTPROJECT":
                    command = new DeselectProjectCommand();
                    break;
                case "AVAILABLEEDITIONS":
                    command = new AvailableEditionsCommand();
                    break;
                case "EDITIONDETAILS":
                    command = new EditionDetailsCommand();
                    break;
                case "EDITIONFILE":
                    command = new EditionFileCommand();
                    break;
                case "NOTIFYLICENSE":
                    command = new NotifyLicenseCommand();
                    break;
                case "AVAILABLENOTIFICATIONS":
                    command = new AvailableNotificationsCommand();
                    break;
                case "NOTIFICATIONDETAILS":
                    command = new NotificationDetailsCommand();
                    break;
                case "AVAILABLECOMMERCIALS":
                    command = new AvailableCommercialsCommand();
                    break;
                case "COMMERCIALDETAILS":
                    command = new CommercialDetailsCommand();
                    break;
                default:
                    throw new ProtocolException( "Unknown command: " + commandName );
            }

            // For the line SELECTPROJECT "My Project", the remainder ` "My Project"` decodes to
            // the single attribute My Project.
            if ( commandLine.Length > commandName.Length )
            {
                // The remainder still begins with a space, which DecodeAttributeLine skips as an
                // empty token.
                List<string> attributes = ProtocolHelper.DecodeAttributeLine( commandLine.Substring( commandName.Length ) );

                // minCount is the padding set by the subclass constructor. The parsed attributes
                // replace the defaults and are padded back to that count. A bare HELLO therefore
                // still yields six empty slots, and extra attributes beyond the minimum are kept.
                int minCount = command.Attributes.Count;
                command.Attributes.Clear();
                command.Attributes.AddRange( attributes );
                while ( command.Attributes.Count < minCount )
                    command.Attributes.Add( "" );
            }

            // Validation runs only after the attributes are loaded. The base implementation
            // accepts every command.
            if ( !command.ValidateCommand( protocolVersion ) )
                throw new ProtocolException( "Invalid command format" );

            return command;
        }

        /// <summary>
        /// Writes with protocol version 0.0. The base overload does not use the version it
        /// receives.
        /// </summary>
        public virtual void WriteToStream( System.Net.Sockets.NetworkStream stream )
        {
            WriteToStream( stream, new Version() );
        }

        public virtual void WriteToStream( System.Net.Sockets.NetworkStream stream, Version protocolVersion )
        {
            // Each call creates a new writer over the shared stream. It is flushed but not
            // disposed, because disposing a StreamWriter also closes the stream beneath it. Its
            // default encoding is UTF-8 without a byte order mark.
            System.IO.StreamWriter writer = new System.IO.StreamWriter( stream );
            // Lines end with a single LF instead of the platform newline.
            writer.NewLine = "\n";
            writer.Write( CommandName );
            foreach ( string attr in Attributes )
                writer.Write( " " + ProtocolHelper.EncodeAttribute( attr ) );
            writer.WriteLine();
            writer.Flush();
        }

        #endregion public functions

        #region public properties

        public string CommandName
        {
            get { return _commandName; }
        }

        #endregion public properties

        #region protected properties

        protected void SetCommandName( string commandName )
        {
            _commandName = commandName;
        }

        /// <summary>
        /// Subclasses read and write this list by position, and ReadFromNetwork replaces its
        /// contents when parsing a line.
        /// </summary>
        protected List<string> Attributes
        {
            get { return _attributes; }
        }

        //validation

        protected virtual bool ValidateCommand( Version protocolVersion )
        {
            // Accepts every command. A subclass can override this to reject an attribute list that
            // doesn't fit the given protocol version.
            return true;
        }

        #endregion protected properties
    }

    //ClientGreetingCommand
    // HELLO w.x z.y [client GUID] "computer name" [mode] "license summary"
    // eg. HELLO 1.0 2.1 1231231 "COMP-NAME" STANDARD SECURE or HELLO 1.0 2.1 1231231 "COMP-NAME" STANDARD SUMMARY
    // recommendation: try newest protocol whilst connecting, if not accepted, fallback to the 1.0 protocol
    public class ClientGreetingCommand : ProtocolCommand
    {
        public ClientGreetingCommand()
        {
            // Six slots: protocol version, client version, identifier, computer name, mode and
            // license summary.
            SetCommandName( "HELLO" );
            SetMinAttributeCount( 6 );
        }

        /// <summary>
        /// Each property writes into a slot already created by this(), so the order of assignment
        /// doesn't matter.
        /// </summary>
        public ClientGreetingCommand( Version protocolVersion, Version clientVersion, string clientIdentifier, string computerName, SessionMode mode, string licenseSummary ) : this()
        {
            ProtocolVersion = protocolVersion;
            ClientVersion = clientVersion;
            ClientIdentifier = clientIdentifier;
            ComputerName = computerName;
            Mode = mode;
            LicenseSummary = licenseSummary;
        }

        public Version ProtocolVersion
        {
            // Parsed on every read. It throws if the slot is empty or is not a version string, and
            // a fresh command has an empty slot.
            get { return new Version( Attributes[ 0 ] ); }
            set { Attributes[ 0 ] = value.ToString(); }
        }

        public Version ClientVersion
        {
            get { return new Version( Attributes[ 1 ] ); }
            set { Attributes[ 1 ] = value.ToString(); }
        }

        public string ClientIdentifier
        {
            get { return Attributes[ 2 ]; }
            set { Attributes[ 2 ] = value; }
        }

        public string ComputerName
        {
            get { return Attributes[ 3 ]; }
            set { Attributes[ 3 ] = value; }
        }

        public string LicenseSummary
        {
            get { return Attributes[ 5 ]; }
            set { Attributes[ 5 ] = value; }
        }

        public SessionMode Mode
        {
            get
            {
                // Only the exact text TEST selects test mode. STANDARD, an empty slot or any other
                // text reads as Standard.
                string modeString = Attributes[ 4 ];
                switch ( modeString )
                {
                    case "TEST":
                        return SessionMode.Test;
                    default:
                        return SessionMode.Standard;
                }
            }
            set
            {
                // Every value other than Test is written as STANDARD, so reading it back gives
                // Standard.
                switch ( value )
                {
                    case SessionMode.Test:
                        Attributes[ 4 ] = "TEST";
                        break;
                    default:
                        Attributes[ 4 ] = "STANDARD";
                        break;
                }
            }
        }
    }

    //GoodbyeCommand
    // GOODBYE
    public class GoodbyeCommand : ProtocolCommand
    {
        public GoodbyeCommand()
        {
            SetCommandName( "GOODBYE" );
        }
    }

    //SelectProjectCommand
    // SELECTPROJECT "project name"
    // eg. SELECTPROJECT "My Project"
    public class SelectProjectCommand : ProtocolCommand
    {
        public SelectProjectCommand()
        {
            SetCommandName( "SELECTPROJECT" );
            // One slot holds the project name. A name with spaces is sent quoted, as in the
            // example above.
            SetMinAttributeCount( 1 );
        }

        public SelectProjectCommand( string projectName ) : this()
        {
            ProjectName = projectName;
        }

        public string ProjectName
        {
            get { return Attributes[ 0 ]; }
            set { Attributes[ 0 ] = value; }
        }
    }

    //NotifyLicenseCommand
    // NOTIFYLICENSE [licenseCode] [licenseGuid] [requiresLicenseVerification]
    // eg. NOTIFYLICENSE TESTLICENSE 00000000-0000-0000-400000000000000 True
    public class NotifyLicenseCommand : ProtocolCommand
    {
        public NotifyLicenseCommand()
        {
            SetCommandName( "NOTIFYLICENSE" );
            // Three slots: product code, license Guid text and verification flag.
            SetMinAttributeCount( 3 );
        }

        public string ProductCode
        {
            get { return Attributes[ 0 ]; }
            set { Attributes[ 0 ] = value; }
        }

        public string LicenseGuid
        {
            get { return Attributes[ 1 ]; }
            set { Attributes[ 1 ] = value; }
        }

        public bool RequiresVerification
        {
            // Convert.ToBoolean accepts True or False in any letter case, which matches what
            // bool.ToString writes. An empty slot, as on a fresh command, throws FormatException.
            get { return Convert.ToBoolean( Attributes[ 2 ] ); }
            set { Attributes[ 2 ] = value.ToString(); }
        }
    }

    //DeselectProjectCommand
    // DESELECTPROJECT
    public class DeselectProjectCommand : ProtocolCommand
    {
        public DeselectProjectCommand()
        {
            SetCommandName( "DESELECTPROJECT" );
        }
    }

    //AvailableEditionsCommand
    // AVAILABLEEDITIONS [version] [date]
    // eg. AVAILABLEEDITIONS 0.0 0000-00-00
    public class AvailableEditionsCommand : ProtocolCommand
    {
        public AvailableEditionsCommand()
        {
            SetCommandName( "AVAILABLEEDITIONS" );
            // Two slots: current version and current date.
            SetMinAttributeCount( 2 );
        }

        public AvailableEditionsCommand( Version currentVersion, DateTime currentDate ) : this()
        {
            CurrentVersion = currentVersion;
            CurrentDate = currentDate;
        }

        public Version CurrentVersion
        {
            // Throws if the version slot is empty or malformed.
            get { return new Version( Attributes[ 0 ] ); }
            set { Attributes[ 0 ] = value.ToString(); }
        }

        public DateTime CurrentDate
        {
            get
            {
                try
                {
                    // Only FormatException falls back to MinValue. The date is written in the
                    // sortable "s" format and read without regard to either end's culture.
                    return Convert.ToDateTime( Attributes[ 1 ], System.Globalization.CultureInfo.InvariantCulture );
                }
                catch ( FormatException )
                {
                    //return our smallest possible DateTime object if they give us a date we can't convert
                    return DateTime.MinValue;
                }
            }
            // The "s" format writes the sortable yyyy-MM-ddTHH:mm:ss pattern with no time zone.
            // The 0000-00-00 shown in the example above can't be parsed, so it reads back as
            // DateTime.MinValue.
            set { Attributes[ 1 ] = value.ToString( "s" ); }
        }
    }

    //EditionDetailsCommand
    // EDITIONDETAILS [requestedEditionType] [requestedEdition]
    // eg. EDITIONDETAILS VERSION 1.0
    public class EditionDetailsCommand : ProtocolCommand
    {
        //request the edition information, from the client
        public EditionDetailsCommand()
        {
            SetCommandName( "EDITIONDETAILS" );
            // Two slots: a type tag (DATE, VERSION or GUID), then the value in that type's text
            // form.
            SetMinAttributeCount( 2 );
        }

        public EditionDetailsCommand( object editionVersion ) : this()
        {
            EditionVersion = editionVersion;
        }

        public object EditionVersion
        {
            get
            {
                // The tag decides how slot 1 is parsed and what type the boxed result has, so
                // callers must test the type. Unlike CurrentDate, the DATE case parses with the
                // current culture. A fresh command has an empty tag and throws here.
                if ( Attributes[ 0 ] == "DATE" )
                    return Convert.ToDateTime( Attributes[ 1 ] );
                else if ( Attributes[ 0 ] == "VERSION" )
                    return new Version( Attributes[ 1 ] );
                else if ( Attributes[ 0 ] == "GUID" )
                    return new Guid( Attributes[ 1 ] );
                else
                    throw new ArgumentException( "EditionVersion is an unknown version type" );
            }
            set
            {
                // new Version(1, 0) gives the tag VERSION and the value 1.0. A DateTime uses the
                // "s" format, and a Guid uses its default hyphenated text. Any other type,
                // including null, throws ArgumentException before either slot is written.
                if ( value is DateTime )
                {
                    Attributes[ 0 ] = "DATE";
                    Attributes[ 1 ] = ( ( DateTime ) value ).ToString( "s" );
                }
                else if ( value is Version )
                {
                    Attributes[ 0 ] = "VERSION";
                    Attributes[ 1 ] = ( ( Version ) value ).ToString();
                }
                else if ( value is Guid )
                {
                    Attributes[ 0 ] = "GUID";
                    Attributes[ 1 ] = ( ( Guid ) value ).ToString();
                }
                else
                    throw new ArgumentException( "EditionVersion is an unknown version type" );
            }
        }
    }

    //EditionFileCommand
    // EDITIONFILE [requestedEditionType] [requestedEdition] "[fileName]"
    // eg. EDITIONFILE VERSION 1.0 "file.exe"
    public class EditionFileCommand : ProtocolCommand
    {
        public EditionFileCommand()
        {
            SetCommandName( "EDITIONFILE" );
            // Three slots: type tag, edition value and file name.
            SetMinAttributeCount( 3 );
        }

        public EditionFileCommand( object editionVersion, string fileName ) : this()
        {
            EditionVersion = editionVersion;
            FileName = fileName;
        }

        public object EditionVersion
        {
            get
            {
                // Follows the same tag rules as EditionDetailsCommand.EditionVersion. The file
                // name sits separately in slot 2.
                if ( Attributes[ 0 ] == "DATE" )
                    return Convert.ToDateTime( Attributes[ 1 ] );
                else if ( Attributes[ 0 ] == "VERSION" )
                    return new Version( Attributes[ 1 ] );
                else if ( Attributes[ 0 ] == "GUID" )
                    return new Guid( Attributes[ 1 ] );
                else
                    throw new ArgumentException( "EditionVersion is not a known version type" );
            }
            set
            {
                if ( value is DateTime )
                {
                    Attributes[ 0 ] = "DATE";
                    Attributes[ 1 ] = ( ( DateTime ) value ).ToString( "s" );
                }
                else if ( value is Version )
                {
                    Attributes[ 0 ] = "VERSION";
                    Attributes[ 1 ] = ( ( Version ) value ).ToString();
                }
                else if ( value is Guid )
                {
                    Attributes[ 0 ] = "GUID";
                    Attributes[ 1 ] = ( ( Guid ) value ).ToString();
                }
                else
                    throw new ArgumentException( "EditionVersion is not a known version type" );
            }
        }

        public string FileName
        {
            get { return Attributes[ 2 ]; }
            // A file name that contains spaces is quoted when written and unquoted when read, so
            // it arrives as one attribute.
            set { Attributes[ 2 ] = value; }
        }
    }

    /// <summary>
    /// This class and the three below set no name and no minimum attribute count. After
    /// ReadFromNetwork they hold exactly the attributes parsed from the line.
    /// </summary>
    public class AvailableNotificationsCommand : ProtocolCommand
    {
        public AvailableNotificationsCommand()
        {
        }
    }

    public class NotificationDetailsCommand : ProtocolCommand
    {
        public NotificationDetailsCommand()
        {
        }
    }

    public class AvailableCommercialsCommand : ProtocolCommand
    {
        public AvailableCommercialsCommand()
        {
        }
    }

    public class CommercialDetailsCommand : ProtocolCommand
    {
        public CommercialDetailsCommand()
        {
        }
    }

}
