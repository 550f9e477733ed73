/*
 * Chart elements that draw into a chart window and react to mouse and keyboard input.
 * RendererGroup draws a list of child elements and takes its autoscale flag and range from the
 * first child, while DockableElement only holds docking, size and rectangle values.
 * SelectedBarsRenderer, while editing is on, tracks a hovered bar, a Shift range and a Ctrl-picked
 * set of bar indices, paints translucent columns over them, and turns double-click, Delete and the
 * other edit actions into entries in the override series' EditedBars. SessionHighlightRenderer
 * fills runs of non-paused intervals, and ChildRendererHost draws its child renderers filtered by
 * area and merges their ranges for autoscaling.
 */
namespace Charting
{
    using AppCore;
    using ChartDialogs;
    using ChartModel;
    using com.TalnoNor.Trading.AdvancedChartNamespace;
    using com.TalnoNor.Trading.util;
    using Localization;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using TimeUtils;

    public partial class RendererGroup : DockableElement
    {
        /// <summary>
        /// Creates the empty child list that Draw, UseInAutoscale and FindMinMax read without a
        /// null check.
        /// </summary>
        public RendererGroup()
        {
            this.children = new List<ChartElement>();
        }

        public List<ChartElement> Children
        {
            get
            {
                return this.children;
            }
        }

        /// <summary>
        /// A hidden group draws nothing; otherwise children draw in list order with the same
        /// advParams, so later children paint over earlier ones.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (!this.Visible)
            {
                return;
            }

            foreach (ChartElement child in this.children)
            {
                child.Draw(gr, window, windowsContainer, advParams);
            }
        }

        /// <summary>
        /// With at least one child the flag comes from the first child only, so a value given to
        /// the setter is stored in the base and only read back while the group is empty.
        /// </summary>
        public override bool UseInAutoscale
        {
            get
            {
                if (this.children.Count > 0)
                {
                    return this.children[0].UseInAutoscale;
                }

                return base.UseInAutoscale;
            }

            set
            {
                base.UseInAutoscale = value;
            }
        }

