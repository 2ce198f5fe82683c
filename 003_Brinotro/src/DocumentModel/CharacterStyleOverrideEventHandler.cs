/*
 * Declares the handler signature receiving character style override event arguments and sender.
 */
namespace Brinotro.DocumentModel
{
	public delegate void CharacterStyleOverrideEventHandler(object sender, CharacterStyleOverrideEventArgs e);
}
