namespace Brinotro.Windows.Forms {
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Windows.Forms;
	using Brinotro.DocumentModel;

	/// <summary>
	/// Provides a concrete implementation of the <see cref="Brinotro.Windows.Forms.WpDocumentRenderer"/>
	/// abstract renderer type for controls
	/// </summary>
	public class WpDocumentDisplayRenderer : WpDocumentRenderer {
		private Control _control;
		private Dictionary<Paragraph, ParagraphDisplay> _displays = new Dictionary<Paragraph, ParagraphDisplay>();
		private Size _size = new Size();
		private int _documentScale = 100;
		private DisplayRenderMode _mode;

		private UniformNumberingHelper _numberingHelper = new UniformNumberingHelper();

		/// <summary>
		/// Raised when the size of the document display changes
		/// </summary>
		public event EventHandler SizeChanged;

		/// <summary>
		/// Raises the <see cref="SizeChanged"/> event
		/// </summary>
		protected void OnSizeChanged() {
			if (this.SizeChanged != null) {
				this.SizeChanged(this, new EventArgs());
			}
		}

		/// <summary>
		/// Create and initialize a renderer of <see cref="Brinotro.DocumentModel.WordProcessorDocument"/> instances
		/// for the specified display control
		/// </summary>
		/// <param name="document">The document to render</param>
		/// <param name="control">The <see cref="Control"/> on which the rendering will take place</param>
		public WpDocumentDisplayRenderer(WordProcessorDocument document, Control control)
			: base(document) {
			this._control = control;
			// Subscribed after the base constructor has run. During base construction Control is
			// still null, so IsInitialized is false and the initial Added queue waits for a later
			// Update.
			this._control.Resize += new EventHandler(Control_Resize);
		}

		private void Control_Resize(object sender, EventArgs e) {
			// Only Control mode depends on the control's width, so only that mode reflows on
			// resize.
			switch (this._mode) {
				case DisplayRenderMode.Control:
					this.InvalidateAllParagraphs(InvalidationMode.Modified);
					break;
			}
		}

		/// <summary>
		/// Gets and sets the scale of the document display for zooming.
		/// </summary>
		/// <exception cref="System.ArgumentOutOfRangeException"><para>An attempt was
		/// made to set the property with a value less than or equal to zero</para></exception>
		public int DocumentScale {
			get { return this._documentScale; }
			set {
				// Setting the same value does nothing. Zero and negative values throw, and the
				// stored scale is left unchanged.
				if (value != this._documentScale) {
					if (value <= 0) {
						throw new ArgumentOutOfRangeException("DocumentScale", "must be > 0");
					}
					this._documentScale = value;

					// All paragraphs are queued again, yet nothing shown in this class reads
					// _documentScale.
					this.InvalidateAllParagraphs(InvalidationMode.Modified);

					this.OnSizeChanged();
				}
			}
		}

		/// <summary>
		/// Indicates whether the instance is initialized. Overrides base <see cref="WpDocumentRenderer.IsInitialized"/>.
		/// </summary>
		public override bool IsInitialized {
			get {
				return (this.Control != null);
			}
		}

		/// <summary>
		/// Gets the display <see cref="Control"/> for the renderer
		/// </summary>
		public Control Control { get { return this._control; } }

		/// <summary>
		/// Gets the total size of the document rendering
		/// </summary>
		public Size Size { get { return this._size; } }

		/// <summary>
		/// Gets and sets the mode in which the document will be rendered
		/// </summary>
		public DisplayRenderMode RenderMode {
			get { return this._mode; }
			set {
				if (this._mode != value) {
					this._mode = value;
					this.InvalidateAllParagraphs(InvalidationMode.Modified);

					this.OnSizeChanged();
				}
			}
		}

		/// <summary>
		/// Create a graphics context. For derived types, provides a means to use a custom
		/// graphics source.
		/// </summary>
		/// <returns>A newly created <see cref="Graphics"/> object</returns>
		protected virtual Graphics CreateGraphics() {
			return this.Control.CreateGraphics();
		}

		/// <summary>
		/// Updates the renderer. Overrides base <see cref="Brinotro.Windows.Forms.WpDocumentRenderer.Update"/>.
		/// </summary>
		public override void Update() {
			// Uniform-numbering levels are checked once the queue is drained, so the levels that
			// this pass's parsing flagged have their paragraphs laid out again at once.
			base.Update();

			if (!this.IsUpdatingLocked) {
				this.CheckUniformNumberingFlags();
			}
		}

