/*
 * Registers and unregisters status items; the interface is marked not COM-visible despite carrying
 * dispatch identifiers.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Brinotro.Core.Properties;

namespace Brinotro.Windows.Forms
{
    #region StatusManager Class

    [InterfaceType(ComInterfaceType.InterfaceIsDual), ComVisible(false)]
    [Guid("B4672191-AD20-4144-B086-53734F009A8E")]
    public interface IStatusManager
    {
        [DispId(1)]
        void AddItem(IStatusItem item);
        [DispId(2)]
        void RemoveItem(IStatusItem item);
    }
    #endregion
}
