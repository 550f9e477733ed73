using System.Reflection;
using Newtonsoft.Json;

namespace Core
{
    /// <summary>
    /// The time frame a chart is set to, as a request sends it under timeFrame: the chart type (type: tick, time,
    /// priceRange, renkoNew, kagi, pnf, lineBreak, volume, HeikenAshi, VolumeRange), its value (ticks, period count,
    /// range or volume), the period kind (periodKind, for renko and Heikin-Ashi basePeriodKind: TimePeriods), the
    /// renko or point-and-figure style, renko's auto and dynamic switches, a tick chart's level 2 and volume dots, the
    /// renko/kagi/point-and-figure count (content) and the line-break length.
    /// </summary>
    [Obfuscation(Exclude = true, ApplyToMembers = true)]
    internal class jd
    {
        [JsonProperty("type")]
        public string bgd;

        [JsonProperty("value")]
        public int bge;

        [JsonProperty("basePeriodKind")]
        public int bgf;

        [JsonProperty("periodKind")]
        public int bgg;

        [JsonProperty("style")]
        public int bgi;

        [JsonProperty("auto")]
        public bool bgj;

        [JsonProperty("dynamic")]
        public bool bgk;

        [JsonProperty("level2")]
        public bool bgl;

        [JsonProperty("volumeDots")]
        public bool bgm;

        [JsonProperty("content")]
        public int bgn;

        [JsonProperty("lineBreak")]
        public int bgp;
    }
}
