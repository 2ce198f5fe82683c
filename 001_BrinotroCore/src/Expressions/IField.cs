/*
 * Describes a named, typed value reachable through COM dispatch. Readers return it as a string,
 * int, double, bool or DateTime, and setters accept each of those types or another field.
 * BaseFieldType reports which FieldType the value holds.
 */
using System;
using System.Runtime.InteropServices;

namespace Brinotro.Core.Expressions
{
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

        [DispId(12)]
		void SetIFieldValue(IField value);

        [DispId(13)]
        FieldType BaseFieldType { get; }
       
	}
}
