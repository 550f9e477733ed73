using System;
using Newtonsoft.Json;
using System.Drawing;
using Charting;

namespace com.TalnoNor.Trading.AdvancedChartNamespace
{
    /// <summary>
    /// Stick
    /// </summary>
    [Serializable]
    public class DateRangeStick
    {
        /// <summary>
        /// Rect with data collapser
        /// </summary>
        [JsonProperty("CollapserRect")]
        public Rectangle CollapserRect;

        /// <summary>
        /// Side index
        /// </summary>
        [JsonProperty("Side")]
        public SeriesKind Side;

        /// <summary>
        /// Data
        /// </summary>
        [JsonProperty("Data")]
        public double Data;

        /// <summary>
        /// AdditionalText
        /// </summary>
        [JsonProperty("AdditionalText")]
        public string AdditionalText;

        /// <summary>
        /// Shows there is no data for this stick (i.e. it was filled).
        /// </summary>
        [JsonProperty("NoData")]
        public bool NoData;
    }
}
