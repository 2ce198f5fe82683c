/*
 * Expression function that takes exactly four arguments, evaluates each to a double and returns
 * the result of APR.Calculate as a number field; its declared return type is always Number.
 */
using System.Collections.Generic;
using Brinotro.Core.Mathematics;

namespace Brinotro.Core.Expressions
{
	public class APRFunction : IFunction
	{
		public int MinArguments
		{
			get 
			{ 
				return 4;  
			}
		}

		public int MaxArguments
		{
			get 
			{ 
				return 4; 
			}
		}

		public Field Evaluate(List<ExpressionEvaluator> args)
		{
			double loanAmount = args[0].Evaluate().AsDouble();
			double paymentAmount = args[1].Evaluate().AsDouble();
			// The third and fourth arguments are passed to Calculate in swapped order, so the
			// expression order is loan, payment, rate, periods.
			double percent = args[2].Evaluate().AsDouble();
			double periods = args[3].Evaluate().AsDouble();

			NumberField result = new NumberField();
            // APR.Calculate takes the loan amount, the payment amount, the number of payments
            // and the starting rate.
            result.SetValue(APR.Calculate(loanAmount, paymentAmount, periods, percent));
			return result;
		}

		public FieldType GetReturnType(List<ExpressionEvaluator> args)
		{
			return FieldType.Number;
		}
	}
}
