/*
 * Declares the handler signature receiving text paragraph style event arguments and sender.
 */
namespace Brinotro.DocumentModel
{
	public delegate void TextParagraphStyleEventHandler(object sender, TextParagraphStyleEventArgs e);
}
