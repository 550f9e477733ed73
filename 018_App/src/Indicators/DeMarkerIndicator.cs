/*
 * Computes a ratio over a period from two side vectors that are kept in step with the output line.
 * For each bar, one vector stores the rise of the High over the previous bar and the other stores
 * the fall of the Low, each clamped at zero. The average of the rises is then divided by the sum
 * of both averages. Refresh rebuilds the side vectors before the base replay, NextBar appends a
 * slot to each, and SetOffset and Dispose apply the base handling to them as well.
 */
namespace Indicators
{
	#region iDeMarker
	/// <summary>
	/// iDeMarker
	/// Accepts
	///	ma_period - MA period
	///	
	/// </summary>
	public class DeMarkerIndicator : IndicatorBase
	{
		#region Properties
		private int period;
		#endregion

		#region Private members
		private TradeHistory.VectorBase maxValues;
		private TradeHistory.VectorBase minValues;
		#endregion

		public DeMarkerIndicator(int maPeriod)
			:base(1)
		{
			this.period = maPeriod;
		}

		public override string Name
		{
			get { return "iDeMarker"; }
			set { }
		}

		public override string Key
		{
			// Appending the period gives instances with different periods different keys.
			get { return base.Key + this.period.ToString(); }
		}

		public override void Refresh(int count, bool newThread)
		{
			if (this.maxValues != null)
				this.maxValues.Dispose();
			if (this.minValues != null)
				this.minValues.Dispose();

			// The vectors are created from Source, so Parent must be set before Refresh.
			// Recreating them here drops any values from an earlier pass before the base replay
			// calls SetOffset and NextBar.
			this.maxValues = Charting3.ChartHost.CreateDataVector(this.Source);
			this.minValues = Charting3.ChartHost.CreateDataVector(this.Source);

			base.Refresh(count, newThread);
		}

		public override void NextBar(bool callBound, bool isHistory)
		{
			// The side vectors are appended before the base call, so their last index matches the
			// output line's newest bar, which OnQuote writes.
			this.maxValues.Add(0);
			this.minValues.Add(0);
			base.NextBar(callBound, isHistory);
		}

		#region Chart offset
		internal override void SetOffset(int offset)
		{
			// Only file-backed side vectors are reset here. Plain ones were freshly created by
			// Refresh just before the replay reaches this call.
			TradeHistory.FileBackedVector dummyIndicatorValues = this.maxValues as TradeHistory.FileBackedVector;
			if (dummyIndicatorValues != null)
			{
				dummyIndicatorValues.Clear();
				dummyIndicatorValues.SkippedCount = offset;
			}
			TradeHistory.FileBackedVector dummyIndicatorValues2 = this.minValues as TradeHistory.FileBackedVector;
			if (dummyIndicatorValues2 != null)
			{
				dummyIndicatorValues2.Clear();
				dummyIndicatorValues2.SkippedCount = offset;
			}
			base.SetOffset(offset);
		}
		#endregion 

		public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false)
		{
			// With one bar there is no previous High or Low to compare against.
			if (this.Parent == null || this.barCount == 1)
				return;

			double dh = this.GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 0) - this.GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 1);
			this.maxValues[this.maxValues.Length - 1] = (dh> 0) ? dh : 0;

			double dl = this.GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 1) - this.GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 0);
			this.minValues[this.minValues.Length - 1] = (dl> 0) ? dl : 0;

			// Example with period 3: rises 2, 0, 1 average 1 and falls 0, 1, 0 average 1/3, so the
			// value is 1 / (4/3) = 0.75.
			if (this.barCount >= this.period)
			{
				double v1 = MovingAverageCalculator.CalculateSma(this.maxValues, this.period, this.maxValues.Length - 1);
				double v2 = MovingAverageCalculator.CalculateSma(this.minValues, this.period, this.minValues.Length - 1);
				double tot = v1 + v2;
				// When both averages are zero (highs and lows flat over the period), the slot
				// keeps the 0 from NextBar.
				if (tot != 0)
					this.SetValue(v1 / tot);
			}
		}

		public override void Dispose()
		{
			if (this.maxValues != null)
				this.maxValues.Dispose();
			if (this.minValues != null)
				this.minValues.Dispose();
			base.Dispose();
		}
	}
	#endregion
}
