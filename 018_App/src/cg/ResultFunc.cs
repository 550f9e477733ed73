/*
 * Internal generic function taking nothing and returning a TResult.
 */
namespace cg
{
	internal delegate TResult ResultFunc<TResult>();
}
