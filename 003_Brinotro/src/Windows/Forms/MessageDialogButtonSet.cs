namespace Brinotro.Windows.Forms
{
	/// <summary>
	/// Contains the various sets of buttons available for message dialogs.
	/// </summary>
	public enum MessageDialogButtonSet : int
	{
		/// <summary>
		/// OK is the first member and so the zero value.
		/// </summary>
		OK,
		Custom,
		YesNo,
		YesNoCancel,
		OKCancel,
		AbortRetryIgnore,
		RetryIgnore
	}
}
