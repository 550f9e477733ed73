using com.TalnoNor.Trading.commons.cache.Algorithm;
using com.TalnoNor.Trading.commons.cache.Algorithm.GainersLosers;

namespace AlgorithmSettings
{
    /// <summary>
    /// Represents class that contains information about requested algorithm data instance
    /// </summary>
    public partial class GainersLosersParameters
    {
        private string name;
        private long algorithmId;
        private int interval;
        private int limit;
        private string market;
        private int depth;
        private double threshold;
        /// <summary>
        /// Null means no minimum change was given, which is distinct from a value of 0.
        /// </summary>
        private double? minimumChange = null;
        /// <summary>
        /// New instances start disabled until IsEnabled is set.
        /// </summary>
        private bool isEnabled = false;
        private Behavior gainersLosersMode;
        private string category;
        /// <summary>
        /// Null means no data range was chosen. Numeric fields left unset stay 0 and strings stay
        /// null.
        /// </summary>
        private AlgorithmDataRange? dataRange = null;

        public string Name { get => name; set => name = value; }

        public long AlgorithmId { get => algorithmId; set => algorithmId = value; }

        public int Interval { get => interval; set => interval = value; }

        public int Limit { get => limit; set => limit = value; }

        public string Market { get => market; set => market = value; }

        public int Depth { get => depth; set => depth = value; }

        public double Threshold { get => threshold; set => threshold = value; }

        public double? MinimumChange { get => minimumChange; set => minimumChange = value; }

        public bool IsEnabled { get => isEnabled; set => isEnabled = value; }

        /// <summary>
        /// Gainers losers algorithm behavior
        /// </summary>
        public Behavior GainersLosersMode { get => gainersLosersMode; set => gainersLosersMode = value; }

        public string Category { get => category; set => category = value; }

        /// <summary>
        /// Algorithm data range for context mode
        /// </summary>
        public AlgorithmDataRange? DataRange { get => dataRange; set => dataRange = value; }

        // The gainers/losers panel's names, as the decoder maps the record: its Comment is the exchange
        // (Market), its Description the currency (Category), its Rank the behaviour.
    }
}
