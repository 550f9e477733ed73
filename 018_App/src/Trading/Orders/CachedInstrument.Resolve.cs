namespace Trading.Orders
{
    public partial class CachedInstrument
    {
        /// <summary>The price precision of an order type without an instrument precision of its own (a manual order): two places.</summary>
        public static int DefaultPrecision = LevelTwo;

        /// <summary>
        /// The instrument's session periods in which orders may be placed now: its session's current period when
        /// the session does not block trading and the period allows opening orders; empty otherwise.
        /// </summary>
        public static System.Collections.Generic.List<com.TalnoNor.Trading.cache.SessionPeriod> GetTradableSessions(IInstrument instrument)
        {
            var periods = new System.Collections.Generic.List<com.TalnoNor.Trading.cache.SessionPeriod>();
            var session = instrument?.Session;
            var period = session?.CurrentSessionPeriod;
            if (period != null && !session.BlockTrading && (period.AllowedOperations & com.TalnoNor.Trading.cache.SessionOpeartions.Open) != 0)
                periods.Add(period);
            return periods;
        }

        /// <summary>
        /// The instrument object the orders hold for an instrument: its connection's cached instrument of the same
        /// tradable id and route, the instrument itself when it is that one or none is cached.
        /// </summary>
        public static IInstrument Normalize(IInstrument instrument)
        {
            if (instrument == null)
                return null;
            return instrument.DataCache?.Instruments?.GetInstrumentByTradableRoute(instrument.TradableId, instrument.RouteId) ?? instrument;
        }

        /// <summary>A position's display name as the balance table shows it: the name itself, trimmed.</summary>
        public static string FormatName(string name) => name?.Trim();

        /// <summary>A number with that many decimals ("N" format).</summary>
        public static string FormatNumber(double value, int decimals) => value.ToString("N" + System.Math.Max(0, decimals));

        /// <summary>The session date of a day (the date itself); true.</summary>
        public static bool GetSessionDate(IInstrument instrument, int day, int month, int year, out System.DateTime sessionDate)
        {
            sessionDate = new System.DateTime(year, month, day);
            return true;
        }

        /// <summary>The instrument's session as the details panel names it: its current period's description, else the session's name.</summary>
        public static string GetSessionInfoText(IInstrument instrument, TradeHistory.SessionSettings settings)
        {
            var session = instrument?.Session;
            string period = session?.CurrentSessionPeriod?.Description;
            return string.IsNullOrEmpty(period) ? session?.Name ?? string.Empty : period;
        }

        /// <summary>The instrument keeps its quote subscriptions for the whole session (none does here: false).</summary>
        public bool IsPersistent => false;

        /// <summary>The instrument an order is placed on: the instrument itself (the caches hold no other instrument behind it).</summary>
        public static IInstrument Resolve(IInstrument instrument)
        {
            return instrument;
        }

        /// <summary>
        /// The text a saved layout keeps for an instrument (its description serialized, as the chart panel saves
        /// its symbol); a description is written the same way; null for none.
        /// </summary>
        public static string ToSettingsString(object item)
        {
            if (item is IInstrument instrument)
                return instrument.InstrumentDescription?.Serialize();
            if (item is LorbeVik.Cache.Instruments.InstrumentDescription description)
                return description.Serialize();
            return item?.ToString();
        }

        /// <summary>The descriptions of a stored symbol list (InstrumentDescription.SerializeList's text); empty for none.</summary>
        public static System.Collections.Generic.List<LorbeVik.Cache.Instruments.InstrumentDescription> ParseSymbolList(string text)
        {
            return (string.IsNullOrEmpty(text) ? null : LorbeVik.Cache.Instruments.InstrumentDescription.DeserializeList(text)) ?? new System.Collections.Generic.List<LorbeVik.Cache.Instruments.InstrumentDescription>();
        }

        /// <summary>An instrument's description read back from the text a saved layout keeps for it.</summary>
        public static LorbeVik.Cache.Instruments.InstrumentDescription FromString(string text)
        {
            return string.IsNullOrEmpty(text) ? null : LorbeVik.Cache.Instruments.InstrumentDescription.Deserialize(text);
        }
    }
}
