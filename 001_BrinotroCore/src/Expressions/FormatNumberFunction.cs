/*
 * Formats a number as text. The first argument is the value, the second the number of decimals,
 * and an optional third boolean turns the ',' group separator on or off.
 */
using System.Collections.Generic;
using System.Globalization;

namespace Brinotro.Core.Expressions
{
    public class FormatNumberFunction : IFunction
    {
        public int MinArguments
        {
            get { return 2; }
        }

        public int MaxArguments
        {
            get { return 3; }
        }

        public Field Evaluate(List<ExpressionEvaluator> args)
        {
            double value = args[ 0 ].Evaluate().AsDouble();
            TextField res = new TextField();

            NumberFormatInfo fmt = new NumberFormatInfo();
            // A fresh NumberFormatInfo uses '.' and ',' with groups of three, so 1234.567 with 2
            // decimals gives "1,234.57", or "1234.57" when the third argument is false. A count
            // below 0 or above 99 throws ArgumentOutOfRangeException.
            fmt.NumberDecimalDigits = args[ 1 ].Evaluate().AsInt();
            if (args.Count > 2)
            {
                fmt.NumberGroupSeparator = args[ 2 ].Evaluate().AsBoolean() ? "," : "";
            }
            
            res.SetValue( value.ToString( "n", fmt ) );
            return res;
        }

        public FieldType GetReturnType(List<ExpressionEvaluator> args)
        {
            return FieldType.Text;
        }
    }
}
