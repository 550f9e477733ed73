/*
 * Builds one window manager that holds a single main window, wires in the scale renderers, scroll
 * bar, zoom buttons, crosshair and text labels, and then gives one price series to every renderer.
 * Scrolling is held in the main window's LastBar. CheckAndSeti1 clamps a requested last-bar index
 * to the series and the visible bar count, and either applies it at once or parks it in
 * PendingLastBar, which DrawBitmap applies before the base draw. A left-button drag inside a
 * window turns horizontal pixel movement into a bar count and feeds it to CheckAndSeti1, and mouse
 * up ends the drag.
 */
using System;
using System.Linq;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using TooltipTypes;
using AppHost;
using com.TalnoNor.Trading.controls;
using TypeName = AdvancedControls.ComponentNameAttribute;
using PriceSeries = Charting.ChartSeries;
using PointsConverter = Charting.ICoordinateMapper;
using ChartPointsConverter = Charting.SeriesPointsConverter;
using PriceConverter = Charting.IdentityCoordinateConverter;
using CursorState = Charting.DragState;


namespace Charting
{
	//base series chart class
	[TypeName("AdvancedSeriesChart")]
	public partial class AdvancedSeriesChart : AdvancedChartBase, ChartControl, ChartPanel
	{
		//abstract part
		public override bool HasCorrectData
		{
			get
			{
				// True only when a series is assigned and holds at least one bar.
				return this.chartSeries != null && this.chartSeries.Count > 0;
			}
		}


		public int BarIndex
		{
			get
			{
				// Returns the main window's bar spacing truncated to an int; the setter treats the
				// value as a zoom scale.
				return (int)this.mainWindow.BarSpacing;
			}//Barspacing 
			set
			{
				this.mainWindow.SetZoomScale(value);
				// Zooming changes how many bars fit, so the last bar is requested again as the
				// final index (0 with no series) and clamped.
				this.CheckAndSeti1(this.chartSeries != null ? this.chartSeries.Count - 1 : 0, false);
			}
		}

		public ChartWindow MainWindow
		{
			get
			{
				return this.mainWindow;
			}
		}

		public ChartWindowManager WindowsContainer
		{
			get
			{
				return this.windowsContainer;
			}
		}

		public string BottomScaleText
		{
			set
			{
				// A null value or a missing label is ignored, so the old text stays.
				if (value == null || this.bottomScale == null)
				{
					return;
				}

				this.bottomScale.LabelText = value;
			}
		}

		public string LeftScaleText
		{
			set
			{
				if (value == null || this.leftScale == null)
				{
					return;
				}

				this.leftScale.LabelText = value;
			}
		}

		public Color BottomBrushColor
		{
			set
			{
				// Any exception from the brush is discarded, so this setter does not throw.
				try
				{
					this.bottomBrush.Color = value;
				}
				catch
				{ }
			}
		}

		protected ChartSeries CurrentSeries
		{
			get
			{
				return this.chartSeries;
			}
		}

		/// <summary>
		/// Stores the series, then passes it to the shared renderers, main-window renderers, docked
		/// elements and price renderers, in that order. Each renderer goes through the recursive
		/// overload, so nested groups get the series as well.
		/// </summary>
		public void AssignSeries(ChartSeries serie)
		{
			this.chartSeries = serie;

			foreach (ChartIndicatorBase renderer in this.windowsContainer.SharedRenderers)
			{
				this.AssignSeries(renderer, serie);
			}

			foreach (ChartIndicatorBase renderer in this.mainWindow.Renderers)
			{
				this.AssignSeries(renderer, serie);
			}

			foreach (ChartIndicatorBase renderer in this.mainWindow.dockedElements)
			{
				this.AssignSeries(renderer, serie);
			}

			foreach (ChartIndicatorBase renderer in this.mainWindow.PriceRenderers)
			{
				this.AssignSeries(renderer, serie);
			}
		}

		public void AssignSeries(ChartIndicatorBase renderer, ChartSeries serie)
		{
			renderer.Series = serie;
			// Groups recurse into their Elements, so the series reaches children at any depth.
			ChartElementGroup container = renderer as ChartElementGroup;
			if (container != null)
			{
				foreach (ChartIndicatorBase subrenderer in container.Elements)
				{
					this.AssignSeries(subrenderer, serie);
				}
			}
		}

