using Runtime.Script;
using TradeApi.History;
using TradeApi.Indicators;

namespace TradeApi
{
    /// <summary>
    /// Base of the TradeApi scripts: a CSharpIndicator of the program that hands the script the
    /// history of the chart it runs on, the built-in indicators, further history and notifications.
    /// The chart is the one the host attached (ScriptCache.Indicator), so every member is read
    /// after the host has set the script up, from Init on.
    /// </summary>
    public class BaseScript : CSharpIndicator
    {
        private IndicatorsManager indicatorsManager;
        private Instruments.InstrumentsManager instrumentsManager;
        private HistoricalDataManager historicalDataManager;
        private Notification notification;
        private HistoricalData historyDataSeries;
        private Charting3.ChartHost historySource;

        /// <summary>
        /// Bars of the chart the script runs on; offset 0 is the bar being computed.
        /// </summary>
        public HistoricalData HistoryDataSeries
        {
            get
            {
                // The wrapper is rebuilt only when the host hands the script another series.
                var source = ScriptCache?.Indicator?.MainSeries;
                if (source != historySource)
                {
                    historySource = source;
                    var instrument = source == null ? null : Instruments.Instrument.InstrumentFactory(source.GetInstrument());
                    historyDataSeries = source == null ? null : HistoricalData.HistoricalDataFactory(ScriptCache, source, instrument,
                        HistoricalRequest.GetHistoricalRequest(source, instrument));
                }
                return historyDataSeries;
            }
        }

        /// <summary>
        /// Built-in indicators and indicators built from other scripts.
        /// </summary>
        public IndicatorsManager IndicatorsManager => indicatorsManager ?? (indicatorsManager = new IndicatorsManager(this));

        /// <summary>
        /// History of other instruments and time frames.
        /// </summary>
        public HistoricalDataManager HistoricalDataManager => historicalDataManager ?? (historicalDataManager = new HistoricalDataManager(this));

        /// <summary>
        /// The instrument the script runs on, the instruments of the same data cache and their
        /// quotes; built again when the host hands the script another instrument.
        /// </summary>
        public Instruments.InstrumentsManager InstrumentsManager
        {
            get
            {
                var instrument = currentInternalInstrument;
                if (instrumentsManager == null || instrumentsManager.Current?.InternalInstrument != instrument)
                {
                    instrumentsManager?.Dispose();
                    instrumentsManager = new Instruments.InstrumentsManager(this, instrument);
                }
                return instrumentsManager;
            }
        }

        /// <summary>
        /// The instrument of the chart the script runs on.
        /// </summary>
        internal global::Trading.Orders.IInstrument currentInternalInstrument => ScriptCache?.Indicator?.MainSeries?.GetInstrument();

        /// <summary>
        /// Alerts and messages of the script.
        /// </summary>
        public Notification Notification => notification ?? (notification = new Notification(this));
    }
}