		private void CheckUniformNumberingFlags() {
			if (!this.Document.UniformNumberSpacing) {
				return;
			}
			// The helper fills FlaggedLevels during line parsing. If nothing is flagged, there is
			// nothing to re-layout.
			if (this._numberingHelper.FlaggedLevels.Count == 0) {
				return;
			}

			// Locked so that each InvalidateParagraph below only queues work. The single
			// UnlockUpdate in finally then runs one Update, which calls back into this method. The
			// flags must already be cleared by then, or the check would loop.
			this.LockUpdate();
			try {
				for (Paragraph paragraph = this.Document.Paragraphs.First; paragraph != null; paragraph = paragraph.NextParagraph) {
					if (paragraph is TextParagraph) {
						TextParagraph textParagraph = (TextParagraph)paragraph;
						if (textParagraph.Style.BulletStyle == BulletsAndNumberingStyle.Numbering) {
							if (this._numberingHelper.FlaggedLevels.Contains(textParagraph.Style.OutlineLevel)) {
								this.InvalidateParagraph(textParagraph, new ParagraphChangeData(InvalidationMode.Modified));
							}
						}
					}
				}
				this._numberingHelper.FlaggedLevels.Clear();
			} finally {
				this.UnlockUpdate();
			}
		}

		/// <summary>
		/// Called when updating the renderer during finalization.
		/// Overrides base <see cref="Brinotro.Windows.Forms.WpDocumentRenderer.FinalizeUpdate"/> method.
		/// </summary>
		protected override void FinalizeUpdate() {
			// The size is worked out from the device context, and then the control is repainted.
			// base.FinalizeUpdate runs even if measuring throws.
			try {
				using (Graphics g = this.CreateGraphics()) {
					IntPtr hDC = g.GetHdc();
					try {
						this.SetSizeToDisplay(hDC);
					} finally {
						g.ReleaseHdc(hDC);
					}
				}
				this.Control.Invalidate();
			} finally {
				base.FinalizeUpdate();
			}
		}

		private void RebuildParagraphLines() {
			for (Paragraph paragraph = this.Document.Paragraphs.First; paragraph != null; paragraph = paragraph.NextParagraph) {
				this.RebuildParagraphLines(paragraph);
			}
		}

		/// <summary>
		/// Lays out one paragraph at the current column width, stores the result, and then moves it
		/// and every later paragraph into place.
		/// </summary>
		private void RebuildParagraphLines(Paragraph paragraph) {
			using (Graphics g = this.CreateGraphics()) {
				IntPtr hDC = g.GetHdc();
				try {
					int colWidth = 0;
					switch (this._mode) {
						case DisplayRenderMode.Control:
							// In Control mode the column is the client width minus the right
							// margin. Document and Page modes use the page width less the
							// horizontal margins, with width and height swapped for landscape. For
							// example, at 96 DPI an 8.5 inch page with 1 inch of total margins
							// gives 816 - 96 = 720 pixels.
							colWidth = this.Control.ClientSize.Width - this.Control.Margin.Right;
							break;
						case DisplayRenderMode.Document:
							colWidth = UnitConverter.InchesToPixelsX(hDC, (this.Document.IsLandscape ? this.Document.PageSize.Height : this.Document.PageSize.Width))
								- UnitConverter.InchesToPixelsX(hDC, paragraph.Document.PageMargins.Horizontal);
							break;
						case DisplayRenderMode.Page:
							colWidth = UnitConverter.InchesToPixelsX(hDC, (this.Document.IsLandscape ? this.Document.PageSize.Height : this.Document.PageSize.Width))
								- UnitConverter.InchesToPixelsX(hDC, paragraph.Document.PageMargins.Horizontal);
							break;
					}

					// The width is clamped to at least 50 pixels so a tiny or collapsed control
					// still gets a usable layout.
					if (colWidth < 50) {
						colWidth = 50;
					}

					ParagraphDisplay display = null;

					if (paragraph is TextParagraph) {
						TextParagraph textParagraph = (TextParagraph)paragraph;
						TextParagraphMeasurements measurements = TextParagraphMeasurements.MeasureParagraph(textParagraph, hDC, StyleDisplayMode.Screen);
						display = new TextParagraphLineParser().ParseMeasurements(measurements, hDC, colWidth, this._numberingHelper);
					} else if (paragraph is PageBreak) {
						display = new PageBreakLineParser().Parse(paragraph, hDC, colWidth);
					} else {
						// Only text paragraphs and page breaks can be laid out. Any other type
						// throws.
						throw new NotImplementedException("Paragraph type not implemented");
					}

					if (this._displays.ContainsKey(paragraph)) {
						this._displays[paragraph] = display;
					} else {
						this._displays.Add(paragraph, display);
					}

					this.UpdateParagraphLocations(paragraph);
				} finally {
					g.ReleaseHdc(hDC);
				}
			}
		}

