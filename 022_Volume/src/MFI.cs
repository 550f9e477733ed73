/*
 * Plots the platform's built-in money flow index in a separate window, with gray guide levels at
 * 80 and 20. Init builds the built-in from the chart series and period, and Update copies its
 * current value once enough bars exist.
 */
using System;
using System.Drawing;
using TradeApi;
using TradeApi.Indicators;
using Runtime.Script;

namespace Volume
{
	public class MFI : IndicatorBuilder
	{
		BuiltInIndicator mfi;

		[InputParameter(InputType.Integer, "MFI Period", 0)]
		[SimpleNumeric(1, 99999)]
		public int mfiPeriod = 14;

		public MFI()
		{
            Credentials.ProjectName = "Money Flow Index";
            Lines.Set("MFI");
			Thresholds.Set("Up");
			Thresholds["Up"].Color = Color.Gray;
			Thresholds["Up"].Level = 80;

			Thresholds.Set("Down");
			Thresholds["Down"].Color = Color.Gray;
			Thresholds["Down"].Level = 20;

            SeparateWindow = true;
		}

		public override void Init()
		{
			ScriptShortName = $"MFI({mfiPeriod})";
			mfi = IndicatorsManager.BuildIn.MFI(HistoryDataSeries, mfiPeriod);
		}

		public override void Update(TickStatus args)
		{
			// Needs one bar more than the period, so with the default 14 nothing is drawn until 15
			// bars are loaded.
			if (HistoryDataSeries.Count < (mfiPeriod+1))
			{
				return;
			}

			// Main MFI line to show appropriate MFI value
			Lines["MFI"].SetValue((double)mfi.GetValue(0, 0), 0);
		}
	}
}
