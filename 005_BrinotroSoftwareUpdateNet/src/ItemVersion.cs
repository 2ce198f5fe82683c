/*
 * Pairs an item name with a version value, which is typed as object.
 */
using System;

using Brinotro.SoftwareUpdate.Model;

namespace Brinotro.SoftwareUpdate.Net
{
    public class ItemVersion
    {
        #region Properties

        public string ItemName { get; set; }
        public object Version { get; set; }

        #endregion
    }
}
