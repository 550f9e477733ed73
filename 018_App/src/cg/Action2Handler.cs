/*
 * Internal generic callback taking two arguments and returning nothing.
 */
namespace cg
{
	internal delegate void Action2Handler<T1, T2>(T1 arg1, T2 arg2);
}
