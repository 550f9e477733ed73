/*
 * Internal callback type taking a sender and a vg argument.
 */
namespace Trading.Internal.Events
{
	internal delegate void InternalEventHandler(object sender, vg e);
}
