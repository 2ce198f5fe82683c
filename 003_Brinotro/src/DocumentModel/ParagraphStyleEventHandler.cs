/*
 * Declares the handler signature that receives paragraph style event arguments and sender.
 */
namespace Brinotro.DocumentModel
{
	public delegate void ParagraphStyleEventHandler(object sender, ParagraphStyleEventArgs e);
}
