/*
 * Draws a vertical price scale beside a chart window and handles mouse input on it. Draw fills the
 * background and takes a tick step from the base CalcStep, narrowed by AdjustStepForInstrument. It
 * snaps the first tick with RoundToStep, draws ticks, grid lines and FormatScaleLabel text, then
 * paints a header strip with the auto/manual caption and a switcher. The mouse handlers share
 * dragState, dragStartPending and the drag snapshot fields: a press arms a drag, moves stretch the
 * range through SetMinMaxScale, and release ends it. overflowFlag links Draw to MeasureLabelWidth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;

namespace Charting
{
    using ac;
    using com.TalnoNor.Trading.util;

    public partial class PriceScaleRenderer2 : ChartScaleBase
    {
        /// <summary>
        /// pipDecimals -1 means no fixed decimal count, and FormatScaleLabel checks for it. The
        /// base constructor has already run ThemeChanged, so the switcher bitmaps are loaded before
        /// this body runs.
        /// </summary>
        public PriceScaleRenderer2(AdvancedChart2 AdvancedChart, PriceGridIndicator settings, ma WindowType = ma.ChartWindow, IChartSettings assignedCashItemSeriesSettings =  null)
            : base(settings)
        {
            pipDecimals = -1;
            chartOwner = AdvancedChart;
            windowType = WindowType;
            rendererSettings = settings;
            dlu = assignedCashItemSeriesSettings;
            leftFormat = new StringFormat() { Alignment = StringAlignment.Near };
            rightFormat = new StringFormat() { Alignment = StringAlignment.Far };
            Localize();
        }

        /// <summary>
        /// An outer catch swallows every exception. A failure anywhere, such as advParams not being
        /// a DrawParams, leaves the scale partly drawn without any error.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (!Visible)
            {
                return;
            }
            try
            {
                // lab_ypos is only the lower end of the axis line drawn below, and it is measured
                // from the container height, not from this scale's rectangle.
                int lab_ypos = Rectangle.Height;
                
                if(window.feh != null && window.feh.fvj != null && window.feh.fvk != null)
                {
                    if (window.feh.fvj.dnp)
                    {
                        lab_ypos = windowsContainer.fvs.Height - window.feh.fvj.dnf.Height / 2 - window.feh.fvk.dpe() - 2;
                    }
                    else
                        lab_ypos = windowsContainer.fvs.Height - window.feh.fvk.dpe();
                }
                else
                    lab_ypos = windowsContainer.fvs.Height - windowsContainer.GetXScaleHeight();

                // The header strip at the top holds the caption and the switcher. Ticks are
                // suppressed within it plus 2 pixels.
                labelRect = new Rectangle(Rectangle.X, Rectangle.Y, Rectangle.Width, rendererSettings.scaleFont.Height + 25);

                DrawParams advParamsObj = (DrawParams)advParams;

                gr.FillRectangle(rendererSettings.czg, new Rectangle(Rectangle.Location, new Size(Rectangle.Width, window.fds.Height + 28)));
                int x = (dld == mc.ScalePosition_Left) ? (Rectangle.X) : (Rectangle.Right - 1);
                gr.DrawLine(rendererSettings.cze, x, Rectangle.Y, x, lab_ypos);
                double v_max = window.fdn;
                double v_min = window.fdm;

                // With window.fdw set, only the caption stored on the last full pass is drawn. No
                // clip has been set yet, so returning here needs no ResetClip.
                if (window.fdw)
                {
                    gr.DrawString(currentLabel, rendererSettings.scaleFont, rendererSettings.czi, labelRect, Utils.__n0e89eece414792a749f6fea9);
                    return;
                }

                // Ticks are skipped when the range still holds the double.MaxValue/MinValue
                // extremes, has zero height or has infinite bounds. Such input would give a zero
                // or unusable step that the loop could not advance by.
                if (v_min == double.MaxValue || v_max == double.MinValue || v_max == v_min || double.IsInfinity(v_max) || double.IsInfinity(v_min))
                {
                    return;
                }

                Rectangle viewPortRectangle = window.ContentRectangle;
                // The clip spans the content area plus the scale width so grid lines can reach
                // into the plot. A right-hand scale starts the clip at x 0 to cover the plot to
                // its left.
                if (dld == mc.ScalePosition_Left)
                {
                    gr.SetClip(new Rectangle(viewPortRectangle.X, viewPortRectangle.Y, viewPortRectangle.Width + Rectangle.Width, viewPortRectangle.Height));
                }
                else
                {
                    gr.SetClip(new Rectangle(0, viewPortRectangle.Y, viewPortRectangle.Width + Rectangle.Width, viewPortRectangle.Height));
                }

                try
                {
                    // Font.Size is in the font's own unit, not pixels, and with 30 added it
                    // becomes the label spacing for CalcStep. For example, size 11 gives 41, so a
                    // range of 2 over 410 pixels gives rawStep 0.2, which is the table entry 0.2.
                    int txtHeight = (int)rendererSettings.scaleFont.Size;

                    // dlp is the bottom pixel and equals Rectangle.Bottom; dlq is the top pixel.
                    dlp = Rectangle.Y + Rectangle.Height;
                    dlq = Rectangle.Y;

                    double step = CalcStep(v_max, v_min, dlp, dlq, txtHeight + 18 + 12);

                    ChartModel.AggregationOptions activeInstrument = advParamsObj.epd;
                    double activeInstrumentPipSize =  activeInstrument != null ? activeInstrument.MinimumPipsSize(true) : dln;
                    // seriesDataType keeps the enum's zero value for other window types. In chart
                    // and overlay windows it comes from the series only when epf.cyh is set, which
                    // is what lets FormatScaleLabel cast epf.cyh in log mode.
                    PriceDisplayMode seriesDataType = 0;
                    if ((windowType == ma.ChartWindow) || (windowType == ma.OverlayWindow))
                    {
                        seriesDataType = advParamsObj.epf != null && advParamsObj.epf.cyh != null ? ((CashSeries)advParamsObj.epf.cyh).dyt.eds : PriceDisplayMode.SeriesPrice;
                    }
                    else if (windowType == ma.CashItemsChartWindow)
                    {
                        seriesDataType = PriceDisplayMode.SeriesPrice;
                    }

                    step = AdjustStepForInstrument(step, activeInstrument, activeInstrumentPipSize, seriesDataType);

                    // The first tick may fall below or above v_min. Ticks outside the visible band
                    // are filtered inside the loop.
                    double start_price = RoundToStep(step, v_min);

                    int len = 0;
                    double fivePips = activeInstrumentPipSize * rendererSettings.dmq;
                    // The loop runs three steps past v_max, and len caps it at 1000 passes.
                    for (double i = start_price; i <= v_max + 3 * step; i += step)
                    {
                        // Round-tripping through decimal removes drift built up by repeated i +=
                        // step; for example, 0.30000000000000004 comes back as 0.3. A value
                        // outside decimal's range throws OverflowException, which is handled
                        // below.
                        i = (double)(decimal)i;
                        ++len;

                        double y = Math.Round(window.fee.__nb1b9867f6b74830f1d1a6602(i));
                        // Because dlp equals Rectangle.Bottom, subtracting Bottom and adding dlp
                        // cancel out, so tmp_pos is the rounded y from the mapping call.
                        y -= Rectangle.Bottom;
                        double tmp_pos = dlp + y;

                        // Ticks and grid lines are drawn only strictly between the header strip
                        // plus 2 pixels and the bottom edge.
                        if (tmp_pos > Rectangle.Y + labelRect.Height + 2 &&
                             tmp_pos < Rectangle.Y + Rectangle.Height)
                        {
                            bool fiveZeroPips = false;
                            if (fivePips != 0)
                            {
                                // Tests whether i is a whole multiple of fivePips in units of
                                // 1e-8, after rounding i to 10 decimals. For example, pip 0.0001
                                // with dmq 5 gives 0.0005, which is 50000 units. Then 1.2345
                                // (123450000 units) leaves 0, and 1.2346 leaves 10000.
                                fiveZeroPips = (rendererSettings.dmr && ((long)((decimal)Math.Round(i, 10) * (decimal)100000000) % (long)(fivePips * 100000000)) == 0);
                            }
                            if (dld == mc.ScalePosition_Left)
                            {
                                // Only a left-hand scale draws grid lines, and only with
                                // gridTimeEnabled set and below window.fdg. Multiples of fivePips
                                // use linePen, and other ticks use cza.
                                if (rendererSettings.gridTimeEnabled && window.fdg < tmp_pos)
                                {
                                    if (fiveZeroPips)
                                    {
                                        gr.DrawLine(rendererSettings.linePen, viewPortRectangle.X + 1, (int)tmp_pos, Rectangle.X, (int)tmp_pos);
                                    }
                                    else
                                    {
                                        gr.DrawLine(rendererSettings.cza, viewPortRectangle.X + 1, (int)tmp_pos, Rectangle.X, (int)tmp_pos);
                                    }
                                }
                                // Tick marks are 3 pixels long and point inward from the axis on
                                // either side.
                                gr.DrawLine(rendererSettings.cze, Rectangle.X, (int)tmp_pos, Rectangle.X + 3, (int)tmp_pos);
                            }
                            else
                            {
                                gr.DrawLine(rendererSettings.cze, Rectangle.Right - 1, (int)tmp_pos, Rectangle.Right - 4, (int)tmp_pos);
                            }
                        }

                        if (tmp_pos > Rectangle.Y + labelRect.Height + 2 &&
                             tmp_pos < Rectangle.Y + Rectangle.Height)
                        {
                            string txt = FormatScaleLabel(i, advParamsObj, seriesDataType, this);
                            // The label box is centred on tmp_pos and inset 4 pixels on each side.
                            // For example, txtHeight 11 and tmp_pos 200 give top 200 - 5 - 1 = 194
                            // and height 12.
                            Rectangle txtRectangle = new Rectangle(Rectangle.X + 4, (int)(tmp_pos - txtHeight/2 +-1), Rectangle.Width - 8, txtHeight+1);
                            gr.DrawString(txt, rendererSettings.scaleFont, rendererSettings.czi, txtRectangle, dld == mc.ScalePosition_Right ? rightFormat : leftFormat);
                        }

                        // After 1000 ticks, drawing stops: the clip is reset, and the header
                        // strip, switcher and overlay below are not painted on this pass.
                        if (len > 1000) { gr.ResetClip(); return; }
                    }

                    // The flag is cleared here after a complete pass. The 1000-tick return above
                    // skips this line and leaves the flag as it was.
                    overflowFlag = false;
                }
                catch (System.OverflowException e)
                {
                    // An overflow from the decimal or long conversions in the loop sets
                    // overflowFlag, so MeasureLabelWidth returns its cached width instead of
                    // formatting values.
                    overflowFlag = true;
                    Utils.__nac90ace45a371634e5e849e3(e, Console.Error);  
                }
                catch (Exception e)
                {
                    Utils.__nac90ace45a371634e5e849e3(e, Console.Error);
                }
                
                //y axis bg & line
                gr.SetClip(Rectangle);
                // The header is repainted over any tick graphics, clipped to the scale.
                gr.FillRectangle(rendererSettings.czg, labelRect);
                gr.DrawLine(rendererSettings.cze, x, labelRect.Top, x, labelRect.Bottom);

                // DrawSwitcher uses labelRect from this pass and sets the switcher rectangles that
                // the mouse, cursor and tooltip handlers hit-test.
                DrawSwitcher(gr);
                //scale name
                currentLabel = window.fdy ? autoLabel : manualLabel;
                // currentLabel is stored so the early window.fdw branch can redraw it; it is
                // autoLabel when window.fdy is set.
                gr.DrawString(currentLabel, rendererSettings.scaleFont, rendererSettings.czi, labelRect, Utils.__n0e89eece414792a749f6fea9);
                gr.ResetClip();
                // A translucent overlay (alpha 100 over the background color) dims this scale: in
                // a chart window when chartOwner.eia is set, and in an overlay window when it is
                // null. ProcessMouseDown clears eia for a press on a chart window scale and sets
                // it for an overlay scale. So the chart scale is dimmed after pressing an overlay
                // scale, and overlay scales are dimmed after pressing the chart scale.
                if (chartOwner != null)
                {
                    switch (windowType)
                    {
                        case ma.ChartWindow :
                            if(chartOwner.eia != null)
                                using (var overlayBrush = new SolidBrush(Color.FromArgb(100, rendererSettings.czg.Color))) gr.FillRectangle(overlayBrush, Rectangle);
                            break;
                        case ma.OverlayWindow :
                            if(chartOwner.eia == null)
                                using (var overlayBrush = new SolidBrush(Color.FromArgb(100, rendererSettings.czg.Color))) gr.FillRectangle(overlayBrush, Rectangle);
                            break;
                    }
                }
            }
            catch
            {
            }
        }
       
        /// <summary>
        /// The switcher track is centred horizontally just under the caption. The knob sits 5
        /// pixels in from the left end when dks.fdy is set and from the right end otherwise,
        /// centred vertically on the track less 1 pixel.
        /// </summary>
        private void DrawSwitcher(Graphics gr)
        {
            switcherRect = new Rectangle(labelRect.X + Rectangle.Width / 2 - switcherImage.Width / 2, labelRect.Y + rendererSettings.scaleFont.Height + 5, switcherImage.Width, switcherImage.Height);
            gr.DrawImage(switcherImage, switcherRect);
            int indent = 5;
            if (dks != null && dks.fdy)
            {
                switcherSecondRect = new Rectangle(switcherRect.Left - circleImage.Width / 2 + indent, switcherRect.Bottom - switcherRect.Height / 2 - circleImage.Height / 2 - 1, circleImage.Width, circleImage.Height);
            }
            else
            {
                switcherSecondRect = new Rectangle(switcherRect.Right - circleImage.Width / 2 - indent, switcherRect.Bottom - switcherRect.Height / 2 - circleImage.Height / 2 - 1, circleImage.Width, circleImage.Height);
            }
            gr.DrawImage(switcherHovered ? circleHoverImage : circleImage, switcherSecondRect);
        }

        /// <summary>
        /// Label text is chosen in priority order: the dlo delegate, then in a cash items window
        /// pipDecimals or the instrument's formatPrice, then by display mode. Percentage mode uses
        /// the culture's N2 format, so 1234.5 gives 1,234.50% under an English culture. Log mode
        /// maps vi through edv first. Without an instrument the result is empty, except in the last
        /// branch, which uses double.ToString.
        /// </summary>
        public static string FormatScaleLabel(double vi, DrawParams advParamsObj, PriceDisplayMode seriesDataType, PriceScaleRenderer2 scaleRenderer)
        {
            ChartModel.AggregationOptions activeInstrument = advParamsObj.epd;

            string txt = string.Empty;
            if (scaleRenderer.dlo != null)
            {
                txt = scaleRenderer.dlo?.Invoke(vi);
            }
            else if (scaleRenderer.windowType == ma.CashItemsChartWindow)
            {
                if (scaleRenderer.pipDecimals != -1)
                {
                    txt = ChartModel.ValueFormatter.__n37f7c769a6fab850f05638a5(vi, scaleRenderer.pipDecimals);
                }
                else if (activeInstrument != null)
                {
                    txt = activeInstrument.formatPrice(vi, false);
                }
            }
            else
            {
                if (seriesDataType == PriceDisplayMode.SeriesPercentageChange)
                {
                    txt = vi.ToString("N2") + "%";
                }
                else if (seriesDataType == PriceDisplayMode.SeriesLog)
                {
                    double realLog = ((CashSeries)advParamsObj.epf.cyh).dyt.edv.__n56b206941bbf1cb2f0219acf(vi);
                    if (activeInstrument != null)
                        txt = activeInstrument.formatPrice(realLog, false);
                }
                else if (activeInstrument != null)
                {
                        txt = activeInstrument.formatPrice(vi, false);
                }
                else
                {
                    txt = vi.ToString();
                }
            }

            return txt;
        }

        /// <summary>
        /// Public entry to the protected CalcStep with the same arguments.
        /// </summary>
        public double CalculateStep(double maxV, double minV, double maxC, double minC, int itemheight = 38)
        {
            return CalcStep(maxV, minV, maxC, minC, itemheight);
        }

        /// <summary>
        /// The instrument rules apply only in price mode with an instrument. The step is raised to
        /// MinDelta and, for forex symbols with a nonzero pip size, raised to the pip size and
        /// passed through RoundTo with the pip size as precision.
        /// </summary>
        public double AdjustStepForInstrument(double step, ChartModel.AggregationOptions instrument, double activeInstrumentPipSize, PriceDisplayMode seriesDataType)
        {
            if (instrument != null && seriesDataType == PriceDisplayMode.SeriesPrice)
            {
                if (step < instrument.MinDelta)
                {
                    step = (double)instrument.MinDelta;
                }

                if (instrument.isForexSymbol())
                {
                    if (activeInstrumentPipSize != 0 && step < activeInstrumentPipSize)
                    {
                        step = (double)activeInstrumentPipSize;
                    }

                    if (activeInstrumentPipSize != 0)
                        step = (double)com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedNumeric.RoundTo((decimal)step, (decimal) activeInstrumentPipSize);
                }
            }


            // With dmm set, the step becomes dmo pips whenever it is less than twice that. For
            // example, pip 0.0001 and dmo 5 give 0.0005, so 0.0008 (ratio 1.6) becomes 0.0005
            // while 0.001 (ratio 2) is kept. This runs in every mode, and the !(>= 2) form also
            // catches a NaN ratio.
            if (rendererSettings.dmm)
            {
                var fiveOrOnePipSize = rendererSettings.dmo*activeInstrumentPipSize;
                if(!(step / fiveOrOnePipSize >= 2))
                    step = fiveOrOnePipSize;
            }

            return step;
        }        

        /// <summary>
        /// Returns the width the scale needs. It measures the labels for dks.fdm and dks.fdn, each
        /// with a '-' prepended, and keeps the wider one.
        /// </summary>
        public int MeasureLabelWidth(IChartSettings settings, Graphics gr, ChartModel.AggregationOptions instrument)
        {
            // After Draw hit an OverflowException, formatting is skipped and the width held in dls
            // is returned.
            if (overflowFlag)
            {
                return dls;
            }

            int maxWith = 0;
            PriceDisplayMode seriesDataType = 0;
            if ((windowType == ma.ChartWindow) || (windowType == ma.OverlayWindow))
            {
                seriesDataType = settings != null ? settings.eds : PriceDisplayMode.SeriesPrice;
            }
            else if (windowType == ma.CashItemsChartWindow)
            {
                seriesDataType = PriceDisplayMode.SeriesPrice;
            }

            double [] v = new double[] {dks.fdm, dks.fdn};
            for (int i =0 ; i < v.Length; i++)
            {
                string txt = string.Empty;
                if (dlo != null)
                {
                    txt = dlo.Invoke(v[i]);
                }
                else
                {
                    if (seriesDataType == PriceDisplayMode.SeriesPercentageChange)
                    {
                        txt = v[i].ToString("N2") + "%";
                    }
                    else if (seriesDataType == PriceDisplayMode.SeriesLog)
                    {
                        double realLog = settings.edv.__n56b206941bbf1cb2f0219acf(v[i]);
                        if (instrument != null)
                            txt = instrument.formatPrice(realLog, false);
                    }
                    else
                    {
                            if (instrument != null)
                                txt = instrument.formatPrice(v[i], false);
                    }
                }

                int width = (int)gr.MeasureString("-" + txt, rendererSettings.scaleFont).Width;

                if (maxWith < width)
                {
                    maxWith = width;
                }
            }

            // The width is never below that of the literal text Manual in the scale font, and 5
            // pixels of padding are then added.
            int txtMinPriceWidth = (int)gr.MeasureString("Manual", rendererSettings.scaleFont).Width;
            if (maxWith < txtMinPriceWidth)
            {
                maxWith = txtMinPriceWidth;
            }

            int txtWith = maxWith + 5;

            // In percentage mode the width only grows while the same instrument stays. A new
            // instrument resets it. With no instrument the stored description is kept.
            if (seriesDataType == PriceDisplayMode.SeriesPercentageChange && settings != null && settings.edt == 0 )
            {
                if (instrument != null && dlt != instrument.InstrumentDescription)
                {
                    dls = 0;
                }
                // For example, a stored 60 and a measured 52 return 60, while a measured 70 is
                // returned and stored. This method leaves dls untouched in other modes, so the
                // overflow path returns whatever dls last held.
                txtWith = Math.Max(dls, txtWith);
                dls = txtWith;
                if (instrument != null)
                    dlt = instrument.InstrumentDescription;
            }
            return txtWith;
        }

        /// <summary>
        /// Resolves to the dlu given to the constructor when there is no chart owner. In an overlay
        /// window it is the overlay's ffv.ezo, and dks must then be a MainChartWindow or the cast
        /// throws. Otherwise it is chartOwner.ehc.
        /// </summary>
        private IChartSettings ActiveSeriesSettings
        {
            get
            {
                if (chartOwner == null)
                    return dlu;
                
                return windowType == ma.OverlayWindow ? ((MainChartWindow) dks).ffv.ezo : chartOwner.ehc;
            }
        }

        /// <summary>
        /// No menu is returned when the scale is hidden, dks.fdw is set, the click is outside the
        /// scale or dms is off. The L and M entries and a separator are always added; the rest
        /// depend on the window type and on the kinds listed in dmv.
        /// </summary>
        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, ChartControl chart)
        {
            if (!Visible || dks.fdw || !Rectangle.Contains(e.Location) || !rendererSettings.dms)
            {
                return null;
            }

            var chart_items = new List<ContextMenuEntry>();

            chart_items.Add(new ContextMenuEntry(MenuItemFactory.evh(MenuItemKind.Study_L, dks, true)));
            chart_items.Add(new ContextMenuEntry(MenuItemFactory.evh(MenuItemKind.Study_M, dks, true)));
            chart_items.Add(new ContextMenuEntry(MenuItemFactory.evh(MenuItemKind.Study_Separator, null, true)));
            if (windowType != ma.OverlayWindow && !rendererSettings.dmv.Contains(MenuItemKind.Study_ManualAutoSwitch))
                chart_items.Add(new ContextMenuEntry(MenuItemFactory.evh(MenuItemKind.Study_ManualAutoSwitch, dks, true)));
            if (windowType == ma.ChartWindow)
            {
                if (!rendererSettings.dmv.Contains(MenuItemKind.Study_BorderSeparator)&& !Utils.__na1114268e938e041d10061c0)
                    chart_items.Add(new ContextMenuEntry(MenuItemFactory.evh(MenuItemKind.Study_BorderSeparator, null, true)));

                if (!rendererSettings.dmv.Contains(MenuItemKind.Study_GrabWindow))
                    chart_items.Add(new ContextMenuEntry(MenuItemFactory.evh(MenuItemKind.Study_GrabWindow, null, true)));
            }

            if (!rendererSettings.dmv.Contains(MenuItemKind.Study_CurrentYLine))
                chart_items.Add(new ContextMenuEntry(MenuItemFactory.evh(MenuItemKind.Study_CurrentYLine, dks, true)));

            if (windowType == ma.ChartWindow)
              chart_items.Add(new ContextMenuEntry(MenuItemFactory.evh(MenuItemKind.Prop_LegCaptions, dks, true)));

            if (ActiveSeriesSettings != null)
            {
                //cash items series in main chart window
                if (windowType == ma.ChartWindow || windowType == ma.OverlayWindow)
                {
                    chart_items.Add(new ContextMenuEntry(MenuItemFactory.evh(MenuItemKind.Study_Separator, null, true)));
                    // Each display mode entry carries the mode, the series settings and dks packed
                    // into an object array.
                    chart_items.Add(new ContextMenuEntry(MenuItemFactory.evh(MenuItemKind.Study_CIS, new object[] { PriceDisplayMode.SeriesPrice, ActiveSeriesSettings, dks }, true)));
                    chart_items.Add(new ContextMenuEntry(MenuItemFactory.evh(MenuItemKind.Study_CIS, new object[] { PriceDisplayMode.SeriesPercentageChange, ActiveSeriesSettings, dks }, true)));
                    chart_items.Add(new ContextMenuEntry(MenuItemFactory.evh(MenuItemKind.Study_CIS, new object[] { PriceDisplayMode.SeriesLog, ActiveSeriesSettings, dks }, true)));

                    // One delete entry per item in chartOwner.ehx is added, only on a right-hand
                    // scale with more than one item.
                    if (dld == mc.ScalePosition_Right && chartOwner != null && chartOwner.ehx.Count > 1)
                    {
                        chart_items.Add(new ContextMenuEntry(MenuItemFactory.evh(MenuItemKind.Study_Separator, null, true)));
                        for (int i = 0; i < chartOwner.ehx.Count; i++)
                        {
                            chart_items.Add(new ContextMenuEntry(MenuItemFactory.evh(MenuItemKind.Study_WindowDelete, chartOwner.ehx[i], true)));
                        }
                    }

                }
            }
            
            ContextMenuStrip contextMenu = new ContextMenuStrip();
            ContextMenuBuilder.eqh(contextMenu, chart_items, (IContextMenuHost)chart);

            __ne37d3b01bbc1285eb061d159.__n01cd99f78b3d01147a8ec52f.__ndd348c7b8277e3edbcf172d4(contextMenu.Items);
            return contextMenu;
        }

        /// <summary>
        /// The eia selection is updated before the visibility check. A chart window scale does this
        /// even while hidden, an overlay scale only when visible.
        /// </summary>
        public override bool ProcessMouseDown(ChartMouseEventArgs e)
        {
            if (chartOwner != null)
            {
                if (windowType == ma.ChartWindow && Rectangle.Contains(e.Location))
                {
                    chartOwner.eia = null;
                   
                }
                else
                {
                    if (Visible && windowType == ma.OverlayWindow && Rectangle.Contains(e.Location))
                    {
                        chartOwner.eia = ((MainChartWindow) dks).ffv;
                    }
                }
            }

            // Only a left-button press on a visible scale with dks.fdw clear goes further.
            // dragState is reset so that a press on the switcher does not arm a drag.
            if (!Visible || e.Button != MouseButtons.Left || dks.fdw) return false;
            dragStartPoint = e.Location;
            dragState = DragState.Drag_None;
            if (switcherSecondRect.Contains(e.Location) || switcherRect.Contains(e.Location))
            {
                if (e.eww != null && !e.eww.fdw)
                {
                    if (windowType == ma.OverlayWindow && chartOwner != null)
                    {
                        // Every window in chartOwner.ehx gets the same value, the inverse of this
                        // window's flag, so they switch together instead of each one toggling.
                        bool needToSelect = !dks.fdy;
                        for (int i = 0; i < chartOwner.ehx.Count; i++)
                        {
                            chartOwner.ehx[i].ezl.fdy = needToSelect;
                        }
                    }
                    else
                    {
                        dks.fdy = !dks.fdy;
                    }
                    return true;
                }
            }
            if (Rectangle.Contains(e.Location))
            {
                // The current values are snapshotted as the drag origin. ProcessMouseMove scales
                // from these, not from the live values, so successive moves do not compound.
                dragMaxStart = dks.fdm;
                dragMinStart = dks.fdn;
                dragState = DragState.Drag_Wait;
                if (chartOwner != null)
                {
                    if (windowType == ma.OverlayWindow)
                    {
                        chartOwner.eia = ((MainChartWindow) dks).ffv;
                    }
                    else
                    {
                        if (windowType == ma.ChartWindow)
                        {
                            chartOwner.eia = null;
                        }
                    }
                }
                return true;
            }

            return false;
        }

        public override bool ProcessMouseMove(ChartMouseEventArgs e)
        {
            if (!Visible) return false;

            // After a leave, or a move outside the scale, the first move re-anchors the drag at
            // the current point and values so the range does not jump.
            if (dragStartPending)
            {
                dragStartPoint = e.Location;
                dragMaxStart = dks.fdm;
                dragMinStart = dks.fdn;
                dragStartPending = false;
            }

            if ((dragState == DragState.Drag_Wait) && e.Location.X > Rectangle.Left &&
                 e.Location.X < Rectangle.Right &&
                 e.Location.Y > Rectangle.Top &&
                 e.Location.Y < Rectangle.Bottom)
            {
                // dragRatio is the vertical travel as a fraction of the scale height, and moves
                // under 1% are ignored.
                dragRatio = ((double)(e.Location.Y - dragStartPoint.Y) / ((double)Rectangle.Height));
                
                if (Math.Abs(dragRatio) > 0.01)
                {
                    // Both values move by half the ratio times their difference, in opposite
                    // directions. For example, dragMinStart 110 and dragMaxStart 100 with a
                    // 50-pixel drag on a 500-pixel scale give ratio 0.1 and dragDelta 0.5. The new
                    // values are 110.5 and 99.5, widening the span from 10 to 11 around 105;
                    // dragging the other way narrows it.
                    dragDelta = dragRatio * (dragMinStart - dragMaxStart) / 2.0;
                    // Any effective drag clears dks.fdy, the same flag the switcher toggles.
                    dks.fdy = false;
                    // Without series settings no log mapping is passed.
                    dks.SetMinMaxScale(dragMinStart + dragDelta, dragMaxStart - dragDelta, this.ActiveSeriesSettings != null && this.ActiveSeriesSettings.eds == PriceDisplayMode.SeriesLog ? this.ActiveSeriesSettings.edv : null, false);
                    e.ewx = true;
                }
            }
            else
            {
                dragStartPending = true;
            }

            // The switcher hover state selects the knob image, and e.ewx is set when it changes
            // and has not already been set by a drag.
            if (e.eww != null && !e.eww.fdw)
            {
                bool bla = switcherHovered;
                switcherHovered = switcherSecondRect.Contains(e.Location) || switcherRect.Contains(e.Location);
                if (!e.ewx && bla != switcherHovered)
                {
                    e.ewx = true;
                }
            }
            return base.ProcessMouseMove(e);
        }

        /// <summary>
        /// Runs the base handler, ends any drag and returns false.
        /// </summary>
        public override bool ProcessMouseUp(ChartMouseEventArgs e)
        {
            base.ProcessMouseUp(e);
            dragStartPending = false;
            dragState = DragState.Drag_None;
            return false;
        }

        /// <summary>
        /// Re-entering while a drag is still armed re-anchors it on the next move.
        /// </summary>
        public override void ProcessMouseEnter(EventArgs e)
        {
            base.ProcessMouseEnter(e);
            if (dragState == DragState.Drag_Wait)
            {
                dragStartPending = true;
            }
        }

        /// <summary>
        /// A double-click inside the scale requests auto scaling unless dks.fdw is set.
        /// </summary>
        public override bool ProcessMouseDoubleClick(ChartMouseEventArgs e)
        {
            if (!dks.fdw)
            {
                if (Rectangle.Contains(e.Location))
                {
                    dks.RequestAutoScale();
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Loads the switcher track and the normal and hover knob bitmaps from the current theme,
        /// and DrawSwitcher sizes its rectangles from them.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            switcherImage = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap("h_chart.switcher.path.png", false);
            circleImage = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap("h_chart.switcher.circle_default.png", false);
            circleHoverImage = AppCore.ThemeProvider.ThemeManager().__n80f9cd063983ebe8384d12d0.GetBitmap("h_chart.switcher.circle_hover.png", false);
        }

        /// <summary>
        /// Clears the delegate, window and owner references. The mouse, cursor and tooltip handlers
        /// dereference dks and must not run afterwards.
        /// </summary>
        public override void Dispose()
        {
            dlo = null;
            dks = null;
            if (chartOwner!= null)
            {
                chartOwner = null;
            }

            base.Dispose();
        }
        /// <summary>
        /// Returns a vertical resize cursor while a drag is armed and the pointer is inside, a hand
        /// over the switcher, and null otherwise. With dks.fdw set, the base cursor is used
        /// instead.
        /// </summary>
        internal override Cursor GetCursor(ChartMouseEventArgs e)
        {
            if (dks.fdw)
            {
                return base.GetCursor(e);
            }

            if ((dragState == DragState.Drag_Wait) && e.Location.X > Rectangle.Left &&
                 e.Location.X < Rectangle.Right &&
                 e.Location.Y > Rectangle.Top &&
                 e.Location.Y < Rectangle.Bottom)
            {
                return Cursors.SizeNS;
            }
            else
            {
                if (switcherSecondRect.Contains(e.Location) || switcherRect.Contains(e.Location))
                {
                    return Cursors.Hand;
                }

            }
            return null;
        }

        internal override TooltipInfo GetTooltip(ChartMouseEventArgs e)
        {
            if (dks.fdw || chartOwner == null || e == null) return null;
            // The action state is looked up for Study_L when dks.fdy is set and Study_M otherwise.
            // Its evp key gives the localized tooltip text.
            ActionState actionState =
                chartOwner.egw.GetAdvancedChartActionState(MenuItemFactory.evh(dks.fdy ? MenuItemKind.Study_L
                                                                  : MenuItemKind.Study_M, null, true));
            if (switcherSecondRect.Contains(e.Location) || switcherRect.Contains(e.Location))
            {
                // The icon side is the opposite of the scale side, and the tooltip is anchored to
                // switcherRect.
                bool isRightPos = (dld == mc.ScalePosition_Right);
                return new TooltipInfo(Localization.Localizer.
                                   __n8d65d341c7c2363f50df522e(actionState.evp),
                                                               isRightPos ? DrawingEnums.TooltipIcon.Left 
                                                                          : DrawingEnums.TooltipIcon.Right,
                                                               switcherRect);
            }
            return null;
        }

        /// <summary>
        /// Caches the localized auto and manual captions that Draw chooses between.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            autoLabel = Localization.Localizer.__n8d65d341c7c2363f50df522e("Chart.chartWindow.auto");
            manualLabel = Localization.Localizer.__n8d65d341c7c2363f50df522e("Chart.chartWindow.manual");
        }
    }
}
