/*
 * Converts between a list of string attributes and one space-separated protocol line. Quotes, CR
 * and LF are replaced with character entities. Any value that contains a space or is empty is
 * wrapped in quotes, so DecodeAttributeLine can split the line back into the same list.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Brinotro.SoftwareUpdate.Net
{
    public class ProtocolHelper
    {
        public static Version DefaultVersion
        {
            // Each call returns a new Version instance equal to 1.0.
            get { return new Version(1, 0); }
        }

        public static string EncodeAttribute( string attribute )
        {
            if ( attribute.Contains( "\"" ) )
                attribute = attribute.Replace( "\"", "&quot;" );

            if ( attribute.Contains( "\r" ) )
                attribute = attribute.Replace( "\r", "&#13;" );
            if ( attribute.Contains( "\n" ) )
                attribute = attribute.Replace( "\n", "&#10;" );

            // Quoting keeps an empty value as a placeholder. It is written as two quote
            // characters, which DecodeAttributeLine reads back as one empty attribute, so the
            // attributes after it keep their positions.
            if ( attribute.Contains( " " ) || attribute == "" )
                attribute = "\"" + attribute + "\"";
            return attribute;
        }

        public static string DecodeAttribute( string attribute )
        {
            // The outer quotes are stripped before entities are replaced, so an escaped &quot;
            // inside the value is never taken for one of them.
            if ( attribute.StartsWith( "\"" ) && attribute.EndsWith( "\"" ) )
                attribute = attribute.Substring( 1, attribute.Length - 2 );

            if ( attribute.Contains( "&quot;" ) )
                attribute = attribute.Replace( "&quot;", "\"" );

            attribute = attribute.Replace( "&#13;", "\r" ).Replace( "&#10;", "\n" );
            return attribute;
        }

        public static string EncodeAttributeLine( List<string> attributes )
        {
            StringBuilder builder = new StringBuilder();
            foreach ( string attribute in attributes )
            {
                builder.Append( " " );
                builder.Append( EncodeAttribute( attribute ) );
            }
            // Trim drops the space that was added before the first attribute.
            return builder.ToString().Trim();
        }

        public static List<string> DecodeAttributeLine( string line )
        {
            List<string> attributes = new List<string>();

            bool inQuotes = false;
            int pos = 0;
            // Trace for ` 1.0 "My Project"`: the space at index 4 closes the token 1.0. The quote
            // at 5 starts quoted mode because it begins a token, and the inner space is ignored.
            // The quote at 16 closes `"My Project"`, which decodes to My Project. A quote in the
            // middle of an unquoted token stays as a literal character.
            for ( int index = 0 ; index < line.Length ; index++ )
            {
                switch ( line[ index ] )
                {
                    case ' ':
                        if ( !inQuotes )
                        {
                            string nonQuotedAttribute = line.Substring( pos, index - pos );
                            if ( nonQuotedAttribute.Trim() != "" )
                                attributes.Add( DecodeAttribute( nonQuotedAttribute ) );
                            pos = index + 1;
                        }
                        break;
                    case '"':
                        if ( inQuotes )
                        {
                            inQuotes = false;
                            string quotedAttribute = line.Substring( pos, index - pos + 1 );
                            if ( quotedAttribute.Trim() != "" )
                                attributes.Add( DecodeAttribute( quotedAttribute ) );
                            pos = index + 1;
                        }
                        else if ( pos == index )
                        {
                            inQuotes = true;
                        }
                        break;
                }

                // On the last character, any token that is still open is flushed. An unclosed
                // quoted token keeps its opening quote, because DecodeAttribute strips only a
                // matched pair.
                if ( index == line.Length - 1 && pos <= index )
                {
                    string lastAttribute = line.Substring( pos, index - pos + 1 );
                    if ( lastAttribute.Trim() != "" )
                        attributes.Add( DecodeAttribute( lastAttribute ) );
                }
            }

            return attributes;
        }
    }
}
