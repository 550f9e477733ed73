/*
 * Each combined name equals the sum of its parts; for example, ShiftAlt is Shift 1 plus Alt 4, or
 * 5.
 */
namespace Trading.Editor
{
	public enum KeyModifier : byte
	{
		None = 0,
		Shift,
		Control,
		ShiftControl,
		Alt,
		ShiftAlt,
		ControlAlt,
		ShiftControlAlt
	}
}
