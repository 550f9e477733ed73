/*
 * A check's verdict; OrderExecutor fills only when IsOpenPosition is set, treating a NaN or zero
 * FillAmount as the whole quantity.
 */
namespace Connectivity
{
	internal class OrderCheckResult
	{
		public bool IsOpenPosition;

		public double FillAmount = double.NaN;

		public LinkState UseLastTradePrice;

		public OrderCheckResult(bool openPosition, double amountToFill, LinkState useLastTradePrice)
		{
			IsOpenPosition = openPosition;
			FillAmount = amountToFill;
			UseLastTradePrice = useLastTradePrice;
		}
	}
}
