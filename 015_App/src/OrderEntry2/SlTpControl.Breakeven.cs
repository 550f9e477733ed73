using System;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;

namespace OrderEntry2
{
	public partial class SlTpControl
	{
		/// <summary>
		/// Whether a stop loss can be put at the breakeven price with this quote: the breakeven
		/// price and the closing side's price (the bid for a buy, the ask for a sell, with the
		/// account's spread plan, as CalculateTicksForPrice reads them) are both known, and the
		/// breakeven lies on the stop's side of it - below the bid for a buy, above the ask for a
		/// sell - so the stop would not fill at once.
		/// </summary>
		private static bool CanCalculateBreakeven(Quote1Message quote, int side, double breakeven, Account acc, TradeInstrument inst)
		{
			if (quote == null || inst == null || double.IsNaN(breakeven) || double.IsInfinity(breakeven) || breakeven <= 0)
				return false;
			bool buy = side == OperationBuy;
			double closing = buy ? quote.BidSpread(acc, inst, true) : quote.AskSpread(acc, inst, true);
			if (double.IsNaN(closing) || double.IsInfinity(closing) || closing <= 0)
				return false;
			return buy ? breakeven < closing : breakeven > closing;
		}
	}
}
