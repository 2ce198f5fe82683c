/*
 * Describes one span of the parsed template as a kind plus a half-open range [StartPosition,
 * EndPosition) into the full source text, and produces the span's text on demand.
 */
namespace Brinotro.Core.Expressions
{
    public class TextMarkupItem
    {
        private TextMarkupType _markupType;
        private int _startPosition = 0;
        private int _endPosition = 0;
        private string _text;

        public TextMarkupItem(string text, TextMarkupType markupType, int startPosition, int endPosition)
        {
            _text = text;
            _markupType = markupType;
            _startPosition = startPosition;
            _endPosition = endPosition;
        }
        
        public int StartPosition
        {
            get
            {
                return _startPosition;
            }
        }
        
        public int EndPosition
        {
            get
            {
                return _endPosition;
            }
        }

        public int Length
        {
            get
            {
                return EndPosition - StartPosition;
            }
        }

        /// <summary>
        /// Returns the whole source text, not the span; ToString gives the span.
        /// </summary>
        public string Text
        {
            get
            {
                return _text;
            }
        }

        public TextMarkupType MarkupType
        {
            get
            {
                return _markupType;
            }
        }

        /// <summary>
        /// Extracts the span on each call; for source "Hi %Name%!" and range 3 to 9 this gives
        /// "%Name%". Ranges outside the text throw ArgumentOutOfRangeException.
        /// </summary>
        public override string ToString()
        {
            return _text.Substring(StartPosition, Length );
        }
    }
}