		private void UpdateParagraphLocations() {
			this.UpdateParagraphLocations(this.Document.Paragraphs.First);
		}

		/// <summary>
		/// Stacks the displays one under another: each Top is the previous Top plus its Height. If
		/// a display has no layout yet, restacking either restarts from the first paragraph or
		/// stops at that gap.
		/// </summary>
		private void UpdateParagraphLocations(Paragraph paragraph) {
			if (paragraph == null) {
				return;
			}

			ParagraphDisplay display = this.DisplayObjectForParagraph(paragraph);
			if (display == null) {
				// This paragraph has no display, for example because it was just removed, so the
				// whole chain is restacked from the top. The First check stops endless recursion.
				if (paragraph != this.Document.Paragraphs.First) {
					this.UpdateParagraphLocations();
				}
				return;
			}

			Paragraph previous = paragraph.PreviousParagraph;
			if (previous != null) {
				ParagraphDisplay previousDisplay = this.DisplayObjectForParagraph(previous);
				if (previousDisplay == null) {
					return;
				}
				display.Top = previousDisplay.Top + previousDisplay.Height;
			}
			Point pt = display.Location;
			Size sz = display.Size;

			// pt and sz are read again after each Top is set, so each paragraph is placed directly
			// below the one just moved.
			for (Paragraph nextParagraph = paragraph.NextParagraph; nextParagraph != null; nextParagraph = nextParagraph.NextParagraph) {
				ParagraphDisplay nextDisplay = this.DisplayObjectForParagraph(nextParagraph);
				if (nextDisplay == null) {
					return;
				}
				nextDisplay.Top = pt.Y + sz.Height;
				pt = nextDisplay.Location;
				sz = nextDisplay.Size;
			}
		}

		/// <summary>
		/// Sets the size of the document rendering to match the device context of the specified handle
		/// </summary>
		/// <param name="hDC">The device context whose dimensions are to be used to set the size</param>
		protected void SetSizeToDisplay(IntPtr hDC) {
			switch (this._mode) {
				case DisplayRenderMode.Control:
					// Width follows the same mode rules as the column width. In the page modes,
					// the control's left and right padding is also added.
					this._size.Width = this.Control.ClientSize.Width - this.Control.Margin.Right;
					break;
				case DisplayRenderMode.Document:
					this._size.Width = UnitConverter.InchesToPixelsX(hDC, (this.Document.IsLandscape ? this.Document.PageSize.Height : this.Document.PageSize.Width))
						- UnitConverter.InchesToPixelsX(hDC, this.Document.PageMargins.Horizontal)
						+ this.Control.Padding.Left + this.Control.Padding.Right;
					break;
				case DisplayRenderMode.Page:
					this._size.Width = UnitConverter.InchesToPixelsX(hDC, (this.Document.IsLandscape ? this.Document.PageSize.Height : this.Document.PageSize.Width))
						- UnitConverter.InchesToPixelsX(hDC, this.Document.PageMargins.Horizontal)
						+ this.Control.Padding.Left + this.Control.Padding.Right;
					break;
			}

			this._size.Height = 0;

			// Height is the bottom of the last paragraph that has a display. It stays 0 when no
			// paragraph has been laid out.
			for (Paragraph last = this.Document.Paragraphs.Last; last != null; last = last.PreviousParagraph) {
				ParagraphDisplay last2 = this.DisplayObjectForParagraph(last);
				if (last2 != null) {
					this._size.Height = last2.Location.Y + last2.Size.Height;
					break;
				}
			}

			this.OnSizeChanged();
		}

