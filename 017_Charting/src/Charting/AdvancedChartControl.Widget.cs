using System;

namespace Charting
{
    using CashItem = Charting3.ChartHost;

    /// <summary>
    /// The chart as the chart panel's pieces host their callbacks on it (the panel names it its widget): the chart's
    /// model, the "loaded" notice (the chart's AllLoadingFinished, or the panel's own NotifyLoaded when its first
    /// series has data), the series notice (a history load of a series finished: LoadHistoryNewFinished), the refresh
    /// notice the panel's PopulateWaitFinish waits for (raised with the loaded notice: the chart was filled anew) and
    /// the resize notice (the control's Resize).
    /// </summary>
    public partial class AdvancedChartControl
    {
        private Action loadedHandlers;
        private AdvancedControls.RefreshHandler refreshHandlers;
        private bool loadedNoticeHooked;

        private ChartCommandProcessor commandProcessor;
        private ChartTimeFrameSelection selectedTimeFrameInfo;

        /// <summary>Executes the panel's requests on the chart (run an indicator, reset the history's end).</summary>
        public ChartCommandProcessor CommandProcessor => commandProcessor ?? (commandProcessor = new ChartCommandProcessor(this));

        /// <summary>
        /// Reloads the chart's data in one request once the panel has applied its settings (populate): a period given
        /// becomes the chart's selection first (as the model's time frame setter does); with none the chart keeps its
        /// own. reload / continueLoadingRequest as ReloadChart takes them.
        /// </summary>
        public void RequestReSetData(bool reload, Charting3.TimeFrameInfo period, bool continueLoadingRequest)
        {
            if (period != null && this.ChartModel != null && !period.Equals(this.ChartModel.CurrentSelection))
                this.ChartModel.CurrentSelection = period;
            this.ReloadChart(reload, false, continueLoadingRequest);
        }

        /// <summary>The end and depth of the chart's history as the panel's date button sets them.</summary>
        public ChartTimeFrameSelection SelectedTimeFrameInfo => selectedTimeFrameInfo ?? (selectedTimeFrameInfo = new ChartTimeFrameSelection(this));

        /// <summary>The panel's action buttons, one slot per action that has a caption (null until a button is made for it).</summary>
        public System.Collections.Generic.Dictionary<ChartActionType, object> ActionButtons { get; } = new System.Collections.Generic.Dictionary<ChartActionType, object>();

        private void HookLoadedNotice()
        {
            if (!loadedNoticeHooked)
            {
                loadedNoticeHooked = true;
                this.AllLoadingFinished += RaiseLoadedNotice;
            }
        }

        private void RaiseLoadedNotice()
        {
            loadedHandlers?.Invoke();
            refreshHandlers?.Invoke();
        }

        public void SubscribeLoaded(Action handler)
        {
            HookLoadedNotice();
            loadedHandlers += handler;
        }

        public void RemoveLoadedHandler(Action handler)
        {
            loadedHandlers -= handler;
        }

        /// <summary>The panel saw its first series leave the empty state: the loaded handlers run.</summary>
        public void NotifyLoaded()
        {
            loadedHandlers?.Invoke();
        }

        // The refresh callbacks of the panel's own delegate type (the RefreshCallBack / RemoveRefreshHandler extension
        // names below): kept apart from RemoveRefreshHandler(UpdateCallback), which method groups keep choosing.
        internal void AddRefreshCallback(AdvancedControls.RefreshHandler handler)
        {
            HookLoadedNotice();
            refreshHandlers += handler;
        }

        internal void RemoveRefreshCallback(AdvancedControls.RefreshHandler handler)
        {
            refreshHandlers -= handler;
        }

        /// <summary>
        /// The panel lets go of the chart as its widget: the callbacks still held are dropped. The chart itself is
        /// destroyed by the panel afterwards (destroy, Dispose).
        /// </summary>
        public void Release()
        {
            loadedHandlers = null;
            refreshHandlers = null;
            if (loadedNoticeHooked)
            {
                this.AllLoadingFinished -= RaiseLoadedNotice;
                loadedNoticeHooked = false;
            }
        }

        /// <summary>The panel asks the chart for its data again (the lookup kinds name what the panel's lookup lists; the chart reloads its series).</summary>
        public System.Threading.Tasks.Task RequestAdvancedChartDataAsync(SymbolOptions.SymbolOptions2 lookupKinds)
        {
            this.ReloadChart(true);
            return System.Threading.Tasks.Task.CompletedTask;
        }

