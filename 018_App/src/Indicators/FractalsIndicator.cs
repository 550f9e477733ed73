namespace Indicators
{
	/// <summary>
	/// iFractals
	/// Accepts: no parameters
	/// </summary>
	public class FractalsIndicator : IndicatorBase
	{
		public FractalsIndicator()
			:base(2) { }

		public override string Name
		{
			get { return "iFractals"; }
			set { }
		}

		public override bool SeparateWindow
		{
			get { return false; }
		}

		public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false)
		{
			// Five bars cover the window from index 0 (newest) to index 4.
			if (this.Parent == null || this.barCount < 5)
				return;
			
			double val = this.GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 2);
			// The comparisons are strict, so a High equal to any neighbour's High leaves the slot
			// unmarked.
			if(val > this.GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 4) && 
				val > this.GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 3) && 
				val > this.GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 1) && 
				val > this.GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 0)
				)
					this.SetLineValue(0, 2, val);

			val = this.GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 2);
			if(val < this.GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 4) && 
				val < this.GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 3) && 
				val < this.GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 1) && 
				val < this.GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 0)
				)
				this.SetLineValue(1, 2, val);
		}
	}
}
