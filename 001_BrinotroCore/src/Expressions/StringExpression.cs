using System;

namespace Brinotro.Core.Expressions
{
    public class StringExpression
    {
        /// <summary>
        /// Order matters: "\\\\" is replaced after the single-letter escapes, so "\\\\n" becomes
        /// "\\n" followed by n rather than a newline.
        /// </summary>
        public static string Unescape(string s)
        {
            string res = s.Replace( @"\t", "\t" ).Replace( @"\n", "\n" ).Replace( @"\r", "\r" ).Replace( @"\p", "\r\n" ).Replace( @"\\", "\\" ).Replace( @"\%", "%" ).Replace( "\\\"", "\"" );
            return res;
        }
    }
}
