/*
 * Text-valued Field that stores a string and raises NotifyFieldChanged only when a SetValue call
 * changes that string. Numbers, booleans and dates come in through their ToString forms in the
 * current culture. AsInt, AsDouble and AsDateTime convert back with Convert in the same culture.
 */
using System;
using System.Runtime.InteropServices;

namespace Brinotro.Core.Expressions
{
    [Guid( "F1FC3652-DC79-41a7-9D76-D85DD6CD1DD8" )]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IField))]
    public class TextField : Field
    {
        /// <summary>
        /// Starts as null, so AsString returns null until a value is set.
        /// </summary>
        private string _value;

        public TextField()
        {
        }

        public TextField( string name )
            :
            base( name )
        {
        }

        public override FieldType BaseFieldType
        {
            get { return FieldType.Text; }
        }

        public override void SetValue(string value)
        {
            if (_value != value)
            {
                _value = value;
                NotifyFieldChanged();
            }
        }

        public override void SetValue(int value)
        {
            if (_value != value.ToString())
            {
                _value = value.ToString();
                NotifyFieldChanged();
            }
        }

        public override void SetValue(double value)
        {
            // For 1.5 the stored text is "1.5" under an English culture and "1,5" under German,
            // and AsDouble reads it back the same way.
            if (_value != value.ToString())
            {
                _value = value.ToString();
                NotifyFieldChanged();
            }
        }

        public override void SetValue(bool value)
        {
            if (_value != value.ToString())
            {
                _value = value.ToString();
                NotifyFieldChanged();
            }
        }

        public override void SetValue(DateTime value)
        {
            if (_value != value.ToString())
            {
                _value = value.ToString();
                NotifyFieldChanged();
            }
        }

        public override void SetValue(IField value)
        {
            if (_value != value.AsString())
            {
                _value = value.AsString();
                NotifyFieldChanged();
            }
        }

        public override string AsString()
        {
            return _value;
        }

        public override int AsInt()
        {
            // Empty text gives 0, and null also gives 0 through Convert. Other text that is not a
            // whole number throws FormatException.
            return Convert.ToInt32( _value == "" ? "0" : _value );
        }

        public override double AsDouble()
        {
            return Convert.ToDouble( _value == "" ? "0" : _value );
        }

        /// <summary>
        /// Uses BooleanField's string conversion on the stored text.
        /// </summary>
        public override bool AsBoolean()
        {
            BooleanField f = new BooleanField();
            f.SetValue( AsString() );
            return f.AsBoolean();
        }

        public override DateTime AsDateTime()
        {
            // Empty text gives DateTime.MinValue, as does null through Convert.ToDateTime;
            // unparsable text throws FormatException.
            if (_value == "")
            {
                return DateTime.MinValue;
            }
            return Convert.ToDateTime( _value );
        }

        public override bool IsEqual(Field field)
        {
            return IsEqual(field, false);
        }

        /// <summary>
        /// Compares ordinally ignoring case whatever the flag, so "abc" equals "ABC". A
        /// FormatException from the other field's AsString gives false.
        /// </summary>
        public override bool IsEqual(Field field, bool caseInsensitive)
        {
            try
            {
                return field.AsString().Equals( _value, StringComparison.OrdinalIgnoreCase );
            }
            catch (FormatException)
            {
                return false;
            }
        }
    }
}