		/// <summary>
		/// Update a page break
		/// </summary>
		/// <param name="pageBreak">The appropriate <see cref="Brinotro.DocumentModel.PageBreak"/> to update</param>
		/// <param name="data">Update data</param>
		protected override void UpdatePageBreak(PageBreak pageBreak, ParagraphChangeData data) {
			if (!this.IsInitialized) {
				return;
			}

			try {
				switch (data.Mode) {
					case InvalidationMode.Modified:
					case InvalidationMode.Added:
						this.RebuildParagraphLines(pageBreak);
						break;
					case InvalidationMode.Removed:
						// A removed paragraph loses its display, and the rest are restacked from
						// the top. base removes it from the queue even if this throws.
						if (this._displays.ContainsKey(pageBreak)) {
							this._displays.Remove(pageBreak);
						}
						this.UpdateParagraphLocations();
						break;
				}
			} finally {
				base.UpdatePageBreak(pageBreak, data);
			}
		}

		/// <summary>
		/// Update a text paragraph. Overrides base <see cref="Brinotro.Windows.Forms.WpDocumentRenderer.UpdateTextParagraph"/>.
		/// </summary>
		/// <param name="textParagraph">The appropriate <see cref="Brinotro.DocumentModel.TextParagraph"/> to update</param>
		/// <param name="data">Update data</param>
		protected override void UpdateTextParagraph(TextParagraph textParagraph, ParagraphChangeData data) {
			if (!this.IsInitialized) {
				return;
			}

			try {
				switch (data.Mode) {
					case InvalidationMode.Modified:
					case InvalidationMode.Added:
						this.RebuildParagraphLines(textParagraph);
						break;
					case InvalidationMode.Removed:
						if (this._displays.ContainsKey(textParagraph)) {
							this._displays.Remove(textParagraph);
						}
						// Lets the numbering helper flag levels that need their spacing redone
						// after a numbered paragraph is deleted.
						this._numberingHelper.CheckRemovedParagraph(textParagraph);
						this.UpdateParagraphLocations();
						break;
				}
			} finally {
				base.UpdateTextParagraph(textParagraph, data);
			}
		}

		/// <summary>
		/// Gets the display line for a specified document position
		/// </summary>
		/// <param name="pos">The <see cref="Brinotro.DocumentModel.DocumentPosition"/> for which to obtain the line</param>
		protected ParagraphDisplayLine LineDisplayForDocumentPosition(DocumentPosition pos) {
			ParagraphDisplay display = this.DisplayObjectForParagraph(pos.Paragraph);
			int docIndex = 0;
			for (ParagraphDisplayLine line = display.FirstLine; line != null; line = line.NextLine) {
				// Lines split the paragraph text in order. A position past the end, such as an
				// insert point after the last character, falls back to the last line.
				if (pos.Index >= docIndex && pos.Index < (docIndex + line.Length)) {
					return line;
				}

				docIndex += line.Length;
			}

			return display.LastLine;
		}

		/// <summary>
		/// Gets the display segment for a specified document position
		/// </summary>
		/// <param name="pos">The <see cref="Brinotro.DocumentModel.DocumentPosition"/> for which to obtain the line</param>
		protected ParagraphDisplayLineSegment SegmentDisplayOfDocumentPosition(DocumentPosition pos) {
			ParagraphDisplayLine line = this.LineDisplayForDocumentPosition(pos);

			for (ParagraphDisplayLineSegment segment = line.FirstSegment; segment != null; segment = segment.NextSegment) {
				// Same rule for segments: a position that matches no segment's range maps to the
				// line's last segment.
				if (pos.Index >= segment.TextRange.First && pos.Index < segment.TextRange.First + segment.TextRange.Length) {
					return segment;
				}
			}

			return line.LastSegment;
		}

		/// <summary>
		/// Gets the paragraph at the specified point
		/// </summary>
		/// <param name="pt">The <see cref="Point"/> for which to get the paragraph</param>
		protected Paragraph ParagraphAtPoint(Point pt) {
			for (Paragraph paragraph = this.Document.Paragraphs.First; paragraph != null; paragraph = paragraph.NextParagraph) {
				ParagraphDisplay display = this.DisplayObjectForParagraph(paragraph);
				// The first paragraph whose bottom edge is at or below pt.Y is taken. A point
				// above the document maps to the first paragraph and a point below everything maps
				// to the last. The lookup throws if any paragraph has no display.
				if (pt.Y < display.Location.Y || pt.Y <= (display.Location.Y + display.Size.Height)) {
					return paragraph;
				}
			}

			return this.Document.Paragraphs.Last;
		}

