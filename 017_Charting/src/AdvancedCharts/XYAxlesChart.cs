/*
 * Base chart with a horizontal axis, a vertical scale, axis title labels, a legend and a
 * crosshair, which share one ChartScaleSettings. The constructor builds these pieces, registers
 * them as shared renderers and assigns the series. The axis, point converter, crosshair and
 * y-scale owner come from virtual factories that subclasses override. The precision properties
 * turn a digit count into a number format and push it to both the crosshair and the axis labels.
 */
using System.Drawing;
using System.Windows.Forms;
using Charting;
using SeriesBase = Charting.ChartSeries;
using ChartScale = Charting.ICoordinateMapper;
using SeriesScale = Charting.SeriesPointsConverter;
using SeriesSource = Charting.SeriesScaler;

namespace AdvancedCharts;

[AdvancedControls.ComponentName("AdvancedXYAxlesChart")]
public partial class XYAxlesChart : AdvancedDiagramChart, ChartControl
{
	/// <summary>
	/// Null values and a missing label are ignored, so setting null never clears an existing title.
	/// </summary>
	public string BottomAxisTitle
	{
		set
		{
			if (value != null && advInfoLayer != null)
			{
				advInfoLayer.LabelText = value;
			}
		}
	}

	public string LeftAxisTitle
	{
		set
		{
			if (value != null && yInfoLayer != null)
			{
				yInfoLayer.LabelText = value;
			}
		}
	}

	/// <summary>
	/// Returns early when the value is unchanged, and numPrecision starts at 0, so assigning 0
	/// first leaves the formats as they are. Otherwise the crosshair X readout and the axis X
	/// labels get the same format.
	/// </summary>
	public int XPrecision
	{
		get
		{
			return numPrecision;
		}
		set
		{
			if (numPrecision == value)
			{
				return;
			}
			numPrecision = value;
			stringFormatNumPrecision = ChartStyles.NumberFormats.GetFormat(numPrecision, "");
			if (crosshair != null)
			{
				crosshair.XFormat = stringFormatNumPrecision;
			}
			if (advSettings != null)
			{
				advSettings.XLabelFormat = stringFormatNumPrecision;
			}
		}
	}

	public virtual int YPrecision
	{
		get
		{
			return yAxisPrecision;
		}
		set
		{
			if (yAxisPrecision == value)
			{
				return;
			}
			yAxisPrecision = value;
			yAxisPrecisionFormat = ChartStyles.NumberFormats.GetFormat(yAxisPrecision, "");
			if (crosshair != null)
			{
				crosshair.YFormat = yAxisPrecisionFormat;
			}
			if (advSettings != null)
			{
				advSettings.YLabelFormat = yAxisPrecisionFormat;
			}
		}
	}

	/// <summary>
	/// The virtual factories run here, inside the base constructor, so an override executes before
	/// the subclass constructor body and cannot rely on state that body sets. advSettings is
	/// created before TimeRendererFactory and the y-scale, because both take it.
	/// </summary>
	protected XYAxlesChart(ChartSeries series)
	{
		mainWindow.PointsConverter = PointsCoverterFactory(series);
		verticalPanel = new CountSpacingScaler();
		verticalPanel.UseInAutoscale = true;
		legendRenderer = new LegendRenderer();
		legendRenderer.Docking = DockStyle.Bottom;
		legendRenderer.Size = new Size(0, 30);
		legendRenderer.LegendItemSize = new Size(150, 9);
		legendRenderer.Orientation = LegendOrientation.Horizontal;
		advInfoLayer = new ChartTextLabel();
		advInfoLayer.Docking = DockStyle.Bottom;
		advInfoLayer.Size = new Size(0, 12);
		advInfoLayer.LabelAlignment = ContentAlignment.BottomRight;
		yInfoLayer = new ChartTextLabel();
		yInfoLayer.Docking = DockStyle.Left;
		yInfoLayer.Size = new Size(48, 0);
		yInfoLayer.LabelAlignment = ContentAlignment.MiddleLeft;
		advSettings = new ChartScaleSettings();
		advTimeRenderer = TimeRendererFactory(advSettings);
		advTimeRenderer.Docking = DockStyle.Bottom;
		advTimeRenderer.Size = new Size(0, 25);
		yScaleRenderer = new VerticalScaleRenderer(advSettings);
		yScaleRenderer.Docking = DockStyle.Left;
		yScaleRenderer.Size = new Size(25, 0);
		yScaleRenderer.Owner = ScalerFactory(series);
		windowsManager.SharedRenderers.Add(verticalPanel);
		windowsManager.SharedRenderers.Add(legendRenderer);
		windowsManager.SharedRenderers.Add(advInfoLayer);
		windowsManager.SharedRenderers.Add(advTimeRenderer);
		windowsManager.SharedRenderers.Add(yInfoLayer);
		windowsManager.SharedRenderers.Add(yScaleRenderer);
		AssignSeriesToAll(series);
	}

	/// <summary>
	/// The crosshair is created here, after the base windows exist, and attached to the main
	/// window's price renderers. It is null before this runs, and the precision setters check for
	/// that.
	/// </summary>
	protected override void InitWindows()
	{
		base.InitWindows();
		crosshair = CrossHairFactory(this);
		mainWindow.PriceRenderers.Add(crosshair);
	}

	protected virtual PriceScaleMarker CrossHairFactory(ChartControl chart)
	{
		return new PriceScaleMarker(chart);
	}

	protected virtual HorizontalScaleRenderer TimeRendererFactory(ChartScaleSettings settings)
	{
		return new StepPointAxis(settings);
	}

	protected virtual ChartScale PointsCoverterFactory(SeriesBase series)
	{
		return new SeriesScale(mainWindow, series);
	}

	protected virtual Scaler ScalerFactory(SeriesBase series)
	{
		return new SeriesSource(series);
	}

	public override void ThemeChanged()
	{
		base.ThemeChanged();
		if (advSettings != null)
		{
			advSettings.ThemeChanged();
		}
	}

	/// <summary>
	/// Both settings views return the same advSettings object, so any change made through either
	/// one affects a single shared instance.
	/// </summary>
	public ChartScaleSettings priceScaleRendererSettings => advSettings;

	public GridSettings timeScaleRendererSettings => advSettings;

	/// <summary>
	/// Flips both ignore flags together; calling it twice restores the original tracking.
	/// </summary>
	public void TrackCursorInvert()
	{
		if (crosshair != null)
		{
			crosshair.ignoreMouseX = !crosshair.ignoreMouseX;
			crosshair.ignoreMouseY = !crosshair.ignoreMouseY;
		}
	}

	public Rectangle TimeScaleRect => advTimeRenderer.Rectangle;

        #region Fields the code above uses

        protected internal ChartTextLabel advInfoLayer;
        protected internal ChartScaleSettings advSettings;
        protected internal HorizontalScaleRenderer advTimeRenderer;
        protected internal PriceScaleMarker crosshair;
        protected internal LegendRenderer legendRenderer;
        protected internal int numPrecision;
        protected internal string stringFormatNumPrecision;
        protected internal CountSpacingScaler verticalPanel;
        protected internal int yAxisPrecision;
        protected internal string yAxisPrecisionFormat;
        protected internal ChartTextLabel yInfoLayer;
        protected internal VerticalScaleRenderer yScaleRenderer;

        #endregion
    }
