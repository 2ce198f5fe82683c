/*
 * COM-visible root that exposes the collection of command controls through a single dispatch
 * property.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace Brinotro.Windows.Forms
{
    #region CommandController

    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [Guid("40B9D66E-1E91-4e26-80B4-9D600052B4E0")]
    public interface ICommandController
    {
        [DispId(1)]
        ICommandControls Controls { get; }
    }
    #endregion
}
