/*
 * Classifies expression tokens as bit flags, one bit per operator or operand kind, with grouped
 * masks so that a token kind can be tested against a whole category.
 */
using System;

namespace Brinotro.Core.Expressions
{
	[Flags]
	public enum TokenTypes
	{
		Equals = 0x00000001,
		NotEquals = 0x00000002,
		Addition = 0x00000004,
		Subtraction = 0x00000008,
		Multiplication = 0x00000010,
		Division = 0x00000020,
		LessThan = 0x00000040,
		GreaterThan = 0x00000080,
		Concatenation = 0x00000100,

		Constant = 0x00000200,
		Identifier = 0x00000400,
		Function = 0x00000800,
		Group = 0x00001000,

		StringLiteral = 0x00002000,
		NumberLiteral = 0x00004000,
		BooleanLiteral = 0x00008000,
		And = 0x00010000,
		Or = 0x00020000,
		Modulus = 0x00040000,
        EqualsCaseInsensitive =0x00080000,
        NotEqualsCaseInsensitive =0x00100000,
        LessThanOrEqual =0x00200000,
        GreaterThanOrEqual =0x00400000,


		/// <summary>
		/// Each mask ORs its members' bits; for example Literals is 0x2000 | 0x4000 | 0x8000 =
		/// 0xE000, so (kind &amp; Literals) != 0 tests for any literal.
		/// </summary>
		Literals = StringLiteral | NumberLiteral | BooleanLiteral,
		MathOperators = Addition | Subtraction | Multiplication | Division | Modulus,
		ComparisonOperators = Equals | NotEquals | LessThan | GreaterThan | EqualsCaseInsensitive | NotEqualsCaseInsensitive | LessThanOrEqual | GreaterThanOrEqual,
		LogicalOperators = And | Or,
		StringOperators = Concatenation,
		NonOperators = Function | Group | Identifier | Constant | Literals,
		Operators = MathOperators | ComparisonOperators | LogicalOperators | StringOperators,
		/// <summary>
		/// Any covers every single-bit member above.
		/// </summary>
		Any = Operators | NonOperators,
	}
}
