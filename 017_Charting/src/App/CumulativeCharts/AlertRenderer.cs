/*
 * Draws a rounded bell button at the right edge of a crosshair chart window, following the cursor,
 * and opens a visual-trading alert panel for the hovered price when the button is clicked. A
 * second class draws another chart window inside the current one, matching its x range.
 * ProcessMouseMove computes the button rectangles and the hovered price and stores them in fields.
 * Draw, ProcessMouseDown, GetTooltip and GetCursor then read those fields, and mouse-leave or
 * leaving the right strip clears them. ThemeChanged loads the brushes and bell bitmap that Draw
 * uses, so it must run before the first Draw.
 */
using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using Charting;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;
using LorbeVik.Cache.Instruments;
// The chart's history mapping (HistoryMapper) is the chart's own.
using HistoryServices = global::Charting;

namespace App.CumulativeCharts
{
	#region NEW ALERT
	internal partial class NewAlertRenderer : ChartIndicatorBase, IChartElement2
	{
		/// <summary> Проверка: нет графика или нет цены для визуальной торговли </summary>
		private bool IsRendererInited => advancedChart == null || double.IsNaN(InstrumentAlert.GetPriceByHistoryType(HistoryServices.HistoryMapper.GetHistoryType(advancedChart.HistoryType, advancedChart.CurrentInstrument), advancedChart.CurrentInstrument, advancedChart.CurrentAccount));

		/// <summary>
		/// Visible only when the base flag, the chart's price indicator and the visual-trading
		/// panel service all allow it, the instrument is not a FIXING type, and the Account setter
		/// has confirmed the account. accessAccountCheck starts false, so the renderer stays hidden
		/// until Account is set.
		/// </summary>
		public override bool Visible
		{
			get
			{
				if (!base.Visible)
					return false;
				if (!advancedChart.priceIndicatorParams.Visible)
					return false;
				if (!AlertServices.AlertPanelService.GetInstance().IsVisualTradingVisible())
					return false;
				IInstrument instrument = advancedChart.CurrentInstrument;
				if (instrument != null && instrument.InstrType == InstrumentTypeEnum.FIXING)
					return false;
				return accessAccountCheck;
			}
			set
			{
				// Only the base flag changes; the getter still applies every other check.
				base.Visible = value;
			}
		}

		public Account Account
		{
			get { return visibleForAccount; }
			set
			{
				visibleForAccount = value;
				// Recomputed on every assignment: a null account, or one missing from the current
				// user's accounts, hides the renderer through Visible.
				accessAccountCheck = visibleForAccount != null && UserSession.Current.GetCurrentUser().Accounts.Contains(visibleForAccount);
			}
		}

		public NewAlertRenderer(AdvancedChartControl advancedChart)
		{
			addNewAlertRect = Rectangle.Empty;
			addNewAlertIconRect = Rectangle.Empty;
			// NaN means there is no hovered price, and GetTooltip shows the no-price text while it
			// stays NaN.
			hoverPlotValue = double.NaN;
			userProperties = new AlertSettings.AlertSettingsBase();
			this.advancedChart = advancedChart;
		}

		public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
		{
			// Nothing is drawn until ProcessMouseMove sets visibleCross, so the button shows only
			// while the cursor is in the right-edge strip.
			if (window == null || !Visible || !visibleCross || !window.DrawCrossHair)
				return;

			// Disabled brush when there is no chart or no current price, hover brush while the
			// cursor is on the button, normal brush otherwise.
			Brush brush = IsRendererInited ? crossROBrush : isMouseOver ? crossOverBrush : crossHistoryBrush;
			AppHost.AppContext2.DrawRoundedRectangle(gr, addNewAlertRect, 7, null, brush, Color.Empty, null, false, null, null, AppHost.TextAnchor.None, Point.Empty, 0, 0);
			gr.DrawImage(addNewAlertIconBmp, addNewAlertIconRect);
		}

		public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
		{
			if (!Visible || e?.CursorInObject == null || !isMouseOver || advancedChart.CurrentInstrument == null || !e.CursorInObject.DrawCrossHair)
				return base.ProcessMouseDown(e);

			// The same history type selects both the current price used for the comparison and the
			// alert type handed to the panel.
			int visualTradingType = HistoryServices.HistoryMapper.GetHistoryType(advancedChart.HistoryType, advancedChart.CurrentInstrument);
			AlertCondition? condition = InstrumentAlert.GetConditionByCurrentPriceAndAlertPrice
				(
					InstrumentAlert.GetPriceByHistoryType(visualTradingType, advancedChart.CurrentInstrument, advancedChart.CurrentAccount), 
					hoverPlotValue
				);

			// A null condition means no alert can be built, so the click is reported unhandled
			// without calling the base handler.
			if (condition != null)
			{
				AlertType visualAlertType = InstrumentAlert.GetAlertTypeByHistoryType(visualTradingType);
				// The hovered price becomes the alert price, and the renderer's user settings are
				// passed along with it.
				AlertServices.AlertPanelService.GetInstance().CreateVisualTradingPanel(advancedChart.CurrentInstrument.InstrumentDescription, advancedChart.CurrentAccount, userProperties, hoverPlotValue, visualAlertType, condition.Value);
				return true;
			}
			return false;
		}

