/*
 * Parameterless check whose true result means the page is valid.
 */
namespace Brinotro.Core.Applications
{
    public delegate bool ValidateDelegate();
}
