/*
 * For each bar with nonzero volume, computes the bar's High minus Low divided by volume times the
 * instrument's point size, so a range of 0.005 with volume 100 and point size 0.0001 gives 0.5.
 * The point size is looked up once, when Parent is assigned. Bars with zero volume keep the 0 slot
 * that NextBar appended.
 */
using System;

namespace Indicators
{
	#region iBWMFI
	/// <summary>
	/// iBWMFI
	/// 
	/// Accepts
	///	
	/// </summary>
	public class BwMfiIndicator : IndicatorBase
	{
		private double pointSize;

		public BwMfiIndicator()
			: base(1) { }

		public override string Name
		{
			get { return "iBWMFI"; }
			set { }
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
				// The default is set before the lookup, so a missing catalog, a missing instrument
				// or a thrown exception still leaves a nonzero divisor.
				this.pointSize = 10E-6;
				try 
                {
					TradeHistory.DataCache2 dataCache = value.Quotes.GetVendorCatalog();
					IInstrument instrument = dataCache != null ? dataCache.Instruments.GetInstrument(value.InstrumentDescription) : null;
					if (instrument != null)
						this.pointSize = instrument.PointSize;
				}
				catch(Exception e) { 
				    com.TalnoNor.Trading.util.Utils.LogException(e);
				}
			}
		}

		public override void OnQuote(Charting3.ChartHost ci, bool callBound, bool callFromRefresh = false)
		{
			if (this.Parent == null)
				return;
			double vol = this.GetVolumeAt(0);
			if (vol == 0)
				return;
			double high = this.GetPrice(com.TalnoNor.Trading.cash.PriceType.High, 0);
			double low = this.GetPrice(com.TalnoNor.Trading.cash.PriceType.Low, 0);
			this.SetValue((high - low) / (vol * this.pointSize));
		}
	}
	#endregion
}
