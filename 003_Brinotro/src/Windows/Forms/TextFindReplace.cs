using System;
using System.Text;

#region Using Directives

using System.Text.RegularExpressions;

#endregion

namespace Brinotro.Windows.Forms
{
    /// <summary>
    /// Find/replace engine that works on any ITextFindItem. It searches backwards by reversing both
    /// the text and the pattern, then maps match positions back onto the original text.
    /// </summary>
    public class TextFindReplace
    {
        #region Public Data
        public event EventHandler EndOfSearch;
        public event EventHandler BeginReplaceAll;
        public event EventHandler EndReplaceAll;
        public TextFindReplace()
        {
        }
        #endregion

        #region Properties
        public ITextFindItem FindItem
        {
            get
            {
                return _findItem;
            }
            set
            {
                _findItem = value;
            }
        }
        /// <summary>Get or set the match type</summary>
        public TextFindMatchType MatchType
        {
            get
            {
                return _matchType;
            }
            set
            {
                _matchType = value;
            }
        }

        /// <summary>Get or set whether whole words must be matched</summary>
        public bool IsMatchWholeWord
        {
            get
            {
                return _isMatchWholeWord;
            }
            set
            {
                _isMatchWholeWord = value;
            }
        }

        /// <summary>Get or set whether case matters</summary>
        public bool IsMatchCase
        {
            get
            {
                return _isMatchCase;
            }
            set
            {
                _isMatchCase = value;
            }
        }

        /// <summary>Get or set whether to search up from the start index</summary>
        public bool IsSearchUp
        {
            get
            {
                return _isSearchUp;
            }
            set
            {
                _isSearchUp = value;
            }
        }

        /// <summary>
        /// Check if search is cancelled
        /// </summary>
        protected bool IsCancelled
        {
            get
            {
                return _isCancelled;
            }
            set
            {
                _isCancelled = value;
            }
        }
        #endregion

        #region Utility Methods
        /// <summary>Triggers an EndOfSearch event when a search fails to match</summary>
        /// <param name="e"></param>
        public void OnEndOfSearch(EventArgs e)
        {
            if (EndOfSearch != null)
                EndOfSearch(this, e);
        }

        /// <summary>Triggers a BeginReplaceAll event when ReplaceAll is called the first time</summary>
        /// <param name="e"></param>
        public void OnBeginReplaceAll(EventArgs e)
        {
            if (BeginReplaceAll != null)
                BeginReplaceAll(this, e);
        }

        /// <summary>Triggers a EndReplaceAll event when ReplaceAll finishes</summary>
        /// <param name="e"></param>
        public void OnEndReplaceAll(EventArgs e)
        {
            if (EndReplaceAll != null)
                EndReplaceAll(this, e);
        }

        /// <summary>
        /// Only ReplaceAll checks this flag, once before each replacement; it is cleared again at
        /// the start of each ReplaceAll.
        /// </summary>
        public void Cancel()
        {
            IsCancelled = true;
        }

        /// <summary>Normalizes text if it's going to be searched up</summary>
        /// <param name="s"></param>
        /// <param name="allowReverse"></param>
        /// <returns></returns>
        protected string NormalizeTextForSearch(string s, bool allowReverse)
        {
            // For "abc" with IsSearchUp set and reversal allowed, this returns "cba".
            if (_isSearchUp && allowReverse)
            {
                char[] ch = s.ToCharArray();
                Array.Reverse(ch);
                return new string(ch);
            }
            else
                return s;
        }

        /// <summary>Generates a regular expression based on the match type passed in</summary>
        protected Regex GetRegex(string findText)
        {
            return GetRegex(findText, true);
        }

        /// <summary>Generates a regular expression based on the match type passed in</summary>
        protected Regex GetRegex(string findText, bool allowReverse)
        {
            StringBuilder sb = new StringBuilder();

            if (_isMatchWholeWord)
                sb.Append(@"\b");

            // The group keeps the word-boundary anchors around the whole alternation rather than
            // just its first and last words.
            sb.Append("(");
            switch (_matchType)
            {
                case TextFindMatchType.Words:
                    // Runs of spaces give no empty alternatives. For "cat dog" the pattern is
                    // (cat|dog).
                    string[] ss = findText.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    for (int i = 0; i < ss.Length; i++)
                    {
                        // Each word is escaped so characters such as '.' or '*' are matched
                        // literally.
                        sb.Append(Regex.Escape(NormalizeTextForSearch(ss[i], allowReverse)));
                        if (i < ss.Length - 1)
                            sb.Append("|");
                    }
                    break;
                case TextFindMatchType.Phrase:
                    sb.Append(Regex.Escape(NormalizeTextForSearch(findText, allowReverse)));
                    break;
            }
            sb.Append(")");

            if (_isMatchWholeWord)
                sb.Append(@"\b");

            RegexOptions options = RegexOptions.None;
            if (!_isMatchCase)
                options |= RegexOptions.IgnoreCase;

            return new Regex(sb.ToString(), options);
        }
        #endregion

