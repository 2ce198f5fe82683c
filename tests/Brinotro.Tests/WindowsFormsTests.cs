/*
 * Tests the parts of the word processor beyond in-control editing by driving each one the way a
 * caller would and checking what comes out. A document is paginated and printed into a preview,
 * and into a PDF whose word positions are compared with the page margin. A paragraph is measured
 * and parsed into justified lines on a device context. Find and replace is exercised on a text
 * box, on plain text and from another thread, and the message and exception report dialogs are
 * answered or triggered without user input. A report is saved to a file and posted to a local HTTP
 * listener.
 */
using System;
using System.Drawing.Printing;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Brinotro.Core.Applications;
using Brinotro.DocumentModel;
using Brinotro.Windows.Forms;
using Xunit;

namespace Brinotro.Tests
{
	/// <summary>
	/// 003's other jobs: pagination and printing, find and replace, the message dialog and the
	/// exception report dialog.
	/// </summary>
	public class WindowsFormsTests
	{
		[Fact]
		public void TwoPageBreaksMakeThreePagesThatPrintToAPreview()
		{
			// Each page break stands as its own paragraph between the text paragraphs, so two
			// breaks should give three pages.
			WordProcessorDocument document = new WordProcessorDocument();
			document.Paragraphs.AddLast(new TextParagraph("first"));
			document.Paragraphs.AddLast(new PageBreak());
			document.Paragraphs.AddLast(new PageBreak());
			document.Paragraphs.AddLast(new TextParagraph("third"));
			// The footer holds the page-number field, so layout and field filling both run on
			// every page.
			document.PageFooter.Paragraphs.AddLast(new TextParagraph("Page {$PageNumber$}"));

			PrintDocument print = new WpDocumentPrintRenderer(document).PrintDocument;
			// The preview controller keeps each printed page as an image instead of sending it to
			// a printer, so the pages can be counted and inspected.
			PreviewPrintController preview = new PreviewPrintController();
			print.PrintController = preview;
			print.Print();
			PreviewPageInfo[] pages = preview.GetPreviewPageInfo();
			// Three pages: "first", the page between the two breaks, and "third".
			Assert.Equal(3, pages.Length);
			// The first page shows its text, drawn through the GDI calls.
			using (System.Drawing.Bitmap first = new System.Drawing.Bitmap(pages[0].Image))
				Assert.Contains(Enumerable.Range(0, first.Height / 4).SelectMany(y => Enumerable.Range(0, first.Width).Select(x => first.GetPixel(x, y))), c => c.R < 128);

			// Printed again after an edit, the document is paginated anew.
			document.Paragraphs.AddLast(new PageBreak());
			document.Paragraphs.AddLast(new TextParagraph("fourth"));
			// A fresh preview controller collects the second run's pages, and the new break and
			// paragraph should make a fourth page.
			print.PrintController = preview = new PreviewPrintController();
			print.Print();
			Assert.Equal(4, preview.GetPreviewPageInfo().Length);
		}

		[Fact]
		public void JustifiedLineHoldsEveryCharacterWithinItsPadding()
		{
			WordProcessorDocument document = new WordProcessorDocument();
			// The text is long enough to wrap at a width of 300, so the first line is not the
			// paragraph's last line and gets justified.
			TextParagraph p = new TextParagraph("aaa bcc dd ee ff gg hh ii jj kk ll mm nn oo pp qq rr ss tt");
			document.Paragraphs.AddLast(p);
			// The first style run ends with "b", the first letter of a word.
			CharacterStyleOverride bold = new CharacterStyleOverride();
			bold.FontBold = OverridableBoolCharacterStyle.True;
			// The bold range starts at index 5: in "aaa bcc" that is the "c" after "b", so the
			// first run is "aaa b".
			p.ApplyCharacterStyle(new System.Drawing.CharacterRange(5, p.Length - 5), bold);
			// The last run is the last character alone.
			CharacterStyleOverride italic = new CharacterStyleOverride();
			italic.FontItalic = OverridableBoolCharacterStyle.True;
			p.ApplyCharacterStyle(new System.Drawing.CharacterRange(p.Length - 1, 1), italic);
			p.Style.HorizontalAlignment = ParagraphAlignment.Justify;
			// A non-zero horizontal padding narrows the space the justified segments may fill.
			p.Style.Padding = new ParagraphPadding(0.5f, 0f, 0.5f, 0f);
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(10, 10))
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
			{
				IntPtr hDC = g.GetHdc();
				try
				{
					// The paragraph is measured through the bitmap's device context, which must be
					// released in the finally block even if an assertion fails.
					TextParagraphMeasurements measurements = TextParagraphMeasurements.MeasureParagraph(p, hDC, StyleDisplayMode.Screen);
					// The measured segments together must cover every character of the paragraph
					// exactly once.
					Assert.Equal(p.Length, measurements.GetParagraphSegments().Sum(s => s.TextRange.Length));
					// The wrap width is 300; the first line must have a successor for the
					// justification check to apply.
					ParagraphDisplay display = new TextParagraphLineParser().ParseMeasurements(measurements, hDC, 300, new UniformNumberingHelper());
					ParagraphDisplayLine line = display.FirstLine;
					Assert.NotNull(line.NextLine);
					int covered = 0, right = 0;
					for (ParagraphDisplayLineSegment s = line.FirstSegment; s != null; s = s.NextSegment)
					{
						covered += s.TextRange.Length;
						// After the loop, right is the right edge of the line's last segment.
						right = s.Location.X + s.Width;
					}
					Assert.Equal(line.TextRange.Length, covered);
					// Stretching the gaps must not push the last segment past the width minus the
					// horizontal padding.
					Assert.True(right <= 300 - display.InnerPadding.Horizontal, right + " past " + (300 - display.InnerPadding.Horizontal));
				}
				finally
				{
					g.ReleaseHdc(hDC);
				}
			}
		}

