/*
 * Event data holding the Field an event refers to, handed back by the read-only Field property.
 */
using System;

namespace Brinotro.Core.Expressions
{
    public class FieldEventArgs : EventArgs
    {
        private Field _field;

        public FieldEventArgs( Field field )
        {
            _field = field;
        }

        public Field Field
        {
            get { return _field; }
        }
    }
}
