/*
 * Keeps an ordered list of IField objects addressed by Name and keeps names unique. Add rejects a
 * name already present with a FieldException, and every lookup by name is a linear, case-sensitive
 * scan. The indexer, ContainsField and Remove(string) match on Name, while Contains and
 * Remove(IField) use the list's own equality on the object. The class is exposed to COM through
 * IFieldCollection.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;

namespace Brinotro.Core.Expressions
{
    [Guid("AB283CA1-163E-4a9f-B604-D6886D6C3A21")]
    [ClassInterface(ClassInterfaceType.None)]
    [ComVisible(true)]
    [ComDefaultInterface(typeof(IFieldCollection))]
    public class FieldCollection : ICollection<IField>, IFieldCollection
    {
        private List<IField> _fields = new List<IField>();

        /// <summary>
        /// The foreach casts each element to Field, so every item must be a Field. Items added
        /// before a duplicate name stay in the collection when Add throws.
        /// </summary>
        public void AddRange(IEnumerable<IField> fields)
        {
            foreach (Field f in fields)
            {
                Add(f);
            }
        }

        public void Add(IField field)
        {
            if (ContainsField(field.Name))
            {
                throw new FieldException("Field already exists in the collection.");
            }
            _fields.Add(field);
        }

        public void Remove(string fieldName)
        {
            var field = _fields.FirstOrDefault(f => f.Name == fieldName);
            if (field == null)
            {
                throw new FieldException("Field does not exist in the collection.");
            }
            _fields.Remove(field);
        }

        /// <summary>
        /// Throws FieldException if no field has this name. The new field is appended, so it moves
        /// to the end of the order.
        /// </summary>
        public void Replace(IField field)
        {
            Remove(field.Name);
            Add(field);
        }

        /// <summary>
        /// Returns null when no field has this name.
        /// </summary>
        public IField this[string fieldName]
        {
            get
            {
                return _fields.FirstOrDefault(f => f.Name == fieldName);
            }
        }

        IField IFieldCollection.this[string fieldName]
        {
            get
            {
                return this[fieldName];
            }
        }

        public bool ContainsField(string fieldName)
        {
            return _fields.FirstOrDefault(f => f.Name == fieldName) != null;
        }

        public bool Contains(IField field)
        {
            return _fields.Contains(field);
        }

        public void Clear()
        {
            _fields.Clear();
        }

        public void CopyTo(IField[] array, int index)
        {
            _fields.CopyTo(array, index);
        }

        public int Count
        {
            get { return _fields.Count; }
        }

        public System.Collections.IEnumerator GetEnumerator()
        {
            return _fields.GetEnumerator();
        }

        public bool IsReadOnly
        {
            get { return false; }
        }

        public bool Remove(IField field)
        {
            return _fields.Remove(field);
        }

        IEnumerator<IField> IEnumerable<IField>.GetEnumerator()
        {
            return _fields.GetEnumerator();
        }
    }
}
