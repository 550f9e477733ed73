/*
 * Same signature as InternalDataHandler but a distinct type, so instances of one don't convert to
 * the other.
 */
namespace Trading.Internal.Events
{
	internal delegate void InternalTickHandler(object sender, ve e);
}
