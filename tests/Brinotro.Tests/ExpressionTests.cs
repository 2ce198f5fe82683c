/*
 * Checks the expression evaluators on field values: arithmetic, string joining and comparison,
 * conversion between dates and numbers, modulus, identifier lookup, built-in functions, template
 * filling and string unescaping. Fields builds a FieldCollection from alternating name and value
 * arguments; CoreIOTests uses it too.
 */
using System;
using System.Collections.Generic;
using Brinotro.Core.Expressions;
using Xunit;

namespace Brinotro.Tests
{
	public class ExpressionTests
	{
		/// <summary>
		/// Takes name, value pairs, so the argument count must be even. A string value makes a
		/// TextField and any other value a NumberField, and every value is set through its string
		/// form.
		/// </summary>
		internal static FieldCollection Fields(params object[] nameValues)
		{
			FieldCollection fields = new FieldCollection();
			for (int i = 0; i < nameValues.Length; i += 2)
			{
				Field f = nameValues[i + 1] is string ? (Field)new TextField((string)nameValues[i]) : new NumberField((string)nameValues[i]);
				f.SetValue(Convert.ToString(nameValues[i + 1]));
				fields.Add(f);
			}
			return fields;
		}

		[Fact]
		public void FieldExpressionIsEvaluated()
		{
			// One evaluator for all three: each Evaluate starts a new parse.
			ExpressionEvaluator e = new ExpressionEvaluator();
			Assert.Equal("42", e.Evaluate("%A% * 2", Fields("A", 21)).AsString());
			Assert.Equal("ab", e.Evaluate("%A% & \"b\"", Fields("A", "a")).AsString());
			Assert.True(e.Evaluate("%A% > 1 and %A% < 3", Fields("A", 2)).AsBoolean());
		}

		[Fact]
		public void ArithmeticKeepsTheLeftOperandsDecimalPlaces()
		{
			// Both operand orders give 2.25, so the two decimal places are kept whether they are
			// on the left or on the right.
			Assert.Equal("2.25", new ExpressionEvaluator().Evaluate("1.25 + 1").AsString());
			Assert.Equal("2.25", new ExpressionEvaluator().Evaluate("1 + 1.25").AsString());
		}

		[Fact]
		public void DatesAndNumbersConvertAsSecondsSinceTheFirstDay()
		{
			DateField d = new DateField("D");
			d.SetValue(new DateTime(1, 1, 2));
			FieldCollection f = new FieldCollection();
			f.Add(d);
			// Day 2 of year 1 is one day, 86400 seconds, after the first day. Adding 1 gives
			// 86401, so in arithmetic a date counts as its seconds.
			Assert.Equal(86401, new ExpressionEvaluator().Evaluate("%D% + 1", f).AsDouble());
			Assert.Equal(86400, d.AsInt());
			NumberField n = new NumberField();
			// Day 3 is two days, 2 × 86400 = 172800 seconds, and AsDateTime turns that number back
			// into the same date.
			n.SetValue(new DateTime(1, 1, 3));
			Assert.Equal(172800, n.AsDouble());
			Assert.Equal(new DateTime(1, 1, 3), n.AsDateTime());
		}

		[Fact]
		public void ModulusAndCaseInsensitiveOperatorsParse()
		{
			FieldCollection f = Fields("A", "abc", "B", "ABC");
			// 7 ? 3 gives 1, the remainder of 7 divided by 3, so "?" is the modulus operator.
			Assert.Equal(1, new ExpressionEvaluator().Evaluate("7 ? 3").AsInt());
			// "~" compares strings without regard to case, so "abc" equals "ABC", and "!~" gives
			// the opposite.
			Assert.True(new ExpressionEvaluator().Evaluate("%A% ~ %B%", f).AsBoolean());
			Assert.False(new ExpressionEvaluator().Evaluate("%A% !~ %B%", f).AsBoolean());
		}

		[Fact]
		public void ContainsIdentifierFindsParsedFields()
		{
			ExpressionEvaluator e = new ExpressionEvaluator(Fields("A", 1));
			e.Parse("%A% + 1", Fields("A", 1), new FieldCollection());
			// After Parse, ContainsIdentifier reports whether a field name was used in the
			// expression.
			Assert.True(e.ContainsIdentifier("A"));
			Assert.False(e.ContainsIdentifier("B"));
		}

		[Fact]
		public void FunctionsAreEvaluated()
		{
			FunctionEvaluator f = new FunctionEvaluator();
			Assert.Equal("yes", f.Evaluate("@IF(%A% > 1, \"yes\", \"no\")", Fields("A", 2)).AsString());
			// A payment of about 599.55, to two decimal places, for these arguments. @APR below
			// takes the same principal and payment and recovers the rate 6.0.
			Assert.Equal(599.55, f.Evaluate("@PAYMENT(100000, 6, 360, 12)", new FieldCollection()).AsDouble(), 2);
			// With a zero rate the payment is simply 1200 / 12 = 100.
			Assert.Equal(100, f.Evaluate("@PAYMENT(1200, 0, 12, 12)", new FieldCollection()).AsDouble());
			Assert.Equal(6.0, f.Evaluate("@APR(100000, 599.55, 6, 360)", new FieldCollection()).AsDouble(), 1);
			// The trailing space after the call is accepted, and @DATE() gives today's date at
			// midnight.
			Assert.Equal(DateTime.Now.Date.AddDays(2), f.Evaluate("@ADDDAYS(@DATE(), 2) ", new FieldCollection()).AsDateTime());
		}

		[Fact]
		public void TemplatesAreFilled()
		{
			// %Name% is replaced by the field's value, and @( … ) evaluates the enclosed
			// expression: 2 + 1 = 3.
			Assert.Equal("Dear Ann, you owe 3.", new TextMarkupEvaluator().Evaluate("Dear %Name%, you owe @(%A% + 1).", Fields("Name", "Ann", "A", 2)));
			Assert.Equal("Hi Ann", new StringExpressionEvaluator().Evaluate("Hi %Name%", Fields("Name", "Ann")));
		}

		[Fact]
		public void UnescapeKeepsAnEscapedBackslashBeforeN()
		{
			// The verbatim input holds an escaped backslash followed by n. That stays a literal
			// backslash and n, while \t becomes a tab.
			Assert.Equal("a\\nb\tc", StringExpression.Unescape(@"a\\nb\tc"));
		}
	}
}
