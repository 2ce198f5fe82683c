/*
 * Native-style callback taking an opaque pointer and returning an int.
 */
using System;

namespace Brinotro.Core.Interop
{
    public delegate int ApplicationRecoveryCallback(IntPtr pvParameter);
}
