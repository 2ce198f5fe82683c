/*
 * Base class for a piece of a display line that shows part of a paragraph. Segments sit in a
 * linked list, and the owner hands each segment its node through AttachToList; NextSegment and
 * PreviousSegment read that node. Every size or location setter, including Width, Height, Top and
 * Left, raises the matching event. The coordinate helpers shift points by the owning line's
 * location, and TextWidth reads the owning paragraph display's measurements, so Line must be set
 * before either is used.
 */
using System;
using System.Collections.Generic;
using Brinotro.DocumentModel;
using System.Drawing;

namespace Brinotro.Windows.Forms
{
	public abstract class ParagraphDisplayLineSegment
	{
		private ParagraphDisplayLine _line;
		/// <summary>
		/// Set only while the segment is attached to a list; when it is null, both neighbor
		/// properties return null.
		/// </summary>
		private LinkedListNode<ParagraphDisplayLineSegment> _listNode;
		private Paragraph _paragraph;      //the paragraph object that this segment contains a part of
		private Point _location = new Point();
		private Size _size = new Size();
		public event EventHandler SizeChanged;
		public event EventHandler LocationChanged;

		/// <summary>
		/// Does nothing when no handler is subscribed; OnLocationChanged behaves the same way.
		/// </summary>
		protected void OnSizeChanged()
		{
			if (SizeChanged != null)
				SizeChanged(this, new EventArgs());
		}

		protected void OnLocationChanged()
		{
			if (LocationChanged != null)
				LocationChanged(this, new EventArgs());
		}

		internal void AttachToList(LinkedListNode<ParagraphDisplayLineSegment> listNode)
		{
			_listNode = listNode;
		}

		internal void DetachFromList()
		{
			_listNode = null;
		}

		public ParagraphDisplayLineSegment(Paragraph paragraph)
		{
			_paragraph = paragraph;
		}

		public ParagraphDisplayLineSegment(Paragraph paragraph, Point location, Size size)
			: this(paragraph)
		{
			_location = location;
			_size = size;
		}

		/// <summary>
		/// Null when the segment is detached or is the last one in the list.
		/// </summary>
		public ParagraphDisplayLineSegment NextSegment
		{
			get
			{
				if (_listNode == null)
					return null;
				if (_listNode.Next == null)
					return null;
				return _listNode.Next.Value;
			}
		}

		public ParagraphDisplayLineSegment PreviousSegment
		{
			get
			{
				if (_listNode == null)
					return null;

				if (_listNode.Previous == null)
					return null;

				return _listNode.Previous.Value;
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
				OnSizeChanged();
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
				OnLocationChanged();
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
				OnSizeChanged();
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
				OnSizeChanged();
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
				OnLocationChanged();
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
				OnLocationChanged();
			}
		}

		public Paragraph Paragraph
		{
			get
			{
				return _paragraph;
			}
		}

		public virtual CharacterRange TextRange
		{
			get
			{
				// Default range of one character at the start; derived segments can override it.
				return new CharacterRange(0, 1);
			}
		}
	
		/// <summary>
		/// Adds the owning line's location, so a point at (5, 3) on a line at (40, 20) becomes (45,
		/// 23); LineToSegment subtracts it back.
		/// </summary>
		public Point SegmentToLine(Point pt)
		{
			pt.X += Line.Location.X;
			pt.Y += Line.Location.Y;
			return pt;
		}

		/// <summary>
		/// Chains through the line, which applies the final shift into paragraph coordinates.
		/// </summary>
		public Point SegmentToParagraph(Point pt)
		{
			return _line.LineToParagraph(SegmentToLine(pt));
		}

		public Point ParagraphToSegment(Point pt)
		{
			return LineToSegment(_line.ParagraphToLine(pt));
		}

		public Point LineToSegment(Point pt)
		{
			pt.X -= Line.Location.X;
			pt.Y -= Line.Location.Y;
			return pt;
		}

		public ParagraphDisplayLine Line
		{
			get
			{
				return _line;
			}
			set
			{
				_line = value;
			}
		}

		///<summary>
		///Gets the width of the text in this segment
		///</summary>
		public int TextWidth
		{
			get
			{
				// Subtracts the first character's extent and width from the extent at First +
				// Length. Example: first extent 10, first width 4 and end extent 30 give 16. The
				// index First + Length must exist in the measurements.
				TextParagraphMeasurements m = Line.ParagraphDisplay.Measurements;
				return
					m[TextRange.First + TextRange.Length].Extent -
					m[TextRange.First].Extent - m[TextRange.First].Width;
			}
		}

	}
}
