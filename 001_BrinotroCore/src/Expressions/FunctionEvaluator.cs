/*
 * Parses a call written as @NAME(arg, ...) into one IFunction object and a list of argument
 * ExpressionEvaluators, then evaluates it by handing those arguments to the function. Parse looks
 * the upper-cased name up in a per-instance table of function types and splits the argument text
 * at top-level commas. It then creates the function through its parameterless constructor and
 * checks the argument count. The identifiers and constants collections given to Parse are passed
 * on to every argument's parser. Evaluate and GetReturnType need a successful Parse first; the
 * three-argument Evaluate does both in one call.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Text;

namespace Brinotro.Core.Expressions
{
    public class FunctionEvaluator
    {
        private List<ExpressionEvaluator> _arguments = new List<ExpressionEvaluator>();
        private FieldCollection _identifiers;
        private FieldCollection _constants;
        private string _functionName;
        private IFunction _function;
        /// <summary>
        /// Keys are upper-case names, and Parse upper-cases the name before looking it up, so
        /// function names are case-insensitive.
        /// </summary>
        private Dictionary<string, Type> _functionList = new Dictionary<string, Type>();
        private string _functionText = "";

        public FunctionEvaluator()
        {
            InitializeFunctionList();
        }

        public string FunctionName
        {
            get { return _functionName; }
        }

        public List<ExpressionEvaluator> Arguments
        {
            get { return _arguments; }
        }

        private void InitializeFunctionList()
        {
            _functionList.Add( "EVALUATE", typeof( EvaluateFunction ) );
            _functionList.Add( "IF", typeof( IfFunction ) );
            _functionList.Add( "INLIST", typeof( InListFunction ) );
            _functionList.Add( "FORMATNUMBER", typeof( FormatNumberFunction ) );
            _functionList.Add( "APR", typeof( APRFunction ) );
            _functionList.Add( "PAYMENT", typeof( PaymentFunction ) );
            _functionList.Add( "DATE", typeof( DateFunction ) );
            _functionList.Add( "DATETIME", typeof( DateTimeFunction ) );
            _functionList.Add( "ADDDAYS", typeof( AddDaysFunction ) );
            _functionList.Add( "ADDMONTHS", typeof( AddMonthsFunction ) );
            _functionList.Add( "ADDYEARS", typeof( AddYearsFunction ) );
        }

        public void Parse(string function, FieldCollection identifiers, FieldCollection constants)
        {
            // Only trailing whitespace is trimmed; the checks below use the trimmed text.
            _functionText = function.TrimEnd();
            function = _functionText;
            _identifiers = identifiers;
            _constants = constants;
            _arguments.Clear();

            // Three characters is the shortest text that can hold '@', '(' and ')'.
            if( _functionText.Length < 3)
            {
                throw new ExpressionException( "Empty function" );
            }

            // Parse name
            if( function[0] != '@' )
            {
                throw new ExpressionException( "Expected @, but found " + function[0] );
            }

            int end = function.IndexOf( '(' );
            if( end < 0 )
            {
                throw new ExpressionException( "Expected (, but found " + function[1] );
            }

            // The name runs from after '@' up to the first '('; for "@IF(a,b,c)" end is 3 and the
            // name is "IF". An empty name, as in "@(x)", selects EVALUATE.
            _functionName = function.Substring( 1, end - 1 ).ToUpper();
            if (_functionName == "")
            {
                // eval function
                _functionName = "EVALUATE";
            }
            if( ! _functionList.ContainsKey( _functionName) )
            {
                throw new ExpressionException( "Unknown function: @" + _functionName );
            }

            if( ! function.EndsWith( ")" ) )
            {
                throw new ExpressionException( "Expecting ), found " + function[function.Length - 1] );
            }

            // Takes everything between that first '(' and the final ')': for "@IF(a,b,c)" (length
            // 10) this is Substring(4, 5), giving "a,b,c". Arguments are parsed before the
            // function object exists, so argument errors are reported first.
            string args = function.Substring( end + 1, function.Length - end - 2 );
            ParseArguments( args );

            try
            {
                 // create function object
                ConstructorInfo constructor = _functionList[ _functionName ].GetConstructor(Type.EmptyTypes);
                // Any failure creating the instance, including a type without a parameterless
                // constructor, is reported as an ExpressionException.
                _function = (IFunction) constructor.Invoke(new object[] { } );
            }
            catch( Exception )
            {
                throw new ExpressionException("Function cannot be parsed.");
            }

            // confirm argument count
            if( _function.MinArguments > -1 && _arguments.Count < _function.MinArguments )
            {
                _function = null;
                throw new ExpressionException( "Invalid argument count" );
            }

            if( _function.MaxArguments > -1 && _arguments.Count > _function.MaxArguments )
            {
                _function = null;
                throw new ExpressionException( "Invalid argument count" );
            }
        }

        protected void ParseArguments(string argString)
        {
            _arguments.Clear();

            int parens = 0;
            bool inquotes = false;
            StringBuilder buf = new StringBuilder();
            bool instring = false;

            foreach( char c in argString )
            {
                if( c == ',' && !instring && parens == 0 && !inquotes )
                {
                    // end of argument
                    ExpressionEvaluator eval = new ExpressionEvaluator();
                    eval.Parse( buf.ToString(), _identifiers, _constants );
                    _arguments.Add( eval );
                    buf.Length = 0;
                    continue;
                }

                buf.Append( c );

                if( ! instring )
                {
                    switch( c )
                    {
                        case '(' :
                            if( ! inquotes )
                            {
                                parens++;
                            }
                            break;
                        case ')' :
                            if( ! inquotes )
                            {
                                parens--;
                            }
                            break;
                        case '\\' :
                            instring = true;
                            break;

                        case '\"' :
                            inquotes = !inquotes;
                            break;
                    }
                }
                else
                {
                    instring = false;
                }
            }

            // An empty final piece is not added, so "@F()" has zero arguments and a trailing comma
            // adds nothing. An unclosed '(' throws the first message; an open quote or an extra
            // ')' throws the second.
            if( parens == 0 && ! inquotes)
            {
                if( buf.Length > 0 )
                {
                    ExpressionEvaluator eval = new ExpressionEvaluator();
                    eval.Parse( buf.ToString(), _identifiers, _constants );
                    _arguments.Add( eval );
                }
            }
            else if( parens > 0 )
            {
                throw new ExpressionException( "Expecting ), found a different character" );
            }
            else
            {
                throw new ExpressionException( "Expecting \", found a different character" );
            }
        }

        public Field Evaluate()
        {
            if( _function == null )
            {
                throw new ExpressionException( "No function has been parsed." );
            }
            return _function.Evaluate( _arguments );
        }

        /// <summary>
        /// Evaluates with an empty constants collection.
        /// </summary>
        public Field Evaluate(string function, FieldCollection identifiers )
        {
            return Evaluate( function, identifiers, new FieldCollection() );
        }

        public Field Evaluate(string function, FieldCollection identifiers, FieldCollection constants)
        {
            Parse( function, identifiers, constants );
            return Evaluate();
        }

        /// <summary>
        /// Collects the identifier names of all arguments, each once, in the order first met.
        /// </summary>
        public List<string> GetIdentifiers()
        {
            List<string> idents = new List<string>();

            foreach( ExpressionEvaluator arg in _arguments )
            {
                List<string> aidents = arg.GetIdentifiers();
                foreach( string i in aidents)
                {
                    if( !idents.Contains( i ) )
                    {
                        idents.Add( i );
                    }
                }
            }
            return idents;
        }

        /// <summary>
        /// Delegates to the parsed function, which may evaluate arguments; IfFunction evaluates its
        /// condition here.
        /// </summary>
        public FieldType GetReturnType()
        {
            if( _function == null )
            {
                throw new ExpressionException( "No function has been parsed." );
            }
            return _function.GetReturnType( _arguments );
        }

        /// <summary>
        /// Returns the trimmed text given to the last Parse, or an empty string before any Parse.
        /// </summary>
        public override string ToString()
        {
            return _functionText;
        }
    }
}
