/*
 * Splits text into literal runs and %name% identifier tokens, then builds a result from them. Each
 * identifier whose name is in the field collection is replaced by that field's AsString, and each
 * literal is unescaped with StringExpression.Unescape. Parse must run before Evaluate and
 * GetIdentifiers. The collection is stored by reference, so values are read when Evaluate runs.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Brinotro.Core.Expressions
{
    public class StringExpressionEvaluator
    {
        private LinkedList<StringExpressionToken> _tokens = new LinkedList<StringExpressionToken>();
        private FieldCollection _fields;
        private string _text;

        public LinkedList<StringExpressionToken> Tokens
        {
            get { return _tokens; }
        }

        public void Parse( string s, FieldCollection fields )
        {
            _tokens.Clear();
            _fields = fields;
            _text = s;
            int idX, offset;
            offset = 0;
            // For "Hi %Name%!" this yields the literal "Hi ", the identifier "%Name%" and the
            // literal "!"; "%%" yields an identifier with an empty name.
            while( (idX = s.IndexOf('%', offset ) ) >= 0 )
            {
                // find expressions
                if( offset < idX )
                {
                    _tokens.AddLast( new StringExpressionToken( TokenTypes.StringLiteral, _text.Substring( offset, idX - offset ) ) );
                    offset = idX;
                }
                int id2 = s.IndexOf( '%', idX + 1 );
                if( id2 < 0 )
                {
                    // An unmatched '%' ends the scan, and the text from it onward becomes the
                    // final literal.
                    break;
                }

                _tokens.AddLast( new StringExpressionToken( TokenTypes.Identifier, _text.Substring( idX, id2 - idX + 1 ) ) );
                offset = id2 + 1;
            }

            // A final literal is always added, even when empty.
            _tokens.AddLast( new StringExpressionToken( TokenTypes.StringLiteral, _text.Substring( offset, _text.Length - offset ) ) );
        }

        public string Evaluate()
        {
            StringBuilder res = new StringBuilder();

            for( LinkedListNode<StringExpressionToken> tnode = _tokens.First; tnode != null; tnode = tnode.Next )
            {
                res.Append( TokenValue( tnode.Value ) );
            }

            
            return res.ToString();
        }

        public string Evaluate(string s, FieldCollection fields)
        {
            Parse( s, fields );
            return Evaluate();
        }

        public string TokenValue(StringExpressionToken token)
        {
            switch( token.TokenType )
            {
            
                case TokenTypes.Identifier:
                    string ident = token.ToString().Substring( 1, token.ToString().Length - 2 );
                    if( _fields.ContainsField( ident ) )
                    {
                        return _fields[ ident ].AsString();
                    }
                    else
                    {
                        // Unknown names are output unchanged, with their % signs.
                        return token.ToString();
                    }

                case TokenTypes.StringLiteral:
                    return StringExpression.Unescape( token.ToString() );
            }
            return "";
        }

        /// <summary>
        /// Returns each identifier name once, without % signs, in the order first met, whether or
        /// not the collection holds it.
        /// </summary>
        public List<string> GetIdentifiers()
        {
            List<string> idents = new List<string>();

            foreach( StringExpressionToken t in _tokens )
            {
                if( t.TokenType == TokenTypes.Identifier )
                {
                    // strip the %s
                    string key = t.ToString().Substring(1, t.ToString().Length - 2 );
                    if (!idents.Contains(key))
                    {
                        idents.Add(key);
                    }
                }
            }

            return idents;
        }

        /// <summary>
        /// Returns the text from the last Parse, or null before any.
        /// </summary>
        public override string ToString()
        {
            return _text;
        }
    }
}
