/*
 * Assembly-internal mode, either Default 0 or Extended 1.
 */
namespace Common.Model
{
	internal enum InternalMode : int
	{
		Default = 0,
		Extended = 1
	}
}
