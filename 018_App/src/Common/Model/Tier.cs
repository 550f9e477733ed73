/*
 * Tiers from None 0 through High 3, with an explicit int base.
 */
namespace Common.Model
{
	public enum Tier : int
	{
		None = 0,
		Low,
		Medium,
		High
	}
}
