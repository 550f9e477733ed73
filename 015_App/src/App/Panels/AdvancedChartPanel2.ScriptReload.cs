using System.IO;

namespace App.Panels
{
    /// <summary>The run state the chart panel puts a replaced script indicator in.</summary>
    public enum ChartIndicatorState
    {
        Running,
        Stopped
    }

    /// <summary>
    /// The session's indicator factory as the chart panel asks it for a fresh instance of a reloaded script: the
    /// module store loads the module again (by the template's module name, else its file name) and the new instance
    /// takes the template's settings, instrument, period and history type. The three switches the panel passes
    /// (all false there) are not told apart anywhere; they are taken and not used.
    /// </summary>
    public sealed class ChartIndicatorFactory
    {
        private readonly global::TradeHistory.IndicatorManager store;

        public ChartIndicatorFactory(global::TradeHistory.IndicatorManager store)
        {
            this.store = store;
        }

        public object CreateIndicator(global::Indicators.ScriptIndicator template, LorbeVik.Cache.Instruments.InstrumentDescription instrument,
            int period, int historyType, bool first, bool second, bool third)
        {
            if (store == null || template == null)
                return null;
            string module = !string.IsNullOrEmpty(template.ModuleName) ? template.ModuleName : Path.GetFileNameWithoutExtension(template.FilePath ?? "");
            var indicator = store.LoadByFileName(module, global::Runtime.Shared.ProjectType.Indicator);
            if (indicator == null)
                return null;
            indicator.callBack(template.Properties);
            indicator.ModuleName = template.ModuleName;
            indicator.InstrumentDescription = instrument;
            var timeFrame = (global::Charting3.TimeFrameInfo)template.TimeFrameInfo.Clone();
            timeFrame.Period = period;
            timeFrame.HistoryType = historyType;
            indicator.TimeFrameInfo = timeFrame;
            return indicator;
        }
    }

    /// <summary>Names the chart panel's script reload calls on the session, the script items and the chart's windows.</summary>
    internal static class ChartScriptReloadNames
    {
        extension(global::Charting.UserSession session)
        {
            public ChartIndicatorFactory GetIndicatorFactory() => new ChartIndicatorFactory(session?.Manager?.ModuleStore);
        }

        extension(global::Indicators.IScriptItem item)
        {
            /// <summary>The chart the script indicator draws on (only script indicators know theirs).</summary>
            public global::Charting.IChartHost MainChart
            {
                get { return (item as global::Indicators.ScriptIndicator)?.MainChart; }
                set { if (item is global::Indicators.ScriptIndicator script) script.MainChart = value; }
            }

            /// <summary>A stopped indicator no longer reads the chart's series (it is taken off its parent series).</summary>
            public void SetState(ChartIndicatorState state)
            {
                if (state == ChartIndicatorState.Stopped)
                    item.Parent = null;
            }
        }

        /// <summary>A chart window holds its renderers itself (the other rendering kept them on the window's price scale).</summary>
        public static T GetComponent<T>(this global::Charting.ChartWindow window) where T : class => window as T;

        /// <summary>The window's renderer that draws the item: the item itself when the window holds it.</summary>
        public static global::Charting.ChartIndicatorBase FindRenderer(this global::Charting.ChartWindow window, global::Charting.ChartIndicatorBase item, bool deep)
        {
            return window != null && item != null && window.WindowRenderers.Contains(item) ? item : null;
        }
    }
}
