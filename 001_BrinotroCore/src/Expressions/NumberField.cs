/*
 * Number-valued Field that stores a double and raises NotifyFieldChanged only when a SetValue call
 * actually changes that double. Other types are converted in: booleans to 1 or 0, dates to seconds
 * since DateTime.MinValue, and other fields through their AsDouble. DecimalPlaces, -1 when unset,
 * controls rounding in AsDouble and the number of decimals AsString shows.
 */
using System;
using System.Globalization;
using System.Runtime.InteropServices;

namespace Brinotro.Core.Expressions
{
    [Guid( "59AD0171-3FF3-4ef4-BCD9-F48295B33CEF" )]
    [ClassInterface( ClassInterfaceType.None )]
    [ComDefaultInterface(typeof(IField))]
    [ComVisible( true )]
    public class NumberField : Field
    {
        private double _value;
        /// <summary>
        /// -1 means no rounding in AsDouble and no decimals in AsString.
        /// </summary>
        private int _decimalPlaces = -1;

        public NumberField()
        {
        }

        public NumberField( string name )
            :
            base( name )
        {
        }

        public override FieldType BaseFieldType
        {
            get { return FieldType.Number; }
        }

        public int DecimalPlaces
        {
            get { return _decimalPlaces; }
            set { _decimalPlaces = value; }
        }

        public override void SetValue(string value)
        {
            // An empty string stores 0; a null string throws NullReferenceException at this call.
            if ( value.Equals("") )
            {
                SetValue( 0 );
                return;
            }

            // Parsed with the current culture and NumberStyles.Any, so currency symbols, group
            // separators, parentheses and exponents are accepted. Text that cannot be parsed
            // throws FormatException.
            double newVal = double.Parse(value, NumberStyles.Any);
            if (newVal != _value)
            {
                _value = newVal;
                NotifyFieldChanged();
            }
        }

        public override void SetValue(int value)
        {
            if (_value != value)
            {
                _value = value;
                NotifyFieldChanged();
            }
        }

        public override void SetValue(double value)
        {
            if (_value != value)
            {
                _value = value;
                NotifyFieldChanged();
            }
        }

        public override void SetValue(bool value)
        {
            double newValue = Convert.ToDouble(value);
            if (_value != newValue)
            {
                _value = newValue;
                NotifyFieldChanged();
            }
        }

        public override void SetValue(DateTime value)
        {
            // Seconds since 0001-01-01, as a DateField gives them.
            double newValue = (value - DateTime.MinValue).TotalSeconds;
            if (_value != newValue)
            {
                _value = newValue;
                NotifyFieldChanged();
            }
        }

        public override void SetValue(IField value)
        {
            double newValue = value.AsDouble();
            if (_value != newValue)
            {
                _value = value.AsDouble();
                NotifyFieldChanged();
            }
        }

        public override string AsString()
        {
            // Formatting does not depend on the culture: with DecimalPlaces unset, 1234.56 gives
            // "1,235"; with 2 it gives "1,234.56".
            NumberFormatInfo fmt = new NumberFormatInfo();
            fmt.NumberDecimalSeparator = ".";
            fmt.NumberGroupSeparator = ",";
            fmt.NumberDecimalDigits = (_decimalPlaces >= 0) ? _decimalPlaces : 0;
            return _value.ToString( "n", fmt );
        }

        public override int AsInt()
        {
            // Uses the raw value, not the value rounded to DecimalPlaces. Convert.ToInt32 rounds
            // halves to the even integer, so 2.5 gives 2 and 3.5 gives 4.
            return Convert.ToInt32( _value );
        }

        public override double AsDouble()
        {
            if( _decimalPlaces >= 0)
            {
                // For example 3.14159 with 2 places gives 3.14.
                return Math.Round( _value, _decimalPlaces );
            }
            return _value;
        }

        public override bool AsBoolean()
        {
            // Any non-zero value is true.
            return Convert.ToBoolean( _value );
        }

        public override DateTime AsDateTime()
        {
            // Zero is treated as an unset date. Other values are seconds since 0001-01-01, as a
            // DateField takes them.
            if (_value == 0)
            {
                return DateTime.MinValue;
            }
            return DateTime.MinValue.AddSeconds( _value );
        }

        public override bool IsEqual(Field field)
        {
            try
            {
                // Both sides are compared after their AsDouble conversion, so DecimalPlaces
                // rounding applies. A FormatException from the other field, such as text that is
                // not a number, gives false. The caseInsensitive overload below ignores its flag.
                return field.AsDouble() == AsDouble();
            }
            catch(FormatException)
            {
                return false;
            }
        }

        public override bool IsEqual(Field field, bool caseInsensitive)
        {
            return IsEqual(field);
        }
    }
}
