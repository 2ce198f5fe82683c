/*
 * Status item carrying text and an animation mode, each raising a change event; items are
 * disposable and are not visible to COM.
 */
using System;
using System.Runtime.InteropServices;

namespace Brinotro.Windows.Forms
{
    [ComVisible(false)]
    public enum StatusAnimation
    {
        Working,
        None
    }

    [Guid("E7BB3C4A-CE22-4e5f-90F0-7EEF73FA8680"), ComVisible(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    public interface IStatusItem : IDisposable
    {
        [DispId(1)]
        string Text { get; set; }

        [DispId(2)]
        StatusAnimation Animation { get; set; }

        event EventHandler TextChanged;
        event EventHandler AnimationChanged;
    }
}
