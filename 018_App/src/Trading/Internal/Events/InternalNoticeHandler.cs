/*
 * Internal callback type taking a sender and a vf argument.
 */
namespace Trading.Internal.Events
{
	internal delegate void InternalNoticeHandler(object sender, vf e);
}
