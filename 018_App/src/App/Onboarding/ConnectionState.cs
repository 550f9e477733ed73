/*
 * Four connection states numbered 0 to 3, so default(ConnectionState) is Idle.
 */
namespace App.Onboarding
{
	public enum ConnectionState
	{
		Idle = 0,
		Connecting = 1,
		Connected = 2,
		Failed = 3,
	}
}
