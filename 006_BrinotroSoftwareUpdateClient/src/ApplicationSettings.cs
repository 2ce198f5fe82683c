/*
 * Holds the update client's user settings: whether to check automatically, the check interval,
 * launch on startup, and showing unavailable updates. They are stored as the attributes of one XML
 * element. Reading runs from ReadDefaultSettingsFile or ReadFromFile through ReadFromStream, which
 * builds an XmlReader, to ReadFromXml, which fills a new instance; writing mirrors this through
 * WriteToFile, WriteToStream and WriteToXml. The XML layers leave the stream open, so the file
 * layer owns closing it. A missing default file yields the field defaults rather than an error.
 */
using System;
using System.IO;
using System.Xml;
using System.Text;

namespace Brinotro.SoftwareUpdate.Client
{
    /// <summary>
    /// Contains the general settings for Update Client.
    /// </summary>
    public class ApplicationSettings
    {
        /// <summary>
        /// Stored and parsed by member name, so renaming a member makes files holding the old name
        /// fall back to the default Day.
        /// </summary>
        public enum IntervalType
        {
            Hour,
            Day,
            Week,
            Month
        }
        
        #region Members
        /// <summary>
        /// These defaults are what a missing file or a non-CSUSettings root yields.
        /// </summary>
        private bool _checkAutomatically = true;
        private IntervalType _intervalType = IntervalType.Day;
        private bool _launchOnStartup = true;
        private bool _showUnavailableUpdates = true;
        #endregion
        
        #region Defaults
        public static string DefaultSettingsFile
        {
            get
            {
                // CommonApplicationData is shared by all accounts on the machine, so every user
                // reads and writes the same file.
                string path = Environment.GetFolderPath( Environment.SpecialFolder.CommonApplicationData );
                return Path.Combine( path, "Fabrikam" + Path.DirectorySeparatorChar + "CSU" + Path.DirectorySeparatorChar + "Settings.xml" );
            }
        }
        #endregion
        
        #region Properties
        /// <summary>
        /// Gets and sets the interval for checking for updates.
        /// </summary>
        public IntervalType Interval
        {
            get { return _intervalType; }
            set { _intervalType = value; }
        }
        
        /// <summary>
        /// Gets and sets whether to check for updates automatically in the background.
        /// </summary>
        public bool CheckAutomatically
        {
            get { return _checkAutomatically; }
            set { _checkAutomatically = value; }
        }
        
        /// <summary>
        /// Gets and sets whether to launch Update Client on startup.
        /// </summary>
        public bool LaunchOnStartup
        {
            get { return _launchOnStartup; }
            set { _launchOnStartup = value; }
        }
        
        /// <summary>
        /// Gets and sets whether to show unavailable update information to the user.
        /// </summary>
        public bool ShowUnavailableUpdates
        {
            get { return _showUnavailableUpdates; }
            set { _showUnavailableUpdates = value; }
        }
        #endregion
        
        #region Serialization
        public static ApplicationSettings ReadDefaultSettingsFile()
        {
            // A file that exists but cannot be opened or parsed lets the exception through to the
            // caller.
            if( File.Exists( DefaultSettingsFile ) )
            {
                return ReadFromFile( DefaultSettingsFile );
            }
            else
            {
                return new ApplicationSettings();
            }
        }
        
        public static ApplicationSettings ReadFromFile( string fileName )
        {
            // FileShare.Read lets other readers open the file at the same time but keeps writers
            // out while it is open.
            FileStream fs = new FileStream( fileName, FileMode.Open, FileAccess.Read, FileShare.Read );

            try
            {
                return ReadFromStream( fs );
            }
            finally
            {
                fs.Close();
            }
        }

        public static ApplicationSettings ReadFromStream( Stream stream )
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // Keeping the stream open leaves closing it to ReadFromFile's finally block.
            settings.CloseInput = false;
            settings.IgnoreComments = true;
            settings.IgnoreProcessingInstructions = true;
            settings.IgnoreWhitespace = true;
            XmlReader reader = XmlReader.Create( stream, settings );

