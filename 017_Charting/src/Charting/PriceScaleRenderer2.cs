/*
 * Draws a chart window's vertical value scale and handles the user's work with it. Draw fills the
 * scale, picks a label step with CalcStep and narrows it with AdjustStep. It then walks values
 * from a rounded start to just past the window maximum, drawing grid lines, ticks and
 * FormatScaleLabel labels, and finally paints the top band with the Auto/Manual caption and,
 * through RedrawMove, the switch. The mouse, cursor and tooltip handlers hit-test the rectangles
 * Draw and RedrawMove store, so they work from the last drawn layout. A left press inside the
 * scale starts a limit drag that ProcessMouseMove turns into new window bounds and ProcessMouseUp
 * ends; a press on the switch toggles automatic scaling instead.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using ChartStyles;
using com.TalnoNor.Trading.util;
using Instruments;
using TooltipTypes;
using MenuItem = Menus.MenuItem;
using MenuAction = global::Charting.ChartActionType;
using ContextMenuFactory = global::Charting.ChartAction;
using ActionState = Charting.ChartActionState;
using ScaleMode = Charting.ScaleSide;

namespace Charting
{
    public partial class PriceScaleRenderer2 : ChartScaleBase
    {
		#region Data

		/// <summary>
		/// Owning chart control; may be null, in which case NMonSettings falls back to
		/// assignedSettings and the selection and dimming steps are skipped.
		/// </summary>
		protected AdvancedChartControl advancedChart;
		protected WindowType windowType = WindowType.ChartWindow;
        /// <summary>
        /// It should be used if chart isn't yAxis.
        /// In other way it is initialized with cashItemSeries.
        /// </summary>
        protected CashItemSettings assignedSettings;

        /// <summary>
        /// Window whose bounds the scale shows and changes. The mouse handlers, GetContextMenu,
        /// GetCursor and MeasureLabelWidth read it without a null check, so it must be assigned
        /// (also possible through Window) before they run.
        /// </summary>
        public ChartWindow parentWindow;
        public ScaleMode scaleMode;
        /// <summary>The chart's name of scaleMode (which side the scale stands on).</summary>
        public ScaleMode Side { get { return scaleMode; } set { scaleMode = value; } }
        /// <summary>
        /// -1 means no override; any other value is the digit count for NetMonitorWindow labels in
        /// FormatScaleLabel.
        /// </summary>
        public int digitsOverride;

        /// <summary>
        /// Switch artwork loaded by ThemeChanged; RedrawMove uses the path and circle sizes to lay
        /// out buttonRect and switchRect.
        /// </summary>
        protected Bitmap pathBitmap;
		protected Bitmap circleBitmap;
        protected Bitmap circleHoverBitmap;

		// Строки для левой и правой осей.
		private string autoText = "Auto";
        private string manualText = "Manual";
        /// <summary>
        /// Caption last chosen by Draw; the locked-window branch shows it without choosing again.
        /// </summary>
        private string currentText;

		protected StringFormat leftFormat;
		protected StringFormat rightFormat;

        /// <summary>
        /// Tick unit used when the draw params carry no instrument. When it is 0, Draw's incr is 0,
        /// so no special grid lines are marked, and AdjustStep's minimum-step rule keeps any
        /// positive step.
        /// </summary>
        protected double pipFallback;
        /// <summary>
        /// Set when Draw hits an OverflowException and cleared after a clean pass. While it is set,
        /// MeasureLabelWidth returns the cached labelWidth instead of measuring.
        /// </summary>
        private bool hasError;

        /// <summary>
        /// Top band of the scale, as wide as the scale and as tall as the label font height plus 25
        /// pixels; rebuilt on every visible Draw.
        /// </summary>
        private Rectangle scaleRect;
        /// <summary>The top band of the scale (the Auto/Manual caption and its switch).</summary>
        public Rectangle CaptionBand => scaleRect;
        /// <summary>
        /// Switch track and knob rectangles from the last RedrawMove. They stay empty until the
        /// first full Draw, so clicks before then miss the switch.
        /// </summary>
        private Rectangle buttonRect;
        private Rectangle switchRect;
        private bool switchHovered;

        /// <summary>
        /// dragState marks a limit drag started in ProcessMouseDown, the start fields below hold
        /// the press point and the window bounds at that moment, and dragPending asks the next move
        /// to re-anchor them.
        /// </summary>
        private DragState dragState;
        private Point dragStartPoint;
        private double dragStartMin;
        private double dragStartMax;
        private double dragRatio;
        private double dragDelta;
        private bool dragPending;

        #endregion

        #region Data with Settings

        /// <summary>
        /// Width last returned in percent mode for a normal scale, kept so the scale does not
        /// shrink while the instrument stays the same; also returned as-is while hasError is set.
        /// </summary>
        public int labelWidth = 0;
        /// <summary>
        /// Instrument description that the cached labelWidth belongs to.
        /// </summary>
        public string lastInstrument;
        /// <summary>
        /// Использует PriceScaleRenderer2.FormatScaleLabel() для форматирования строки для вывода на шкалу.
        /// </summary>
        public Func<double, string> formatter;

        /// <summary>
        /// The same object passed to the base constructor, kept with this type so its drawing pens,
        /// brushes, font and menu options are reachable.
        /// </summary>
        protected CustomMarkingsIndicator settings;
        #endregion

        #region Properties

        /// <summary>
        /// Settings of the cash-item series: taken from the chart control when there is one, else
        /// from the constructor argument; may be null.
        /// </summary>
        private CashItemSettings NMonSettings
            {
                get
                {
                    if (advancedChart == null)
                        return assignedSettings;
                    return advancedChart.ScaleSettings;
                }
            }

		/// <summary>
		/// Chart height
		/// </summary>
		protected int scaleTop;
		/// <summary>
		/// Top indent of chart plot
		/// </summary>
		protected int scaleBottom;

		#endregion

        #region Public methods
		/// <summary>
		/// Создает новый экземпляр класса PriceScaleRenderer2
        /// </summary>
        /// <param name="AdvancedChart"></param>
        /// <param name="settings"></param>
        /// <param name="WindowType"></param>
        /// <param name="assignedCashItemSeriesSettings"></param>
        public PriceScaleRenderer2(AdvancedChartControl AdvancedChart, CustomMarkingsIndicator settings,
                                 WindowType WindowType = WindowType.ChartWindow,
                                 CashItemSettings assignedCashItemSeriesSettings = null)
            : base(settings)
        {
            // No digit override until a caller sets one.
            digitsOverride = -1;
            this.advancedChart = AdvancedChart;
            this.windowType = WindowType;
            this.settings = settings;
            this.assignedSettings = assignedCashItemSeriesSettings;
            leftFormat = new StringFormat {Alignment = StringAlignment.Near};
            rightFormat = new StringFormat { Alignment = StringAlignment.Far };

            // Fills autoText and manualText with translations; ThemeChanged already ran from the
            // base constructor.
            Localize();
        }

        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
		{
			if (!Visible) return;
		    try
		    {
                int bottom = Rectangle.Height;
		        // The border runs down to the top of the container's x scale, not to the scale's
		        // own height; the value from Rectangle.Height is overwritten.
		        bottom = windowsContainer.LayoutRect.Height - windowsContainer.GetXScaleHeight();

                Int32 lblBounds = settings.labelFont.Height;

                scaleRect = new Rectangle(Rectangle.X, Rectangle.Y, Rectangle.Width, lblBounds + 25);
                DrawParams param = (DrawParams) advParams;

                // The background reaches 28 pixels below the window's client height.
                gr.FillRectangle(settings.BgBrush,
                    new Rectangle(Rectangle.Location, new Size(Rectangle.Width, window.ClientRectangle.Height + 28)));
                // Normal scales draw their border on the left edge; other modes draw it on the
                // right edge.
                int X = scaleMode == ScaleMode.normal ? (Rectangle.X) : (Rectangle.Right - 1);
                gr.DrawLine(settings.BorderLine, X, Rectangle.Y, X, bottom);

                double maxV = window.MaxValueForRediwie;
                double minV = window.MinValueForRediwie;
                // Locked windows show only the caption; no ticks, switch or dimming are drawn.
                if (window.IsLocked)
                {
                    gr.DrawString(currentText, settings.labelFont, settings.TextBrush, scaleRect, Localization.TextFormats.CenterCenter);
                    return;
                }
                //Chart wasn't define yet when signal has come...
                if (minV == Double.MaxValue || maxV == Double.MinValue || maxV == minV || Double.IsInfinity(maxV) || Double.IsInfinity(minV))
                {
                    return;
                }

                var clipRect = window.ClientRectangle;
                // The clip spans the plot and the scale so grid lines can cross the plot; a normal
                // scale starts at the plot's X, other modes at 0.
                if (scaleMode == ScaleMode.normal)
                {
                    gr.SetClip(new Rectangle(clipRect.X, clipRect.Y, clipRect.Width + Rectangle.Width,
                        clipRect.Height));
                }
                else
                {
                    gr.SetClip(new Rectangle(0, clipRect.Y, clipRect.Width + Rectangle.Width,
                        clipRect.Height));
                }
                try
                {
                    // Font size in points, truncated, used as the label height in pixels for the
                    // step and text rectangles.
                    int fntheight = (int)settings.labelFont.Size;
                    // scaleTop is the scale's bottom edge and scaleBottom its top, so CalcStep's
                    // pixel span is the scale height.
                    scaleTop = Rectangle.Y + Rectangle.Height;
                    scaleBottom = Rectangle.Y;


                    // Labels are spaced by about fntheight + 30 pixels; with a 9 point font that
                    // is 39 pixels of value span per step.
                    double step = CalcStep(maxV, minV, scaleTop, scaleBottom, fntheight + 18 + 12);

                    IInstrument instrument = param.Instrument;
                    // Minumum of interval between ticks.
                    double minPointSize = instrument != null ? (double) instrument.MinimumPipsSize(true) : pipFallback;

                    DataMode _seriesDataType = DataMode.PRICES;
                    // Chart and indicator windows take the data mode from the series, defaulting
                    // to prices; net monitor windows always use prices.
                    switch (windowType)
                    {
                        case WindowType.ChartWindow:
                        case WindowType.IndicatorWindow:
                            _seriesDataType = param.SeriesRenderer != null && param.SeriesRenderer.Series != null
                                                  ? ((ChartSeries2) param.SeriesRenderer.Series).Settings.ScaleType
                                                  : DataMode.PRICES;
                            break;
                        case WindowType.NetMonitorWindow:
                            _seriesDataType = DataMode.PRICES;
                            break;
                    }

                    // Limits the raw step by instrument tick sizes and the minimum axis step.
                    step = AdjustStep(step, instrument, minPointSize, _seriesDataType);

                    // First label value: minV rounded to a multiple of step, which may lie just
                    // below minV.
                    var StartI = NormalizeValue(step, minV);

                    int markCount = 0;
                    var incr = minPointSize*settings.CustomLineStep;
                    // Runs three steps past maxV so labels near the top edge still appear; values
                    // off the scale are skipped by the position checks below.
                    for (double y = StartI; y <= maxV + 3 * step; y = y + step)
                    {
                        // The decimal round-trip keeps at most 15 significant digits, which
                        // removes drift from repeated addition: 0.1 + 0.2 = 0.30000000000000004
                        // becomes 0.3.
                        y = (double)(decimal)y;

                        markCount++;
                        // scaleTop equals Rectangle.Bottom, so sc ends up as the rounded pixel row
                        // of y from the window's converter.
                        double py = Math.Round(window.CoordinateConverter.PriceToValue(y)) - Rectangle.Bottom;
                        double sc = scaleTop + py;
                        // Only rows below the caption band (plus 2 pixels) and above the scale
                        // bottom get a grid line and tick.
                        if (sc > Rectangle.Y + scaleRect.Height + 2)
                        {
                            if (sc < (Rectangle.Y + Rectangle.Height))
                            {
                                bool IsSpecialLine = false;

                                if (incr != 0)
                                {
                                    // A value is special when it is a whole multiple of incr,
                                    // tested in units of 1e-8. Example: minPointSize 0.0001 and
                                    // CustomLineStep 10 give incr 0.001, scaled to 100000; y 1.234
                                    // scales to 123400000, the remainder is 0, so the line is
                                    // special.
                                    IsSpecialLine = settings.IsCustomDrawingLineOn &&
                                                    ((long)((decimal)Math.Round(y, 10) * (new decimal(100000000))) % (long)((incr) * (100000000))) == 0;
                                }

                                // Grid lines are drawn only for a normal scale with the grid
                                // turned on, and only below the window top; special lines use
                                // gridPen, the others GridLine.
                                if ((scaleMode == ScaleMode.normal) && settings.gridTimeVisible && window.ClientRectangle.Top < sc)
                                {
                                    if (IsSpecialLine)
                                        gr.DrawLine(settings.gridPen, clipRect.X + 1, (int)sc, Rectangle.X, (int)sc);
                                    else
                                        gr.DrawLine(settings.GridLine, clipRect.X + 1, (int)sc, Rectangle.X, (int)sc);
                                }

                                // A 3-pixel tick pointing into the scale from its border.
                                if (scaleMode == ScaleMode.normal)
                                {
                                    gr.DrawLine(settings.BorderLine, Rectangle.X, (int)sc, Rectangle.X + 3, (int)sc);
                                }
                                else
                                {
                                    gr.DrawLine(settings.BorderLine, Rectangle.Right - 1, (int)sc, Rectangle.Right - 4, (int)sc);
                                }
                            }
                        }

                        // Same visibility test as above, this time for the label.
                        if (sc > Rectangle.Y + scaleRect.Height + 2)
                        {
                            if (sc < (Rectangle.Y + Rectangle.Height))
                            {
                                string labelMarkString = FormatScaleLabel(y, param, _seriesDataType, this);

                                // Label box centred on the row and inset 4 pixels on each side.
                                Rectangle textRect = new Rectangle(Rectangle.X + 4, (int) (sc - fntheight/2 - 1), Rectangle.Width - 8, fntheight + 1);

                                // Concurrent scales right-align their labels; the others
                                // left-align.
                                gr.DrawString(labelMarkString, settings.labelFont, settings.TextBrush, textRect, scaleMode == ScaleMode.Concurrent ? rightFormat : leftFormat);
                            }
                        }

                        // Caps the walk at 1000 marks in case a tiny step would take very long to
                        // reach maxV.
                        if (markCount > 1000)
                            break;
                    }
                    hasError = false;
                }
                catch (OverflowException ovf)
                {
                    // Converting a very large scaled value to long throws OverflowException; the
                    // draw still goes on to the caption, and MeasureLabelWidth reuses its cached
                    // width.
                    hasError = true;
                    Utils.LogException(ovf);
                }
                catch (Exception exp)
                {
                    Utils.LogException(exp);
                }
                // Clipped to the scale so the caption band can be repainted over any label that
                // ran into it.
                gr.SetClip(Rectangle);

                gr.FillRectangle(settings.BgBrush, scaleRect);
                gr.DrawLine(settings.BorderLine, X, scaleRect.Top, X, scaleRect.Bottom);

                RedrawMove(gr);

                // The caption follows window.Auto, while RedrawMove places the knob from
                // parentWindow.Auto.
                currentText = window.Auto ? autoText : manualText;

                gr.DrawString(currentText, settings.labelFont, settings.TextBrush, scaleRect, Localization.TextFormats.CenterCenter);

                gr.ResetClip();
                if (advancedChart != null)
                {
                    // Dims the chart window's scale while an indicator scale is selected, and an
                    // indicator scale while none is selected, with an alpha-100 brush in the
                    // background colour.
                    if ((((windowType == WindowType.ChartWindow) && advancedChart.YAxisSelectedWindow != null)) ||
                         ((windowType == WindowType.IndicatorWindow) && advancedChart.YAxisSelectedWindow == null))
                    {
                        using (var dimBrush = new SolidBrush(Color.FromArgb(100, settings.BgBrush.Color)))
                            gr.FillRectangle(dimBrush, Rectangle);
                    }
                }
            }
            catch
            {
                
            }
		}

		/// <summary>
		/// Перерисовывает часть шкалы, в которой находится переключатель режима шкалы.
		/// </summary>
		private void RedrawMove(Graphics gr)
		{
			// Track centred across the scale width, 5 pixels below the caption text.
			buttonRect = new Rectangle(scaleRect.X + Rectangle.Width/2 - pathBitmap.Width/2, scaleRect.Y + settings.labelFont.Height + 5 , pathBitmap.Width, pathBitmap.Height);

			gr.DrawImage(pathBitmap, buttonRect); // здесь бэкграунд

            int SliderIndent = 5;
            // The knob sits at the left end of the track in Auto mode and at the right end
            // otherwise, 5 pixels in from the end in each case, and vertically centred.
            if (parentWindow != null && parentWindow.Auto)
			    switchRect = new Rectangle(buttonRect.Left - circleBitmap.Width / 2 + SliderIndent, buttonRect.Bottom - buttonRect.Height / 2 - circleBitmap.Height / 2- 1, circleBitmap.Width, circleBitmap.Height);
            else
                switchRect = new Rectangle(buttonRect.Right - circleBitmap.Width / 2 - SliderIndent, buttonRect.Bottom - buttonRect.Height / 2 - circleBitmap.Height / 2-1, circleBitmap.Width, circleBitmap.Height);

			// Hover artwork is shown when ProcessMouseMove last found the pointer over the switch.
			gr.DrawImage(switchHovered ? circleHoverBitmap : circleBitmap, switchRect);
		}


        /// <summary>
        /// Picks a label format in priority order: custom formatter, net monitor digits or
        /// instrument price, percents, points, instrument price, plain ToString. A net monitor
        /// scale with no override and no instrument gives an empty label.
        /// </summary>
        public static string FormatScaleLabel(double vi, DrawParams advParamsObj, DataMode seriesDataType, PriceScaleRenderer2 scaleRenderer)
        {
            IInstrument instrument = advParamsObj.Instrument;

			string labelMarkString = string.Empty;
            if (scaleRenderer.formatter != null)
            {
				labelMarkString = scaleRenderer.formatter(vi);
			}
			else if (scaleRenderer.windowType == WindowType.NetMonitorWindow)
			{
				if (scaleRenderer.digitsOverride != -1)
				{
					// digitsOverride 2 turns 1.23456 into "1.23".
					labelMarkString = Math.Round(vi, scaleRenderer.digitsOverride).ToString("F" + scaleRenderer.digitsOverride);
				}
				else if (instrument != null)
				{
					labelMarkString = instrument.formatPrice((vi), false);
				}
			}
			else if (seriesDataType == DataMode.PERCENTS)
			{
				// N2 uses the current culture: 1234.5 becomes 1,234.50% where a comma is the group
				// separator.
				labelMarkString = vi.ToString("N2") + "%";
			}
			else if (seriesDataType == DataMode.POINTS)
			{
				// Points mode assumes indicatorSerie is set; the scale's log value is converted
				// back to the price before formatting.
				double value = ((ChartSeries2)advParamsObj.SeriesRenderer.Series).Settings.LogScale.FromScale(vi);
				// Without an instrument the points label stays empty.
				if (instrument != null)
					labelMarkString = instrument.formatPrice(value, false);
			}
			else if (instrument != null)
			{
				labelMarkString = instrument.formatPrice((vi), false);
			}
			else
				labelMarkString = vi.ToString();
            return labelMarkString;
        }

        /// <summary>
        /// Public entry to CalcStep.
        /// </summary>
        public double GetStep(double maxV, double minV, double maxC, double minC, int itemheight = 38)
        {
            return CalcStep(maxV, minV, maxC, minC, itemheight);
        }

        /// <summary>
        /// Raises a price step to at least the instrument's MinDelta and, for forex, to at least
        /// its pip size, then passes forex steps through RoundTo with the pip; percent and point
        /// modes skip these limits.
        /// </summary>
        public double AdjustStep(double step, IInstrument instrument, double activeInstrumentPipSize, DataMode seriesDataType)
        {
			//Проверка на минимальное расстояние между ценами - смотрится по инструменту. В зависимости от этого рисуются оцифровки. Т.е. есть предел плотности отметок по вертикали.
			if (instrument != null && seriesDataType == DataMode.PRICES)
			{
				if (step < instrument.MinDelta)
					step = instrument.MinDelta;
				if (instrument.isForexSymbol())
					if (activeInstrumentPipSize != 0 && step < activeInstrumentPipSize)
						step = activeInstrumentPipSize;
				if (instrument.isForexSymbol())
					if(activeInstrumentPipSize != 0)
						step = (double)com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedNumeric.RoundTo((decimal)step, (decimal)activeInstrumentPipSize);
			}
            // Steps under twice MinAxisStepDelta pips become exactly that minimum. Example: delta
            // 5 and pip 0.01 give mStep 0.05; step 0.08 (ratio 1.6) becomes 0.05, while step 0.1
            // (ratio 2) stays.
            if (settings.IsMinAxisStepDeltaUsed)
            {
                var mStep = settings.MinAxisStepDelta*activeInstrumentPipSize;
                // The negated test also catches a NaN ratio from 0/0 and sets step to mStep.
                if (!(step/mStep >= 2))
                    step = mStep;
            }
            return step;
        }

        /// <summary>
        /// Estimates the width the scale needs from the labels of the window's current minimum and
        /// maximum, the word Manual and 5 pixels of padding. The settings parameter shadows the
        /// field, so this.settings supplies the font.
        /// </summary>
        public int MeasureLabelWidth(CashItemSettings settings, Graphics gr, IInstrument instrument)
		{
			if (hasError)
				return labelWidth;
			int maxWidth = 0;

            DataMode _seriesDataType = DataMode.PRICES;
            switch (windowType)
            {
                case WindowType.ChartWindow:
                case WindowType.IndicatorWindow:
                    _seriesDataType = settings != null
                                          ? settings.SeriesDataType
                                          : DataMode.PRICES;
                    break;
                case WindowType.NetMonitorWindow:
                    _seriesDataType = DataMode.PRICES;
                    break;
            }

			// Only the two bounds are measured; labels between them are not.
			var values = new[] { parentWindow.MinValueForRediwie, parentWindow.MaxValueForRediwie };

			for (var i = 0; i < values.Length; i++)
			{
				string labelMarkString = string.Empty;
				if (formatter != null)
					labelMarkString = formatter(values[i]);
				else if (_seriesDataType == DataMode.PERCENTS)
					labelMarkString = values[i].ToString("N2") + "%";
				else if (_seriesDataType == DataMode.POINTS)
				{
					if (instrument != null && settings != null)
						labelMarkString = instrument.formatPrice(values[i], false);
				}
				else if (instrument != null)
					labelMarkString = instrument.formatPrice((values[i]), false);
				// The leading minus reserves room for a sign.
				int width = (int)gr.MeasureString("-" + labelMarkString, this.settings.labelFont).Width;
				if (maxWidth < width)
					maxWidth = width;
			}

			// Literal English text, not the translated manualText.
			int widthMove = (int)gr.MeasureString("Manual", this.settings.labelFont).Width;
			if (maxWidth < widthMove)
				maxWidth = widthMove;
			int rWidth = maxWidth + 5;

                // In percent mode on a normal scale the width never shrinks for the same
                // instrument: it is the larger of the cached and new widths, and the cache is
                // reset when the instrument description changes.
                if (_seriesDataType == DataMode.PERCENTS && settings != null && scaleMode == ScaleMode.normal)
                {
                    if (instrument != null && lastInstrument != instrument.InstrumentDescription?.ToString())
                        labelWidth = 0;
                    rWidth = (Math.Max(labelWidth, rWidth));

                    labelWidth = rWidth;
                    lastInstrument = instrument != null ? instrument.InstrumentDescription?.ToString() : null;
                }
			return rWidth;
		}

        #endregion


        /// <summary>
        /// No menu is built when the scale is hidden or locked, the click is outside the scale, or
        /// axis automation is off. Items are added in menu order, and several are left out when
        /// listed in DisabledActions.
        /// </summary>
        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, AdvancedChartBase chart)
		{
            if (!Visible || parentWindow.IsLocked || !this.Rectangle.Contains(e.Location) || !this.settings.AllowAxisAutomation)
				return null;

            var menu = new List<MenuItem>();

            menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.ScaleAuto, parentWindow, true)));
            menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.ScaleManual, parentWindow, true)));

			menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.Separator, null, true)));
            // The show-scale item is offered except on indicator windows.
            if (windowType != WindowType.IndicatorWindow && (!this.settings.DisabledActions.Contains(MenuAction.ShowScale)))
			    menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.ShowScale, parentWindow, true)));
			if (this.windowType == WindowType.ChartWindow)
			{
                if (!this.settings.DisabledActions.Contains(MenuAction.ResetAutoScale))
				    menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.ResetAutoScale, null, true)));
                if (!this.settings.DisabledActions.Contains(MenuAction.AutoScale))
				    menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.AutoScale, null, true)));
			}
            if (!this.settings.DisabledActions.Contains(MenuAction.ResetPricesZoom))
			    menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.ResetPricesZoom, parentWindow, true)));
            
            if ((this.windowType == WindowType.ChartWindow)
                && (!this.settings.DisabledActions.Contains(MenuAction.ScalingScenario))
                )
                menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.ScalingScenario, null, true)));

			if (this.windowType == WindowType.ChartWindow)
				menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.HideScale, parentWindow, true)));

            // Scale type items need series settings; each item carries the mode, the settings and
            // the window.
            if (this.NMonSettings != null)
			{
			    if (this.windowType == WindowType.ChartWindow || this.windowType == WindowType.IndicatorWindow)
				{
					menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.Separator, null, true)));
					menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.ScaleType,
					                                                            new object[] { DataMode.PRICES, this.NMonSettings, parentWindow }, true)));
					menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.ScaleType,
					                                                            new object[] { DataMode.PERCENTS, this.NMonSettings, parentWindow }, true)));
					menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.ScaleType,
					                                                            new object[] { DataMode.POINTS, this.NMonSettings, parentWindow }, true)));
					// A concurrent scale on a chart with more than one y-axis window lists each
					// window to switch to.
					if (scaleMode == ScaleMode.Concurrent && advancedChart != null && advancedChart.YAxisWindows.Count > 1)
					{
                        menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.Separator, null, true)));
						for (Int32 i = 0; i < advancedChart.YAxisWindows.Count; ++i)
						{
						    menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.SetCurrentScale, this.advancedChart.YAxisWindows[i], true)));
						}
					}
				}
			}

            if (!this.settings.DisabledActions.Contains(MenuAction.ScaleProperties))
            {
                menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.Separator, null, true)));
                menu.Add(new MenuItem(ContextMenuFactory.CreateAction(MenuAction.ScaleProperties, parentWindow, true)));
            }

			var contextMenu = new ContextMenuStrip();
			
			ChartActionProcessor.BuildContextMenu(contextMenu, menu, chart);

            

			return contextMenu;
		}

        /// <summary>
        /// Selection is updated before the visibility and button checks, so any button pressed
        /// inside the scale selects it: a chart window scale clears YAxisSelectedWindow, a visible
        /// indicator scale selects its own window.
        /// </summary>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
		{
			if (advancedChart != null)
			{
				if (windowType == WindowType.ChartWindow)
				{
					if (Rectangle.Contains(e.Location))
						advancedChart.YAxisSelectedWindow = null;
				}
				else if (Visible)
				{
					if (windowType == WindowType.IndicatorWindow)
					{
						if (Rectangle.Contains(e.Location))
						{
							advancedChart.YAxisSelectedWindow = (SubWindow)parentWindow;
						}
					}
				}
			}
            // Further handling is only for the left button on an unlocked, visible scale.
            if (!Visible || e.Button != MouseButtons.Left || parentWindow.IsLocked) return false;

			dragStartPoint = e.Location;
			dragState = DragState.None;

            // Switch click: an indicator scale sets every y-axis window to the opposite of its own
            // Auto; other scales flip only their own window.
            if (switchRect.Contains(e.Location) || buttonRect.Contains(e.Location))
			{
                if (!parentWindow.IsLocked)
				{
                    if (windowType == WindowType.IndicatorWindow && advancedChart != null)
					{
                        bool newValue = !parentWindow.Auto;
						for (int i = 0; i < advancedChart.YAxisWindows.Count; i++)
						{
							advancedChart.YAxisWindows[i].Auto = newValue;
						}
					}
					else
					{
                        parentWindow.Auto = !parentWindow.Auto;
					}
					return true;
				}
			}
			// A press elsewhere in the scale starts a limit drag from the current bounds.
			if (Rectangle.Contains(e.Location))
			{
				// dragStartMax takes the window minimum and dragStartMin the maximum;
				// ProcessMouseMove uses them in that sense.
				dragStartMax = parentWindow.MinValueForRediwie;
				dragStartMin = parentWindow.MaxValueForRediwie;
				dragState = DragState.LimitChange;

                if (advancedChart != null)
                {
                    if (windowType == WindowType.IndicatorWindow)
                    {
                        advancedChart.YAxisSelectedWindow = (SubWindow)parentWindow;
                    }
                    else if (windowType == WindowType.ChartWindow)
                    {
                        advancedChart.YAxisSelectedWindow = null;
                    }
                }
				return true;
			}
			return false;
		}

		public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
		{
			if (!Visible)
				return false;
			if (dragPending)//Обработка захвата мыши окном и затем вход мыши в область шкалы
			{
				// Re-anchors the point and the bounds so the drag continues from here without a
				// jump.
				dragStartPoint = e.Location;
                dragStartMax = parentWindow.MinValueForRediwie;
                dragStartMin = parentWindow.MaxValueForRediwie;
				dragPending = false;
			}
			// Дополнительные проверки для того, чтобы отловить взаимодействие с пользователем именно по отношению к этой шкале
			if (dragState == DragState.LimitChange && e.Location.X > Rectangle.Left && e.Location.X < Rectangle.Right && e.Location.Y > Rectangle.Top && e.Location.Y < Rectangle.Bottom)
			{
				// Vertical move as a fraction of the scale height. Example: height 400 and 40
				// pixels down give ratio 0.1; bounds 90 to 110 give dragDelta 0.1*(110-90)/2 = 1
				// and new bounds 111 and 89, so dragging down widens the range and dragging up
				// narrows it.
				dragRatio = (double)(e.Location.Y - dragStartPoint.Y) /
					  (double)Rectangle.Height;
				// Moves of 1% of the height or less change nothing; on a 400-pixel scale that is
				// up to 4 pixels.
				if (Math.Abs(dragRatio) > 0.01)
				{
					dragDelta = dragRatio * (dragStartMin - dragStartMax) / 2;
                    // Dragging switches the window to manual scaling; in points mode the log scale
                    // is passed along.
                    parentWindow.Auto = false;
                    parentWindow.SetMinMaxScale(dragStartMin + dragDelta, dragStartMax - dragDelta,
                        NMonSettings.SeriesDataType == DataMode.POINTS ? NMonSettings.LogScale : null, false);
				    e.needRepaint = true;
				}
			}
			else
			{
				// Any move that is not an in-scale limit drag flags the next move to re-anchor, so
				// leaving and re-entering the scale mid-drag does not make the bounds jump.
				dragPending = true;
			}

			if (!parentWindow.IsLocked)
			{
				// Repaints only when the hover state of the switch actually changes.
				bool old = switchHovered;
				switchHovered = switchRect.Contains(e.Location) || buttonRect.Contains(e.Location);
				if (!e.needRepaint && old != switchHovered)
				{
					e.needRepaint = true;
				}
			}

			return base.ProcessMouseMove(e);
		}

		public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
		{
			base.ProcessMouseUp(e);
			// Releasing ends any drag; the event is never reported as handled.
			dragPending = false;
			dragState = DragState.None;
			return false;
		}

		public override void ProcessMouseEnter(EventArgs e)
		{
			base.ProcessMouseEnter(e);
			// Entering while a drag is still active makes the next move re-anchor.
			if (dragState == DragState.LimitChange)
				dragPending = true;
		}

		public override bool ProcessMouseDoubleClick(ChartHitMouseEventArgs e)
		{
			if (!parentWindow.IsLocked)
			{
				// A double click inside the scale asks the window to autoscale.
				if (Rectangle.Contains(e.Location))
				{
                    parentWindow.RequestAutoscale();
					return true;
				}
			}
			return false;
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();

			// Switch bitmaps from the active theme. This override also runs from the base
			// constructor, so they exist before the first Draw.
			pathBitmap = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.switcher.path.png", false);
			circleBitmap = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.switcher.circle_default.png", false);
			circleHoverBitmap = ThemeManager.Instance.ActiveTheme.GetBitmap("h_chart.switcher.circle_hover.png", false);
		}

		public override void Dispose()
		{
			// Drops the references to the formatter, window and chart before the base cleanup.
			formatter = null;
			parentWindow = null;

			if (advancedChart != null)
			{
				advancedChart = null;
			}

			base.Dispose();
		}

		internal override Cursor GetCursor(ChartHitMouseEventArgs e)
		{
			if (parentWindow.IsLocked)
			{
				return base.GetCursor(e);
			}
			// Vertical resize cursor only while a limit drag is active and the pointer is inside;
			// hand cursor over the switch; null otherwise.
			if (dragState == DragState.LimitChange)
			{
				if (e.Location.X > Rectangle.Left && e.Location.X < Rectangle.Right && e.Location.Y > Rectangle.Top && e.Location.Y < Rectangle.Bottom)
				{
					return Cursors.SizeNS;
				}
			}
			if (switchRect.Contains(e.Location) || buttonRect.Contains(e.Location))
				return Cursors.Hand;
			return null;
		}

		internal override ChartTooltip GetTooltip(ChartHitMouseEventArgs e)
		{
			if (parentWindow.IsLocked || advancedChart == null || e == null)
				return null;

			// Tooltip text is the menu key of the action that matches the current mode; it is
			// looked up even when the pointer is not on the switch.
			ActionState state = advancedChart.ActionProcessor.GetAdvancedChartActionState(
				ContextMenuFactory.CreateAction(parentWindow.Auto ? MenuAction.ScaleAuto : MenuAction.ScaleManual, null, true));
			if (switchRect.Contains(e.Location) || buttonRect.Contains(e.Location))
			{
				bool isConcurrent = scaleMode == ScaleMode.Concurrent;
				// Concurrent scales align the tooltip right; it is anchored to the switch track.
				return new ChartTooltip(Localization2.Translate(state.MenuKey), isConcurrent ? TooltipAlignment.Right : TooltipAlignment.Default, buttonRect);
			}
			return null;
		}

		#region ILocalizable implementation
		public override void Localize()
		{
			base.Localize();
			// Translated captions that Draw shows in the top band.
			autoText = Localization2.Translate("Chart.chartWindow.auto");
			manualText = Localization2.Translate("Chart.chartWindow.manual");
		}
		#endregion

        #region Fields

        public double MarginBottom { get; set; }
        public double MarginTop { get; set; }
        public int MaxPrecision { get; set; }
        /// <summary>
        /// Alias of parentWindow.
        /// </summary>
        public ChartWindow Window { get => parentWindow; set => parentWindow = value; }

        #endregion

        #region Fields

        /// <summary>
        /// Separate from the formatter field, which is the one Draw and MeasureLabelWidth use.
        /// </summary>
        public Func<double, string> LabelFormatter { get; set; }
        public double MinChange { get; set; }
        public double MinStep { get; set; }

        #endregion
    }
}