        /// <summary>The chart shows the instrument (the model takes it, as the panel's Instrument setter hands it over); the flag is the caller's reload request, which the model's change already causes.</summary>
        public void SetInstrument(Trading.Orders.IInstrument instrument, bool reload)
        {
            this.ChartModel?.Instrument = instrument;
        }

        /// <summary>The hot key's reset of the view: the main window's zoom back to its default and its price scale to auto scale.</summary>
        public void ResetView()
        {
            this.MainWindow2?.ResetZoom();
            this.MainWindow2?.RequestAutoscale();
            this.RequestRedraw();
        }

        /// <summary>What the chart asks for the analysis tools' tool strip item (the panel hands its menu's item over).</summary>
        public Func<System.Windows.Forms.ToolStripItem> GetCustomToolstripItem { get; set; }

        /// <summary>The bars the chart shows (its main series' data).</summary>
        public CashItem GetChartData() => this.CurrentSeries?.CashItem;

        /// <summary>The chart's title: the shown instrument's name, with the series' period.</summary>
        public string GetTitle()
        {
            var instrument = this.ChartModel?.Instrument;
            if (instrument == null)
                return string.Empty;
            var period = this.CurrentSeries?.CashItem?.TimeFrame;
            return period == null ? instrument.DisplayName : instrument.DisplayName + " " + period;
        }

        /// <summary>Whether the order entry beside the chart places OCO orders (the chart's visual trading shows them as one group).</summary>
        public bool OcoMode { get; set; }

        private DrawingTypeProvider drawingTypeProvider;

        /// <summary>The drawing types the chart offers (the panel's hot key cycles through them).</summary>
        public DrawingTypeProvider AnalysisModeDrawingTypeProvider => drawingTypeProvider ?? (drawingTypeProvider = new DrawingTypeProvider(this));

        /// <summary>
        /// The chart's common settings (its own properties: look, scales, trading display, under a "chartProperties"
        /// element; its studies, sub-window drawings and overlays) saved into / read from the panel's common settings.
        /// The panel reads its style settings through here too, where LoadIndicators keeps the studies it has.
        /// </summary>
        public void SaveCommonSettings(System.Xml.XmlElement root)
        {
            SavePropertyList(root, "chartProperties", this.Properties);
            this.SaveSettings(root);
        }

        public void LoadCommonSettings(System.Xml.XmlElement root)
        {
            var list = ReadPropertyList(root, "chartProperties");
            if (list != null)
                this.callBack(list);
            this.LoadSettings(root);
            // Studies read on a chart that has its bars (the common settings a colour scheme change gives again) are put on them as a load puts them.
            if (this.CurrentCashItemRef != null)
            {
                foreach (AdvancedChartBaseIndicatorRenderer renderer in this.IndicatorRenderers)
                    renderer.Series = this.CurrentSeriesRenderer.Series;
                this.ReattachIndicators(this.CurrentCashItemRef, this.CreateHistoryParams());
            }
        }

        /// <summary>The settings of the panel type's chart model (its history, sessions, empty bars) under a "chartModelProperties" element.</summary>
        public void SavePanelTypeSettings(System.Xml.XmlElement root)
        {
            if (this.ChartModel != null)
                SavePropertyList(root, "chartModelProperties", this.ChartModel.Properties);
        }

        public void LoadPanelTypeSettings(System.Xml.XmlElement root)
        {
            var list = ReadPropertyList(root, "chartModelProperties");
            if (list != null && this.ChartModel != null)
                this.ChartModel.callBack(list);
        }

        private static void SavePropertyList(System.Xml.XmlElement root, string name, System.Collections.ArrayList properties)
        {
            if (root == null || properties == null)
                return;
            System.Xml.XmlElement node = root.OwnerDocument.CreateElement(name);
            root.AppendChild(AppendProperties(node, properties));
        }

        private static System.Collections.ArrayList ReadPropertyList(System.Xml.XmlElement root, string name)
        {
            if (root == null)
                return null;
            System.Xml.XmlNode node = root.SelectSingleNode(name);
            if (node == null)
                return null;
            var list = new System.Collections.ArrayList();
            foreach (System.Xml.XmlNode child in node.ChildNodes)
            {
                if (child is System.Xml.XmlElement)
                    list.Add(new PropertyItem(child));
            }
            return list;
        }
    }

    /// <summary>The chart panel's refresh callbacks (its RefreshHandler delegates) on the chart.</summary>
    public static class AdvancedChartControlRefreshNames
    {
    }
}
