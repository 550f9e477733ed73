/*
 * Internal generic function from two arguments to a TResult.
 */
namespace cg
{
	internal delegate TResult ResultFunc2<T1, T2, TResult>(T1 arg1, T2 arg2);
}
