namespace OrderTypes
{
	/// <summary>
	/// The option trader's names for an order or position on another instrument than the current one: the
	/// instrument it stands on for the totals (the derivative's underlier, else its own instrument) and its
	/// id and its side.
	/// </summary>
	public abstract partial class PositionBase
	{
		public IInstrument UnderlyingInstrumentInfo => this.instrument?.ForwardBaseInstrument ?? this.instrument;

		public string UnderlyingInstrumentId => !string.IsNullOrEmpty(this.instrument?.ForwardBaseInstrumentID) ? this.instrument.ForwardBaseInstrumentID : this.instrument?.InstrumentId;

		/// <summary>
		/// The order type code: an order's own type (ProtectiveOrder), a position's opening order's type
		/// (Position2); 0 for anything else.
		/// </summary>
		public virtual int GetOrderType() => 0;

		/// <summary>The order's action and state flags (what may be done with it, its state); no message of this server carries them: 0.</summary>
		public int GetActionFlags() => 0;

		public int GetStateFlags() => 0;

		/// <summary>The order is flagged for overnight execution; no message carries the flag (null: unknown).</summary>
		public bool? IsOvernight() => null;

		/// <summary>The trigger price of a stop-kind order (TriggerPrice); null for other orders and for positions.</summary>
		public double? GetTriggerPrice()
		{
			ProtectiveOrder order = this as ProtectiveOrder;
			if (order == null || !(order.IsStopOrder() || order.OrderType == 10033))
				return null;
			return TriggerPrice;
		}

		/// <summary>The position this one is bound to; a position is bound to none.</summary>
		public virtual Position2 GetBoundPosition() => null;

		/// <summary>
		/// The price at which the order triggers: a stop-limit order's (10033) stop price (StopLimit), the order
		/// price for the others (a stop order's price is its stop).
		/// </summary>
		public double TriggerPrice => GetOrderType() == 10033 && this is ProtectiveOrder order ? order.StopLimit : this.Price;
	}
}
