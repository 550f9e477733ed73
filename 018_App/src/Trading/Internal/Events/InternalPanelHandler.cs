/*
 * Internal callback type taking a sender and a vh argument.
 */
namespace Trading.Internal.Events
{
	internal delegate void InternalPanelHandler(object sender, vh e);
}
