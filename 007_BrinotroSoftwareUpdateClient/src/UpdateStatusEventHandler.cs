namespace Brinotro.SoftwareUpdate.Client
{
	/// <summary>
	/// Signature for handlers that receive update status changes.
	/// </summary>
	public delegate void UpdateStatusEventHandler(object sender, UpdateStatusEventArgs e);

	/// <summary>
	/// Carries the update checker's new status.
	/// </summary>
	public class UpdateStatusEventArgs : System.EventArgs
	{
		private CheckForUpdatesForm.UpdateStatus _status;

		public UpdateStatusEventArgs(CheckForUpdatesForm.UpdateStatus status)
		{
			_status = status;
		}

		public CheckForUpdatesForm.UpdateStatus Status
		{
			get { return _status; }
		}
	}
}
