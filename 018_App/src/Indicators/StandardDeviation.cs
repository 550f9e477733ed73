/*
 * Computes the population standard deviation of prices around a moving average and writes it to
 * one output line. An inner MovingAverageEx with the same period, method and price type supplies
 * the mean. Parent, PriceData, Refresh, NextBar, OnQuote, SetOffset and Dispose all pass through
 * to it, so both work on the same bars. Each quote sums the squared differences of the last period
 * prices from the current average and divides by period, not by period minus one.
 */
using System;
using Charting3;
using TradeHistory;
using com.TalnoNor.Trading.cash;

namespace Indicators
{
	public class StandardDeviation : IndicatorBase
	{
		private int period;

		private int maMethod;

		private int maShift;

		private MovingAverageEx stdDev;


        public int Period7
		{
            get
            {
                return period;
            }
		}

        public int MaMethod
        {
            get
            {
                return maMethod;
            }
        }

        #region Constructors

        public StandardDeviation(int period, int maMethod, int maShift, PriceType priceType)
			: base(1)
		{
			this.period = period;
			this.maMethod = maMethod;
			this.priceType = priceType;
			// The inner average is always built with shift 0; the shift applies only to this
			// indicator's output line.
			stdDev = new MovingAverageEx(period, maMethod, 0, priceType);
			stdDev.Parent = Parent;
			stdDev.PriceData = PriceData;
			this.maShift = maShift;
			((VectorBase)lines[0]).Offset = this.maShift;
		}

		#endregion

		#region Properties

		public override string Name
		{
			get    { return "iStdDev"; }
			set {}
		}

		public override string Key
		{
			get { return base.Key + period + maMethod + priceType; }
		}

		public override ChartHost Parent
		{
			get { return base.Parent; }
			set
			{
				base.Parent  = value;
				stdDev.Parent = value;
			}
		}

		#endregion

		#region Methods (public)

		public override void Refresh(int count, bool newThread)
		{
			// The inner average is rebuilt on each refresh so its history is recomputed along with
			// this one. A new instance has no parent or price data until they are reassigned here.
			stdDev.Dispose();
			stdDev = new MovingAverageEx(period, maMethod, 0, priceType);
			stdDev.Parent = Parent;
			stdDev.PriceData = PriceData;
            base.Refresh(count, newThread);
		}

		public override void NextBar(bool callBound, bool isHistory)
		{
			// The inner average advances first, so it has a slot for the new bar.
			stdDev.NextBar(callBound, isHistory);
			base.NextBar(callBound, isHistory);
		}

		public override void OnQuote(ChartHost ci, bool callBound, bool callFromRefresh = false)
		{
			// Updated first so that GetValue(0) returns the average that includes the current
			// quote.
			stdDev.OnQuote(ci, callBound, false);

			if (barCount < period)
			{
				return;
			}

			double variance = 0.0;
			double ma = stdDev.GetValue(0);
			for (int i = 0; i < period; i++)
			{
				double price = GetPrice(priceType, i);
				variance += (price - ma) * (price - ma);
			}

			// For example, period 3 with prices 1, 2 and 3 and an average of 2 gives a variance
			// sum of 2 and a result of sqrt(2/3), about 0.816.
			SetLineValue(0, 0, Math.Sqrt(variance / period));
		}

		internal override IDoubleVector PriceData
		{
			get { return base.PriceData; }
			set
			{
				base.PriceData = value;
				stdDev.PriceData = value;
			}
		}

		public override void Dispose()
		{
			stdDev.Dispose();
			base.Dispose();
		}

		internal override void SetOffset(int offset)
		{
			stdDev.SetOffset(offset);
			base.SetOffset(offset);
		}

		#endregion
	}
}
