/*
 * Applies a chosen instrument symbol to the chart, deferring it while the chart is still loading.
 * ApplySymbolAsync looks the symbol up in the session's instrument cache and hands the result to
 * the chart's view settings. If the chart is loading, it parks the symbol in _wastakenInstrumentId
 * instead. ResolveInstrumentAsync later looks up that parked symbol and clears it, then requests
 * chart data for all instrument kinds and sets the instrument on the chart.
 */
using System.Threading.Tasks;
using com.TalnoNor.Trading.controls;
using LorbeVik.Cache.Instruments;
using Controls2;
using Data2;
using Instruments2;
using Resources;
using Commands;
using Messaging;

namespace App.Panels
{
    using App.Shared;
    // The chart's namespace (inside App.* the bare name reaches App.Charting).
    using Charting = global::Charting;
    using InstrumentCache = App.DataSource.InstrumentCache;
    // The lookup's answer (InstrumentCache.GetForLookupByDescriptionAsync) is the cache's instrument.
    using InstrumentInfo = global::Trading.Orders.IInstrument;
    // The kinds of instruments a lookup lists (as the other panels alias it).
    using InstrumentSortType = global::SymbolOptions.SymbolOptions2;
    [ScreenName("AdvancedChartPanel")]
    internal partial class AdvancedChartPanel2 : ApplicationPanelBase, IChartView, VisualTradingController, IPanelLinking, IRequestTarget<Charting.ChartRequestResult>, ICommandHandler<ChartsExecutorTarget>, IChartQuantityHost
    {
        private async Task ApplySymbolAsync(InstrumentDescription symbol)
        {
            if (symbol == null) return;
            try
            {
                // && binds tighter than ||, so this returns when the symbol matches the current
                // instrument's description, or when there is no chart control at all.
                if (Instrument != null && symbol.Equals(Instrument?.InstrumentDescription) || chartControl == null) return;

                if (chartControl.IsLoading)
                {
                    // Only the latest request is kept: a second call during loading overwrites the
                    // first.
                    _wastakenInstrumentId = symbol;
                    return;
                }

                if (Core == null || global::Charting.UserSession.Current == null) return;

                var inst = await global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentAsync(symbol);
                // A symbol the cache cannot resolve leaves the chart on its current instrument.
                if (inst != null)
                {
                    // The chart model takes the instrument (as the panel's Instrument setter hands it over).
                    chartControl.ViewSettings.Instrument = inst;
                }
            }
            catch { }
        }

        private async Task ResolveInstrumentAsync()
        {
            if (chartControl == null) return;

            InstrumentInfo inst = null;
            if (_wastakenInstrumentId != null)
            {
                inst = await global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentAsync(_wastakenInstrumentId);
                // Cleared after the lookup so that a later call does not apply the same symbol
                // again.
                _wastakenInstrumentId = null;
            }

            chartControl?.RequestAdvancedChartDataAsync(global::SymbolOptions.SymbolOptions2.All);
            // With no parked symbol, inst stays null and null is passed here.
            chartControl?.SetInstrument(inst, false);
        }
    }
}
