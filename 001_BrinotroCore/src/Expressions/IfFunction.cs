/*
 * Implements IF(condition, then, else), evaluating only the branch chosen by the condition's
 * boolean value.
 */
using System.Collections.Generic;

namespace Brinotro.Core.Expressions
{
    public class IfFunction : IFunction
    {
        int IFunction.MinArguments
        {
            get { return 3; }
        }

        int IFunction.MaxArguments
        {
            get { return 3; }
        }

        Field IFunction.Evaluate(List<ExpressionEvaluator> args)
        {
            ExpressionEvaluator eval = args[ 0 ].Evaluate().AsBoolean() ? args[ 1 ] : args[ 2 ];
            return eval.Evaluate();
        }

        /// <summary>
        /// The condition is evaluated here as well, so the reported type follows the current field
        /// values and can change between calls.
        /// </summary>
        FieldType IFunction.GetReturnType(List<ExpressionEvaluator> args)
        {
            ExpressionEvaluator eval = args[ 0 ].Evaluate().AsBoolean() ? args[ 1 ] : args[ 2 ];
            return eval.GetReturnType();
        }
    }
}
