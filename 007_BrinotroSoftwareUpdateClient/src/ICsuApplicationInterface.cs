/*
 * Declares the dual COM interface through which clients, by dispatch ID 1 or vtable, request an
 * update check.
 */
using System;
using System.Runtime.InteropServices;

namespace Brinotro.SoftwareUpdate.Client
{
    [Guid("8A6EE48C-EBA4-4421-B496-E486D0928ABA"), ComVisible(true), InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICsuApplicationInterface
    {
        [DispId(1)]
        void CheckForUpdates(bool showUserInterface, string discoveryLocations);
    }
}
