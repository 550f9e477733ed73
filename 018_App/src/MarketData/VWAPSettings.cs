/*
 * VwapSettings is a mutable set of inputs for a VWAP calculation: instrument, cycle, period,
 * offsets, volume and session flags, and history range. Clone makes copies, and Equals decides
 * whether two settings describe the same calculation. OperationResult pairs a Priority status with
 * an optional VwapPoint and a message. Each property reads and writes its own backing field with
 * no checks.
 */
namespace MarketData
{
    public class VwapSettings : System.IEquatable<VwapSettings>
    {
        private IInstrument _tradable;
        private bool _isHistoryLoad;
        private bool _loadFromDataBase;
        private com.TalnoNor.Trading.VWAP.VWAPCalculationCycle _cycle;
        private Charting.Interval<System.TimeSpan> _timeInterval;
        private int _routeId;
        private int _spreadId;
        private DateRange _dataCorrection;

        public IInstrument Instrument
        {
            get => this._tradable;
            set => this._tradable = value;
        }

        public bool UseVolumeHistory
        {
            get => this._isHistoryLoad;
            set => this._isHistoryLoad = value;
        }

        public bool ShowAllSessions
        {
            get => this._loadFromDataBase;
            set => this._loadFromDataBase = value;
        }

        public com.TalnoNor.Trading.VWAP.VWAPCalculationCycle Cycle
        {
            get => this._cycle;
            set => this._cycle = value;
        }

        public Charting.Interval<System.TimeSpan> Period
        {
            get => this._timeInterval;
            set => this._timeInterval = value;
        }

        public int StartOffset
        {
            get => this._routeId;
            set => this._routeId = value;
        }

        public int EndOffset
        {
            get => this._spreadId;
            set => this._spreadId = value;
        }

        public DateRange HistorySettings
        {
            get => this._dataCorrection;
            set => this._dataCorrection = value;
        }

        /// <summary>
        /// Instrument and Period are assigned to the copy as they are, while HistorySettings goes
        /// through its own Clone, so the copy's history range can be changed apart from the
        /// original's.
        /// </summary>
        public VwapSettings Clone()
        {
            return new VwapSettings() { Instrument = Instrument, UseVolumeHistory = UseVolumeHistory, ShowAllSessions = ShowAllSessions, Cycle = Cycle, Period = Period, StartOffset = StartOffset, EndOffset = EndOffset, HistorySettings = HistorySettings?.Clone() };
        }

        /// <summary>
        /// Instruments match when their TradableId and RouteId match, even if they are different
        /// objects. HistorySettings takes no part, so two settings that differ only in history
        /// range are equal.
        /// </summary>
        public bool Equals(VwapSettings other)
        {
            if (this.Cycle != other.Cycle
                || this.Instrument?.TradableId != other.Instrument?.TradableId
                || this.Instrument?.RouteId != other.Instrument?.RouteId
                || this.StartOffset != other.StartOffset
                || this.EndOffset != other.EndOffset
                || this.ShowAllSessions != other.ShowAllSessions
                || this.Period != other.Period
                || this.UseVolumeHistory != other.UseVolumeHistory)
                return false;

            return true;
        }

        public override string ToString()
        {
            // The current local time leads the text, so two calls on the same settings give
            // different strings.
            return string.Format("{0}. {1}, {2}, {3} - {4}, {5}, {6}", System.DateTime.Now, Instrument.DisplayName,
                Cycle, Period.From, Period.To, UseVolumeHistory, ShowAllSessions);
        }
    }

    public class OperationResult
    {
        private Priority _status;
        private VwapPoint _data;
        private string _message;

        public Priority Status
        {
            get => this._status;
            set => this._status = value;
        }

        public VwapPoint Data
        {
            get => this._data;
            set => this._data = value;
        }

        public string Message
        {
            get => this._message;
            set => this._message = value;
        }

        /// <summary>
        /// Message defaults to an empty string.
        /// </summary>
        public OperationResult(Priority status, string message = "")
        {
            this.Status = status;
            this.Message = message;
        }

        /// <summary>
        /// Chains to the first constructor with an empty message, then stores the point.
        /// </summary>
        public OperationResult(Priority status, VwapPoint data) : this(status, "")
        {
            this.Data = data;
        }
    }
}
