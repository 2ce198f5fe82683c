/*
 * Controls a wizard host exposes: enabling of its three buttons and cancelable events raised
 * before each button acts.
 */
using System.ComponentModel;
using System.Windows.Forms;

namespace Brinotro.Core.Applications
{
    public interface IGenericWizard
    {
        bool NextEnabled { get; set; }
        bool BackEnabled { get; set; }
        bool CancelEnabled { get; set; }
        event CancelEventHandler BeforeNext;
        event CancelEventHandler BeforeBack;
        event CancelEventHandler BeforeCancel;
    }
}
