/*
 * Abstract base for typed fields: subclasses store a value and convert it to and from several
 * types, while the base holds an optional name and raises FieldChanged when subclasses call
 * NotifyFieldChanged. Parse builds a new instance of the runtime subclass from text.
 */
using System;
using System.Xml.Serialization;
using Brinotro.Core.Expressions;

namespace Brinotro.Core.Expressions
{
  public abstract class Field : IField, IComparable
  {
    public abstract FieldType BaseFieldType { get; }
    public abstract void SetValue(string value);
    public abstract void SetValue(int value);
    public abstract void SetValue(double value);
    public abstract void SetValue(bool value);
    public abstract void SetValue(DateTime value);
    public abstract void SetValue(IField value);
    public abstract string AsString();
    public abstract int AsInt();
    public abstract double AsDouble();
    public abstract bool AsBoolean();
    public abstract DateTime AsDateTime();
    public abstract bool IsEqual(Field field);
    public abstract bool IsEqual(Field field, bool caseInsensitive);

    /// <summary>
    /// Name starts as null.
    /// </summary>
    public Field() : this(null) { }

    public Field(string name)
    {
      _name = name;
    }

    public string Name { get { return _name; } set { _name = value; } }

    private string _name;

    /// <summary>
    /// Each Set...Value method forwards to the SetValue overload for its parameter type.
    /// </summary>
    public void SetStringValue(string value) { SetValue(value); }

    public void SetIntValue(int value) { SetValue(value); }

    public void SetDoubleValue(double value) { SetValue(value); }

    public void SetBoolValue(bool value) { SetValue(value); }

    public void SetDateValue(DateTime value) { SetValue(value); }

    public void SetIFieldValue(IField value) { SetValue(value); }

    public Field Parse(string s)
    {
      // Needs a public parameterless constructor on the concrete type; otherwise GetConstructor
      // returns null and this line throws. The name of this instance is not carried over.
      Field f = (Field)GetType().GetConstructor(Type.EmptyTypes).Invoke(new object[] { });
      f.SetValue(s);
      return f;
    }

    public event FieldEventHandler FieldChanged;

    protected void NotifyFieldChanged()
    {
      // With no subscribers nothing happens.
      if (FieldChanged != null)
      {
        FieldChanged(this, new FieldEventArgs(this));
      }
    }

    public int CompareTo(object obj)
    {
      return 0;
    }
  }
}
