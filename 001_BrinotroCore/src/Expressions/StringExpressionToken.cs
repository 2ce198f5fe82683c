/*
 * Immutable pair of a token type and its source text, which ToString returns; identifier tokens
 * keep their surrounding % signs.
 */
namespace Brinotro.Core.Expressions
{
    public class StringExpressionToken
    {
        private TokenTypes _tokenType;
        private string _text;

        public StringExpressionToken(TokenTypes tokenType, string text)
        {
            _tokenType = tokenType;
            _text = text;
        }

        public TokenTypes TokenType
        {
            get { return _tokenType; }
        }

        public override string ToString()
        {
            return _text;
        }
    }
}
