/*
 * Retry choices numbered from None 0 through Infinite 5.
 */
namespace cr
{
	public enum RetryPolicy
	{
		None = 0,
		Once,
		Twice,
		Linear,
		Exponential,
		Infinite
	}
}
