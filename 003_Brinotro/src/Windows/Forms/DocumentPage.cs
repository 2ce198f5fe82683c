using System;
using System.Collections.Generic;
using System.Drawing;
using Brinotro.DocumentModel;

namespace Brinotro.Windows.Forms
{
	/// <summary>
	/// Represents a display page.
	/// </summary>
	public class DocumentPage : ParagraphDisplayLineIterator
	{
		/// <summary>
		/// The header and footer start empty when no lines are given, so their heights are zero.
		/// </summary>
		private ParagraphDisplayLineIterator _headerLines = new ParagraphDisplayLineIterator();
		private ParagraphDisplayLineIterator _footerLines = new ParagraphDisplayLineIterator();

		/// <summary>
		/// Page numbers come from the caller; the paginator starts at 1 and adds one for each new
		/// page.
		/// </summary>
		private int _pageNumber = 1;

		public DocumentPage(int pageNumber) : this(pageNumber, null, null)
		{
		}

		public DocumentPage(int pageNumber, IEnumerable<ParagraphDisplayLine> headerDisplay, IEnumerable<ParagraphDisplayLine> footerDisplay)
		{
			_pageNumber = pageNumber;

			if(headerDisplay != null)
			{
				_headerLines.AddRange(headerDisplay);
			}

			if(footerDisplay != null)
			{
				_footerLines.AddRange(footerDisplay);
			}
		}

		/// <summary>
		/// Gets the number of this page.
		/// </summary>
		public int PageNumber
		{
			get{ return _pageNumber; }
		}

		/// <summary>
		/// Gets the header lines.
		/// </summary>
		public ParagraphDisplayLineIterator HeaderLines
		{
			get{ return _headerLines; }
		}

		/// <summary>
		/// Gets the footer lines.
		/// </summary>
		public ParagraphDisplayLineIterator FooterLines
		{
			get{ return _footerLines; }
		}

		/// <summary>
		/// Determines if the specified <see cref="ParagraphDisplay"/> object
		/// fits on this page.
		/// </summary>
		/// <param name="hDC">
		/// The handle to the device context to use for measurements.
		/// </param>
		/// <param name="paragraphDisplay">
		/// The <see cref="ParagraphDisplay"/> to test for fit.
		/// </param>
		/// <param name="paperSize">
		/// A <see cref="SizeF"/> indicating the paper size.
		/// </param>
		/// <param name="pageMargins">
		/// A <see cref="PageMargins"/> indicating the paper,s margins.
		/// </param>
		/// <param name="displayProvider">
		/// An <see cref="IParagraphDisplayProvider"/> used for determining following lines.
		/// </param>
		/// <param name="nonCommittedLines">
		/// A <see cref="LinkedList{ParagraphDisplayLine}"/> to which uncommitted lines are added.
		/// </param>
		/// <returns>
		/// true if the paragraph can be fitted on this page, otherwise false.
		/// </returns>
		private bool ParagraphFitsPage(IntPtr hDC, ParagraphDisplay paragraphDisplay, SizeF paperSize, PageMargins pageMargins, IParagraphDisplayProvider displayProvider, LinkedList<ParagraphDisplayLine> nonCommittedLines)
		{
			// An empty paragraph always fits and adds nothing to the pending lines.
			if ( paragraphDisplay.LineCount == 0 )
			{
				// Nothing to do here...
				return true;
			}

			// With keep-with-following or keep-together, the last line is the anchor, so all lines
			// up to it must fit together. Otherwise only the first line has to fit, and later
			// lines may spill onto the next page.
			ParagraphDisplayLine anchorLine;
			if ( paragraphDisplay.Paragraph.ParagraphStyle.KeepWithFollowing || paragraphDisplay.Paragraph.ParagraphStyle.KeepTogether )
			{
				anchorLine = paragraphDisplay.LastLine;
			}
			else
			{
				anchorLine = paragraphDisplay.FirstLine;
			}

			// Lines before the anchor are queued as uncommitted, so their height counts when the
			// anchor is measured.
			for ( ParagraphDisplayLine line = paragraphDisplay.FirstLine; line != null; line = line.NextLine )
			{
				if ( line == anchorLine )
					break;
				nonCommittedLines.AddLast( line );
			}

			if ( anchorLine != null && !LineFitsPage( hDC, anchorLine, paperSize, pageMargins, nonCommittedLines ) )
			{
				return false;
			}
			// The anchor is queued even when it is null, which could only happen if the paragraph
			// has lines but no last line.
			nonCommittedLines.AddLast( anchorLine );

			// The check chains into the next paragraph, carrying the pending lines with it, so a
			// run of keep-with-following paragraphs must all fit on one page. Only a following
			// text paragraph continues the chain; a page break ends it.
			if ( paragraphDisplay.Paragraph.ParagraphStyle.KeepWithFollowing )
			{
				Paragraph nextParagraph = paragraphDisplay.Paragraph.NextParagraph;
				if ( nextParagraph is TextParagraph )
				{
					ParagraphDisplay nextParagraphDisplay = displayProvider.GetDisplayForParagraph( nextParagraph );
					return ParagraphFitsPage( hDC, nextParagraphDisplay, paperSize, pageMargins, displayProvider, nonCommittedLines );
				}
			}
			return true;
		}

