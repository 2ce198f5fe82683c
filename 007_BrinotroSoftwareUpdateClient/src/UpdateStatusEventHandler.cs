namespace Brinotro.SoftwareUpdate.Client
{
	/// <summary>
	/// Signature for handlers that receive update status changes.
	/// </summary>
	public delegate void UpdateStatusEventHandler(object sender, UpdateStatusEventArgs e);
}
