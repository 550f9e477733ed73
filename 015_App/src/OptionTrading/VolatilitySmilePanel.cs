using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using AdvancedCharts;
using App.Pricing;
using Charting;
using ChartStyles;
using com.TalnoNor.Trading.util;
using Resources;
using Trading.Orders;

namespace OptionTrading
{
	using OptionTrader = PricingLibrary.OptionTrader;
	using ViewMode = App.Pricing.ViewMode;

	/// <summary>
	/// The option trader's "Volatility smile" tab: the smile chart (VolatilitySmileChart) of the nearest
	/// expiration that has not passed, one line for the calls and one for the puts, against the strikes.
	/// The volatilities are the smile calculator's (VolatilitySmileCalculator), solved from the middle of
	/// each option's bid and ask with the underlying's price and the trader's risk-free rate. Which sides
	/// are drawn is saved with the panel.
	/// </summary>
	public class VolatilitySmilePanel : UserControl
	{
		private const string ShowCallsKey = "OptionsTrader.VolatilitySmile.ShowCalls";

		private const string ShowPutsKey = "OptionsTrader.VolatilitySmile.ShowPuts";

		private readonly OptionTrader optionTrader;

		private readonly VolatilitySmileChart chart;

		private bool showCalls = true;

		private bool showPuts = true;

		private Color callColor = Color.SeaGreen;

		private Color putColor = Color.IndianRed;

		public VolatilitySmilePanel(OptionTrader optionTrader)
		{
			this.optionTrader = optionTrader;
			chart = new VolatilitySmileChart(new List<ChartSeries>(), VolatilitySmileUnderlierPriceType.StrikePrices);
			// The strikes along the horizontal scale.
			chart.XPrecision = 2;
			chart.Dock = DockStyle.Fill;
			Controls.Add(chart);
			if (optionTrader != null)
			{
				optionTrader.ParametersChanged += OnParametersChanged;
			}
			ApplyTheme();
			ApplyLocalization();
		}

		/// <summary>The sides drawn, saved with the option trader panel.</summary>
		public ArrayList SettingsProperties
		{
			get
			{
				ArrayList list = new ArrayList();
				list.Add(new PropertyItem(ShowCallsKey, showCalls, 4, "property.hidden"));
				list.Add(new PropertyItem(ShowPutsKey, showPuts, 4, "property.hidden"));
				return list;
			}
		}

		/// <summary>Restores the sides <see cref="SettingsProperties"/> saved; a missing value keeps the current one.</summary>
		public void ApplyProperties(ArrayList properties)
		{
			if (properties == null)
			{
				return;
			}
			PropertyItem item = PropertyItem.Find(properties, ShowCallsKey);
			if (item != null && item.Value is bool calls)
			{
				showCalls = calls;
			}
			item = PropertyItem.Find(properties, ShowPutsKey);
			if (item != null && item.Value is bool puts)
			{
				showPuts = puts;
			}
			Recalculate();
		}

		/// <summary>Solves the volatilities again from the last quotes and hands the smiles to the chart.</summary>
		public void Recalculate()
		{
			List<ChartSeries> series = new List<ChartSeries>();
			List<LineStyle> styles = new List<LineStyle>();
			double basePrice = 0.0;
			CachedInstrument option = optionTrader?.GetCurrentInstrument() as CachedInstrument;
			IInstrument underlier = optionTrader?.GetUnderlier();
			if (option != null && underlier != null)
			{
				try
				{
					DateTime today = Utils.ServerTime.Date;
					OrderTypes.ExpiryDate nearest = option.GetAllExpDates()?.Where(d => d.Date.Date >= today).OrderBy(d => d.Date).FirstOrDefault();
					if (nearest != null)
					{
						basePrice = VolatilitySmileCalculator.GetUnderlierPrice(underlier);
						if (showCalls)
						{
							AddSmile(series, styles, option, nearest, basePrice, ViewMode.Call, callColor);
						}
						if (showPuts)
						{
							AddSmile(series, styles, option, nearest, basePrice, ViewMode.Put, putColor);
						}
					}
				}
				catch (Exception)
				{
					// A chain still loading gives no smile this time; the next recalculation retries.
					series.Clear();
					styles.Clear();
				}
			}
			chart.UpdateSmileSeries(series, styles, basePrice, null);
			chart.RenderTimer.NeedRedraw = true;
		}

		/// <summary>
		/// The smile of one side of the expiration. The chain's instrument is both the calculator's forward and its
		/// option series (it holds the strikes in either selection mode); the price is the tradable underlying's.
		/// </summary>
		private void AddSmile(List<ChartSeries> series, List<LineStyle> styles, CachedInstrument option, OrderTypes.ExpiryDate expiration, double basePrice, ViewMode side, Color color)
		{
			PlotSeries smile = VolatilitySmileCalculator.BuildExpirySmile(option, option, expiration, OrderTypes.TimeFrame.middle, basePrice, side, VolatilitySmileUnderlierPriceType.StrikePrices, null, optionTrader.RiskFreeRate);
			SeriesCollection points = new SeriesCollection();
			points.Series.Add(new Series(string.Empty, color));
			points.Series.Add(new Series(string.Empty, color));
			foreach (PlotPoint point in smile.Points)
			{
				points[0].Values.Add(point.X);
				points[1].Values.Add(point.Y);
			}
			series.Add(points);
			styles.Add(new LineStyle(color, 0, 2));
		}

		public void ApplyTheme()
		{
			var colors = AppContext2.Instance.ThemeColors.Colors;
			BackColor = colors.Window_BackgroundColor;
			callColor = colors.QuickTable_Side_BuyColor;
			putColor = colors.QuickTable_Side_SellColor;
			chart.ThemeChanged();
		}

		public void ApplyLocalization()
		{
			chart.Localize();
		}

		private void OnParametersChanged()
		{
			if (IsDisposed)
			{
				return;
			}
			if (InvokeRequired)
			{
				BeginInvoke((Action)Recalculate);
				return;
			}
			Recalculate();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && optionTrader != null)
			{
				optionTrader.ParametersChanged -= OnParametersChanged;
			}
			base.Dispose(disposing);
		}
	}
}
