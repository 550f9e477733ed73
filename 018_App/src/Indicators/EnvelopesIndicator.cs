using System;

namespace Indicators
{
	/// <summary>
	/// iEnvelopes
	///  Accepts
	///	 ma_period	- MA period
	///	 ma_method	- MA method
	///	 ma_shift	- MA shift
	///	 deviation	- deviation from moving average
	///	 applied_price- Used price
	///	
	/// </summary>
	public class EnvelopesIndicator : IndicatorBase
	{
		#region Properties
		public override bool SeparateWindow
		{
			get { return false; }
		}

		private int period;
		public int MaPeriod
		{
			get { return this.period; }
		}

		private int method;
		public int MaMethod
		{
			get { return this.method; }
		}

		private double deviation;
		public double Deviation
		{
			get { return this.deviation; }
		}
		#endregion

		#region Private members
		private MovingAverageEx movingAverage;
		#endregion

		public EnvelopesIndicator(int maPeriod, int maMethod, int ma_shift,  double deviation, com.TalnoNor.Trading.cash.PriceType priceType)
			: base(3) 
		{
			this.priceType = priceType;
			this.period = maPeriod;
			this.method = maMethod;
			this.deviation = deviation;
			// The child is created with shift 0 so that only the envelope lines are shifted. At
			// this point Parent and PriceData still hold their defaults, and the overridden
			// setters pass later values on.
			this.movingAverage = new MovingAverageEx(this.MaPeriod, this.MaMethod, 0, this.priceType); 
			this.movingAverage.Parent = this.Parent;
			this.movingAverage.PriceData = this.PriceData;
			((TradeHistory.VectorBase)this.lines[0]).Offset = ((TradeHistory.VectorBase)this.lines[1]).Offset = ((TradeHistory.VectorBase)this.lines[2]).Offset = ma_shift;
		}

		public override string Name
		{
			get { return "iEnvelopes"; }
			set { }
		}

		public override string Key
		{
			// Deviation is formatted with ten decimals, so deviations that differ only slightly
			// still give different keys.
			get { return base.Key + this.MaPeriod.ToString() + this.MaMethod.ToString() + this.Deviation.ToString("F10") + this.priceType.ToString(); }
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
			// The child is disposed and rebuilt so the replay starts it from an empty state with
			// the current Parent and PriceData.
			this.movingAverage.Dispose();
			this.movingAverage = new MovingAverageEx(this.MaPeriod, this.MaMethod, 0, this.priceType); 
			this.movingAverage.Parent = this.Parent;
			this.movingAverage.PriceData = this.PriceData;
			base.Refresh(count, newThread);
		}

		public override void NextBar(bool callBound, bool isHistory)
		{
			// The child advances first, so its new bar exists when OnQuote reads its value.
			this.movingAverage.NextBar(callBound, isHistory);
			base.NextBar(callBound, isHistory);
		}

		public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false)
		{
			this.movingAverage.OnQuote(ci, callBound, false);
			double val = this.movingAverage.GetValue();
			this.SetLineValue(0, 0, (1 + (this.deviation * 0.01)) * val);
			this.SetLineValue(1, 0, (1 - (this.deviation * 0.01)) * val);
			this.SetLineValue(2, 0, val);
		}

		#region Double quote fix
		internal override TradeHistory.IDoubleVector PriceData
		{

			get
			{
				return base.PriceData;
			}

			set
			{
				base.PriceData = value;
				this.movingAverage.PriceData = value;
			}
		}
		#endregion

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
