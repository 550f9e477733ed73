/*
 * Two color schemes; Light is zero and so the default value.
 */
namespace Charting
{
	public enum ColorScheme
	{
		Light = 0,
		Dark
	}
}
