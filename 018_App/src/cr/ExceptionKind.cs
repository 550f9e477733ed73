/*
 * Internal exception categories numbered from None 0 to Unknown 4.
 */
namespace cr
{
	internal enum ExceptionKind
	{
		None = 0,
		Argument,
		InvalidOperation,
		NotSupported,
		Unknown
	}
}
