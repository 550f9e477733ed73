/*
 * Public generic function mapping three arguments, A, B and C, to an R.
 */
namespace cp
{
	public delegate R ResultHandler4<A, B, C, R>(A arg1, B arg2, C arg3);
}
