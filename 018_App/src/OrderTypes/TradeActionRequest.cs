namespace OrderTypes
{
	using com.TalnoNor.Trading.cache;
	using com.TalnoNor.Trading.commons;
	using LorbeVik.Cache.Instruments;

	/// <summary>
	/// An order a strategy is about to place, as it is shown for confirmation. Null values are
	/// parts the strategy did not give.
	/// </summary>
	public class TradeActionRequest
	{
		public Account Account;

		public IInstrument Instrument;

		public InstrumentDescription InstrumentDescription;

		/// <summary>The route id.</summary>
		public int Index;

		public int? OrderType;

		public int? Side;

		public double? Quantity;

		public double? Price;

		public double? StopPrice;

		/// <summary>The time in force.</summary>
		public int? ValidityType;

		public double? StopLoss;

		public double? TakeProfit;

		public double? TrailingStop;

		public bool? IsBuy;

		public ProductType ProductType;
	}
}