		//constructor
		protected AdvancedSeriesChart(ChartSeries series)
		{
            // Order matters here: InitWindows creates mainWindow and windowsContainer, and every
            // later step uses them. The brush is created first because DrawBitmap and ThemeChanged
            // read it.
            this.bottomBrush = new SolidBrush(ThemeManager.Instance.ActiveTheme.Colors.Chart_SolidPriceColor);

			this.InitWindows();

			// Replaces the identity converter set in InitWindows with a converter built for this
			// series.
			this.mainWindow.PointsConverter = this.PointsCoverterFactory(series);

			this.autoscaleRenderer = new CountSpacingScaler();
			this.autoscaleRenderer.UseInAutoscale = true;

			// One settings object serves both scale renderers and is returned by both
			// priceScaleRendererSettings and timeScaleRendererSettings.
			this.rendererSettings = new ChartScaleSettings();
			this.timeRenderer = this.TimeRendererFactory(this.rendererSettings);
			this.timeRenderer.Docking = DockStyle.Bottom;
			this.timeRenderer.Size = new Size(0, 25);
			this.priceRenderer = new VerticalScaleRenderer(this.rendererSettings);
			this.priceRenderer.Docking = DockStyle.Left;
			this.priceRenderer.Size = new Size(25, 0);

			this.priceRenderer.Owner = this.ScalerFactory(series);

			// These are added after the scroll bar and zoom buttons, which InitWindows registered
			// earlier.
			this.windowsContainer.SharedRenderers.Add(this.autoscaleRenderer);
			this.windowsContainer.SharedRenderers.Add(this.timeRenderer);
			this.windowsContainer.SharedRenderers.Add(this.priceRenderer);

			// Subclass hook; it runs after the shared renderers are registered but before the
			// labels exist and before the series is assigned.
			this.InitDrawingRenderers();

			this.bottomScale = new ChartTextLabel();
			this.bottomScale.Docking = DockStyle.Bottom;
			this.bottomScale.Size = new Size(0, 12);
			this.bottomScale.LabelAlignment = ContentAlignment.TopRight;
			this.bottomScale.IsSelectable = false;

			this.leftScale = new ChartTextLabel();
			this.leftScale.Docking = DockStyle.Left;
			this.leftScale.Size = new Size(48, 0);
			this.leftScale.LabelAlignment = ContentAlignment.TopLeft;
			this.leftScale.IsMovable = false;
			this.leftScale.IsSelectable = false;


			this.mainWindow.dockedElements.Add(this.leftScale);
			this.mainWindow.dockedElements.Add(this.bottomScale);


			// The series is assigned last, so the labels and the crosshair added above receive it
			// too.
			this.AssignSeries(series);
		}

		protected virtual void InitWindows()
		{
			this.windowsContainer = new SidebarChartWindowManager();
			// Placeholder size; LayoutWindowsContainers later sets the width and height to the
			// chart size.
			this.windowsContainer.LayoutRect = new Rectangle(0, 0, 100, 100);
			this.windowsContainers.Add(this.windowsContainer);

			this.mainWindow = this.AdvancedChartWindowFactory(null, null);
			this.mainWindow.topOffset = 0;

			// Temporary identity converter until the constructor installs the series converter.
			this.mainWindow.PointsConverter = new PriceConverter();

			this.windowsContainer.MainWindow = this.mainWindow;
			this.windowsContainer.Windows.Add(this.mainWindow);

			this.chartHandler = new ChartInputHandler(this);
			this.windowsContainer.sidebarScaleButton = new ZoomButtonsRenderer(this.chartHandler);
			this.windowsContainer.sidebarScaleButton.Visible = true;
			this.windowsContainer.sidebarScaleButton.ShowArrows = false;

			this.windowsContainer.sidebarScrollBar = this.AdvancedChartScrollerRendererFactory(this);
			this.windowsContainer.sidebarScrollBar.Visible = true;

			this.windowsContainer.SharedRenderers.Add(this.windowsContainer.sidebarScrollBar);
			this.windowsContainer.SharedRenderers.Add(this.windowsContainer.sidebarScaleButton);

			// Lays out the windows only after the scroll bar and zoom buttons are attached.
			this.windowsContainer.LayoutWindows();


			this.crosshair = this.AdvancedCrosshairFactory();

			// Adding the crosshair to PriceRenderers lets AssignSeries reach it.
			this.mainWindow.PriceRenderers.Add(this.crosshair);

		}

