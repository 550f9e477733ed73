/*
 * Describes one chart time frame: an encoded integer period, a history type, a ChartMode that
 * fixes the chart data type and its additional key, an optional spread plan and two display flags.
 * It turns that description into labels, tooltips and XML. The period holds both unit and count:
 * ticks are zero or negative values, and longer units are multiples of per-unit factors, which
 * GetPeriodMinutes builds and GetTimePeriod with GetPeriodCount take apart again.
 * ChartMode.CreateMode picks the mode subclass from the data type, the period and the key, and the
 * data-type constructors, Clone and all but one CopyWith overload go through it. Equals, the
 * operators and GetHashCode compare value fields, CachedHash keeps a lighter hash that only a
 * Period change resets, and ToXmlString and FromXmlString form a string round trip.
 */
using System;
using System.Xml;
using System.Collections;
using Newtonsoft.Json;

using com.TalnoNor.Trading.cash;
using Charting;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;

namespace Charting3
{
    [Serializable]
    public partial class TimeFrameInfo : ICloneable, IEquatable<TimeFrameInfo> {
        /// <summary>
        /// Reads the analysis type from Mode and falls back to BidAsk when Mode is null; ToString
        /// uses it to tell cluster and market-profile charts apart from plain time charts.
        /// </summary>
        public SeriesType TradeAnalysisType {
            get {
                if (Mode != null)
                {
                    return Mode.TradeAnalysisType;
                }

                return SeriesType.BidAsk;
            }
        }
        /// <summary>
        /// Backing field for Period; it is assigned only in the Period setter, so every change also
        /// resets cachedHash.
        /// </summary>
        private int period;
        /// <summary>
        /// Assigned only in constructors: the chained parameterless constructor stores a
        /// DefaultChart first, and the richer constructors replace it. ChartDataType and
        /// AdditionalKey read straight through this field with no null check.
        /// </summary>
        public readonly ChartMode Mode;
        private int displayOrder;
        public int HistoryType;
        /// <summary>
        /// NonSerialized keeps it out of binary serialization, so it comes back null after
        /// deserializing; Equals compares it with SpreadPlan.Equals, and GetHashCode mixes it in
        /// only when it is non-null.
        /// </summary>
        [NonSerialized] public readonly SpreadPlan Plan;
        private bool onlyMainSession;

        // Writable like HistoryType itself (the chart forces 1 for cluster selections); the cached hash does not include it.


        public int Period {
            get {
                return this.period;
            }
            set {
                this.period = value;
                this.cachedHash = -1;
            }
        }
        /// <summary>
        /// Not part of Equals, the operators or either hash; Clone leaves it at 0, while every
        /// CopyWith overload carries it over.
        /// </summary>
        public int DisplayOrder {
            get {
                return this.displayOrder;
            }
            set {
                this.displayOrder = value;
            }
        }
        public ChartDataType ChartDataType {
            get {
                return this.Mode.ChartDataType;
            }
        }
        public string AdditionalKey {
            get {
                return this.Mode.AdditionalKey;
            }
        }
        public bool OnlyMainSession {
            get {
                return this.onlyMainSession;
            }
            set {
                this.onlyMainSession = value;
            }
        }
        /// <summary>
        /// These two flags take part in Equals and both operators but in neither hash, and they are
        /// written to XML.
        /// </summary>
        public bool IsLevel2Visible;
        public bool IsVolumeDotsVisible;

        /// <summary>
        /// -1 marks "not computed yet"; a real hash that happens to equal -1 is simply recomputed
        /// on every read.
        /// </summary>
        private int cachedHash = -1;

