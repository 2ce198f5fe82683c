/*
 * Eight icon choices for message dialogs; None is zero, the default value.
 */
namespace Brinotro.Windows.Forms
{
	public enum MessageDialogIcon : int
	{
		None,
		Error,
		Help,
		Info,
		No,
		Question,
		Security,
		Warning
	}
}
