/*
 * Response outcomes None 0, Success 1 and Failure 2.
 */
namespace cr
{
	public enum ResponseKind
	{
		None = 0,
		Success,
		Failure
	}
}
