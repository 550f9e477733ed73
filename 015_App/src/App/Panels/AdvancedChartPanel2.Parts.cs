using System.Collections.Generic;
using ChartElements;

namespace App.Panels
{
    /// <summary>
    /// The parts of the chart panel under the names its tear-down, theme, texts and update piece (.4) gives them.
    /// </summary>
    partial class AdvancedChartPanel2
    {
        /// <summary>
        /// The chart as the host of the panel's callbacks (its widget). Releasing it (setting it to null) only ends that
        /// role: the chart itself stays and is destroyed next under its own name.
        /// </summary>
        private bool widgetReleased;
        private global::Charting.AdvancedChartControl widget { get { return widgetReleased ? null : chartControl; } set { widgetReleased = value == null; } }

        /// <summary>
        /// Parts of the panel's header that restyle and relabel themselves: the instrument info, the chart style strip and
        /// the indicators strip. No piece of this rendering makes them, so they stay null.
        /// </summary>
        private interface IChartPanelStrip
        {
            void ThemeChanged();
            void Localize();
        }
        private IChartPanelStrip _instrumentInfoCP;
        private IChartPanelStrip _diagramStrip;
        private IChartPanelStrip _techIndicatorsStrip;

        /// <summary>The template last applied to the chart (cleared on tear-down).</summary>
        private global::ChartTemplates.TemplateDescription _currentTemplate;

        /// <summary>Whether this panel may show the order entry button at all (a panel kind without trading clears it).</summary>
        private bool _orderEntryAllowed = true;

        /// <summary>Latched once the chart's first series has data, so the loaded notices fire once per load.</summary>
        private bool IsLoadly;

        /// <summary>The state of one of the chart's series: nothing loaded yet, loading, or loaded.</summary>
        private enum ConnectionState
        {
            None,
            Loading,
            Loaded,
        }

        private ChartDataContext dataContext;
        private ChartDataContext _dataContext { get { return chartControl == null ? null : dataContext ?? (dataContext = new ChartDataContext(this)); } }

        /// <summary>
        /// What the panel reads of its chart's data: the series the chart shows (the main series) with their state, and the
        /// server's options that hide parts of the panel.
        /// </summary>
        private sealed class ChartDataContext
        {
            private readonly AdvancedChartPanel2 panel;

            public ChartDataContext(AdvancedChartPanel2 panel)
            {
                this.panel = panel;
            }

            public ChartDataContext FeatureFlags => this;

            /// <summary>The server option of that name is on (the protective orders option hides the chart's trading
            /// buttons, as it keeps the order entry off).</summary>
            public bool IsHidden(string option)
            {
                return global::Charting.UserSession.Current.IsFunctionAllowed(option);
            }

            public ChartDataContext GetChartData() => this;

            public List<SeriesState> Series
            {
                get
                {
                    var list = new List<SeriesState>();
                    var chart = panel.chartControl;
                    if (chart != null && chart.CurrentSeries != null)
                    {
                        list.Add(new SeriesState(chart));
                    }
                    return list;
                }
            }
        }

        private sealed class SeriesState
        {
            private readonly global::Charting.AdvancedChartControl chart;

            public SeriesState(global::Charting.AdvancedChartControl chart)
            {
                this.chart = chart;
            }

            public ConnectionState GetState()
            {
                if (chart.IsLoading)
                    return ConnectionState.Loading;
                return chart.CurrentSeries != null && chart.CurrentSeries.Count > 0 ? ConnectionState.Loaded : ConnectionState.None;
            }
        }
    }
}
