/*
 * Passes four numeric arguments to Payment.Calculate and returns its result as a NumberField.
 */
using System.Collections.Generic;

namespace Brinotro.Core.Expressions
{
    public class PaymentFunction : IFunction
    {
        public int MinArguments
        {
            get { return 4; }
        }

        public int MaxArguments
        {
            get { return 4; }
        }

        /// <summary>
        /// Arguments are amount, APR, months and factor, in that order; Payment.Calculate takes
        /// months before the APR.
        /// </summary>
        public Field Evaluate(List<ExpressionEvaluator> args)
        {
            double amount = args[ 0 ].Evaluate().AsDouble();
            double apr = args[ 1 ].Evaluate().AsDouble();
            double months = args[ 2 ].Evaluate().AsDouble();
            double factor = args[ 3 ].Evaluate().AsDouble();
            
            // The result keeps DecimalPlaces at -1, so AsDouble is unrounded while AsString shows
            // no decimals, for example 123.45 as "123".
            NumberField res = new NumberField();
            res.SetValue( Brinotro.Core.Mathematics.Payment.Calculate( amount, months, apr, factor ) );
            return res;
            
        }

        public FieldType GetReturnType(List<ExpressionEvaluator> args)
        {
            return FieldType.Number;
        }
    }
}
