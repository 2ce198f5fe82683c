/*
 * Callback that produces the next wizard page, or null for none.
 */
namespace Brinotro.Core.Applications
{
    public delegate IGenericWizardPage GetPageDelegate();
}
