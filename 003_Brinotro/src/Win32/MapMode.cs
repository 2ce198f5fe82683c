namespace Brinotro.Win32
{
	/// <summary>
	/// Contains the mapping modes of a device context, with their Win32 values.
	/// </summary>
	public enum MapMode : int
	{
		Text = 1,
		LoMetric = 2,
		HiMetric = 3,
		LoEnglish = 4,
		HiEnglish = 5,
		Twips = 6,
		Isotropic = 7,
		Anisotropic = 8
	}
}
