/*
 * Carries an attribute event's name, fixed at construction, plus a value object and a data string
 * that handlers can replace through their setters.
 */
using System;

namespace Brinotro.DocumentModel
{
	public class WPAttributeEventArgs : EventArgs
	{
		private string _name = "";
		protected object _value = null;
		protected string _data = "";

		public WPAttributeEventArgs( string name, object value, string data )
		{
			_name = name;
			_value = value;
			_data = data;
		}

		public string Name
		{
			get { return _name; }
		}

		public object Value
		{
			get { return _value; }
			set { _value = value; }
		}

		public string Data
		{
			get { return _data; }
			set { _data = value; }
		}
	}
}
