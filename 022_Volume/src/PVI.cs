/*
 * Computes a positive volume index bar by bar from its own previous value. The first bar seeds the
 * line with 1. On later bars the index moves by the percentage change of the chosen price only
 * when volume rose against the previous bar; otherwise it repeats the previous value.
 */
using System;
using Runtime.Script;
using TradeApi;
using TradeApi.History;
using TradeApi.Indicators;

namespace Volume
{
	public class PVI : IndicatorBuilder
	{
		[InputParameter(InputType.ComboList, "Sources prices for MA", 1)]
		[ComboboxItem("Close", PriceType.Close)]
		[ComboboxItem("Open", PriceType.Open)]
		[ComboboxItem("High", PriceType.High)]
		[ComboboxItem("Low", PriceType.Low)]
		[ComboboxItem("Typical", PriceType.Typical)]
		[ComboboxItem("Medium", PriceType.Medium)]
		[ComboboxItem("Weighted", PriceType.Weighted)]
		public PriceType SourcePrice = PriceType.Close;

		public PVI()
		{
			// Init credentials
			Credentials.ProjectName = "Positive Volume Index";
			// Init Line
			Lines.Set("PVI");
			SeparateWindow = true;
		}

		public override void Init()
		{
			ScriptShortName = "PVI";
			Lines[0].SetLineBegin(1);
		}

		public override void Update(TickStatus args)
		{
			if (HistoryDataSeries.Count == 1)
			{
				Lines["PVI"][0] = 1;
				return;
			}

			double volume = 0;
			double prevVolume = 0;

			var barData = HistoryDataSeries as BarData;
			if (barData != null)
			{
				var volume1 = barData.GetVolume(0);
				var volume2 = barData.GetVolume(1);
				// Bars without volume fall back to their tick count, so the comparison still works
				// where volume is NaN.
				volume = !double.IsNaN(volume1) ? volume1 : barData.GetTicks(0);
				prevVolume = !double.IsNaN(volume2) ? volume2 : barData.GetTicks(1);
			}
			else
				if (HistoryDataSeries is TradeApi.History.BBOData)
				{
				var data = (TradeApi.History.BBOData)HistoryDataSeries;
				volume = data.GetVolume(0);
				prevVolume = data.GetVolume(1);
			}
			else
			{
				// A series that is neither bar nor BBO data is cast to trade data and compared by
				// trade size.
				var data = (TradeApi.History.TradeData)HistoryDataSeries;
				volume = data.GetSize(0);
				prevVolume = data.GetSize(1);
			}

			double prevPVIValue = Lines["PVI"].GetValue(1);
			// Calculate PVI Value
			if (volume > prevVolume)
			{
				// Example: a previous PVI of 1.00 with price 102 against 100 gives 1.00 + 1.00 × 2
				// / 100 = 1.02.
				double price = HistoryDataSeries.GetValue(SourcePrice, 0);
				double prevPrice = HistoryDataSeries.GetValue(SourcePrice, 1);

				// PVIn = PVIn-1 + PVIn-1 * (Pricen - Pricen-1) / Pricen-1
				double pvi = prevPVIValue + prevPVIValue * (price - prevPrice) / prevPrice;
				Lines["PVI"].SetValue(pvi, 0);
			}
			else
			{
				// Flat or falling volume leaves the index unchanged.
				Lines["PVI"].SetValue(prevPVIValue, 0);
			}
		}
	}
}
