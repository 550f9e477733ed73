using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.commons.options;
using App.Pricing;
using PenSettings = ChartStyles.LineStyle;

namespace OptionCharts
{
	// The option trader's model; the bare name is also the namespace OptionTrader (OptionTrader/Ui).
	using OptionTrader = PricingLibrary.OptionTrader;

	/// <summary>
	/// The option analyzer's chart: the analysed positions' P/L (or a greek) by underlying price - the main curve, up
	/// to five extra lines, and the asset line for the type shown when it differs from the calculated one - over a
	/// grid, with the base price line, the mouse cross and its info window, and the probability range whose
	/// crosslines the user drags.
	/// </summary>
	public class OptionChart : PriceChart, IChartStyle
	{
		private const int LineCount = 5;

		private readonly List<OptionPricingModel> pricingModels;
		private readonly OptionTrader optionTrader;
		private readonly OptionChartController controller;
		private readonly InstrumentGraphSettingsConfigurator configurator;
		private readonly ChartAxis xAxis = new ChartAxis();
		private readonly CrossCursor crossCursor = new CrossCursor();
		private readonly OptionAnalyzerControl analyzerControl = new OptionAnalyzerControl();
		private readonly InfoWindow infoWindow = new InfoWindow();
		private readonly ChartLine plot = new ChartLine { ColorStyleWidth = new PenSettings(Color.RoyalBlue, 0, 2) };
		private readonly ChartLine assetPlot = new ChartLine { ColorStyleWidth = new PenSettings(Color.IndianRed, 0, 1) };
		private readonly List<ChartLine> lines = new List<ChartLine>();
		private bool showAssetPriceLine;
		private int draggedCrossline = -1;

		/// <param name="pricingModels">The pricing models the chart's data is computed by.</param>
		public OptionChart(List<OptionPricingModel> pricingModels, OptionTrader optionTrader)
		{
			this.pricingModels = pricingModels ?? new List<OptionPricingModel>();
			this.optionTrader = optionTrader;
			controller = new OptionChartController(this);
			Controller = controller;
			configurator = new InstrumentGraphSettingsConfigurator(this);
			for (int i = 0; i < LineCount; i++)
			{
				lines.Add(new ChartLine());
			}
			analyzerControl.Visible = false;
		}

		public ChartTypeModel ChartType { get; set; }

		/// <summary>The next calculation clears the shown part, so the chart fits the new data.</summary>
		public bool IsForceClear { get; set; }

		public App.Panels.ApplicationPanelBase OwnerPanel { get; set; }

		public List<OptionPricingModel> PricingModels
		{
			get { return pricingModels; }
		}

		public OptionTrader OptionTrader
		{
			get { return optionTrader; }
		}

		public bool IsAssetPriceLineShown
		{
			get { return showAssetPriceLine && assetPlot.Data != null; }
		}

		public ChartAxis GetXAxis()
		{
			return xAxis;
		}

		public CrossCursor GetCrossCursor()
		{
			return crossCursor;
		}

		public OptionAnalyzerControl GetAnalyzerControl()
		{
			return analyzerControl;
		}

		public ChartLine GetPlot()
		{
			return plot;
		}

		public ChartLine GetAssetPlot()
		{
			return assetPlot;
		}

		/// <summary>The five extra lines, by the analyzer's line index.</summary>
		public List<ChartLine> GetLines()
		{
			return lines;
		}

		public InstrumentGraphSettingsConfigurator GetInstrumentGraphSettingsConfigurator()
		{
			return configurator;
		}

		/// <summary>
		/// The series of a calculation (VolatilitySmileCalculator.BuildPositionSeries: zero line, value now, value at
		/// expiry, the five extra lines); the main curve is the value now, a line left empty is not drawn. Null for none.
		/// </summary>
		public void SetData(List<PlotSeries> data)
		{
			plot.Data = data != null ? data[1] : null;
			for (int i = 0; i < lines.Count; i++)
			{
				lines[i].Data = data != null && data[3 + i].Points.Count > 0 ? data[3 + i] : null;
			}
			RedrawState.NeedFullRedraw = true;
		}

		/// <summary>The asset line's data: the value now of the series (null for none).</summary>
		public void SetAssetData(List<PlotSeries> data)
		{
			assetPlot.Data = data != null ? data[1] : null;
			RedrawState.NeedFullRedraw = true;
		}

		public void ShowAssetPriceLine(bool show)
		{
			showAssetPriceLine = show;
			RedrawState.NeedFullRedraw = true;
		}

		/// <summary>
		/// The probabilities found for the range, shown beside its crosslines in percent (the first for the lower
		/// line, the second for the upper one; null shows none). May be called from a calculation thread.
		/// </summary>
		public void SetProbabilityLimits(double?[] limits)
		{
			for (int i = 0; i < 2; i++)
			{
				double? limit = limits != null && i < limits.Length ? limits[i] : null;
				analyzerControl.CursorInterval.Crosslines[i].AdditionalText = limit.HasValue ? (limit.Value * 100).ToString("F2") + "%" : string.Empty;
			}
			RedrawState.NeedFullRedraw = true;
		}

