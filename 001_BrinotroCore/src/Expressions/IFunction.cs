/*
 * Expression function with an allowed argument count range, evaluation and return-type inference
 * over argument evaluators.
 */
using System.Collections.Generic;

namespace Brinotro.Core.Expressions
{
    public interface IFunction
    {
        int MinArguments { get; }
        int MaxArguments { get; }
        Field Evaluate(List<ExpressionEvaluator> args);
        FieldType GetReturnType(List<ExpressionEvaluator> args);
    }
}
