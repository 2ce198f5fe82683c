/*
 * Parses a space-separated expression into a flat token list and evaluates it strictly left to
 * right, with no operator precedence. Parse drives GetNextToken, a character scanner that narrows
 * a flag set of candidate token types until a token is complete, and Parse checks that operands
 * and operators alternate. Parenthesised groups, @functions and quoted strings are handed to
 * nested evaluators at parse time and stored in dictionaries keyed by their tokens, where
 * Evaluate, GetReturnType and GetIdentifiers later find them. Identifiers written as %name% and
 * bare-word constants are looked up in two FieldCollections that nested group evaluators share.
 * Parse must run before Evaluate, GetReturnType or GetIdentifiers.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Brinotro.Core.Expressions
{
    /// <summary>
    /// Each instance holds the state of one parsed expression. Calling Parse again clears the
    /// tokens and nested evaluators, so a single instance never holds two expressions at once.
    /// </summary>
    public class ExpressionEvaluator
    {
        /// <summary>
        /// Index of the next character GetNextToken reads. It persists between calls, so each call
        /// resumes where the previous token ended. Parse resets it to zero.
        /// </summary>
        private int _position;
        /// <summary>
        /// Characters of the last expression passed to Parse, with one space appended. It stays
        /// null until Parse is first called, and that is what CheckParsed tests.
        /// </summary>
        private char[] _expression;
        /// <summary>
        /// Fields referenced as %name%. Parse hands this same collection object to every nested
        /// group, function and string evaluator it creates.
        /// </summary>
        private FieldCollection _identifiers;
        /// <summary>
        /// Fields looked up by bare words that are neither keywords nor literals. Nested group and
        /// function evaluators receive this same collection.
        /// </summary>
        private FieldCollection _constants;

        /// <summary>
        /// Tokens in source order, alternating operand and operator. After a successful Parse the
        /// list starts and ends with an operand. Evaluate folds over it from first to last.
        /// </summary>
        private LinkedList<Token> _tokens = new LinkedList<Token>();
        /// <summary>
        /// Nested evaluators for parenthesised groups, keyed by their token. Parse fills this map,
        /// and Evaluate, GetReturnType, GetIdentifiers and TokenObject read it.
        /// </summary>
        private Dictionary<Token, ExpressionEvaluator> _parsers = new Dictionary<Token, ExpressionEvaluator>();
        /// <summary>
        /// Function evaluators keyed by their token, including the '@' and parentheses. Parse fills
        /// them through ParseFunction, and FunctionValue and GetReturnType read them.
        /// </summary>
        private Dictionary<Token, FunctionEvaluator> _functions = new Dictionary<Token, FunctionEvaluator>();
        /// <summary>
        /// Evaluators for quoted string literals, keyed by the token with its quotes. TokenValue
        /// runs them when the literal is reached during Evaluate.
        /// </summary>
        private Dictionary<Token, StringExpressionEvaluator> _strings = new Dictionary<Token, StringExpressionEvaluator>();

        /// <summary>
        /// When true, ConstantField turns an unknown constant name into a new BooleanField built
        /// from that name instead of throwing. This applies during Parse as well as during
        /// Evaluate.
        /// </summary>
        private bool _constantsAreFalseIfNotExist = true;

        /// <summary>
        /// Both shorter constructors pass a new empty constants collection. The built-in TODAY, NOW
        /// and CRLF constants are therefore added only when null is passed explicitly for
        /// constants.
        /// </summary>
        public ExpressionEvaluator() : this(new FieldCollection()) { }
        public ExpressionEvaluator(FieldCollection identifiers) : this(identifiers, new FieldCollection()) { }
        public ExpressionEvaluator(FieldCollection identifiers, FieldCollection constants)
        {
            // A null identifiers collection leaves _identifiers null. Identifier lookups then
            // depend on a later Parse overload or the Identifiers setter supplying a collection.
            if (identifiers != null)
                _identifiers = identifiers;

            if (constants != null)
                _constants = constants;
            else
            {
                _constants = new FieldCollection();
                // TODAY and NOW are captured once, here, so they keep the construction time rather
                // than the time of each Evaluate.
                InitializeConstants();
            }
        }

        /// <summary>
        /// Read at every constant lookup, so changing it after Parse also changes how Evaluate and
        /// GetReturnType treat unknown constants.
        /// </summary>
        public bool ConstantsAreFalseIfNotExist
        {
            get { return _constantsAreFalseIfNotExist; }
            set { _constantsAreFalseIfNotExist = value; }
        }

        /// <summary>
        /// Replacing this collection after Parse affects only this evaluator's own lookups. Nested
        /// group evaluators keep the collection they were parsed with.
        /// </summary>
        public FieldCollection Identifiers
        {
            get { return _identifiers; }
            set { _identifiers = value; }
        }

        /// <summary>
        /// ConstantField reads this collection. A null value makes every constant count as missing.
        /// </summary>
        public FieldCollection Constants
        {
            get { return _constants; }
            set { _constants = value; }
        }

        /// <summary>
        /// Returns the live token list, not a copy, so a caller that modifies it changes what
        /// Evaluate computes. CheckParsed confirms only that Parse has been called.
        /// </summary>
        public LinkedList<Token> Tokens
        {
            get
            {
                CheckParsed();
                return _tokens;
            }
        }

        /// <summary>
        /// Returns the parsed text, including the space Parse appends. Before any Parse the array
        /// is null, and the string constructor then yields an empty string.
        /// </summary>
        public override string ToString()
        {
            return new string(_expression);
        }

        /// <summary>
        /// Tests only that _expression is set. Parse sets it before tokenizing, so this check also
        /// passes after a Parse call that threw.
        /// </summary>
        protected void CheckParsed()
        {
            if (_expression == null)
            {
                throw new InvalidOperationException("No expression has been successfully parsed.");
            }
        }

        /// <summary>
        /// Maps a token to the object behind it: the resolved Field for constants and identifiers,
        /// or the nested evaluator for functions, groups and string literals. Operators, number
        /// literals and boolean literals give null. Constant and identifier lookups throw in the
        /// same cases as ConstantField and IdentifierField.
        /// </summary>
        public object TokenObject(Token token)
        {
            switch (token.TokenType)
            {
                case TokenTypes.Constant:
                    return ConstantField(token.ToString());
                case TokenTypes.Function:
                    return _functions[token];
                case TokenTypes.Group:
                    return _parsers[token];
                case TokenTypes.StringLiteral:
                    return _strings[token];
                case TokenTypes.Identifier:
                    return IdentifierField(token.ToString());
                default:
                    return null;
            }
        }

        /// <summary>
        /// True when every flag in type is also set in list. A single type passes while the
        /// narrowed candidate set still allows it, and a combined type passes only if all of its
        /// flags are allowed.
        /// </summary>
        private bool TokenTypeInList(TokenTypes type, TokenTypes list)
        {
            return ((type & list) == type);
        }

        /// <summary>
        /// Scans from _position, returns one complete token and moves _position past every
        /// character it consumed. tokenType starts as Any, and each character narrows it to the
        /// types still possible. Operators, numbers and bare words end at a space, string literals
        /// at their closing quote, identifiers at their closing %, and groups and functions at the
        /// parenthesis that brings nesting back to zero. Returns null when no token completes
        /// before the characters run out; with the trailing space Parse appends, that is how Parse
        /// sees the end of input.
        /// </summary>
        private Token GetNextToken()
        {
            StringBuilder sb = new StringBuilder();
            TokenTypes tokenType = TokenTypes.Any;
            // Parenthesis depth for groups and functions. The token is returned when the depth
            // falls back to zero.
            int nested = 0;
            // Set only within a function token. Quoted text in function arguments therefore does
            // not change nesting.
            bool inQuote = false;
            // Set by a backslash in a string literal, or in a quoted part of a function. It is
            // cleared after the next character, so only that one character is escaped.
            bool inEscape = false;

            // Leading spaces are skipped here, so the loop below never sees a space before a token
            // starts. For input made only of spaces the loop does not run and null is returned.
            while (_position < _expression.Length && _expression[_position] == ' ')
                _position++;

            for (int i = _position; i < _expression.Length; i++)
            {
                // _position moves in step with i. When a token is returned, _position already
                // points just past its last character, where the next call resumes.
                _position++;
                char ch = _expression[i];

                // Each case either extends the current token, narrows its type, returns it, or
                // throws when the character cannot belong to it. Inside string literals, groups
                // and functions most characters are simply appended.
                switch (ch)
                {
                    // '=' starts an Equals token, or completes '<=' or '>=' after '<' or '>'.
                    // Inside strings, groups and functions it is plain text. Directly after a
                    // number or bare word it throws, so operators must be separated from bare
                    // operands by spaces.
                    case '=':
                        if (TokenTypeInList(TokenTypes.Equals, tokenType))
                        {
                            tokenType = TokenTypes.Equals;
                            sb.Append(ch);
                        }
                        else if (TokenTypeInList(TokenTypes.LessThanOrEqual, tokenType))
                        {
                            tokenType = TokenTypes.LessThanOrEqual;
                            sb.Append(ch);
                        }
                        else if (TokenTypeInList(TokenTypes.GreaterThanOrEqual, tokenType))
                        {
                            tokenType = TokenTypes.GreaterThanOrEqual;
                            sb.Append(ch);
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Group == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Function == tokenType)
                            sb.Append(ch);
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // '~' alone is the case-insensitive equality operator. After '!' it forms
                    // '!~', and the exact comparison against NotEqualsCaseInsensitive requires the
                    // '!' to come first.
                    case '~':
                        if (TokenTypeInList(TokenTypes.EqualsCaseInsensitive, tokenType))
                        {
                            tokenType = TokenTypes.EqualsCaseInsensitive;
                            sb.Append(ch);
                        }
                        else if (tokenType == TokenTypes.NotEqualsCaseInsensitive)
                        {
                            tokenType = TokenTypes.NotEqualsCaseInsensitive;
                            sb.Append(ch);
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Group == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Function == tokenType)
                            sb.Append(ch);
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // '!' is meant only as the start of '!~'. Anywhere other than the start of a
                    // token, or inside text-like tokens, it throws.
                    case '!':
                        if (TokenTypeInList(TokenTypes.NotEqualsCaseInsensitive, tokenType))
                        {
                            tokenType = TokenTypes.NotEqualsCaseInsensitive;
                            sb.Append(ch);
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Group == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Function == tokenType)
                            sb.Append(ch);
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // '<' sets a combined type covering '<', '<=' and '<>', which the next
                    // character resolves. '=' picks LessThanOrEqual, '>' picks NotEquals, and a
                    // space picks LessThan in the space case below.
                    case '<':
                        if (TokenTypeInList(TokenTypes.NotEquals | TokenTypes.LessThan | TokenTypes.LessThanOrEqual,
                            tokenType))
                        {
                            tokenType = TokenTypes.NotEquals | TokenTypes.LessThan | TokenTypes.LessThanOrEqual;
                            sb.Append(ch);
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Group == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Function == tokenType)
                            sb.Append(ch);
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // A '>' right after '<' turns the combined type into NotEquals. Otherwise it
                    // starts a combined GreaterThan/GreaterThanOrEqual type that a following '='
                    // or space resolves.
                    case '>':
                        if (tokenType == (TokenTypes.NotEquals | TokenTypes.LessThan | TokenTypes.LessThanOrEqual))
                        {
                            tokenType = TokenTypes.NotEquals;
                            sb.Append(ch);
                        }
                        else if (TokenTypeInList(TokenTypes.GreaterThan | TokenTypes.GreaterThanOrEqual,
                            tokenType))
                        {
                            tokenType = TokenTypes.GreaterThan | TokenTypes.GreaterThanOrEqual;
                            sb.Append(ch);
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Group == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Function == tokenType)
                            sb.Append(ch);
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // The single-character arithmetic and concatenation operators follow one
                    // pattern. Each is valid at the start of a token and literal inside strings,
                    // groups and functions. Glued to a preceding operand it is an error, so '1+2'
                    // throws at '+'.
                    case '+':
                        if (TokenTypeInList(TokenTypes.Addition, tokenType))
                        {
                            tokenType = TokenTypes.Addition;
                            sb.Append(ch);
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Group == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Function == tokenType)
                            sb.Append(ch);
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // '-' is only ever an operator. In '-5' the digit is appended to the
                    // Subtraction token, so the scan yields an operator token with text '-5', not
                    // a number.
                    case '-':
                        if (TokenTypeInList(TokenTypes.Subtraction, tokenType))
                        {
                            tokenType = TokenTypes.Subtraction;
                            sb.Append(ch);
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Group == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Function == tokenType)
                            sb.Append(ch);
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    case '*':
                        if (TokenTypeInList(TokenTypes.Multiplication, tokenType))
                        {
                            tokenType = TokenTypes.Multiplication;
                            sb.Append(ch);
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Group == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Function == tokenType)
                            sb.Append(ch);
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    case '/':
                        if (TokenTypeInList(TokenTypes.Division, tokenType))
                        {
                            tokenType = TokenTypes.Division;
                            sb.Append(ch);
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Group == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Function == tokenType)
                            sb.Append(ch);
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // '?' is the modulus operator; '%' cannot serve, because it delimits
                    // identifiers.
                    case '?':
                        if (TokenTypeInList(TokenTypes.Modulus, tokenType))
                        {
                            tokenType = TokenTypes.Modulus;
                            sb.Append(ch);
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Group == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Function == tokenType)
                            sb.Append(ch);
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // '&' is the concatenation operator; Evaluate joins both operands as text.
                    case '&':
                        if (TokenTypeInList(TokenTypes.Concatenation, tokenType))
                        {
                            tokenType = TokenTypes.Concatenation;
                            sb.Append(ch);
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Group == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Function == tokenType)
                            sb.Append(ch);
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // Inside a string literal a backslash toggles inEscape. One backslash escapes
                    // the next quote, while a doubled backslash cancels out and leaves the
                    // following quote free to close the literal. In a function, backslashes count
                    // only within quotes.
                    case '\\':
                        if (TokenTypeInList(TokenTypes.StringLiteral, tokenType))
                        {
                            inEscape = !inEscape;
                            sb.Append(ch);
                        }
                        else if (TokenTypeInList(TokenTypes.Function, tokenType))
                        {
                            if (inQuote)
                                inEscape = !inEscape;

                            sb.Append(ch);
                        }
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // An unescaped quote opens the literal when sb is empty and closes it
                    // otherwise, returning the text with both quotes kept. For example, two quotes
                    // in a row give a two-character empty-string token. In a function a quote
                    // toggles inQuote unless escaped. In a group it is plain text, because groups
                    // do not track quotes.
                    case '"':
                        if (TokenTypeInList(TokenTypes.StringLiteral, tokenType))
                        {
                            if (inEscape)
                            {
                                inEscape = false;
                                sb.Append(ch);
                            }
                            else
                            {
                                tokenType = TokenTypes.StringLiteral;
                                sb.Append(ch);
                                if (sb.Length > 1)
                                {
                                    return new Token(TokenTypes.StringLiteral, sb.ToString());
                                }
                            }
                        }
                        else if (TokenTypes.Group == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Function == tokenType)
                        {
                            if (inQuote)
                            {
                                if (!inEscape)
                                    inQuote = false;
                            }
                            else
                                inQuote = true;
                            sb.Append(ch);
                        }
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // Identifiers are written %name%. The first '%' opens one, and the next
                    // returns it with both signs kept; IdentifierField later strips them. Letters,
                    // digits and spaces are kept inside, but operator characters such as '=', '+'
                    // or '-' reach the error branch.
                    case '%':
                        if (TokenTypeInList(TokenTypes.Identifier, tokenType))
                        {
                            tokenType = TokenTypes.Identifier;
                            sb.Append(ch);
                            if (sb.Length > 1)
                            {
                                return new Token(TokenTypes.Identifier, sb.ToString());
                            }
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Group == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Function == tokenType)
                            sb.Append(ch);
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // A token that begins with '(' becomes a group, and each further '(' deepens
                    // it. In a function, parentheses count only outside quotes. In a string
                    // literal they are plain text, and after a bare word such as 'abs(' they
                    // throw, so function calls need '@'.
                    case '(':
                        if (TokenTypeInList(TokenTypes.Group, tokenType))
                        {
                            nested++;
                            tokenType = TokenTypes.Group;
                            sb.Append(ch);
                        }
                        else if (TokenTypes.Function == tokenType)
                        {
                            if (!inQuote)
                                nested++;

                            sb.Append(ch);
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                            sb.Append(ch);
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // A function token is returned when its depth reaches zero outside quotes,
                    // with the '@' and both parentheses still included. Parentheses inside quotes
                    // are appended without changing the depth.
                    case ')':
                        if (TokenTypes.Function == tokenType)
                        {
                            if (!inQuote)
                            {
                                nested--;
                                sb.Append(ch);
                                if (nested == 0)
                                {
                                    return new Token(TokenTypes.Function, sb.ToString());
                                }
                            }
                            else
                            {
                                sb.Append(ch);
                            }
                        }
                        else if (TokenTypes.Group == tokenType)
                        {
                            // Group depth counts every parenthesis, including any inside quoted
                            // text in the group. At zero the outer parentheses are stripped, so
                            // '(1 + 2)' reaches the nested evaluator as '1 + 2'.
                            nested--;
                            sb.Append(ch);
                            if (nested == 0)
                            {
                                return new Token(TokenTypes.Group, sb.ToString(1, sb.Length - 2));
                            }
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                        {
                            sb.Append(ch);
                        }
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // '@' starts a function token. The name, argument list and anything else that
                    // follows are appended until the matching ')' brings nesting back to zero.
                    case '@':
                        if (TokenTypeInList(TokenTypes.Function, tokenType))
                        {
                            tokenType = TokenTypes.Function;
                            sb.Append(ch);
                        }
                        else if (TokenTypes.StringLiteral == tokenType)
                            sb.Append(ch);
                        else if (TokenTypes.Group == tokenType)
                            sb.Append(ch);
                        else
                        {
                            sb.Append(ch);
                            throw new ExpressionException("Invalid expression: Unexpected token " + sb.ToString()
                                + " at position " + i.ToString());
                        }
                        break;
                    // A space ends operator, number, keyword and constant tokens. The two checks
                    // first resolve a pending '<' or '>' combination to the strict comparison.
                    // Inside strings, identifiers, functions and groups the space is kept as text.
                    case ' ':
                        if (TokenTypeInList(TokenTypes.LessThan, tokenType))
                        {
                            tokenType = TokenTypes.LessThan;
                        }
                        else if (TokenTypeInList(TokenTypes.GreaterThan, tokenType))
                        {
                            tokenType = TokenTypes.GreaterThan;
                        }
                        switch (tokenType)
                        {
                            case TokenTypes.Equals:
                            case TokenTypes.NotEquals:
                            case TokenTypes.Addition:
                            case TokenTypes.Subtraction:
                            case TokenTypes.Multiplication:
                            case TokenTypes.Division:
                            case TokenTypes.LessThan:
                            case TokenTypes.GreaterThan:
                            case TokenTypes.Concatenation:
                            case TokenTypes.NumberLiteral:
                            case TokenTypes.And:
                            case TokenTypes.Or:
                            case TokenTypes.LessThanOrEqual:
                            case TokenTypes.GreaterThanOrEqual:
                            case TokenTypes.Modulus:
                            case TokenTypes.EqualsCaseInsensitive:
                            case TokenTypes.NotEqualsCaseInsensitive:
                                // Guards against returning an operator or number token with no
                                // characters.
                                if (sb.Length == 0)
                                    throw new ExpressionException("Invalid expression");

                                return new Token(tokenType, sb.ToString());
                            // Strings, identifiers, functions and groups keep the space. A bare
                            // word is complete at this point and is classified below.
                            default:
                                if (TokenTypes.StringLiteral == tokenType)
                                    sb.Append(ch);
                                else if (TokenTypes.Identifier == tokenType)
                                    sb.Append(ch);
                                else if (TokenTypes.Function == tokenType)
                                    sb.Append(ch);
                                else if (TokenTypes.Constant == tokenType)
                                {
                                    // Keywords match case-insensitively, but the token keeps the
                                    // original spelling: 'AND' becomes an And token with text
                                    // 'AND'. The words true, yes and on, and false, no and off,
                                    // all become boolean literals that BooleanField.SetStringValue
                                    // reads later.
                                    string constant = sb.ToString();
                                    switch (constant.ToLower())
                                    {
                                        case "and":
                                            return new Token(TokenTypes.And, constant);
                                        case "or":
                                            return new Token(TokenTypes.Or, constant);
                                        case "true":
                                        case "yes":
                                        case "on":
                                        case "false":
                                        case "no":
                                        case "off":
                                            return new Token(TokenTypes.BooleanLiteral, constant);
                                        // Any other word is a constant name, looked up in
                                        // _constants.
                                        default:
                                            return new Token(TokenTypes.Constant, constant);
                                    }
                                }
                                else if (TokenTypes.Group == tokenType)
                                    sb.Append(ch);
                                else
                                {
                                    sb.Append(ch);
                                    throw new ExpressionException("Invalid expression: Unexpected token "
                                        + sb.ToString() + " at position " + i.ToString());
                                }
                                break;
                        }
                        break;
                    // Digits start a number literal. Inside any other token they are just text,
                    // which is how a constant like 'x1' or an identifier containing digits works.
                    // A '.' goes through the default branch without changing the type, so '2.25'
                    // stays a NumberLiteral.
                    case '0':
                    case '1':
                    case '2':
                    case '3':
                    case '4':
                    case '5':
                    case '6':
                    case '7':
                    case '8':
                    case '9':
                        if (TokenTypeInList(TokenTypes.NumberLiteral, tokenType))
                        {
                            tokenType = TokenTypes.NumberLiteral;
                            sb.Append(ch);
                        }
                        else
                        {
                            sb.Append(ch);
                        }
                        break;
                    // Any other character starts a bare word (Constant) or is appended to the
                    // current token. Letters after digits are appended and the token stays a
                    // NumberLiteral.
                    default:
                        if (TokenTypeInList(TokenTypes.Constant, tokenType))
                        {
                            tokenType = TokenTypes.Constant;
                            sb.Append(ch);
                        }
                        else
                        {
                            sb.Append(ch);
                        }
                        break;
                }

                // An escape covers exactly one following character. A backslash leaves inEscape as
                // its own case set it, so pairs of backslashes cancel.
                if (inEscape && ch != '\\')
                    inEscape = false;
            }

            // Reached when no token completes before the characters run out. Parse treats null as
            // the end of the token stream.
            return null;
        }

        /// <summary>
        /// Builds a FunctionEvaluator for a function token, using this evaluator's identifiers and
        /// constants, and stores it under that token. A token already present in _functions is left
        /// as is, and its evaluator is reused.
        /// </summary>
        protected void ParseFunction(Token token)
        {
            if (_functions.ContainsKey(token))
            {
                return;
            }

            FunctionEvaluator fe = new FunctionEvaluator();
            fe.Parse(token.ToString(), _identifiers, _constants);
            _functions.Add(token, fe);
        }

        /// <summary>
        /// Replaces both collections before parsing, so the nested evaluators this parse creates
        /// receive the same collections. Passing null stores null; it does not fall back to the
        /// constructor defaults.
        /// </summary>
        public void Parse(string expression, FieldCollection identifiers, FieldCollection constants)
        {
            _identifiers = identifiers;
            _constants = constants;
            Parse(expression);
        }

        /// <summary>
        /// Tokenizes the expression, builds nested evaluators for groups, functions and string
        /// literals, and validates that operands and operators alternate, starting and ending with
        /// an operand. All per-expression state is cleared first, so the previous expression's
        /// tokens and evaluators do not carry over.
        /// </summary>
        public void Parse(string expression)
        {
            // The appended space ensures the last operator, number or bare word is terminated,
            // since those tokens end only at a space.
            _expression = (expression + " ").ToCharArray();
            _position = 0;
            _tokens.Clear();
            _parsers.Clear();
            _strings.Clear();
            _functions.Clear();

            Token token;
            // previousType holds the set of token types allowed next. Starting at NonOperators
            // means the first token must be an operand.
            TokenTypes previousType = TokenTypes.NonOperators;

            while ((token = GetNextToken()) != null)
            {
                // A token with no bit in the allowed set breaks alternation, as with two operands
                // in a row. _position - 1 is the index of that token's last character.
                if ((token.TokenType & previousType) == 0)
                {
                    throw new ExpressionException("Invalid expression: Unexpected token " + token.ToString()
                        + " at position " + (_position - 1).ToString());
                }

                switch (token.TokenType)
                {
                    case TokenTypes.Group:
                        // Each group gets its own evaluator sharing this one's collections, so
                        // groups can nest to any depth. ConstantsAreFalseIfNotExist is not copied;
                        // the nested evaluator keeps its default of true.
                        ExpressionEvaluator ee = new ExpressionEvaluator();
                        ee.Parse(token.ToString(), _identifiers, _constants);
                        _parsers.Add(token, ee);
                        break;
                    case TokenTypes.Function:
                        ParseFunction(token);
                        break;
                    case TokenTypes.Identifier:
                        // IdentifierField throws for an unknown name, so a missing identifier
                        // fails here at parse time rather than during evaluation.
                        IdentifierField(token.ToString()); // check to see if defined
                        break;
                    case TokenTypes.Constant:
                        // For constants this throws only when ConstantsAreFalseIfNotExist is
                        // false; otherwise an unknown name is accepted.
                        ConstantField(token.ToString()); // check to see if defined
                        break;
                    case TokenTypes.StringLiteral:
                        // The quotes are stripped and the inner text is parsed by a
                        // StringExpressionEvaluator with the identifiers only; constants are not
                        // passed to it.
                        StringExpressionEvaluator se = new StringExpressionEvaluator();
                        string value = token.ToString();
                        se.Parse(value.Substring(1, value.Length - 2), _identifiers);
                        _strings.Add(token, se);
                        break;
                }

                // Every token is stored, including those handled above, so Evaluate sees operands
                // and operators in source order.
                _tokens.AddLast(token);

                // After an operand the next token must be an operator, and after an operator it
                // must be an operand.
                if ((token.TokenType & TokenTypes.NonOperators) > 0)
                    previousType = TokenTypes.Operators;
                else
                    previousType = TokenTypes.NonOperators;
            }

            // An empty or all-space expression also throws here, because no token ever changed
            // previousType.
            if (previousType == TokenTypes.NonOperators)
            {
                throw new ExpressionException("Cannot end expression with an operator.");
            }
        }

        /// <summary>
        /// Folds the token list left to right with no precedence: the running result value1 is
        /// combined with each next operand using the most recent operator. For example, '1 + 2 * 3'
        /// gives (1 + 2) * 3 = 9. Parentheses are the only way to change the order, because a group
        /// is evaluated whole as one operand.
        /// </summary>
        public Field Evaluate()
        {
            // Only the token count is checked, so this relies on an earlier Parse having filled
            // the list.
            if (_tokens.Count == 0)
            {
                throw new ExpressionException("No expression has been parsed.");
            }

            Field value1 = null;
            Field value2 = null;
            Token op = null;
      
            try
            {
                foreach (Token token in _tokens)
                {
                    // Operands become Fields one at a time. Groups, functions and string literals
                    // are evaluated at the moment the fold reaches them.
                    if ((token.TokenType & TokenTypes.NonOperators) > 0)
                    {
                        value2 = TokenValue(token);

                        // The first operand has no operator before it, so it becomes the starting
                        // result.
                        if (op == null)
                            value1 = value2;
                        else
                        {
                            switch (op.TokenType)
                            {
                                // Arithmetic results are new NumberFields whose DecimalPlaces is
                                // the larger of the two operands' values. For example, 1.5 + 2.25
                                // gives 3.75 with 2 places.
                                case TokenTypes.Addition:
                                    double sum = value1.AsDouble() + value2.AsDouble();
                                    value1 = new NumberField { DecimalPlaces = GetMaxDecimalPlaces(value1, value2) };
                                    value1.SetValue(sum);
                                    break;
                                // Both operands of And and Or are already converted before
                                // combining, so a function on the right runs even when the left
                                // side decides the outcome.
                                case TokenTypes.And:
                                    bool both = value1.AsBoolean() && value2.AsBoolean();
                                    value1 = new BooleanField();
                                    value1.SetValue(both);
                                    break;
                                // Concatenation converts both sides with AsString, so numbers and
                                // dates are joined as text.
                                case TokenTypes.Concatenation:
                                    string text = value1.AsString() + value2.AsString();
                                    value1 = new TextField();
                                    value1.SetValue(text);
                                    break;
                                case TokenTypes.Division:
                                    double quotient = value1.AsDouble() / value2.AsDouble();
                                    value1 = new NumberField { DecimalPlaces = GetMaxDecimalPlaces(value1, value2) };
                                    value1.SetValue(quotient);
                                    break;
                                // Equality goes through Field.IsEqual. The second argument selects
                                // case-insensitive comparison for '~' and '!~'.
                                case TokenTypes.Equals:
                                    bool equal = value1.IsEqual(value2, false);
                                    value1 = new BooleanField();
                                    value1.SetValue(equal);
                                    break;
                                case TokenTypes.EqualsCaseInsensitive:
                                    bool equalIgnoringCase = value1.IsEqual(value2, true);
                                    value1 = new BooleanField();
                                    value1.SetValue(equalIgnoringCase);
                                    break;
                                // Ordering comparisons convert both sides with AsDouble, so they
                                // are always numeric comparisons.
                                case TokenTypes.GreaterThan:
                                    bool greater = value1.AsDouble() > value2.AsDouble();
                                    value1 = new BooleanField();
                                    value1.SetValue(greater);
                                    break;
                                case TokenTypes.LessThan:
                                    bool less = value1.AsDouble() < value2.AsDouble();
                                    value1 = new BooleanField();
                                    value1.SetValue(less);
                                    break;
                                case TokenTypes.LessThanOrEqual:
                                    bool lessOrEqual = value1.AsDouble() <= value2.AsDouble();
                                    value1 = new BooleanField();
                                    value1.SetValue(lessOrEqual);
                                    break;
                                case TokenTypes.GreaterThanOrEqual:
                                    bool greaterOrEqual = value1.AsDouble() >= value2.AsDouble();
                                    value1 = new BooleanField();
                                    value1.SetValue(greaterOrEqual);
                                    break;
                                // '?' tokens land here; the remainder keeps the larger of the
                                // operands' decimal places.
                                case TokenTypes.Modulus:
                                    double remainder = value1.AsDouble() % value2.AsDouble();
                                    value1 = new NumberField { DecimalPlaces = GetMaxDecimalPlaces(value1, value2) };
                                    value1.SetValue(remainder);
                                    break;
                                case TokenTypes.Multiplication:
                                    double product = value1.AsDouble() * value2.AsDouble();
                                    value1 = new NumberField { DecimalPlaces = GetMaxDecimalPlaces(value1, value2) };
                                    value1.SetValue(product);
                                    break;
                                // '<>' is the exact negation of '='.
                                case TokenTypes.NotEquals:
                                    bool notEqual = !value1.IsEqual(value2, false);
                                    value1 = new BooleanField();
                                    value1.SetValue(notEqual);
                                    break;
                                case TokenTypes.NotEqualsCaseInsensitive:
                                    bool notEqualIgnoringCase = !value1.IsEqual(value2, true);
                                    value1 = new BooleanField();
                                    value1.SetValue(notEqualIgnoringCase);
                                    break;
                                case TokenTypes.Or:
                                    bool either = value1.AsBoolean() || value2.AsBoolean();
                                    value1 = new BooleanField();
                                    value1.SetValue(either);
                                    break;
                                case TokenTypes.Subtraction:
                                    double difference = value1.AsDouble() - value2.AsDouble();
                                    value1 = new NumberField { DecimalPlaces = GetMaxDecimalPlaces(value1, value2) };
                                    value1.SetValue(difference);
                                    break;
                            }
                        }
                    }
                    else
                        op = token;
                }
            }
            catch (FormatException)
            {
                // Any FormatException raised while operands are converted or evaluated is reported
                // as this single ExpressionException.
                throw new ExpressionException("Invalid type conversion");
            }

            // For a single-operand expression this is the Field TokenValue returned for that
            // operand.
            return value1;
        }

        /// <summary>
        /// A non-number operand counts as -1, so Math.Max picks the number's places. A text field
        /// and a number with 2 places give 2, and two non-numbers give -1.
        /// </summary>
        private int GetMaxDecimalPlaces(Field fieldA, Field fieldB)
        {
            int d1 = fieldA is NumberField ? ((NumberField)fieldA).DecimalPlaces : -1;
            int d2 = fieldB is NumberField ? ((NumberField)fieldB).DecimalPlaces : -1;

            return Math.Max(d1, d2);
        }

        /// <summary>
        /// Parses and evaluates in one call with the current collections. The evaluator keeps the
        /// parsed state afterwards for GetReturnType or GetIdentifiers.
        /// </summary>
        public Field Evaluate(string expression)
        {
            return Evaluate(expression, _identifiers, _constants);
        }

        /// <summary>
        /// The given collections are stored and stay in place for later calls.
        /// </summary>
        public Field Evaluate(string expression, FieldCollection identifiers, FieldCollection constants)
        {
            Parse(expression, identifiers, constants);
            return Evaluate();
        }

        /// <summary>
        /// Keeps the current constants and replaces only the identifiers.
        /// </summary>
        public Field Evaluate(string expression, FieldCollection identifiers)
        {
            return Evaluate(expression, identifiers, _constants);
        }

        /// <summary>
        /// Predicts the result type without evaluating. Scanning from the last token backwards, the
        /// first arithmetic, concatenation or comparison operator found decides the type, since
        /// Evaluate applies the last operator last. And and Or are not among these checks, so the
        /// scan passes over them. For example, '%a% &amp; 1 = 2' gives Boolean, because '=' is
        /// found before '&amp;'.
        /// </summary>
        public FieldType GetReturnType()
        {

            if (_tokens.Count == 0)
                throw new ExpressionException("No expression has been parsed.");

            for (LinkedListNode<Token> token = _tokens.Last; token != null; token = token.Previous)
            {
                TokenTypes tokenType = token.Value.TokenType;

                if ((tokenType & (TokenTypes.Addition | TokenTypes.Division | TokenTypes.Modulus
                    | TokenTypes.Multiplication | TokenTypes.Subtraction)) > 0)
                    return FieldType.Number;

                if ((tokenType & TokenTypes.Concatenation) > 0)
                    return FieldType.Text;

                if ((tokenType & (TokenTypes.Equals | TokenTypes.EqualsCaseInsensitive
                    | TokenTypes.GreaterThan | TokenTypes.GreaterThanOrEqual | TokenTypes.LessThan
                    | TokenTypes.LessThanOrEqual | TokenTypes.NotEquals | TokenTypes.NotEqualsCaseInsensitive)) > 0)
                    return FieldType.Boolean;
            }

            // Reached for single-operand expressions and for those joined only by And or Or. For
            // example, 'true and %flag%' is typed by its leading boolean literal.
            switch (_tokens.First.Value.TokenType)
            {
                case TokenTypes.BooleanLiteral:
                    return FieldType.Boolean;
                case TokenTypes.Constant:
                    // Constants and identifiers resolve through the same lookups as Evaluate, so
                    // unknown names can throw here too. Groups and functions recurse into their
                    // nested evaluators.
                    return ConstantField(_tokens.First.Value.ToString()).BaseFieldType;
                case TokenTypes.Function:
                    return _functions[_tokens.First.Value].GetReturnType();
                case TokenTypes.Group:
                    return _parsers[_tokens.First.Value].GetReturnType();
                case TokenTypes.Identifier:
                    return IdentifierField(_tokens.First.Value.ToString()).BaseFieldType;
                case TokenTypes.NumberLiteral:
                    return FieldType.Number;
                case TokenTypes.StringLiteral:
                    return FieldType.Text;
                // Any other first token type falls back to Text.
                default:
                    return FieldType.Text;
            }
        }

        /// <summary>
        /// Adds TODAY as a date, NOW as a date and time, and CRLF as a carriage return plus line
        /// feed. The two date values are read once, when this method runs.
        /// </summary>
        private void InitializeConstants()
        {
            Field field = new DateField();
            field.Name = "TODAY";
            field.SetValue(DateTime.Today);
            _constants.Add(field);

            field = new DateTimeField();
            field.Name = "NOW";
            field.SetValue(DateTime.Now);
            _constants.Add(field);

            field = new TextField();
            field.Name = "CRLF";
            field.SetValue("\r\n");
            _constants.Add(field);
        }

        /// <summary>
        /// Converts an operand token to a Field. Literals become new fields, identifiers and
        /// constants come from their collections, and groups, functions and string literals are
        /// evaluated through their nested evaluators. Operator tokens match no case and reach the
        /// exception at the end.
        /// </summary>
        public Field TokenValue(Token token)
        {
            Field field = null;
            switch (token.TokenType)
            {
                case TokenTypes.BooleanLiteral:
                    field = new BooleanField();
                    // The word as written, such as 'Yes' or 'OFF', is left for BooleanField to
                    // interpret.
                    field.SetStringValue(token.ToString());
                    break;
                case TokenTypes.Identifier:
                    field = IdentifierField(token.ToString());
                    break;
                case TokenTypes.NumberLiteral:
                    field = new NumberField();
                    string value = token.ToString();
                    // DecimalPlaces counts the digits after the last '.'. For '2.25' the length is
                    // 4 and '.' is at index 1, so 4 - 1 - 1 = 2. Without a '.', the NumberField
                    // keeps its default.
                    if (token.ToString().Contains("."))
                    {
                        ((NumberField)field).DecimalPlaces = value.Length - value.LastIndexOf('.') - 1;
                    }
                    field.SetStringValue(value);
                    break;
                case TokenTypes.StringLiteral:
                    field = new TextField();
                    // The stored StringExpressionEvaluator runs on every Evaluate call, and its
                    // result becomes a new TextField.
                    field.SetStringValue(_strings[token].Evaluate());
                    break;
                case TokenTypes.Group:
                    // A group is evaluated in full before its result joins the outer fold, which
                    // is how parentheses set the order.
                    field = _parsers[token].Evaluate();
                    break;
                case TokenTypes.Function:
                    field = FunctionValue(token);
                    break;
                case TokenTypes.Constant:
                    field = ConstantField(token.ToString());
                    break;
            }

            if (field != null)
                return field;

            throw new ExpressionException("Unable to convert " + token.ToString() + " to a boolean value.");
        }

        /// <summary>
        /// Evaluates the evaluator Parse stored for this token. A token that Parse did not record
        /// throws instead.
        /// </summary>
        private Field FunctionValue(Token token)
        {
            if (!_functions.ContainsKey(token))
            {
                throw new ExpressionException("Function cannot be found: " + token.ToString());
            }

            return _functions[token].Evaluate();
        }

        /// <summary>
        /// Strips the first and last character, the % signs: '%Amount%' becomes 'Amount'. The name
        /// must then exist in _identifiers.
        /// </summary>
        private Field IdentifierField(string identifier)
        {
            identifier = identifier.Substring(1, identifier.Length - 2);

            if (!_identifiers.ContainsField(identifier))
            {
                throw new ExpressionException("Identifier cannot be found: " + identifier);
            }

            return (Field)_identifiers[identifier];
        }

        /// <summary>
        /// A null collection or a missing name yields either a new BooleanField built from the name
        /// or an exception, depending on ConstantsAreFalseIfNotExist.
        /// </summary>
        private Field ConstantField(string constant)
        {
            if (_constants == null || !_constants.ContainsField(constant))
            {
                if (_constantsAreFalseIfNotExist)
                    return new BooleanField(constant);
                else
                    throw new ExpressionException("Constant cannot be found: " + constant);
            }

            return (Field)_constants[constant];
        }

        /// <summary>
        /// Compares with string ==, which is case-sensitive, against the names gathered by
        /// GetIdentifiers. Before any Parse there are no tokens, so the result is false.
        /// </summary>
        public bool ContainsIdentifier(string identifier)
        {
            List<string> fieldNames = GetIdentifiers();
            foreach (string fieldName in fieldNames)
            {
                if (fieldName == identifier)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Collects each identifier name once, in first-seen order, from this expression and
        /// recursively from nested groups, functions and string literals. Names come back without
        /// their % signs. Before any Parse the token list is empty, and so is the result.
        /// </summary>
        public List<string> GetIdentifiers()
        {
            List<string> result = new List<string>();
            string identifier;
            foreach (Token token in _tokens)
            {
                switch (token.TokenType)
                {
                    case TokenTypes.Identifier:
                        identifier = token.ToString();
                        identifier = identifier.Substring(1, identifier.Length - 2);
                        if (!result.Contains(identifier))
                            result.Add(identifier);
                        break;
                    case TokenTypes.Function:
                        List<string> functionFields = _functions[token].GetIdentifiers();
                        foreach (string docField in functionFields)
                        {
                            if (!result.Contains(docField))
                                result.Add(docField);
                        }
                        break;
                    case TokenTypes.Group:
                        List<string> groupFields = _parsers[token].GetIdentifiers();
                        foreach (string docField in groupFields)
                        {
                            if (!result.Contains(docField))
                                result.Add(docField);
                        }
                        break;
                    case TokenTypes.StringLiteral:
                        List<string> stringFields = _strings[token].GetIdentifiers();
                        foreach (string docField in stringFields)
                        {
                            if (!result.Contains(docField))
                                result.Add(docField);
                        }
                        break;
                }
            }
            return result;
        }
    }
}
