/*
 * Message kinds with the same names and values as LogLevel, in a separate type.
 */
namespace cr
{
	public enum MessageKind
	{
		Info = 0,
		Warning,
		Error
	}
}
