/*
 * Defines a COM-visible command item with visible, enabled, checked and text state and an Execute
 * method, plus a managed-only event source.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Brinotro.Windows.Forms
{
    [ComVisible(true)]
    [Guid("B338B0BE-4E5F-4ea0-A8F1-B9FB46E787FF")]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface ICommandControl
    {
        [DispId(1)]
        void Execute();

        [DispId(2)]
        String Name { get; }

        [DispId(3)]
        bool IsVisible { get; set; }

        [DispId(4)]
        bool IsEnabled { get; set; }

        [DispId(5)]
        bool IsChecked { get; set; }

        [DispId(6)]
        String Text { get; set; }

        /// <summary>
        /// Hidden from COM, so COM clients cannot reach the Executed event through this interface.
        /// </summary>
        [ComVisible(false)]
        _ICommandControlEvents Events { get; }
    }

    [ComVisible(false)]
    public interface _ICommandControlEvents
    {
        event EventHandler Executed;
    }
}
