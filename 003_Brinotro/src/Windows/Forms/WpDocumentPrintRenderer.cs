/*
 * Prints a word processor document through a PrintDocument. The constructor wires the print events
 * and copies page size, margins, color and orientation from the document, turning inches into
 * hundredths of an inch. BeginPrint clears the cached pages and picks the first page number for
 * each job. Each PrintPage call maps screen-resolution logical units onto the printer, paginates
 * once per job under that mapping, paints the current page inside the margins, restores the
 * mapping and advances the page counter until the range or the page count is used up.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Drawing;
using Brinotro.DocumentModel;
using System.Windows.Forms;
using Brinotro.Win32;

namespace Brinotro.Windows.Forms
{
	public class WpDocumentPrintRenderer
	{
		private WordProcessorDocument _document;
		/// <summary>
		/// Null between jobs; filled by the first PrintPage of a job and reused for its later
		/// pages.
		/// </summary>
		private DocumentPages _documentPages;
		private PrintDocument _printDocument;
		private Dictionary<Paragraph, ParagraphDisplay> _displays;
		/// <summary>
		/// One-based page number: BeginPrint sets it, PrintPage reads index _currentPage - 1 and
		/// then increments it.
		/// </summary>
		private int _currentPage;
		private List<LinkedList<ParagraphDisplayLine>> _pageInfo;

		public WpDocumentPrintRenderer(WordProcessorDocument document)
		{
			_printDocument = new PrintDocument();
			_displays = new Dictionary<Paragraph, ParagraphDisplay>();
			_pageInfo = new List<LinkedList<ParagraphDisplayLine>>();
			_currentPage = -1;
			_document = document;
			// The graphics origin is not moved to the margins, so PrintPage adds the margins
			// itself as painter padding.
			_printDocument.OriginAtMargins = false;
			_printDocument.PrintController = new StandardPrintController();
			_printDocument.BeginPrint += new PrintEventHandler(PrintDocument_BeginPrint);
			_printDocument.PrintPage += new PrintPageEventHandler(PrintDocument_PrintPage);
			_printDocument.QueryPageSettings += new QueryPageSettingsEventHandler(PrintDocument_QueryPageSettings);
			_printDocument.EndPrint += new PrintEventHandler(PrintDocument_EndPrint);
			// Setup default page settings
			_printDocument.DefaultPageSettings.PaperSize = new PaperSize(
				"", (int)(_document.PageSize.Width * 100f), (int)(_document.PageSize.Height * 100f));
			_printDocument.DefaultPageSettings.Color = _document.IsColor;
			_printDocument.DefaultPageSettings.Landscape = _document.IsLandscape;
			// Margins takes hundredths of an inch in left, right, top, bottom order; a 1.25-inch
			// left margin becomes 125.
			_printDocument.DefaultPageSettings.Margins = new Margins(
				(int)(_document.PageMargins.Left * 100f), (int)(_document.PageMargins.Right * 100f),
				(int)(_document.PageMargins.Top * 100f), (int)(_document.PageMargins.Bottom * 100f));
		}

		public WordProcessorDocument Document
		{
			get { return _document; }
		}

		public PrintDocument PrintDocument
		{
			get { return _printDocument; }
		}

		protected void InitializePages(IntPtr hDC)
		{
			_documentPages = new DocumentPaginator(hDC, _document, _printDocument.PrinterSettings,
				_printDocument.DefaultPageSettings, Brinotro.DocumentModel.StyleDisplayMode.Print).Paginate();
		}

		void PrintDocument_BeginPrint(object sender, PrintEventArgs e)
		{
			// Each print job paginates the document as it is now.
			_documentPages = null;
			PrintRange range = _printDocument.PrinterSettings.PrintRange;
			// A range of pages 3 to 5 starts at page 3; any other range starts at page 1.
			if (range == PrintRange.SomePages)
			{
				_currentPage = _printDocument.PrinterSettings.FromPage;
			}
			else
			{
				_currentPage = 1;
			}
			e.Cancel = false;
		}

		void PrintDocument_EndPrint(object sender, PrintEventArgs e)
		{
		}

		void PrintDocument_QueryPageSettings(object sender, QueryPageSettingsEventArgs e)
		{
		}

		void PrintDocument_PrintPage(object sender, PrintPageEventArgs e)
		{
			IntPtr hDC = e.Graphics.GetHdc();
			try
			{
				Point ptWindowExt;
				// Retrieve the device logical resolution. This is usually 96dpi.
				IntPtr hDesktopDC = Win32.Windows.GetDC(IntPtr.Zero);
				try
				{
					ptWindowExt = new Point(
						GDI.GetDeviceCaps(hDesktopDC, DeviceCapabilities.LogicalPixelsX),
						GDI.GetDeviceCaps(hDesktopDC, DeviceCapabilities.LogicalPixelsY));
				}
				finally
				{
					Win32.Windows.ReleaseDC(IntPtr.Zero, hDesktopDC);
				}
				// Anisotropic lets X and Y scale separately; with a 96 dpi screen and a 600 dpi
				// printer, one logical unit becomes 6.25 device pixels.
				MapMode oldMapMode = GDI.SetMapMode(hDC, MapMode.Anisotropic);
				Point ptViewportExt = new Point(
					GDI.GetDeviceCaps(hDC, DeviceCapabilities.LogicalPixelsX),
					GDI.GetDeviceCaps(hDC, DeviceCapabilities.LogicalPixelsY));
				// Map logical units at screen resolution onto the printer resolution, so the page
				// is laid out the same way as on screen.
				Size oldWindowExt = new Size();
				Win32.GDI.SetWindowExtEx(hDC, ptWindowExt.X, ptWindowExt.Y, ref oldWindowExt);
				Size oldViewportExt = new Size();
				GDI.SetViewportExtEx(hDC, ptViewportExt.X, ptViewportExt.Y, ref oldViewportExt);
				// Pages are computed once per print job, under the mapping just set, and reused for
				// its later pages.
				if (_documentPages == null)
				{
					// Paginating with the mapped hDC makes the measured lines match what is
					// painted afterwards.
					InitializePages(hDC);
				}
				// FromPage 3 reads _documentPages[2], since the list index is zero-based.
				DocumentPage page = _documentPages[_currentPage - 1];
				WpDocumentPainter painter = new WpDocumentPainter(Document);
				painter.BackColor = Color.Transparent;
				painter.PaintClippedLines = false;
				painter.Padding = new Padding(
					UnitConverter.InchesToPixelsX(hDC, _document.PageMargins.Left),
					UnitConverter.InchesToPixelsX(hDC, _document.PageMargins.Top),
					UnitConverter.InchesToPixelsX(hDC, _document.PageMargins.Right),
					UnitConverter.InchesToPixelsX(hDC, _document.PageMargins.Bottom));
				// The paint area is the paper size converted from hundredths of an inch, minus the
				// left, right, top and bottom padding.
				Rectangle bounds = new Rectangle(
					painter.Padding.Left,
					painter.Padding.Top,
					UnitConverter.InchesToPixelsX(hDC, _printDocument.DefaultPageSettings.PaperSize.Width / 100f) - painter.Padding.Horizontal,
					UnitConverter.InchesToPixelsY(hDC, _printDocument.DefaultPageSettings.PaperSize.Height / 100f) - painter.Padding.Vertical);
				painter.PaintPage(hDC, page, bounds, new Point(0, 0), null);
				// Restores the extents and map mode before the HDC goes back to Graphics.
				GDI.SetWindowExtEx(hDC, oldWindowExt.Width, oldWindowExt.Height, ref oldWindowExt);
				GDI.SetViewportExtEx(hDC, oldViewportExt.Width, oldViewportExt.Height, ref oldViewportExt);
				GDI.SetMapMode(hDC, oldMapMode);
			}
			finally
			{
				e.Graphics.ReleaseHdc(hDC);
			}
			// Update page number information. The user might have set a specific page range.
			PrintRange printRange = _printDocument.PrinterSettings.PrintRange;
			if (printRange == PrintRange.SomePages)
			{
				// Printing pages 2 to 4 of a 10-page document, page 4 gives 4 < 10 and 4 < 4,
				// which is false, so the job ends.
				e.HasMorePages = _currentPage < _documentPages.Count && _currentPage < _printDocument.PrinterSettings.ToPage;
			}
			else
			{
				e.HasMorePages = _currentPage < _documentPages.Count;
			}
			// Incremented after HasMorePages is set, so the next PrintPage call paints the
			// following page.
			_currentPage++;
		}
	}
}
