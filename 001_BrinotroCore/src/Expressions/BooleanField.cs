/*
 * Boolean expression field that is COM-visible through IField. Each SetValue overload converts its
 * input to a bool and calls NotifyFieldChanged only when the stored value actually changes. The As
 * methods convert the bool back to other types, and IsEqual compares through the other field's
 * AsBoolean.
 */
using System;
using System.Runtime.InteropServices;

namespace Brinotro.Core.Expressions
{
	/// <summary>
	/// Represents a boolean value.
	/// </summary>
	[ComVisible(true)]
    [Guid("B3FD8F0B-4C6F-437e-B1D6-A0AB792FB30C")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComDefaultInterface(typeof(IField))]
	public class BooleanField : Field
	{
		private bool _value;

		public BooleanField()
		{

		}

		public BooleanField(string name) : base(name)
		{

		}

		public override FieldType BaseFieldType
		{
			get { return FieldType.Boolean; }
		}

		public override void SetValue(string value)
		{
			// Matches without regard to case: "yes", "1" and "on" give true; "no", "0", "off" and
			// the empty string give false. Anything else goes to Convert.ToBoolean, so "TRUE"
			// parses but "2" throws FormatException.
			string s = value.ToLower();
			if (s.Equals("yes") || s.Equals("1") || s.Equals("on"))
			{
				SetValue(true);
				return;
			}
			else if (s.Equals("no") || s.Equals("0") || s.Equals("off") || s.Equals(""))
			{
				SetValue(false);
				return;
			}

			bool newValue = Convert.ToBoolean(value);
			if (_value != newValue)
			{
				_value = newValue;
				NotifyFieldChanged();
			}
		}

		public override void SetValue(int value)
		{
			// Any nonzero value gives true.
			bool newValue = Convert.ToBoolean(value);
			if (_value != newValue)
			{
				_value = newValue;
				NotifyFieldChanged();
			}
		}

		public override void SetValue(double value)
		{
			bool newValue = Convert.ToBoolean(value);
			if (_value != newValue)
			{
				_value = newValue;
				NotifyFieldChanged();
			}
		}

		public override void SetValue(bool value)
		{
			bool newValue = Convert.ToBoolean(value);
			if (_value != newValue)
			{
				_value = newValue;
				NotifyFieldChanged();
			}
		}

		public override void SetValue(DateTime value)
		{
			bool newValue = Convert.ToBoolean(value);
			if (_value != newValue)
			{
				_value = newValue;
				NotifyFieldChanged();
			}
		}

		public override void SetValue(IField value)
		{
			bool newValue = value.AsBoolean();
			if (_value != newValue)
			{
				_value = newValue;
				NotifyFieldChanged();
			}
		}

		public override string AsString()
		{
			return _value.ToString();
		}

		public override int AsInt()
		{
			return Convert.ToInt32(_value);
		}

		public override double AsDouble()
		{
			return Convert.ToDouble(_value);
		}

		public override bool AsBoolean()
		{
			return _value;
		}

		public override DateTime AsDateTime()
		{
			// True maps to the latest possible date and false to the earliest.
			if (_value)
				return DateTime.MaxValue;
			else
				return DateTime.MinValue;
		}

		public override bool IsEqual(Field field)
		{
			try
			{
				// A field whose value cannot be read as a boolean counts as unequal instead of
				// throwing.
				return (field.AsBoolean() == _value);
			}
			catch (FormatException)
			{
				return false;
			}
		}

        public override bool IsEqual(Field field, bool caseInsensitive)
        {
            // The case flag does not apply to booleans and is ignored.
            return IsEqual(field);
        }
	}
}
