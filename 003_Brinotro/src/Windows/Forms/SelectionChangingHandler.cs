/*
 * Declares the handler signature that receives SelectionChangingEventArgs along with the sender.
 */
namespace Brinotro.Windows.Forms
{
	public delegate void SelectionChangingHandler(object sender, SelectionChangingEventArgs e);
}
