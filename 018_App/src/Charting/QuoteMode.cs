/*
 * Quote mode choice, with Level1 as 0 and Level2 as 1.
 */
namespace Charting
{
	public enum QuoteMode
	{
		Level1 = 0,
		Level2
	}
}
