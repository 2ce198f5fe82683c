namespace Brinotro.DocumentModel
{
    /// <summary>
    /// This class represents the full details of a paragraph segment assigned the paragraph 
    /// attributes.  
    /// </summary>
    public class CharacterParagraphSegment
    {
        /// <summary>
        /// All three fields are set once in the constructor and have no setters, so a segment
        /// cannot change after it is built.
        /// </summary>
        Paragraph _paragraph;
        CharacterStyleOverride _style;
        System.Drawing.CharacterRange _textRange;

        /// <summary>
        /// Initializes an instance
        /// </summary>
        /// <param name="paragraph">A valid paragraph reference</param>
        /// <param name="style">A CharacterStyleOverride instance</param>
        /// <param name="textRange">A CharacterRange instance</param>
        public CharacterParagraphSegment(Paragraph paragraph,
            CharacterStyleOverride style, System.Drawing.CharacterRange textRange)
        {
            _paragraph = paragraph;
            _style = style;
            // TextRange is relative to the paragraph, not to the whole document text, so convert
            // it before indexing into document text.
            _textRange = textRange;
        }

        /// <summary>
        /// Returns the style.
        /// </summary>
        public CharacterStyleOverride Style
        {
            get { return _style; }
        }

        /// <summary>
        /// Returns the text range within the paragraph.
        /// </summary>
        public System.Drawing.CharacterRange TextRange
        {
            get { return _textRange; }
        }

        /// <summary>
        /// Returns a reference to the containing Paragraph.
        /// </summary>
        public Paragraph Paragraph
        {
            get { return _paragraph; }
        }
    }
}
