/*
 * Holds a single value, Enabled, set to 1; no member is 0, so default(IndicatorFlag) has no name.
 */
namespace Indicators
{
	public enum IndicatorFlag
	{
		Enabled = 1
	}
}
