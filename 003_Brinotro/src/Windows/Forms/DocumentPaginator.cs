/*
 * Splits a document into printed pages by measuring each text paragraph into display lines and
 * adding them to the current page until one no longer fits. Each new page gets header and footer
 * lines, measured after its page number is substituted, so the height left for content depends on
 * the page. The paginator also acts as the display provider that a page's keep-with-following
 * check calls to measure later paragraphs.
 */
using System;

using Brinotro.DocumentModel;
using System.Drawing;
using System.Drawing.Printing;
using System.Collections.Generic;

namespace Brinotro.Windows.Forms
{
	public class DocumentPaginator : IParagraphDisplayProvider
	{
		private IntPtr _hDC;
		private WordProcessorDocument _document;
		private System.Drawing.Printing.PrinterSettings _printerSettings;
		private System.Drawing.Printing.PageSettings _pageSettings;
		private StyleDisplayMode _displayMode;

		/// <summary>
		/// Printable area in pixels, set by Paginate; GetDisplayForParagraph reads it and the
		/// numbering helper, so it relies on Paginate having run.
		/// </summary>
		private Size _paperSizePx;
		private UniformNumberingHelper _numberingHelper;

		public DocumentPaginator(IntPtr hDC, WordProcessorDocument document, PrinterSettings printerSettings, PageSettings pageSettings, StyleDisplayMode displayMode)
		{
			_hDC = hDC;
			_document = document;
			_printerSettings = printerSettings;
			_pageSettings = pageSettings;
			_displayMode = displayMode;
		}

		public DocumentPages Paginate()
		{
			DocumentPages pages = new DocumentPages();

			int currentHeight = 0;

			SizeF documentPageSize = new SizeF(_document.PageSize);

			// Landscape swaps the paper's dimensions, so 8.5 by 11 inches becomes 11 by 8.5 for
			// the fit checks.
			if(_document.IsLandscape)
			{
				float temp = documentPageSize.Width;
				documentPageSize.Width = documentPageSize.Height;
				documentPageSize.Height = temp;
			}
			PageMargins documentPageMargins = new PageMargins(_document.PageMargins);

			// Each paper dimension, taken swapped in landscape, minus the total margins on that
			// axis; the width is the wrap width for body, header and footer lines.
			_paperSizePx = new Size(
				UnitConverter.InchesToPixelsX(_hDC, _document.IsLandscape ? _document.PageSize.Height : _document.PageSize.Width) - UnitConverter.InchesToPixelsX(_hDC, _document.PageMargins.Horizontal),
				UnitConverter.InchesToPixelsY(_hDC, _document.IsLandscape ? _document.PageSize.Width : _document.PageSize.Height) - UnitConverter.InchesToPixelsY(_hDC, _document.PageMargins.Vertical)
			);

			_numberingHelper = new UniformNumberingHelper();
			// Without uniform spacing the helper is still passed on, just never evaluated against
			// the document.
			if(_document.UniformNumberSpacing)
			{
				_numberingHelper.EvaluateDocument(_document, _hDC);
			}
			DocumentPage page = CreatePage(1, _document, _hDC, _paperSizePx, _numberingHelper);

			for ( Paragraph currentParagraph = _document.Paragraphs.First; currentParagraph != null; currentParagraph = currentParagraph.NextParagraph )
			{
				if ( currentParagraph is TextParagraph )
				{
					ParagraphDisplay paragraphDisplay = new TextParagraphLineParser().ParseMeasurements( TextParagraphMeasurements.MeasureParagraph( (TextParagraph)currentParagraph, _hDC, _displayMode ), _hDC, _paperSizePx.Width, _numberingHelper );


					// Tops accumulate over the whole document and are not reset when a new page
					// starts.
					paragraphDisplay.Top = paragraphDisplay.Top + currentHeight;

					currentHeight = currentHeight + paragraphDisplay.Height;


					// Tests the paragraph as a whole, including keep-together and
					// keep-with-following rules, and closes the current page before any of its
					// lines are placed.
					if (!page.ParagraphFitsPage(_hDC, paragraphDisplay, documentPageSize, documentPageMargins, this))
					{
						pages.Add(page);
						page = CreatePage(page.PageNumber + 1, _document, _hDC, _paperSizePx, _numberingHelper);
					}

					// Each line is then checked on its own, so a paragraph taller than a page
					// continues on the next one.
					for ( ParagraphDisplayLine line = paragraphDisplay.FirstLine; line != null; line = line.NextLine )
					{
						if ( !page.LineFitsPage( _hDC, line, documentPageSize, documentPageMargins ) )
						{
							pages.Add( page );
							page = CreatePage( page.PageNumber + 1, _document, _hDC, _paperSizePx, _numberingHelper );
						}
						page.AddLast( line );
					}
				}
				else if ( currentParagraph is PageBreak )
				{
					// A page break closes the current page even when it is empty, so two breaks in
					// a row produce a blank page.
					pages.Add( page );
					page = CreatePage( page.PageNumber + 1, _document, _hDC, _paperSizePx, _numberingHelper );
				}
			}
			// A page with no lines at the end is dropped, so an empty document yields no pages.
			if ( page.LineCount > 0 )
			{
				pages.Add( page );
			}

			return pages;
		}

