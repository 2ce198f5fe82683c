/*
 * Lays out a paragraph's display lines and sizes the paragraph from them. Lines are appended in
 * order to a linked list. Each append, each line SizeChanged event and each RecalcSizeAndLocation
 * call reruns SetLineLocations. That method stacks the lines top to bottom inside the combined
 * inner and outer padding, shifts text lines sideways for centered or right alignment using the
 * text measurements, and then calls CalculateSize to rebuild Size. Setting MaximumWidth,
 * NumberingWidth or the paddings does not trigger a relayout, so they should be set before lines
 * are appended or recalculated.
 */
using System;
using System.Collections.Generic;
using Brinotro.DocumentModel;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace Brinotro.Windows.Forms
{
	///<summary>
	///The context in which a paragraph is rendered, ie. the page layout.
	///It contains the rendering paramters of the paragraph for a specific context
	///as well as the number of lines and the measurements of each line
	///</summary>
	public class ParagraphDisplay
	{
		private Point _location = new Point();
		private Size _size = new Size();
        private Padding _innerPadding = new Padding();
        private Padding _outerPadding = new Padding();
        private Paragraph _paragraph;
        /// <summary>
        /// Extra width taken by numbering on the first line. It is added to the measured width of a
        /// centered first line and subtracted from the offset of a right-aligned first line.
        /// </summary>
        private int _numberingWidth;
        /// <summary>
        /// Width that alignment works against. Centered and right-aligned lines are placed within
        /// this width minus both paddings' horizontal totals, not within Size.Width.
        /// </summary>
        private int _maximumWidth;
        /// <summary>
        /// Lines in top-to-bottom order. AppendLine hands each line its list node through
        /// AttachToList.
        /// </summary>
        private LinkedList<ParagraphDisplayLine> _lines = new LinkedList<ParagraphDisplayLine> ();
		private TextParagraphMeasurements _measurements;

		public ParagraphDisplay(Paragraph paragraph, TextParagraphMeasurements measurements)
		{
			_paragraph = paragraph;
            _measurements = measurements;
		}

		public Paragraph Paragraph
		{
			get
			{
				return _paragraph;
			}
		}

        public TextParagraphMeasurements Measurements
        {
            get
            {
                return _measurements;
            }
        }

        public bool HasMeasurements
        {
            get
            {
                // False both when no measurements were given and when they are empty.
                return _measurements != null && _measurements.Count > 0;
            }
        }

		public Size Size
		{
			get
			{
				return _size;
			}
			set
			{
                _size = value;
			}
		}

        public int LineCount
        {
            get
            {
                return _lines.Count;
            }
        }

		public Padding InnerPadding
		{
			get
			{
				return _innerPadding;
			}
			set
			{
				_innerPadding = value;
			}
		}

		public Padding OuterPadding
		{
			get
			{
				return _outerPadding;
			}
			set
			{
				_outerPadding = value;
			}
		}

        public int NumberingWidth
        {
            get
            {
                return _numberingWidth;
            }
            set
            {
                _numberingWidth = value;
            }
        }

		public Point Location
		{
			get
			{
				return _location;
			}
			set
			{
				_location = value;
			}
		}

		public Rectangle BoundsRectangle
		{
			get
			{
				return new Rectangle(_location, _size);
			}
		}

		public int Height
		{
			get
			{
				return _size.Height;
			}
			set
			{
				_size.Height = value;
			}
		}

		public int Width
		{
			get
			{
				return _size.Width;
			}
			set
			{
				_size.Width = value;
			}
		}

		public int Top
		{
			get
			{
				return _location.Y;
			}
			set
			{
				_location.Y = value;
			}
		}

		public int Left
		{
			get
			{
				return _location.X;
			}
			set
			{
				_location.X = value;
			}
		}

        public int MaximumWidth
        {
            get
            {
                return _maximumWidth;
            }
            set
            {
                _maximumWidth = value;
            }
        }

        public ParagraphDisplayLine FirstLine
        {
            get
            {
                // Null for a paragraph with no lines; LastLine behaves the same way.
                if (_lines.First == null)
                    return null;
                return _lines.First.Value;
            }
        }

        public ParagraphDisplayLine LastLine
        {
            get
            {
                 if (_lines.Last == null)
                    return null;
                return _lines.Last.Value;
            }
        }

        public void AppendLine(ParagraphDisplayLine line)
        {
            // The back-reference and the subscription come first, so the line is tied to this
            // display and any later resize of it reruns layout.
            line.ParagraphDisplay = this;
            line.SizeChanged += new EventHandler(line_SizeChanged);
            LinkedListNode<ParagraphDisplayLine> listNode = new LinkedListNode<ParagraphDisplayLine>(line);
            _lines.AddLast(listNode);
            // The line gets its node before layout runs, because SetLineLocations walks from
            // FirstLine through NextLine.
            line.AttachToList(listNode);
            SetLineLocations();
        }

        void line_SizeChanged(object sender, EventArgs e)
        {
            SetLineLocations();
        }

        public void RecalcSizeAndLocation()
        {
            SetLineLocations();
        }

        /// <summary>
        /// Recomputes every line position from scratch, starting at the top-left corner inside both
        /// paddings, and refreshes Size at the end.
        /// </summary>
        private void SetLineLocations()
        {
            Point nextLocation = new Point(InnerPadding.Left + OuterPadding.Left, InnerPadding.Top + OuterPadding.Top);
            for (ParagraphDisplayLine line = FirstLine; line != null; line = line.NextLine)
            {
                Point lineLocation = nextLocation;
                // Only lines of text paragraphs are given a location; lines of other paragraphs
                // only move the vertical position down.
                if (Paragraph is TextParagraph)
                {
                    TextParagraph paragraph = (TextParagraph)Paragraph;
					string lineString;
					// A range that runs past the text is logged and treated as an empty line, so
					// Substring does not throw.
					if (line.TextRange.First + line.TextRange.Length > paragraph.Text.Length)
					{
						lineString = "";
						Trace.WriteLine("Found a problem with textrange(" + line.TextRange.First + ", " + line.TextRange.Length + ") in string \"" + paragraph.Text + "\"");
					}
					else
					{
						lineString = paragraph.Text.Substring(line.TextRange.First, line.TextRange.Length);
					}
                    string lineStringTrimEnd = lineString.TrimEnd();
                    // The subtraction cancels out, so diff is the length of the line without
                    // trailing whitespace, which is the end of the visible text.
                    int diff = lineString.Length - (lineString.Length - lineStringTrimEnd.Length);
                    int trimStart = 0;
                    int width;
                    // Left alignment, and any value other than Center or Right, keeps the line at
                    // the padded left edge.
                    switch (paragraph.Style.HorizontalAlignment)
                    {
                        case ParagraphAlignment.Center:
                            // trimStart counts the leading whitespace, so the measured range
                            // covers only the visible text. Example: maximum width 220, horizontal
                            // paddings 20 and text width 100 give an offset of (220 - 20 - 100) /
                            // 2 = 50 from the padded left edge.
                            trimStart = diff - lineStringTrimEnd.TrimStart().Length;
                            // The numbering width is added only for the first line, which is the
                            // line with no previous line.
                            width = this._measurements.GetTextWidth(new CharacterRange(line.TextRange.First + trimStart, diff - trimStart)) + (line.PreviousLine == null ? this._numberingWidth : 0);
                            lineLocation.X = nextLocation.X + (int)Math.Round((double)((this._maximumWidth - (this.InnerPadding.Horizontal + this.OuterPadding.Horizontal) - width) / 2.0));
                            break;
                        case ParagraphAlignment.Right:
                            // Here trimStart stays 0, so leading whitespace counts toward the
                            // width but trailing whitespace does not.
                            width = this._measurements.GetTextWidth(new CharacterRange(line.TextRange.First + trimStart, diff - trimStart));
                            // The line ends flush with the available width, and the first line is
                            // moved further left by the numbering width. Example: maximum width
                            // 220, paddings 20, width 100 and numbering 15 give an offset of 85.
                            lineLocation.X = nextLocation.X + (int)Math.Round((double)((this._maximumWidth - (this.InnerPadding.Horizontal + this.OuterPadding.Horizontal) - width) - ((line == this._lines.First.Value) ? this._numberingWidth : 0)));
                            break;
                    }
                    line.Location = lineLocation;
                }
                // Lines are stacked by their own heights only; extra line spacing enters the total
                // height only in CalculateSize.
                nextLocation.Y += line.Height;
            }
            CalculateSize();
        }

        /// <summary>
        /// Starts from the padding size, widens to the widest line plus horizontal padding, and
        /// adds each line's height plus its spacing. Example: two 20-pixel lines with Double
        /// spacing and 10 of vertical padding give 10 + 2 * (20 + 20) = 90.
        /// </summary>
        private void CalculateSize()
        {
            Size preferredSize = InnerPadding.Size + this.OuterPadding.Size;
            Padding totalPadding = this._innerPadding + this._outerPadding;
            for (ParagraphDisplayLine line = this.FirstLine; line != null; line = line.NextLine)
            {
                if ((line.Width + totalPadding.Horizontal) > preferredSize.Width)
                {
                    preferredSize.Width = line.Width + totalPadding.Horizontal;
                }
                preferredSize.Height += line.Height;
                // Text paragraphs add extra height according to their line spacing; page break
                // paragraphs add one more line height for each line.
                if (this.Paragraph is TextParagraph)
                {
                    switch (((TextParagraph)Paragraph).Style.LineSpacing)
                    {
                        case LineSpacingMode.SinglePlusHalf:
                            // Half a line extra, rounded, so a 15-pixel line adds 8.
                            preferredSize.Height += (int)Math.Round(line.Height / 2f);
                            break;
                        case LineSpacingMode.Double:
                            preferredSize.Height += line.Height;
                            break;
                    }
                }
                else if ((Paragraph is PageBreak))
                    preferredSize.Height += line.Height;
            }
            // Assigns the whole computed size, replacing any Size that was set from outside.
            Size = preferredSize;
        }

        public void ClearLines()
        {
            // With no lines left, CalculateSize shrinks Size to the padding size.
            _lines.Clear();
            CalculateSize();
        }
	}
}
