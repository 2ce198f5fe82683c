using System;

namespace Brinotro.DocumentModel
{
    /// <summary>
    /// This class is an override to the style rendering process.
    /// To get its application AFTER the specified range is assigned from the
    /// CharacterStyleRange, you must create an instance of this class and
    /// embed it inside the CharacterStyleRange.  
    /// </summary>
    public class CharacterRangeStyleOverride
    {
        private System.Drawing.CharacterRange _range;
        private CharacterStyleOverride _style;

        /// <summary>
        /// Initializes an instance.  
        /// </summary>
        public CharacterRangeStyleOverride(System.Drawing.CharacterRange range, CharacterStyleOverride style)
        {
            // The range is a struct and is copied, but the style is held by reference, so later
            // changes to that style object show through here.
            _range = range;
            _style = style;
        }

        /// <summary>
        /// Returns a System.Drawing.CharacterRange that contains the target range
        /// </summary>
        public System.Drawing.CharacterRange Range
        {
            // Returns a copy of the range struct; changing the copy leaves this override
            // unchanged.
            get { return _range; }
        }

        /// <summary>
        /// Returns a CharacterStyleOverride that specifies the justification, font etc.
        /// </summary>
        public CharacterStyleOverride Style
        {
            // May be null, since the constructor accepts any value.
            get { return _style; }
        }
    }
}
