// Stand-in for the broker's trading server: the market algorithms it runs on its simulated market, for one
// connection. It announces them at logon (454) with the list of its stocks (494), and a connection subscribes to
// one (453) and gets its figures at once and then as the market steps, all from the day's (UTC) figures of the
// walk (Market.Day): the high/low list (456: a new high or low of the day, or a retest of one, of each instrument),
// the gainers/losers list (455: the day's change of each instrument, the ten best of each side) and the heatmap of
// the stocks' list (510: the day's change and last price of each stock; the stocks carry their market
// capitalization, their shares at the price).
using System;
using System.Collections.Generic;
using FieldModel;

namespace TradeServer
{
    internal class MarketAlgorithms
    {
        // The algorithms' ids, and their types as the terminal numbers them (AlgorithmType).
        public const long HighLowId = 1;
        public const long GainersLosersId = 2;
        public const long HeatmapId = 3;
        private const int HighLowType = 0;
        private const int GainersLosersType = 1;
        private const int HeatmapType = 6;

        /// <summary>
        /// The id of the stocks' list (an industry list, kind 0), which the heatmap algorithm runs on.
        /// </summary>
        public const int StocksListId = 1;

        /// <summary>
        /// The instrument type id (group) of the instruments it sends.
        /// </summary>
        private const int InstrumentGroupId = 1;

        // The high/low events as the terminal numbers them (HighLowEventType): a retest touches the day's high or
        // low, a new high or low breaks it.
        private const int TouchHigh = 1;
        private const int TouchLow = 2;
        private const int BreakingHigh = 3;
        private const int BreakingLow = 4;

        private readonly Market market;
        private readonly ProtocolFields f = ProtocolFields.Instance;
        private readonly HashSet<long> subscribed = new HashSet<long>();

        public MarketAlgorithms(Market market)
        {
            this.market = market;
        }

        /// <summary>
        /// The stocks' list (494) and the algorithms (454, running), each with the routes and instrument groups
        /// it runs on; the heatmap's runs on the stocks' list (its route ids name the list).
        /// </summary>
        public List<FieldSet> Announcements()
        {
            List<FieldSet> messages = new List<FieldSet>();
            FieldSet list = TradingAccount.Message(494, -1);
            list.SetLong(f.Id, StocksListId);
            list.SetString(f.Name, "Stocks");
            list.SetString(f.Description, "The stocks of " + Market.RouteName);
            list.SetInt(f.FieldListType, 0);
            list.SetValue(f.FieldTradableInstrumentIds, Stocks().ConvertAll(x => x.TradableId).ToArray());
            messages.Add(list);
            messages.Add(Announcement(HighLowId, HighLowType, "High/low", Market.RouteId));
            messages.Add(Announcement(GainersLosersId, GainersLosersType, "Gainers/losers", Market.RouteId));
            messages.Add(Announcement(HeatmapId, HeatmapType, "Heatmap", StocksListId));
            return messages;
        }

        /// <summary>
        /// Subscribes or unsubscribes (action 1) the request's algorithm; a subscription gets the algorithm's
        /// figures at once: the day's high and low of each instrument for the high/low list.
        /// </summary>
        public List<FieldSet> Subscribe(FieldSet request)
        {
            long id = request.GetLong(f.FieldAlgorithmId);
            lock (subscribed)
            {
                if (request.GetByte(f.SubscriptionAction) == 1)
                {
                    subscribed.Remove(id);
                    return new List<FieldSet>();
                }
                subscribed.Add(id);
            }
            return Figures(id, market.StepAt(DateTime.UtcNow), true);
        }

        /// <summary>
        /// The subscribed algorithms' figures at a step: the high/low events of the step, and every fourth step
        /// (as the market trades) the gainers/losers and the heatmap.
        /// </summary>
        public List<FieldSet> Step(long step)
        {
            List<long> ids;
            lock (subscribed)
                ids = new List<long>(subscribed);
            List<FieldSet> messages = new List<FieldSet>();
            foreach (long id in ids)
                if (id == HighLowId || step % 4 == 0)
                    messages.AddRange(Figures(id, step, false));
            return messages;
        }