        /// <summary>
        /// Every constructor except the last chains here, so HistoryType starts at 1, Period at 0
        /// and Mode at a DefaultChart with an empty key before the caller's values override them.
        /// </summary>
        public TimeFrameInfo() {
            this.HistoryType = 1;
            this.Period = 0;
            this.Mode = new DefaultChart();
        }
        public TimeFrameInfo(int historyType): this() {
            this.HistoryType = historyType;
        }
        public TimeFrameInfo(int historyType, SpreadPlan plan): this() {
            this.HistoryType = historyType;
            this.Plan = plan;
        }
        /// <summary>
        /// this.Period is still 0 at this point, so CreateMode never sees the range period here and
        /// cannot return a RangeSettings.
        /// </summary>
        public TimeFrameInfo(int historyType, ChartDataType chartDataType, string additionalKey): this() {
            this.HistoryType = historyType;
            this.Mode = ChartMode.CreateMode(chartDataType, this.Period, additionalKey);
        }
        public TimeFrameInfo(int historyType, ChartDataType chartDataType, string additionalKey, SpreadPlan plan): this() {
            this.HistoryType = historyType;
            this.Plan = plan;
            this.Mode = ChartMode.CreateMode(chartDataType, this.Period, additionalKey);
        }
        public TimeFrameInfo(int period, int historyType): this() {
            this.Period = period;
            this.HistoryType = historyType;
        }
        /// <summary>
        /// Period is set before CreateMode runs, and the period argument itself is passed on, so a
        /// range period selects a RangeSettings mode.
        /// </summary>
        public TimeFrameInfo(int period, int historyType, ChartDataType chartDataType, string additionalKey) : this() {
            this.Period = period;
            this.HistoryType = historyType;
            this.Mode = ChartMode.CreateMode(chartDataType, period, additionalKey);
        }
        public TimeFrameInfo(int period, int historyType, ChartDataType chartDataType, string additionalKey, SpreadPlan plan): this() {
            this.Period = period;
            this.HistoryType = historyType;
            this.Plan = plan;
            this.Mode = ChartMode.CreateMode(chartDataType, period, additionalKey);
        }
        public TimeFrameInfo(int period, int historyType, SpreadPlan plan): this(){
            this.Period = period;
            this.HistoryType = historyType;
            this.Plan = plan;
        }
        public TimeFrameInfo(int period, int historyType, bool onlyMainSession): this() {
            this.Period = period;
            this.HistoryType = historyType;
            this.OnlyMainSession = onlyMainSession;
        }
        public TimeFrameInfo(int period, int historyType, SpreadPlan plan, bool onlyMainSession): this() {
            this.Period = period;
            this.HistoryType = historyType;
            this.Plan = plan;
            this.OnlyMainSession = onlyMainSession;
        }
        public TimeFrameInfo(int period, int historyType, ChartDataType chartDataType, string additionalKey, SpreadPlan plan, bool onlyMainSession): this() {
            this.Period = period;
            this.HistoryType = historyType;
            this.Plan = plan;
            this.Mode = ChartMode.CreateMode(chartDataType, period, additionalKey);
            this.OnlyMainSession = onlyMainSession;
        }
        /// <summary>
        /// Does not chain to this(), so Mode is exactly the argument and is shared with the caller
        /// rather than rebuilt; a null mode would leave ChartDataType and AdditionalKey unusable.
        /// </summary>
        public TimeFrameInfo(int period, int historyType, ChartMode mode, SpreadPlan plan, bool onlyMainSession) {
            this.Period = period;
            this.HistoryType = historyType;
            this.Mode = mode;
            this.Plan = plan;
            this.OnlyMainSession = onlyMainSession;
        }

        /// <summary>
        /// Routes any object through the typed overload; non-TimeFrameInfo values and null both
        /// give false.
        /// </summary>
        public override bool Equals(object obj) {
            var a = obj as TimeFrameInfo;
            return a != null && this.Equals(a);
        }

        /// <summary>
        /// Compares every value field except DisplayOrder and the Mode instance itself; the mode
        /// counts only through its ChartDataType and AdditionalKey. A null key equals only a null
        /// key, so null and "" differ.
        /// </summary>
        public bool Equals(TimeFrameInfo obj) {
            if (obj == null) {
                return false;
            }

            return
                this.Period.Equals(obj.Period) &&
                this.HistoryType.Equals(obj.HistoryType) &&
                this.ChartDataType.Equals(obj.ChartDataType) &&
                ((this.AdditionalKey != null) ? this.AdditionalKey.Equals(obj.AdditionalKey) : (obj.AdditionalKey == null)) &&
                this.OnlyMainSession.Equals(obj.OnlyMainSession) &&
                ((this.Plan != null) ? this.Plan.Equals(obj.Plan) : (obj.Plan == null)) &&
                this.IsLevel2Visible.Equals(obj.IsLevel2Visible) &&
                this.IsVolumeDotsVisible.Equals(obj.IsVolumeDotsVisible);
        }

        /// <summary>
        /// Folds fields into a running value multiplied by 33 each step. It skips the two
        /// visibility flags, and null keys or plans add no step, so objects that Equals calls equal
        /// still hash alike.
        /// </summary>
        public override int GetHashCode() {
            int a = 0;
            a = a * 33 + this.Period.GetHashCode();
            a = a * 33 + this.HistoryType.GetHashCode();
            a = a * 33 + this.ChartDataType.GetHashCode();
            if (this.AdditionalKey != null) {
                a = a * 33 + this.AdditionalKey.GetHashCode();
            }
            if (Plan != null)
            {
                a = a * 33 + Plan.GetHashCode();
            }
            a = a * 33 + this.OnlyMainSession.GetHashCode();
            return a;
        }

        /// <summary>
        /// Uses only Period, ChartDataType and AdditionalKey, so time frames that differ only in
        /// history type, plan, session or flags share a cached hash.
        /// </summary>
        private int ComputeHash() {
            int a = 0;
            a = a * 33 + this.Period.GetHashCode();
            a = a * 33 + this.ChartDataType.GetHashCode();
            if (this.AdditionalKey != null) {
                a = a * 33 + this.AdditionalKey.GetHashCode();
            }
            return a;
        }


        /// <summary>
        /// Computed lazily on first read and kept until the Period setter clears it; changes to the
        /// other fields do not refresh it.
        /// </summary>
        public int CachedHash {
            get {
                if (this.cachedHash == -1) {
                    this.cachedHash = this.ComputeHash();
                }

                return this.cachedHash;
            }
        }

        /// <summary>
        /// Both helpers defer to the overloaded operators, so they accept null on either side.
        /// </summary>
        public static bool AreEqual(TimeFrameInfo tf1, TimeFrameInfo tf2) {
            return tf1 == tf2;
        }

        public static bool AreNotEqual(TimeFrameInfo tf1, TimeFrameInfo tf2) {
            return tf1 != tf2;
        }

