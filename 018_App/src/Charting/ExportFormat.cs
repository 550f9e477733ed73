/*
 * Byte-sized export format choice, with Text as 0 and Binary as 1.
 */
namespace Charting
{
	public enum ExportFormat : byte
	{
		Text = 0,
		Binary
	}
}
