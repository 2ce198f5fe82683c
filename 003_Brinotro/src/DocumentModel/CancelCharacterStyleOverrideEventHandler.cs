/*
 * Declares the handler signature for cancellable character style override events, with sender.
 */
namespace Brinotro.DocumentModel
{
	public delegate void CancelCharacterStyleOverrideEventHandler(object sender, CancelCharacterStyleOverrideEventArgs e);
}
