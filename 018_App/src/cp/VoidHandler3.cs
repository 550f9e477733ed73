/*
 * Public generic callback taking an A, a B and a C, returning nothing.
 */
namespace cp
{
	public delegate void VoidHandler3<A, B, C>(A arg1, B arg2, C arg3);
}
