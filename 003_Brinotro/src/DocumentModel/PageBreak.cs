namespace Brinotro.DocumentModel
{
	/// <summary>
	/// A paragraph that holds no text; Length is always 0.
	/// </summary>
	public class PageBreak : Paragraph
	{
		/// <summary>
		/// Gets the length of the PageBreak (always returns 0).
		/// </summary>
		public override int Length
		{
			get
			{
				return 0;
			}
		}

		/// <summary>
		/// Creates a PageBreak.
		/// </summary>
		public PageBreak()
		{
		}
	}
}