		/// <summary>
		/// Gets the paragraph at the specified point coordinates
		/// </summary>
		/// <param name="x">The document X-coordinate of the point</param>
		/// <param name="y">The document Y-coordinate of the point</param>
		protected Paragraph ParagraphAtPoint(int x, int y) {
			return this.ParagraphAtPoint(new Point(x, y));
		}

		/// <summary>
		/// Gets the document position the specified point
		/// </summary>
		/// <param name="pt">The point for which to get the document position</param>
		public DocumentPosition DocumentPositionAtPoint(Point pt) {
			Paragraph paragraph = this.ParagraphAtPoint(pt);
			if (paragraph == null) {
				return new DocumentPosition(); // Null document position
			}

			ParagraphDisplay display = this.DisplayObjectForParagraph(paragraph);

			Point curPt = pt;
			curPt.X -= display.Location.X;
			curPt.Y -= display.Location.Y;

			int index = 0;
			for (ParagraphDisplayLine line = display.FirstLine; line != null; line = line.NextLine) {
				Point linePt = line.LineToParagraph(line.Location);
				// A point above this line, such as a gap between lines, returns the index reached
				// so far.
				if (pt.Y < linePt.Y || (pt.Y >= linePt.Y && pt.Y <= (linePt.Y + line.Height))) {
					if (pt.Y < linePt.Y) {
						if (index < 0) {
							index = 0;
						}
						return new DocumentPosition(paragraph, index, false);
					}
					for (ParagraphDisplayLineSegment segment = line.FirstSegment; segment != null; segment = segment.NextSegment) {
						Point segmentPt = segment.SegmentToParagraph(segment.Location);
						if (pt.X < segmentPt.X) {
							return new DocumentPosition(paragraph, segment.TextRange.First, false);
						}
						Rectangle bounds = segment.BoundsRectangle;
						bounds.X += linePt.X;
						bounds.Y = linePt.Y;
						bounds.Height = line.Height;
						if (bounds.Contains(pt)) {
							if (segment is TextParagraphDisplayLineSegment) {
								TextParagraphMeasurements measurements = segment.Line.ParagraphDisplay.Measurements;

								int offset = 0;
								if (segment.TextRange.First > 0) {
									// Extents build up from the start of the paragraph, so offset
									// is the extent just before this segment.
									TextCharacterMeasurement m = measurements[segment.TextRange.First - 1];
									offset = m.Extent;
								}

								int preExtent = 0;
								for (int i = segment.TextRange.First; i < (segment.TextRange.First + segment.TextRange.Length); i++) {
									// Counts the characters whose right edge lies at or left of
									// the click.
									int x = segmentPt.X + ((measurements[i].Extent - preExtent) - offset);
									if (x > pt.X) {
										break;
									}
									index++;
								}
							} else if (segment is PageBreakDisplayLineSegment) {
								index = 0;
							} else {
								throw new NotImplementedException("Line type is not implemented");
							}
							if (index < 0) {
								index = 0;
							}
							return new DocumentPosition(paragraph, index, false);
						}

						index += segment.TextRange.Length;
						if (segment.NextSegment == null) {
							if (index < 1) {
								return new DocumentPosition(paragraph, 0, false);
							}
							// A click to the right of the line's last segment goes to that
							// segment's last character. The trailing flag is set to true.
							return new DocumentPosition(paragraph, segment.TextRange.First + (segment.TextRange.Length - 1), true);
						}
					}
				} else {
					index = line.LastSegment.TextRange.First + line.LastSegment.TextRange.Length;
				}
			}
			// A point below every line goes to the last index counted, marked as trailing. For an
			// empty paragraph it goes to 0.
			if (index < 1) {
				return new DocumentPosition(paragraph, 0, false);
			}
			return new DocumentPosition(paragraph, index - 1, true);
		}

