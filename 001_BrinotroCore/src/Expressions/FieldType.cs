/*
 * COM-visible set of value types a field can hold.
 */
using System;
using System.Runtime.InteropServices;

namespace Brinotro.Core.Expressions
{

    [ComVisible(true), Guid("1EF3D55D-5939-4506-ABFA-055084807F05")]
	public enum FieldType
	{
		Text,
		Number,
		Boolean,
        Date,
        DateTime
	}

}
