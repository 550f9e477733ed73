/*
 * Produces one output line whose newest value is the current bar's High minus the current value of
 * the inherited emaLine, with period and price settings passed to the base class.
 */
namespace Indicators
{
	#region iBullsPower
	/// <summary>
	/// iBullsPower
	///  Accepts
	///	 ma_period		- MA period
	///	 applied_price	- Used price
	///	
	/// </summary>
	public class BullsPowerIndicator : BearsPower
	{
		public BullsPowerIndicator(int maPeriod, com.TalnoNor.Trading.cash.PriceType priceType)
			: base(maPeriod, priceType) { }

		public override string Name
		{
			get { return "iBullsPower"; }
			set { }
		}

		public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false)
		{
			if (this.Parent == null)
				return;
			// The inner line is updated first so that GetValue returns its value for this same
			// bar.
			this.emaLine.OnQuote(ci, callBound, false);
			double close = this.GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 0);
			this.SetValue(close - this.emaLine.GetValue());
		}
	}
	#endregion
}
