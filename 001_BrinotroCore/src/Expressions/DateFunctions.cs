/*
 * Expression functions that work on dates. AddDays, AddMonths and AddYears each take two
 * arguments, a date or date-time plus an integer count, and return a new field of the same kind as
 * the first argument with the count applied. Any other first-argument type throws
 * ArgumentException. Date and DateTime take no arguments and return the current local date or date
 * and time.
 */
using System;
using System.Collections.Generic;

namespace Brinotro.Core.Expressions
{
	public class AddDaysFunction : IFunction
	{
		public int MinArguments
		{
			get 
			{ 
				return 2; 
			}
		}

		public int MaxArguments
		{
			get 
			{ 
				return 2; 
			}
		}

		public Field Evaluate(List<ExpressionEvaluator> args)
		{
			Field lhs = args[0].Evaluate();
			Field rhs = args[1].Evaluate();

			DateTime lhsValue = lhs.AsDateTime();
			Field result;

			// The result keeps the first argument's kind, so adding to a date field never produces
			// a time part.
			switch (lhs.BaseFieldType)
			{
				case FieldType.DateTime:
					result = new DateTimeField();
					break;

				case FieldType.Date:
					result = new DateField();
					break;

				default:
					throw new ArgumentException("argument 1 should be of type DateTimeField or DateField");
			}

			// The count is read through AsInt, so a negative value moves the date backwards.
			result.SetDateValue(lhsValue.AddDays(rhs.AsInt()));

			return result;
		}

		public FieldType GetReturnType(List<ExpressionEvaluator> args)
		{
			// The declared return type follows the first argument's type, which matches the field
			// Evaluate builds.
			return args[0].GetReturnType();
		}
	}

	public class AddMonthsFunction : IFunction
	{
		public int MinArguments
		{
			get 
			{ 
				return 2; 
			}
		}

		public int MaxArguments
		{
			get 
			{ 
				return 2; 
			}
		}

		public Field Evaluate(List<ExpressionEvaluator> args)
		{
			Field lhs = args[0].Evaluate();
			Field rhs = args[1].Evaluate();

			DateTime lhsValue = lhs.AsDateTime();
			Field result;

			switch (lhs.BaseFieldType)
			{
				case FieldType.DateTime:
					result = new DateTimeField();
					break;

				case FieldType.Date:
					result = new DateField();
					break;

				default:
					throw new ArgumentException("argument 1 should be of type DateTimeField or DateField");
			}

			// AddMonths clamps to the end of a shorter month; for example January 31 plus one
			// month gives the last day of February.
			result.SetDateValue(lhsValue.AddMonths(rhs.AsInt()));

			return result;
		}

		public FieldType GetReturnType(List<ExpressionEvaluator> args)
		{
			return args[0].GetReturnType();
		}
	}

	public class AddYearsFunction : IFunction
	{
		public int MinArguments
		{
			get
			{
				return 2;
			}
		}

		public int MaxArguments
		{
			get
			{
				return 2;
			}
		}

		public Field Evaluate(List<ExpressionEvaluator> args)
		{
			Field lhs = args[0].Evaluate();
			Field rhs = args[1].Evaluate();

			DateTime lhsValue = lhs.AsDateTime();
			Field result;

			switch (lhs.BaseFieldType)
			{
				case FieldType.DateTime:
					result = new DateTimeField();
					break;

				case FieldType.Date:
					result = new DateField();
					break;

				default:
					throw new ArgumentException("argument 1 should be of type DateTimeField or DateField");
			}

			// February 29 plus one year gives February 28.
			result.SetDateValue(lhsValue.AddYears(rhs.AsInt()));

			return result;
		}

		public FieldType GetReturnType(List<ExpressionEvaluator> args)
		{
			return args[0].GetReturnType();
		}
	}

	public class DateFunction : IFunction
	{
		public int MinArguments
		{
			get 
			{ 
				return 0; 
			}
		}

		public int MaxArguments
		{
			get 
			{ 
				return 0; 
			}
		}

		public Field Evaluate(List<ExpressionEvaluator> args)
		{
			DateField result = new DateField();
			// Local date with the time set to midnight.
			result.SetDateValue(DateTime.Now.Date);

			return result;
		}

		public FieldType GetReturnType(List<ExpressionEvaluator> args)
		{
			return FieldType.Date;
		}
	}

	public class DateTimeFunction : IFunction
	{
		public int MinArguments
		{
			get 
			{ 
				return 0;
			}
		}

		public int MaxArguments
		{
			get 
			{ 
				return 0; 
			}
		}

		public Field Evaluate(List<ExpressionEvaluator> args)
		{
			DateTimeField result = new DateTimeField();
			// Local date and time of evaluation.
			result.SetDateValue(DateTime.Now);

			return result;
		}

		public FieldType GetReturnType(List<ExpressionEvaluator> args)
		{
			return FieldType.DateTime;
		}
	}
}
