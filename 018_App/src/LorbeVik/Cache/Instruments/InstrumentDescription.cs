using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace LorbeVik.Cache.Instruments
{
    /// <summary>
    /// The key of an instrument: which tradable contract on which route, plus the names and links
    /// that travel with it (quote route, data source, underlier, expiry). Caches, quote
    /// subscriptions and saved workspaces find instruments by it. Two descriptions are equal when
    /// they name the same tradable id on the same route; synthetic (portfolio) ones go by name.
    /// Saved as JSON with the favourite lists (FavoritesList.Serialize) by its fields, which a read gives back.
    /// </summary>
    [Serializable]
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.Fields)]
    public class InstrumentDescription : ICloneable
    {
        /// <summary>
        /// A continuous contract is keyed by its dated contract's tradable id with this prefix (see
        /// InstrumentBuilder.BuildInstruments).
        /// </summary>
        public const string ContiniousPrefix = "-";
        public const string EmptyTradableId = "-1";
        public const int TesterRouteId = -200;

        private const char FieldSeparator = ';';
        private const char ListSeparator = '|';

        private static InstrumentDescription defaultInstrumentDescription = new InstrumentDescription();

        private InstrumentTypeEnum instrumentType = InstrumentTypeEnum.UNKNOWN;
        private string instrumentId = EmptyTradableId;
        private string instrumentName = string.Empty;
        private string tradableId = EmptyTradableId;
        private int routeId = -1;
        private int? quoteRouteId;
        private string routeName = string.Empty;
        private string quoteRouteName = string.Empty;
        private bool isContiniouse;
        private bool hasContiniouse;
        private long? expire;
        private string underlierInstrumentID;
        private string underlierContractTradableId;

        public string SourceDataTradableId;
        public int? SourceDataQuoteRouteId;
        public string UserComment;

        /// <summary>
        /// The instrument a panel or chart opens with when none is chosen; the settings may
        /// replace it.
        /// </summary>
        public static InstrumentDescription DefaultInstrumentDescription
        {
            get { return defaultInstrumentDescription; }
            set { defaultInstrumentDescription = value ?? new InstrumentDescription(); }
        }

        public InstrumentTypeEnum InstrumentType => instrumentType;

        public string InstrumentId => instrumentId;

        public string InstrumentName => instrumentName;

        public string TradableId => tradableId;

        public int RouteId => routeId;

        /// <summary>
        /// Quotes come from the trading route unless a separate quote route was set.
        /// </summary>
        public int QuoteRouteId => quoteRouteId ?? routeId;

        public string RouteName => routeName;

        public string QuoteRouteName => string.IsNullOrEmpty(quoteRouteName) ? routeName : quoteRouteName;

        public bool IsContiniouse => isContiniouse;

        public bool HasContiniouse => hasContiniouse;

        /// <summary>
        /// Expiry as DateTime ticks, or null for an instrument that does not expire.
        /// </summary>
        public long? Expire => expire;

        public string UnderlierInstrumentID => underlierInstrumentID;

        public string UnderlierContractTradableId => underlierContractTradableId;

        public InstrumentDescription()
        {
        }

        private InstrumentDescription(InstrumentTypeEnum instrumentType, string instrumentId, string instrumentName, string tradableId, int routeId)
        {
            this.instrumentType = instrumentType;
            this.instrumentId = instrumentId ?? EmptyTradableId;
            this.instrumentName = instrumentName ?? string.Empty;
            this.tradableId = tradableId ?? EmptyTradableId;
            this.routeId = routeId;
            this.isContiniouse = IsContiniousTradableId(this.tradableId);
        }

        public static InstrumentDescription CreateInstrumentDescription(InstrumentTypeEnum instrumentType, string instrumentId, string instrumentName, string tradableId, int routeId)
        {
            return new InstrumentDescription(instrumentType, instrumentId, instrumentName, tradableId, routeId);
        }

        /// <summary>
        /// A synthetic instrument (a basket or a spread of other instruments) has no tradable id
        /// or route; its name is its key.
        /// </summary>
        public static InstrumentDescription CreateSyntethicInstrumentDescription(string name)
        {
            return new InstrumentDescription(InstrumentTypeEnum.PORTFOLIO, EmptyTradableId, name, EmptyTradableId, -1);
        }

        /// <summary>
        /// True for the key of a continuous contract: "-" before a dated contract's id. "-1" is
        /// the empty id, not a continuous one.
        /// </summary>
        public static bool IsContiniousTradableId(string tradableId)
        {
            return !string.IsNullOrEmpty(tradableId) && tradableId.Length > 1 && tradableId != EmptyTradableId
                && tradableId.StartsWith(ContiniousPrefix, StringComparison.Ordinal);
        }

        /// <summary>
        /// The key of this contract's continuous twin; a continuous key is returned as it is.
        /// </summary>
        public string GetContiniousTradableId()
        {
            if (IsContiniousTradableId(tradableId))
                return tradableId;
            return ContiniousPrefix + tradableId;
        }

        /// <summary>
        /// The tradable id the server knows: a continuous contract's key without its prefix.
        /// </summary>
        public string GetCorrectTradableId()
        {
            if (IsContiniousTradableId(tradableId))
                return tradableId.Substring(ContiniousPrefix.Length);
            return tradableId;
        }

        /// <summary>
        /// With the data-source subscription the quotes of the linked data-source instrument are
        /// asked for; otherwise those of the contract itself on its quote route.
        /// </summary>
        public string GetTradableIdForSubscribe(TradeHistory.SubscriptionSource source)
        {
            if (source == TradeHistory.SubscriptionSource.DataSource && !IsDataSourceEmpty())
                return SourceDataTradableId;
            return GetCorrectTradableId();
        }

        public int GetQuoteRouteIdForSubscribe(TradeHistory.SubscriptionSource source)
        {
            if (source == TradeHistory.SubscriptionSource.DataSource && !IsDataSourceEmpty() && SourceDataQuoteRouteId.HasValue)
                return SourceDataQuoteRouteId.Value;
            return QuoteRouteId;
        }

        public bool IsDataSourceEmpty()
        {
            return string.IsNullOrEmpty(SourceDataTradableId) || SourceDataTradableId == EmptyTradableId;
        }

        /// <summary>
        /// True when the data source is the instrument itself (same tradable id and quote route).
        /// </summary>
        public bool IsDataSourceLinkHimself()
        {
            return !IsDataSourceEmpty() && SourceDataTradableId == GetCorrectTradableId()
                && (!SourceDataQuoteRouteId.HasValue || SourceDataQuoteRouteId.Value == QuoteRouteId);
        }

        public void SetRouteName(string name)
        {
            routeName = name ?? string.Empty;
        }

        public void SetQuoteRouteName(string name)
        {
            quoteRouteName = name ?? string.Empty;
        }

        public void SetQuoteRouteId(int id)
        {
            quoteRouteId = id;
        }

        public void SetIsContiniouse(bool value)
        {
            isContiniouse = value;
        }

        public void SetHasContiniouse(bool value)
        {
            hasContiniouse = value;
        }

        public void SetExpire(long ticks)
        {
            expire = ticks;
        }

        public void SetUnderlierInstrumentId(string id)
        {
            underlierInstrumentID = id;
        }

        public void SetUnderlierContractTradableId(string id)
        {
            underlierContractTradableId = id;
        }

        public InstrumentDescription GetClone()
        {
            return (InstrumentDescription)MemberwiseClone();
        }

        public object Clone()
        {
            return GetClone();
        }

        /// <summary>
        /// A copy under another name (a renamed synthetic instrument).
        /// </summary>
        public InstrumentDescription ChangeName(string newName)
        {
            InstrumentDescription copy = GetClone();
            copy.instrumentName = newName ?? string.Empty;
            return copy;
        }

        /// <summary>
        /// The same contract on the back-tester's route, whose quotes come from the tester itself.
        /// </summary>
        public InstrumentDescription ChangeRouteToTESTER()
        {
            InstrumentDescription copy = GetClone();
            copy.routeId = TesterRouteId;
            copy.quoteRouteId = TesterRouteId;
            copy.routeName = LorbeVik.Cache.Routes.RouteNames.TESTER.ToString();
            copy.quoteRouteName = copy.routeName;
            return copy;
        }

        public override bool Equals(object obj)
        {
            InstrumentDescription other = obj as InstrumentDescription;
            if (ReferenceEquals(other, null))
                return false;
            if (ReferenceEquals(other, this))
                return true;
            if (instrumentType == InstrumentTypeEnum.PORTFOLIO || other.instrumentType == InstrumentTypeEnum.PORTFOLIO)
                return instrumentType == other.instrumentType && instrumentName == other.instrumentName;
            return tradableId == other.tradableId && routeId == other.routeId;
        }

        public override int GetHashCode()
        {
            if (instrumentType == InstrumentTypeEnum.PORTFOLIO)
                return (instrumentName ?? string.Empty).GetHashCode();
            return (tradableId ?? string.Empty).GetHashCode() ^ routeId.GetHashCode();
        }

        public override string ToString()
        {
            return instrumentName;
        }

        /// <summary>
        /// One line that Deserialize reads back: type, instrument id, name, tradable id, route id,
        /// quote route id, route names, expiry and underlier, each field escaped.
        /// </summary>
        public string Serialize()
        {
            string[] fields =
            {
                ((int)instrumentType).ToString(CultureInfo.InvariantCulture),
                instrumentId,
                instrumentName,
                tradableId,
                routeId.ToString(CultureInfo.InvariantCulture),
                quoteRouteId.HasValue ? quoteRouteId.Value.ToString(CultureInfo.InvariantCulture) : string.Empty,
                routeName,
                quoteRouteName,
                expire.HasValue ? expire.Value.ToString(CultureInfo.InvariantCulture) : string.Empty,
                underlierInstrumentID,
                underlierContractTradableId,
                SourceDataTradableId,
                SourceDataQuoteRouteId.HasValue ? SourceDataQuoteRouteId.Value.ToString(CultureInfo.InvariantCulture) : string.Empty,
                isContiniouse ? "1" : "0",
                hasContiniouse ? "1" : "0",
            };
            return string.Join(FieldSeparator.ToString(), fields.Select(f => Uri.EscapeDataString(f ?? string.Empty)));
        }

        /// <summary>
        /// Reads the form Serialize writes; an empty or unreadable text gives null.
        /// </summary>
        public static InstrumentDescription Deserialize(string text)
        {
            if (string.IsNullOrEmpty(text))
                return null;
            string[] f = text.Split(FieldSeparator).Select(Uri.UnescapeDataString).ToArray();
            if (f.Length < 5 || !int.TryParse(f[0], NumberStyles.Integer, CultureInfo.InvariantCulture, out int type)
                || !int.TryParse(f[4], NumberStyles.Integer, CultureInfo.InvariantCulture, out int route))
                return null;
            InstrumentDescription d = new InstrumentDescription((InstrumentTypeEnum)type, f[1], f[2], f[3], route);
            if (f.Length > 5 && int.TryParse(f[5], NumberStyles.Integer, CultureInfo.InvariantCulture, out int quoteRoute))
                d.quoteRouteId = quoteRoute;
            if (f.Length > 6)
                d.routeName = f[6];
            if (f.Length > 7)
                d.quoteRouteName = f[7];
            if (f.Length > 8 && long.TryParse(f[8], NumberStyles.Integer, CultureInfo.InvariantCulture, out long exp))
                d.expire = exp;
            if (f.Length > 9 && f[9].Length > 0)
                d.underlierInstrumentID = f[9];
            if (f.Length > 10 && f[10].Length > 0)
                d.underlierContractTradableId = f[10];
            if (f.Length > 11 && f[11].Length > 0)
                d.SourceDataTradableId = f[11];
            if (f.Length > 12 && int.TryParse(f[12], NumberStyles.Integer, CultureInfo.InvariantCulture, out int sourceRoute))
                d.SourceDataQuoteRouteId = sourceRoute;
            if (f.Length > 13)
                d.isContiniouse = f[13] == "1";
            if (f.Length > 14)
                d.hasContiniouse = f[14] == "1";
            return d;
        }

        public static string SerializeList(List<InstrumentDescription> list)
        {
            if (list == null)
                return string.Empty;
            return string.Join(ListSeparator.ToString(), list.Where(x => x != null).Select(x => Uri.EscapeDataString(x.Serialize())));
        }

        public static List<InstrumentDescription> DeserializeList(string text)
        {
            List<InstrumentDescription> result = new List<InstrumentDescription>();
            if (string.IsNullOrEmpty(text))
                return result;
            foreach (string item in text.Split(ListSeparator))
            {
                InstrumentDescription d = Deserialize(Uri.UnescapeDataString(item));
                if (d != null)
                    result.Add(d);
            }
            return result;
        }
    }
}
