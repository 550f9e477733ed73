/*
 * Plots the platform's built-in on-balance volume in its own window. SourcePrice is read only in
 * Init, where the built-in is created over the chart series. Every Update then copies the
 * built-in's current value to the OBV line, with no warm-up check.
 */
using System.Drawing;
using TradeApi;
using TradeApi.History;
using TradeApi.Indicators;
using Runtime.Script;

namespace Volume
{
	public class OBV : IndicatorBuilder
	{
		[InputParameter(InputType.ComboList, "Sources prices for OBV", 1)]
		[ComboboxItem("Close", PriceType.Close)]
		[ComboboxItem("Open", PriceType.Open)]
		[ComboboxItem("High", PriceType.High)]
		[ComboboxItem("Low", PriceType.Low)]
		[ComboboxItem("Typical", PriceType.Typical)]
		[ComboboxItem("Medium", PriceType.Medium)]
		[ComboboxItem("Weighted", PriceType.Weighted)]
		public PriceType SourcePrice = PriceType.Close;

		BuiltInIndicator obv;

		public OBV()
		{
            // Init credentials
            Credentials.ProjectName = "On Balance Volume";
			// Init Lines
			Lines.Set("OBV");
			Lines["OBV"].Color = Color.DodgerBlue;

            SeparateWindow = true;
		}

		public override void Init()
		{
			ScriptShortName = "OBV";
			obv = IndicatorsManager.BuildIn.OBV(HistoryDataSeries, SourcePrice);
		}

		public override void Update(TickStatus args)
		{
			// Runs on each tick, so offset 0 follows the built-in as the current bar changes.
			Lines["OBV"].SetValue((double)obv.GetValue(0, 0), 0);
		}
	}
}
