namespace OrderTypes
{
	using System;
	using System.Collections;
	using Charting;
	using com.TalnoNor.Trading.cache;
	using com.TalnoNor.Trading.commons;
	using HistoryRequests2;

	/// <summary>
	/// The changes to one order or position, in the field layout of the modify message that carries
	/// them (App.Messages.ModifyOrderMessage(ModifyOrderData)): Price holds the quantity, StopPrice
	/// the order price, LimitPrice the stop-limit price, Priority the order type and Notes the id of
	/// the order it is bound to. A new instance holds the live values of the order or position, so
	/// only the fields the user changes need to be set.
	/// </summary>
	public class ModifyOrderData
	{
		public readonly PositionBase Position;

		public readonly ActiveTradeManager.PlacedFrom PlacedFrom;

		public int Priority;

		public string Notes;

		public string ExchangeOrderId;

		public DateTime ValidFrom;

		public double Price;

		public double StopPrice;

		public double LimitPrice;

		public int TimeInForce;

		public ProductType ProductType;

		public TriggerPrice? Trigger;

		/// <summary>The stop-loss and take-profit settings to apply with the change.</summary>
		public OrderTriggerState ExecutionStyle;

		public double? TrailingStop;

		/// <summary>The trailing stop as a price, where the change gives it in ticks.</summary>
		public double? RealTrailingPrice;

		/// <summary>The properties of the order type (the legs of a manual order).</summary>
		public ArrayList AdvancedParameters;

		/// <summary>The user the change is made for; "-1" is none.</summary>
		public string PowerOfAttorney = "-1";

		public int? ReceivedBy;

		/// <summary>
		/// A position is changed as a market order (10031) with its open price; a pending order
		/// keeps its own type, time in force, expiry, stop-limit price and binding.
		/// </summary>
		public ModifyOrderData(PositionBase position, ActiveTradeManager.PlacedFrom placedFrom)
		{
			Position = position;
			PlacedFrom = placedFrom;
			Price = position.Amount;
			StopPrice = position.Price;
			ProductType = position.ProductCategory;
			Priority = 10031;
			Notes = "-1";
			ValidFrom = DateTime.MinValue;
			ProtectiveOrder order = position as ProtectiveOrder;
			if (order != null)
			{
				Priority = order.OrderType;
				TimeInForce = order.TimeInForce;
				ValidFrom = order.ExpireTime;
				LimitPrice = order.StopLimit;
				Notes = string.IsNullOrEmpty(order.BoundOrderId) ? "-1" : order.BoundOrderId;
				Trigger = order.TriggerType;
			}
		}

		/// <summary>
		/// The time in force for a protection order of the given type on this order or position:
		/// the first one the route allows of 10008, the order's own, 10011, 10010, 11000 and 11003;
		/// 10008 when none is allowed or there is no order.
		/// </summary>
		public static int GetDefaultTif(PositionBase position, int orderType)
		{
			if (position == null)
			{
				return 10008;
			}
			IInstrument instrument = position.Instrument;
			if (OrderTicket.IsTifAllowed(instrument, 10008, orderType))
			{
				return 10008;
			}
			ProtectiveOrder order = position as ProtectiveOrder;
			if (order != null && OrderTicket.IsTifAllowed(instrument, order.TimeInForce, orderType))
			{
				return order.TimeInForce;
			}
			foreach (int tif in new int[] { 10011, 10010, 11000, 11003 })
			{
				if (OrderTicket.IsTifAllowed(instrument, tif, orderType))
				{
					return tif;
				}
			}
			return 10008;
		}
	}
}
