/*
 * Contract that maps a paragraph to a ParagraphDisplay; implementers decide how it's built.
 */
using Brinotro.DocumentModel;

namespace Brinotro.Windows.Forms
{
	public interface IParagraphDisplayProvider
	{
		ParagraphDisplay GetDisplayForParagraph(Paragraph paragraph);
	}
}
