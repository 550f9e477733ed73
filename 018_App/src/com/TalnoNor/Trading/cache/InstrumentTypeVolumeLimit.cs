using System;
using System.Collections.Generic;
using System.Globalization;
using LorbeVik.Cache.Instruments;
using TradeHistory;

namespace com.TalnoNor.Trading.cache
{
    /// <summary>
    /// An account's limits of traded volume per instrument type (equities, futures, options ...),
    /// as the risk rule VALUE_INSTRUMENT_TYPE_LIMIT gives them: a list of "TYPE=limit" items
    /// separated by ';' or ',' (TYPE is an InstrumentTypeEnum name or number; ':' may stand for
    /// '='), e.g. "EQUITIES=100000;FUTURES=50". A type without an item has no limit (0).
    /// </summary>
    public class InstrumentTypeVolumeLimit
    {
        private readonly Dictionary<InstrumentTypeEnum, double> limits = new Dictionary<InstrumentTypeEnum, double>();

        public InstrumentTypeVolumeLimit()
        {
        }

        public InstrumentTypeVolumeLimit(IDictionary<InstrumentTypeEnum, double> values)
        {
            if (values != null)
            {
                foreach (KeyValuePair<InstrumentTypeEnum, double> pair in values)
                {
                    limits[pair.Key] = pair.Value;
                }
            }
        }

        /// <summary>True when no type has a limit.</summary>
        public bool IsEmpty => limits.Count == 0;

        /// <summary>The instrument types the limits are set for.</summary>
        public List<InstrumentTypeEnum> GetAllVolumeLimitsInstrumentTypes() => new List<InstrumentTypeEnum>(limits.Keys);

        /// <summary>The account details row's localization key of a type's limit.</summary>
        public static string GetLimitKey(InstrumentTypeEnum type) => "panel.accounts.VolumeLimit." + type;

        /// <summary>The limit of the type, 0 when it has none.</summary>
        public double GetLimit(InstrumentTypeEnum type)
        {
            return limits.TryGetValue(type, out double value) ? value : 0.0;
        }

        public void SetLimit(InstrumentTypeEnum type, double value)
        {
            limits[type] = value;
        }

        /// <summary>The limit as the account tables show it; empty when the type has none.</summary>
        public string GetLimitString(InstrumentTypeEnum type)
        {
            return limits.TryGetValue(type, out double value) ? value.ToString("N2", CultureInfo.CurrentCulture) : string.Empty;
        }

        /// <summary>
        /// Reads the rule text; null for an empty text or one without a valid item.
        /// </summary>
        public static InstrumentTypeVolumeLimit Parse(string ruleValue)
        {
            if (string.IsNullOrWhiteSpace(ruleValue))
            {
                return null;
            }

            InstrumentTypeVolumeLimit result = new InstrumentTypeVolumeLimit();
            foreach (string item in ruleValue.Split(new[] { ';', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string[] parts = item.Split(new[] { '=', ':' }, 2);
                if (parts.Length != 2)
                {
                    continue;
                }

                string key = parts[0].Trim();
                InstrumentTypeEnum type;
                if (int.TryParse(key, NumberStyles.Integer, CultureInfo.InvariantCulture, out int number))
                {
                    type = (InstrumentTypeEnum)number;
                }
                else if (!Enum.TryParse(key, true, out type))
                {
                    continue;
                }

                if (double.TryParse(parts[1].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture, out double limit))
                {
                    result.limits[type] = limit;
                }
            }

            return result.IsEmpty ? null : result;
        }

        /// <summary>
        /// Sets every account of the connection its limits from the rule (after the data has
        /// loaded, when the rules are known); accounts without the rule get none.
        /// </summary>
        public static void ApplyPropertiesToAccounts(DataCache2 dataCache)
        {
            if (dataCache == null || dataCache.AccountCache == null)
            {
                return;
            }

            foreach (Account account in dataCache.AccountCache.GetAccounts())
            {
                string value = dataCache.Rules?.GetRuleValue(RulesSet.VALUE_INSTRUMENT_TYPE_LIMIT, account);
                account.InstrumentTypeVolumeLimit = Parse(value);
            }
        }

        /// <summary>
        /// The account's limit for the type: Item1 the limit, Item2 the part of it used (0: the account model keeps only
        /// the limit); both 0 when the account has none.
        /// </summary>
        public static Tuple<double, double> GetLimitValues(Account account, AssetBalance assetBalance, InstrumentTypeEnum type)
        {
            InstrumentTypeVolumeLimit limit = account?.InstrumentTypeVolumeLimit;
            if (limit == null)
            {
                return Tuple.Create(0.0, 0.0);
            }

            return Tuple.Create(limit.GetLimit(type), 0.0);
        }

        /// <summary>
        /// The account's limit for the type as texts: Item1 the limit (empty when none), Item2 the
        /// part of it used (empty: the account model keeps only the limit).
        /// </summary>
        public static Tuple<string, string> GetLimitValuesStr(Account account, AssetBalance assetBalance, InstrumentTypeEnum type)
        {
            InstrumentTypeVolumeLimit limit = account?.InstrumentTypeVolumeLimit;
            return Tuple.Create(limit == null ? string.Empty : limit.GetLimitString(type), string.Empty);
        }

        /// <summary>The limit and the used part as one text, "limit / used"; the limit alone when nothing is used.</summary>
        public static string ConcatLimitValuesStr(string limit, string used)
        {
            return string.IsNullOrEmpty(used) ? limit : limit + " / " + used;
        }
    }
}
