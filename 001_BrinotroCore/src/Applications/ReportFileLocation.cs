/*
 * Tells whether report files live on disk or in memory.
 */
using System;

namespace Brinotro.Core.Applications
{
   public enum ReportFileLocation
    {
        Disk=0,
        Memory=1
    }
}
