/*
 * Returns true when the first argument's string form matches any later argument, compared
 * ordinally and ignoring case. With "ca" and the list "NY", "CA" the result is true on the second
 * comparison.
 */
using System;
using System.Collections.Generic;

namespace Brinotro.Core.Expressions
{
    public class InListFunction : IFunction
    {
        int IFunction.MinArguments
        {
            get { return 2; }
        }

        int IFunction.MaxArguments
        {
            // -1 leaves the argument count unbounded above.
            get{ return -1; }
        }

        Field IFunction.Evaluate(List<ExpressionEvaluator> args)
        {
            string val = args[ 0 ].Evaluate().AsString();

            BooleanField res = new BooleanField();
            res.SetValue( false );

            for( int i = 1; i < args.Count; i++ )
            {
                Field f = args[ i ].Evaluate();
                if (f.AsString().Equals( val, StringComparison.OrdinalIgnoreCase ) )
                {
                    res.SetValue( true );
                    // Stops at the first match, so later arguments are not evaluated.
                    break;
                }
            }

            return res;
        }

        FieldType IFunction.GetReturnType(List<ExpressionEvaluator> args)
        {
            return FieldType.Boolean;
        }
    }
}
