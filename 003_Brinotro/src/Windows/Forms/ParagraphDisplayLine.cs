/*
 * Base for one laid-out line of a paragraph display: a position, a size, an ordered list of
 * segments and the list node that links it to neighbouring lines. The size is computed from the
 * segments. It is rebuilt when a segment is appended or reports a size change, and held back while
 * BeginUpdate calls outnumber EndUpdate calls. Coordinates are relative to the paragraph display,
 * and the text range is read from the first and last segments.
 */
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Brinotro.Windows.Forms
{
	public abstract class ParagraphDisplayLine
	{
        private Point _location = new Point();
        private Size _size = new Size();
        private ParagraphDisplay _paraDisplay;
		private LinkedList<ParagraphDisplayLineSegment> _segments = new LinkedList<ParagraphDisplayLineSegment>();
        private int _updateCount = 0;
        /// <summary>
        /// Starts at -1 until a caller sets it.
        /// </summary>
        private int _lastPrintableIndex = -1;
        /// <summary>
        /// Set by AttachToList when the line is placed in a LinkedList; NextLine and PreviousLine
        /// return null while it is unset.
        /// </summary>
        private LinkedListNode<ParagraphDisplayLine> _listNode;

        internal void AttachToList(LinkedListNode<ParagraphDisplayLine> listNode)
        {
            _listNode = listNode;
        }

        internal void DetachFromList()
        {
            _listNode = null;
        }

		public event EventHandler SizeChanged;
		protected void OnSizeChanged()
		{
			if (SizeChanged != null) SizeChanged(this, new EventArgs());
		}

		public event EventHandler LocationChanged;
        protected void OnLocationChanged()
        {
            if (LocationChanged != null) LocationChanged(this, new EventArgs());
        }

        public ParagraphDisplay ParagraphDisplay
		{
			get { return _paraDisplay; }
			set { _paraDisplay = value; }
		}

		/// <summary>
		/// Segments added straight to this list miss the line, node and event wiring that
		/// AppendSegment provides.
		/// </summary>
		protected LinkedList<ParagraphDisplayLineSegment> Segments
		{
			get { return _segments; }
		}

        public ParagraphDisplayLine NextLine
        {
            get
            {
                if (_listNode != null)
                {
                    LinkedListNode<ParagraphDisplayLine> current = _listNode.Next;
                    if (current == null) return null;
                    else return current.Value;
                }
                return null;
            }
        }

        public ParagraphDisplayLine PreviousLine
        {
            get
            {
                if (_listNode != null)
                {
                    LinkedListNode<ParagraphDisplayLine> current = _listNode.Previous;
                    if (current == null) return null;
                    return current.Value;
                }
                return null;
            }
        }

		public Size Size 
		{
			get { return _size; }
			set 
            { 
                // Size raises SizeChanged only when the value differs, whereas the Height, Width,
                // Top and Left setters raise their event on every assignment.
                if(_size != value) {
                    _size = value;
                    OnSizeChanged();
                }
			}
		}

		public Point Location 
		{
			get { return _location; }
			set 
            { 
                if(_location != value) {
                    _location = value;
                    OnLocationChanged();
                }
			}
		}

		public Rectangle BoundsRectangle 
		{
			get { return new Rectangle(_location,_size); }
		}


		public int Height 
		{
			get { return _size.Height; }
            set
            {
                _size.Height = value;
                OnSizeChanged();
            }
		}

		public int Width 
		{
			get { return _size.Width; }
            set
            {
                _size.Width = value;
                OnSizeChanged();
            }
		}

		public int Top 
		{
			get { return _location.Y; }
			set 
            { 
                _location.Y = value;
                OnLocationChanged();
            }
		}

		public int Left 
		{
			get { return _location.X; }
			set 
            { 
                _location.X = value;
                OnLocationChanged();
            }
		}

        public int LastPrintableIndex
        {
            get { return _lastPrintableIndex; }
            set { _lastPrintableIndex = value; }
        }

		/// <summary>
		/// Shifts the point by the paragraph display's location, so (3, 4) in a display at (10, 50)
		/// becomes (13, 54). ParagraphToLine undoes this. Both need ParagraphDisplay to be set.
		/// </summary>
		public Point LineToParagraph(Point pt)
		{
			pt.X += _paraDisplay.Location.X;
			pt.Y += _paraDisplay.Location.Y;
			return pt;
		}

		public Point ParagraphToLine(Point pt)
		{
            pt.X -= _paraDisplay.Location.X;
			pt.Y -= _paraDisplay.Location.Y;
			return pt;
		}

        public ParagraphDisplayLineSegment FirstSegment
        {
            get
            {
                LinkedListNode<ParagraphDisplayLineSegment> node = _segments.First;
                if (node == null) return null;
                else return node.Value;
            }
        }

        public ParagraphDisplayLineSegment LastSegment
        {
            get
            {
                LinkedListNode<ParagraphDisplayLineSegment> node = _segments.Last;
                if (node == null) return null;
                else return node.Value;
            }
        }

        public bool IsUpdating
        {
            get { return (_updateCount > 0); }
        }

        /// <summary>
        /// Calls nest. Only the EndUpdate that brings the count back to zero recalculates the size,
        /// and extra EndUpdate calls are ignored.
        /// </summary>
        public void BeginUpdate()
        {
            _updateCount++;
        }

        public void EndUpdate()
        {
            if (_updateCount > 0)
            {
                _updateCount--;
                if (_updateCount == 0) CalculateSize();
            }
        }

		/// <summary>
		/// Order matters: the segment gets its line and its list node before CalculateSize walks
		/// the segments. The resize handler then keeps the line's size current.
		/// </summary>
		public void AppendSegment(ParagraphDisplayLineSegment segment)
		{
			segment.Line = this;
			LinkedListNode<ParagraphDisplayLineSegment> node = new LinkedListNode<ParagraphDisplayLineSegment>(segment);
			_segments.AddLast(node);
            segment.AttachToList(node);
            segment.SizeChanged += new EventHandler(segment_Resize);
			segment.LocationChanged += new EventHandler(segment_LocationChanged);
            CalculateSize();
		}

        /// <summary>
        /// Width is the sum of segment widths and height is the tallest segment's height. Segments
        /// of 40×12 and 25×15 give 65×15, and no segments give 0×0. Assigning Size raises
        /// SizeChanged only if the result differs.
        /// </summary>
        protected virtual void CalculateSize()
        {
            if (IsUpdating) return;

			Size size = new Size();

			for (ParagraphDisplayLineSegment segment = this.FirstSegment; segment != null; segment = segment.NextSegment)
			{
				size.Width += segment.Width;
				if (segment.Height > size.Height) size.Height = segment.Height;
			}

			this.Size = size;
        }

        private void segment_LocationChanged(object sender, EventArgs e)
        {
        }

        private void segment_Resize(object sender, EventArgs e)
        {
            CalculateSize();
        }

        /// <summary>
        /// Segments are dropped with their event handlers unhooked; their list nodes are not
        /// cleared.
        /// </summary>
        public void ClearSegments()
        {
            // Size is zeroed here, and no later CalculateSize runs until a segment is appended
            // again.
            this.Size = new Size(0, 0);
            // Handlers must be removed before Clear, because the walk reaches segments only
            // through the list.
            for (ParagraphDisplayLineSegment segment = this.FirstSegment; segment != null; segment = segment.NextSegment)
            {
                segment.SizeChanged -= new EventHandler(segment_Resize);
                segment.LocationChanged -= new EventHandler(segment_LocationChanged);
            }
            _segments.Clear();
        }

        public int SegmentCount 
        { 
            get { return _segments.Count; } 
        } 

        public int Index
        {
            get 
            {
                ParagraphDisplayLineSegment start = this.FirstSegment;
                if(start != null) return start.TextRange.First;
                else return 0;
            }  
        }

        public int Length
        {
            get 
            {
                int length = 0;
                if (this.FirstSegment != null)
                {
                    CharacterRange lastSegmentRange = this.LastSegment.TextRange;
                    // Spans from the first segment's start to the last segment's end, assuming the
                    // segments are in text order. A first segment at 10 and a last at 30 with
                    // length 5 give 25. No segments give 0, and Index is then 0 as well.
                    length = (lastSegmentRange.First + this.LastSegment.TextRange.Length) - this.FirstSegment.TextRange.First;
                }
                    
                return length;
            }  
        }

        public CharacterRange TextRange
        {
            get { return new CharacterRange(this.Index, this.Length); }
        }
	}
}
