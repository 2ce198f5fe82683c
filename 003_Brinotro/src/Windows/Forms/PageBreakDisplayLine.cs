/*
 * A concrete line type for page-break displays; it adds nothing to ParagraphDisplayLine.
 */
namespace Brinotro.Windows.Forms
{
    public class PageBreakDisplayLine : ParagraphDisplayLine
    {
    }
}