		protected virtual void InitDrawingRenderers()
		{
		}

		protected virtual PriceScaleMarker AdvancedCrosshairFactory()
		{
			return new PriceScaleMarker(this);
		}

		/// <summary>
		/// The window is created with a null price-scale renderer, a null tool manager and a null
		/// third argument.
		/// </summary>
		protected virtual ChartWindow AdvancedChartWindowFactory(PriceScaleRenderer2 priceScaleRenderer, ChartToolManager toolsRenderer)
		{
			return new ChartWindow(priceScaleRenderer, toolsRenderer, null);
		}

		protected virtual ChartScrollBar AdvancedChartScrollerRendererFactory(ChartControl chart)
		{
			return new ChartScrollBar(chart);
		}

		protected virtual HorizontalScaleRenderer TimeRendererFactory(ChartScaleSettings settings)
		{
			return new StepPointAxis(settings);
		}

		protected virtual PointsConverter PointsCoverterFactory(PriceSeries series)
		{
			return new ChartPointsConverter(this.mainWindow, series);
		}

		protected virtual Scaler ScalerFactory(PriceSeries series)
		{
			return new SeriesScaler(series);
		}

		/// <summary>
		/// Clamps LastBar before painting. For example, with 200 bars and 50 visible, a LastBar of
		/// 10 is raised to 50 so the window stays full, and a LastBar of 250 is lowered to 199.
		/// </summary>
		public override void DrawBitmap(Graphics gr)
		{
			if (this.chartSeries != null)
			{
				if (this.mainWindow.LastBar < this.mainWindow.VisibleBarCount && this.chartSeries.Count - 1 > this.mainWindow.VisibleBarCount)
				{
					this.mainWindow.LastBar = (int)this.mainWindow.VisibleBarCount;
				}

				if (this.mainWindow.LastBar > this.chartSeries.Count - 1)
				{
					this.mainWindow.LastBar = this.chartSeries.Count - 1;
				}
			}

			// The container area is filled with the bottom brush before the base draws over it.
			gr.FillRectangle(this.bottomBrush, this.windowsContainer.Bounds);

			// A value deferred by scrolling is applied once and then cleared; CheckAndSeti1 has
			// already clamped it.
			if (this.mainWindow.PendingLastBar.HasValue)
			{
				this.mainWindow.LastBar = this.mainWindow.PendingLastBar.Value;
				this.mainWindow.PendingLastBar = null;
			}

			base.DrawBitmap(gr);
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();

			try
			{
				this.bottomBrush.Color = ThemeManager.Instance.ActiveTheme.Colors.Chart_SolidPriceColor;
			}
			catch
			{ }

			if (this.rendererSettings != null)
			{
				this.rendererSettings.ThemeChanged();
			}
		}

		public override void LayoutWindowsContainers()
		{
			// Sizes the layout rectangle to the chart before the base lays out the containers.
			this.windowsContainer.LayoutRect.Width = this.chartWidth;
			this.windowsContainer.LayoutRect.Height = this.chartHeight;

			base.LayoutWindowsContainers();
		}

		public override void UpdateCursor(ChartHitMouseEventArgs e = null)
		{

		}

		/// <summary>
		/// Clamps newI1 in order. Example with 200 bars and 50 visible: 300 becomes 199, 20 becomes
		/// 50, and 120 stays 120. With only 30 bars (29 is below 50), any request becomes 29. It
		/// returns true only when the result differs from the current LastBar.
		/// </summary>
		public virtual bool CheckAndSeti1(double newI1, bool allowChangeBarsToRight = false, ChartWindow window = null, ChartSeries series = null, bool allowAddNewBars = false, bool isScrolling = false)
		{
			ChartSeries sr = this.chartSeries;

			if (sr == null || sr.Count < 0)
			{
				return false;
			}

			if (newI1 > sr.Count - 1)
			{
				newI1 = sr.Count - 1;
			}

			if (newI1 < this.mainWindow.VisibleBarCount && sr.Count - 1 > this.mainWindow.VisibleBarCount)
			{
				newI1 = (int)this.mainWindow.VisibleBarCount;
			}

			// When the whole series fits in the window, the view always ends at the last bar.
			if (sr.Count - 1 < this.mainWindow.VisibleBarCount)
			{
				newI1 = sr.Count - 1;
			}

			if (newI1 > sr.Count - 1)
			{
				newI1 = sr.Count - 1;
			}

			if (this.mainWindow.LastBar != newI1)
			{
				// StickToEnd is set only when the new last bar is the final index.
				this.mainWindow.StickToEnd = newI1 == sr.Count - 1;

				// While scrolling, the change waits in PendingLastBar until the next DrawBitmap.
				if (isScrolling)
				{
					this.mainWindow.PendingLastBar = (int)newI1;
				}
				else
				{
					this.mainWindow.LastBar = (int)newI1;
				}

				return true;
			}

			return false;
		}
		public int BarsToRight
		{
			get
			{
				return 0;
			}
		}