		/// <summary>
		/// Determines if the specified <see cref="ParagraphDisplay"/> object
		/// fits on this page.
		/// </summary>
		/// <param name="hDC">
		/// The handle to the device context to use for measurements.
		/// </param>
		/// <param name="paragraphDisplay">
		/// The <see cref="ParagraphDisplay"/> to test for fit.
		/// </param>
		/// <param name="paperSize">
		/// A <see cref="SizeF"/> indicating the paper size.
		/// </param>
		/// <param name="pageMargins">
		/// A <see cref="PageMargins"/> indicating the paper,s margins.
		/// </param>
		/// <param name="displayProvider">
		/// An <see cref="IParagraphDisplayProvider"/> used for determining following lines.
		/// </param>
		/// <returns>
		/// true if the paragraph can be fitted on this page, otherwise false.
		/// </returns>
		public bool ParagraphFitsPage( IntPtr hDC, ParagraphDisplay paragraphDisplay, SizeF paperSize, PageMargins pageMargins, IParagraphDisplayProvider displayProvider )
		{
			// A fresh list is passed so each top-level test starts with nothing pending; the page
			// itself is never modified.
			return ParagraphFitsPage( hDC, paragraphDisplay, paperSize, pageMargins, displayProvider, new LinkedList<ParagraphDisplayLine>() );
		}

