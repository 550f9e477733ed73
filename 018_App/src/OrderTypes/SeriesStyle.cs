namespace OrderTypes
{
	using System;
	using com.TalnoNor.Trading.cache;
	using HistoryRequests2;
	using LorbeVik.Cache.Instruments;

	/// <summary>
	/// The values of an order ticket at one moment (OrderTicket.CreateSnapshot). The expiry is set
	/// only for the time-in-force kinds that have one.
	/// </summary>
	public class SeriesStyle
	{
		public int Side;

		public double Quantity;

		public InstrumentDescription Instrument;

		public double Price;

		public double StopPrice;

		public int TimeInForce;

		public int OrderType;

		public Account Account;

		public long ClientNumber;

		public string ExternalId;

		public double DisplayAmount;

		public OrderTriggerState BracketSettings;

		public ProductType ProductType;

		public DateTime ExpireDate;
	}
}
