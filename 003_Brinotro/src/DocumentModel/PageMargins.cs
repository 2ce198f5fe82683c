namespace Brinotro.DocumentModel
{
	/// <summary>
	/// The margins of a page, in inches.
	/// </summary>
	public class PageMargins
	{
		private float _left, _top, _right, _bottom;

		public PageMargins() : this(1f, 1f, 1f, 1f)
		{
		}

		public PageMargins(PageMargins copyFrom) : this(copyFrom.Left, copyFrom.Top, copyFrom.Right, copyFrom.Bottom)
		{
		}

		public PageMargins(float left, float top, float right, float bottom)
		{
			_left = left;
			_top = top;
			_right = right;
			_bottom = bottom;
		}

		/// <summary>
		/// One inch on every side.
		/// </summary>
		public static PageMargins DefaultPageMargins
		{
			get { return new PageMargins(); }
		}

		public float Left { get { return _left; } set { _left = value; } }
		public float Top { get { return _top; } set { _top = value; } }
		public float Right { get { return _right; } set { _right = value; } }
		public float Bottom { get { return _bottom; } set { _bottom = value; } }

		/// <summary>
		/// Left and right together.
		/// </summary>
		public float Horizontal
		{
			get { return _left + _right; }
		}

		/// <summary>
		/// Top and bottom together.
		/// </summary>
		public float Vertical
		{
			get { return _top + _bottom; }
		}
	}
}