        #region Public Methods
        /// <summary>Replaces all occurences with specified text</summary>
        /// <param name="findText">Text to search for</param>
        /// <param name="replaceWith">Text to replace with</param>
        /// <returns>the number of replacements made</returns>
        public int ReplaceAll(string findText, string replaceWith)
        {
            OnBeginReplaceAll(EventArgs.Empty);
            try
            {
                IsCancelled = false;
                int count = 0;
                // Stops on cancel or when Replace returns -1. With no match left, the final
                // FindNext also raises EndOfSearch.
                while (!IsCancelled && Replace(findText, replaceWith) >= 0)
                    count++;
                return count;
            }
            finally
            {
                OnEndReplaceAll(EventArgs.Empty);
            }
        }

        /// <summary>Replaces selection if selection matches the find text and does a Find Next</summary>
        /// <param name="findText"></param>
        /// <param name="replaceWith"></param>
        /// <returns>the new index of the selection</returns>
        public int Replace(string findText, string replaceWith)
        {
            // Replaces only when the current selection already matches. Otherwise it just finds
            // the next match, so the first call usually selects and the second one replaces.
            if (IsSelectionMatch(findText) && !_findItem.Replace(_findItem.SelectionStart, _findItem.SelectionLength, replaceWith))
                return -1;
            else
                return FindNext(findText);
        }

        /// <summary>
        /// Check if current selection is an exact match depending on current
        /// find options
        /// </summary>
        /// <param name="findText">text to search for</param>
        /// <returns>true if selection is found</returns>
        protected bool IsSelectionMatch(string findText)
        {
            // Shortcut: a selection shorter than the phrase cannot be it. (With Words, one word
            // is enough.)
            if (_matchType == TextFindMatchType.Phrase && _findItem.SelectionLength < findText.Length)
                return false;

            // Reversal is turned off because the selected text is in forward order.
            Regex regex = GetRegex(findText, false); ;
            // The selection matches only when it is a whole match, as FindNext selects one.
            string selection = _findItem.Text.Substring(_findItem.SelectionStart, _findItem.SelectionLength);
            Match match = regex.Match(selection);

            return match.Length > 0 && match.Value == selection;
        }

        /// <summary>Finds the next or previous and selects any match</summary>
        /// <param name="findText">text to search for</param>
        /// <returns>index of the match or -1 if not found, this will also trigger EndOfSearch if no match found</returns>
        public int FindNext(string findText)
        {
            Regex regex = GetRegex(findText);

            // NOTE: Regex handles only forward searches properly, so we need to reverse the text
            // and the find text manually to get the proper item

            int startAt = _findItem.SelectionStart + (!_isSearchUp ? _findItem.SelectionLength : 0);
            // Converts the forward position into an offset in the reversed text. In text of length
            // 10, forward index 4 becomes reversed index 6.
            if (_isSearchUp)
                startAt = _findItem.Text.Length - startAt;

            // The regex from GetRegex is also reversed when searching up, so pattern and text
            // agree.
            string sourceText = NormalizeTextForSearch(_findItem.Text, true);
            Match match = regex.Match(sourceText, startAt);
            // An empty match (an empty search text) finds nothing.
            if (match.Success && match.Length > 0)
            {
                int reversedStartAt = match.Index;
                if (_isSearchUp)
                    reversedStartAt = _findItem.Text.Length - reversedStartAt - match.Length;
                _findItem.FoundAt(reversedStartAt, match.Length);
                return reversedStartAt;
            }
            else
            {
                OnEndOfSearch(EventArgs.Empty);
                return -1;
            }
        }
        #endregion

        #region Data
        TextFindMatchType _matchType = TextFindMatchType.Phrase;
        /// <summary>
        /// A default empty item lets calls work before FindItem is assigned.
        /// </summary>
        ITextFindItem _findItem = new TextFindItem("");
        bool _isMatchWholeWord;
        bool _isMatchCase;
        bool _isSearchUp;
        bool _isCancelled;
        #endregion
    }
}