		public override XYModel GetDataBounds()
		{
			double minX = double.MaxValue, maxX = double.MinValue, minY = double.MaxValue, maxY = double.MinValue;
			foreach (ChartLine line in AllLines())
			{
				if (line.Data == null)
				{
					continue;
				}
				foreach (PlotPoint point in line.Data.Points)
				{
					double value = point.Y;
					if (double.IsNaN(value) || double.IsInfinity(value))
					{
						continue;
					}
					minX = Math.Min(minX, point.X);
					maxX = Math.Max(maxX, point.X);
					minY = Math.Min(minY, value);
					maxY = Math.Max(maxY, value);
				}
			}
			if (minX >= maxX)
			{
				return XYModel.NULL;
			}
			// The zero line stays in sight, and a tenth of the span is left free above and below.
			minY = Math.Min(minY, 0);
			maxY = Math.Max(maxY, 0);
			double margin = maxY > minY ? (maxY - minY) * 0.1 : 1;
			return new XYModel(minX, maxX, minY - margin, maxY + margin);
		}

		/// <summary>The chart's line pens, kept with the panel's settings.</summary>
		public ArrayList Properties
		{
			get
			{
				var result = new ArrayList();
				result.Add(new PropertyItem("OptionChart.Plot", plot.ColorStyleWidth, 187, "property.hidden"));
				result.Add(new PropertyItem("OptionChart.AssetPlot", assetPlot.ColorStyleWidth, 187, "property.hidden"));
				return result;
			}
		}

		public void callBack(ArrayList properties)
		{
			PropertyItem item = PropertyItem.Find(properties, "OptionChart.Plot");
			if (item != null && item.Value is PenSettings)
			{
				plot.ColorStyleWidth = (PenSettings)item.Value;
			}
			item = PropertyItem.Find(properties, "OptionChart.AssetPlot");
			if (item != null && item.Value is PenSettings)
			{
				assetPlot.ColorStyleWidth = (PenSettings)item.Value;
			}
			RedrawState.NeedFullRedraw = true;
		}

		/// <summary>The main and asset lines take the theme's analyzer P/L colours (where the theme has them).</summary>
		public override void ThemeChanged()
		{
			var colors = AppContext2.Instance.ThemeColors.Colors;
			if (!colors.OptionMasterAnalyzerPnLColor.IsEmpty)
			{
				plot.ColorStyleWidth = new PenSettings(colors.OptionMasterAnalyzerPnLColor, plot.ColorStyleWidth.dashStyle, plot.ColorStyleWidth.width);
			}
			if (!colors.OptionMasterAnalyzerIntrinsicPnLColor.IsEmpty)
			{
				assetPlot.ColorStyleWidth = new PenSettings(colors.OptionMasterAnalyzerIntrinsicPnLColor, assetPlot.ColorStyleWidth.dashStyle, assetPlot.ColorStyleWidth.width);
			}
			base.ThemeChanged();
		}

		protected override void DrawChart(Graphics gr, Rectangle plotArea)
		{
			Draw(xAxis, gr, plotArea);
			Draw(analyzerControl, gr, plotArea);
			if (showAssetPriceLine)
			{
				Draw(assetPlot, gr, plotArea);
			}
			foreach (ChartLine line in lines)
			{
				Draw(line, gr, plotArea);
			}
			Draw(plot, gr, plotArea);
			Draw(crossCursor, gr, plotArea);
			Draw(infoWindow, gr, plotArea);
		}

		private void Draw(ChartElement element, Graphics gr, Rectangle plotArea)
		{
			if (element.Visible)
			{
				element.Draw(gr, this, plotArea);
			}
		}

		private IEnumerable<ChartLine> AllLines()
		{
			yield return plot;
			foreach (ChartLine line in lines)
			{
				yield return line;
			}
			if (showAssetPriceLine)
			{
				yield return assetPlot;
			}
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			base.OnMouseDown(e);
			if (e.Button == MouseButtons.Left && analyzerControl.Visible && !View.IsEmpty)
			{
				draggedCrossline = analyzerControl.HitTest(this, e.X);
			}
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			crossCursor.Location = e.Location;
			if (draggedCrossline >= 0 && !View.IsEmpty)
			{
				analyzerControl.CursorInterval.Move(draggedCrossline, GetPrice(Math.Max(PlotArea.Left, Math.Min(PlotArea.Right, e.X))));
			}
			Cursor = draggedCrossline >= 0 || (analyzerControl.Visible && !View.IsEmpty && analyzerControl.HitTest(this, e.X) >= 0) ? Cursors.VSplit : Cursors.Default;
			RedrawState.NeedFullRedraw = true;
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			base.OnMouseUp(e);
			if (draggedCrossline >= 0)
			{
				draggedCrossline = -1;
				analyzerControl.RaiseRangePricesChanged();
			}
		}

		protected override void OnMouseLeave(EventArgs e)
		{
			base.OnMouseLeave(e);
			crossCursor.Location = null;
			RedrawState.NeedFullRedraw = true;
		}
	}
}
