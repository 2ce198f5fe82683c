/*
 * Paints a laid-out word-processor document onto a Win32 device context with GDI calls. The Paint
 * overloads walk every paragraph's display lines from a layout dictionary. PaintPage paints one
 * page's footer, body and header line sets through PaintLines, each with its own vertical shift.
 * Both paths first fill the clip area with BackColor, then draw bullets or numbers on a
 * paragraph's first line, text and page-break segments, the selection highlight over the text, and
 * paragraph borders through DrawBorder and DrawBorderEdge. DrawText is the shared primitive, and
 * it saves and restores the DC's font, brush, colours and background mode around each run.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Brinotro.DocumentModel;

namespace Brinotro.Windows.Forms
{
	public class WpDocumentPainter
	{
		private bool _paintClippedLines;

		/// <summary>
		/// Supplies the paragraphs, default font and colour, and bulleting formats read during
		/// painting; it is set only by the constructor.
		/// </summary>
		private WordProcessorDocument _document;
		/// <summary>
		/// Used as the page fill and as the run background whenever a style leaves BackgroundColor
		/// empty; DrawText skips its fill when the alpha is zero.
		/// </summary>
		private Color _backColor = Color.Transparent;
		/// <summary>
		/// Only Left and Top are read here; they are added to every line, segment, marker and
		/// border position.
		/// </summary>
		private Padding _padding;

		public WpDocumentPainter(WordProcessorDocument document)
		{
			_document = document;
		}

		public WordProcessorDocument Document
		{
			get { return _document; }
		}

		public Color BackColor
		{
			get { return _backColor; }
			set { _backColor = value; }
		}
		public Padding Padding
		{
			get { return _padding; }
			set { _padding = value; }
		}
		public bool PaintClippedLines
		{
			get { return _paintClippedLines; }
			set { _paintClippedLines = value; }
		}

		/// <summary>
		/// Draws one run at rcDraw using the run's own font and colours. GDI's built-in underline
		/// is replaced: the font is copied without underline, and after the text is drawn a line is
		/// stroked at Top + ascent + pen width, two pixels thick for bold. For example, an ascent
		/// of 12 in bold gives a line at Top + 14.
		/// </summary>
		private void DrawText(IntPtr hDC, string text, ref Brinotro.Win32.Rect rcDraw, Font font, Color textColor, Color backColor)
		{
			Font f = font;
			if (f.Underline)
			{
				// The copy made here is disposed at the end only when it differs from the caller's
				// font, which stays owned by the caller.
				f = new Font(f, f.Style & ~FontStyle.Underline);
			}
			IntPtr hbrText = Brinotro.Win32.GDI.CreateSolidBrush(System.Drawing.ColorTranslator.ToWin32(textColor));
			IntPtr hbrBack = Brinotro.Win32.GDI.CreateSolidBrush(System.Drawing.ColorTranslator.ToWin32(backColor));
			// The background is filled before the text is drawn. With transparent mode set below,
			// the glyphs land on this fill. A transparent colour, as in printing, fills nothing:
			// ToWin32 would make it opaque white.
			if (backColor.A != 0)
				Brinotro.Win32.GDI.FillRect(hDC, ref rcDraw, hbrBack);
			IntPtr hFont = f.ToHfont();
			IntPtr hOldFont = Brinotro.Win32.GDI.SelectObject(hDC, hFont);
			IntPtr hOldBrush = Brinotro.Win32.GDI.SelectObject(hDC, hbrText);
			int prevBkColor = Brinotro.Win32.GDI.SetBkColor(hDC, System.Drawing.ColorTranslator.ToWin32(backColor));
			Brinotro.Win32.BackgroundMode prevBkMode = Brinotro.Win32.GDI.SetBkMode(hDC, Brinotro.Win32.BackgroundMode.Transparent);
			int prevTextColor = Brinotro.Win32.GDI.SetTextColor(hDC, System.Drawing.ColorTranslator.ToWin32(textColor));
			// NoClip lets glyphs overhang rcDraw instead of being cut at its edge; NoPrefix draws
			// '&' literally rather than as a mnemonic underline.
			Brinotro.Win32.DrawTextFormat uFormat = Brinotro.Win32.DrawTextFormat.NoClip | Brinotro.Win32.DrawTextFormat.NoPrefix;
			Brinotro.Win32.GDI.DrawText(hDC, text, text.Length, ref rcDraw, uFormat);
			Brinotro.Win32.GDI.SelectObject(hDC, hOldBrush);
			Brinotro.Win32.GDI.DeleteObject(hbrBack);
			Brinotro.Win32.GDI.DeleteObject(hbrText);
			Brinotro.Win32.GDI.SetBkColor(hDC, prevBkColor);
			Brinotro.Win32.GDI.SetBkMode(hDC, prevBkMode);
			Brinotro.Win32.GDI.SetTextColor(hDC, prevTextColor);
			// Tests the caller's font, because the copy in f has had its underline flag removed.
			if (font.Underline)
			{
				int penSize = font.Bold ? 2 : 1;
				var textMetrics = new Brinotro.Win32.TextMetric();
				// Reads metrics of the font still selected, which is why the old font is restored
				// only after this block.
				Brinotro.Win32.GDI.GetTextMetrics(hDC, ref textMetrics);
				var endPoint = new Point();
				var penUnderline = Brinotro.Win32.GDI.CreatePen(Brinotro.Win32.PenStyle.Solid, penSize, System.Drawing.ColorTranslator.ToWin32(textColor));
				var prevPen = Brinotro.Win32.GDI.SelectObject(hDC, penUnderline);
				Brinotro.Win32.GDI.MoveToEx(hDC, rcDraw.Left, rcDraw.Top + textMetrics.Ascent + penSize, ref endPoint);
				Brinotro.Win32.GDI.LineTo(hDC, rcDraw.Right, rcDraw.Top + textMetrics.Ascent + penSize);
				Brinotro.Win32.GDI.SelectObject(hDC, prevPen);
				Brinotro.Win32.GDI.DeleteObject(penUnderline);
			}
			if (f != font) f.Dispose();
			Brinotro.Win32.GDI.SelectObject(hDC, hOldFont);
			Brinotro.Win32.GDI.DeleteObject(hFont);
		}

		/// <summary>
		/// Paints the lines an iterator yields, from FirstLine through NextLine until LastLine, so
		/// one call can cover a page slice that spans paragraphs. Each rectangle is offset by
		/// ptOffset before it is tested against clippingRectangle, so the clip is compared in
		/// drawing coordinates.
		/// </summary>
		private void PaintLines(IntPtr hDC, ParagraphDisplayLineIterator lineIter,
			Rectangle clippingRectangle, Point ptOffset, WordProcessorSelection normalSel)
		{
			Point pt;
			// Captured once so the loop can stop at the iterator's end, and so a paragraph cut off
			// there still gets its border.
			ParagraphDisplayLine lastLine = lineIter.LastLine;
			for (ParagraphDisplayLine line = lineIter.FirstLine; line != null; line = lineIter.NextLine(line))
			{
				Paragraph para = line.ParagraphDisplay.Paragraph;
				pt = line.ParagraphDisplay.Location;
				// Bullets and numbers go only on a paragraph's first display line.
				if ((line.PreviousLine == null) && (para is TextParagraph))
				{
					if (((TextParagraph)para).Style.IsBulleted || ((TextParagraph)para).Style.IsNumbered)
					{
						int nLevel = ((TextParagraph)para).Style.OutlineLevel;
						ParagraphDisplayLineSegment firstSegment = line.FirstSegment;
						// The marker box starts at the line's left edge, is a quarter inch wide as
						// converted for this DC, and is as tall as the line.
						Point ptItemStart = new Point(Padding.Left + pt.X + line.Left, Padding.Top + pt.Y + line.Top + firstSegment.Top);
						Brinotro.Win32.Rect rcDraw = new Brinotro.Win32.Rect(ptItemStart, new Size(UnitConverter.InchesToPixelsX(hDC, 0.25f), line.Height));
						rcDraw.Offset(ptOffset);
						if (new Rectangle(rcDraw.Left, rcDraw.Top, rcDraw.Width, rcDraw.Height).IntersectsWith(clippingRectangle))
						{
							switch (((TextParagraph)para).Style.BulletStyle)
							{
								case BulletsAndNumberingStyle.Bullets:
									using (Font font = new Font("Wingdings", 6))
									{
										// Outline levels are one-based: level 1 reads entry 0. The
										// string is drawn in Wingdings.
										var s = Document.BulletingFormats[nLevel - 1].ToString(1);
										DrawText(hDC, s, ref rcDraw, font, Document.DefaultFontColor, BackColor);
									}
									break;
								case BulletsAndNumberingStyle.Numbering:
									// The number takes the font and colours of the first text run,
									// so the cast needs the first segment to be a text segment.
									using (Font font = ((TextParagraphDisplayLineSegment)firstSegment).Segment.Style.ToFont(Document.DefaultFont))
									{
										var s = ((TextParagraph)para).NumberingText;
										var textColor = Document.DefaultFontColor;
										// An empty colour means unset and falls back to the
										// document default. The background at 125 works the same
										// way with BackColor.
										if (((TextParagraphDisplayLineSegment)firstSegment).Segment.Style.FontColor != Color.Empty) textColor = ((TextParagraphDisplayLineSegment)firstSegment).Segment.Style.FontColor;
										var lineBackColor = BackColor;
										if (((TextParagraphDisplayLineSegment)firstSegment).Segment.Style.BackgroundColor != Color.Empty) lineBackColor = ((TextParagraphDisplayLineSegment)firstSegment).Segment.Style.BackgroundColor;
										DrawText(hDC, s, ref rcDraw, font, textColor, lineBackColor);
									}
									break;
							}
						}
					}
				}
				// Segments are walked from the last to the first through PreviousSegment.
				for (ParagraphDisplayLineSegment segment = line.LastSegment; segment != null; segment = segment.PreviousSegment)
				{
					Point ptLineSegmentLocation = new Point(Padding.Left + pt.X + line.Left+segment.Left, Padding.Top + pt.Y + line.Top + segment.Top);
					var lineSegmentRect = new Rectangle(ptLineSegmentLocation, segment.Size);
					lineSegmentRect.Offset(ptOffset);
					if (lineSegmentRect.IntersectsWith(clippingRectangle))
					{
						if (segment is TextParagraphDisplayLineSegment)
						{
							using (Font font = ((TextParagraphDisplayLineSegment)segment).Segment.Style.ToFont(Document.DefaultFont))
							{
								// A run's text is the slice of its paragraph's text given by the
								// run's TextRange.
								string s = ((TextParagraph)((TextParagraphDisplayLineSegment)segment).Segment.Paragraph).Text.Substring(((TextParagraphDisplayLineSegment)segment).Segment.TextRange.First, ((TextParagraphDisplayLineSegment)segment).Segment.TextRange.Length);
								Color textColor = ((TextParagraphDisplayLineSegment)segment).Segment.Style.FontColor;
								Color lineBackColor = ((TextParagraphDisplayLineSegment)segment).Segment.Style.BackgroundColor;
								if (lineBackColor == Color.Empty) lineBackColor = BackColor;
								var rcDraw = new Brinotro.Win32.Rect(lineSegmentRect);
								DrawText(hDC, s, ref rcDraw, font, textColor, lineBackColor);

								// The selection is drawn after the plain run so its highlight
								// covers it; continue moves on to the previous segment.
								if (normalSel.IsEmpty || normalSel.IsNull) continue;
								// Skips paragraphs before the start paragraph or after the end
								// paragraph of the normalized selection.
								if (para != normalSel.Start.Paragraph && !para.IsAfter(normalSel.Start.Paragraph)) continue;
								if (para != normalSel.End.Paragraph && !para.IsBefore(normalSel.End.Paragraph)) continue;
								CharacterRange selRange = new CharacterRange();
								// Builds the selected range in paragraph character indices. For a
								// selection inside one paragraph from index 3 to insert index 8,
								// it is First 3, Length 5. A middle paragraph is taken whole.
								if (para == normalSel.Start.Paragraph)
								{
									// A start at or past the paragraph's end selects nothing in
									// it.
									if (normalSel.Start.InsertIndex >= para.Length) continue;
									selRange.First = normalSel.Start.Index;
									if (para == normalSel.End.Paragraph) selRange.Length = normalSel.End.InsertIndex - normalSel.Start.Index;
									else selRange.Length = para.Length - normalSel.Start.Index;
								}
								else if (para == normalSel.End.Paragraph)
								{
									selRange.First = 0;
									selRange.Length = normalSel.End.InsertIndex;
								}
								else
								{
									selRange.First = 0;
									selRange.Length = para.Length;
								}

								// Intersects the selection with the segment's range. With segment
								// First 10, Length 10 and selection First 15, Length 20, this
								// gives First 15, Length 5. With selection First 5, Length 8, the
								// else-if branch gives First 10, Length 3.
								CharacterRange segmentRange = segment.TextRange;
								CharacterRange range = new CharacterRange();
								if (selRange.First >= segmentRange.First)
								{
									// The selection begins after this segment ends.
									if (selRange.First >= segmentRange.First + segmentRange.Length) continue;
									range.First = selRange.First;
									if (selRange.First + selRange.Length < segmentRange.First + segmentRange.Length)
										range.Length = selRange.First + selRange.Length - range.First;
									else
										range.Length = segmentRange.First + segmentRange.Length - range.First;
								}
								else if (selRange.First + selRange.Length > segmentRange.First)
								{
									range.First = segmentRange.First;
									if (selRange.First + selRange.Length < segmentRange.First + segmentRange.Length)
										range.Length = selRange.First + selRange.Length - range.First;
									else
										range.Length = segmentRange.Length;
								}

								// A range left at its default Length 0 means no overlap, so
								// nothing is highlighted.
								if (range.Length > 0)
								{
									string rangeString = s;
									var rcBackground = new Brinotro.Win32.Rect(lineSegmentRect);

									// A whole-segment match reuses s and the full segment
									// rectangle; otherwise the highlight box is narrowed by
									// measured widths.
									if (range != segmentRange)	//	segment is partially selected
									{
										rangeString = ((TextParagraph)para).Text.Substring(range.First, range.Length);
										int sizeOffset = 0;
										// Measurements[i].Extent is treated as the cumulative
										// width through character i, so Extent[First-1] is where
										// character First begins. If the segment starts at char 10
										// with Extent[9] = 100 and the range starts at 13 with
										// Extent[12] = 130, the left edge moves in 30 px.
										if (range.First > segmentRange.First)
										{
											int startOffset = 0;
											if (segmentRange.First > 0)
												startOffset = segment.Line.ParagraphDisplay.Measurements[segmentRange.First - 1].Extent;
											sizeOffset = segment.Line.ParagraphDisplay.Measurements[range.First - 1].Extent - startOffset;
											rcBackground.Left = rcBackground.Left + sizeOffset;
										}
										int sizeOffset2 = 0;
										// Width left unselected after the range. Continuing the
										// example, if the range ends at char 14 with Extent[14] =
										// 150 and the segment is 80 wide, this is 80 - (150 - 100)
										// = 30, so Right = (Left + 30) + 80 - 30 - 30 = Left + 50.
										if (range.First + range.Length < segmentRange.First + segmentRange.Length)
											sizeOffset2 = segment.Width - (segment.Line.ParagraphDisplay.Measurements[range.First + range.Length - 1].Extent - (segmentRange.First > 0 ? segment.Line.ParagraphDisplay.Measurements[segmentRange.First - 1].Extent : 0));
										rcBackground.Right = rcBackground.Left + segment.Width - sizeOffset - sizeOffset2;
									}
									// DrawText fills the box with the system highlight colour,
									// then redraws the selected text in the highlight text colour.
									DrawText(hDC, rangeString, ref rcBackground, font, SystemColors.HighlightText, SystemColors.Highlight);
								}
							}
						}
						else if (segment is PageBreakDisplayLineSegment)
						{
							// A page break is drawn as a dotted gray line through the segment's
							// vertical middle, with a centred 7-point "Page Break" label.
							var hPen = Brinotro.Win32.GDI.CreatePen(Brinotro.Win32.PenStyle.Dot, 1, System.Drawing.ColorTranslator.ToWin32(Color.Gray));
							var font = new Font("Arial", 7);
							var hFont = font.ToHfont();
							IntPtr hPrevFont = Brinotro.Win32.GDI.SelectObject(hDC, hFont);
							IntPtr hPrevPen = Brinotro.Win32.GDI.SelectObject(hDC, hPen);
							int prevTextColor = Brinotro.Win32.GDI.SetTextColor(hDC, System.Drawing.ColorTranslator.ToWin32(Color.Gray));
							var rcDraw = new Brinotro.Win32.Rect(lineSegmentRect);
							int y = rcDraw.Top + rcDraw.Height / 2;
							const string s = "Page Break";
							var endPoint = new Point();
							Brinotro.Win32.GDI.MoveToEx(hDC, rcDraw.Left, y, ref endPoint);
							// GDI's LineTo leaves out its end point, so the extra pixel reaches
							// the rectangle's right edge.
							Brinotro.Win32.GDI.LineTo(hDC, rcDraw.Right+1, y);
							Brinotro.Win32.GDI.DrawText(hDC, s, s.Length, ref rcDraw, Brinotro.Win32.DrawTextFormat.Center);
							Brinotro.Win32.GDI.SetTextColor(hDC, prevTextColor);
							Brinotro.Win32.GDI.SelectObject(hDC, hPrevFont);
							Brinotro.Win32.GDI.DeleteObject(hFont);
							Brinotro.Win32.GDI.SelectObject(hDC, hPrevPen);
							Brinotro.Win32.GDI.DeleteObject(hPen);
						}
						else
							throw new NotImplementedException("Paragraph type is not implemented");
					}
				}
				// The border is drawn once per paragraph: at its last display line, or at the
				// iterator's last line when the paragraph goes on past it. The rectangle spans the
				// paragraph's full display height minus outer padding, and DrawBorderEdge clips
				// it.
				if (((line == line.ParagraphDisplay.LastLine) || (line == lastLine)) && (para is TextParagraph) && (!((TextParagraph)para).Style.Border.IsEmpty))
				{
					var ptBorderLocation = new Point(pt.X + Padding.Left, pt.Y + Padding.Top + line.ParagraphDisplay.OuterPadding.Top);
					var borderRect = new Rectangle(ptBorderLocation, new Size(line.ParagraphDisplay.MaximumWidth, line.ParagraphDisplay.Height - line.ParagraphDisplay.OuterPadding.Vertical));
					borderRect.Offset(ptOffset);
					DrawBorder(hDC, ((TextParagraph)para).Style.Border, borderRect, clippingRectangle);
				}
				// Stops at the iterator's last line even if NextLine would go on into later lines.
				if (line == lastLine) break;
			}
		}

		/// <summary>
		/// Paints one page in this order: background, footer, body, header. Anything painted later
		/// covers earlier output where they overlap.
		/// </summary>
		public void PaintPage(IntPtr hDC, DocumentPage page, Rectangle clippingRectangle, Point ptOffset, WordProcessorSelection selection)
		{
			// Point is a struct that Offset changes in place, so each section starts again from
			// this saved value.
			Point ptStartingOffset = ptOffset;

			WordProcessorSelection normalSel;
			if (selection != null)
				normalSel = selection.Normalize();
			else
				normalSel = new WordProcessorSelection(Document);

			IntPtr hBrush = Brinotro.Win32.GDI.CreateSolidBrush(System.Drawing.ColorTranslator.ToWin32(BackColor));
			var pageRect = clippingRectangle;
			pageRect.Offset(ptOffset);
			var rcDraw = new Brinotro.Win32.Rect(pageRect);
			Brinotro.Win32.GDI.FillRect(hDC, ref rcDraw, hBrush);
			Brinotro.Win32.GDI.DeleteObject(hBrush);

			ptOffset = ptStartingOffset;
			// Anchors the footer to the bottom of the clip area. With a clip height of 1000 and a
			// footer of 60, the footer lines move down 940.
			ptOffset.Offset(0, clippingRectangle.Height - page.GetFooterHeight());
			PaintLines(hDC, page.FooterLines, clippingRectangle, ptOffset, normalSel);

			ptOffset = ptStartingOffset;
			// An empty page, such as one between two page breaks, has no body lines to paint.
			if (page.FirstLine != null)
			{
				// Moves the page's first line to the top, just under the header. With paragraph Y
				// 2000, line Y 40 and a header of 50, the offset's Y shifts by -1990.
				ptOffset.Offset(0, -page.FirstLine.ParagraphDisplay.Location.Y + -page.FirstLine.Location.Y + page.GetHeaderHeight());

				// With no header, when the page opens on a paragraph's first line and that
				// paragraph has a top border, the body moves down by the paragraph's inner top
				// padding.
				if ((page.HeaderLines.LineCount == 0) && (page.FirstLine == page.FirstLine.ParagraphDisplay.FirstLine) && (page.FirstLine.ParagraphDisplay.Paragraph is TextParagraph) && (((TextParagraph)page.FirstLine.ParagraphDisplay.Paragraph).Style.Border.Top.Style != BorderEdgeStyle.None))
					ptOffset.Offset(0, page.FirstLine.ParagraphDisplay.InnerPadding.Top);

				// The page itself serves as the line iterator for its body lines.
				PaintLines(hDC, page, clippingRectangle, ptOffset, normalSel);
			}
			ptOffset = ptStartingOffset;
			// The header keeps the unshifted offset, so its lines sit at their layout positions.
			PaintLines(hDC, page.HeaderLines, clippingRectangle, ptOffset, normalSel);
		}

		/// <summary>
		/// Without a selection, a fresh selection on the document is used.
		/// </summary>
		public void Paint(System.Drawing.Graphics g, System.Collections.Generic.IDictionary<Paragraph, ParagraphDisplay> displayInfo, Rectangle clippingRectangle, Point ptOffset)
		{
			Paint(g, displayInfo, clippingRectangle, ptOffset, null);
		}

		public void Paint(IntPtr hDC, System.Collections.Generic.IDictionary<Paragraph, ParagraphDisplay> displayInfo, System.Drawing.Rectangle clippingRectangle, Point ptOffset)
		{
			Paint(hDC, displayInfo, clippingRectangle, ptOffset, null);
		}

		/// <summary>
		/// The HDC taken from the Graphics is released in finally, so it is given back even when
		/// painting throws.
		/// </summary>
		public void Paint(System.Drawing.Graphics g, System.Collections.Generic.IDictionary<Paragraph, ParagraphDisplay> displayInfo, Rectangle clippingRectangle, Point ptOffset, WordProcessorSelection selection)
		{
			var hDC = g.GetHdc();
			try
			{
				Paint(hDC, displayInfo, clippingRectangle, ptOffset, selection);
			}
			finally
			{
				g.ReleaseHdc(hDC);
			}
		}
		/// <summary>
		/// Paints the whole document from the layout in displayInfo. Unlike PaintLines, rectangles
		/// here are tested against clippingRectangle before ptOffset is added, so the clip is in
		/// layout coordinates and the offset applies only to drawing.
		/// </summary>
		public void Paint(IntPtr hDC, System.Collections.Generic.IDictionary<Paragraph, ParagraphDisplay> displayInfo, System.Drawing.Rectangle clippingRectangle, Point ptOffset, WordProcessorSelection selection)
		{
			WordProcessorSelection normalSel;
			if (selection != null)
				normalSel = selection.Normalize();
			else
				normalSel = new WordProcessorSelection(Document);

			IntPtr hBrush = Brinotro.Win32.GDI.CreateSolidBrush(System.Drawing.ColorTranslator.ToWin32(BackColor));
			var pageRect = clippingRectangle;
			pageRect.Offset(ptOffset);
			var rcPage = new Brinotro.Win32.Rect(pageRect);
			Brinotro.Win32.GDI.FillRect(hDC, ref rcPage, hBrush);
			Brinotro.Win32.GDI.DeleteObject(hBrush);

			// Every paragraph of the document must have an entry in displayInfo; a standard
			// Dictionary throws KeyNotFoundException otherwise.
			for (Paragraph para = Document.Paragraphs.First; para != null; para = para.NextParagraph)
			{
				ParagraphDisplay display = displayInfo[para];
				Point pt = display.Location;
				for (ParagraphDisplayLine line = display.FirstLine; line != null; line = line.NextLine)
				{
					if ((line.PreviousLine == null) && (para is TextParagraph))
					{
						if (((TextParagraph)para).Style.IsBulleted || ((TextParagraph)para).Style.IsNumbered)
						{
							int nLevel = ((TextParagraph)para).Style.OutlineLevel;
							ParagraphDisplayLineSegment firstSegment = line.FirstSegment;
							Point ptItemStart = new Point(Padding.Left + pt.X + line.Left, Padding.Top + pt.Y + line.Top + firstSegment.Top);
							Brinotro.Win32.Rect rcDraw = new Brinotro.Win32.Rect(ptItemStart, new Size(UnitConverter.InchesToPixelsX(hDC, 0.25f), line.Height));
							// Tested before the offset, in layout coordinates, as the segments at
							// 373 are too.
							if (new Rectangle(rcDraw.Left, rcDraw.Top, rcDraw.Width, rcDraw.Height).IntersectsWith(clippingRectangle))
							{
								rcDraw.Offset(ptOffset);
								switch (((TextParagraph)para).Style.BulletStyle)
								{
									case BulletsAndNumberingStyle.Bullets:
										using (Font font = new Font("Wingdings", 6))
										{
											var s = Document.BulletingFormats[nLevel - 1].ToString(1);
											DrawText(hDC, s, ref rcDraw, font, Document.DefaultFontColor, BackColor);
										}
										break;
									case BulletsAndNumberingStyle.Numbering:
										using (Font font = ((TextParagraphDisplayLineSegment)firstSegment).Segment.Style.ToFont(Document.DefaultFont))
										{
											var s = ((TextParagraph)para).NumberingText;
											var textColor = Document.DefaultFontColor;
											if (((TextParagraphDisplayLineSegment)firstSegment).Segment.Style.FontColor != Color.Empty) textColor = ((TextParagraphDisplayLineSegment)firstSegment).Segment.Style.FontColor;
											var lineBackColor = BackColor;
											if (((TextParagraphDisplayLineSegment)firstSegment).Segment.Style.BackgroundColor != Color.Empty) lineBackColor = ((TextParagraphDisplayLineSegment)firstSegment).Segment.Style.BackgroundColor;
											DrawText(hDC, s, ref rcDraw, font, textColor, lineBackColor);
										}
										break;
								}
							}
						}
					}
					for (ParagraphDisplayLineSegment segment = line.LastSegment; segment != null; segment = segment.PreviousSegment)
					{
						Point ptLineSegmentLocation = new Point(Padding.Left + pt.X + line.Left + segment.Left, Padding.Top + pt.Y + line.Top + segment.Top);
						var lineSegmentRect = new Rectangle(ptLineSegmentLocation, segment.Size);
						if (lineSegmentRect.IntersectsWith(clippingRectangle))
						{
							lineSegmentRect.Offset(ptOffset);
							if (segment is TextParagraphDisplayLineSegment)
							{
								using (Font font = ((TextParagraphDisplayLineSegment)segment).Segment.Style.ToFont(Document.DefaultFont))
								{
									string s = ((TextParagraph)((TextParagraphDisplayLineSegment)segment).Segment.Paragraph).Text.Substring(((TextParagraphDisplayLineSegment)segment).Segment.TextRange.First, ((TextParagraphDisplayLineSegment)segment).Segment.TextRange.Length);
									Color textColor = ((TextParagraphDisplayLineSegment)segment).Segment.Style.FontColor;
									Color lineBackColor = ((TextParagraphDisplayLineSegment)segment).Segment.Style.BackgroundColor;
									if (lineBackColor == Color.Empty) lineBackColor = BackColor;
									var rcDraw = new Brinotro.Win32.Rect(lineSegmentRect);
									DrawText(hDC, s, ref rcDraw, font, textColor, lineBackColor);

									// Selection clipping follows the same steps, with the same
									// worked numbers, as in PaintLines.
									if (normalSel.IsEmpty || normalSel.IsNull) continue;
									if (para != normalSel.Start.Paragraph && !para.IsAfter(normalSel.Start.Paragraph)) continue;
									if (para != normalSel.End.Paragraph && !para.IsBefore(normalSel.End.Paragraph)) continue;
									CharacterRange selRange = new CharacterRange();

									if (para == normalSel.Start.Paragraph)
									{
										if (normalSel.Start.InsertIndex >= para.Length) continue;
										selRange.First = normalSel.Start.Index;
										if (para == normalSel.End.Paragraph) selRange.Length = normalSel.End.InsertIndex - normalSel.Start.Index;
										else selRange.Length = para.Length - normalSel.Start.Index;
									}
									else if (para == normalSel.End.Paragraph)
									{
										selRange.First = 0;
										selRange.Length = normalSel.End.InsertIndex;
									}
									else
									{
										selRange.First = 0;
										selRange.Length = para.Length;
									}

									CharacterRange segmentRange = segment.TextRange;
									CharacterRange range = new CharacterRange();

									if (selRange.First >= segmentRange.First)
									{
										if (selRange.First >= segmentRange.First + segmentRange.Length) continue;
										range.First = selRange.First;
										if (selRange.First + selRange.Length < segmentRange.First + segmentRange.Length)
											range.Length = selRange.First + selRange.Length - range.First;
										else
											range.Length = segmentRange.First + segmentRange.Length - range.First;
									}
									else if (selRange.First + selRange.Length > segmentRange.First)
									{
										range.First = segmentRange.First;
										if (selRange.First + selRange.Length < segmentRange.First + segmentRange.Length)
											range.Length = selRange.First + selRange.Length - range.First;
										else
											range.Length = segmentRange.Length;
									}

									if (range.Length > 0)
									{
										string rangeString = s;
										var rcBackground = new Brinotro.Win32.Rect(lineSegmentRect);
										if (range != segmentRange)	//	segment is partially selected
										{
											rangeString = ((TextParagraph)para).Text.Substring(range.First, range.Length);
											int sizeOffset = 0;
											if (range.First > segmentRange.First)
											{
												int startOffset = 0;
												if (segmentRange.First > 0)
													startOffset = segment.Line.ParagraphDisplay.Measurements[segmentRange.First - 1].Extent;
												sizeOffset = segment.Line.ParagraphDisplay.Measurements[range.First - 1].Extent - startOffset;
												rcBackground.Left = rcBackground.Left + sizeOffset;
											}
											int sizeOffset2 = 0;
											if (range.First + range.Length < segmentRange.First + segmentRange.Length)
												sizeOffset2 = segment.Width - (segment.Line.ParagraphDisplay.Measurements[range.First + range.Length - 1].Extent - (segmentRange.First > 0 ? segment.Line.ParagraphDisplay.Measurements[segmentRange.First - 1].Extent : 0));
											rcBackground.Right = rcBackground.Left + segment.Width - sizeOffset - sizeOffset2;
										}
										DrawText(hDC, rangeString, ref rcBackground, font, SystemColors.HighlightText, SystemColors.Highlight);
									}
								}
							}
							else if (segment is PageBreakDisplayLineSegment)
							{
								var hPen = Brinotro.Win32.GDI.CreatePen(Brinotro.Win32.PenStyle.Dot, 1, System.Drawing.ColorTranslator.ToWin32(Color.Gray));
								var font = new Font("Arial", 7);
								var hFont = font.ToHfont();
								IntPtr hPrevFont = Brinotro.Win32.GDI.SelectObject(hDC, hFont);
								IntPtr hPrevPen = Brinotro.Win32.GDI.SelectObject(hDC, hPen);
								int prevTextColor = Brinotro.Win32.GDI.SetTextColor(hDC, System.Drawing.ColorTranslator.ToWin32(Color.Gray));
								var rcDraw = new Brinotro.Win32.Rect(lineSegmentRect);
								int y = rcDraw.Top + rcDraw.Height / 2;
								const string s = "Page Break";
								var endPoint = new Point();
								Brinotro.Win32.GDI.MoveToEx(hDC, rcDraw.Left, y, ref endPoint);
								Brinotro.Win32.GDI.LineTo(hDC, rcDraw.Right + 1, y);
								Brinotro.Win32.GDI.DrawText(hDC, s, s.Length, ref rcDraw, Brinotro.Win32.DrawTextFormat.Center);
								Brinotro.Win32.GDI.SetTextColor(hDC, prevTextColor);
								Brinotro.Win32.GDI.SelectObject(hDC, hPrevFont);
								Brinotro.Win32.GDI.DeleteObject(hFont);
								Brinotro.Win32.GDI.SelectObject(hDC, hPrevPen);
								Brinotro.Win32.GDI.DeleteObject(hPen);
							}
							else
								throw new NotImplementedException("Paragraph type is not implemented");
						}
					}
				}
				// Here the border is drawn once after all of a paragraph's lines and is clipped to
				// the offset page rectangle.
				if ((para is TextParagraph) && (!((TextParagraph)para).Style.Border.IsEmpty))
				{
					var ptBorderLocation = new Point(pt.X + Padding.Left, pt.Y + Padding.Top + display.OuterPadding.Top);
					var borderRect = new Rectangle(ptBorderLocation, new Size(display.MaximumWidth, display.Height - display.OuterPadding.Vertical));
					borderRect.Offset(ptOffset);
					DrawBorder(hDC, ((TextParagraph)para).Style.Border, borderRect, pageRect);
				}
			}
		}

		/// <summary>
		/// Draws one border edge clipped to clipRect. The start-to-end rectangle has zero width for
		/// a vertical edge and zero height for a horizontal one, and Rectangle.Intersect keeps such
		/// a degenerate rectangle when it lies within the clip. An edge from (10,0) to (10,500)
		/// clipped to (0,100,200,200) becomes (10,100,0,200) and is drawn from y 100 to 300.
		/// </summary>
		protected void DrawBorderEdge(IntPtr hDC, BorderEdge edge, Point ptStart, Point ptEnd, System.Drawing.Rectangle clipRect)
		{
			var rect = new Rectangle(ptStart, new Size(ptEnd.X - ptStart.X, ptEnd.Y - ptStart.Y));
			rect.Intersect(clipRect);
			if (rect.IsEmpty) return;
			// The thickness of a vertical edge runs horizontally, so it converts with the X
			// resolution; a horizontal edge uses Y.
			uint size = (uint)(ptStart.X == ptEnd.X ? UnitConverter.PointsToPixelsX(hDC, edge.Width) : UnitConverter.PointsToPixelsY(hDC, edge.Width));
			switch (edge.Style)
			{
				case BorderEdgeStyle.Solid:
					Point ptCurrent = new Point();
					var logPen = new Brinotro.Win32.LogBrush();
					logPen.lbStyle = Brinotro.Win32.BrushStyle.Solid;
					logPen.lbColor = System.Drawing.ColorTranslator.ToWin32(edge.Color);
					// A geometric pen with square end caps extends half its width past each end,
					// so adjoining edges cover the corner.
					var hPen = Brinotro.Win32.GDI.ExtCreatePen(Brinotro.Win32.PenStyle.EndcapSquare | Brinotro.Win32.PenStyle.Geometric, size, ref logPen, 0, null);
					var prevPen = Brinotro.Win32.GDI.SelectObject(hDC, hPen);
					Brinotro.Win32.GDI.MoveToEx(hDC, rect.Left, rect.Top, ref ptCurrent);
					// One dimension of the clipped rectangle is zero, so this draws a straight
					// segment along the visible part of the edge.
					Brinotro.Win32.GDI.LineTo(hDC, rect.Right, rect.Bottom);
					Brinotro.Win32.GDI.SelectObject(hDC, prevPen);
					Brinotro.Win32.GDI.DeleteObject(hPen);
					break;
			}
		}

		/// <summary>
		/// Draws the left, right, top and bottom edges in turn, each clipped on its own, with
		/// corners shared between adjoining edges.
		/// </summary>
		protected void DrawBorder(IntPtr hDC, Border border, Rectangle rect, Rectangle clipRect)
		{
			DrawBorderEdge(hDC, border.Left, new Point(rect.Left, rect.Top), new Point(rect.Left, rect.Bottom), clipRect);
			DrawBorderEdge(hDC, border.Right, new Point(rect.Right, rect.Top), new Point(rect.Right, rect.Bottom), clipRect);
			DrawBorderEdge(hDC, border.Top, new Point(rect.Left, rect.Top), new Point(rect.Right, rect.Top), clipRect);
			DrawBorderEdge(hDC, border.Bottom, new Point(rect.Left, rect.Bottom), new Point(rect.Right, rect.Bottom), clipRect);
		}

}
}