		/// <summary>
		/// Header and footer are always measured in print mode whatever display mode the paginator
		/// uses; an empty header or footer passes null, leaving the page's list empty.
		/// </summary>
		private static DocumentPage CreatePage(int pageNumber, WordProcessorDocument document, IntPtr hDC, Size paperSizePx, UniformNumberingHelper numberingHelper)
		{
			Dictionary<string, object> fields = new Dictionary<string, object>();
			// The page number is supplied under this key for field substitution in header and
			// footer paragraphs.
			fields.Add("{$PageNumber$}", pageNumber);

			List<ParagraphDisplayLine> headerLines = null;
			if(!document.PageHeader.IsEmpty)
			{
				headerLines = new List<ParagraphDisplayLine>();
				Paragraph headerParagraph = document.PageHeader.EvaluateFields(fields).First;
				while(headerParagraph != null)
				{
					if(headerParagraph is TextParagraph)
					{
						ParagraphDisplay headerDisplay = new TextParagraphLineParser().ParseMeasurements(TextParagraphMeasurements.MeasureParagraph((TextParagraph)headerParagraph, hDC, StyleDisplayMode.Print), hDC, paperSizePx.Width, numberingHelper);
						ParagraphDisplayLine headerLine = headerDisplay.FirstLine;
						while(headerLine != null)
						{
							headerLines.Add(headerLine);
							headerLine = headerLine.NextLine;
						}
					}
					headerParagraph = headerParagraph.NextParagraph;
				}
			}

			List<ParagraphDisplayLine> footerLines = null;
			if(!document.PageFooter.IsEmpty)
			{
				footerLines = new List<ParagraphDisplayLine>();
				Paragraph footerParagraph = document.PageFooter.EvaluateFields(fields).First;
				while(footerParagraph != null)
				{
					if(footerParagraph is TextParagraph)
					{
						ParagraphDisplay footerDisplay = new TextParagraphLineParser().ParseMeasurements(TextParagraphMeasurements.MeasureParagraph((TextParagraph)footerParagraph, hDC, StyleDisplayMode.Print), hDC, paperSizePx.Width, numberingHelper);
						ParagraphDisplayLine footerLine = footerDisplay.FirstLine;
						while(footerLine != null)
						{
							footerLines.Add(footerLine);
							footerLine = footerLine.NextLine;
						}
					}
					footerParagraph = footerParagraph.NextParagraph;
				}
			}
			return new DocumentPage(pageNumber, headerLines, footerLines);
		}


		/// <summary>
		/// Measures a paragraph exactly as Paginate does so fit checks see the same lines; any
		/// non-text paragraph gives null.
		/// </summary>
		public ParagraphDisplay GetDisplayForParagraph( Paragraph paragraph )
		{
			if ( paragraph is TextParagraph )
			{
				return new TextParagraphLineParser().ParseMeasurements( TextParagraphMeasurements.MeasureParagraph( (TextParagraph)paragraph, _hDC, _displayMode ), _hDC, _paperSizePx.Width, _numberingHelper );
			}
			else
				return null;
		}
	}
}