		/// <summary>
		/// Determines if the specified <see cref="ParagraphDisplayLine"/> object
		/// fits on this page.
		/// </summary>
		/// <param name="hDC">
		/// The handle to the device context to use for measurements.
		/// </param>
		/// <param name="line">
		/// The <see cref="ParagraphDisplayLine"/> to test for fit.
		/// </param>
		/// <param name="paperSize">
		/// A <see cref="SizeF"/> indicating the paper size.
		/// </param>
		/// <param name="pageMargins">
		/// A <see cref="PageMargins"/> indicating the paper,s margins.
		/// </param>
		/// <param name="nonCommittedLines">
		/// A <see cref="ParagraphDisplayLine"/> enumeration of lines that are also to be
		/// fitted into the page but haven't been committed.
		/// </param>
		/// <returns>
		/// true if the line can be fitted on this page, otherwise false.
		/// </returns>
		public bool LineFitsPage( IntPtr hDC, ParagraphDisplayLine line, SizeF paperSize, PageMargins pageMargins, LinkedList<ParagraphDisplayLine> nonCommittedLines )
		{
			int additionalHeight = 0;
			// On an empty page, the outer top padding of a paragraph's first line is dropped. Its
			// inner top padding is kept only when the paragraph has a top border.
			if ( line == line.ParagraphDisplay.FirstLine || LineCount == 0 )
			{
				// For example, with a first line 20 high, outer top 6, inner top 4 and a non-empty
				// page, 30 is added to the page content.
				if ( line == line.ParagraphDisplay.FirstLine && LineCount > 0 )
				{
					additionalHeight += line.ParagraphDisplay.OuterPadding.Top + line.ParagraphDisplay.InnerPadding.Top;
				}
				else
				{
					if ( line.ParagraphDisplay.Paragraph is TextParagraph )
					{
						TextParagraph textParagraph = ( (TextParagraph)line.ParagraphDisplay.Paragraph );
						if ( textParagraph.Style.Border.Top.Style != DocumentModel.BorderEdgeStyle.None )
						{
							additionalHeight += line.ParagraphDisplay.InnerPadding.Top;
						}
					}
				}
			}
			// The bottom padding is reserved whenever this line closes its paragraph, even if it
			// would end up as the last line on the page.
			if ( line == line.ParagraphDisplay.LastLine )
			{
				additionalHeight += line.ParagraphDisplay.InnerPadding.Bottom + line.ParagraphDisplay.OuterPadding.Bottom;
			}
			// The comparison is inclusive, so content that exactly fills the page still fits.
			// Pixel heights are compared with a float limit.
			return line.Height + GetContentHeight( this ) + GetContentHeight( nonCommittedLines ) + additionalHeight <= GetMaxContentHeight( hDC, paperSize, pageMargins );
		}

		/// <summary>
		/// Determines if the specified <see cref="ParagraphDisplayLine"/> object
		/// fits on this page.
		/// </summary>
		/// <param name="hDC">
		/// The handle to the device context to use for measurements.
		/// </param>
		/// <param name="line">
		/// The <see cref="ParagraphDisplayLine"/> to test for fit.
		/// </param>
		/// <param name="paperSize">
		/// A <see cref="SizeF"/> indicating the paper size.
		/// </param>
		/// <param name="pageMargins">
		/// A <see cref="PageMargins"/> indicating the paper,s margins.
		/// </param>
		/// <returns>
		/// true if the line can be fitted on this page, otherwise false.
		/// </returns>
		public bool LineFitsPage( IntPtr hDC, ParagraphDisplayLine line, SizeF paperSize, PageMargins pageMargins )
		{
			int additionalHeight = 0;
			if ( line == line.ParagraphDisplay.FirstLine || LineCount == 0 )
			{
				if ( line == line.ParagraphDisplay.FirstLine && LineCount > 0 )
				{
					additionalHeight += line.ParagraphDisplay.OuterPadding.Top + line.ParagraphDisplay.InnerPadding.Top;
				}
				else
				{
					if ( line.ParagraphDisplay.Paragraph is TextParagraph )
					{
						TextParagraph textParagraph = ( (TextParagraph)line.ParagraphDisplay.Paragraph );
						if ( textParagraph.Style.Border.Top.Style != DocumentModel.BorderEdgeStyle.None )
						{
							additionalHeight += line.ParagraphDisplay.InnerPadding.Top;
						}
					}
				}
			}
			if ( line == line.ParagraphDisplay.LastLine )
			{
				additionalHeight += line.ParagraphDisplay.InnerPadding.Bottom + line.ParagraphDisplay.OuterPadding.Bottom;
			}
			// This check is the same as the overload above, but with no pending lines.
			return line.Height + GetContentHeight( this ) + additionalHeight <= GetMaxContentHeight( hDC, paperSize, pageMargins );
		}

