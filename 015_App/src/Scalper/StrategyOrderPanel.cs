using System;
using System.Windows.Forms;

namespace Scalper
{
	/// <summary>
	/// The order settings of the trading system the ladder trades for in strategy mode: the strategy's id,
	/// the validity and expiry its orders take, whether its account may trade, and whether its orders are
	/// confirmed before sending.
	/// </summary>
	public class StrategyOrderPanel : UserControl
	{
		public long? StrategyId { get; set; }

		public int Duration { get; set; }

		public DateTime ExpireTime { get; set; }

		public bool IsTradingAllowed { get; set; }

		public bool ConfirmOrders { get; set; }

		/// <summary>
		/// The panel holds no amount, price or SL/TP inputs of its own: its orders are valid when the strategy
		/// is set and its account may trade.
		/// </summary>
		public bool ValidateInput(bool checkAmount, bool checkDisclosedQty, bool checkPrice, bool checkSLTP)
		{
			return IsTradingAllowed && StrategyId.HasValue;
		}
	}
}