		[Fact]
		public void PrintedPageHoldsTheTextWhereThePreviewHasIt()
		{
			WordProcessorDocument document = new WordProcessorDocument();
			document.Paragraphs.AddLast(new TextParagraph("Printed words"));
			// The default printer, which .ci/run sets up, writes a PDF into ~/PDF.
			string folder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), "PDF"), words = "", pdf = null;
			// Files already in the folder are recorded so that only a PDF produced by this print
			// is picked up.
			string[] before = Directory.Exists(folder) ? Directory.GetFiles(folder) : new string[0];
			new WpDocumentPrintRenderer(document).PrintDocument.Print();
			CsuEnvironment.Pump(() =>
			{
				// Except keeps only files that were not there before printing, and the check
				// reports false until one appears.
				pdf = Directory.Exists(folder) ? Directory.GetFiles(folder, "*.pdf").Except(before).FirstOrDefault() : null;
				if (pdf == null)
					return false;
				// With -bbox the extractor writes each word with its coordinates in points, which
				// the regular expression below reads.
				using (System.Diagnostics.Process text = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("pdftotext", "-bbox \"" + pdf + "\" -") { UseShellExecute = false, RedirectStandardOutput = true }))
					words = text.StandardOutput.ReadToEnd();
				// The file can exist before it has been fully written, so the check waits until
				// the word is actually in the extracted text.
				return words.Contains(">Printed</word>");
			}, 60000);
			// The PDF is deleted before the assertion so a failing match does not leave it behind.
			File.Delete(pdf);
			// At the page's one-inch margin, 72 points in, as the preview places it.
			Assert.Matches("<word xMin=\"7[12]\\.[0-9]+\" yMin=\"7[12]\\.[0-9]+\" [^>]+>Printed</word>", words);
		}

		[Fact]
		public void FindNextPastTheLastMatchSaysTheSearchReachedTheEnd()
		{
			using (TextBox box = new TextBox { Text = "Up up UP" })
			using (FindReplaceDialog dialog = new FindReplaceDialog { FindItem = new TextBoxFindItem(box), IsMatchCase = true })
			{
				// The dialog is shown so its controls exist before they are reached by name.
				dialog.Show();
				((TextBox)CsuEnvironment.Get(dialog, "txtFindText")).Text = "up";
				Button findNext = (Button)CsuEnvironment.Get(dialog, "btnFindNext");
				findNext.PerformClick();
				// With match case on, "up" skips "Up" at 0 and selects "up" at index 3.
				Assert.Equal(3, box.SelectionStart);
				string said = null;
				// The handler is registered before the click because the end-of-search message
				// only appears during that click; it reads the message text and closes the box.
				CsuEnvironment.WhenShown("MessageBoxForm", m => { said = (string)CsuEnvironment.Get(m, "msgbox_text"); m.Close(); });
				// "UP" differs in case, so no further match exists and the end message is shown.
				findNext.PerformClick();
				Assert.Equal("The search has reached the end of the text.", said);
			}
		}

		[Fact]
		public void ReplacingTakesOnlyWholeMatchesAndMayDeleteThem()
		{
			// Replace All with nothing deletes the matches.
			using (TextBox box = new TextBox { Text = "a cat, a cat" })
			using (FindReplaceDialog dialog = new FindReplaceDialog { FindItem = new TextBoxFindItem(box), ShowNotFoundMessages = false })
			{
				dialog.Show();
				((TextBox)CsuEnvironment.Get(dialog, "txtFindText")).Text = " cat";
				((Button)CsuEnvironment.Get(dialog, "btnReplaceAll")).PerformClick();
				// Both " cat" matches go, leaving "a, a".
				Assert.Equal("a, a", box.Text);
			}

			TextFindItem item = new TextFindItem("the cat sat on a cat");
			TextFindReplace find = new TextFindReplace { FindItem = item };
			// A selection that holds more than the match is not replaced; the next match is selected.
			item.FoundAt(0, 7);
			// The selection "the cat" (0 to 7) is wider than the match, so nothing is replaced and
			// the next "cat", at index 17, is found instead.
			Assert.Equal(17, find.Replace("cat", "dog"));
			Assert.Equal("the cat sat on a cat", item.Text);
			// Any one of the words is a match, and an empty search finds nothing.
			item.FoundAt(0, 0);
			find.MatchType = TextFindMatchType.Words;
			// Task.Run with Wait(10000) turns a replace that never returns into a failed assertion
			// rather than a hung test; the double space in "cat  sat" still yields two words.
			Assert.True(System.Threading.Tasks.Task.Run(() => find.ReplaceAll("cat  sat", "x")).Wait(10000));
			Assert.Equal("the x x on a x", item.Text);
			// An empty search text changes nothing.
			Assert.True(System.Threading.Tasks.Task.Run(() => find.ReplaceAll("", "x")).Wait(10000));
			Assert.Equal("the x x on a x", item.Text);
		}

		[Fact]
		public void RoundedBorderDrawsWithASystemPen()
		{
			using (System.Drawing.Bitmap bitmap = new System.Drawing.Bitmap(20, 20))
			using (System.Drawing.Graphics g = System.Drawing.Graphics.FromImage(bitmap))
				Brinotro.Drawing.DrawingHelper.DrawRoundedRectangle(g, System.Drawing.SystemPens.ControlDark, new System.Drawing.Rectangle(0, 0, 19, 19), 4);
		}

		[Fact]
		public void MessageDialogReturnsTheButtonClicked()
		{
			// The handler is set before ShowMessage because that call returns only once the dialog
			// is closed; buttonTwo is the second of Yes, No and Cancel, so the answer is No.
			CsuEnvironment.WhenShown("MessageDialogForm", dialog => ((Button)CsuEnvironment.Get(dialog, "buttonTwo")).PerformClick());
			bool dontAsk = false;
			MessageDialogButtons answer = MessageDialog.ShowMessage(null, "Save", "Save the changes?", MessageDialogButtons.Yes, MessageDialogButtons.No, MessageDialogButtons.Cancel, MessageDialogIcon.Question, true, "Don't ask again", ref dontAsk);
			Assert.Equal(MessageDialogButtons.No, answer);
		}

		/// <summary>
		/// Throwing and catching gives the exception a stack trace, as a real failure would have,
		/// before it is handed to the dialog.
		/// </summary>
		static ExceptionReportDialog ReportDialog()
		{
			try { throw new InvalidOperationException("broken"); }
			catch (Exception e) { return new ExceptionReportDialog(e); }
		}

		[Fact]
		public void ExceptionReportDialogSavesTheReportAndPostsIt()
		{
			string file = Path.GetTempFileName();
			using (ExceptionReportDialog dialog = ReportDialog())
			{
				dialog.ReportMethod = ExceptionReportDialog.SendMethod.File;
				dialog.ReportFile = file;
				bool sent = false;
				dialog.ReportSent += delegate { sent = true; };
				dialog.Show();
				// The report button's click handler is called by name, which sends the report by
				// the chosen method.
				CsuEnvironment.Call(dialog, "btnReportError_Click", dialog, EventArgs.Empty);
				Assert.True(sent);
			}
			ExceptionReport report = new ExceptionReport();
			// Loading the saved file back shows that the exception message was written out.
			report.Load(file);
			File.Delete(file);
			Assert.Equal("broken", report.Exception.Message);

			int port = UpdateServerFixture.FreePort();
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://127.0.0.1:" + port + "/report/");
			listener.Start();
			string posted = null;
			// The server thread accepts exactly one request, reads its body and closes the
			// response so the sender is not left waiting.
			Thread server = new Thread(() =>
			{
				HttpListenerContext context = listener.GetContext();
				posted = new StreamReader(context.Request.InputStream).ReadToEnd();
				context.Response.Close();
			});
			server.Start();
			using (ExceptionReportDialog dialog = ReportDialog())
			{
				dialog.ReportMethod = ExceptionReportDialog.SendMethod.Http;
				dialog.HttpUri = new Uri("http://127.0.0.1:" + port + "/report/");
				dialog.Show();
				CsuEnvironment.Call(dialog, "btnReportError_Click", dialog, EventArgs.Empty);
			}
			// Join is bounded at ten seconds, and the listener is stopped afterwards even if no
			// request came.
			server.Join(10000);
			listener.Stop();
			Assert.Contains("EXCEPTIONREPORT", posted);
			Assert.Contains("broken", posted);
		}
	}
}
