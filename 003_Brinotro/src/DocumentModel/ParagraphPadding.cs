namespace Brinotro.DocumentModel
{
	/// <summary>
	/// The space around a paragraph's text, in inches. It does not change once made, so styles can
	/// share it.
	/// </summary>
	public class ParagraphPadding
	{
		private readonly float _left, _top, _right, _bottom;

		public ParagraphPadding() : this(0f, 0f, 0f, 0f)
		{
		}

		public ParagraphPadding(float left, float top, float right, float bottom)
		{
			_left = left;
			_top = top;
			_right = right;
			_bottom = bottom;
		}

		public float Left { get { return _left; } }
		public float Top { get { return _top; } }
		public float Right { get { return _right; } }
		public float Bottom { get { return _bottom; } }

		public bool IsEmpty
		{
			get { return _left == 0f && _top == 0f && _right == 0f && _bottom == 0f; }
		}
	}
}