		public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
		{
			// The base mouse-move handler takes the move when the renderer does not apply.
			if (!Visible || (e?.CursorInObject == null || !e.CursorInObject.DrawCrossHair))
				return base.ProcessMouseMove(e);

			Rectangle rect = e.CursorInObject.ClientRectangle;
			const double width = 16;
			double rightOffset = width + 1;
			// The hit strip is 17 px plus the border wide at the window's right edge. E.g. X=0,
			// Width=500 and border 2 give a strip starting at x=483 that is 19 px wide, over the
			// full height.
			int xAddNewAlert = rect.X + rect.Width - (int)rightOffset;
			var addAlertToolTipRect = new Rectangle(xAddNewAlert, rect.Y, (int)(rightOffset + e.CursorInObject.borderSize), rect.Height);
			// While the indicator panel list is shown, the strip loses the panel height plus 8 px
			// from the bottom.
			if (advancedChart.indicatorPanel.Visible && advancedChart.indicatorPanel != null && (advancedChart.indicatorPanel.indicator_collection_vis))
				addAlertToolTipRect.Height -= (int)(advancedChart.indicatorPanel.Bounds.Height + (width / 2));
			if (addAlertToolTipRect.Contains(e.Location))
			{
				visibleCross = true;
				// Price at the cursor, converted from the series scale and rounded, kept for the
				// click and the tooltip.
				hoverPlotValue = GetExperementalCrosshairValue(e.CursorInObject, advancedChart.CurrentInstrument, advancedChart.HoverValueY, (ChartSeries2)advancedChart.priceItemSeries.Series);
				int xSign = (int)(rect.Right - rightOffset);
				int ySign = (int)(e.Location.Y - (width / 2));
				// A 17x17 button centred on the cursor's y, with the icon inset 3 px from its
				// left. E.g. cursor Y=100 gives ySign=92 and a button spanning y=91 to 108.
				addNewAlertRect = new Rectangle(xSign, ySign - 1, (int)width + 1, (int)width + 1);
				addNewAlertIconRect = new Rectangle(xSign + 3, ySign + 1, (int)width - 4, (int)width - 2);
				// Anywhere in the strip shows the button, but hover, and with it click, tooltip
				// and hand cursor, needs the cursor on the button itself.
				isMouseOver = addNewAlertRect.Contains(e.Location);
				return true;
			}
			else
			{
				// Leaving the strip clears the button so drawing and the other handlers stop
				// reacting.
				RemoveMouseHover();
			}
			return base.ProcessMouseMove(e);
		}

		public override void ProcessMouseLeave(EventArgs e)
		{
			base.ProcessMouseLeave(e);
			RemoveMouseHover();
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			crossHistoryBrush = ThemeManager.Instance.ActiveTheme.Brushes.ChartAlertNormalBrush;
			crossOverBrush = ThemeManager.Instance.ActiveTheme.Brushes.ChartAlertHoveredBrush;
			crossROBrush = ThemeManager.Instance.ActiveTheme.Brushes.ChartAlertDisabledBrush;
			addNewAlertIconBmp = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.alerts.bell.png", App.Runtime.ScaleMode.Default);
			// The stale button rectangle is dropped and rebuilt on the next mouse move.
			addNewAlertRect = Rectangle.Empty;
		}

		internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
		{
			if (e?.CursorInObject != null && Visible && isMouseOver && e.CursorInObject.DrawCrossHair)
			{
				string text;
				// The no-price text is used when there is no instrument, no hovered price, or no
				// chart or current price.
				if (advancedChart.CurrentInstrument == null || double.IsNaN(hoverPlotValue) || IsRendererInited)
					text = Localization2.Translate("screen.Alerts.VisualTrading.NoPrice");
				else
					text = Localization2.Translate("chart.NewAlertRenderer.ClickToCreate");
				return new ChartTooltip(text, TooltipTypes.TooltipAlignment.Sign, addNewAlertRect);
			}
			return base.GetTooltip(e);
		}

