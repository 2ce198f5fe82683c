/*
 * Date-and-time expression field that is COM-visible through IField and mirrors the date field:
 * DateTime.MinValue is the empty value, numbers are seconds after 0001-01-01, and
 * NotifyFieldChanged fires only when the stored value changes. It differs in keeping and showing
 * the time of day and in having no "TODAY" keyword.
 */
using System;
using System.Runtime.InteropServices;

namespace Brinotro.Core.Expressions
{
	/// <summary>
	/// Represents a date and time.
	/// </summary>
    [ClassInterface(ClassInterfaceType.None)]
	[ComVisible(true)]
    [ComDefaultInterface(typeof(IField))]
    [Guid("2AACD230-0FF7-468b-8003-FC2CF9A19135")]
	public class DateTimeField : Field
	{
		private DateTime _value;

		public DateTimeField()
			: base()
		{
			_value = new DateTime();
		}

		public DateTimeField(string name)
			: base(name)
		{
			_value = new DateTime();
		}

		public override FieldType BaseFieldType
		{
			get { return FieldType.DateTime; }
		}

		public override void SetValue(string value)
		{
			if (value.Equals(""))
			{
				// An empty string becomes zero seconds, which is the earliest date and reads back
				// as "".
				SetValue((double)0);
				return;
			}
			
			// Parsed with the current culture; text that cannot be parsed throws FormatException.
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
			// Zero or a negative number leaves the earliest date; for example 90 gives 0001-01-01
			// 00:01:30.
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

			// Uses the current culture's general format, date and time together.
			return _value.ToString();
		}

		public override int AsInt()
		{
			return Convert.ToInt32(AsDouble());
		}

		public override double AsDouble()
		{
			// Seconds since 0001-01-01, as SetValue(double) takes them.
			return (_value - DateTime.MinValue).TotalSeconds;
		}

		public override bool AsBoolean()
		{
			// Any value after the empty value counts as true.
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
				// Equal only when date and time of day both match.
				return field.AsDateTime() == _value;
			}
			catch (FormatException)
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
