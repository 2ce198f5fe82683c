/*
 * A COM-visible dual interface for a collection of fields addressed by name; the fixed DispIds let
 * late-bound callers reach each member by id.
 */
using System;
using System.Runtime.InteropServices;

namespace Brinotro.Core.Expressions
{
    [ComVisible(true)]
    [Guid("3E81A8FA-C255-4415-81A7-A511E9122D52")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
	public interface IFieldCollection
	{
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