        private List<FieldSet> Figures(long id, long step, bool snapshot)
        {
            List<FieldSet> messages = new List<FieldSet>();
            FieldSet m;
            switch (id)
            {
                case HighLowId:
                    m = TradingAccount.Message(456, -1);
                    foreach (StandInInstrument instrument in Listed())
                    {
                        Market.DayFigures day = market.Day(instrument, step);
                        // At the subscription the day's high and low as they were made; then what the step made.
                        if (snapshot)
                        {
                            m.AddGroup(HighLowEvent(instrument, day, BreakingHigh, day.HighStep));
                            m.AddGroup(HighLowEvent(instrument, day, BreakingLow, day.LowStep));
                        }
                        else if (day.HighStep == step)
                            m.AddGroup(HighLowEvent(instrument, day, BreakingHigh, step));
                        else if (day.LowStep == step)
                            m.AddGroup(HighLowEvent(instrument, day, BreakingLow, step));
                        else if (day.Last == day.High)
                            m.AddGroup(HighLowEvent(instrument, day, TouchHigh, step));
                        else if (day.Last == day.Low)
                            m.AddGroup(HighLowEvent(instrument, day, TouchLow, step));
                    }
                    if (m.GetGroups(69).Count == 0)
                        return messages;
                    m.SetString(f.FieldAlgorithmName, "High/low");
                    break;
                case GainersLosersId:
                    // The instruments that rose (behavior 0) and fell (1) since the previous close, in one group of
                    // the route's market data exchange; the terminal shows the ten best of each side.
                    m = TradingAccount.Message(455, -1);
                    m.SetString(f.FieldAlgorithmName, "Gainers/losers");
                    m.SetInt(f.FieldAlgorithmTop, 10);
                    FieldSet exchange = new FieldSet(67);
                    exchange.SetString(f.FieldMdExchangeName, Market.RouteName);
                    foreach (StandInInstrument instrument in Listed())
                    {
                        Market.DayFigures day = market.Day(instrument, step);
                        if (day.Change == 0)
                            continue;
                        FieldSet row = new FieldSet(68);
                        row.SetString(f.Name, instrument.Name);
                        row.SetLong(f.TradableInstrumentId, instrument.TradableId);
                        row.SetInt(f.InstrumentId, instrument.InstrumentId);
                        row.SetInt(f.FieldInstrumentTypeId, InstrumentGroupId);
                        row.SetInt(f.RouteId, Market.RouteId);
                        row.SetDouble(f.FieldInterestChange, day.ChangePercent);
                        row.SetInt(f.FieldBehavior, day.Change > 0 ? 0 : 1);
                        row.SetDouble(f.LastPrice, day.Last);
                        row.SetString(f.FieldTradingExchange, Market.RouteName);
                        row.SetString(f.FieldMarketDataExchange, Market.RouteName);
                        exchange.AddGroup(row);
                    }
                    m.AddGroup(exchange);
                    break;
                case HeatmapId:
                    // Each stock of the list: its day's change, change in percent and last price.
                    m = TradingAccount.Message(510, -1);
                    m.SetString(f.FieldAlgorithmName, "Heatmap");
                    m.SetInt(f.FieldInstrumentListId, StocksListId);
                    foreach (StandInInstrument instrument in Stocks())
                    {
                        Market.DayFigures day = market.Day(instrument, step);
                        FieldSet row = new FieldSet(116);
                        row.SetLong(f.TradableInstrumentId, instrument.TradableId);
                        row.SetInt(f.RouteId, Market.RouteId);
                        row.SetDouble(f.FieldAbsoluteChange, day.Change);
                        row.SetDouble(f.FieldInterestChange, day.ChangePercent);
                        row.SetDouble(f.LastPrice, day.Last);
                        m.AddGroup(row);
                    }
                    break;
                default:
                    return messages;
            }
            m.SetLong(f.FieldAlgorithmId, id);
            messages.Add(m);
            return messages;
        }

        /// <summary>
        /// A high/low event (group 69) of an instrument at a step: the day's high and low, the price of the event
        /// (the high or the low it made or touched) with its change and change in percent since the previous close,
        /// and the day's volume.
        /// </summary>
        private FieldSet HighLowEvent(StandInInstrument instrument, Market.DayFigures day, int kind, long step)
        {
            double price = kind == BreakingHigh || kind == TouchHigh ? day.High : day.Low;
            FieldSet row = new FieldSet(69);
            row.SetLong(f.TradableInstrumentId, instrument.TradableId);
            row.SetInt(f.InstrumentId, instrument.InstrumentId);
            row.SetInt(f.FieldInstrumentTypeId, InstrumentGroupId);
            row.SetString(f.Name, instrument.Name);
            row.SetInt(f.RouteId, Market.RouteId);
            row.SetDouble(f.High, day.High);
            row.SetDouble(f.Low, day.Low);
            row.SetDouble(f.LastPrice, price);
            row.SetDateTime(f.LastTradeDate, market.TimeOf(step));
            row.SetDouble(f.FieldAbsoluteChange, Math.Round(price - day.PreviousClose, 8));
            row.SetDouble(f.FieldInterestChange, day.PreviousClose == 0 ? 0 : Math.Round((price - day.PreviousClose) / day.PreviousClose * 100, 2));
            row.SetInt(f.FieldHighLowEvent, kind);
            row.SetString(f.FieldMdExchangeName, Market.RouteName);
            row.SetString(f.FieldTradingExchange, Market.RouteName);
            row.SetDouble(f.VolumeTotal, day.Volume);
            return row;
        }

        private FieldSet Announcement(long id, int type, string name, int routeId)
        {
            FieldSet m = TradingAccount.Message(454, -1);
            m.SetLong(f.FieldAlgorithmId, id);
            m.SetInt(f.FieldAlgorithmType, type);
            m.SetString(f.FieldAlgorithmName, name);
            m.SetInt(f.FieldAlgorithmStatus, 0);
            m.SetValue(f.RouteIds, new[] { routeId });
            m.SetValue(f.FieldInstrumentGroupIds, new[] { InstrumentGroupId });
            return m;
        }

        /// <summary>
        /// The instruments the high/low and gainers/losers lists run on: all but the options.
        /// </summary>
        private List<StandInInstrument> Listed()
        {
            return market.Instruments.FindAll(x => x.UnderlyingId < 0);
        }

        /// <summary>
        /// The stocks (the equities with shares outstanding): the stocks' list and the heatmap.
        /// </summary>
        private List<StandInInstrument> Stocks()
        {
            return market.Instruments.FindAll(x => x.Type == 2 && x.Shares > 0);
        }
    }
}
