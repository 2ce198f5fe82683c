/*
 * Holds a table from compiled regular expressions to character style overrides, which callers fill
 * through the indexer and later walk through RegexEntries to match text and fetch each pattern's
 * style.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace Brinotro.DocumentModel
{
    /// <summary>
    /// Maps regular expressions to CharacterStyleOverride objects.
    /// </summary>
    public class CharacterStyleOverrideExpressions
    {
        /// <summary>
        /// Regex keys compare by object identity, so two Regex objects built from the same pattern
        /// make two separate entries.
        /// </summary>
        Dictionary<Regex, CharacterStyleOverride> _formatMap =
            new Dictionary<Regex, CharacterStyleOverride>();

        public CharacterStyleOverride this[Regex regex]
        {
            get
            {
                // A missing pattern yields null, not a default style.
                return _formatMap.ContainsKey(regex) ?
                    _formatMap[regex] : null;
            }
            set
            {
                if(!_formatMap.ContainsKey(regex))
                {
                    _formatMap.Add(regex, value);
                }
                else
                {
                    _formatMap[regex] = value;
                }
            }
        }

        public int Count
        {
            get { return _formatMap.Count; }
        }

        public void Clear()
        {
            _formatMap.Clear();
        }

        public ICollection<Regex> RegexEntries
        {
            get { return _formatMap.Keys; }
        }
    }
}
