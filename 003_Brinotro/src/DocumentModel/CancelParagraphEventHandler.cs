/*
 * Declares the handler signature that receives cancellable paragraph event arguments and sender.
 */
namespace Brinotro.DocumentModel
{
	public delegate void CancelParagraphEventHandler(object sender, CancelParagraphEventArgs e);
}
