using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using OrderSide = App.Alerts.OffsetType;

namespace OrderProcessing
{
	/// <summary>
	/// Builds and sends the requests the ladder uses to move a position's protection: a change of an existing
	/// stop-loss / take-profit order (its new price, validity, expiry and trailing distance), and a new stop-loss
	/// or take-profit for a position that has none (the position's own SL / TP set to the price: stop-loss
	/// 10072, take-profit 10071, trailing stop-loss 10075 at the price's distance in ticks from the market). Both
	/// go out as the program's modify requests (OrderEntry.OrderModifyRequest) of the order or position, without
	/// a second confirmation. The parameters the caller passes as null, 0 or -1 have no counterpart here.
	/// </summary>
	public class OrderProcessor
	{
		private readonly TradeHistory.DataCache2 dataCache;

		public OrderProcessor(TradeHistory.DataCache2 dataCache)
		{
			this.dataCache = dataCache;
		}

		public static OrderRequest CreateModifyRequest(string orderId, IInstrument instrument, double quantity, int orderType, int timeInForce,
			double price, double stopPrice, string comment, Account account, int side, object groupId, DateTime expireTime, bool isModification,
			PlacedFrom placedFrom, double trailingDistance, object p16, object p17, object p18, object p19, bool reduceOnly)
		{
			OrderTypes.ProtectiveOrder order = account?.FDataCache?.FindOrder(orderId);
			if (order == null)
				return new OrderRequest(null);
			var request = new OrderEntry.OrderModifyRequest(order, placedFrom);
			request.SetOrderType(orderType);
			request.SetQuantity(quantity);
			request.SetPrice(price);
			if (stopPrice > 0)
				request.SetStopPrice(stopPrice);
			request.TimeInForce = timeInForce;
			if (expireTime != DateTime.MinValue)
				request.SetExpireTime(expireTime);
			if (trailingDistance > 0)
				request.TrailingStop = trailingDistance;
			request.SetRequiresConfirmation(false);
			return new OrderRequest(request);
		}

		public OrderResponse SendModifyRequest(OrderRequest request)
		{
			return Send(request);
		}

		public OrderRequest CreateClosePositionOrder(IInstrument instrument, int side, int p3, double price, int p5, int timeInForce, int orderType,
			Account account, short? leverage, int p10, string p11, string fromScreen, string positionId, int p14, object p15, DateTime expireTime,
			bool p17, bool p18, PlacedFrom placedFrom, object p20, int p21, object p22, object p23, object p24, object p25, ProductType productType,
			string p27, object p28, object p29, object p30, object p31, object p32, object p33, object p34, object p35, object p36, object p37,
			bool reduceOnly)
		{
			OrderTypes.Position2 position = (account?.FDataCache ?? dataCache)?.FindPosition(positionId);
			if (position == null)
				return new OrderRequest(null);
			// The change starts from the position's legs as they stand, so the leg not changed is kept.
			var request = new OrderEntry.OrderModifyRequest(position, placedFrom) { SlTpHolder = position.SlTpHolder };
			if (orderType == 10071)
			{
				request.SlTpHolder.TrailingPrice = price;
				request.SlTpHolder.LimitTriggerType = OrderSide.Price;
			}
			else if (orderType == 10075)
			{
				request.SlTpHolder.StopPrice = Math.Abs(Pricing.PriceCalculator.TicksBetween(position.GetCurrentPrice(), price, instrument));
				request.SlTpHolder.StopTriggerType = OrderSide.Trailing;
			}
			else
			{
				request.SlTpHolder.StopPrice = price;
				request.SlTpHolder.StopTriggerType = OrderSide.Price;
			}
			request.SetRequiresConfirmation(false);
			return new OrderRequest(request);
		}

		private static OrderResponse Send(OrderRequest request)
		{
			if (request?.ModifyRequest == null)
				return new OrderResponse(null);
			return new OrderResponse(request.ModifyRequest.SendAndWaitForResponse());
		}
	}
}
