using System;
using System.Drawing;

namespace Brinotro.DocumentModel 
{
    /// <summary>
    /// Describes a CharacterStyleOverride sement of text.  The start and end of the 
    /// range indicate the union of the x/y offset positions in the source
    /// text document.  CharacterRange is not used directly in order to 
    /// extend the use of this class for other purposes like embedding extra info.  
    /// </summary>
    public class CharacterStyleAssignment : ICloneable<CharacterStyleAssignment>
    {
        private CharacterRange _range;
        private CharacterStyleOverride _style;

        /// <summary>
        /// Creates an instance of the class.  
        /// </summary>
        /// <param name="range">There are no bounds checks on the range you specify.</param>
        /// <param name="style">The style shared by a collection of styled characters 
        /// in your document.</param>
        public CharacterStyleAssignment(CharacterRange range, CharacterStyleOverride style)
        {
            // No bounds check is made against the document text, so First and Length can be
            // negative or past the end.
            _range = range;
            _style = style;
        }

        /// <summary>
        /// Gets a copy of the CharacterRange that represents the range this object formats.
        /// </summary>
        public System.Drawing.CharacterRange Range
        {
            get { return _range; }
        }

        /// <summary>
        /// Internal so that only code in this assembly can move a range after creation; the style
        /// stays fixed.
        /// </summary>
        internal void SetRange(CharacterRange range)
        {
            _range = range;
        }

        /// <summary>
        /// Gets the CharacterStyleOverride.
        /// </summary>
        public CharacterStyleOverride Style
        {
            get { return _style; }
        }

        /// <summary>
        /// Implements the ICloneable method.
        /// </summary>
        public CharacterStyleAssignment Clone()
        {
            // The range struct is copied by value and the style is deep-cloned through its own
            // Clone, so the two copies do not share style state. A null style makes this throw.
            return new CharacterStyleAssignment(_range, _style.Clone());
        }
    }
}
