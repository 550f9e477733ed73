using System.Runtime.CompilerServices;
using Indicators;
using LorbeVik.Cache.Instruments;

namespace Charting
{
    /// <summary>
    /// The chart's indicator handling reads these of the script and vector indicators, the
    /// application context and the session:
    /// - ResolveDescription: the instrument's description as the context's instrument cache
    ///   holds it (the one its quotes and history are kept under), else the one handed in;
    /// - OnColoringThemeChanged: a script that is removed from the chart or computed anew drops
    ///   the bar colours and marks it set, so the bars take the chart's colours until it sets
    ///   them again;
    /// - IsTemporary: a script that was not loaded from a script file (built in memory) cannot be
    ///   loaded again when the chart reloads, so its window is closed then;
    /// - SetupProperties / ScriptSetup: what the indicator was set up from, carried over to the
    ///   indicator that replaces it when the chart reloads (kept beside the indicator);
    /// - GetDummyController: the session keeps no placeholder data manager of its own, so a
    ///   series runs on the "dummy" controller only when it has no data manager (null).
    /// </summary>
    public static class AdvancedChartIndicatorNames
    {
        private static readonly ConditionalWeakTable<ScriptIndicator, string> setupProperties = new ConditionalWeakTable<ScriptIndicator, string>();
        private static readonly ConditionalWeakTable<IndicatorBase, object> scriptSetups = new ConditionalWeakTable<IndicatorBase, object>();

        extension(Charting.AppContext context)
        {
            public InstrumentDescription ResolveDescription(InstrumentDescription description)
            {
                if (description == null)
                    return null;
                Trading.Orders.IInstrument instrument = (context == null ? null : UserSession.Current)?.GetInstrumentCache()?.FindInstrument(description);
                return instrument?.InstrumentDescription ?? description;
            }
        }

        extension(ScriptIndicator s)
        {
            public void OnColoringThemeChanged(ColoringChangeReason reason)
            {
                if (s.BarStamps == null)
                    return;
                s.BarStamps.Graphics.Reset();
                s.BarStamps.Graphics.IncrementVersion();
            }

            public bool IsTemporary()
            {
                return string.IsNullOrEmpty(s.FilePath);
            }

            public string SetupProperties
            {
                get { return setupProperties.TryGetValue(s, out string value) ? value : null; }
                set { setupProperties.Remove(s); setupProperties.Add(s, value); }
            }
        }

        extension(IndicatorBase i)
        {
            public object ScriptSetup
            {
                get { return scriptSetups.TryGetValue(i, out object value) ? value : null; }
                set { scriptSetups.Remove(i); scriptSetups.Add(i, value); }
            }
        }

        extension(UserSession s)
        {
            public TradeHistory.TradingDataManager GetDummyController() { return null; }
        }
    }
}
