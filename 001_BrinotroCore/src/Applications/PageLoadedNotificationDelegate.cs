/*
 * Parameterless callback run when a wizard page has loaded.
 */
namespace Brinotro.Core.Applications
{
    public delegate void PageLoadedNotificationDelegate();
}
