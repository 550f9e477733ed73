using System;
using System.Collections;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace Positions
{
	/// <summary>
	/// Builds and sends the orders the market depth panel places from its order entry: the order's instrument,
	/// side, amount, prices, validity, type, account, expiry, comment, source, stop extension, product type and
	/// leverage go into the program's order builder, which is then checked and sent as the scalper sends its
	/// orders; the result goes to the panel's callback. The arguments the panel passes as empty, null or -1 have
	/// no counterpart here, and the depth entry's attached orders are not carried (the builder takes SL/TP as a
	/// holder, not as orders).
	/// </summary>
	public class DepthOrderMaker
	{
		private readonly TradeHistory.DataCache2 dataCache;

		public DepthOrderMaker(TradeHistory.DataCache2 dataCache)
		{
			this.dataCache = dataCache;
		}

		public Orders.ClosePositionOrder CreatePlaceOrderParameters(IInstrument instrument, int side, double amount, double price, double stopPrice,
			int validity, int orderType, Account account, int routeId, DateTime expiration, string p11, string p12, string comment, int p14,
			object p15, DateTime instrumentExpiration, bool p17, bool p18, PlacedFrom placedFrom, Instruments2.OrderExtension extension,
			double p21, Connections.ResultCallback callback, object p23, ArrayList attachedOrders, object p25, ProductType productType,
			string p27, object p28, object p29, object p30, object p31, object p32, object p33, short? leverage, object p35, object p36,
			object p37, object p38)
		{
			var order = new Orders.ClosePositionOrder(global::Charting.UserSession.Current);
			order.Instrument = instrument;
			order.AccountName = account?.AccountLogin;
			order.Side = side;
			order.Quantity = amount;
			order.SetInitialQuantity(amount);
			order.OrderType = orderType;
			order.Price = price;
			order.StopPrice = stopPrice;
			order.TimeInForce = validity;
			if (expiration != DateTime.MinValue)
				order.ExpireDate = expiration;
			order.SetComment(comment);
			order.SetPlacedFrom(placedFrom);
			order.SetExtension(extension);
			order.ProductType = productType;
			order.SetLeverage(leverage);
			order.Callback = callback;
			return order;
		}

		/// <summary>Checks and sends the order; the result (also handed to its callback) says whether it went out.</summary>
		public Connections.OrderResult HoldOrderParametersData(Orders.ClosePositionOrder order)
		{
			Connections.OrderResult result;
			if (order == null)
				result = new Connections.OrderResult("no order", null, false);
			else if (!order.PrepareRequest(Charting.AppContext.Instance.GetSettings(), true))
				result = new Connections.OrderResult("the order is not valid", null, false);
			else
			{
				bool sent = order.Submit(false, false, null);
				result = new Connections.OrderResult(sent ? string.Empty : "not sent", null, sent);
			}
			order?.Callback?.Invoke(result);
			return result;
		}
	}
}
