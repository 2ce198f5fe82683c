/*
 * Three format choices: FormattedXML, PlainText or Preferred; FormattedXML is zero.
 */
namespace Brinotro.DocumentModel
{
	public enum WordProcessorDocumentFormat : int
	{
		FormattedXML,
		PlainText,
		Preferred
	}
}
