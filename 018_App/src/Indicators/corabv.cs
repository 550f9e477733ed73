/*
 * Computes how far the current price lies from an inner MovingAverageEx, divided by 0.015 times
 * the mean absolute deviation of the last period prices from that average. CciIndicator runs the
 * same calculation with the price fixed to Typical. The inner average is a child kept in step
 * through the Parent, PriceData, NextBar, SetOffset, Refresh and Dispose calls. OnQuote updates it
 * before its early exits, so it advances on every quote.
 */
using System;

namespace Indicators
{
	#region iCCI
	/// <summary>
	/// iCCI
	/// Accepts
	///	ma_period	- averaging period
	///	ma_method	- MA method
	///	typical_price - used typical price as applied price.
	///	
	/// </summary>
	public class CciIndicator : CciExIndicator
	{
		public CciIndicator(int maPeriod, int maType)
			: base(maPeriod, maType, com.TalnoNor.Trading.cash.PriceType.Typical) { }

		public override string Name
		{
			get { return "iCCI"; }
			set { }
		}
	}
	#endregion 

	#region iCCIEx
	/// <summary>
	/// iCCIEx
	/// Accepts
	///	ma_period		- averaging period
	///	ma_method		- MA method
	///	applied_price	- one of possible price
	///	
	/// </summary>
	public class CciExIndicator : IndicatorBase
	{
		#region Properties
		private int period;
		public int MaPeriod
		{
			get { return this.period; }
		}

		private int method;
		public int MaType
		{
			get { return this.method; }
		}

		private MovingAverageEx movingAverage;
		#endregion

		public CciExIndicator(int maPeriod, int maType, com.TalnoNor.Trading.cash.PriceType priceType)
			:base(1)
		{
			this.period = maPeriod;
			this.method = maType;
			this.priceType = priceType;
			// At construction, Parent and PriceData still hold their defaults. The overridden
			// setters forward later values to the child.
			this.movingAverage = new MovingAverageEx(this.period, this.method, 0, this.priceType);
			this.movingAverage.Parent = this.Parent;
			this.movingAverage.PriceData = this.PriceData;
		}

		public override string Name
		{
			get { return "iCCIEx"; }
			set { }
		}

		public override string Key
		{
			// The period, method and price are appended so that differently configured instances
			// get distinct keys.
			get { return base.Key + this.period.ToString() + this.method.ToString() + this.priceType.ToString(); }
		}

		public override void Refresh(int count, bool newThread)
		{
			this.movingAverage.Dispose();
			this.movingAverage = new MovingAverageEx(this.period, this.method, 0, this.priceType);
			this.movingAverage.Parent = this.Parent;
			this.movingAverage.PriceData = this.PriceData;
			base.Refresh(count, newThread);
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

		public override void NextBar(bool callBound, bool isHistory)
		{
			// The child advances first, so its newest slot exists when OnQuote reads it.
			this.movingAverage.NextBar(callBound, isHistory);
			base.NextBar(callBound, isHistory);
		}

		public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false)
		{
			this.movingAverage.OnQuote(ci, callBound, false);
			// The deviation loop needs period bars. Period 0 is excluded because it would divide
			// by zero.
			if (this.barCount < this.period || this.Parent == null || this.period == 0)
				return;
			

			double M = 0;
			double ma = this.movingAverage.GetValue();

			// Every one of the last period prices is measured against the current average, not
			// against each bar's own average.
			for (int i = 0; i < this.period; i++)
				M += Math.Abs(this.GetPrice(this.priceType, i) - ma);

			// Example with period 3: prices 101, 100 and 99 around an average of 100 sum to 2,
			// with a mean of 0.667 and M = 0.01. A newest price of 101 then gives (101 - 100) /
			// 0.01 = 100.
			M = 0.015 * (M / this.period);

			// When every price equals the average, M is 0 and the slot keeps the 0 from NextBar.
			if (M != 0)
				this.SetValue(0,(this.GetPrice(this.priceType, 0) - ma) / M);

			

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
				// Forwarding the buffer keeps the child averaging the same price stream that this
				// indicator reads through GetPrice.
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
	#endregion
}
