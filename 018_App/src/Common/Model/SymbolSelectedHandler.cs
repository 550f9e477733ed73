/*
 * Callback given a sender and an il reference, returning an ig.
 */
namespace Common.Model
{
	public delegate ig SymbolSelectedHandler(object sender, il reference);
}
