/*
 * Generic callback type taking one message of type T.
 */
namespace Utilities
{
	public delegate void StreamHandler<T>(T message);
}
