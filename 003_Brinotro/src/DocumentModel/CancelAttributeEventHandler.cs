/*
 * Declares a generic handler whose arguments are the cancellable attribute event type.
 */
namespace Brinotro.DocumentModel
{
	public delegate void CancelAttributeEventHandler<TContext, TAttributes>(object sender, CancelAttributeEventArgs<TContext, TAttributes> e);
}
