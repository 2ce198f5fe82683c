using System;

namespace Brinotro.Core.Expressions
{
    public class StringExpression
    {
        /// <summary>
        /// Order matters: "\\\\" is replaced first, through a placeholder, so an escaped backslash
        /// followed by n stays a backslash and an n.
        /// </summary>
        public static string Unescape(string s)
        {
            return s.Replace( @"\\", "\0" ).Replace( @"\t", "\t" ).Replace( @"\n", "\n" ).Replace( @"\r", "\r" ).Replace( @"\p", "\r\n" ).Replace( @"\%", "%" ).Replace( "\\\"", "\"" ).Replace( "\0", "\\" );
        }
    }
}
