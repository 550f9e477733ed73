/*
 * Public generic function mapping one A argument to an R.
 */
namespace cp
{
	public delegate R ResultHandler2<A, R>(A arg1);
}
