/*
 * Declares a generic handler that receives a sender and attribute event arguments.
 */
namespace Brinotro.DocumentModel
{
	public delegate void AttributeEventHandler<TContext, TAttributes>(object sender, AttributeEventArgs<TContext, TAttributes> e);
}
