/*
 * Function that takes exactly one argument expression and passes it straight through. It returns
 * that argument's evaluated Field and reports the argument's own return type.
 */
using System.Collections.Generic;

namespace Brinotro.Core.Expressions
{
    public class EvaluateFunction : IFunction
    {
        int IFunction.MinArguments
        {
            get { return 1; }
        }

        int IFunction.MaxArguments
        {
            get { return 1; }
        }

        Field IFunction.Evaluate(List<ExpressionEvaluator> args)
        {
            return args[0].Evaluate();
        }

        FieldType IFunction.GetReturnType(List<ExpressionEvaluator> args)
        {
            return args[0].GetReturnType();
        }
    }
}
