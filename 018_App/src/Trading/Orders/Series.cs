/*
 * Holds option contract data, merges it into per-strike settings and defines a time-ordered series
 * element with a display form. OptionContract carries a contract's identifiers, strike, put/call
 * flag and optional limit, lot and session fields. AssignToSettings takes a list of them and, for
 * those belonging to one InstrDateSettings contract, creates or updates the matching
 * StrikePriceSettings entry, filling either its put side or its call side. Element pairs a time
 * with an optional series group name, orders by time alone and renders a localized date with a day
 * count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

namespace Trading.Orders
{
    /// <summary>
    /// Identifiers, strike and put/call flag are fixed by the constructor; the public fields are
    /// set afterwards by whoever creates the object and are read only by AssignToSettings here.
    /// </summary>
    public class OptionContract
    {
        private long _contractGroupID;
        private long _contractStrikeID;
        private string _alias;
        private string _version;
        private double _strikePrice;
        private int _putCall;

        /// <summary>
        /// Optional limits and trading data that AssignToSettings copies to the put or call side of
        /// a strike entry.
        /// </summary>
        public double? _lowerLimitPrice;
        public double? _higherLimitPrice;
        public InstrumentLimits.QuoteFeedState? _priceLimitMeasure;
        private bool? _IsHighLimitFrontEndValidationEnabled;
        private bool? _IsLowLimitFrontEndValidationEnabled;
        public string _symbolDescription;
        public Dictionary<string, string> _extFields;
        public int? _exchangeSessionId;
        public string ExchangeSessionName;
        public double? _minimalLot;
        public int? _maximalLot;
        public double? _maxLotInCash;
        public string _tradableId;
        public TradingMode? _tradingMode;

        public long GroupContractId => _contractGroupID;
        public long StrikeContractId => _contractStrikeID;
        public string Alias => _alias;
        public string StrikeVersion => _version;
        public double StrikePrice => _strikePrice;
        public int PutCall => _putCall;

        public bool? IsHighLimitFrontEndValidationEnabled
        {
            get
            {
                return _IsHighLimitFrontEndValidationEnabled;
            }
            set
            {
                _IsHighLimitFrontEndValidationEnabled = value;
            }
        }

        public bool? IsLowLimitFrontEndValidationEnabled
        {
            get
            {
                return _IsLowLimitFrontEndValidationEnabled;
            }
            set
            {
                _IsLowLimitFrontEndValidationEnabled = value;
            }
        }

        public string Isin
        {
            get
            {
                return _ISIN;
            }
            set
            {
                _ISIN = value;
            }
        }

        private string _ISIN = string.Empty;

        public OptionContract(long groupContractID, long strikeContractID, string alias, string strikeVersion, double strikePrice, int putCall)
        {
            _contractGroupID = groupContractID;
            _contractStrikeID = strikeContractID;
            _alias = alias;
            _version = strikeVersion;
            _strikePrice = strikePrice;
            _putCall = putCall;
        }

        /// <summary>
        /// Does nothing when either argument is null. Only contracts whose GroupContractId equals
        /// ids.ContractID are merged, each into the entry of ids.StrikePricesList with the same
        /// strike version and strike price, added first if absent, so a put and a call of one
        /// strike and version end up in one entry.
        /// </summary>
        public static void AssignToSettings(InstrDateSettings ids, List<OptionContract> optionContractList)
        {
            if (ids == null || optionContractList == null)
            {
                return;
            }

            var contractList = optionContractList.Where(x => x.GroupContractId == ids.ContractID).ToList();

            foreach (var contractInformation in contractList)
            {
                // The double strike is converted to decimal and compared exactly; a NaN or
                // out-of-range strike throws OverflowException on that conversion.
                var strikePriceSettings = ids.StrikePricesList.Find(sp => sp.StrikeVersion == contractInformation.StrikeVersion && sp.StrikePrice == (decimal)contractInformation.StrikePrice);
                if (strikePriceSettings == null)
                {
                    // A new entry starts with the put flag set for PutCall 1 and the call flag for
                    // PutCall 0, and nulls for the last two arguments; the branch below then fills
                    // the side.
                    strikePriceSettings = new StrikePriceSettings(contractInformation.StrikeVersion, (decimal)contractInformation.StrikePrice, contractInformation.PutCall == 1, contractInformation.PutCall == 0, null, null);
                    ids.StrikePricesList.Add(strikePriceSettings);
                }

                // PutCall 1 fills the put side; every other value, not just 0, fills the call
                // side.
                if (contractInformation.PutCall == 1)
                {
                    strikePriceSettings.PutEnabled = true;
                    strikePriceSettings.PutTicker = contractInformation.Alias;
                    strikePriceSettings.LowLimitPut = contractInformation._lowerLimitPrice;
                    strikePriceSettings.HighLimitPut = contractInformation._higherLimitPrice;
                    strikePriceSettings.PriceLimitMeasurePut = contractInformation._priceLimitMeasure;
                    strikePriceSettings.IsHighLimitFrontEndValidationEnabledPut = contractInformation.IsHighLimitFrontEndValidationEnabled;
                    strikePriceSettings.IsLowLimitFrontEndValidationEnabledPut = contractInformation.IsLowLimitFrontEndValidationEnabled;
                    strikePriceSettings.DescriptionPut = contractInformation._symbolDescription;
                    strikePriceSettings.ExtFieldsPut = contractInformation._extFields;
                    strikePriceSettings.TradeSessionStatusIdPut = contractInformation._exchangeSessionId;
                    strikePriceSettings.ExchangeSessionNamePut = contractInformation.ExchangeSessionName;
                    strikePriceSettings.ContractIdPut = contractInformation.StrikeContractId;
                    strikePriceSettings.TradableIdPut = contractInformation._tradableId;
                    strikePriceSettings.ISINPut = contractInformation.Isin;

                    // Lot values overwrite the entry only when present, so an earlier value
                    // survives a contract without one; the other fields above are overwritten even
                    // with null.
                    if (contractInformation._minimalLot.HasValue)
                    {
                        strikePriceSettings.MinimalLotPut = contractInformation._minimalLot.Value;
                    }

                    if (contractInformation._maximalLot.HasValue)
                    {
                        strikePriceSettings.MaximalLotPut = contractInformation._maximalLot.Value;
                    }

                    if (contractInformation._maxLotInCash.HasValue)
                    {
                        strikePriceSettings.MaxLotInCashPut = contractInformation._maxLotInCash.Value;
                    }

                    strikePriceSettings.TradingModePut = contractInformation._tradingMode;
                }
                else
                {
                    strikePriceSettings.CallEnabled = true;
                    strikePriceSettings.CallTicker = contractInformation.Alias;
                    strikePriceSettings.LowLimitCall = contractInformation._lowerLimitPrice;
                    strikePriceSettings.HighLimitCall = contractInformation._higherLimitPrice;
                    strikePriceSettings.PriceLimitMeasureCall = contractInformation._priceLimitMeasure;
                    strikePriceSettings.IsHighLimitFrontEndValidationEnabledCall = contractInformation.IsHighLimitFrontEndValidationEnabled;
                    strikePriceSettings.IsLowLimitFrontEndValidationEnabledCall = contractInformation.IsLowLimitFrontEndValidationEnabled;
                    strikePriceSettings.DescriptionCall = contractInformation._symbolDescription;
                    strikePriceSettings.ExtFieldsCall = contractInformation._extFields;
                    strikePriceSettings.TradeSessionStatusIdCall = contractInformation._exchangeSessionId;
                    strikePriceSettings.ExchangeSessionNameCall = contractInformation.ExchangeSessionName;
                    strikePriceSettings.ContractIdCall = contractInformation.StrikeContractId;
                    strikePriceSettings.TradableIdCall = contractInformation._tradableId;
                    strikePriceSettings.ISINCall = contractInformation.Isin;

                    if (contractInformation._minimalLot.HasValue)
                    {
                        strikePriceSettings.MinimalLotCall = contractInformation._minimalLot.Value;
                    }

                    if (contractInformation._maximalLot.HasValue)
                    {
                        strikePriceSettings.MaximalLotCall = contractInformation._maximalLot.Value;
                    }

                    if (contractInformation._maxLotInCash.HasValue)
                    {
                        strikePriceSettings.MaxLotInCashCall = contractInformation._maxLotInCash.Value;
                    }

                    strikePriceSettings.TradingModeCall = contractInformation._tradingMode;
                }
            }
        }
    }

    /// <summary>
    /// Sorts by Time alone while == and != also compare SeriesGroupName ordinally, so two elements
    /// with the same time in different groups sort as equal yet are unequal.
    /// </summary>
    public struct Element : IComparable
    {
        public DateTime Time;
        public string SeriesGroupName;

        public Element(DateTime time) : this(time, null) { }
        public Element(DateTime time, string seriesGroupName)
        {
            Time = time;
            SeriesGroupName = seriesGroupName;
        }

        //Implement IComparable CompareTo method to provide default sort order.
        public int CompareTo(object obj)
        {
            // Unboxes obj as Element: a null argument throws NullReferenceException and any other
            // type InvalidCastException.
            return Time.CompareTo(((Element)obj).Time);
        }

        public static bool operator ==(Element item1, Element item2)
        {
            if (item1.Time == item2.Time &&
                string.CompareOrdinal(item1.SeriesGroupName, item2.SeriesGroupName) == 0)
            {
                return true;
            }
            return false;
        }

        public static bool operator !=(Element item1, Element item2)
        {
            if (item1.Time != item2.Time ||
                string.CompareOrdinal(item1.SeriesGroupName, item2.SeriesGroupName) != 0)
            {
                return true;
            }
            return false;
        }

        public override string ToString()
        {
            // Counts whole days from Utils.ayqh plus one, e.g. a Time 2.5 days later gives floor 2
            // plus 1, shown as (3); times before it give zero or negative counts.
            var dis = (int)(Math.Floor((Time - Utils.ayqh).TotalDays) + 1);

            // Day, the month name looked up under general.month.<month number>, and year, joined
            // with spaces.
            var displayDate = Time.Day.ToString() + " " + bq.Localizer.aaqt("general.month." + Time.Month.ToString()) + " " + Time.Year.ToString();
            var displayDis = "(" + dis.ToString() + ")";
            // A null or empty group name adds no prefix; otherwise the name is followed by a dash.
            var displayGroup = string.IsNullOrEmpty(SeriesGroupName) ? "" : SeriesGroupName + " - ";
            // bq.Localizer.aapy() decides whether the day count comes before or after the date;
            // the group prefix always leads.
            if (bq.Localizer.aapy())
            {
                return displayGroup + displayDis + " " + displayDate;
            }

            return displayGroup + displayDate + " " + displayDis;
        }
    }
}
