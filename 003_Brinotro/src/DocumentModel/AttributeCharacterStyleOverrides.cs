using System.Collections.Generic;

namespace Brinotro.DocumentModel
{
    /// <summary>
    /// This data structure stores key-value pairs.  These key-value pairs map
    /// attribute name/value pairs to styles.
    /// </summary>
    public class AttributeCharacterStyleOverrides
    {
        /// <summary>
        /// Outer key is the attribute name, inner key is the attribute value. Inner keys use the
        /// value's own Equals, so boxed 1 and 1L are different entries.
        /// </summary>
        Dictionary<string, Dictionary<object, CharacterStyleOverride>> _entries =
            new Dictionary<string, Dictionary<object, CharacterStyleOverride>>();

        /// <summary>
        /// Given an attribute pair, this method will apply a style to a given text segment in Document.Text.
        /// </summary>
        /// <param name="attributeName">The attribute name.</param>
        /// <param name="attributeValue">The attribute value.</param>
        /// <param name="style">The format to apply along with the attribute</param>
        public void SetStyle(string attributeName, object attributeValue, CharacterStyleOverride style)
        {
            // The inner dictionary is created on first use for each attribute name, so GetStyle
            // never sees a name with no inner dictionary made here.
            if (!_entries.ContainsKey(attributeName))
            {
                _entries.Add(attributeName, 
                    new Dictionary<object, CharacterStyleOverride>());
            }

            // A repeated name/value pair replaces the earlier style instead of throwing.
            if (_entries[attributeName].ContainsKey(attributeValue))
            {
                _entries[attributeName][attributeValue] = style;
            }
            else
            {
                _entries[attributeName].Add(attributeValue, style);
            }
        }

        /// <summary>
        /// Given an attribute pair, returns the style if it exists.  If a style
        /// does not exist, a new default CharacterStyleOverride will be returned.  
        /// </summary>
        /// <param name="attributeName">The attribute name.</param>
        /// <param name="attributeValue">The attribute value.</param>
        /// <returns>Returns a CharacterStyleOverride</returns>
        public CharacterStyleOverride GetStyle(string attributeName, object attributeValue)
        {
            // lookup in the dictionary
            CharacterStyleOverride style = null;

            // Null for attributeName throws ArgumentNullException here, as does a null
            // attributeValue in the inner lookup.
            if (_entries.ContainsKey(attributeName))
            {
                // has key
                Dictionary<object, CharacterStyleOverride> dict = _entries[attributeName];
                if (dict != null && dict.ContainsKey(attributeValue))
                {
                    style = dict[attributeValue];
                }
            }

            // A stored null style is treated like a missing entry. Each miss returns a fresh
            // instance, so changes to it are not stored and two misses never return the same
            // object.
            return style != null ? style : new CharacterStyleOverride();
        }

        /// <summary>
        /// Clears out the internal data structure
        /// </summary>
        public void Clear()
        {
            _entries.Clear();
        }
    }
}