		internal override Cursor GetCursor(ChartHitMouseEventArgs e)
		{
			if (e?.CursorInObject == null || !Visible || !isMouseOver || !e.CursorInObject.DrawCrossHair)
			{
				return null;
			}
			return Cursors.Hand;
		}

		/// <summary>
		/// Получение значения цены под курсором с учетом режима шкалы серии.
		/// </summary>
		/// <param name="window">окно инструмента</param>
		/// <param name="instrument">инструмент окна, с которого берется значение</param>
		/// <param name="hoverWindowYValue">значение под курсором на текущий момент</param>
		/// <param name="cashItemSeries">series с текущего окна</param>
		/// <returns>Округленная цена или NaN</returns>
		private double GetExperementalCrosshairValue(ChartWindow window, IInstrument instrument, double hoverWindowYValue, ChartSeries2 cashItemSeries)
		{
			if (cashItemSeries != null)
			{
				// Crosshair windows and sub-windows use the series scale type, and other windows
				// take the DataMode.month branch, which only rounds to the instrument's point
				// size. Log and percent values are mapped back through the series scale before
				// rounding. A null series or an unlisted scale type gives NaN.
				switch (window.DrawCrossHair || window is SubWindow ? cashItemSeries.Settings.ScaleType : DataMode.month)
				{
					case DataMode.month:
						return (double)instrument.RoundPriceToNearestPointSize(hoverWindowYValue);
					case DataMode.log:
						return instrument.roundPrice(cashItemSeries.Settings.LogScale.ToScale(hoverWindowYValue));
					case DataMode.percent:
						return instrument.roundPrice(cashItemSeries.Settings.RelativeScale.ToScale(hoverWindowYValue));
				}
			}
			return double.NaN;
		}

		private void RemoveMouseHover()
		{
			// Every hover field is reset together so Draw, click, tooltip and cursor all see an
			// idle renderer.
			visibleCross = isMouseOver = false;
			addNewAlertRect = Rectangle.Empty;
			addNewAlertIconRect = Rectangle.Empty;
			hoverPlotValue = double.NaN;
		}

		public override ArrayList Properties
		{
			get
			{
				ArrayList props = base.Properties;
				// The alert settings follow the base properties, and callBack hands the edited
				// list back to both the base and these settings.
				props.AddRange(userProperties.Properties); 
				return props;
			}
		}

		public override void callBack(ArrayList v)
		{
			base.callBack(v);
			userProperties.callBack(v);
		}

        #region Fields

        /// <summary>
        /// Default alert settings passed to the visual-trading panel on click and exposed through
        /// Properties.
        /// </summary>
        protected internal AlertSettings.AlertSettingsBase userProperties;
        /// <summary>
        /// Written only by the Account setter, and the last condition checked by Visible.
        /// </summary>
        protected internal bool accessAccountCheck;
        protected internal Bitmap addNewAlertIconBmp;
        protected internal Rectangle addNewAlertIconRect;
        protected internal Rectangle addNewAlertRect;
        protected internal AdvancedChartControl advancedChart;
        protected internal double hoverPlotValue;
        protected internal bool isMouseOver;
        protected internal bool visibleCross;
        protected internal Account visibleForAccount;

        #endregion

        #region Fields

        public bool HasAlerts { get; set; }

        #endregion

        #region Fields the code above uses

        protected internal SolidBrush crossHistoryBrush;
        protected internal SolidBrush crossOverBrush;
        protected internal SolidBrush crossROBrush;

        #endregion
    }
	#endregion

	#region SUB CHART RENDERER

	public partial class SubChartRenderer : ChartIndicatorBase
	{
		public SubChartRenderer()
		{

		}
		/// <summary>
		/// Draws only when the host window is a ZoomableChartWindow, first copying its minX..maxX
		/// onto the target so both show the same range. The target window must also be a
		/// ZoomableChartWindow for the cast to succeed.
		/// </summary>
		public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
		{
			if (chartWindow == null || !Visible)
				return;

			ZoomableChartWindow zoomableWindow = window as ZoomableChartWindow;
			if (zoomableWindow == null)
				return;

			((ZoomableChartWindow)chartWindow).SetXRange(zoomableWindow.minX, zoomableWindow.maxX, true);
			chartWindow.DrawWindow(gr, windowsContainer, advParams);
		}

        #region Fields

        /// <summary>The window the sub chart draws (it follows the x range of the window it is drawn in).</summary>
        public ChartWindow TargetWindow { get { return chartWindow; } set { chartWindow = value; } }

        /// <summary>
        /// Set through TargetWindow, and null makes Draw a no-op.
        /// </summary>
        protected internal ChartWindow chartWindow;

        #endregion
    }
	#endregion
}
