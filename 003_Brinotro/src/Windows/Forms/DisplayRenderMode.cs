namespace Brinotro.Windows.Forms
{
	/// <summary>
	/// Contains values that indicate the type of display that should be used
	/// during rendering.
	/// </summary>
	public enum DisplayRenderMode : int
	{
		/// <summary>
		/// The document should be rendered in its original scroll position.
		/// </summary>
		Document,
		/// <summary>
		/// The render page should be offset to correspond with the control scroll position.
		/// </summary>
		Control,
		/// <summary>
		/// The entire document should be processed.
		/// </summary>
		Page
	}
}
