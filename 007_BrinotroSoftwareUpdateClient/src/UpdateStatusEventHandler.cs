namespace Brinotro.SoftwareUpdate.Client
{
	/// <summary>
	/// Signature for handlers that receive update status changes.
	/// </summary>
	public delegate void UpdateStatusEventHandler(object sender, UpdateStatusEventArgs e);

	/// <summary>
	/// Event data for UpdateStatusEventHandler; it carries nothing more than EventArgs.
	/// </summary>
	public class UpdateStatusEventArgs : System.EventArgs
	{
	}
}
