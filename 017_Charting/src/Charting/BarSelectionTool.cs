namespace Charting
{
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using com.TalnoNor.Trading.AdvancedChartNamespace;

    /// <summary>
    /// Lets the user select bars on the chart and edit or remove them.
    /// </summary>
    public class BarSelectionTool : ChartIndicatorBase, IAutoscaleSource
    {
        private bool active = false;
        private int index = -1;
        private int indexFrom = -1;
        private int indexTo = -1;
        private List<int> indexList = new List<int>();
        private Brush brush;
        private AdvancedChartRenderer mainPriceRenderer;
        private Point mouseLocation = Point.Empty;
        private AdvancedChartControl advancedChart;

        /// <summary>
        /// Gets or sets a value indicating whether editing of instrument chart is started.
        /// If true, this item is shown on chart with highlighting.
        /// </summary>
        public bool IsActive
        {
            get
            {
                return this.active;
            }

            set
            {
                this.active = value;
            }
        }

        /// <summary>
        /// Gets or sets a loaded Instrument.
        /// </summary>
        public Trading.Orders.IInstrument Instrument { get; set; }

        /// <summary>
        /// Initializes a new instance of the BarSelectionTool class.
        /// </summary>
        /// <param name="mainPriceRenderer">Main price rendered that uses this item.</param>
        /// <param name="advancedChart">Advanced chart that uses this item.</param>
        public BarSelectionTool(AdvancedChartRenderer mainPriceRenderer, AdvancedChartControl advancedChart)
        {
            this.mainPriceRenderer = mainPriceRenderer;
            this.advancedChart = advancedChart;
            this.ThemeChanged();
        }

        /// <summary>
        /// Draws item using Graphics object.
        /// </summary>
        /// <param name="gr">Graphics object.</param>
        /// <param name="window">Window where it should be drawn.</param>
        /// <param name="windowsContainer">WindowContainer object.</param>
        /// <param name="advParams">Advanced params (MouseEventArgs e for some drawings).</param>
        public override void Draw(Graphics gr, ChartWindow window, ChartWindowManager windowsContainer, object advParams = null)
        {
            if (!this.Visible || window == null || !this.active)
            {
                return;
            }

            try
            {
                // advParams must be a DrawParams here; any other type throws, and the empty catch
                // below swallows it, so nothing is drawn.
                var chart = ((DrawParams)advParams).SeriesRenderer.Series as ChartSeries2;
                if (chart == null)
                {
                    return;
                }

                //collet of non-sequence candles
                if (this.indexList.Count > 0 || this.indexFrom != -1 || this.indexTo != -1)
                {
                    if (this.indexList.Count > 0)
                    {
                        for (int i = 0; i < this.indexList.Count; i++)
                        {
                            this.DrawerOneCandle(gr, window, chart, this.indexList[i]);
                        }
                    }

                    // Both range ends are set together during Shift moves, so when one is not -1
                    // the other is not either; a range of 5 to 7 highlights 3 bars.
                    if (this.indexFrom != -1 || this.indexTo != -1)
                    {
                        for (int i = 0; i <= (this.indexTo - this.indexFrom); i++)
                        {
                            this.DrawerOneCandle(gr, window, chart, this.indexFrom + i);
                        }
                    }
                }
                else
                {
                    this.DrawerOneCandle(gr, window, chart, this.index);
                }
            }
            catch
            {       
            }
        }

        private void DrawerOneCandle(Graphics gr, ChartWindow window, ChartSeries2 cashItemSeries, int index)
        {
            if (index >= 0)
            {
                System.Console.WriteLine(index);
                // These start values are overwritten by the out parameters; they only satisfy
                // definite assignment.
                int iCandlewidth = 0, iCandleSpace = 1;

                AdvancedChartRenderer.CalculateBarMetrics(window, out iCandleSpace, out iCandlewidth);
                long time = cashItemSeries.GetTimeExact(index, 0);
                // The highlight spans the full window height and one bar slot wide, bar space plus
                // bar width, starting at the bar's time coordinate.
                Rectangle rectangle = new Rectangle((int)window.FastReverseTimeScale.TimeToPixel(time, null), window.ClientRectangle.Top, iCandleSpace + iCandlewidth, window.ClientRectangle.Height);
                gr.FillRectangle(this.brush, rectangle);
            }
        }

        /// <summary>
        /// Processes mouse down event for this item.
        /// </summary>
        /// <param name="e">Event args.</param>
        /// <returns>Indicates whether we should pass current event to other items. True - stop at this item, False - continue,
        /// pass event to other items in chain.</returns>
        public override bool ProcessMouseDown(ChartHitMouseEventArgs e)
        {
            return base.ProcessMouseDown(e);
        }

        /// <summary>
        /// Processes mouse move event for this item.
        /// </summary>
        /// <param name="e">Event args.</param>
        /// <returns>Indicates whether we should pass current event to other items. True - stop at this item, False - continue,
        /// pass event to other items in chain.</returns>
        public override bool ProcessMouseMove(ChartHitMouseEventArgs e)
        {
            if (!this.Visible || !this.active)
            {
                return false;
            }

            if (e.CursorInObject != null)
            {
                if (e.CursorInObject.ClientRectangle.Contains(e.Location))
                {
                    var chart = this.mainPriceRenderer.Series as ChartSeries2;
                    this.mouseLocation = e.Location;
                    // The hovered bar index is refreshed on every move inside the window, whether
                    // or not a modifier key is held.
                    this.index =
                        (int)chart.TimeToIndex(e.CursorInObject.FastReverseTimeScale.PixelToTime(this.mouseLocation.X), null);

                    // While Shift is held the range only grows from the first bar toward the
                    // cursor; a cursor inside the range pulls in the nearer end. For range 10 to
                    // 20 with the cursor at 13, indexFrom becomes 13.
                    if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                    {
                        if (this.indexFrom == -1)
                        {
                            this.indexFrom = this.index;
                        }

                        if (this.indexTo == -1)
                        {
                            this.indexTo = this.index;
                        }

                        if (this.index < this.indexFrom)
                        {
                            this.indexFrom = this.index;
                        }

                        if (this.index > this.indexTo)
                        {
                            this.indexTo = this.index;
                        }

                        if (this.index > this.indexFrom && this.index < this.indexTo)
                        {
                            if (this.indexTo - this.index > this.index - this.indexFrom)
                            {
                                this.indexFrom = this.index;
                            }
                            else
                            {
                                this.indexTo = this.index;
                            }
                        }
                    }

                    e.CursorChanged = true;
                }
            }

            return base.ProcessMouseMove(e);
        }

        /// <summary>
        /// Processes mouse up event for this item.
        /// </summary>
        /// <param name="e">Event args.</param>
        /// <returns>Indicates whether we should pass current event to other items. True - stop at this item, False - continue,
        /// pass event to other items in chain.</returns>
        public override bool ProcessMouseUp(ChartHitMouseEventArgs e)
        {
            if (!this.Visible || e.Button != MouseButtons.Left || !this.active)
            {
                return base.ProcessMouseUp(e);
            }

            e.CursorChanged = true;

            return base.ProcessMouseUp(e);
        }

        /// <summary>
        /// Processes mouse double click event for this item.
        /// </summary>
        /// <param name="e">Event args.</param>
        /// <returns>Indicates whether we should pass current event to other items. True - stop at this item, False - continue,
        /// pass event to other items in chain.</returns>
        public override bool ProcessMouseDoubleClick(ChartHitMouseEventArgs e)
        {
            if (!this.Visible || e.Button != MouseButtons.Left || !this.active || !this.advancedChart.MainWindow.ClientRectangle.Contains(e.Location))
            {
                return base.ProcessMouseDoubleClick(e);
            }

            this.ApplyEditAction(AdvancedChartEditBarsEnum.EditBar);

            return true;
        }

        /// <summary>
        /// Processes mouse click event for this item.
        /// </summary>
        /// <param name="e">Event args.</param>
        /// <returns>Indicates whether we should pass current event to other items. True - stop at this item, False - continue,
        /// pass event to other items in chain.</returns>
        public override bool ProcessMouseClick(ChartHitMouseEventArgs e)
        {
            // Shift-clicks are ignored here because Shift builds a range through mouse moves and
            // is committed on key up.
            if (!this.Visible || e.Button != MouseButtons.Left || !this.active || (Control.ModifierKeys & Keys.Shift) == Keys.Shift)
            {
                return base.ProcessMouseClick(e);
            }

            if (!this.advancedChart.MainWindow.ClientRectangle.Contains(e.Location))
            {
                return base.ProcessMouseClick(e);
            }
            
            // Ctrl-click toggles the hovered bar in the list; a plain click clears both the range
            // and the list.
            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                if (this.indexList.Contains(this.index))
                {
                    this.indexList.Remove(this.index);
                }
                else
                {
                    this.indexList.Add(this.index);
                }
            }
            else
            {
                this.indexFrom = -1;
                this.indexTo = -1;
                this.indexList.Clear();
            }

            return true;
        }

        /// <summary>
        /// Processes mouse leave event for this item.
        /// </summary>
        /// <param name="e">Event args.</param>
        public override void ProcessMouseLeave(System.EventArgs e)
        {
            this.mouseLocation = System.Drawing.Point.Empty;
        }

        public override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Delete)
            {
                // Delete does nothing when neither a hovered bar nor a range exists.
                if(this.index == -1 && this.indexFrom == -1 && this.indexTo == -1)
                {
                    return;
                }

                this.ApplyEditAction(AdvancedChartEditBarsEnum.RemoveBar);
            }
        }

        public override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyCode != Keys.ShiftKey)
            {
                return;
            }

            // Releasing Shift moves the range into the list without duplicates, then resets the
            // range so a new one can start.
            if (this.indexFrom == -1 || this.indexTo == -1)
            {
                return;
            }

            for (int i = 0; i <= (this.indexTo - this.indexFrom); i++)
            {
                int indx = this.indexFrom + i;
                if (!this.indexList.Contains(indx))
                {
                    this.indexList.Add(indx);
                }
            }

            this.indexFrom = -1;
            this.indexTo = -1;

            return;
        }

        /// <summary>
        /// Actions for change theme.
        /// </summary>
        public override void ThemeChanged()
        {
            // The highlight colour is the theme's tool colour at alpha 128, so bars stay visible
            // beneath it.
            this.brush?.Dispose();
            this.brush = new SolidBrush(Color.FromArgb(128, ThemeManager.Instance.ActiveTheme.Colors.Chart_ToolsDefaultColor));
        }

        /// <summary>
        /// Disposes the item.
        /// </summary>
        public override void Dispose()
        {
            this.advancedChart = null;
            this.Instrument = null;
            this.brush?.Dispose();
            base.Dispose();
        }

        /// <summary>
        /// Gets mouse cursor to be used when mouse is on this item.
        /// </summary>
        /// <param name="e">Event args that can be used for decision about returned cursor.</param>
        /// <returns>Cursor to be used or null.</returns>
        internal override System.Windows.Forms.Cursor GetCursor(ChartHitMouseEventArgs e)
        {
            if (this.Visible && this.active)
            {
                if (this.advancedChart.MainWindow.ClientRectangle.Contains(e.Location))
                {
                    return System.Windows.Forms.Cursors.Hand;
                }
            }

            return null;
        }

        internal void ApplyEditAction(AdvancedChartEditBarsEnum advancedChartEditBarsEnum)
        {
            var chart = this.mainPriceRenderer.Series as ExtraDataSeries;
            // The hovered chart index is mapped to a series index; the bar bounds below are read
            // with the unmapped hovered index.
            int index = chart.GetIndex(this.index, CompareMode.Exact);
            decimal low = 0;
            decimal high = 0;
            chart.GetBarBounds(this.index, ref low, ref high);
            if (chart != null)
            {
                switch (advancedChartEditBarsEnum)
                {
                    case AdvancedChartEditBarsEnum.EditBar:
                        App.Charting.EditBarScreen form = new App.Charting.EditBarScreen(this.advancedChart, chart, index, (double)low, (double)high);
                        form.ShowDialog();
                        this.advancedChart.RequestRedraw();
                        break;
                    case AdvancedChartEditBarsEnum.RemoveBar:
                        if (indexList.Count > 0)
                        {
                            // Listed bars are removed in ascending order, and a failure on one bar
                            // is skipped so the rest are still removed.
                            indexList.Sort();
                            for (int i = 0; i < indexList.Count; i++)
                            {
                                try
                                {
                                    index = chart.GetIndex(indexList[i], CompareMode.Exact);
                                    this.PrimitiveRemoveIndex(chart, index);
                                }
                                catch
                                {
                                }
                            }

                            this.indexFrom = -1;
                            this.indexTo = -1;
                            this.indexList.Clear();
                        }
                        else
                        {
                            if (this.index >= 0)
                            {
                                this.PrimitiveRemoveIndex(chart, index);
                            }
                        }

                        break;
                    // Clearing editedDates drops every edited and removed bar at once.
                    case AdvancedChartEditBarsEnum.ResetAllChanges:
                        chart.ForecastBars.Clear();
                        this.advancedChart.RequestRedraw();
                        break;
                    case AdvancedChartEditBarsEnum.FinishEditing:
                        this.active = false;
                        this.advancedChart.RequestRedraw();
                        break;
                }
            }
        }

        private void PrimitiveRemoveIndex(ExtraDataSeries series, int index)
        {
            if (index < 0)
            {
                return;
            }

            // A bar is marked removed by storing an interval item for it in editedDates under its
            // index (the bar's borders without prices: an empty bar), so an index already present
            // is overwritten.
            Charting3.BaseInterval candle = new Charting3.BaseInterval(series.CashItem.GetInterval(index));
            series.ForecastBars[index] = candle;
            this.index = -1;
            this.advancedChart.RequestRedraw();
        }

        public bool HasCustomBars()
        {
            var chart = this.mainPriceRenderer.Series as ExtraDataSeries;
            return chart != null && chart.ForecastBars.Count > 0;
        }

        public List<Charting3.BaseInterval> GetCustomBars()
        {
            var chart = this.mainPriceRenderer.Series as ExtraDataSeries;
            if (chart != null)
            {
                // Cached data is flushed before the edited bars are copied out.
                chart.FlushCachedData();
                return chart.ForecastBars.Values.ToList();
            }

            return null;
        }

        public void ClearCustomBars()
        {
            var chart = this.mainPriceRenderer.Series as ExtraDataSeries;
            if (chart != null)
            {
                chart.ForecastBars.Clear();
            }
        }
    }
}
