/*
 * Declares the handler signature that receives WPAttributeEventArgs along with the sender.
 */
namespace Brinotro.DocumentModel
{
	public delegate void WPAttributeEventHandler(object sender, WPAttributeEventArgs e);
}
