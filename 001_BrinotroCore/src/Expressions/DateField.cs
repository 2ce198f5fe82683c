/*
 * Date expression field that is COM-visible through IField. DateTime.MinValue acts as the empty
 * value: an empty string stores it and AsString returns "" for it, so empty values survive a round
 * trip. Numbers are read as seconds after 0001-01-01, and AsDouble returns the same measure. Each
 * setter calls NotifyFieldChanged only when the stored value changes.
 */
using System;
using System.Runtime.InteropServices;

namespace Brinotro.Core.Expressions
{
    /// <summary>
    /// Represents a date.
    /// </summary>
    [Guid("98FAB288-C382-4d90-A7F1-7DEFFA9B4DDE")]
    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IField))]
    public class DateField : Field
    {
        private DateTime _value;

        public DateField()
            : base()
        {
            _value = new DateTime();
        }

        public DateField(string name)
            : base(name)
        {
            _value = new DateTime();
        }

        public override FieldType BaseFieldType
        {
            get { return FieldType.Date; }
        }

        public override void SetValue(string value)
        {
            if (value.Equals(""))
            {
                SetValue(DateTime.MinValue);
                return;
            }

            // "TODAY", in any case, gives today's local date at midnight.
            if (value.Equals("TODAY", StringComparison.OrdinalIgnoreCase))
            {
                SetValue(DateTime.Today);
                return;
            }

            // Other text is parsed with the current culture; text that cannot be parsed throws
            // FormatException.
            DateTime newValue = Convert.ToDateTime(value);
            if (_value != newValue)
            {
                _value = newValue;
                NotifyFieldChanged();
            }

        }

        public override void SetValue(int value)
        {
            SetValue((double)value);
        }

        public override void SetValue(double value)
        {
            DateTime newValue = new DateTime();
            // Zero or a negative number leaves the earliest date; for example 86400 gives
            // 0001-01-02.
            if (value > 0)
                newValue = newValue.AddSeconds(value);
            if (_value != newValue)
            {
                _value = newValue;
                NotifyFieldChanged();
            }
        }

        public override void SetValue(bool value)
        {
            DateTime newValue = Convert.ToDateTime(value);
            if (_value != newValue)
            {
                _value = newValue;
                NotifyFieldChanged();
            }
        }

        public override void SetValue(DateTime value)
        {
            DateTime newValue = Convert.ToDateTime(value);
            if (_value != newValue)
            {
                _value = newValue;
                NotifyFieldChanged();
            }
        }

        public override void SetValue(IField value)
        {
            DateTime newValue = value.AsDateTime();
            if (_value != newValue)
            {
                _value = newValue;
                NotifyFieldChanged();
            }
        }

        public override string AsString()
        {
            if (_value == DateTime.MinValue)
                return "";

            // Rendered as a short date in the current culture, so any time part is not shown.
            return _value.ToShortDateString();
        }

        public override int AsInt()
        {
            // The seconds value is rounded to the nearest integer by Convert.ToInt32.
            return Convert.ToInt32(AsDouble());
        }

        public override double AsDouble()
        {
            // Seconds since 0001-01-01, as SetValue(double) takes them.
            return (_value - DateTime.MinValue).TotalSeconds;
        }

        public override bool AsBoolean()
        {
            // Any date after the empty value counts as true.
            return _value > DateTime.MinValue;
        }

        public override DateTime AsDateTime()
        {
            return _value;
        }

        public override bool IsEqual(Field field)
        {
            try
            {
                // The comparison covers the full DateTime, time of day included.
                return field.AsDateTime() == _value;
            }
            catch (FormatException)
            {
                return false;
            }
        }

        public override bool IsEqual(Field field, bool caseInsensitive)
        {
            // Case does not apply to dates and is ignored.
            return IsEqual(field);
        }
    }
}
