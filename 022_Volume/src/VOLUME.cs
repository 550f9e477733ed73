/*
 * Draws each bar's volume as a histogram. Its marker is green, red or gray as volume rose, fell or
 * stayed equal against the previous bar. Volume comes from bar volume or ticks, BBO volume, or
 * trade size, depending on the series type.
 */
using System.Drawing;
using TradeApi;
using TradeApi.History;
using TradeApi.Indicators;
using Runtime.Script;

namespace Volume
{
	public class VOLUME : IndicatorBuilder
	{
		public VOLUME()
		{
			// Init credentials
			Credentials.ProjectName = "Volume";
			// Init Lines
			Lines.Set("Volume");
			Lines["Volume"].Color = Color.Green;
			Lines["Volume"].Width = 2;
			Lines["Volume"].Style = LineStyle.Histogram;
			SeparateWindow = true;
		}

		public override void Init()
		{
			ScriptShortName = "VOL";

		}

		public override void Update(TickStatus args)
		{
			int count = HistoryDataSeries.Count;

			double volume;
			double prevVolume;

			var barData = HistoryDataSeries as BarData;
			if (barData != null)
			{
				var volume1 = barData.GetVolume(0);
				// On the first bar the previous volume is taken as 0, so any positive volume there
				// is marked green.
				var volume2 = count > 1 ? barData.GetVolume(1) : 0;
				volume = !double.IsNaN(volume1) ? volume1 : barData.GetTicks(0);
				prevVolume = !double.IsNaN(volume2) ? volume2 : barData.GetTicks(1);
			}
			else
			{
				var bboData = HistoryDataSeries as BBOData;
				if (bboData != null)
				{
					volume = bboData.GetVolume(0);
					prevVolume = count > 1 ? bboData.GetVolume(1) : 0;
				}
				else
				{
					// A series that is neither bars nor BBO is read as trades, by size.
					var data = (TradeData)HistoryDataSeries;
					volume = data.GetSize(0);
					prevVolume = count > 1 ? data.GetSize(1) : 0;
				}
			}

			Lines["Volume"].SetValue(volume, 0);
			if (prevVolume < volume)
			{
				Lines["Volume"].Markers.Set(Color.Green, 0);
			}
			else if (prevVolume > volume)
			{
				Lines["Volume"].Markers.Set(Color.Red, 0);
			}
			else
			{
				Lines["Volume"].Markers.Set(Color.Gray, 0);
			}
		}
	}
}
