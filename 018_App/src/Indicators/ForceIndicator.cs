/*
 * Computes volume times the change of an inner MovingAverageEx from the previous bar to the
 * current one. The child receives Parent, NextBar, SetOffset, Refresh and Dispose so its bars stay
 * aligned with this indicator's. PriceData is handed to it only at construction and in Refresh,
 * because this class does not override the PriceData setter.
 */
namespace Indicators
{
	/// <summary>
	/// iForce
	///  Accepts
	///	 ma_period		- MA period
	///	 ma_method		- MA method
	///	 applied_price	- Used price
	///	
	/// </summary>
	public class ForceIndicator : IndicatorBase
	{
		#region Properties
		private int period;
		public int ForcePeriod
		{
			get { return this.period; }
		}

		private int method;
		public int ForceMethod
		{
			get { return this.method; }
		}
		#endregion

		#region Private members
		private MovingAverageEx movingAverage;
		#endregion

		public ForceIndicator(int maPeriod, int maMethod, com.TalnoNor.Trading.cash.PriceType priceType)
			:base(1)
		{
			this.priceType = priceType;
			this.period = maPeriod;
			this.method = maMethod;
			this.movingAverage = new MovingAverageEx(this.ForcePeriod, this.ForceMethod, 0, this.priceType); 
			this.movingAverage.Parent = this.Parent;
			this.movingAverage.PriceData = this.PriceData;
		}

		public override string Name
		{
			get { return "iForce"; }
			set { }
		}

		public override string Key
		{
			// The period, method and price are appended so that differently configured instances
			// get distinct keys.
			get { return base.Key + this.ForcePeriod.ToString() + this.ForceMethod.ToString() + this.priceType.ToString(); }
		}

		public override Charting3.ChartHost Parent
		{
			get
			{
				return base.Parent;
			}
			set
			{
				base.Parent = value;
				this.movingAverage.Parent = value;
			}
		}

		public override void Refresh(int count, bool newThread)
		{
			this.movingAverage.Dispose();
			this.movingAverage = new MovingAverageEx(this.ForcePeriod, this.ForceMethod, 0, this.priceType);
			this.movingAverage.Parent = this.Parent;
			this.movingAverage.PriceData = this.PriceData;
			base.Refresh(count, newThread);
		}

		public override void NextBar(bool callBound, bool isHistory)
		{
			// Advancing the child before the base keeps its newest slot matched to this
			// indicator's newest bar.
			this.movingAverage.NextBar(callBound, isHistory);
			base.NextBar(callBound, isHistory);
		}

		public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false)
		{
			// The child is updated even without Parent or with only one bar, so its line keeps
			// advancing in step.
			this.movingAverage.OnQuote(ci, callBound, false);
			// barCount above 1 ensures LineValueAt(0, 1) has a previous bar. Example: volume 200
			// and an average moving from 1.1000 to 1.1010 gives 200 * 0.001 = 0.2.
			if (this.Parent != null && this.barCount > 1)
				this.SetValue(this.GetVolumeAt(0) * (this.movingAverage.GetValue() - this.movingAverage.LineValueAt(0, 1)));
		}

		public override void Dispose()
		{
			this.movingAverage.Dispose();
			base.Dispose();
		}

		#region Chart offset
		internal override void SetOffset(int offset)
		{
			this.movingAverage.SetOffset(offset);
			base.SetOffset(offset);
		}
		#endregion

	}
}
