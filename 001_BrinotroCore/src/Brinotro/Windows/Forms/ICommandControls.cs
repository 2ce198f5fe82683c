/*
 * COM-visible, enumerable collection of command controls that can be looked up by name, added and
 * removed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Brinotro.Windows.Forms
{
    #region CommandControls

    [InterfaceType(ComInterfaceType.InterfaceIsDual)]
    [ComVisible(true)]
    [Guid("F9AFC73B-E552-41e4-BC83-6DD2FCE0F7EF")]
    public interface ICommandControls : IEnumerable
    {
        [DispId(1)]
        ICommandControl this[string name] {get;}

        [DispId(2)]
        void Add(ICommandControl control);

        [DispId(3)]
        void Remove(ICommandControl control);
    }
    #endregion
}
