/*
 * Order side with Buy as 0 and Sell as 1.
 */
namespace Charting
{
	public enum OrderSide
	{
		Buy,
		Sell
	}
}
