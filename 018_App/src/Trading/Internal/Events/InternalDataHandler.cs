/*
 * Internal callback type taking a sender and a ve argument.
 */
namespace Trading.Internal.Events
{
	internal delegate void InternalDataHandler(object sender, ve e);
}
