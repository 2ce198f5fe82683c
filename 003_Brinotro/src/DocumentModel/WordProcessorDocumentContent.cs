/*
 * Two document content kinds, Document and Paragraphs; Document is the zero value.
 */
namespace Brinotro.DocumentModel
{
	public enum WordProcessorDocumentContent : int
	{
		Document,
		Paragraphs
	}
}