		/// <summary>
		/// Gets the point with a specified document position
		/// </summary>
		/// <param name="pos">The <see cref="Brinotro.DocumentModel.DocumentPosition"/> to use to get the point</param>
		protected Point PointOfDocumentPosition(DocumentPosition pos) {
			ParagraphDisplayLineSegment segment = this.SegmentDisplayOfDocumentPosition(pos);

			Point pt = segment.SegmentToParagraph(segment.Location);

			int lastIndex;
			if (segment.Line.ParagraphDisplay.HasMeasurements) {
				lastIndex = pos.InsertIndex;
				// The index is clamped to the number of measurements, so an insert point after the
				// last character uses the extent of that last character.
				if (lastIndex > (segment.Line.ParagraphDisplay.Measurements.Count - 1)) {
					lastIndex = segment.Line.ParagraphDisplay.Measurements.Count;
				}
			} else {
				lastIndex = 0;
			}

			if (lastIndex > segment.TextRange.First) {
				if (segment is TextParagraphDisplayLineSegment) {
					// Extents build up from the paragraph start, so for a segment past the start
					// the extent before the segment is subtracted. For example, extents 10, 25, 40
					// with the segment starting at 1 and insert index 3 give 40 - 10 = 30.
					if (segment.TextRange.First == 0) {
						pt.X += segment.Line.ParagraphDisplay.Measurements[lastIndex - 1].Extent;
					} else {
						pt.X += (segment.Line.ParagraphDisplay.Measurements[lastIndex - 1].Extent
							- segment.Line.ParagraphDisplay.Measurements[segment.TextRange.First - 1].Extent);
					}
				}
			}

			return pt;
		}

		/// <summary>
		/// Gets information about a specified document position
		/// </summary>
		/// <param name="pos">The <see cref="Brinotro.DocumentModel.DocumentPosition"/> for which to obtain information</param>
		public DocumentPositionInformation GetDocumentPositionInformation(DocumentPosition pos) {
			ParagraphDisplayLineSegment segment = this.SegmentDisplayOfDocumentPosition(pos);

			Point ptPara = this.PointOfDocumentPosition(pos);
			Point ptSegPara = segment.ParagraphToSegment(ptPara);
			Point ptSegLinePara = segment.Line.ParagraphToLine(ptPara);

			Point ptScroll = ptPara;
			Point ptClient = ptScroll;
			// The scroll point is the paragraph point itself. The client point adds the control's
			// left and top padding.
			ptClient.Offset(this.Control.Padding.Left, this.Control.Padding.Top);

			return new DocumentPositionInformation(pos, segment, ptSegPara, ptSegLinePara, ptScroll, ptClient);
		}

		/// <summary>
		/// Gets the display object for a specified paragraph
		/// </summary>
		/// <param name="paragraph">The paragraph for which to get the display object</param>
		public ParagraphDisplay DisplayObjectForParagraph(Paragraph paragraph) {
			if (this._displays.ContainsKey(paragraph)) {
				return this._displays[paragraph];
			}
			return null;
		}

		/// <summary>
		/// Renders the document to a <see cref="Graphics"/> object for a specified clipping region and origin offset.
		/// Overrides base <see cref="Brinotro.Windows.Forms.WpDocumentRenderer.Render"/>.
		/// </summary>
		/// <param name="g">The <see cref="Graphics"/> object to which the document will be rendered</param>
		/// <param name="clippingRectangle">The clipping region for rendering</param>
		/// <param name="ptOffset">The origin offset for rendering</param>
		public override void Render(Graphics g, Rectangle clippingRectangle, Point ptOffset) {
			try {
				WpDocumentPainter painter = new WpDocumentPainter(this.Document);
				painter.Padding = this.Control.Padding;
				painter.BackColor = this.Control.BackColor;
				painter.PaintClippedLines = true;

				WordProcessorSelection sel = null;
				// A selection is drawn only when the control provides one through
				// IWPSelectableControl.
				if (this.Control as IWPSelectableControl != null) {
					sel = ((IWPSelectableControl)this.Control).Selection;
				}
				painter.Paint(g, this._displays, clippingRectangle, ptOffset, sel);
			} finally {
				base.Render(g, clippingRectangle, ptOffset);
			}
		}

		/// <summary>
		/// Disposes the resources used by the renderer
		/// </summary>
		public override void Dispose() {
			// The base unsubscribes the document first. After this, Control is null, so
			// IsInitialized is false and further updates are skipped.
			base.Dispose();

			if (this._control != null) {
				this._control.Resize -= new EventHandler(Control_Resize);
			}
			this._control = null;
		}
	}
}
