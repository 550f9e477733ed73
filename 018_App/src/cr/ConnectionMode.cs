/*
 * Connection states Disconnected 0, Connecting 1, Connected 2 and Disconnecting 3.
 */
namespace cr
{
	public enum ConnectionMode
	{
		Disconnected = 0,
		Connecting,
		Connected,
		Disconnecting
	}
}
