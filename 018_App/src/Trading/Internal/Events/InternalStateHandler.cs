/*
 * Same signature as InternalPanelHandler but a distinct type, so instances of one don't convert to
 * the other.
 */
namespace Trading.Internal.Events
{
	internal delegate void InternalStateHandler(object sender, vh e);
}