            return ReadFromXml( reader );
        }

        public static ApplicationSettings ReadFromXml( XmlReader reader )
        {
            ApplicationSettings settings = new ApplicationSettings();
            // MoveToContent skips the declaration so Name is the root element; any other root
            // returns the defaults untouched.
            reader.MoveToContent();

            if( reader.Name == "CSUSettings" )
            {
                // A missing or malformed FileFormat makes the Version constructor throw, and that
                // exception leaves this method.
                Version fileFormat = new Version( reader.GetAttribute( "FileFormat" ) );
                // A missing attribute gives null, which converts to false rather than the default
                // true; text other than true or false in any case throws FormatException.
                settings._checkAutomatically = Convert.ToBoolean( reader.GetAttribute( "CheckAutomatically" ) );
                settings._launchOnStartup = Convert.ToBoolean( reader.GetAttribute( "LaunchOnStartup" ) );
                // The null check lets files without this attribute keep the default true.
                if( reader.GetAttribute( "ShowUnavailableUpdates" ) != null )
                {
                    settings._showUnavailableUpdates = Convert.ToBoolean( reader.GetAttribute( "ShowUnavailableUpdates" ) );
                }

                try
                {
                    // An unknown name or a missing attribute throws ArgumentException (null throws
                    // its subclass ArgumentNullException), so the catch below keeps Day.
                    settings._intervalType = (IntervalType)Enum.Parse( typeof( IntervalType ), reader.GetAttribute( "Interval" ) );
                }
                catch( ArgumentException )
                {
                }
            }

            return settings;
        }
        public void WriteDefaultSettingsFile()
        {
            WriteToFile( DefaultSettingsFile );
        }
        
        public void WriteToFile( string fileName )
        {
            // The folder is made first, as on a machine where nothing has been saved yet.
            Directory.CreateDirectory( Path.GetDirectoryName( fileName ) );
            // FileShare.None keeps readers out until the write is finished.
            FileStream fs = new FileStream( fileName, FileMode.OpenOrCreate, FileAccess.Write, FileShare.None );

            try
            {
                WriteToStream( fs );
                fs.Flush();
                // OpenOrCreate keeps old content, so the file is cut at the written end; for
                // example, a 300-byte old file overwritten with 250 bytes would otherwise keep 50
                // stale bytes.
                fs.SetLength( fs.Position );
            }
            finally
            {
                fs.Close();
            }
        }

        public void WriteToStream( Stream stream )
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = Encoding.UTF8;
            // Leaving the stream open lets WriteToFile still read Position, trim and close it.
            settings.CloseOutput = false;
            settings.Indent = true;
            settings.IndentChars = "\t";
            settings.NewLineOnAttributes = true;
            XmlWriter writer = XmlWriter.Create( stream, settings );

            WriteToXml( writer );
            stream.Flush();
        }

        public void WriteToXml( XmlWriter writer )
        {
            // we only support CSU settings
            writer.WriteStartElement( "CSUSettings" );
            // Always written as 1.0, because ReadFromXml cannot read the file without it.
            writer.WriteAttributeString( "FileFormat", new Version( 1, 0 ).ToString() );
            writer.WriteAttributeString( "CheckAutomatically", _checkAutomatically.ToString() );
            writer.WriteAttributeString( "LaunchOnStartup", _launchOnStartup.ToString() );
            writer.WriteAttributeString( "Interval", _intervalType.ToString() );
            writer.WriteAttributeString( "ShowUnavailableUpdates", _showUnavailableUpdates.ToString() );
            writer.WriteEndElement();
            // The writer is never closed, so this flush is what moves its buffered text into the
            // stream before the stream is trimmed.
            writer.Flush();
        }
        #endregion
    }
}
