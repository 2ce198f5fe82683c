/*
 * Exception thrown by ExpressionEvaluator for invalid expressions, unknown names and failed
 * conversions; offers the usual three constructors.
 */
using System;

namespace Brinotro.Core.Expressions
{
    public class ExpressionException : System.ApplicationException
    {
        public ExpressionException()
        {
        }
        public ExpressionException(string message) : base(message) { }

        public ExpressionException(string message, System.Exception inner) : base(message, inner) { }
    }
}
