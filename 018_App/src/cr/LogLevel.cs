/*
 * Log levels Info 0, Warning 1 and Error 2.
 */
namespace cr
{
	public enum LogLevel
	{
		Info = 0,
		Warning,
		Error
	}
}
