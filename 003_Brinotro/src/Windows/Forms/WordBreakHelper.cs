/*
 * Decides where text may be broken between words. A table lists each break character with the
 * positions it allows and optional regex tests on the characters just before and after it.
 * IsWordBreakChar tests one index against the table, and the Find methods scan backward or forward
 * for the nearest index that passes, optionally asking a callback to confirm. The line parser uses
 * the backward search with an After position and a callback that rejects NoBreaks text.
 */
using System;
using System.Text.RegularExpressions;

namespace Brinotro.Windows.Forms
{
    public struct WordBreakChar
    {
        private char _char;
        private WordBreakPosition _allowedPosition;
        /// <summary>
        /// Each regex is matched against a single neighbouring character. A null regex accepts any
        /// neighbour.
        /// </summary>
        private Regex _validIfMatchesBefore, _validIfMatchesAfter;

        public WordBreakChar(char c)
            : this(c, WordBreakPosition.Any)
        {
        }

        public WordBreakChar(char c, WordBreakPosition allowedPosition)
            : this(c, allowedPosition, null, null)
        {
        }

        public WordBreakChar(char c, WordBreakPosition allowedPosition, Regex validIfMatchesBefore, Regex validIfMatchesAfter)
        {
            _char = c;
            _allowedPosition = allowedPosition;
            _validIfMatchesBefore = validIfMatchesBefore;
            _validIfMatchesAfter = validIfMatchesAfter;
        }

        public char Char
        {
            get { return _char; }
        }

        public WordBreakPosition AllowedPosition
        {
            get { return _allowedPosition; }
        }

        public bool IsValidBefore(char c)
        {
            // True when no rule is set or the preceding character matches it.
            return _validIfMatchesBefore == null || _validIfMatchesBefore.IsMatch(c.ToString());
        }

        public bool IsValidAfter(char c)
        {
            return _validIfMatchesAfter == null || _validIfMatchesAfter.IsMatch(c.ToString());
        }

    }

    public class WordBreakHelper
    {
        /// <summary>
        /// Punctuation breaks only between non-digit and non-alphanumeric neighbours. Example:
        /// "1,000" and "a,b" give no break at the comma, while "a, b" does. '(' allows only Before,
        /// and ')' allows only After and only when the next character is not a letter or digit.
        /// </summary>
        protected static WordBreakChar[] WordBreakCharacters = new WordBreakChar[]
        {
            new WordBreakChar(' '),
            new WordBreakChar('\t'),
            new WordBreakChar('\r'),
            new WordBreakChar('\n'),
            new WordBreakChar(',', WordBreakPosition.Any, new Regex(@"[^0-9]", RegexOptions.Compiled), new Regex(@"[^A-Za-z0-9]", RegexOptions.Compiled)),
            new WordBreakChar('.', WordBreakPosition.Any, new Regex(@"[^0-9]", RegexOptions.Compiled), new Regex(@"[^A-Za-z0-9]", RegexOptions.Compiled)),
            new WordBreakChar('?', WordBreakPosition.Any, new Regex(@"[^0-9]", RegexOptions.Compiled), new Regex(@"[^A-Za-z0-9]", RegexOptions.Compiled)),
            new WordBreakChar('!', WordBreakPosition.Any, new Regex(@"[^0-9]", RegexOptions.Compiled), new Regex(@"[^A-Za-z0-9]", RegexOptions.Compiled)),
            new WordBreakChar(':', WordBreakPosition.Any, new Regex(@"[^0-9]", RegexOptions.Compiled), new Regex(@"[^A-Za-z0-9]", RegexOptions.Compiled)),
            new WordBreakChar(';', WordBreakPosition.Any, new Regex(@"[^0-9]", RegexOptions.Compiled), new Regex(@"[^A-Za-z0-9]", RegexOptions.Compiled)),
            new WordBreakChar('-'),
            new WordBreakChar('(', WordBreakPosition.Before),
            new WordBreakChar(')', WordBreakPosition.After, null, new Regex(@"[^A-Za-z0-9]", RegexOptions.Compiled))
        };

        /// <summary>
        /// Tested as flags: an entry counts only if it has every bit of the asked position. For
        /// example, '(' fails any query for After.
        /// </summary>
        public static bool IsWordBreakChar(string text, int charIndex, WordBreakPosition position)
        {
            for (int i = 0; i < WordBreakCharacters.Length; i++)
            {
                // Entries are tried in table order, and a failed neighbour test moves on to the
                // next entry. No character appears twice, so that ends in false.
                if (WordBreakCharacters[i].Char == text[charIndex])
                {
                    // Check if the match is the allowed position for validity (we try not to
                    // do the regex test as often as possible)
                    if ((WordBreakCharacters[i].AllowedPosition & position) == position)
                    {
                        // IsValidBefore checks the preceding character and IsValidAfter the
                        // following one; at either end of the text the check is skipped.
                        if (charIndex > 0 && !WordBreakCharacters[i].IsValidBefore(text[charIndex-1]))
                        {
                            continue;
                        }
                        if (charIndex < text.Length - 1 && !WordBreakCharacters[i].IsValidAfter(text[charIndex+1]))
                        {
                            continue;
                        }
                        return true;
                    }
                }
            }
            return false;
        }

        public static bool IsWordBreakAtIndex(string text, int index, WordBreakPosition position)
        {
            return IsWordBreakChar(text, index, position);
        }

        public static int FindPreviousWordBreak(string s, int startAt, WordBreakPosition breakPosition)
        {
            return FindPreviousWordBreak(s, startAt, breakPosition, null, null);
        }

        public static int FindPreviousWordBreak(string s, int startAt, WordBreakPosition breakPosition, ValidWordBreakDelegate validWordBreakCallback, object callbackData)
        {
            // Starts one before startAt, so startAt itself is never returned. After returns the
            // break character's own index, and Before returns the index after it. -1 means no
            // break was found, which the parser treats as too early to use.
            for (int index = startAt - 1; index >= 0; index--)
            {
                if (IsWordBreakAtIndex(s, index, breakPosition))
                {
                    // The callback can reject a break the table allows, as the parser does for
                    // NoBreaks text.
                    if (validWordBreakCallback == null || validWordBreakCallback(s, index, callbackData) == true)
                    {
                        switch (breakPosition)
                        {
                            case WordBreakPosition.Before:
                                return index + 1;
                            case WordBreakPosition.After:
                                return index;
                        }
                    }
                }
            }
            return -1;
        }

        /// <summary>
        /// Defaults to the Before position.
        /// </summary>
        public static int FindPreviousWordBreak(string s, int startAt)
        {
            return FindPreviousWordBreak(s, startAt, WordBreakPosition.Before);
        }


        public static int FindNextWordBreak(string s, int startAt, WordBreakPosition breakPosition)
        {
            // Includes startAt. Example: "f(x) y" with After skips '(' (Before only), accepts ')'
            // because a space follows it, and returns 4.
            for (int index = startAt; index < s.Length; index++)
            {
                if (IsWordBreakAtIndex(s, index, breakPosition))
                {
                    switch (breakPosition)
                    {
                        case WordBreakPosition.Before:
                            return index;
                        case WordBreakPosition.After:
                            return index + 1;
                    }
                }
            }
            return -1;
        }

        public static int FindNextWordBreak(string s, int startAt)
        {
            // Defaults to the Before position.
            return FindNextWordBreak(s, startAt, WordBreakPosition.Before);
        }


    }
}
