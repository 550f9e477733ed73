/*
 * Decides whether an instrument passes a filter keyed, by Kind, on its numeric instrument id, its
 * group id or its trading exchange. MatchesInstrument rejects a disabled filter or a null
 * instrument, then hands the instrument's id, group and exchange to MatchesIdentity.
 * MatchesIdentity checks only the list that belongs to the current Kind, so matching reads just
 * Enabled, Kind and that list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OrderTypes;

namespace EntitlementSubscriptions
{
    public class InstrumentFilter
    {
        private FilterKind kind;

        /// <summary>
        /// The id, group and exchange lists start null; the one matching Kind must be set before
        /// MatchesIdentity runs, or Contains throws NullReferenceException.
        /// </summary>
        private List<int> instrumentIds;

        private List<int> groupIds;

        private List<string> exchanges;

        private bool enabled;

        private bool inverted;

        private bool allowsAll;

        private bool useCache;

        private bool isLoaded;

        private bool isDirty;

        public FilterKind Kind
        {
            get { return kind; }
            set { kind = value; }
        }

        public List<int> InstrumentIds
        {
            get { return instrumentIds; }
            set { instrumentIds = value; }
        }

        public List<int> GroupIds
        {
            get { return groupIds; }
            set { groupIds = value; }
        }

        public List<string> Exchanges
        {
            get { return exchanges; }
            set { exchanges = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public bool Inverted
        {
            get { return inverted; }
            set { inverted = value; }
        }

        public bool AllowsAll
        {
            get { return allowsAll; }
            set { allowsAll = value; }
        }

        public bool UseCache
        {
            get { return useCache; }
            set { useCache = value; }
        }

        public bool IsLoaded
        {
            get { return isLoaded; }
            set { isLoaded = value; }
        }

        public bool IsDirty
        {
            get { return isDirty; }
            set { isDirty = value; }
        }

        public bool MatchesInstrument(IInstrument instrument)
        {
            if (!Enabled)
            {
                return false;
            }

            if (instrument == null)
            {
                return false;
            }

            return MatchesIdentity(instrument.InstrumentId, instrument.GroupId, instrument.TradingExchange);
        }

        /// <summary>
        /// Does not check Enabled; only MatchesInstrument applies it.
        /// </summary>
        public bool MatchesIdentity(string instrumentId, int instrumentGroupId, string tradingExchange)
        {
            switch (Kind)
            {
                case FilterKind.Instrument:
                    {
                        int result;
                        // Instrument ids are kept as ints, so the string id is parsed first: "42"
                        // matches when 42 is in the list, while a non-numeric id never matches.
                        if (int.TryParse(instrumentId, out result))
                        {
                            return InstrumentIds.Contains(result);
                        }

                        return false;
                    }
                case FilterKind.Group:
                    return GroupIds.Contains(instrumentGroupId);
                case FilterKind.Exchange:
                    // List<string>.Contains uses ordinal, case-sensitive string equality, so
                    // exchange names must match exactly.
                    return Exchanges.Contains(tradingExchange);
                // Any value outside the three kinds matches nothing.
                default:
                    return false;
            }
        }

        /// <summary>
        /// Exchange is 0, the enum's default, so a filter whose Kind was never set matches by
        /// exchange.
        /// </summary>
        public enum FilterKind : byte
        {
            Exchange = 0,

            Group = 1,

            Instrument = 2
        }
    }
}
