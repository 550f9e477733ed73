/*
 * Provides small shared helpers and data types for a trading and charting application. These
 * include functions that replace NaN or null values with defaults, simple value holders for list
 * controls, and brush and pen pairs that keep a faded color in step with a base color. It also has
 * an order model whose offset properties store separate values per order side, and ring pools that
 * hand out preallocated message objects in turn. ExportDataSettings keeps a full column order that
 * it filters through GetFieldsFilter, GetDisplayMode and GetAvailableFields for the current period
 * and source type. Its ParseDateTimeFormat falls back to format candidates from
 * GetAllDateTimeFormat and caches them in allDateTimeFormats, which the DateFormat and TimeFormat
 * setters clear.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using LorbeVik.Cache.Instruments;
using ProjectModel;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using OrderTypes;
using TradeHistory;
using Charting;

namespace com.TalnoNor.Trading.util
{
    using Rules = com.TalnoNor.Trading.cache.Rules;

    public partial class Utils
    {
        /// <summary>
        /// Reads the DOUBLE_FORMAT rule and writes it into format. When the rule gives null or an
        /// empty string, format becomes defaultFormat, which is "N" unless the caller passes
        /// another. The incoming value of format is not read, only overwritten.
        /// </summary>
        public static void ResolveDoubleFormat(Rules rulesSet, ref string format, string defaultFormat = "N")
        {
            string ruleValue = rulesSet.GetRuleValue("DOUBLE_FORMAT", null);
            if (string.IsNullOrEmpty(ruleValue))
            {
                format = defaultFormat;
                return;
            }
            format = ruleValue;
        }

        /// <summary>
        /// Pairs display text with any value for list controls; ToString supplies the shown text.
        /// </summary>
        [Serializable]
        public class ComboItem
        {
            public object value = 0;
            public string Text = "";

            public ComboItem(string text, object value)
            {
                Text = text;
                this.value = value;
            }

            public override string ToString()
            {
                // A null Text shows as an empty string instead of raising an error in the control.
                if (Text == null)
                {
                    return string.Empty;
                }
                return Text;
            }

            /// <summary>
            /// Shallow copy: the clone refers to the same value object as the original.
            /// </summary>
            public object MemberWizeClone()
            {
                return MemberwiseClone();
            }
        }

        /// <summary>
        /// A checkable entry whose Value can be replaced by a translated string when
        /// LocalizationKey is set.
        /// </summary>
        [Serializable]
        public class BoolValue
        {
            public bool Checked;
            public object Value;
            public object Tag;
            public string LocalizationKey;

            public BoolValue()
            {
            }

            public BoolValue(object Value, bool Checked = true, object Tag = null, string localizationKey = null)
            {
                this.Checked = Checked;
                this.Value = Value;
                this.Tag = Tag;
                this.LocalizationKey = localizationKey;
                // Runs after all fields are assigned, so a non-null localizationKey overwrites the
                // Value argument with its translation.
                Localize();
            }

            /// <summary>
            /// Copies the fields without calling Localize, so the clone keeps the current Value,
            /// translated or not. The Value and Tag objects are shared with the original, not
            /// copied.
            /// </summary>
            public BoolValue Clone()
            {
                return new BoolValue() { Checked = Checked, Value = Value, Tag = Tag, LocalizationKey = LocalizationKey};
            }

            /// <summary>
            /// Can be called again to refresh Value from the key; a null key leaves Value
            /// untouched.
            /// </summary>
            public void Localize()
            {
                if (LocalizationKey != null)
                {
                    Value = Localization2.Translate(LocalizationKey);
                }
            }
        }

        public class SortableEntry
        {
            public decimal Key;
            public object Value;

            public class SortKeyComparer : IComparer<SortableEntry>
            {
                /// <summary>
                /// Sorts ascending by the decimal Key alone. For example, keys 2.5 and 1 compare as
                /// positive, so the entry with 1 comes first; Value plays no part.
                /// </summary>
                public int Compare(SortableEntry x, SortableEntry y)
                {
                    return decimal.Compare(x.Key, y.Key);
                }
            }
        }

        public enum PriceType
        {
            Bid,
            Ask
        }

        public enum ThemeSettings { Light, Dark }

        public delegate void TickHandler(long l);

        public enum Alignment { Left, Right }

        public enum DisplayMode { Low, Normal, High }

        public enum ArgumentKind
        {
            Option1,
            Option2,
            Option3,
            Option4,
            Option5,
            Option6,
            Option7,
            Option8,
            Option9,
            Option10,
            Option11,
            Option12,
            Option13,
            Option14,
            Option15,
            Option16,
            Option17,
            Option18,
            Option19,
            Option20,
            Option21,
            Option22,
            Option23,
            Option24,
            Option25,
            Option26
        }
        private class DetailField
        {
            public string Name;
            public string Value;
        }
        /// <summary>
        /// Orders ProjectEntry objects by their file paths after IndicatorManager.RemovePathPrefix
        /// strips PrefixToRemove.
        /// </summary>
        public class PathComparer : IComparer
        {
            public string PrefixToRemove = "";

            public PathComparer(string remStr)
            {
                this.PrefixToRemove = remStr;
            }

            /// <summary>
            /// Entries with more backslash-separated segments sort first, and ties are ordered
            /// ordinally by the stripped path. For x = a\b (2 parts) and y = a\b\c (3 parts), the
            /// result is 3 - 2 = 1, so x sorts after y. A null argument, or any exception such as
            /// an argument that is not a ProjectEntry, gives 0, so the pair counts as equal.
            /// </summary>
            public int Compare(object x, object y)
            {
                try
                {
                    if (x == null || y == null)
                    {
                        return 0;
                    }
                    string text = IndicatorManager.RemovePathPrefix(((ProjectEntry)x).FileName, this.PrefixToRemove);
                    string text2 = IndicatorManager.RemovePathPrefix(((ProjectEntry)y).FileName, this.PrefixToRemove);
                    string[] array = text.Split(new char[] { '\\' });
                    string[] array2 = text2.Split(new char[] { '\\' });
                    int num = array2.Length - array.Length;
                    if (num != 0)
                    {
                        return num;
                    }
                    return string.CompareOrdinal(text, text2);
                }
                catch
                {
                    return 0;
                }
            }
        }

        /// <summary>
        /// Only NaN is replaced; positive and negative infinity are returned as they are.
        /// </summary>
        public static double ValueOrDefault(double value, double defaultValue = 0d)
        {
            if (double.IsNaN(value))
            {
                return defaultValue;
            }
            return value;
        }

        /// <summary>
        /// Each of these overloads returns exactly what ValueOrDefault returns. NaN becomes the
        /// given default (0 for the one-argument ReplaceNaN), and every other value passes through
        /// unchanged.
        /// </summary>
        public static double NaNToValue(double value, double defaultValue) { return Utils.ValueOrDefault(value, defaultValue); }
        public static double NanToDefault(double value, double defaultValue) { return Utils.ValueOrDefault(value, defaultValue); }
        public static double GetValueOrDefault(double value, double defaultValue) { return Utils.ValueOrDefault(value, defaultValue); }
        public static double nullToZero(double value, double defaultValue) { return Utils.ValueOrDefault(value, defaultValue); }
        public static double ReplaceNaN(double value) { return Utils.ValueOrDefault(value, 0d); }
        public static double ReplaceNaN(double value, double replacement) { return Utils.ValueOrDefault(value, replacement); }
        public static double Round(double value, double defaultValue) { return Utils.ValueOrDefault(value, defaultValue); }

        /// <summary>
        /// Treats a single NaN as zero, so NaN + 3 gives 3. NaN + NaN returns NaN rather than 0, so
        /// a pair with no usable value stays distinguishable from a real zero sum.
        /// </summary>
        internal static double AddIgnoringNaN(double leftValue, double rightValue)
        {
            if (double.IsNaN(leftValue) && double.IsNaN(rightValue))
            {
                return double.NaN;
            }
            return Utils.ValueOrDefault(leftValue, 0d) + Utils.ValueOrDefault(rightValue, 0d);
        }

        /// <summary>
        /// The result is never null: a missing value becomes defaultValue wrapped in a nullable.
        /// </summary>
        public static long? ValueOrDefault(long? value, long defaultValue = 0L)
        {
            if (value != null)
            {
                return value;
            }
            return new long?(defaultValue);
        }

        /// <summary>
        /// Same rule as the long overload: null becomes defaultValue, 0 unless given.
        /// </summary>
        public static int? ValueOrDefault(int? value, int defaultValue = 0)
        {
            if (value != null)
            {
                return value;
            }
            return new int?(defaultValue);
        }

        /// <summary>
        /// A null input becomes DateTime.MinValue, so the result has a value in every case.
        /// </summary>
        public static DateTime? DateTimeOrMinValue(DateTime? value)
        {
            if (value != null)
            {
                return value;
            }
            return new DateTime?(DateTime.MinValue);
        }
        
        /// <summary>
        /// Both null and NaN fall back to defaultValue; infinities are returned unchanged.
        /// </summary>
        public static double ValueOrDefault(double? value, double defaultValue = 0d)
        {
            if (value.HasValue && !double.IsNaN(value.Value))
            {
                return value.Value;
            }
            return defaultValue;
        }

        /// <summary>
        /// Returns null for a null instrument. Otherwise it joins Description and
        /// MarketDataExchange with a comma and a space, giving "A, B" for the values A and B.
        /// </summary>
        public static string DescribeInstrument(IInstrument instrument)
        {
            if (instrument == null)
                return null;
            return instrument.Description + ", " + instrument.MarketDataExchange;
        }
    }

}

namespace Charting
{
    /// <summary>
    /// Holds a normal brush and a faded brush built from one color, so painting code can switch
    /// between them with GetBrush. Both are created in the constructor and live until Dispose.
    /// </summary>
    public class FadingBrush : IDisposable
    {
        private readonly SolidBrush brush;

        private readonly SolidBrush fadedBrush;

        private double fadeFactor;

        public FadingBrush(Color color, double fadeFactor = 2d)
        {
            this.brush = new SolidBrush(color);
            this.fadeFactor = fadeFactor;
            // The faded color comes from Utils.FadeColor with the same fadeFactor that the Color
            // setter reuses later, so both paths give the same fade.
            this.fadedBrush = new SolidBrush(com.TalnoNor.Trading.util.Utils.FadeColor(color, fadeFactor));
        }

        public SolidBrush GetBrush(bool isFade)
        {
            if (!isFade)
            {
                return this.brush;
            }
            return this.fadedBrush;
        }

        public Color Color
        {
            get
            {
                return this.brush.Color;
            }
            set
            {
                // Updates both existing brushes in place, keeping the faded brush matched to the
                // new base color. The brush objects are not replaced, so references returned
                // earlier by GetBrush see the new colors.
                this.brush.Color = value;
                this.fadedBrush.Color = com.TalnoNor.Trading.util.Utils.FadeColor(value, this.fadeFactor);
            }
        }

        /// <summary>
        /// Releases both GDI+ brushes; brushes handed out earlier by GetBrush or ToBrush are
        /// unusable afterwards.
        /// </summary>
        public void Dispose()
        {
            this.brush?.Dispose();
            this.fadedBrush?.Dispose();
        }

        /// <summary>
        /// Returns the given instance's unfaded brush, the same object GetBrush(false) returns.
        /// </summary>
        public static Brush ToBrush(FadingBrush brush)
        {
            return brush.brush;
        }
    }
    /// <summary>
    /// Pen counterpart of FadingBrush; both pens take the width given at construction.
    /// </summary>
    public class FadingPen : IDisposable
    {
        private readonly Pen pen;

        private readonly Pen fadedPen;

        private readonly double fadeFactor;

        public FadingPen(Color color, int width = 1, double fadeFactor = 2d)
        {
            this.fadeFactor = fadeFactor;
            this.pen = new Pen(color, width);
            this.fadedPen = new Pen(com.TalnoNor.Trading.util.Utils.FadeColor(color, fadeFactor), width);
        }

        public Pen GetPen(bool isFade)
        {
            if (!isFade)
            {
                return this.pen;
            }
            return this.fadedPen;
        }

        public Color Color
        {
            get
            {
                return this.pen.Color;
            }
            set
            {
                // Changes only the colors of the existing pens, so their width stays as
                // constructed and earlier references from GetPen remain current.
                this.pen.Color = value;
                this.fadedPen.Color = com.TalnoNor.Trading.util.Utils.FadeColor(value, this.fadeFactor);
            }
        }

        /// <summary>
        /// Releases both pens, including any handed out through GetPen or ToPen.
        /// </summary>
        public void Dispose()
        {
            this.pen?.Dispose();
            this.fadedPen?.Dispose();
        }

        public static Pen ToPen(FadingPen pen)
        {
            return pen.pen;
        }
    }
}

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Serializable order-entry settings. LimitOffset and ScalperLevelOffsetLimitType each keep
    /// three stored values: one for Buy, one for Sell, and one for any other ScalperOrderType.
    /// </summary>
    [Serializable]
    public class ScalperTradingModel
    {
        public string Name;

        private ScalperLevelOffsetLimitType scalperLevelOffsetLimitType;

        public ScalperLevelOffsetLimitType ScalperVolumeOffsetLimitType;

        public ScalperOrderType ScalperOrderType;

        private ScalperLevelOffsetLimitType scalperLevelOffsetLimitTypeBuy;

        private ScalperLevelOffsetLimitType scalperLevelOffsetLimitTypeSell;

        public ScalperLevelOffsetLimitType ScalperLevelOffsetLimitType
        {
            // Reads or writes the backing field picked by the current ScalperOrderType.
            // ScalperOrderType has to be set before this property is used, or the value lands on
            // the wrong side.
            get
            {
                switch (this.ScalperOrderType)
                {
                    case ScalperOrderType.Buy:
                        return this.scalperLevelOffsetLimitTypeBuy;
                    case ScalperOrderType.Sell:
                        return this.scalperLevelOffsetLimitTypeSell;
                    default:
                        return this.scalperLevelOffsetLimitType;
                }
            }
            set
            {
                switch (this.ScalperOrderType)
                {
                    case ScalperOrderType.Buy:
                        this.scalperLevelOffsetLimitTypeBuy = value;
                        return;
                    case ScalperOrderType.Sell:
                        this.scalperLevelOffsetLimitTypeSell = value;
                        return;
                    default:
                        this.scalperLevelOffsetLimitType = value;
                        return;
                }
            }
        }

        public ScalperTradingModelType ScalperTradingModelType = ScalperTradingModelType.Limit;

        private int limitOffsetBuy = -5;

        private int limitOffsetSell = -5;

        /// <summary>
        /// Routes the same way as ScalperLevelOffsetLimitType. With ScalperOrderType Buy, setting 3
        /// changes only limitOffsetBuy; switching to Sell then reads limitOffsetSell, which starts
        /// at -5.
        /// </summary>
        public int LimitOffset
        {
            get
            {
                switch (this.ScalperOrderType)
                {
                    case ScalperOrderType.Buy:
                        return this.limitOffsetBuy;
                    case ScalperOrderType.Sell:
                        return this.limitOffsetSell;
                    default:
                        return this.limitOffset;
                }
            }
            set
            {
                switch (this.ScalperOrderType)
                {
                    case ScalperOrderType.Buy:
                        this.limitOffsetBuy = value;
                        return;
                    case ScalperOrderType.Sell:
                        this.limitOffsetSell = value;
                        return;
                    default:
                        this.limitOffset = value;
                        return;
                }
            }
        }

        public double Volume = 1d;

        public int NumberOfShift = 1;

        public bool AllowShiftOrder = false;

        public bool StopLimitInstedStop = false;

        public int StopLimitOffset = 3;

        /// <summary>
        /// Backing value used when ScalperOrderType is neither Buy nor Sell.
        /// </summary>
        private int limitOffset = -5;

        public ScalperTradingModel(string dynPropertyTabName)
        {
            Name = dynPropertyTabName;
        }

        /// <summary>
        /// Copies all three backing values of each routed property and the plain settings.
        /// ScalperOrderType is not in the initializer, so the copy routes LimitOffset and
        /// ScalperLevelOffsetLimitType through its own ScalperOrderType value rather than the
        /// source's.
        /// </summary>
        public ScalperTradingModel Clone()
        {
            return new ScalperTradingModel(Name)
            {
                scalperLevelOffsetLimitType = scalperLevelOffsetLimitType,
                scalperLevelOffsetLimitTypeBuy = scalperLevelOffsetLimitTypeBuy,
                scalperLevelOffsetLimitTypeSell = scalperLevelOffsetLimitTypeSell,
                ScalperVolumeOffsetLimitType = ScalperVolumeOffsetLimitType,
                ScalperTradingModelType = ScalperTradingModelType,
                AllowShiftOrder = AllowShiftOrder,
                Volume = Volume,
                NumberOfShift = NumberOfShift,
                StopLimitInstedStop = StopLimitInstedStop,
                StopLimitOffset = StopLimitOffset,
                limitOffset = limitOffset,
                limitOffsetBuy = limitOffsetBuy,
                limitOffsetSell = limitOffsetSell
            };
        }
    }
}

namespace Charting
{
    using DataItem = global::Indicators.ScriptMessage;

    /// <summary>
    /// Pairs a SettingsChangedHandler with an integer tick value.
    /// </summary>
    public class TickRecord
    {
        public int Tick;

        public SettingsChangedHandler Data;

        public TickRecord(SettingsChangedHandler h, int tick)
        {
            Tick = tick;
            Data = h;
        }
    }
    /// <summary>
    /// Label data for a progress display; Percent is only recomputed inside BuildText.
    /// </summary>
    public class ProgressLabel
    {
        public object Tag;

        private int percent;

        public int Percent
        {
            get
            {
                return percent;
            }
        }

        public long Current;

        public long Total;

        public bool ShowPercent;

        public string Caption = "";

        public string Suffix = "";

        public bool IsEnabled;

        public bool IsVisible;

        public double? Extra;

        /// <summary>
        /// Recomputes percent from Current and Total and builds text of the form Caption(Suffix):
        /// N%. With Current 25 and Total 200, 12.5 truncates to 12. A Total of 0 skips the division
        /// and gives 0.
        /// </summary>
        public string BuildText()
        {
            double num = 0.0;
            if (Total != 0L)
            {
                num = (double)Current / Total * 100.0;
            }
            percent = (int)num;
            string text = Caption;
            // A null or empty Suffix adds no parentheses, so the text is just the Caption.
            if (!string.IsNullOrEmpty(Suffix))
            {
                text = text + "(" + Suffix + ")";
            }
            if (ShowPercent)
            {
                text = text + ": " + Percent + "%";
            }
            return text;
        }
    }
    /// <summary>
    /// A ring of preallocated quote snapshots handed out in turn, so callers reuse objects instead
    /// of allocating one per quote.
    /// </summary>
    public class QuotePool : IDisposable
    {
        private int index;

        private QuoteSnapshot[] items;

        private int count;

        /// <summary>
        /// count must be at least 1 for Next to have a slot to return. Each snapshot gets its own
        /// Quote1 and Quote3 messages, each with its own additional-info object.
        /// </summary>
        public QuotePool(int count)
        {
            items = new QuoteSnapshot[count];
            for (int i = 0; i < count; i++)
            {
                items[i] = new QuoteSnapshot(new com.TalnoNor.Trading.message.Quote1Message(), new com.TalnoNor.Trading.message.Quote3Message());
                items[i].Quote1.quoteAdditionalInfo = new com.TalnoNor.Trading.message.QuoteAdditionalInfo();
                items[i].Quote3.quoteAdditionalInfo = new com.TalnoNor.Trading.message.QuoteAdditionalInfo();
            }
            this.count = count;
        }

        public QuoteSnapshot Next()
        {
            // Advances before reading, so with count 3 the calls return slots 1, 2, 0, 1 and so
            // on. The same instance comes back after count further calls, and data written into it
            // is then overwritten by its next user.
            index++;
            if (index >= count)
            {
                index = 0;
            }
            return items[index];
        }

        public void Dispose()
        {
            // Releases only the array reference, so the pool cannot hand out items after disposal.
            items = null;
        }
    }
    /// <summary>
    /// Same ring scheme as QuotePool for script message items. Each item starts with empty text, a
    /// default DateTime and isAlert false.
    /// </summary>
    public class ItemPool : IDisposable
    {
        private int index;

        private DataItem[] items;

        private int count;

        public ItemPool(int count)
        {
            items = new DataItem[count];
            for (int i = 0; i < count; i++)
            {
                items[i] = new DataItem("", default(DateTime), isAlert: false);
            }
            this.count = count;
        }

        public DataItem Next()
        {
            // Advances before reading, so the first call returns slot 1 when count is above 1; an
            // item is reused after count more calls.
            index++;
            if (index >= count)
            {
                index = 0;
            }
            return items[index];
        }

        public void Dispose()
        {
            items = null;
        }
    }
    /// <summary>
    /// Bundles a WaitCallback with the argument to pass to it. Dispose only clears both references
    /// and invokes nothing.
    /// </summary>
    public class WorkItem : IDisposable
    {
        public object Parameter;

        public System.Threading.WaitCallback Callback;

        public WorkItem(System.Threading.WaitCallback ProcessFunction, object Param)
        {
            Callback = ProcessFunction;
            Parameter = Param;
        }

        public void Dispose()
        {
            Parameter = null;
            Callback = null;
        }
    }
}

namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Settings for exporting chart data as separated text. allFieldsOrder holds the full column
    /// order across display modes. fieldsOrder holds the subset valid for the current period and
    /// source type, which GetFieldsFilter recomputes.
    /// </summary>
    [Serializable]
    public class ExportDataSettings
    {
        public string Separator;

        private string dateFormat;

        private string timeFormat;

        public string TickTimeFormat;

        public bool DateAndTimeInSameField;

        public string FileName;

        public string DirectoryName;

        public bool ShowExtendedParams;

        public int SourceType;

        public double OffsetData;

        public double TicksFilter;

        /// <summary>
        /// Cache of date-time format candidates built by ParseDateTimeFormat; null means it is
        /// rebuilt on the next failed parse.
        /// </summary>
        private string[] allDateTimeFormats;

        public InstrumentDescription Symbol;

        private int period = -1;

        private List<ChartDataFields> fieldsOrder;

        private List<ChartDataFields> allFieldsOrder;

        private bool isPeriodCheck = false;

        public string SymbolSource = "";

        public int timeZone;

        private static System.Globalization.CultureInfo InvariantCulture = System.Globalization.CultureInfo.InvariantCulture;

        public string DateFormat
        {
            get
            {
                return dateFormat;
            }
            set
            {
                // Clearing the cache here lets the next failed parse rebuild candidates for the
                // new format.
                dateFormat = value;
                allDateTimeFormats = null;
            }
        }

        public string TimeFormat
        {
            get
            {
                return timeFormat;
            }
            set
            {
                // Clears the candidate cache for the same reason as the DateFormat setter.
                timeFormat = value;
                allDateTimeFormats = null;
            }
        }

        /// <summary>
        /// Points both lists at the same list object with no filtering by mode. The next
        /// GetFieldsFilter call gives fieldsOrder a fresh filtered list.
        /// </summary>
        public void SetExactFieldsOrder(List<ChartDataFields> fieldsOrder)
        {
            this.fieldsOrder = fieldsOrder;
            allFieldsOrder = fieldsOrder;
        }

        /// <summary>
        /// The getter returns the filtered list, while the setter stores the full order and filters
        /// it for the current period and SourceType. Reading back right after setting can therefore
        /// return fewer items than were set.
        /// </summary>
        public List<ChartDataFields> FieldsOrder
        {
            get
            {
                return fieldsOrder;
            }
            set
            {
                allFieldsOrder = value;
                GetFieldsFilter();
            }
        }

        public List<ChartDataFields> AllFieldsOrder
        {
            get
            {
                return allFieldsOrder;
            }
        }

        /// <summary>
        /// The constructor fills only fieldsOrder, and allFieldsOrder stays null until FieldsOrder
        /// or SetExactFieldsOrder assigns it. Until then, ChangeFields only logs an exception, and
        /// GetFieldsFilter also logs one and leaves fieldsOrder empty.
        /// </summary>
        public ExportDataSettings()
        {
            Separator = ",";
            DateFormat = "yyyy-MM-dd";
            TimeFormat = "HH:mm";
            TickTimeFormat = "HH:mm:ss.FFF";
            DateAndTimeInSameField = true;
            FileName = "";
            DirectoryName = "";
            ShowExtendedParams = false;
            OffsetData = 0;
            TicksFilter = 0;
            fieldsOrder = new List<ChartDataFields>();
            fieldsOrder.Add(ChartDataFields.SpaceDate);
            fieldsOrder.Add(ChartDataFields.Date);
            fieldsOrder.Add(ChartDataFields.DateTimeGlue);
            fieldsOrder.Add(ChartDataFields.TimeGlue);
            fieldsOrder.Add(ChartDataFields.Time);
            fieldsOrder.Add(ChartDataFields.TicksTime);
            fieldsOrder.Add(ChartDataFields.Open);
            fieldsOrder.Add(ChartDataFields.Close);
            fieldsOrder.Add(ChartDataFields.Low);
            fieldsOrder.Add(ChartDataFields.High);
            fieldsOrder.Add(ChartDataFields.Volume);
            fieldsOrder.Add(ChartDataFields.Ask);
            fieldsOrder.Add(ChartDataFields.AskVol);
            fieldsOrder.Add(ChartDataFields.Bid);
            fieldsOrder.Add(ChartDataFields.BidVol);
            fieldsOrder.Add(ChartDataFields.Last);
            fieldsOrder.Add(ChartDataFields.LastVol);
        }

        public int Period
        {
            get
            {
                return period;
            }
            set
            {
                period = value;
            }
        }

        public bool IsPeriodCheck
        {
            get
            {
                return isPeriodCheck;
            }
            set
            {
                isPeriodCheck = value;
            }
        }

        /// <summary>
        /// The format properties go through their setters, so the clone starts with an empty
        /// candidate cache. Both field lists are the same list objects as the source's, so
        /// ChangeFields on either instance edits the list the other holds. Symbol is copied through
        /// GetClone, so it needs a value. TicksFilter, SymbolSource and IsPeriodCheck keep the
        /// constructor's values.
        /// </summary>
        public ExportDataSettings Clone()
        {
            var cl = new ExportDataSettings();
            cl.Separator = Separator;
            cl.DateFormat = DateFormat;
            cl.TimeFormat = TimeFormat;
            cl.TickTimeFormat = TickTimeFormat;
            cl.DateAndTimeInSameField = DateAndTimeInSameField;
            cl.FileName = FileName;
            cl.DirectoryName = DirectoryName;
            cl.ShowExtendedParams = ShowExtendedParams;
            cl.SourceType = SourceType;
            cl.period = period;
            cl.Symbol = this.Symbol.GetClone();
            cl.timeZone = timeZone;
            cl.OffsetData = OffsetData;
            cl.fieldsOrder = fieldsOrder;
            cl.allFieldsOrder = allFieldsOrder;
            return cl;
        }

        /// <summary>
        /// Replaces the columns that belong to one mode while other modes' columns keep their
        /// places. Each field of the mode is removed from allFieldsOrder, first occurrence only.
        /// Then the entries of newFieldsOrder that belong to the mode are appended in their given
        /// order, and the filtered list is rebuilt. For Ticks with date and time in one field,
        /// passing Last and Open appends Last and ignores Open.
        /// </summary>
        public void ChangeFields(ChartDisplayMode displayMode, List<ChartDataFields> newFieldsOrder)
        {
            try
            {
                List<ChartDataFields> availableFields = GetAvailableFields(displayMode, DateAndTimeInSameField);
                for (int i = 0; i < availableFields.Count; i++)
                {
                    if (allFieldsOrder.Contains(availableFields[i]))
                    {
                        allFieldsOrder.Remove(availableFields[i]);
                    }
                }
                for (int i = 0; i < newFieldsOrder.Count; i++)
                {
                    if (availableFields.Contains(newFieldsOrder[i]))
                    {
                        allFieldsOrder.Add(newFieldsOrder[i]);
                    }
                }
                GetFieldsFilter();
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        public List<ChartDataFields> GetFieldsFilter()
        {
            return GetFieldsFilter(period);
        }

        /// <summary>
        /// Lists the columns each display mode can export. When date and time share one field, the
        /// separate time column is left out, so Common gives six fields instead of seven. A mode
        /// without a case gives an empty list.
        /// </summary>
        public static List<ChartDataFields> GetAvailableFields(ChartDisplayMode displayMode, bool DateAndTimeInSameField)
        {
            List<ChartDataFields> list = new List<ChartDataFields>();
            try
            {
                switch (displayMode)
                {
                    case ChartDisplayMode.Common:
                        list.Add(ChartDataFields.SpaceDate);
                        if (!DateAndTimeInSameField)
                        {
                            list.Add(ChartDataFields.TimeGlue);
                        }
                        list.Add(ChartDataFields.Open);
                        list.Add(ChartDataFields.High);
                        list.Add(ChartDataFields.Low);
                        list.Add(ChartDataFields.Close);
                        list.Add(ChartDataFields.Volume);
                        break;
                    case ChartDisplayMode.Candle:
                        list.Add(ChartDataFields.Date);
                        if (!DateAndTimeInSameField)
                        {
                            list.Add(ChartDataFields.Time);
                        }
                        list.Add(ChartDataFields.Ask);
                        list.Add(ChartDataFields.AskVol);
                        list.Add(ChartDataFields.Bid);
                        list.Add(ChartDataFields.BidVol);
                        break;
                    case ChartDisplayMode.Ticks:
                        list.Add(ChartDataFields.DateTimeGlue);
                        if (!DateAndTimeInSameField)
                        {
                            list.Add(ChartDataFields.TicksTime);
                        }
                        list.Add(ChartDataFields.Last);
                        list.Add(ChartDataFields.LastVol);
                        break;
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            return list;
        }

        /// <summary>
        /// Any nonzero period gives Common. Period 0 gives Ticks when sourceType is 4 and Candle
        /// otherwise.
        /// </summary>
        public static ChartDisplayMode GetDisplayMode(int period, int sourceType)
        {
            ChartDisplayMode result = ChartDisplayMode.Common;
            try
            {
                if (period == 0)
                {
                    if (sourceType == 4)
                    {
                        result = ChartDisplayMode.Ticks;
                    }
                    else
                    {
                        result = ChartDisplayMode.Candle;
                    }
                }
            }
            catch
            {
            }
            return result;
        }

        public List<ChartDataFields> GetFieldsFilter(int period)
        {
            return GetFieldsFilter(period, SourceType);
        }

        /// <summary>
        /// Stores period, then builds a new fieldsOrder from allFieldsOrder in its order. It keeps
        /// the fields available for the mode derived from period and sourceType, and any field
        /// whose numeric value is 17 or more, whatever the mode. On an exception it returns the
        /// fields added so far.
        /// </summary>
        public List<ChartDataFields> GetFieldsFilter(int period, int sourceType)
        {
            Period = period;
            fieldsOrder = new List<ChartDataFields>();
            try
            {
                List<ChartDataFields> availableFields = GetAvailableFields(GetDisplayMode(period, sourceType), DateAndTimeInSameField);
                for (int i = 0; i < allFieldsOrder.Count; i++)
                {
                    if (availableFields.Contains(allFieldsOrder[i]) || (int)allFieldsOrder[i] >= 17)
                    {
                        fieldsOrder.Add(allFieldsOrder[i]);
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
            return fieldsOrder;
        }

        /// <summary>
        /// Fields with the same role share one label; for example, SpaceDate, Date and DateTimeGlue
        /// all give the date label. Values of 17 or more get the ignored label, and other unmatched
        /// values fall back to the enum name.
        /// </summary>
        public static string ChartDataFieldsToString(ChartDataFields field)
        {
            switch (field)
            {
                case ChartDataFields.SpaceDate:
                case ChartDataFields.Date:
                case ChartDataFields.DateTimeGlue:
                    return Localization2.Translate("chart.screen.cdsexport.date");
                case ChartDataFields.TimeGlue:
                case ChartDataFields.Time:
                case ChartDataFields.TicksTime:
                    return Localization2.Translate("chart.screen.cdsexport.time");
                case ChartDataFields.Open:
                    return Localization2.Translate("chart.screen.cdsexport.open");
                case ChartDataFields.Close:
                    return Localization2.Translate("chart.screen.cdsexport.close");
                case ChartDataFields.High:
                    return Localization2.Translate("chart.screen.cdsexport.hiegh");
                case ChartDataFields.Low:
                    return Localization2.Translate("chart.screen.cdsexport.low");
                case ChartDataFields.Volume:
                    return Localization2.Translate("chart.screen.cdsexport.volume");
                case ChartDataFields.Ask:
                    return Localization2.Translate("chart.screen.cdsexport.ask");
                case ChartDataFields.AskVol:
                    return Localization2.Translate("chart.screen.cdsexport.askVolume");
                case ChartDataFields.Bid:
                    return Localization2.Translate("chart.screen.cdsexport.bid");
                case ChartDataFields.BidVol:
                    return Localization2.Translate("chart.screen.cdsexport.bidVolume");
                case ChartDataFields.Last:
                    return Localization2.Translate("chart.screen.cdsexport.lastPrice");
                case ChartDataFields.LastVol:
                    return Localization2.Translate("chart.screen.cdsexport.lastPriceVolume");
                default:
                    if ((int)field >= 17)
                    {
                        return Localization2.Translate("chart.screen.cdsexport.ignored");
                    }
                    return field.ToString();
            }
        }

        public string[] ParseData(string data)
        {
            List<string> list = new List<string>();
            // Empty entries are dropped. In a,,b the empty middle column vanishes, so later values
            // shift one slot left relative to FieldsOrder.
            list.AddRange(data.Split(new string[1] { Separator }, StringSplitOptions.RemoveEmptyEntries));
            if (DateAndTimeInSameField)
            {
                string text = string.Empty;
                for (int i = 0; i < list.Count; i++)
                {
                    if (i < FieldsOrder.Count)
                    {
                        switch (FieldsOrder[i])
                        {
                            case ChartDataFields.TimeGlue:
                            case ChartDataFields.Time:
                            case ChartDataFields.TicksTime:
                            text += list[i];
                            break;
                            case ChartDataFields.SpaceDate:
                            case ChartDataFields.Date:
                            case ChartDataFields.DateTimeGlue:
                            text = list[i] + " " + text;
                            break;
                        }
                    }
                }
            }
            return list.ToArray();
        }

        /// <summary>
        /// Tries in turn the date and time formats joined by a space, the date format alone, each
        /// generated date and time pair, the cached candidate array, and finally culture-dependent
        /// DateTime.TryParse. A match on a generated pair adopts those formats through the setters,
        /// which also clears the cache, so later rows in the same format parse on the first
        /// attempt.
        /// </summary>
        public bool ParseDateTimeFormat(string stDateTime, out DateTime dt)
        {
            bool flag = DateTime.TryParseExact(stDateTime, dateFormat + " " + timeFormat, InvariantCulture, System.Globalization.DateTimeStyles.None, out dt);
            dt = new DateTime(dt.Ticks, DateTimeKind.Utc);
            if (!flag)
            {
                flag = DateTime.TryParseExact(stDateTime, DateFormat, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt);
            }
            if (!flag)
            {
                // Candidates are generated only when the cache is empty. When it is already
                // filled, the pair loop is skipped and only the array overload of TryParseExact is
                // tried.
                if (allDateTimeFormats == null)
                {
                    List<string> listDateFormats = new List<string>();
                    List<string> listTimeFormats = new List<string>();
                    List<string> list = GetAllDateTimeFormat(stDateTime, out listDateFormats, out listTimeFormats);
                    if (list != null)
                    {
                        allDateTimeFormats = list.ToArray();
                    }
                    for (int i = 0; i < listDateFormats.Count; i++)
                    {
                        for (int j = 0; j < listTimeFormats.Count; j++)
                        {
                            string s = listDateFormats[i] + " " + listTimeFormats[j];
                            flag = DateTime.TryParseExact(stDateTime, s, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt);
                            if (flag)
                            {
                                DateFormat = listDateFormats[i];
                                TimeFormat = listTimeFormats[j];
                                return flag;
                            }
                        }
                    }
                }
                if (allDateTimeFormats != null)
                {
                    flag = DateTime.TryParseExact(stDateTime, allDateTimeFormats, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out dt);
                }
                if (!flag)
                {
                    // Dropping the cache after a miss makes the next failing call regenerate
                    // candidates and run the pair loop again.
                    allDateTimeFormats = null;
                }
                if (!flag)
                {
                    try
                    {
                        // The last resort uses the current culture's parsing rules, so the same
                        // text can give different results on differently configured machines.
                        flag = DateTime.TryParse(stDateTime, out dt);
                    }
                    catch
                    {
                        flag = false;
                    }
                }
            }
            return flag;
        }

        /// <summary>
        /// Builds ten date formats from two bases plus variants with a two-digit year, a
        /// single-digit day, a single-digit month, and both. Each of the ten contains a slash, so
        /// dash and dot copies raise the date list to thirty. Time formats are each string in
        /// Utils.RecentSymbols plus variants with a single-digit hour or minute or without seconds.
        /// The result joins every date format to every time format with a space.
        /// </summary>
        public List<string> GetAllDateTimeFormat(string stDateTime, out List<string> listDateFormats, out List<string> listTimeFormats)
        {
            List<string> list = new List<string>();
            listDateFormats = new List<string>();
            listTimeFormats = new List<string>();
            try
            {
                string[] array = new string[2]
                {
                    "yyyy/MM/dd",
                    "dd/MM/yyyy"
                };
                listDateFormats.Add(array[0]);
                listDateFormats.Add(array[1]);
                for (int i = 0; i < array.Length; i++)
                {
                    string text = array[i];
                    // For dd/MM/yyyy this adds dd/MM/yy, d/MM/yyyy, dd/M/yyyy and d/M/yyyy.
                    if (text.Contains("yyyy"))
                    {
                        string item = text.Replace("yyyy", "yy");
                        listDateFormats.Add(item);
                    }
                    if (text.Contains("dd"))
                    {
                        string item2 = text.Replace("dd", "d");
                        listDateFormats.Add(item2);
                    }
                    if (text.Contains("MM"))
                    {
                        string item3 = text.Replace("MM", "M");
                        listDateFormats.Add(item3);
                    }
                    if (text.Contains("dd") && text.Contains("MM"))
                    {
                        string item4 = text.Replace("dd", "d").Replace("MM", "M");
                        listDateFormats.Add(item4);
                    }
                }
                foreach (string text2 in Utils.RecentSymbols)
                {
                    listTimeFormats.Add(text2);
                    if (text2.Contains("HH"))
                    {
                        string item5 = text2.Replace("HH", "H");
                        listTimeFormats.Add(item5);
                    }
                    if (text2.Contains("mm"))
                    {
                        string item6 = text2.Replace("mm", "m");
                        listTimeFormats.Add(item6);
                    }
                    if (text2.Contains("HH") && text2.Contains("mm"))
                    {
                        string item7 = text2.Replace("HH", "H").Replace("mm", "m");
                        listTimeFormats.Add(item7);
                    }
                    if (text2.Contains(":ss"))
                    {
                        string item8 = text2.Replace(":ss", "");
                        listTimeFormats.Add(item8);
                    }
                }
                // Loops over a snapshot array, so the list can grow during the loop without an
                // enumeration error and new entries are not expanded again.
                array = listDateFormats.ToArray();
                for (int i = 0; i < array.Length; i++)
                {
                    if (array[i].Contains("/"))
                    {
                        listDateFormats.Add(array[i].Replace("/", "-"));
                    }
                    if (array[i].Contains("/"))
                    {
                        listDateFormats.Add(array[i].Replace("/", "."));
                    }
                }
                // A second pass over a snapshot of the time list adds a copy without :ss for each
                // format that has it, so the list can contain repeats.
                array = listTimeFormats.ToArray();
                for (int i = 0; i < array.Length; i++)
                {
                    if (array[i].Contains(":ss"))
                    {
                        listTimeFormats.Add(array[i].Replace(":ss", ""));
                    }
                }
                for (int i = 0; i < listDateFormats.Count; i++)
                {
                    for (int j = 0; j < listTimeFormats.Count; j++)
                    {
                        string item9 = listDateFormats[i] + " " + listTimeFormats[j];
                        list.Add(item9);
                    }
                }
                return list;
            }
            catch (Exception ex)
            {
                // On error the pairs built so far are returned, possibly none, and the out lists
                // keep whatever was added before the failure.
                Utils.LogException(ex, "ChartHelper::GetAllDateTimeFormat");
                return list;
            }
        }
    }

}

namespace Charting
{
    /// <summary>
    /// Wraps a list of TimePeriod; the constructor replaces the initial empty list with the
    /// caller's list object.
    /// </summary>
    internal class PeriodList
    {
        public List<TimePeriod> Periods = new List<TimePeriod>();

        public PeriodList(List<TimePeriod> count)
        {
            Periods = count;
        }
    }
    /// <summary>
    /// A chart period given as a base length in Minutes times a Multiplier; the one-argument
    /// constructor keeps the 1440 default.
    /// </summary>
    public class TimePeriod
    {
        public int Minutes = 1440;

        public int Multiplier = 1;


        public TimePeriod(int koef, int period)
        {
            Minutes = period;
            Multiplier = koef;
        }

        public TimePeriod(int koef)
        {
            Multiplier = koef;
        }

        /// <summary>
        /// Day periods that are whole multiples of 30 show as months, for example a
        /// Multiplier of 60 shows as "2 Months". Unknown Minutes values give an empty string.
        /// </summary>
        public override string ToString()
        {
            if (Minutes == 1)
            {
                return Multiplier + " " + ((Multiplier == 1) ? Localization2.Translate("period.Min") : Localization2.Translate("period.Mins"));
            }
            if (Minutes == 1440)
            {
                // 45 days stays in days because 45 % 30 is 15; exact multiples such as 30 or 90
                // fall through to the month branch.
                if (Multiplier < 30 || Multiplier % 30 != 0)
                {
                    return Multiplier + " " + ((Multiplier == 1) ? Localization2.Translate("period.Day") : Localization2.Translate("period.Days"));
                }
            }
            if (Minutes == 1440 && Multiplier >= 30)
            {
                int num = Multiplier / 30;
                return num + " " + ((num == 1) ? Localization2.Translate("period.Month") : Localization2.Translate("period.Months"));
            }
            // The base lengths 43200, 525960, 60 and 10080 show the multiplier with the month,
            // year, hour and week labels.
            if (Minutes == 43200)
            {
                return Multiplier + " " + ((Multiplier == 1) ? Localization2.Translate("period.Month") : Localization2.Translate("period.Months"));
            }
            if (Minutes == 525960)
            {
                return Multiplier + " " + ((Multiplier == 1) ? Localization2.Translate("period.Year") : Localization2.Translate("period.Years"));
            }
            if (Minutes == 60)
            {
                return Multiplier + " " + ((Multiplier == 1) ? Localization2.Translate("period.Hour") : Localization2.Translate("period.Hours"));
            }
            if (Minutes == 10080)
            {
                return Multiplier + " " + ((Multiplier == 1) ? Localization2.Translate("period.Week") : Localization2.Translate("period.Weeks"));
            }
            return "";
        }

        /// <summary>
        /// Two periods are equal when both Minutes and Multiplier match. An object that is not a
        /// TimePeriod gives a null cast result and so returns false.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            TimePeriod other = obj as TimePeriod;
            if (AreEqual(other, null))
            {
                return false;
            }
            return Minutes == other.Minutes && Multiplier == other.Multiplier;
        }

        /// <summary>
        /// The reference check comes first, so two nulls compare equal. The object casts keep both
        /// checks on references.
        /// </summary>
        public static bool AreEqual(TimePeriod a, TimePeriod b)
        {
            if ((object)a == (object)b)
            {
                return true;
            }
            if ((object)a == null || (object)b == null)
            {
                return false;
            }
            return a.Equals(b);
        }

        public static bool AreNotEqual(TimePeriod a, TimePeriod b)
        {
            return !AreEqual(a, b);
        }
    }
}
