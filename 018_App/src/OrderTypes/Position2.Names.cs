using com.TalnoNor.Trading.cache;
using TradeHistory;

namespace OrderTypes
{
	/// <summary>
	/// The names the position rows and the order panels read a position by.
	/// </summary>
	public partial class Position2
	{
		/// <summary>The id shown for the position (its PositionId).</summary>
		public string GetDisplayId() => PositionId;

		/// <summary>The side word (buy/sell, or long/short), with the option's expiry and strike when asked (= GetDescription).</summary>
		public string GetSideText(bool showExpStrike, bool isPositionShortLongWords, ClientSettings sett) => GetDescription(showExpStrike, isPositionShortLongWords, sett);

		/// <summary>The instrument, as the quantity formatter takes it.</summary>
		public IInstrument Descriptor => Instrument;

		/// <summary>The instrument (the mutual close form reads its LotSize).</summary>
		public IInstrument SymbolInfo => Instrument;

		public ProductType GetProductType() => ProductType;

		/// <summary>The position's open profit or loss (GetProfit), in the account's currency when asked.</summary>
		public double GetProfitLoss(bool useAccountCurr) => GetProfit(useAccountCurr);

		public com.TalnoNor.Trading.cache.Positions.OptionExerciseStatus? GetExerciseStatus() => ExerciseStatus;

		/// <summary>The back test's name of RefreshQuoteValues: re-prices the position from its instrument's quotes.</summary>
		public double UpdateFromQuote() => RefreshQuoteValues();

		/// <summary>The order that opened the position (OpenOrderId) while the book still holds it; null once it is gone.</summary>
		public ProtectiveOrder GetOrder() => string.IsNullOrEmpty(OpenOrderId) ? null : DataCache?.OpenOrdersCache?.GetOrderById(OpenOrderId);
	}
}
