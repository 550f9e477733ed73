using Charting3;
using TradeHistory;
using com.TalnoNor.Trading.cash;

namespace Indicators
{
	public class Stochastic : IndicatorBase
	{
		private int kPeriod;
		private int dPeriod;
		private int slowing;
		private int maMode;
		private int priceField;

        private int from;
        private int from2;

		private VectorBase high;
		private VectorBase low;
		private VectorBase kTriger;

		
		public int KPeriod
		{
			get { return kPeriod; }
		}

		public int DPeriod
		{
			get { return dPeriod; }
		}

		public int Slowing
		{
			get { return slowing; }
		}

		public int MaMode
		{
			get { return maMode; }
		}


        public Stochastic(int kPeriod, int dPeriod, int slowing, int maMode, int priceField)
			: base(2)
		{
			high = new VectorBase();
			low = new VectorBase();
			kTriger = new VectorBase();

			this.kPeriod = kPeriod;
			this.dPeriod = dPeriod;
			this.slowing = slowing;
			this.maMode = maMode;
			this.priceField = priceField;

			// In mode 1, the signal starts on the same bar as %K; otherwise it waits dPeriod - 1
			// more bars. For example, kPeriod 5, slowing 3 and dPeriod 3 give from 8, and from2 is
			// 8 in mode 1 or 10 otherwise.
			if (maMode == 1)
			{
				from = this.kPeriod + this.slowing;
				from2 = this.kPeriod + this.slowing;
			}
			else
			{
				from = this.kPeriod + this.slowing;
				from2 = this.kPeriod + this.slowing + this.dPeriod - 1;
			}
		}


		public override string Name
		{
			get    { return "iSTO"; }
			set {}
		}

		public override string Key
		{
			get { return base.Key + KPeriod+DPeriod+Slowing +MaMode; }
		}

        public override void Refresh(int count, bool newThread)
        {
            high.Dispose();
            low.Dispose();
            kTriger.Dispose();

            // The buffers are recreated from Source, so a refresh rebuilds all three histories.
            high = ChartHost.CreateDataVector(Source);
            low = ChartHost.CreateDataVector(Source);
            kTriger = ChartHost.CreateDataVector(Source);

            base.Refresh(count, newThread);
        }

        public override void NextBar(bool callBound, bool isHistory)
        {
            // Each buffer gets a 0 slot for the new bar, so writes at barCount - 1 land on the
            // current bar.
            high.Add(0);
            low.Add(0);
            kTriger.Add(0);
            base.NextBar(callBound, isHistory);
        }

        public override void OnQuote(ChartHost ci, bool callBound, bool callFromRefresh = false)
		{
			if (barCount < kPeriod)
			{
				return;
			}

			double max = -1;
			double min = 0x989680;
			if (priceField == 0)
			{
				for (int i = 0; i < kPeriod; i++)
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
			}
			else
			{
				for (int j = 0; j < kPeriod; j++)
				{
					double price = GetPrice(PriceType.Close, j);
					if (price > max)
					{
						max = price;
					}

					if (price < min)
					{
						min = price;
					}
				}
			}
			// The current bar's slot is overwritten on every quote, so only the last quote of a
			// bar remains.
			kTriger[barCount - 1] = GetPrice(PriceType.Close, 0) - min;
			high[barCount - 1] = max - min;

			if (barCount > from)
			{
				double v1 = MovingAverageCalculator.CalculateSma(high, slowing, barCount - 1);
				double v2 = MovingAverageCalculator.CalculateSma(kTriger, slowing, barCount - 1);

				// A zero range gives 100. For example, with slowing 1, close 12, low 10 and high
				// 15, the result is 2 / 5 * 100 = 40.
				double d = v1 == 0 ? 100 : v2 / v1 * 100;
				SetLineValue(0, 0, d);

				// The low buffer holds the %K history that the signal line averages.
				low[low.Length - 1] = d;
			}

			if (barCount > from2)
			{
				double v = MovingAverageCalculator.CalculateByMode(MaMode, low, dPeriod, barCount - 1, from2);
				SetLineValue(1, 0, v);
			}
		}

		public override void Dispose()
		{
			high.Dispose();
			low.Dispose();
			kTriger.Dispose();
			base.Dispose();
		}

		internal override void SetOffset(int offset)
		{
            // The three buffers are cleared and given the offset as their skipped count only when
            // high is a FileBackedVector; the other two are used as the same type.
            FileBackedVector highS = high as FileBackedVector;
			FileBackedVector lowS = low as FileBackedVector;
			FileBackedVector kTrigerS = kTriger as FileBackedVector;

			if (highS != null)
			{
				highS.Clear();
				highS.SkippedCount = offset;
				lowS.Clear();
				lowS.SkippedCount = offset;
				kTrigerS.Clear();
				kTrigerS.SkippedCount = offset;
			}

			base.SetOffset(offset);
		}
	}
}
