/*
 * Declares the handler signature that receives paragraph event arguments and a sender.
 */
namespace Brinotro.DocumentModel
{
	public delegate void ParagraphEventHandler(object sender, ParagraphEventArgs e);
}
