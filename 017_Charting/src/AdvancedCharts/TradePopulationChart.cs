/*
 * Draws one series as a pie with a legend panel to its right. CreateRenderers builds or replaces
 * the legend and the pie in the container, then assigns the series to them.
 * LayoutWindowsContainers then overrides their docked bounds so the width is split two to one.
 * Theme changes set the background and clear colour to the table back colour, and the ClearColor
 * setter passes that colour on to the pie's paint context.
 */
using System.Drawing;
using System.Windows.Forms;
using Charting;

namespace AdvancedCharts
{
	[TooltipTypes.Localize("AdvancedTradePopulationChart")]
	public partial class TradePopulationChart : AdvancedDiagramChart
	{
		public override Color ClearColor
		{
			set
			{
				base.ClearColor = value;
				// mainRenderer is null until CreateRenderers runs, so the colour is only forwarded
				// once the pie exists.
				if (mainRenderer != null)
				{
					mainRenderer.PaintContext.Color = value;
				}
			}
		}

		public TradePopulationChart(ChartSeries serie)
		{
			mainChart.Optimized = true;
			mainChart.ShowBorder = false;
			CreateRenderers(serie, true);
			Localize();
		}

		private void CreateRenderers(ChartSeries serie, bool addLegendRenderer)
		{
			// Any previous pie and legend are removed from the container first, so a repeated call
			// does not stack duplicates. With addLegendRenderer false, the old legend is removed
			// and not replaced.
			if (mainRenderer != null)
			{
				advancedChartContainer.Containers.Remove(mainRenderer);
			}
			if (legendRenderer != null)
			{
				advancedChartContainer.Containers.Remove(legendRenderer);
			}
			if (addLegendRenderer)
			{
				legendRenderer = new SeriesLegendPanel();
				legendRenderer.Docking = DockStyle.Right;
				legendRenderer.Size = new Size(100, 0);
				legendRenderer.ArrowSize = new Size(5, 12);
				advancedChartContainer.Containers.Add(legendRenderer);
			}
			mainRenderer = new PieSeriesRenderer();
			mainRenderer.Docking = DockStyle.Fill;
			advancedChartContainer.Containers.Add(mainRenderer);
			advancedChartContainer.LayoutWindows();
			AssignSeriesToAll(serie);
		}

		public override void LayoutWindowsContainers()
		{
			base.LayoutWindowsContainers();
			if (legendRenderer != null && mainRenderer != null)
			{
				// A worked case with the 24-pixel shift: a layout rectangle at (0,0) sized 300 by
				// 200 gives the pie (-24, 20, 200, 200) and the legend (176, 0, 124, 200). The
				// legend's left edge meets the pie's right edge.
				int num = 24;
				Rectangle rectangle = advancedChartContainer.LayoutRectangle;
				mainRenderer.Rectangle = new Rectangle(rectangle.X - num, rectangle.Y + 20, 2 * rectangle.Width / 3, rectangle.Height);
				legendRenderer.Rectangle = new Rectangle(rectangle.X + 2 * rectangle.Width / 3 - num, rectangle.Y, rectangle.Width / 3 + num, rectangle.Height);
			}
		}

		/// <summary>
		/// Left empty, so no placeholder text is drawn when there is no data.
		/// </summary>
		protected override void DrawNoData(Graphics gr)
		{
		}

		public override void Localize()
		{
			base.Localize();
			lblNoData = ChartStyles.Localizer.GetString("chart.NoData");
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			Color tableBackcolor = AppHost.AppContext2.GetCurrent().AppTheme.Colors.TableBackcolor;
			BackColor = (ClearColor = tableBackcolor);
		}

        #region Fields

        protected internal string lblNoData;
        protected internal SeriesLegendPanel legendRenderer;
        protected internal PieSeriesRenderer mainRenderer;

        #endregion
    }
}
