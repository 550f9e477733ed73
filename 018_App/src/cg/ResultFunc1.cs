/*
 * Internal generic function from one T argument to a TResult.
 */
namespace cg
{
	internal delegate TResult ResultFunc1<T, TResult>(T arg1);
}
