namespace Brinotro.Windows.Forms
{
	/// <summary>
	/// Contains a list of border styles for controls.
	/// </summary>
	public enum ControlBorderStyle : int
	{
		/// <summary>
		/// Visual border styles a control may draw with.
		/// </summary>
		Round, Flat, In, Out, Groove, Bump
	}
}