		public void ZoomToRectangle(Rectangle rect, Point startPoint)
		{
		}

		public ChartScaleSettings priceScaleRendererSettings
		{
			get
			{
				return this.rendererSettings;
			}
		}

		public GridSettings timeScaleRendererSettings
		{
			get
			{
				// The same settings object is returned as GridSettings.
				return this.rendererSettings;
			}
		}


		public void TrackCursorInvert()
		{

		}

		public Rectangle TimeScaleRect
		{
			get
			{
				return this.timeRenderer.Rectangle;
			}
		}

		public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
		{
			bool res = false;

			// Every move event is stored, whether or not a drag is running.
			this.lastMouseEvent = e;

			if (this.dragState == CursorState.Dragging)
			{
				// The offset is measured from the press point, not from the previous move, so each
				// step is computed from the drag's start.
				double dx = e.Location.X - this.dragStartPoint.X;

				// Pixels divided by pixels per bar gives bars moved. Example: width 500 with 50
				// visible bars is 10 px per bar, so a drag of +30 px is 3 bars.
				double bars = dx / (this.mainWindow.ClientRectangle.Width / this.mainWindow.VisibleBarCount);

				// Dragging right subtracts bars and shows earlier data; with a start index of 150,
				// a 3-bar drag requests 147.
				this.CheckAndSeti1((int)Math.Round(this.dragStartIndex - bars), true);

				this.UpdateCursor(e);
				res = true;

				e.Handled = true;
			}
			else
			{
				res = base.ProcessMouseMove(e);
			}

			return res;
		}

		public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
		{
			// The press point is recorded on every press, even when the base handles the event.
			this.dragStartPoint = e.Location;

			bool res = base.ProcessMouseDown(e);

			if (!res)
			{
				// Uses the window under the cursor, or the main window when there is none. A drag
				// starts only when the base left the press unhandled, the left button is down, and
				// the press is inside that window's client area.
				ChartWindow window = e.CursorInObject != null ? e.CursorInObject : this.mainWindow;

				if (e.Button == MouseButtons.Left)
				{
					if (window.ClientRectangle.Contains(e.Location))
					{
						// The start index always comes from the main window's LastBar.
						this.dragStartIndex = this.mainWindow.LastBar;
						this.dragState = CursorState.Dragging;
						res = true;
					}

				}
			}

			return res;
		}

		public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
		{
			bool res = base.ProcessMouseUp(e);


			// Any mouse up ends the drag, whatever the base returns.
			this.dragState = CursorState.None;
			this.MarkChartDirty();

			return res;
		}

        #region Fields the code above uses

        protected internal CountSpacingScaler autoscaleRenderer;
        protected internal SolidBrush bottomBrush;
        protected internal ChartTextLabel bottomScale;
        protected internal ChartInputHandler chartHandler;
        protected internal ChartSeries chartSeries;
        protected internal PriceScaleMarker crosshair;
        protected internal Point dragStartPoint;
        protected internal ChartHitMouseEventArgs lastMouseEvent;
        protected internal ChartTextLabel leftScale;
        protected internal ChartWindow mainWindow;
        protected internal VerticalScaleRenderer priceRenderer;
        protected internal ChartScaleSettings rendererSettings;
        protected internal HorizontalScaleRenderer timeRenderer;
        protected internal SidebarChartWindowManager windowsContainer;
        /// <summary>
        /// dragState and dragStartIndex hold a drag from ProcessMouseDown through ProcessMouseUp.
        /// </summary>
        protected internal CursorState dragState;
        protected internal int dragStartIndex;

        #endregion
    }
}
