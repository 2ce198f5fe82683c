/*
 * Two registry value kinds: 32-bit DWORD or string.
 */
using System;
using Microsoft.Win32;

namespace Brinotro.SoftwareUpdate.Model
{
	public enum RegistryValueType
    {
        Dword,
        String
    }
}
