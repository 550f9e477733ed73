/*
 * Account states from None, 0 and the default value, through Closed, 4.
 */
namespace Charting
{
	public enum AccountStatus
	{
		None = 0,
		Active,
		Suspended,
		Blocked,
		Closed
	}
}