        /// <summary>
        /// Same instance or both null gives false, and exactly one null gives true. Otherwise it
        /// compares the same fields as Equals, but Plan is compared with == here, so the two agree
        /// only as far as SpreadPlan's == matches its Equals.
        /// </summary>
        public static bool operator != (TimeFrameInfo tf1, TimeFrameInfo tf2) {
            if (ReferenceEquals(tf1, tf2)) {
                return false;
            }
            if (ReferenceEquals(tf1, null) || ReferenceEquals(tf2, null)) {
                return true;
            }
            return !(tf1.Period == tf2.Period && tf1.HistoryType == tf2.HistoryType && tf1.ChartDataType == tf2.ChartDataType && tf1.AdditionalKey == tf2.AdditionalKey && tf1.OnlyMainSession == tf2.OnlyMainSession && tf1.Plan == tf2.Plan && tf1.IsLevel2Visible == tf2.IsLevel2Visible && tf1.IsVolumeDotsVisible == tf2.IsVolumeDotsVisible);
        }
        /// <summary>
        /// Defined as the negation of != so the two operators cannot drift apart.
        /// </summary>
        public static bool operator == (TimeFrameInfo tf1, TimeFrameInfo tf2) {
            return !(tf1 != tf2);
        }

        /// <summary>
        /// Builds a localization key in lang and a suffix in ss, then translates the key. For a
        /// plain Default chart with Period 120, GetTimePeriod gives Hour and GetPeriodCount gives
        /// 2, so the label is the translated time key followed by " - 2" and the short hour name.
        /// </summary>
        public override string ToString() {
            String lang = string.Empty, ss = string.Empty;
            switch(ChartDataType)
            {
                case ChartDataType.Default:
                    {
                        // The cluster and market-profile checks run before the tick and range
                        // checks, so such a chart with Period 0 still shows its period through
                        // GetTimePeriod, as one tick.
                        if (this.TradeAnalysisType == SeriesType.Cluster)
                        {
                            com.TalnoNor.Trading.cash.TimePeriods lPeriod = this.GetTimePeriod();
                            lang = "chart.timeframeselector.cluster";
                            ss = " - " + GetPeriodCount(Period, lPeriod).ToString() + GetShortPeriodName(lPeriod);
                        }
                        else if (this.TradeAnalysisType == SeriesType.MarketProfile)
                        {
                            com.TalnoNor.Trading.cash.TimePeriods lPeriod = this.GetTimePeriod();
                            lang = "chart.timeframeselector.marketProfile";
                            ss = " - " + GetPeriodCount(Period, lPeriod).ToString() + GetShortPeriodName(lPeriod);
                        }
                        else
                        {
                            if (Period <= 0)
                            {
                                lang = "chart.timeframeselector.tick";
                                // Period 0 shows 1 and Period -5 shows 5, the inverse of the tick
                                // encoding in GetPeriodMinutes.
                                ss = " - " + (Period != 0 ? -Period : 1) + " " + Localization2.Translate("chart.TFInfo.ticks");
                            }
                            else if (Period == 2011)
                            {
                                lang = "chart.timeframeselector.priceRange";
                                // Expects Mode to be a RangeSettings, which CreateMode returns for
                                // this period; a constructor that keeps the initial DefaultChart
                                // makes the cast yield null here.
                                ss = " - " + (this.Mode as RangeSettings).RangeSize + "Rg";
                            }
                            else
                            {
                                com.TalnoNor.Trading.cash.TimePeriods lPeriod = this.GetTimePeriod();
                                lang = "chart.timeframeselector.time";
                                ss = " - " + GetPeriodCount(Period, lPeriod).ToString() + GetShortPeriodName(lPeriod);
                            }
                        }
                        break;
                    }
                case ChartDataType.HeikinAshi:
                    {
                        com.TalnoNor.Trading.cash.TimePeriods lPeriod = this.GetTimePeriod();
                        lang = "chart.timeframeselector.HeikenAshi";
                        ss = " - " + GetPeriodCount(Period, lPeriod).ToString() + GetShortPeriodName(lPeriod);
                        break;
                    }
                case ChartDataType.Renco:
                    {
                        com.TalnoNor.Trading.cash.TimePeriods lPeriod = this.GetTimePeriod();
                        lang = "chart.timeframeselector.renkoNew";
                        // The key is split on '$' and needs at least five fields: field 0 is shown
                        // as the brick size, field 1 is an integer cast to RenkoStyle, and field 4
                        // must parse with Convert.ToBoolean. Fewer fields throw
                        // IndexOutOfRangeException.
                        ss = " - " + AdditionalKey.Split('$')[0] + RenkoBarSeries.GetStyleShortName((RenkoStyle)Convert.ToInt32(AdditionalKey.Split('$')[1]), Convert.ToBoolean(AdditionalKey.Split('$')[4])) + " " + GetPeriodCount(Period,lPeriod).ToString() + GetShortPeriodName(lPeriod);
                        break;
                    }
                case ChartDataType.Kagi:
                    {
                        com.TalnoNor.Trading.cash.TimePeriods lPeriod = this.GetTimePeriod();
                        lang = "chart.timeframeselector.kagi";
                        // Kagi and line-break keys are shown whole, without splitting.
                        ss = " - " + AdditionalKey + "Kg " + GetPeriodCount(Period, lPeriod).ToString() + GetShortPeriodName(lPeriod);
                        break;
                    }
                case ChartDataType.ThreeLinesBreak:
                    {
                        com.TalnoNor.Trading.cash.TimePeriods lPeriod = this.GetTimePeriod();
                        lang = "chart.timeframeselector.lineBreak";
                        ss = " - " + AdditionalKey + " " + GetPeriodCount(Period, lPeriod).ToString() + GetShortPeriodName(lPeriod);
                        break;
                    }
                case ChartDataType.TicTac:
                    {
                        com.TalnoNor.Trading.cash.TimePeriods lPeriod = this.GetTimePeriod();
                        lang = "chart.timeframeselector.pnf_Short";
                        // Shows fields 0 and 2 of the '$'-separated key joined by "*", so the key
                        // needs at least three fields.
                        ss = " - " + AdditionalKey.Split('$')[0] + "*" + AdditionalKey.Split('$')[2] + " " + GetPeriodCount(Period, lPeriod).ToString() + GetShortPeriodName(lPeriod);
                        break;
                    }
                case ChartDataType.VolumeRange:
                    lang = "chart.timeframeselector.VolumeRange";
                    // Reads the volume from the mode object, whereas GetTooltip reads field 0 of
                    // the key for the same chart type.
                    ss = " - " + (this.Mode as VolumeRangeSettings).Volume;
                    break;
                default:
                    // Any other data type gets the generic time key with an empty suffix.
                    lang = "chart.timeframeselector.time";
                    break;
            }
            // A hidden locale key replaces the whole label with a fixed marker, dropping the
            // suffix.
            if (!Localization2.IsHiddenLocale(lang))
            {
                return Localization2.Translate(lang) + ss;
            }
            else
            {
                return "#hidden#";
            }
        }
        /// <summary>
        /// Returns newline-separated lines of translated captions and values per chart type, and an
        /// empty string for unlisted types. Unlike ToString, the Default branch here does not look
        /// at TradeAnalysisType, so cluster and profile charts get the plain time tooltip.
        /// </summary>
        public String GetTooltip() {
            String ss = string.Empty;

            switch(ChartDataType)
            {
                case ChartDataType.Default:
                    {
                        if (this.Period <= 0)
                        {
                            // Uses the same tick decoding as ToString: 0 shows 1, -n shows n.
                            ss = Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.Value") + " " + (this.Period != 0 ? -this.Period : 1).ToString();
                        }
                        else if (Period == 2011)
                        {
                            ss = Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.Value") + " " + (this.Mode as RangeSettings).RangeSize.ToString();
                        }
                        else
                        {
                            com.TalnoNor.Trading.cash.TimePeriods lPeriod = this.GetTimePeriod();
                            // lPeriod.ToString() prints the enum member name untranslated, and
                            // this branch ends with a trailing newline.
                            ss = Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.Value") + " " + GetPeriodCount(this.Period, lPeriod).ToString() + "\n" + Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.Period") + " " + lPeriod.ToString() + "\n";
                        }
                        break;
                    }
                case ChartDataType.Renco:
                    {
                        com.TalnoNor.Trading.cash.TimePeriods lPeriod = this.GetTimePeriod();
                        ss = Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.BrickSize") + " " + this.AdditionalKey.Split('$')[0] + "\n" + Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.BasePeriod") + " " + lPeriod.ToString() + "\n" + Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.BasePeriodValue") + " " + GetPeriodCount(this.Period, lPeriod).ToString() +
                        "\n" + Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.Style") + " ";
                        // Field 1 of the Renko key is shown as the RenkoStyle member name;
                        // ToString instead passes it to RenkoBarSeries.GetStyleShortName.
                        ss += ((RenkoStyle)Convert.ToInt32(this.AdditionalKey.Split('$')[1])).ToString();
                        break;
                    }
                case ChartDataType.Kagi:
                    {
                        com.TalnoNor.Trading.cash.TimePeriods lPeriod = this.GetTimePeriod();
                        
                        ss = Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.Reversal") + " " + this.AdditionalKey + "\n" + Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.BasePeriod") + " " + lPeriod.ToString() + "\n" + Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.BasePeriodValue") + " " + GetPeriodCount(this.Period, lPeriod).ToString();
                        break;
                    }
                case ChartDataType.ThreeLinesBreak:
                    {
                        com.TalnoNor.Trading.cash.TimePeriods lPeriod = this.GetTimePeriod();
                        ss = Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.LineBreaks") + " " + this.AdditionalKey + "\n" + Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.BasePeriod") + " " + lPeriod.ToString() + "\n" + Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.BasePeriodValue") + " " + GetPeriodCount(this.Period, lPeriod).ToString();
                        break;
                    }
                case ChartDataType.TicTac:
                    {
                        com.TalnoNor.Trading.cash.TimePeriods lPeriod = this.GetTimePeriod();
                        
                        // Point-and-figure keys use field 0 as box size, field 2 as reversal and
                        // field 1 as a PNFStyle value, so at least three fields are needed.
                        ss = Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.BoxSize") + " " + this.AdditionalKey.Split('$')[0] + "\n" + Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.Reversal") + " " + this.AdditionalKey.Split('$')[2] + "\n" + Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.BasePeriod") + " " + lPeriod.ToString() + "\n" + Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.BasePeriodValue") + " " + GetPeriodCount(this.Period, lPeriod).ToString() +
                        "\n" + Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.Style") + " " + ((PNFStyle)Convert.ToInt32(this.AdditionalKey.Split('$')[1])).ToString();
                        break;
                    }
                case ChartDataType.VolumeRange:
                    ss = String.Format("{0} {1}", Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.Value"), this.AdditionalKey.Split('$')[0]);
                    break;
                case ChartDataType.HeikinAshi:
                    {
                        com.TalnoNor.Trading.cash.TimePeriods lPeriod = this.GetTimePeriod();
                        ss = Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.Value") + " " + GetPeriodCount(this.Period, lPeriod).ToString() + "\n" + Localization2.Translate("Chart.TimeFrameSelector.button.Tooltip.Period") + " " + lPeriod.ToString() + "\n";
                        break;
                    }
                default:
                    ss = "";
                    break;
            }
            return ss;
        }

        /// <summary>
        /// Encodes a unit and count into the period integer that GetTimePeriod and GetPeriodCount
        /// decode. GetPeriodMinutes(Hour, 2) gives 120, GetTimePeriod maps 120 back to Hour, and
        /// GetPeriodCount(120, Hour) gives 2.
        /// </summary>
        public static int GetPeriodMinutes(TimePeriods period, int periodValue) {
            int mulTime = 1;
            switch (period)
            {
                case TimePeriods.Tick:
                    // One tick encodes as 0 and n ticks as -n; GetPeriodCount turns both back into
                    // positive counts.
                    return periodValue != 1 ? -periodValue : 0;
                case TimePeriods.Minute:
                    mulTime = 1;
                    break;
                case TimePeriods.Hour:
                    mulTime = 60;
                    break;
                case TimePeriods.Day:
                    mulTime = 1440;
                    break;
                case TimePeriods.Week:
                    mulTime = 10080;
                    break;
                case TimePeriods.Month:
                    mulTime = 43200;
                    break;
                case TimePeriods.Year:
                    mulTime = 525960;
                    break;
                case TimePeriods.Second:
                    mulTime = 10093;
                    break;
            }

            // An unlisted unit keeps factor 1, like minutes. The product is plain int arithmetic,
            // so very large counts wrap in the default unchecked context.
            return mulTime * periodValue;
        }

        /// <summary>
        /// Decodes the unit from Period; the count comes separately from GetPeriodCount.
        /// ResolvePeriod may change basePeriod, which starts at 1, and the Second branch depends on
        /// it having been set to 0.
        /// </summary>
        public TimePeriods GetTimePeriod() {
            int basePeriod = 1, basePeriodValue = 1;
            PeriodHelper.ResolvePeriod(this.Period, ref basePeriod, ref basePeriodValue, null);

            // Zero and negative periods are ticks, except -1, which fails every later divisibility
            // test and ends as Minute. The larger factors are tested first because many values
            // divide by several factors: 10080 is also divisible by 1440 and 60, and it must come
            // out as Week, not Day or Hour.
            if (this.Period != -1 && this.Period <= 0)
            {
                return TimePeriods.Tick;
            }
            else if (basePeriod == 0 && this.Period % 10093 == 0)
            {
                return TimePeriods.Second;
            }
            else if (this.Period % 525960 == 0)
            {
                return TimePeriods.Year;
            }
            else if (this.Period % 43200 == 0)
            {
                return TimePeriods.Month;
            }
            else if (this.Period % 10080 == 0)
            {
                return TimePeriods.Week;
            }
            else if (this.Period % 1440 == 0)
            {
                return TimePeriods.Day;
            }
            else if (this.Period % 60 == 0)
            {
                return TimePeriods.Hour;
            }
            else
            {
                return TimePeriods.Minute;
            }
        }
        /// <summary>
        /// Divides by the unit's factor with integer division, so a period that is not an exact
        /// multiple truncates. Ticks return the absolute value, with 0 counting as 1.
        /// </summary>
        public static int GetPeriodCount(int period, com.TalnoNor.Trading.cash.TimePeriods basePeriod)
        {
            switch (basePeriod)
            {
                case TimePeriods.Tick:
                    return period != 0 ? Math.Abs(period) : 1;
                case TimePeriods.Second:
                    return period / 10093;
                case TimePeriods.Minute:
                    return period;
                case TimePeriods.Hour:
                    return period / 60;
                case TimePeriods.Day:
                    return period / 1440;
                case TimePeriods.Week:
                    return period / 10080;
                case TimePeriods.Month:
                    return period / 43200;
                case TimePeriods.Year:
                    return period / 525960;
            }

            // Unlisted units return the period unchanged, as Minute does.
            return period;
        }
        public static string GetShortPeriodName(com.TalnoNor.Trading.cash.TimePeriods period)
        {
            switch (period)
            {
                case TimePeriods.Tick:
                    return Localization2.Translate("chart.shortPeriodName.ticks");
                case TimePeriods.Second:
                    return Localization2.Translate("chart.shortPeriodName.s");
                case TimePeriods.Minute:
                    return Localization2.Translate("chart.shortPeriodName.m");
                case TimePeriods.Hour:
                    return Localization2.Translate("chart.shortPeriodName.H");
                case TimePeriods.Day:
                    return Localization2.Translate("chart.shortPeriodName.D");
                case TimePeriods.Week:
                    return Localization2.Translate("chart.shortPeriodName.W");
                case TimePeriods.Month:
                    return Localization2.Translate("chart.shortPeriodName.M");
                case TimePeriods.Year:
                    return Localization2.Translate("chart.shortPeriodName.Y");
            }
            // An unlisted unit gets an empty short name, so labels show only the count.
            return string.Empty;
        }

        /// <summary>
        /// Builds the copy through the six-argument constructor, so its Mode is a fresh object from
        /// CreateMode, built from the data type, key and period rather than the same instance.
        /// DisplayOrder is not carried over and stays 0.
        /// </summary>
        public object Clone() {
            return new TimeFrameInfo(this.Period, this.HistoryType, this.ChartDataType, this.AdditionalKey, this.Plan, this.OnlyMainSession) {
                IsLevel2Visible = this.IsLevel2Visible, IsVolumeDotsVisible = this.IsVolumeDotsVisible
            };
        }
        public TimeFrameInfo Duplicate() {
            return (TimeFrameInfo)this.Clone();
        }
        /// <summary>
        /// Each CopyWith overload returns a new instance with the given values replaced and all
        /// other fields, DisplayOrder included, copied from this one.
        /// </summary>
        public TimeFrameInfo CopyWith(int newPeriod) {
            return new TimeFrameInfo(newPeriod, this.HistoryType, this.ChartDataType, this.AdditionalKey, this.Plan, this.OnlyMainSession) {
                IsLevel2Visible = this.IsLevel2Visible, IsVolumeDotsVisible = this.IsVolumeDotsVisible, DisplayOrder = this.DisplayOrder
            };
        }
        public TimeFrameInfo CopyWith(int newPeriod, int historyType) {
            return new TimeFrameInfo(newPeriod, historyType, this.ChartDataType, this.AdditionalKey, this.Plan, this.OnlyMainSession) {
                IsLevel2Visible = this.IsLevel2Visible, IsVolumeDotsVisible = this.IsVolumeDotsVisible, DisplayOrder = this.DisplayOrder
            };
        }
        public TimeFrameInfo CopyWith(int newPeriod, ChartDataType chartDataType, string additionalKey) {
            return new TimeFrameInfo(newPeriod, this.HistoryType, chartDataType, additionalKey, this.Plan, this.OnlyMainSession) {
                IsLevel2Visible = this.IsLevel2Visible, IsVolumeDotsVisible = this.IsVolumeDotsVisible, DisplayOrder = this.DisplayOrder
            };
        }
        public TimeFrameInfo CopyWith(int newPeriod, int historyType, ChartDataType chartDataType, string additionalKey) {
            return new TimeFrameInfo(newPeriod, historyType, chartDataType, additionalKey, this.Plan, this.OnlyMainSession) {
                IsLevel2Visible = this.IsLevel2Visible, IsVolumeDotsVisible = this.IsVolumeDotsVisible, DisplayOrder = this.DisplayOrder
            };
        }
        public TimeFrameInfo CopyWith(int newPeriod, int historyType, SpreadPlan plan)
        {
            // Changing the period also feeds CreateMode, so switching to or from the range period
            // changes the mode class as well.
            return new TimeFrameInfo(newPeriod, historyType, this.ChartDataType, this.AdditionalKey, plan, this.OnlyMainSession)
            {
                IsLevel2Visible = this.IsLevel2Visible,
                IsVolumeDotsVisible = this.IsVolumeDotsVisible,
                DisplayOrder = this.DisplayOrder
            };
        }
        public TimeFrameInfo CopyWith(ChartDataType chartDataType, string additionalKey) {
            return new TimeFrameInfo(this.Period, this.HistoryType, chartDataType, additionalKey, this.Plan, this.OnlyMainSession) {
                IsLevel2Visible = this.IsLevel2Visible, IsVolumeDotsVisible = this.IsVolumeDotsVisible, DisplayOrder = this.DisplayOrder
            };
        }
        public TimeFrameInfo CopyWith(int historyType, SpreadPlan plan, bool onlyMainSession)
        {
            return new TimeFrameInfo(Period, historyType, ChartDataType, AdditionalKey, plan, onlyMainSession)
            {
                IsLevel2Visible = IsLevel2Visible,
                IsVolumeDotsVisible = IsVolumeDotsVisible,
                DisplayOrder = DisplayOrder
            };
        }
        public TimeFrameInfo CopyWith(SpreadPlan plan)
        {
            return new TimeFrameInfo(this.Period, this.HistoryType, this.ChartDataType, this.AdditionalKey, plan, this.OnlyMainSession)
            {
                IsLevel2Visible = this.IsLevel2Visible,
                IsVolumeDotsVisible = this.IsVolumeDotsVisible,
                DisplayOrder = this.DisplayOrder
            };
        }

        /// <summary>
        /// Unlike the other overloads, this one uses the non-chaining constructor and stores the
        /// given mode instance as is.
        /// </summary>
        public TimeFrameInfo CopyWith(int period, ChartMode mode) {
            return new TimeFrameInfo(period, this.HistoryType, mode, Plan, this.OnlyMainSession) {
                IsLevel2Visible = this.IsLevel2Visible, IsVolumeDotsVisible = this.IsVolumeDotsVisible, DisplayOrder = this.DisplayOrder
            };
        }

        /// <summary>
        /// Writes Period, HistoryType, ChartDataType as its enum name, both flags as "True" or
        /// "False", and AdditionalKey. Plan, OnlyMainSession and DisplayOrder are not written, so
        /// they do not survive the XML round trip.
        /// </summary>
        public string ToXmlString() {
            try
            {
                var doc = new XmlDocument();
                doc.LoadXml("<?xml version=\"1.0\"?><TimeFrameInfo/>");
                // Child 0 is the XML declaration loaded above, so child 1 is the TimeFrameInfo
                // root element.
                var root = doc.ChildNodes[1];
                var elem = doc.CreateElement("Period");
                elem.InnerText = this.Period.ToString();
                root.AppendChild(elem);

                elem = doc.CreateElement("HistoryType");
                elem.InnerText = this.HistoryType.ToString();
                root.AppendChild(elem);

                elem = root.OwnerDocument.CreateElement("ChartDataType");
                elem.InnerText = this.ChartDataType.ToString();
                root.AppendChild(elem);

                elem = root.OwnerDocument.CreateElement("IsLevel2Visible");
                elem.InnerText = this.IsLevel2Visible.ToString();
                root.AppendChild(elem);

                elem = root.OwnerDocument.CreateElement("IsVolumeDotsVisible");
                elem.InnerText = this.IsVolumeDotsVisible.ToString();
                root.AppendChild(elem);

                elem = doc.CreateElement("AdditionalKey");
                elem.InnerText = this.AdditionalKey;
                root.AppendChild(elem);

                return doc.InnerXml;
            }
            catch (Exception ex)
            {
                // Any failure is logged and yields an empty string, which FromXmlString turns into
                // a default instance.
                Utils.LogException(ex);
                return "";
            }
        }

        /// <summary>
        /// Reads the children of the second top-level node, so the input must start with an XML
        /// declaration as ToXmlString's output does. Without one, that lookup fails and the catch
        /// returns the fallback.
        /// </summary>
        public static TimeFrameInfo FromXmlString(string xmlString) {
            try
            {
                var doc = new XmlDocument();
                // A null resolver stops XmlDocument from fetching external DTDs or entities while
                // loading.
                doc.XmlResolver = null;
                doc.LoadXml(xmlString);

                // These defaults apply to missing elements: a document without a Period element
                // gives Period 1, while a failed parse gives Period 0 through the parameterless
                // constructor.
                var period = 1;
                var historyType = 1;
                ChartDataType chartDataType = ChartDataType.Default;
                string additionalKey = "";
                var isLevel2Visible = false;
                var isVolumeDotVisible = false;

                // Elements are matched by name in any order, unknown names are ignored, and a
                // repeated element lets the last one win. Int32.Parse, Enum.Parse and
                // Boolean.Parse throw on bad text, and the catch handles that.
                foreach (XmlNode chart_element in doc.ChildNodes[1].ChildNodes)
                {
                    switch (chart_element.Name) {
                        case "Period":
                            period = Int32.Parse(chart_element.InnerText);
                            break;
                        case "HistoryType":
                            historyType = Int32.Parse(chart_element.InnerText);
                            break;
                        case "ChartDataType":
                            chartDataType = (ChartDataType)Enum.Parse(typeof(ChartDataType), chart_element.InnerText);
                            break;
                        case "AdditionalKey":
                            additionalKey = chart_element.InnerText;
                            break;
                        case "IsLevel2Visible":
                            isLevel2Visible = Boolean.Parse(chart_element.InnerText);
                            break;
                        case "IsVolumeDotsVisible":
                            isVolumeDotVisible = Boolean.Parse(chart_element.InnerText);
                            break;
                    }
                }

                // The four-argument constructor rebuilds the mode through CreateMode, while Plan
                // stays null and OnlyMainSession stays false.
                return new TimeFrameInfo(period, historyType, chartDataType, additionalKey) { IsLevel2Visible = isLevel2Visible, IsVolumeDotsVisible = isVolumeDotVisible };
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
                // Parse errors are logged and replaced by a default time frame: Period 0 (one
                // tick), HistoryType 1, a DefaultChart with an empty key and both flags off.
                return new TimeFrameInfo() { IsLevel2Visible = false, IsVolumeDotsVisible = false };
            }
        }

        /// <summary>
        /// Stores the whole XML string in a TFInfoValue attribute. The attribute is created by
        /// SettingsXmlStore.XmlDocumentProvider, so xml must belong to that document, because
        /// XmlAttributeCollection.Append rejects nodes from another document; an existing attribute
        /// of the same name is replaced.
        /// </summary>
        public void AppendToXml(XmlElement xml) {
            if (xml == null) {
                return;
            }

            xml.Attributes.Append(SettingsXmlStore.XmlDocumentProvider.CreateAttribute("TFInfoValue"));
            xml.Attributes["TFInfoValue"].Value = this.ToXmlString();
        }

        /// <summary>
        /// Reads back what AppendToXml wrote. It returns null when the node has no attributes or no
        /// TFInfoValue; a malformed value still yields FromXmlString's default instance, not null.
        /// </summary>
        public static object FromXmlNode(XmlNode what) {
            TimeFrameInfo tf = null;
            if (what.Attributes != null)
            {
                try
                {
                    if (what.Attributes["TFInfoValue"] != null)
                    {
                        tf = TimeFrameInfo.FromXmlString(what.Attributes["TFInfoValue"].Value);
                    }
                }
                catch { }
            }

            return tf;
        }
    }

    /// <summary>
    /// Base for the per-chart-type mode objects that TimeFrameInfo holds; each subclass reports its
    /// ChartDataType and the AdditionalKey string that CreateMode can rebuild it from.
    /// </summary>
    [Serializable]
    public abstract class ChartMode : ICloneable, ActionBase {
        public const string Separator = ":";
        public static readonly String[] Separators = { ":" };

        public abstract ChartDataType ChartDataType {
            get;
        }

        public abstract String AdditionalKey {
            get;
        }

        public abstract object Clone();

        public virtual SeriesType TradeAnalysisType {
            get { return SeriesType.BidAsk; }
        }

        /// <summary>
        /// The base returns a new empty list on every read, so SaveProperties writes nothing unless
        /// a subclass overrides it.
        /// </summary>
        public virtual ArrayList Properties {
            get { return new ArrayList(); }
        }
        /// <summary>
        /// Receives the properties LoadProperties rebuilt; the base ignores them.
        /// </summary>
        public virtual void callBack(ArrayList v) {}

        /// <summary>
        /// The order of checks decides the class. A Default type with a key beginning with the
        /// cluster or market-profile prefix wins first, then the chart-type cases, and only then
        /// period 2011, which comes before VolumeRange. So a VolumeRange request with that period,
        /// or a Default one with another key, gets a RangeSettings.
        /// </summary>
        public static ChartMode CreateMode(ChartDataType chartDataType, int period, string additionalKey)
        {
            // A null or empty key on a Default chart skips both prefix checks and ends at the
            // period test.
            if (chartDataType == ChartDataType.@Default && !String.IsNullOrEmpty(additionalKey))
            {
                if (additionalKey.StartsWith("Cluster"))
                {
                    return new ClusterAnalysis(additionalKey);
                }
                if (additionalKey.StartsWith("Market profile"))
                {
                    return new ProfileAnalysis(additionalKey);
                }
            }
            if (chartDataType == ChartDataType.Renco)
            {
                return new RenkoSettings(additionalKey);
            }
            if (chartDataType == ChartDataType.HeikinAshi)
            {
                return new HeikinAshiSettings(additionalKey);
            }
            if (chartDataType == ChartDataType.Kagi)
            {
                return new KagiSettings(additionalKey);
            }
            if (chartDataType == ChartDataType.ThreeLinesBreak)
            {
                return new ThreeLineBreakSettings(additionalKey);
            }
            if (chartDataType == ChartDataType.TicTac)
            {
                return new PointAndFigureSettings(additionalKey);
            }
            if (period == 2011)
                return new RangeSettings(additionalKey);
            else if (chartDataType == ChartDataType.VolumeRange)
                return new VolumeRangeSettings(additionalKey);
            else
                return new DefaultChart(additionalKey);
        }

        /// <summary>
        /// Imports each property's node shallowly (deep is false), so only the element and its
        /// attributes are copied into the target document, not its children.
        /// </summary>
        internal void SaveProperties(XmlNode xmlNode)
        {
            foreach(DynProperty prop in Properties)
            {
                xmlNode.AppendChild(xmlNode.OwnerDocument.ImportNode(prop.ToXmlNode(), false));
            }
        }

        /// <summary>
        /// Wraps every child node, including any text or comment nodes, in a DynProperty and hands
        /// the whole list to callBack; it expects the node that SaveProperties filled.
        /// </summary>
        internal void LoadProperties(XmlNode xmlNode) {
            ArrayList properties = new ArrayList();
            foreach (XmlNode prop in xmlNode.ChildNodes) {
                properties.Add(new DynProperty(prop));
            }
            callBack(properties);
        }
    }
    /// <summary>
    /// Mode for plain Default charts that match none of CreateMode's special cases.
    /// </summary>
    [Serializable]
    public class DefaultChart: ChartMode
    {
        /// <summary>
        /// Uses an empty key, so a default time frame has AdditionalKey "" rather than null, which
        /// Equals treats as different.
        /// </summary>
        public DefaultChart()
        {
            this.additionalKey = "";
        }
        /// <summary>
        /// Keeps the key as given, including null, which Equals and GetHashCode handle separately.
        /// </summary>
        public DefaultChart(string additionalKey)
        {
            this.additionalKey = additionalKey;
        }

        public override ChartDataType ChartDataType
        {
            get
            {
                return ChartDataType.Default;
            }
        }
        private string additionalKey;

        public override string AdditionalKey
        {
            get
            {
                return this.additionalKey;
            }
        }

        /// <summary>
        /// Copies only the key, which is this class's only state.
        /// </summary>
        public override object Clone()
        {
            return new DefaultChart(this.additionalKey);
        }
    }
}
