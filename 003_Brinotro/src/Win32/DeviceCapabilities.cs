namespace Brinotro.Win32
{
	/// <summary>
	/// Contains the GetDeviceCaps indices used here, with their Win32 values.
	/// </summary>
	public enum DeviceCapabilities : int
	{
		LogicalPixelsX = 88,
		LogicalPixelsY = 90
	}
}
