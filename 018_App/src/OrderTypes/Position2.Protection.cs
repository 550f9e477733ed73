using App.Alerts;
using HistoryRequests2;

namespace OrderTypes
{
	/// <summary>
	/// The position's stop loss and take profit as one settings object, as an order entry holds them
	/// (the paper book's positions read it; the name SlTpHolder is the chart's OrderSlTp on PositionBase).
	/// </summary>
	public partial class Position2
	{
		/// <summary>
		/// Made anew on every read from the position's protection orders. A trailing stop (10034,
		/// 10075) gives its trailing offset as an offset; a stop limit (10033) gives its stop price and
		/// its order price as the limit; any other stop loss, and the take profit, give the order's
		/// price. Without an order its prices stay unset (NaN).
		/// </summary>
		public OrderTriggerState ProtectionSettings
		{
			get
			{
				OrderTriggerState request = new OrderTriggerState();
				ProtectiveOrder stopLoss = StopLossOrder;
				if (stopLoss != null)
				{
					if (stopLoss.OrderType == 10034 || stopLoss.OrderType == 10075)
					{
						request.StopTriggerType = OffsetType.Offset;
						request.StopPrice = stopLoss.TrailingOffset;
					}
					else
					{
						request.StopTriggerType = OffsetType.Absolute;
						if (stopLoss.OrderType == 10033)
						{
							request.StopPrice = stopLoss.StopLimit;
							request.LimitPrice = stopLoss.Price;
						}
						else
						{
							request.StopPrice = stopLoss.Price;
						}
					}
					request.StopTriggerPrice = stopLoss.PriceTrigger;
				}
				ProtectiveOrder takeProfit = TakeProfitOrder;
				if (takeProfit != null)
				{
					request.LimitTriggerType = OffsetType.Absolute;
					request.TrailingPrice = takeProfit.Price;
					request.LimitTriggerPrice = takeProfit.PriceTrigger;
				}
				return request;
			}
		}
	}
}
