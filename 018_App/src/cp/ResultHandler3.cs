/*
 * Public generic function mapping an A and a B argument to an R.
 */
namespace cp
{
	public delegate R ResultHandler3<A, B, R>(A arg1, B arg2);
}
