/*
 * Declares the handler signature receiving cancellable paragraph style event arguments and sender.
 */
namespace Brinotro.DocumentModel
{
	public delegate void CancelParagraphStyleEventHandler(object sender, CancelParagraphStyleEventArgs e);
}
