/*
 * Public generic function with no arguments, returning an R.
 */
namespace cp
{
	public delegate R ResultHandler<R>();
}