		/// <summary>
		/// Gets the height of the content in the specified lines.
		/// </summary>
		/// <param name="lines">The list to inspect.</param>
		/// <returns>
		/// An Int32 representing the height of the content, based on the extents of the 
		/// text and padding.
		/// </returns>
		private int GetContentHeight(LinkedList<ParagraphDisplayLine> lines)
		{
			int height = 0;

			for ( LinkedListNode<ParagraphDisplayLine> line = lines.First; line != null; line = line.Next )
			{
				height += line.Value.Height;
				if ( line.Value == line.Value.ParagraphDisplay.FirstLine )
				{
					height += line.Value.ParagraphDisplay.InnerPadding.Top;
					// Outer top padding is skipped only for the page's first line; when the list
					// being measured is not this page, the comparison is still against this page's
					// lines.
					if ( line.Value != this.FirstLine )
					{
						height += line.Value.ParagraphDisplay.OuterPadding.Top;
					}
				}
				if ( line.Value == line.Value.ParagraphDisplay.LastLine )
				{
					height += line.Value.ParagraphDisplay.InnerPadding.Bottom;
					// Outer bottom padding is skipped for the page's last line, so the final
					// paragraph's bottom spacing never uses page space.
					if ( line.Value != LastLine )
					{
						height += line.Value.ParagraphDisplay.OuterPadding.Bottom;
					}
				}
			}
			return height;
		}

		/// <summary>
		/// Gets the height of the content on this page.
		/// </summary>
		/// <param name="lineIter">The iterator to inspect.</param>
		/// <returns>
		/// An Int32 representing the height of the content, based on the extents of the 
		/// text and padding.
		/// </returns>
		protected int GetContentHeight(ParagraphDisplayLineIterator lineIter)
		{
			int height = 0;

			for ( ParagraphDisplayLine currentLine = lineIter.FirstLine; currentLine != null; currentLine = lineIter.NextLine( currentLine ) )
			{
				height += currentLine.Height;
				if ( currentLine == currentLine.ParagraphDisplay.FirstLine )
				{
					height += currentLine.ParagraphDisplay.InnerPadding.Top;
					if ( currentLine != this.FirstLine )
					{
						height += currentLine.ParagraphDisplay.OuterPadding.Top;
					}
				}
				if ( currentLine == currentLine.ParagraphDisplay.LastLine )
				{
					height += currentLine.ParagraphDisplay.InnerPadding.Bottom;
					if ( currentLine != LastLine )
					{
						height += currentLine.ParagraphDisplay.OuterPadding.Bottom;
					}
				}
			}

			return height;
		}

		/// <summary>
		/// Returns the height of the content that are allowed on this page.
		/// </summary>
		/// <param name="hDC">
		/// The handle to the device context to use for measurements.
		/// </param>
		/// <param name="paperSize">
		/// A <see cref="SizeF"/> indicating the paper size.
		/// </param>
		/// <param name="pageMargins">
		/// A <see cref="PageMargins"/> indicating the paper,s margins.
		/// </param>
		/// <returns>
		/// The content height allowed on this page.
		/// </returns>
		private float GetMaxContentHeight( IntPtr hDC, SizeF paperSize, PageMargins pageMargins )
		{
			// The limit is paper height minus both vertical margins and the header and footer
			// heights, all converted to device pixels. For example, 11 in less 2 in of margins at
			// 96 dpi is 864 px, before the header and footer are taken off.
			return UnitConverter.InchesToPixelsY( hDC, paperSize.Height ) - ( UnitConverter.InchesToPixelsY( hDC, pageMargins.Vertical ) + GetHeaderHeight() + GetFooterHeight() );
		}

		/// <summary>
		/// Gets the height of the header on this page.
		/// </summary>
		/// <returns>
		/// An Int32 representing the height of the content, based on the extents of the 
		/// text and padding.
		/// </returns>
		public int GetHeaderHeight()
		{
			// The header lines are measured against this page's first and last lines, not the
			// header's own, so the header's outer padding is counted.
			return GetContentHeight(_headerLines);
		}

		/// <summary>
		/// Gets the height of the footer on this page.
		/// </summary>
		/// <returns>
		/// An Int32 representing the height of the content, based on the extents of the 
		/// text and padding.
		/// </returns>
		public int GetFooterHeight()
		{
			return GetContentHeight(_footerLines);
		}
	}
}
