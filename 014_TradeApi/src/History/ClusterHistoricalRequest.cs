/*
 * Describes a cluster history request: it stores how bars are built and their size, and turns
 * these into the period, additional-data key and chart data type that the request base uses to
 * find a series.
 */
using cash;

namespace TradeApi.History
{
    using Instruments;

    /// <summary>
    /// Trades data + histogram of volume profile with <see cref="DataType.Cluster"/> set
    /// </summary>
    public sealed class ClusterHistoricalRequest : HistoricalRequest
    {
        #region public properties

        /// <summary>
        /// Build Type
        /// </summary>
        public BuildFrom BuildFrom { get; }
        /// <summary>
        /// Build Value
        /// </summary>
        public int Value { get; }

        #endregion

        #region private properties
        /// <summary>
        /// Cluster Data Type
        /// </summary>
        private ClusterDataType ClusterDataType { get; }
        #endregion
        #region constructors

        public ClusterHistoricalRequest(Instrument instrument, DataType dataType, BuildFrom buildFrom, int value,
            ClusterDataType clusterDataType) :
            base(instrument, dataType)
        {
            BuildFrom = buildFrom;
            Value = value;
            ClusterDataType = clusterDataType;
        }

        #endregion

        #region internal methods

        internal override string GetAdditionalData()
        {
            // The key comes from the request's DataType and default cluster settings, cast to the
            // base additional-data type to read it.
            return ((AdditionalData)new ClusterAdditionalData(DataType, ClusterSettings.CreateDefault())).AdditionalKey;
        }

        internal override int GetPeriod()
        {
            // Build type and value combine into one custom period number.
            return AbstractTimeFrame.GetCustomPeriod(BuildFrom, Value);
        }

        internal override ChartDataType GetChartDataType()
        {
            // Cluster requests load as regular chart data.
            return ChartDataType.Regular;
        }

        #endregion
    }
}
