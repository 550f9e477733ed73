/*
 * Groups several plot windows that follow the chart's HChartWindow and draws them as one chart
 * element. Draw copies the host's scale, display mode and tick step into each plot and clones the
 * draw parameters per plot with that plot's own calculations and renderer. It then adds optional
 * custom-spread price labels and lets the plot draw its children. FindMinMax merges the
 * non-overlay plots' ranges for autoscaling. Mouse and context-menu events go to the base first
 * and then to each plot's elements in order, while RelayoutPlots and RefreshPlots push layout and
 * autoscale into every plot.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Charting
{
    public class PlotGroup : ChartElement
    {
        /// <summary>
        /// Plots are drawn, routed and laid out in list order.
        /// </summary>
        private List<MainChartWindow> _ovElements;
        private AdvancedChart2 _chart;

        public PlotGroup(AdvancedChart2 chart)
        {
            _ovElements = new List<MainChartWindow>();
            _chart = chart;
        }

        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            // advParams must be a DrawParams carrying the chart, since the cast fails for any
            // other value. The chart used for drawing comes from the parameters, not from _chart.
            AdvancedChart2 chart = ((DrawParams)advParams).Chart;
            ChartWindow2 wnd = chart.HChartWindow;

            for (int i = 0; i < _ovElements.Count; i++)
            {
                // Only non-overlay plots take the host window's scale range and X display mode;
                // every plot takes the tick step.
                if (!_ovElements[i].Axle.IsOverlayElement)
                {
                    _ovElements[i].SetMinMaxScale(wnd.ScaleLeft, wnd.ScaleRight, null, false);
                    _ovElements[i].Axle.XAxle.DisplayMode = chart.pAdvXAxle.DisplayMode;
                }

                _ovElements[i].Axle.XAxle.TickStep = chart.pAdvXAxle.TickStep;

                DrawParams psClone = null;
                if (advParams is DrawParams params1)
                {
                    // Each plot draws with its own clone, so setting its calculations holder and
                    // renderer doesn't change the parameters the other plots receive.
                    psClone = (DrawParams)params1.Clone();
                    psClone.CalculationsHolder = _ovElements[i].Axle.CalculationsHolder;
                    psClone.Renderer = _ovElements[i].Axle.Renderer;
                }

                // A spread label is built only for a plot that uses a custom spread and has a
                // calculations holder with a last quote. The plot must also be either its holder's
                // selected overlay or not an overlay at all.
                if (_ovElements[i].Axle.UseCustomSpread == true && psClone.CalculationsHolder != null)
                {
                    if (_ovElements[i].Axle == _ovElements[i].Axle.OverlayElementHolder.SelectedOverlay || _ovElements[i].Axle.IsOverlayElement == false)
                    {
                        if (psClone.CalculationsHolder.LastQuote != null)
                        {
                            double customSpread = psClone.CalculationsHolder.LastQuote.BidSpread(psClone.DataCandleService, psClone.CalculationsHolder);
                            // The bid spread is the default; mode 4 replaces it with the last
                            // spread and mode 1000 with the ask spread.
                            switch (_ovElements[i].Axle.CustomSpreadMode)
                            {
                                case 4:
                                    customSpread = psClone.CalculationsHolder.LastQuote.LastSpread(psClone.DataCandleService, psClone.CalculationsHolder);
                                    break;
                                case 1000:
                                    customSpread = psClone.CalculationsHolder.LastQuote.AskSpread(psClone.DataCandleService, psClone.CalculationsHolder);
                                    break;
                            }
                            string sCustomSpread = psClone.CalculationsHolder.formatPrice(customSpread, true);
                            var series = _ovElements[i].Axle.Renderer.Series as CashSeries;
                            // The price display mode comes from the renderer's series when that
                            // series is a CashSeries, and is Standard otherwise.
                            var cbPriceMode = series != null ? series.XAxle.DisplayMode : PriceDisplayMode.Standard;
                            switch (cbPriceMode)
                            {
                                case PriceDisplayMode.Percent:
                                    customSpread = series.XAxle.PercentBase.Calculate(customSpread);
                                    // Percent mode converts the value and rewrites the text, so
                                    // 1.5 becomes "1.50%". Points mode converts only the value, so
                                    // the text keeps the price format.
                                    sCustomSpread = customSpread.ToString("N2") + "%";
                                    break;
                                case PriceDisplayMode.Points:
                                    customSpread = series.XAxle.PointsBase.Calculate(customSpread);
                                    break;
                            }

                            // An overlay's label goes into its own clone, while a non-overlay
                            // plot's label goes into the shared parameters passed in.
                            if (_ovElements[i].Axle.IsOverlayElement == true)
                            {
                                psClone.ValueScalesMarks.Add(new PriceLabel(LabelStyle.ComparedSymbol,
                                    customSpread,
                                    _ovElements[i].Axle.ComparisonColor,
                                    sCustomSpread, null, null, null, -1));
                            }
                            else if (advParams is DrawParams drawParams)
                            {
                                drawParams.ValueScalesMarks.Add(new PriceLabel(LabelStyle.ComparedSymbol,
                                    customSpread,
                                    _ovElements[i].Axle.ComparisonColor,
                                    sCustomSpread, null, null, null, -1));
                            }
                        }
                    }
                }
                _ovElements[i].DrawChildren(gr, chart.WindowsContainer, psClone);
            }

        }

        public override bool UseInAutoscale
        {
            // Always reports true; the setter still passes the value on to the base.
            get => true;
            set => base.UseInAutoscale = value;
        }

        public void RefreshPlots()
        {
            for (int i = 0; i < _ovElements.Count; i++)
            {
                _ovElements[i].UpdateAutoScale();
            }
        }

        public override bool FindMinMax(out double min, out double max, ChartWindow2 window)
        {
            bool useInAutoscale = true;
            bool contains = false;

            // With no contributing plot, the method returns false and leaves min at
            // double.MaxValue and max at double.MinValue, so callers must check the result before
            // using them.
            min = double.MaxValue;
            max = double.MinValue;

            if (_ovElements.Count == 0)
            {
                return contains;
            }

            foreach (MainChartWindow plot in _ovElements)
            {
                // Overlays, hidden renderers, renderers not used in autoscale and renderers that
                // find no range are left out. The rest merge into the smallest min and the largest
                // max; for example, ranges 10–20 and 15–30 give 10–30.
                if (plot.Axle.IsOverlayElement || !plot.Axle.Renderer.Visible)
                {
                    continue;
                }

                AdvancedChartRenderer renderer = plot.Axle.Renderer;
                if (!renderer.UseInAutoscale || !renderer.FindMinMax(out var val_min, out var val_max, plot))
                {
                    continue;
                }

                if (val_min < min)
                {
                    min = val_min;
                }
                if (val_max > max)
                {
                    max = val_max;
                }

                // Becomes true once any plot contributes a range.
                contains |= useInAutoscale;
            }

            return contains;
        }

        public override bool ProcessMouseMove(ChartMouseEventArgs e)
        {
            bool result = base.ProcessMouseMove(e);

            // The first element that reports the move as handled ends the search, and true is
            // returned; false means no element handled it. The down, up and context-menu handlers
            // below follow the same order.
            if (!result)
            {
                for (int i = 0; i < _ovElements.Count; i++)
                {
                    for (var j = 0; j < _ovElements[i].FullElements.Count; j++)
                    {
                        result = _ovElements[i].FullElements[j].ProcessMouseMove(e);
                        if (result)
                        {
                            return result;
                        }
                    }
                }
            }
            return result;
        }
        public override bool ProcessMouseDown(ChartMouseEventArgs e)
        {
            bool result = base.ProcessMouseDown(e);

            if (!result)
            {
                for (int i = 0; i < _ovElements.Count; i++)
                {
                    for (var j = 0; j < _ovElements[i].FullElements.Count; j++)
                    {
                        result = _ovElements[i].FullElements[j].ProcessMouseDown(e);
                        if (result)
                        {
                            return result;
                        }
                    }
                }
            }
            return result;
        }
        public override bool ProcessMouseUp(ChartMouseEventArgs e)
        {
            bool result = base.ProcessMouseUp(e);

            if (!result)
            {
                for (int i = 0; i < _ovElements.Count; i++)
                {
                    for (var j = 0; j < _ovElements[i].FullElements.Count; j++)
                    {
                        result = _ovElements[i].FullElements[j].ProcessMouseUp(e);
                        if (result)
                        {
                            return result;
                        }
                    }
                }
            }
            return result;
        }

        public override void ProcessMouseEnter(System.EventArgs e)
        {
            base.ProcessMouseEnter(e);

            // Enter and leave are passed to every element of every plot, not only to the first one
            // that reacts.
            for (int i = 0; i < _ovElements.Count; i++)
            {
                for (var j = 0; j < _ovElements[i].FullElements.Count; j++)
                {
                    _ovElements[i].FullElements[j].ProcessMouseEnter(e);
                }
            }
        }

        public override void ProcessMouseLeave(System.EventArgs e)
        {
            base.ProcessMouseLeave(e);

            for (int i = 0; i < _ovElements.Count; i++)
            {
                for (var j = 0; j < _ovElements[i].FullElements.Count; j++)
                {
                    _ovElements[i].FullElements[j].ProcessMouseLeave(e);
                }
            }
        }

        public override ContextMenuStrip GetContextMenu(MouseEventArgs e, ChartControl chart)
        {
            ContextMenuStrip result = base.GetContextMenu(e, chart);
            if (result == null)
            {
                for (int i = 0; i < _ovElements.Count; i++)
                {
                    for (var j = 0; j < _ovElements[i].FullElements.Count; j++)
                    {
                        result = _ovElements[i].FullElements[j].GetContextMenu(e, chart);
                        if (result != null)
                        {
                            return result;
                        }
                    }
                }
            }
            return result;
        }

        public void RelayoutPlots()
        {
            for (int i = 0; i < _ovElements.Count; i++)
            {
                // Each plot takes the HChartWindow rectangle before laying out, so all plots share
                // its area. This reads _chart and so must run before Dispose clears it.
                _ovElements[i].ClientRect = _chart.HChartWindow.ClientRect;
                _ovElements[i].OnLayout(null);
            }
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            // Theme changes are passed on to each plot.
            foreach (MainChartWindow el in _ovElements)
            {
                el.ThemeChanged();
            }
        }

        public override void Dispose()
        {
            _chart = null;
            base.Dispose();
        }
    }
}
