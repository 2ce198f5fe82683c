/*
 * Describes one version-checked item: its kind (file or registry value), name and availability
 * check type.
 */
using System;

using Brinotro.SoftwareUpdate.Model;

namespace Brinotro.SoftwareUpdate.Net
{
    public class ItemVersionInfo
    {
        #region Properties

        public ItemVersionInfoType ItemType { get; set; }
        public String ItemName { get; set; }
        public AvailabilityCheckType VersionCheckType { get; set; }

        #endregion
    }
}
