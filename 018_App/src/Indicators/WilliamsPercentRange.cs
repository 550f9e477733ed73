/*
 * Computes Williams %R on one line. Over the last rPeriod bars it takes the highest high and
 * lowest low and writes -100 × (highest − close) / (highest − lowest), which runs from -100 at the
 * low to 0 at the high. Nothing is written without a chart host or with fewer than rPeriod bars.
 */
using Charting3;
using com.TalnoNor.Trading.cash;

namespace Indicators
{
	public class WilliamsPercentRange : IndicatorBase
	{
		private int rPeriod;

        
		public int Period8
		{
			get { return rPeriod; }
		}

        public WilliamsPercentRange(int rPeriod)
            : base(1)
        {
            this.rPeriod = rPeriod;
        }

		#region Properties

		public override string Name
		{
			get    { return "iWPR"; }
			set {}
		}
		
		public override string Key
		{
			get { return base.Key + Period8; }
		}

		#endregion

		public override void OnQuote(ChartHost ci, bool callBound, bool callFromRefresh = false)
		{
			if (Parent == null || barCount < Period8)
			{
				return;
			}

			double max = 0;
            double min = 10000000;
			for (int i = 0; i < Period8; i++)
			{
				double price = GetPrice(PriceType.High, i);
				if (price > max)
				{
					max = price;
				}
				
				price = GetPrice(PriceType.Low, i);
				if (price < min)
				{
					min = price;
				}
			}
			
			// A non-positive high or a zero range writes 0. For example, high 20, low 10 and close
			// 18 give -100 × 2 / 10 = -20.
			if (max > 0 && max-min>0)
			{
				SetValue(-100*(max-GetPrice(PriceType.Close, 0))/(max-min));
			} else SetValue(0);
		}
	}
}
