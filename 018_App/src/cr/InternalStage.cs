/*
 * Internal stages Initial 0, Running 1 and Finished 2.
 */
namespace cr
{
	internal enum InternalStage
	{
		Initial = 0,
		Running,
		Finished
	}
}
