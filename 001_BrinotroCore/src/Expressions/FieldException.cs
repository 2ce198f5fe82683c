/*
 * Thrown by FieldCollection when a name is added twice or removed while absent.
 */
using System;

namespace Brinotro.Core.Expressions
{
    public class FieldException : Exception
    {
        public FieldException()
        {
        }

        public FieldException( string message ) : base( message )
        {
        }
    }
}