        /// <summary>
        /// Only the first child's range is used for autoscaling; other children are ignored, and an
        /// empty group falls back to the base result.
        /// </summary>
        public override bool FindMinMax(
          out double min,
          out double max,
          ChartWindow2 window)
        {
            if (this.children.Count > 0)
            {
                return this.children[0].FindMinMax(out min, out max, window);
            }

            return base.FindMinMax(out min, out max, window);
        }
    }

    public partial class DockableElement : ChartElement, IDockable
    {
        public DockableElement()
        {
            this.Docking = DockStyle.None;
        }

        public virtual DockStyle Docking
        {
            get
            {
                return this.docking;
            }

            set
            {
                this.docking = value;
            }
        }

        public virtual Size Size
        {
            get
            {
                return this.size;
            }

            set
            {
                this.size = value;
            }
        }

        public virtual Rectangle Rectangle
        {
            get
            {
                return this.rectangle;
            }

            set
            {
                this.rectangle = value;
            }
        }
    }

    public partial class SelectedBarsRenderer : ChartElement, IEditable
    {
        public bool IsEditing
        {
            get
            {
                return this.isEditing;
            }

            set
            {
                this.isEditing = value;
            }
        }

        public AggregationOptions Instrument
        {
            get
            {
                return this.instrumentInfo;
            }

            set
            {
                this.instrumentInfo = value;
            }
        }

        /// <summary>
        /// The value -1 means "none" for the hovered bar and both ends of the Shift range.
        /// ThemeChanged is called here because it creates the highlight brush that DrawEditorBar
        /// fills with.
        /// </summary>
        public SelectedBarsRenderer(AdvancedChartRenderer mainPriceRenderer, AdvancedChart2 advancedChart)
        {
            this.hoveredIndex = -1;
            this.selectionStart = -1;
            this.selectionEnd = -1;
            this.selectedIndices = new List<int>();

            this.mainPriceRenderer = mainPriceRenderer;
            this.advancedChart = advancedChart;

            this.ThemeChanged();
        }

        /// <summary>
        /// Paints only while editing. The series comes from the DrawParams price renderer rather
        /// than from mainPriceRenderer, and advParams is cast directly; any exception, including a
        /// wrong advParams type, is caught and ignored so the call returns quietly.
        /// </summary>
        public override void Draw(
          Graphics gr,
          ChartWindow2 window,
          WindowsContainer windowsContainer,
          object advParams = null)
        {
            if (!this.Visible
             || window == null
             || !IsEditing)
            {
                return;
            }

            try
            {
                CashSeries cashItemSeries = ((DrawParams)advParams).PriceRenderer.RenderingObject as CashSeries;
                if (cashItemSeries == null)
                {
                    return;
                }

                // Any Ctrl-picked index or pending Shift range suppresses the hover highlight. A
                // bar in both sets is filled twice, so with the half-transparent brush it shows
                // darker.
                if (selectedIndices.Count > 0
                 || selectionStart != -1
                 || selectionEnd != -1)
                {
                    if (selectedIndices.Count > 0)
                    {
                        for (int i = 0; i < selectedIndices.Count; i++)
                            DrawEditorBar(gr, window, cashItemSeries, selectedIndices[i]);
                    }

                    if (selectionStart != -1
                     || selectionEnd != -1)
                    {
                        // The range is inclusive, e.g. start 5 and end 8 paint bars 5, 6, 7 and 8.
                        // Both ends are set together in ProcessMouseMove and cleared together
                        // elsewhere, so the loop never runs with only one end set.
                        for (int index = 0;
                          index <= selectionEnd - selectionStart;
                          index++)
                        {
                            DrawEditorBar(gr, window, cashItemSeries, selectionStart + index);
                        }
                    }
                }
                else if (hoveredIndex >= 0)
                {
                    DrawEditorBar(gr, window, cashItemSeries, hoveredIndex);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Negative indices are skipped. The column's left edge is the screen x of the bar's exact
        /// time, its width is the bar width plus the calculated extra width, and it spans the full
        /// content height.
        /// </summary>
        void DrawEditorBar(Graphics gr, ChartWindow2 window, CashSeries cashItemSeries, int index)
        {
            if (index >= 0)
            {
                Console.WriteLine(index);

                int calcedWidth = 0;
                int barWidth = 1;
                AdvancedChartRenderer.CalculateBarWidths(window, out barWidth, out calcedWidth);

                long unixTime = cashItemSeries.GetTimeExact(index, 0);

                Rectangle rect = 
                    new Rectangle(
                    (int)window.HorizontalScale.ValueToScreen((decimal)unixTime, null),
                    window.ContentRectangle.Top,
                    barWidth + calcedWidth,
                    window.ContentRectangle.Height);

                gr.FillRectangle(highlightBrush, rect);
            }
        }

        public override bool ProcessMouseDown(ChartMouseEventArgs e)
        {
            return base.ProcessMouseDown(e);
        }

        /// <summary>
        /// Inside the content rectangle, the mouse x is turned into a scale value and then into a
        /// bar index of the main price series, which becomes hoveredIndex; the event is marked
        /// handled for the affined window.
        /// </summary>
        public override bool ProcessMouseMove(ChartMouseEventArgs e)
        {
            if (!Visible
             || !IsEditing)
            {
                return false;
            }

            if (e.AffinedWindow != null)
            {
                if (e.AffinedWindow.ContentRectangle.Contains(e.Location))
                {
                    CashSeries cashItemSeries = mainPriceRenderer.RenderingObject as CashSeries;

                    lastMouseLocation = e.Location;

                    hoveredIndex = (int)cashItemSeries.TimeToBarIndex(
                       e.AffinedWindow.HorizontalScale.ScreenToValue(lastMouseLocation.X), null);

                    // While Shift is held, the first move seeds both ends at the hovered bar and a
                    // bar outside the range extends the nearer end. A bar strictly inside moves
                    // the closer end to it: with 10..20, hovering 13 gives 13..20, hovering 17
                    // gives 10..17, and a tie at 15 moves the end, giving 10..15.
                    if ((Control.ModifierKeys & Keys.Shift) == Keys.Shift)
                    {
                        if (selectionStart == -1)
                        {
                            selectionStart = hoveredIndex;
                        }

                        if (selectionEnd == -1)
                        {
                            selectionEnd = hoveredIndex;
                        }

                        if (hoveredIndex < selectionStart)
                        {
                            selectionStart = hoveredIndex;
                        }

                        if (hoveredIndex > selectionEnd)
                        {
                            selectionEnd = hoveredIndex;
                        }

                        if (hoveredIndex > selectionStart && hoveredIndex < selectionEnd)
                        {
                            if (selectionEnd - hoveredIndex > hoveredIndex - selectionStart)
                            {
                                selectionStart = hoveredIndex;
                            }
                            else
                            {
                                selectionEnd = hoveredIndex;
                            }
                        }
                    }

                    e.AffinedHandled = true;
                }
            }

            return base.ProcessMouseMove(e);
        }

        /// <summary>
        /// A left-button release while editing is marked handled; every path still returns the base
        /// result.
        /// </summary>
        public override bool ProcessMouseUp(ChartMouseEventArgs e)
        {
            if (!Visible
                || e.Button != MouseButtons.Left
                || !IsEditing)
            {
                return base.ProcessMouseUp(e);
            }

            e.AffinedHandled = true;
            return base.ProcessMouseUp(e);
        }

        /// <summary>
        /// A left double-click inside the main window's content opens the bar editor for the
        /// hovered bar and reports the event as consumed.
        /// </summary>
        public override bool ProcessMouseDoubleClick(ChartMouseEventArgs e)
        {
            if (!Visible
                || e.Button != MouseButtons.Left
                || !IsEditing
                || !advancedChart.MainWindow.ContentRectangle.Contains(e.Location))
            {
                return base.ProcessMouseDoubleClick(e);
            }

            ApplyEditAction(AdvancedChartEditBarsEnum.EditBar);
            return true;
        }

        /// <summary>
        /// Shift-clicks are left to the base because ProcessMouseMove builds the Shift range. Ctrl
        /// toggles the hovered index in selectedIndices, even -1 after a removal, which
        /// DrawEditorBar then skips; a plain click clears the range and all picked indices.
        /// </summary>
        public override bool ProcessMouseClick(ChartMouseEventArgs e)
        {
            if (!Visible
             || e.Button != MouseButtons.Left
             || !IsEditing
             || (Control.ModifierKeys & Keys.Shift) == Keys.Shift
             || !advancedChart.MainWindow.ContentRectangle.Contains(e.Location))
            {
                return base.ProcessMouseClick(e);
            }

            if ((Control.ModifierKeys & Keys.Control) == Keys.Control)
            {
                if (selectedIndices.Contains(hoveredIndex))
                {
                    selectedIndices.Remove(hoveredIndex);
                }
                else
                {
                    selectedIndices.Add(hoveredIndex);
                }
            }
            else
            {
                selectionStart = -1;
                selectionEnd = -1;
                selectedIndices.Clear();
            }

            return true;
        }

        /// <summary>
        /// Only the stored mouse location is cleared; the hovered index and any selection stay as
        /// they are.
        /// </summary>
        public override void ProcessMouseLeave(EventArgs e)
        {
            lastMouseLocation = Point.Empty;
        }

        /// <summary>
        /// Delete acts only when there is a hovered bar or a pending range. RemoveBar works on
        /// selectedIndices, so a Shift range counts once OnKeyUp has merged it; until then only the
        /// hovered bar is removed.
        /// </summary>
        public override void OnKeyDown(KeyEventArgs e)
        {
            if (e.KeyCode != Keys.Delete)
            {
                return;
            }

            if (hoveredIndex == -1
             && selectionStart == -1 && selectionEnd == -1)
            {
                return;
            }

            ApplyEditAction(AdvancedChartEditBarsEnum.RemoveBar);
        }

        /// <summary>
        /// Releasing Shift moves the pending range into selectedIndices without duplicates and
        /// clears it, e.g. range 3..5 with {4} already picked gives {4, 3, 5}.
        /// </summary>
        public override void OnKeyUp(KeyEventArgs e)
        {
            if (e.KeyCode != Keys.ShiftKey)
            {
                return;
            }

            if (selectionStart == -1 || selectionEnd == -1)
            {
                return;
            }

            for (int i = 0; i <= selectionEnd - selectionStart; i++)
            {
                int index = selectionStart + i;
                if (!selectedIndices.Contains(index))
                {
                    selectedIndices.Add(index);
                }
            }

            selectionStart = -1;
            selectionEnd = -1;
        }

        /// <summary>
        /// Disposes the previous brush before replacing it with a half-transparent (alpha 128)
        /// version of the theme's tools color.
        /// </summary>
        public override void ThemeChanged()
        {
            if (highlightBrush != null)
            {
                highlightBrush.Dispose();
            }

            highlightBrush =
              new SolidBrush(
                 Color.FromArgb(
                    128,
                    ThemeProvider.ThemeManager().DefaultChart.Chart_ToolsDefaultColor));
        }

        /// <summary>
        /// Drops the chart and instrument references and disposes the brush before the base
        /// cleanup.
        /// </summary>
        public override void Dispose()
        {
            advancedChart = null;
            instrumentInfo = null;
            if (highlightBrush != null)
            {
                highlightBrush.Dispose();
                highlightBrush = null;
            }

            base.Dispose();
        }

        /// <summary>
        /// Shows a hand cursor over the main window's content while editing and returns null in
        /// every other case.
        /// </summary>
        internal override Cursor GetCursor(ChartMouseEventArgs e)
        {
            if (Visible && IsEditing)
            {
                if (advancedChart.MainWindow.ContentRectangle.Contains(e.Location))
                {
                    return Cursors.Hand;
                }
            }

            return null;
        }

        /// <summary>
        /// Needs the price renderer to hold an OverrideSeries. The hovered bar's exact time and its
        /// open/close bounds are read before the switch for every action, but only EditBar passes
        /// them on.
        /// </summary>
        internal void ApplyEditAction(AdvancedChartEditBarsEnum advancedChartEditBarsEnum)
        {
            OverrideSeries cashItemSeries = mainPriceRenderer.RenderingObject as OverrideSeries;
            if (cashItemSeries == null)
            {
                return;
            }

            int dateUnix = cashItemSeries.GetBarTime(hoveredIndex, SearchMode.Exact);

            decimal o = 0m;
            decimal c = 0m;

            cashItemSeries.GetBarBounds(hoveredIndex, ref o, ref c);

            if (cashItemSeries != null)
            {
                switch (advancedChartEditBarsEnum)
                {
                    case AdvancedChartEditBarsEnum.EditBar:

                        BarEditorForm barEditorForm = 
                            new BarEditorForm(advancedChart, dateUnix, (double)o, (double)c);
                        // The editor is modal, so the redraw runs after it closes.
                        barEditorForm.ShowDialog();
                        advancedChart.RequestRedraw();
                        break;

                    // With picked indices, each one is turned into its bar time and removed; a
                    // failure on one bar is ignored and the rest still run, and the whole
                    // selection is cleared afterwards. Without picked indices only the hovered
                    // bar's time is removed.
                    case AdvancedChartEditBarsEnum.RemoveBar:
                        if (selectedIndices.Count > 0)
                        {
                            // Sorting makes the bars go out earliest index first.
                            selectedIndices.Sort();
                            for (int i = 0; i < selectedIndices.Count; i++)
                            {
                                try
                                {
                                    dateUnix = cashItemSeries.GetBarTime(selectedIndices[i], SearchMode.Exact);

                                    Remove(cashItemSeries, dateUnix);
                                }
                                catch
                                {
                                }
                            }

                            selectionStart = -1;
                            selectionEnd = -1;
                            selectedIndices.Clear();

                            break;
                        }

                        if (hoveredIndex >= 0)
                        {
                            Remove(cashItemSeries, dateUnix);
                        }

                        break;
                    // ResetAllChanges drops every override, while FinishEditing keeps them and
                    // only turns editing off, which stops Draw and the mouse handlers from acting.
                    case AdvancedChartEditBarsEnum.ResetAllChanges:
                        cashItemSeries.EditedBars.Clear();
                        advancedChart.RequestRedraw();
                        break;

                    case AdvancedChartEditBarsEnum.FinishEditing:
                        
                        IsEditing = false;
                        advancedChart.RequestRedraw();
                        break;
                }
            }
        }
        
        /// <summary>
        /// The parameter is the bar time that callers pass in. A copy of the source interval at
        /// that time gets a fresh Values array of the same length with every entry -1, and is
        /// stored under that time, replacing any earlier edit of the bar; the hover is cleared.
        /// </summary>
        void Remove(OverrideSeries cashItemSeries, int index)
        {
            if (index < 0)
            {
                return;
            }

            DepthInterval sData = new DepthInterval(cashItemSeries.Source.GetInterval(index));
            sData.Values = new double[sData.Values.Length];

            for (int i = 0; i < sData.Values.Length; i++)
            {
                sData.Values[i] = -1;
            }
            
            cashItemSeries.EditedBars[index] = sData;

            hoveredIndex = -1;
            advancedChart.RequestRedraw();
        }

        /// <summary>
        /// Returns false when the price renderer does not hold an OverrideSeries.
        /// </summary>
        public bool HasEditedBars()
        {
            OverrideSeries cashItemSeries = mainPriceRenderer.RenderingObject as OverrideSeries;
            
            return cashItemSeries != null
                && cashItemSeries.EditedBars.Count > 0;
        }

        /// <summary>
        /// ApplyOverrides runs before the edits are listed. Null, rather than an empty list, means
        /// the price renderer holds no OverrideSeries.
        /// </summary>
        public List<DepthInterval> GetEditedBars()
        {
            OverrideSeries cashItemSeries = mainPriceRenderer.RenderingObject as OverrideSeries; 
           
            if (cashItemSeries != null)
            {
                cashItemSeries.ApplyOverrides();

                return cashItemSeries.EditedBars.Values.ToList();
            }

            return null;
        }

        /// <summary>
        /// Clears the overrides without asking for a redraw, unlike ResetAllChanges.
        /// </summary>
        public void ClearEditedBars()
        {
            OverrideSeries cashItemSeries = mainPriceRenderer.RenderingObject as OverrideSeries; 
           
            if (cashItemSeries != null)
            {
                cashItemSeries.EditedBars.Clear();
            }
        }
    }

    public partial class SessionHighlightRenderer : ChartElement
    {
        /// <summary>
        /// The setter also recolors the brush, which the constructor creates beforehand.
        /// </summary>
        public Color HighlightColor
        {
            get
            {
                return this.highlightColor;
            }

            set
            {
                this.highlightColor = value;
                this.highlightBrush.Color = this.highlightColor;
            }
        }

        /// <summary>
        /// Walks intervals from the last to the first, moving holesStart left one unit per bar from
        /// the content width. The value -100 means no run is open: the first non-paused bar opens
        /// one at its right edge, and the next paused bar closes and fills it. With width 100, 10
        /// units per bar and [paused, normal, normal], the fill spans 80 to 100, covering the two
        /// normal bars.
        /// </summary>
        public override void Draw(
          Graphics gr,
          ChartWindow2 window,
          WindowsContainer windowsContainer,
          object advParams = null)
        {
            DrawParams drawParams = 
                advParams as DrawParams;
            if (drawParams == null)
            {
                return;
            }
            try
            {
                Rectangle mainRect = window.ContentRectangle;
                
                // Drawing is clipped to the content rectangle, and the finally block resets the
                // clip even when drawing throws.
                gr.SetClip(mainRect);
                
                double holesStart = (double)mainRect.Width;
                BarsIntervalItemCollection barsIntervalItemCollection = 
                    drawParams.AdvancedChart.DataSeries.Intervals;
                
                int additionalPixelWidth = 0;

                // The price scale width is added to the fill edges only when the chart has its own
                // series.
                if (drawParams.AdvancedChart.OwnSeries.Count > 0)
                {
                    additionalPixelWidth =
                      drawParams.AdvancedChart.GetAdvancedChartPriceScaleLayoutInfo(gr).PriceScaleTotalPixelWidth;
                }
                
                double holeFinish = -100.0;
                for (int index = barsIntervalItemCollection.Count - 1; index >= 0; index--)
                {
                    holesStart -= (double)window.OnePixelInUnits;

                    if (holeFinish == -100.0)
                    {
                        if (!barsIntervalItemCollection[index].Paused)
                            holeFinish = 
                                holesStart + window.OnePixelInUnits
                                + (double)additionalPixelWidth;
                    }
                    else if (barsIntervalItemCollection[index].Paused)
                    {
                        gr.FillRectangle(
                            highlightBrush,
                            (int)
                            (holesStart + window.OnePixelInUnits
                            + (double)additionalPixelWidth),
                            0,
                            (int)(holeFinish - holesStart - window.OnePixelInUnits - (double)additionalPixelWidth),
                            mainRect.Height);

                        holeFinish = -100.0;
                    }
                }
                // A run that reaches the first interval is still open and is filled from the last
                // position, without the price scale width.
                if (holeFinish != -100.0)
                {
                    gr.FillRectangle(
                        highlightBrush,
                        (int)holesStart,
                        0,
                        (int)(holeFinish - holesStart),
                        mainRect.Height);
                }
            }
            catch { }
            finally
            {
                gr.ResetClip();
            }
        }

        /// <summary>
        /// Assigning through HighlightColor keeps the brush in step with the new theme color.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            HighlightColor = 
                ThemeProvider.ThemeManager().DefaultChart.HighLightSessionColor;
        }

        /// <summary>
        /// Outside mobile, adds the color as an ARGB integer under the time scale group; callBack
        /// reads it back by the same key.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;

                DynProperty dynProperty;
                string string1 = "#2#" + Localizer.GetString("property.SeparatorGroup.Show");

                if (!Utils.IsMobile)
                {
                    dynProperty = new DynProperty("property.HighLightSessionColor", HighlightColor.ToArgb(), 2, "property.Time Scale");
                    dynProperty.SeparatorGroup = string1;
                    dynProperty.SortIndex = 3;
                    properties.Add(dynProperty);
                }

                return properties;
            }
        }

        /// <summary>
        /// If the color property is absent, the current color is kept.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            DynProperty dynProperty = DynProperty.FindProperty(properties, "property.HighLightSessionColor");
            if (dynProperty != null)
            {
                HighlightColor = Color.FromArgb((int)dynProperty.Value);
            }
        }

        /// <summary>
        /// The brush and the stored color both start from the theme's session color.
        /// </summary>
        public SessionHighlightRenderer()
        {
            this.highlightBrush = 
                new SolidBrush(
                    ThemeProvider.ThemeManager().DefaultChart.HighLightSessionColor);

            this.highlightColor = 
                ThemeProvider.ThemeManager().DefaultChart.HighLightSessionColor;
        }
    }
    
    public partial class ChildRendererHost : ChartElement
    {
        /// <summary>
        /// Reads and writes the autoscale flag of the window's MultiMainRect. The window is only
        /// known after the first Draw, so before that the getter returns false and the setter does
        /// nothing.
        /// </summary>
        public override bool UseInAutoscale
        {
            get
            {
                if (chartWindow == null)
                {
                    return false;
                }

                return chartWindow.MultiMainRect.AutoscaleEnabled;
            }

            set
            {
                if (chartWindow != null)
                {
                    chartWindow.MultiMainRect.AutoscaleEnabled = value;
                }
            }
        }

        /// <summary>
        /// The mainWindow flag turns on the area filtering in Draw.
        /// </summary>
        public ChildRendererHost(AdvancedChart2 chart, bool mainWindow = false)
        {
            this.childRenderers = new List<ChildRenderer>();
            this.chart = chart;
            this.mainWindowOnly = mainWindow;
        }

        /// <summary>
        /// Remembers the window for UseInAutoscale. The upper area's mode defaults to Top when
        /// absent. With mainWindowOnly, bottom-area renderers are skipped in Bottom mode and the
        /// others in Top mode, so in Top mode only bottom-area renderers draw; in any other mode,
        /// or without the flag, all draw.
        /// </summary>
        public override void Draw(Graphics gr, ChartWindow2 window, WindowsContainer windowsContainer, object advParams = null)
        {
            if (window != this.chartWindow)
            {
                this.chartWindow = window;
            }

            DrawParams param = (DrawParams)advParams;
            AutoScaleModeType autoScaleModeType = AutoScaleModeType.Top;

            if (param.AutoScaleModes.ContainsKey(AreaType.Upper))
            {
                autoScaleModeType = (AutoScaleModeType)param.AutoScaleModes[AreaType.Upper];
            }

            for (int i = 0; i < this.childRenderers.Count; i++)
            {
                ChildRenderer indicator = childRenderers[i];

                if (!this.mainWindowOnly
                  || ((!indicator.BottomAreaItem || (autoScaleModeType != AutoScaleModeType.Bottom))
                     && (indicator.BottomAreaItem || (autoScaleModeType != AutoScaleModeType.Top))))
                {
                    indicator.Draw(gr, window, windowsContainer, advParams);
                }
            }
        }

        /// <summary>
        /// Merges the ranges of visible children that take part in autoscaling and report one, e.g.
        /// 2..5 and 1..4 give 1..5. If none qualifies, the result is false and min and max stay at
        /// double.MaxValue and double.MinValue.
        /// </summary>
        public override bool FindMinMax(out double min, out double max, ChartWindow2 window)
        {
            bool found = false;

            min = double.MaxValue;
            max = double.MinValue;

            foreach (ChildRenderer indicator in this.childRenderers)
            {
                double indicatorMin;
                double indicatorMax;

                if (indicator.UseInAutoscale
                 && !indicator.Hidden
                 && indicator.FindMinMax(out indicatorMin, out indicatorMax, window))
                {
                    found = true;

                    if (indicatorMin < min)
                    {
                        min = indicatorMin;
                    }

                    if (indicatorMax > max)
                    {
                        max = indicatorMax;
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Drops the chart reference before the base cleanup.
        /// </summary>
        public override void Dispose()
        {
            this.chart = null;
            base.Dispose();
        }
    }
}
