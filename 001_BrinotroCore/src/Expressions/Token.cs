/*
 * Immutable pair of a token type and its text value, which ToString returns.
 */
namespace Brinotro.Core.Expressions
{
    public class Token
    {
        private TokenTypes _tokenType;
        private string _value;

        public Token(TokenTypes type, string value)
        {
            _tokenType = type;
            _value = value;
        }

        public TokenTypes TokenType
        {
            get { return _tokenType; }
        }

        public override string ToString()
        {
            return _value;
        }
    }
}
