/*
 * Declares the handler signature receiving cancellable text paragraph style event arguments and
 * sender.
 */
namespace Brinotro.DocumentModel
{
	public delegate void CancelTextParagraphStyleEventHandler(object sender, CancelTextParagraphStyleEventArgs e);
}
