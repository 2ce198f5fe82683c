/*
 * Combinable restart flags in which each nonzero bit names one condition, and None sets no bits.
 */
using System;

namespace Brinotro.Core.Interop
{
    [Flags]
    public enum ApplicationRestartFlags
    {
        None = 0x00000000,
        NoCrash = 0x00000001,
        NoHang = 0x00000002,
        NoPatch = 0x00000004,
        NoReboot = 0x00000008
    }
}
