/*
 * Declares three kernel32 entry points through platform invoke: last-error lookup, and loading and
 * freeing a native library.
 */
using System;
using System.Runtime.InteropServices;

namespace Brinotro.Core.Interop
{
    public class Kernel32
    {
        [DllImport( "kernel32.dll" )]
        public static extern uint GetLastError();

        [DllImport( "kernel32.dll" )]
        public static extern IntPtr LoadLibrary( string lpFileName );

        /// <summary>
        /// SetLastError lets Marshal.GetLastWin32Error report why a false return happened.
        /// </summary>
        [DllImport( "kernel32.dll", SetLastError = true )]
        public static extern bool FreeLibrary( IntPtr hModule );
    }
}
