/*
 * Public generic callback taking an A and a B, returning nothing.
 */
namespace cp
{
	public delegate void VoidHandler2<A, B>(A arg1, B arg2);
}
