/*
 * Draws a cumulative series as a line on a fixed-step horizontal axis, with scale-type buttons and
 * a crosshair. The constructor sets label formats (two decimals on Y, none on X) and a fixed cell
 * width, then assigns the series. InitDrawingRenderers adds a bar line, a two-colour line and the
 * buttons, and button scale-type changes are re-raised as HorizontalScaleTypeChanged. A delayed
 * invoker schedules MarkChartDirty; while that call is pending, the no-data message is held back.
 */
using System;
using System.Drawing;
using App.ChartButtons;
using Charting;

namespace AdvancedCharts;

[AdvancedControls.ComponentName("AdvancedCumulativePLChart")]
public partial class CumulativePlChart : AdvancedSeriesChart
{
	public event Action<ScaleType> HorizontalScaleTypeChanged;

	/// <summary>
	/// Write-only. The title reaches the crosshair only when the crosshair is a
	/// PerformanceCrosshair; otherwise the value is dropped.
	/// </summary>
	public string Title
	{
		set
		{
			if (crosshair is PerformanceCrosshair performanceCrosshair)
			{
				performanceCrosshair.Title = value;
			}
		}
	}

	public CumulativePlChart(ChartSeries series)
		: base(series)
	{
		mainWindow.lastPriceAxisWidth = windowsContainer.sidebarScaleButton.ButtonsWidth;
		// Calls made through this invoker defer MarkChartDirty. DrawNoData checks IsPending, so
		// the placeholder is not drawn while that deferred call waits.
		timeRangeDebouncer = new UiHelpers.DelayedInvoker(this, MarkChartDirty);
		windowsContainer.sidebarScrollBar.Visible = (windowsContainer.sidebarScaleButton.Visible = true);
		autoscaleRenderer.UseInAutoscale = false;
		// One format string goes to both the crosshair's Y readout and the axis labels, so the two
		// agree. SetValueFormat later replaces both together.
		crosshair.YFormat = (rendererSettings.YLabelFormat = ChartStyles.NumberFormats.GetFormat(2, ""));
		crosshair.XFormat = ChartStyles.NumberFormats.GetFormat(0, "");
		MainWindow.CellSizeWidth = 4.0;
		timeRenderer.Size = new Size(timeRenderer.Size.Width, 18);
		windowsContainer.LayoutWindows();
		AssignSeries(series);
		Localize();
	}

	protected override void InitDrawingRenderers()
	{
		scaleButtons = new GroupingButtons(true);
		scaleButtons.ScaleTypeChanged += ScaleButtons_ScaleTypeChanged;
		mainWindow.Renderers.Add(new VisibleBarLineRenderer(2));
		mainWindow.Renderers.Add(new BiColorLineSeries(1));
		mainWindow.Renderers.Add(scaleButtons);
	}

	private void ScaleButtons_ScaleTypeChanged(object sender, ScaleType scaleType)
	{
		HorizontalScaleTypeChanged?.Invoke(scaleType);
	}

	protected override PriceScaleMarker AdvancedCrosshairFactory()
	{
		return new PerformanceCrosshair(this);
	}

	protected override HorizontalScaleRenderer TimeRendererFactory(ChartScaleSettings settings)
	{
		return new FixedStepAxis(settings);
	}

	protected override void DrawNoData(Graphics gr)
	{
		if (!timeRangeDebouncer.IsPending)
		{
			base.DrawNoData(gr);
		}
	}

	/// <summary>
	/// The base theme is applied first, then the bottom brush and the grid and scale colours are
	/// overridden. When rendererSettings is null, only BottomBrushColor changes.
	/// </summary>
	public override void ThemeChanged()
	{
		base.ThemeChanged();
		BottomBrushColor = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_CumulativePlChartBackColor;
		if (rendererSettings != null)
		{
			rendererSettings.GridColor = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_CumulativePlChartGridColor;
			rendererSettings.PriceScaleBackColor = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_CumulativePlChartScaleBackColor;
			rendererSettings.PriceScaleTextColor = ThemeManager.Instance.ActiveTheme.Colors.AccountPerformance_CumulativePlChartScaleTextColor;
		}
	}

	public void SetValueFormat(string format)
	{
		crosshair.YFormat = (rendererSettings.YLabelFormat = format);
	}

	public override void Localize()
	{
		base.Localize();
		lblNoData = Charting.Localization2.Translate("chart.NoData");
	}

        #region Fields

        protected internal string lblNoData;
        protected internal GroupingButtons scaleButtons;
        protected internal UiHelpers.DelayedInvoker timeRangeDebouncer;

        #endregion
    }
