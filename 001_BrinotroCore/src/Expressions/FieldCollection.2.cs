using System;
using System.Runtime.InteropServices;

namespace Brinotro.Core.Expressions
{
    /// <summary>
    /// DispIds fix the COM late-bound dispatch numbers; renumbering breaks clients that depend on
    /// them.
    /// </summary>
    [ComVisible(true)]
    [Guid("4859DB83-A075-4905-A2A6-DE4846406250")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IField
	{
        [DispId(1)]
        string Name { get; set; }

        [DispId(2)]
		string AsString();

        [DispId(3)]
		int AsInt();

        [DispId(4)]
		double AsDouble();

        [DispId(5)]
		bool AsBoolean();

        [DispId(6)]
		System.DateTime AsDateTime();

        [DispId(7)]
		void SetStringValue(string value);

        [DispId(8)]
		void SetIntValue(int value);

        [DispId(9)]
		void SetDoubleValue(double value);

        [DispId(10)]
        void SetBoolValue(bool value);

        [DispId(11)]
		void SetDateValue(DateTime value);

        /// <summary>
        /// Takes its value from another field rather than from a typed value.
        /// </summary>
        [DispId(12)]
		void SetIFieldValue(IField value);

        /// <summary>
        /// Reports one of the FieldType values; read-only through this interface.
        /// </summary>
        [DispId(13)]
        FieldType BaseFieldType { get; }
       
	}

    [ComVisible(true)]
    [Guid("3E81A8FA-C255-4415-81A7-A511E9122D52")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IFieldCollection
	{
        /// <summary>
        /// Add and Replace take the name from the field; Remove and the indexer take a name string.
        /// </summary>
        [DispId(1)]
        void Add(IField field);

        [DispId(2)]
		void Remove(String fieldName);

        [DispId(3)]
		void Replace(IField field);

        [DispId(4)]
		IField this[string fieldName] { get; }

        [DispId(5)]
		bool ContainsField(string fieldName);          

	}
}
