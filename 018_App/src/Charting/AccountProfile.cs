/*
 * Three account profile levels, numbered 0 to 2 from Basic upward.
 */
namespace Charting
{
	public enum AccountProfile
	{
		Basic = 0,
		Standard,
		Advanced
	}
}
