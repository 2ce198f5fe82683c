/*
 * Handler signature for events that carry field event data.
 */
namespace Brinotro.Core.Expressions
{
    public delegate void FieldEventHandler(object sender, FieldEventArgs e);
}
