/*
 * Shows one status item as active, or clears the current status display.
 */
using System.Windows.Forms;
using Brinotro.Core.Properties;

namespace Brinotro.Windows.Forms
{
    #region StatusAdapter

   public interface IStatusAdapter
    {
        void SetActiveStatusItem(IStatusItem item);
        void Clear();
    }

    #endregion
}
