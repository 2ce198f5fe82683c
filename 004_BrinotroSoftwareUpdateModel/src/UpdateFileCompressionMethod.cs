namespace Brinotro.SoftwareUpdate.Model
{
	/// <summary>
	/// The compression applied to a file's stored form.
	/// </summary>
	public enum UpdateFileCompressionMethod
	{
		None,
		GZip
	}
}
