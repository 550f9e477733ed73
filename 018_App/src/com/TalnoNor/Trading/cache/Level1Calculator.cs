/*
 * Keeps the latest Level 1 market data for one instrument and turns it into numbers and display
 * strings. NewQuote stores each incoming message by its concrete type and then calls Recalculate.
 * Recalculate refreshes the cached sizes, the message that supplies the last price, and the
 * auction and prices fields, reading from the stored messages. The get* members read these caches
 * or the instrument's day info, and their str* counterparts format them, falling back to the
 * shared localized NAString when a value is NaN, null or unavailable. A static clock,
 * currentDateTime, is seeded in the static constructor and advanced by Tick; Recalculate stamps
 * Quote1 and Quote3 arrivals with it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using OrderTypes;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.sequence.settings;
using TradeHistory;
using ax;
using Charting;

namespace com.TalnoNor.Trading.cache
{
    using InstrumentLimits = global::Trading.Orders.LotLimits;

    [Serializable]
    public partial class Level1Calculator : IDisposable
    {
        private QuoteMessage lastQuote;
        /// <summary>
        /// Each typed field keeps the latest message of its own type as stored by NewQuote, so a
        /// message of one type never clears the others. Recalculate and the getters read these
        /// stored messages, not only the message that has just arrived.
        /// </summary>
        private Quote1Message lastQuote1Message;
        private Quote3Message lastQuote3Message;
        private InstrumentDayBarMessage lastInstrumentDayBarMessage;
        private InstrumentPricesMessage lastInstrumentPricesMessage;

        private QuoteMessage lastPrQuote;
        /// <summary>
        /// Holds the message that currently supplies the last price. The setter also calls
        /// SetLastTime, so every assignment in Recalculate may move the last message time and its
        /// session flag.
        /// </summary>
        private QuoteMessage lastPriceQuote
        {
            get
            {
                return lastPrQuote;
            }
            set
            {
                lastPrQuote = value;
                SetLastTime(lastPrQuote);
            }
        }

        private IInstrument instrument;

        /// <summary>
        /// Sizes start as NaN, so the getters and formatters report no data (NAString) until a
        /// message fills them. getDoubleVolume passes NaN through unchanged.
        /// </summary>
        private double bidSize = double.NaN;
        private double askSize = double.NaN;
        private double lastSize = double.NaN;

        /// <summary>
        /// When either value is not NaN it takes precedence: getChange/strChange and
        /// getChangePercent/strChangePercent return it instead of computing from the last price,
        /// the bid and the previous close.
        /// </summary>
        private double change = double.NaN;
        private double changePercent = double.NaN;

        private double indicativeAuctionPrice = double.NaN;
        /// <summary>
        /// These public fields and the private auction and traded-value fields are copied from the
        /// latest InstrumentPricesMessage by Recalculate. Each is set only when the message carries
        /// a value, so a field the message lacks keeps its previous value instead of being reset.
        /// </summary>
        public double AveragePrice = double.NaN;
        public long? HighOpenInterest;
        public long? LowOpenInterest;
        public double TotalBuyQuantity = double.NaN;
        public double InitiatorPrice = double.NaN;
        public long? InitiatorSize;
        public int? InitiatorType;
        public DateTime? LastTradedTime;
        public double TotalSellQuantity = double.NaN;
        private double indicativeAuctionVolume = double.NaN;
        public int? AuctionNumber;
        public int? AuctionStatus;
        /// <summary>
        /// Timestamp of the message that currently supplies the last price, maintained by
        /// SetLastTime; MinValue means no such message yet.
        /// </summary>
        private DateTime time;
        private MainTypes? sessionFlagForLast;
        /// <summary>
        /// Stamped from the shared static clock whenever a Quote1 or Quote3 arrives, and read by
        /// getLastUpdate to measure the data's age. It starts at the server time at construction,
        /// so a new calculator reports an age counted from its creation.
        /// </summary>
        private DateTime RealLastUpdateTime = Utils.ServerTime;

        private double tradedValue = double.NaN;
        private double offExchangeValue = double.NaN;
        /// <summary>
        /// "-1" marks that no auction end time is known; the AuctionEndTime property maps it, null
        /// and empty to NAString.
        /// </summary>
        private string auctionEndTime = "-1";

        /// <summary>
        /// Both static strings are filled by LocalizeStatic and shared by all instances.
        /// </summary>
        protected static string NAString;
        private static string strNormalMarketSizeKey;
        /// <summary>
        /// MinValue means no auction start has been set, which strCbAuctionStart shows as NAString.
        /// </summary>
        private DateTime cbAuctionStart = DateTime.MinValue;
        public event Action OnCbAuctionStartChanged = null;

        /// <summary>
        /// Filled on first use by strTradedValue or strOffExchangeValue; while the base-currency
        /// lookup returns null it is repeated on every call.
        /// </summary>
        private Asset baseAsset = null;

        private double offExchangeVolume = double.NaN;
        public Quote1Message LastQuote1Message
        {
            get
            {
                return lastQuote1Message;
            }
        }

        /// <summary>
        /// Recalculate returns early when the instrument is null, and getFormatPrice and
        /// getFormatVolume then fall back to plain number formatting.
        /// </summary>
        public Level1Calculator(IInstrument instrument)
        {
            this.instrument = instrument;
            time = DateTime.MinValue;

        }

        /// <summary>
        /// Seeds the shared clock and the localized strings before any instance is created; Tick
        /// keeps the clock current afterwards.
        /// </summary>
        static Level1Calculator()
        {
            currentDateTime = Utils.ServerTime;
            LocalizeStatic();
        }

        public bool IsNotEmptyLastQuote()
        {
            return lastPriceQuote != null;
        }

        /// <summary>
        /// A null message is ignored. A message is stored under the first of Quote1, Quote3, day
        /// bar and prices that it is an instance of, in that order. A message of none of these
        /// types still reaches Recalculate, which then only re-reads the sizes and prices fields
        /// from the stored messages.
        /// </summary>
        public void NewQuote(QuoteMessage message)
        {
            if (message != null)
            {
                this.lastQuote = message;

                if (message is Quote1Message)
                {
                    lastQuote1Message = message as Quote1Message;
                }
                else if (message is Quote3Message)
                {
                    lastQuote3Message = message as Quote3Message;
                }
                else if (message is InstrumentDayBarMessage)
                {
                    lastInstrumentDayBarMessage = message as InstrumentDayBarMessage;
                }
                else if (message is InstrumentPricesMessage)
                {
                    lastInstrumentPricesMessage = message as InstrumentPricesMessage;
                }
                
                Recalculate(message);
            }
        }

        /// <summary>
        /// The bid and ask sizes and all the prices fields are re-read from the stored messages on
        /// every call, whatever type the current message has. Only the branch on the current
        /// message's type decides whether lastPriceQuote and lastSize change.
        /// </summary>
        private void Recalculate(QuoteMessage message)
        {
            if (instrument == null)
            {
                return;
            }
            
            Quote1Message q1m = message as Quote1Message;
            Quote3Message q3m = message as Quote3Message;
            InstrumentDayBarMessage idbm = message as InstrumentDayBarMessage;
            InstrumentPricesMessage ipm = message as InstrumentPricesMessage;

            // Only Quote1 and Quote3 count as a live update for the last-update age; day bar and
            // prices messages leave it alone.
            if (message is Quote1Message || message is Quote3Message)
            {
                RealLastUpdateTime = currentDateTime;
            }

            // The ask size mirrors the latest Quote1 exactly, NaN included, so a quote without an
            // ask size clears the previous one. With no Quote1 stored, the size keeps its earlier
            // value.
            if (lastQuote1Message != null)
            {
                if (!double.IsNaN(lastQuote1Message.AskSize))
                {
                    askSize = lastQuote1Message.AskSize;
                }
                else
                {
                    askSize = double.NaN;
                }
            }

            // Same rule as the ask size: the bid size follows the latest Quote1, and a NaN bid
            // size clears it.
            if (lastQuote1Message != null)
            {
                if (!double.IsNaN(lastQuote1Message.BidSize))
                {
                    bidSize = lastQuote1Message.BidSize;
                }
                else
                {
                    bidSize = double.NaN;
                }
            }

            // A Quote1 drives the last price only as a fallback. Day-bar update mode must be off,
            // no Quote3 may ever have been received, and any stored day bar must lack a usable
            // last price. Once a single Quote3 arrives, lastQuote3Message stays set, so later
            // Quote1 messages never move lastPriceQuote again.
            if (message is Quote1Message && !InstrumentDayBarMessageUpdateMode && lastQuote3Message == null)
            {
                if (lastInstrumentDayBarMessage == null || ((lastInstrumentDayBarMessage.LastPrice == null ||
                                                             (lastInstrumentDayBarMessage.LastPrice != null &&
                                                              double.IsNaN(lastInstrumentDayBarMessage.LastPrice.Value)))))
                {
                    // The fallback also applies only to instruments whose history type is not
                    // TRADE and that are not futures or options. OFFER history uses the ask side;
                    // any other history type uses the bid side.
                    if (instrument != null && instrument.HistoryType != HistoryTypes.TRADE &&
                        !instrument.isFutureOrOption())
                    {
                        if (instrument.HistoryType == HistoryTypes.OFFER)
                        {
                            if (!double.IsNaN(q1m.Ask))
                            {
                                lastPriceQuote = message;
                            }

                            // lastSize comes from the cached askSize in plain units (showLots
                            // false). That cache was just copied from lastQuote1Message, which is
                            // this same message.
                            if (!double.IsNaN(getAskSize(false)))
                            {
                                lastSize = getAskSize(false);
                            }
                        }
                        else
                        {
                            if (!double.IsNaN(q1m.Bid))
                            {
                                lastPriceQuote = message;
                            }

                            // Same as the ask side: the bid size in plain units becomes the last
                            // size, unless it is NaN.
                            if (!double.IsNaN(getBidSize(false)))
                            {
                                lastSize = getBidSize(false);
                            }
                        }

                    }
                }
            }
            else if (message is Quote3Message && !InstrumentDayBarMessageUpdateMode)
            {
                // Unless day-bar update mode is on, a Quote3 always becomes the last-price quote,
                // even with a NaN price. A size of 0 leaves the previous lastSize in place.
                lastPriceQuote = message;
                if(q3m.Size != 0)
                    lastSize = q3m.Size;
            }
            else if (message is InstrumentDayBarMessage)
            {
                // Only day bars of bar type 4 feed the last price and size; this branch ignores
                // InstrumentDayBarMessageUpdateMode. Day bars of other types are stored by
                // NewQuote but change nothing here.
                if (idbm.InstrumentBarType == 4)
                {
                    if (idbm.LastPrice != null && !double.IsNaN(idbm.LastPrice.Value))
                    {
                        // The day bar replaces lastPriceQuote only when its last price is a real
                        // number, so a bar without a price keeps the previous quote.
                        lastPriceQuote = message;
                    }
                    if (idbm.LastSize != null && !double.IsNaN(idbm.LastSize.Value))
                    {
                        lastSize = idbm.LastSize.Value;    
                    }
                }
            }

            else if (message is InstrumentPricesMessage)
            {
                // Each value is copied only when present. A null or empty auction end time keeps
                // the previously received one.
                if (ipm.TradedValue != null)
                    tradedValue = ipm.TradedValue.Value;

                if (ipm.OffExchangeVolume!=null)
                    offExchangeVolume = ipm.OffExchangeVolume.Value;

                if (ipm.OffExchangeValue != null)
                    offExchangeValue = ipm.OffExchangeValue.Value;

                if (!string.IsNullOrEmpty(ipm.AuctionEndTime))
                    auctionEndTime = ipm.AuctionEndTime;
            }

            // These blocks re-read the stored prices message on every call. A value it lacks keeps
            // its previous setting, and GetValueOrDefault never falls back to its default because
            // null was checked first.
            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.IndicativeAuctionPrice != null)
                {
                    indicativeAuctionPrice = lastInstrumentPricesMessage.IndicativeAuctionPrice.GetValueOrDefault();
                }
            }

            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.IndicativeAuctionVolume != null)
                {
                    indicativeAuctionVolume = lastInstrumentPricesMessage.IndicativeAuctionVolume.GetValueOrDefault();
                }
            }

            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.TotalBuyQuantity != null)
                {
                    TotalBuyQuantity = lastInstrumentPricesMessage.TotalBuyQuantity.GetValueOrDefault();
                }
            }

            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.AvgTradedPrice != null)
                {
                    AveragePrice = lastInstrumentPricesMessage.AvgTradedPrice.GetValueOrDefault();
                }
            }

            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.HighOpenInterest != null)
                {
                    HighOpenInterest = lastInstrumentPricesMessage.HighOpenInterest.GetValueOrDefault();
                }
            }

            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.LowOpenInterest != null)
                {
                    LowOpenInterest = lastInstrumentPricesMessage.LowOpenInterest.GetValueOrDefault();
                }
            }

            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.InitiatorPrice != null)
                {
                    InitiatorPrice = lastInstrumentPricesMessage.InitiatorPrice.GetValueOrDefault();
                }
            }

            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.InitiatorQuantity != null)
                {
                    InitiatorSize = lastInstrumentPricesMessage.InitiatorQuantity.GetValueOrDefault();
                }
            }

            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.InitiatorType != null)
                {
                    InitiatorType = lastInstrumentPricesMessage.InitiatorType.GetValueOrDefault();
                }
            }

            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.LastTradedTime != null)
                {
                    LastTradedTime = lastInstrumentPricesMessage.LastTradedTime.GetValueOrDefault();
                }
            }

            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.TotalSellQuantity != null)
                {
                    TotalSellQuantity = lastInstrumentPricesMessage.TotalSellQuantity.GetValueOrDefault();
                }
            }

            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.AuctionNumber != null)
                {
                    AuctionNumber = lastInstrumentPricesMessage.AuctionNumber.GetValueOrDefault();
                }
            }

            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.AuctionStatus != null)
                {
                    AuctionStatus = lastInstrumentPricesMessage.AuctionStatus.GetValueOrDefault();
                }
            }

            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.RemainingQuantity != null)
                {
                    // The remaining quantity and its side are copied as nullable values; the -1
                    // sentinel is interpreted only by the *Str properties.
                    RemainingQuantity = lastInstrumentPricesMessage.RemainingQuantity;
                }
            }

            if (lastInstrumentPricesMessage != null)
            {
                if (lastInstrumentPricesMessage.RemainingQuantitySide != null)
                {
                    RemainingQuantitySide = lastInstrumentPricesMessage.RemainingQuantitySide;
                }
            }

        }

        /// <summary>
        /// NaN until a Quote1 is stored; after that, whatever lastQuote1Message.AskSpread returns
        /// for this account and instrument.
        /// </summary>
        public virtual double getAsk(Account account)
        {
            double r = double.NaN;
            if (lastQuote1Message != null)
            {
                r = lastQuote1Message.AskSpread(account, instrument);
            }

            return r;
        }

        /// <summary>
        /// Returns the raw ask through the out parameter and its formatted text, which is NAString
        /// when the ask is NaN.
        /// </summary>
        public virtual string strAsk(Account account, out double ask)
        {
            ask = getAsk(account);
            return getFormatPrice(ask);
        }

        /// <summary>
        /// Mirrors getAsk on the bid side, using BidSpread of the latest Quote1.
        /// </summary>
        public virtual double getBid(Account account)
        {
            double r = double.NaN;
            if (lastQuote1Message != null)
            {
                r = lastQuote1Message.BidSpread(account, instrument);
            }

            return r;
        }

        public virtual string strBid(Account account, out double bid)
        {
            bid = getBid(account);
            return getFormatPrice(bid);
        }

        /// <summary>
        /// Session flag of the latest Quote1, or null when none has arrived.
        /// </summary>
        public MainTypes? getBidAskSessionFlag
        {
            get
            {
                return lastQuote1Message?.SessionFlag;
            }
        }

        /// <summary>
        /// Returns askSize divided by the lot size when showLots is true. Example: 500 units with a
        /// lot size of 100 give 5.
        /// </summary>
        public virtual double getAskSize(bool showLots)
        {
            return getDoubleVolume(askSize, showLots);
        }

        /// <summary>
        /// Indices always show NAString. A size of exactly zero also shows NAString, and NaN
        /// reaches NAString through getFormatVolume.
        /// </summary>
        public virtual string strAskSize(bool showLots)
        {
            if (instrument != null && instrument.InstrType == InstrumentTypeEnum.INDICES)
            {
                return NAString;
            }
            
            double vol = getAskSize(showLots);
            if (vol == 0)
                return NAString;

            return getFormatVolume(vol, showLots, Utils.ActiveProductType);
        }

        public virtual double getBidSize(bool showLots)
        {
            return getDoubleVolume(bidSize, showLots);
        }

        /// <summary>
        /// Same rules as strAskSize: indices and a zero size show NAString.
        /// </summary>
        public virtual string strBidSize(bool showLots)
        {
            if (instrument != null && instrument.InstrType == InstrumentTypeEnum.INDICES)
            {
                return NAString;
            }

            double vol = getBidSize(showLots);
            if (vol == 0)
                return NAString;
            
            return getFormatVolume(vol, showLots, Utils.ActiveProductType);
        }

        public double getLastSize(bool showLots)
        {
            return getDoubleVolume(lastSize, showLots);
        }

        /// <summary>
        /// Unlike the bid and ask sizes, a zero last size is formatted as a number rather than
        /// shown as NAString; indices still show NAString.
        /// </summary>
        public string strLastSize(bool showLots)
        {
            if (instrument != null && instrument.InstrType == InstrumentTypeEnum.INDICES)
            {
                return NAString;
            }
            
            return getFormatVolume(getLastSize(showLots), showLots, Utils.ActiveProductType);
        }

        public double getIndicativeAuctionVolume(bool showLots)
        {
            return getDoubleVolume(indicativeAuctionVolume, showLots);
        }

        /// <summary>
        /// No index check here, unlike the size formatters; NaN still becomes NAString in
        /// getFormatVolume.
        /// </summary>
        public string strIndicativeAuctionVolume(bool showLots)
        {
            return getFormatVolume(getIndicativeAuctionVolume(showLots), showLots, Utils.ActiveProductType);
        }


        /// <summary>
        /// The Quote1 fallback conditions from Recalculate are checked again at read time. If a
        /// Quote3 or a day bar with a price arrives, or day-bar mode turns on, a Quote1 still held
        /// as lastPriceQuote gives NaN. With a null account the raw ask or bid is used; otherwise
        /// the spread-adjusted value. On an OFFER instrument with a NaN ask, the bid is used
        /// instead.
        /// </summary>
        public virtual double getLastPrice(Account account)
        {
            double r = double.NaN;

            if (lastPriceQuote is Quote1Message && !InstrumentDayBarMessageUpdateMode)
            {
                Quote1Message q1m = lastPriceQuote as Quote1Message;
                if (q1m != null && lastQuote3Message == null && 
                    (lastInstrumentDayBarMessage == null
                    || (lastInstrumentDayBarMessage.LastPrice == null || lastInstrumentDayBarMessage.LastPrice != null &&
                                                              double.IsNaN(lastInstrumentDayBarMessage.LastPrice.Value))) 
                    && (instrument != null && instrument.HistoryType != HistoryTypes.TRADE && !instrument.isFutureOrOption()))
                {
                    if (instrument.HistoryType == HistoryTypes.OFFER && !double.IsNaN(q1m.Ask))
                    {
                        r = account != null ? q1m.AskSpread(account, instrument) : q1m.Ask;
                    }
                    else if (!double.IsNaN(q1m.Bid))
                    {
                        r = account != null ? q1m.BidSpread(account, instrument) : q1m.Bid;
                    }
                }
            }
            else if (lastPriceQuote is Quote3Message && !InstrumentDayBarMessageUpdateMode)
            {
                // In day-bar update mode a stored Quote3 yields NaN. Otherwise its price is
                // returned as is.
                Quote3Message q3m = lastPriceQuote as Quote3Message;
                if (q3m != null)
                {
                    r = q3m.Price;
                }
            }
            else if (lastPriceQuote is InstrumentDayBarMessage)
            {
                // A day bar's last price is returned even when it is NaN; only null leaves the
                // result at NaN.
                InstrumentDayBarMessage idbm = lastPriceQuote as InstrumentDayBarMessage;
                if (idbm != null && idbm.LastPrice != null)
                {
                    r = idbm.LastPrice.Value;
                }
            }
            return r;
        }

        /// <summary>
        /// With the flag set, the price comes from the side named by the instrument's history type;
        /// without it, from the last-price logic.
        /// </summary>
        public double getLastPrice(Account account, bool byInstrumentHistoryType)
        {
            return byInstrumentHistoryType ? getLastPriceByInstrumentHistoryType(account) : getLastPrice(account);
        }

        /// <summary>
        /// BID history returns the bid, OFFER history returns the ask, and any other type returns
        /// getLastPrice. The instrument must not be null here.
        /// </summary>
        public double getLastPriceByInstrumentHistoryType(Account account)
        {
            if (instrument.HistoryType == HistoryTypes.BID)
            {
                return this.getBid(account);
            }
            if (instrument.HistoryType == HistoryTypes.OFFER)
            {
                return this.getAsk(account);
            }

            return this.getLastPrice(account);
        }

        public virtual string strLastPrice(Account account)
        {
            return getFormatPrice(getLastPrice(account));
        }

        /// <summary>
        /// Gives the spread in ticks through the instrument's CaclulateTicks, starting from the bid
        /// and taking ask minus bid in decimal. Both sides known gives ticks. Exactly one side
        /// known gives NaN. Both NaN, including no Quote1 at all, gives 0. A null instrument with
        /// both sides known also gives NaN.
        /// </summary>
        public double getSpread(Account account)
        {
            double spread;

            double ask = double.NaN;
            double bid = double.NaN;

            Quote1Message q1m = lastQuote1Message;

            if (q1m != null)
            {
                ask = q1m.AskSpread(account, instrument);
                bid = q1m.BidSpread(account, instrument);
            }

            if (instrument != null && q1m != null && !double.IsNaN(ask) && !double.IsNaN(bid))
            {
                spread = (double)instrument.CaclulateTicks(bid, (decimal)ask - (decimal)bid,false);
                // When bid exceeds ask, the tick result from CaclulateTicks is multiplied by -1.
                spread = spread*(bid > ask ? -1 : 1);
                
            } else if (!double.IsNaN(ask) || !double.IsNaN(bid))
            {
                spread = double.NaN;
            }
            else
            {
                spread = 0;
            }

            return spread;
        }

        /// <summary>
        /// NaN becomes NAString; otherwise the value is written with plain ToString, not with the
        /// instrument's price format.
        /// </summary>
        public string strSpread(Account account, out double spread)
        {
            spread = getSpread(account);

            if (double.IsNaN(spread))
            {
                return NAString;
            }

            return spread.ToString();
        }

        /// <summary>
        /// Spread as a percentage of the ask, rounded to two places. Example: bid 99, ask 100 gives
        /// (1/100)*100 = 1.00. An ask of zero returns NaN instead of dividing.
        /// </summary>
        public double getSpreadPercent(Account account)
        {
            if (instrument == null) return double.NaN;

            double bid = getBid(account);
            double ask = getAsk(account);

            if (lastQuote1Message == null || double.IsNaN(ask) || double.IsNaN(bid) || ask == 0)
            {
                return double.NaN;
            }

            return Math.Round(((ask - bid)/ask)*100, 2);
        }

        public string strSpreadPercent(Account account)
        {
            double val = getSpreadPercent(account);

            if (double.IsNaN(val))
            {
                return NAString;
            }

            return val.ToString("F2");
        }

        /// <summary>
        /// Prefers the last price and uses the bid only when the last price is NaN. Example: last
        /// NaN, bid 101, previous close 100 gives 1. Returns null when both are NaN or the previous
        /// close is NaN. The instrument and its day info must not be null.
        /// </summary>
        public double? getChange(Account account)
        {
            if (!double.IsNaN(this.change))
                return this.change;

            double last = getLastPrice(account);
            double bid = getBid(account);
            double prevClose = instrument.InstrumentDayInfo.GetPrevClosePrice(account);
            if ((double.IsNaN(last) && double.IsNaN(bid)) || double.IsNaN(prevClose))
                return null;

            if (!double.IsNaN(last))
            {
                return last - prevClose;
            }
            if (!double.IsNaN(bid))
            {
                return bid - prevClose;
            }
            return null;
        }

        /// <summary>
        /// A preset change is written with its own number of decimals through formatPriceAsIs; a
        /// computed change uses the instrument's price format.
        /// </summary>
        public string strChange(Account account)
        {
            if (!double.IsNaN(this.change))
                return formatPriceAsIs(this.change);

            double? val = getChange(account);

            if (val == null || double.IsNaN(val.Value))
            {
                return NAString;
            }

            return getFormatPrice(val.Value);
        }

        /// <summary>
        /// Same source choice as getChange, as a percentage of the previous close. Example: last
        /// 105, previous close 100 gives 5. A previous close of zero returns 0.0 instead of
        /// dividing by zero.
        /// </summary>
        public double? getChangePercent(Account account)
        {
            if (!double.IsNaN(this.changePercent))
                return this.changePercent;

            double last = getLastPrice(account);
            double bid = getBid(account);
            double prevClose = instrument.InstrumentDayInfo.GetPrevClosePrice(account);
            if ((double.IsNaN(last) && double.IsNaN(bid)) || double.IsNaN(prevClose))
                return null;

            if(prevClose == 0.0)
                return 0.0;

            if (!double.IsNaN(last))
            {
                return (last - prevClose) / prevClose * 100;
            }

            if (!double.IsNaN(bid))
            {
                return (bid - prevClose) / prevClose * 100;
            }
            return null;
        }
        
        /// <summary>
        /// The format argument applies only to a computed value; a preset changePercent goes
        /// through formatPriceAsIs instead.
        /// </summary>
        public string strChangePercent(Account account, string format = "F2")
        {
            if (!double.IsNaN(this.changePercent))
                return formatPriceAsIs(this.changePercent);

            double? val = getChangePercent(account);

            if (val == null || double.IsNaN(val.Value))
            {
                return NAString;
            }
            
            return val.Value.ToString(format);
        }

        /// <summary>
        /// The volume comes from the instrument's day info, not from this calculator's messages;
        /// the instrument must not be null.
        /// </summary>
        public virtual string strVolume(bool showLots)
        {
            double vol = instrument.InstrumentDayInfo.CurrentVolume;

            if (double.IsNaN(vol))
            {
                return NAString;
            }
            
            return getFormatVolume(vol, showLots, Utils.ActiveProductType);
        }

        /// <summary>
        /// The price is shown only when CheckSettlementPrice accepts it for this instrument type;
        /// otherwise NAString.
        /// </summary>
        public string strSettlementPrice()
        {
            if (instrument == null || !CheckSettlementPrice(instrument, instrument.InstrumentDayInfo.SettlementPrice))
            {
                return NAString;
            }

            return getFormatPrice(instrument.InstrumentDayInfo.SettlementPrice);
        }

        /// <summary>
        /// Same check as strSettlementPrice, applied to the previous settlement price.
        /// </summary>
        public string strPrevSettlementPrice()
        {
            if (instrument == null || !CheckSettlementPrice(instrument, instrument.InstrumentDayInfo.PrevSettlementPrice))
            {
                return NAString;
            }

            return getFormatPrice(instrument.InstrumentDayInfo.PrevSettlementPrice);
        }

        public double getOffExchangeVolume(bool showLots)
        {
            return getDoubleVolume(this.offExchangeVolume, showLots);
        }

        public string strOffExchangeVolume(bool showLots)
        {
            // The value is divided by the lot size in lot mode, as in getOffExchangeVolume.
            return getFormatVolume(getOffExchangeVolume(showLots), showLots, Utils.ActiveProductType);
        }

        /// <summary>
        /// Reads the normal market size from the instrument's additional fields under the key set
        /// by LocalizeStatic; NAString when the dictionary or the key is missing.
        /// </summary>
        public string getNormalMarketSize
        {
            get
            {
                if (instrument.AdditionalFields != null && instrument.AdditionalFields.ContainsKey(strNormalMarketSizeKey))
                {
                    return instrument.AdditionalFields[strNormalMarketSizeKey];
                }
                return NAString;
            }
        }

        /// <summary>
        /// With no settings the stored time is shown as is; otherwise it is converted by
        /// sett.ToLocalTime using the instrument's data cache. The "H:mm:ss" pattern gives a
        /// 24-hour clock with no leading zero on the hour, such as 9:05:00.
        /// </summary>
        public string strCbAuctionStart(ClientSettings sett)
        {
            if (cbAuctionStart == DateTime.MinValue)
            {
                return NAString;
            }

            if (sett == null)
            {
                return cbAuctionStart.ToString("H:mm:ss");
            }

            return sett.ToLocalTime(cbAuctionStart, instrument.DataCache).ToString("H:mm:ss");
        }

        public double getIndicativeAuctionPrice
        {
            get { return this.indicativeAuctionPrice; }
        }

        public virtual string strIndicativeAuctionPrice
        {
            get { return getFormatPrice(this.getIndicativeAuctionPrice); }
        }

        /// <summary>
        /// Whole seconds, truncated, from RealLastUpdateTime to the current server time.
        /// RealLastUpdateTime holds the static clock's value from the last Tick before the quote
        /// arrived, not the exact arrival time.
        /// </summary>
        public double getLastUpdate
        {
            get
            {
                return (int)(Utils.ServerTime - RealLastUpdateTime).TotalSeconds;
            }
        }

        /// <summary>
        /// An age of 0 returns an empty string, under 60 returns seconds such as "45 sec", and
        /// anything longer returns whole minutes: 135 seconds gives "2 min". A negative age, when
        /// the server time is behind the stamp, falls into the seconds branch.
        /// </summary>
        public string strLastUpdate
        {
            get
            {
                double lst = getLastUpdate;
                int lstInt = (int)lst;
                
                if (lstInt == 0)
                {
                    return "";
                }

                if (lstInt < 60)
                {
                    return lst.ToString() + " sec";
                }
                return (lstInt / 60).ToString() + " min";
            }
        }

        /// <summary>
        /// Time of the message currently supplying the last price, as kept by SetLastTime; MinValue
        /// until one has a usable time.
        /// </summary>
        public DateTime getLastMessageTime
        {
            get
            {
                return time;
            }
        }

        /// <summary>
        /// Session flag that SetLastTime took from the same message as getLastMessageTime.
        /// </summary>
        public MainTypes? getLastSessionFlag
        {
            get
            {
                return sessionFlagForLast;
            }
        }

        public double getTradedValue
        {
            get { return this.tradedValue; }
        }

        /// <summary>
        /// Formatted through the base-currency asset without the currency label. If that asset
        /// can't be found, it falls back to the instrument's price format.
        /// </summary>
        public string strTradedValue
        {
            get
            {
                if (double.IsNaN(tradedValue))
                    return NAString;
                if (baseAsset == null)
                {
                    baseAsset = instrument.DataCache.FindAssetByName(instrument.DataCache.BaseCurrency);
                }
                if(baseAsset == null)
                    return getFormatPrice(tradedValue);
                return baseAsset.formatPriceWithOutAssetCurrency(tradedValue);
            }
        }
        

        public double getOffExchangeValue
        {
            get { return this.offExchangeValue; }
        }

        /// <summary>
        /// Same formatting and fallback as strTradedValue, applied to the off-exchange value.
        /// </summary>
        public string strOffExchangeValue
        {
            get
            {
                if (double.IsNaN(offExchangeValue))
                    return NAString;
                if (baseAsset == null)
                {
                    baseAsset = instrument.DataCache.FindAssetByName(instrument.DataCache.BaseCurrency);
                }
                if (baseAsset == null)
                    return getFormatPrice(offExchangeValue);
                return baseAsset.formatPriceWithOutAssetCurrency(offExchangeValue);
            }
        }

        /// <summary>
        /// A known end time is returned as the raw string received, without reformatting.
        /// </summary>
        public string AuctionEndTime
        {
            get { return (string.IsNullOrEmpty(auctionEndTime) || auctionEndTime == "-1") ? NAString : this.auctionEndTime; }
        }

        /// <summary>
        /// The setter raises OnCbAuctionStartChanged on every assignment, even when the value does
        /// not change.
        /// </summary>
        public DateTime CbAuctionStart
        {
            get { return this.cbAuctionStart; }
            set
            {
                this.cbAuctionStart = value;
                OnCbAuctionStartChanged?.Invoke();
            }
        }

        /// <summary>
        /// When true, Quote1 and Quote3 messages no longer move the last price or last size, both
        /// in Recalculate and in getLastPrice; only day bars of type 4 do.
        /// </summary>
        public bool InstrumentDayBarMessageUpdateMode { get; set; }

        public double? RemainingQuantity;
        public int? RemainingQuantitySide;

        /// <summary>
        /// A value of -1 is treated like null and shown as NAString.
        /// </summary>
        public string RemainingQuantityStr
        {
            get
            {
                if (RemainingQuantity == null || RemainingQuantity.Value == -1) return NAString;
                return RemainingQuantity.Value.ToString();
            }
        }

        /// <summary>
        /// -1 and null show NAString; 10000 shows the translated Buy label, and any other value
        /// shows Sell.
        /// </summary>
        public string RemainingQuantitySideStr
        {
            get
            {
                if (RemainingQuantitySide == null || RemainingQuantitySide.Value == -1) return NAString;
                return RemainingQuantitySide.Value == 10000 ? Localization2.Translate("panel.watchlist.Buy") : Localization2.Translate("panel.watchlist.Sell");
            }
        }

        public string StrAveragePrice
        {
            get
            {
                return double.IsNaN(AveragePrice) ? NAString : AveragePrice.ToString();
            }
        }
        public string StrTotalBuyQuantity
        {
            get
            {
                return double.IsNaN(TotalBuyQuantity) ? NAString : TotalBuyQuantity.ToString();
            }
        }
        public string StrHighOpenInterest
        {
            get
            {
                return HighOpenInterest == null ? NAString : HighOpenInterest.ToString();
            }
        }
        public string StrLowOpenInterest
        {
            get
            {
                return LowOpenInterest == null ? NAString : LowOpenInterest.ToString();
            }
        }
        public string StrInitiatorPrice
        {
            get
            {
                return getFormatPrice(InitiatorPrice);
            }
        }
        public string StrInitiatorSize
        {
            get
            {
                return InitiatorSize == null ? NAString : InitiatorSize.ToString();
            }
        }
        public string StrInitiatorType
        {
            get
            {
                return InitiatorType == null ? NAString : InitiatorType.ToString();
            }
        }
        public string StrLastTradedTime
        {
            get
            {
                // DateTime.MinValue counts as missing. Otherwise the time is written in invariant
                // culture as 12-hour time with AM/PM, then day/month/year.
                return LastTradedTime == null || LastTradedTime == DateTime.MinValue ? NAString : LastTradedTime.Value.ToString("hh:mm:ss tt dd/MM/yyyy", CultureInfo.InvariantCulture);
            } 
        }
        public string StrTotalSellQuantity
        {
            get
            {
                return double.IsNaN(TotalSellQuantity) ? NAString : TotalSellQuantity.ToString();
            }
        }
        public string StrCalculatedTradedValue
        {
            get
            {
                return double.IsNaN(CalculatedTradedValue) ? NAString : CalculatedTradedValue.ToString();
            }
        }
        public string StrAuctionNumber
        {
            get
            {
                return AuctionNumber == null ? NAString : AuctionNumber.ToString();
            }
        }
        public string StrAuctionStatus
        {
            get
            {
                return AuctionStatus == null ? NAString : AuctionStatus.ToString();
            }
        }

        /// <summary>
        /// Computes (strike price + average price) × the day's current volume × the contract
        /// factor, or NaN when there is no average price. Example: strike 0, average 50, volume
        /// 200, factor 1 gives 10000.
        /// </summary>
        public double CalculatedTradedValue
        {
            get
            {
                if (instrument == null || Double.IsNaN(AveragePrice)) return Double.NaN;
                return (instrument.StrikePrice + AveragePrice) * instrument.InstrumentDayInfo.CurrentVolume * Position2.GetContractFactor(instrument);
            }
        }

        /// <summary>
        /// These extended-field helpers return null, not NAString, when the field is missing.
        /// </summary>
        public string GetTradingUnit()
        {
            return GetExtField("Trading unit"); 
        }

        public string GetPriceQuoteUnit()
        {
            return GetExtField("Price quote unit");
        }

        public string GetDeliveryUnit()
        {
            return GetExtField("Delivery unit");
        }

        public string GetLotSize()
        {
            return GetExtField("Lot size");
        }

        public string GetTenderPeriodStartDate()
        {
            return GetExtField("Tender period start date");
        }
        public string GetTenderPeriodEndDate()
        {
            return GetExtField("Tender period end date");
        }
        /// <summary>
        /// Returns the "ETB indicator" field only when the instrument's RouteId appears in the
        /// comma-separated "ETB Trade route ID" list. Example: "3,7,x" with RouteId 7 returns the
        /// indicator, and "x" is skipped because it doesn't parse. With no route list the list is
        /// empty and NAString is returned.
        /// </summary>
        public string GetETB()
        {
            // Called only after AdditionalFields has been checked for null.
            List<int> GetAssignedRoutes()
            {
                List<int> routes = new List<int>();
                string tradeRoute;
                if (instrument.AdditionalFields.TryGetValue("ETB Trade route ID", out tradeRoute))
                {
                    foreach (string part in tradeRoute.Split(','))
                    {
                        int routeId;
                        if (int.TryParse(part, out routeId))
                        {
                            routes.Add(routeId);
                        }
                    }
                }
                return routes;
            }

            string extEtb;

            if (instrument.AdditionalFields != null)
            {
                if(instrument.AdditionalFields.TryGetValue("ETB indicator", out extEtb))
                {
                    if (GetAssignedRoutes().Contains(instrument.RouteId))
                    {
                        return extEtb;
                    }
                }
            }
            return NAString;
        }
        private string GetExtField(string key)
        {
            string val;
            if (instrument.AdditionalFields != null && instrument.AdditionalFields.TryGetValue(key, out val))
            {
                return val;
            }
            return null;
        }

        /// <summary>
        /// In lot mode the volume is divided by the lot size: 2500 with a lot size of 100 gives 25.
        /// NaN, plain-unit mode and a null instrument all return the input unchanged.
        /// </summary>
        private double getDoubleVolume(double volume, bool showLots)
        {
            if (double.IsNaN(volume))
            {
                return volume;
            }

            if (!showLots || instrument == null)
            {
                return volume;
            }

            return volume/instrument.LotSize;
        }

        /// <summary>
        /// Lot-aware formatting needs both the instrument and its data cache; without them the
        /// number is written with plain ToString.
        /// </summary>
        public string getFormatVolume(double volume, bool showLots, ProductType productType = ProductType.General)
        {
            if (double.IsNaN(volume))
            {
                return NAString;
            }

            if (instrument != null && instrument.DataCache != null)
            {
                return Utils.FormatVolume(volume, InstrumentLimits.FormatVolume(instrument, volume, showLots, productType));
            }

            return volume.ToString();
        }

        /// <summary>
        /// Without an instrument, prices are written with four decimals, so 1.5 gives "1.5000";
        /// otherwise the instrument's own price format is used.
        /// </summary>
        protected string getFormatPrice(double price)
        {
            if (double.IsNaN(price))
            {
                return NAString;
            }

            if (instrument == null)
            {
                return price.ToString("F4");
            }

            return instrument.formatPrice(price, true);
        }

        /// <summary>
        /// Day bars supply their LastTime; every other message supplies cTime. A MinValue time, or
        /// one equal to the current time, leaves both the time and the session flag unchanged, so a
        /// repeated timestamp never replaces the stored session flag.
        /// </summary>
        private void SetLastTime(QuoteMessage message)
        {
            if (message == null)
            {
                return;
            }
            
            DateTime newTime = DateTime.MinValue;

            if (message is InstrumentDayBarMessage)
            {
                InstrumentDayBarMessage idbm = message as InstrumentDayBarMessage;
                if (idbm != null)
                {
                    newTime = idbm.LastTime;
                }
            }
            else
            {
                newTime = message.cTime;
            }

            if (time != newTime && newTime != DateTime.MinValue)
            {
                time = newTime;
                sessionFlagForLast = message.SessionFlag;
            }
        }

        /// <summary>
        /// Returns false for equities, ETFs and indices, and for a settlement price of zero or NaN;
        /// true for every other case.
        /// </summary>
        internal static bool CheckSettlementPrice(IInstrument instrument, double settlementPrice)
        {
            if (instrument.InstrType == InstrumentTypeEnum.EQUITIES || instrument.InstrType == InstrumentTypeEnum.ETF || settlementPrice == 0)
            {
                return false;
            }

            if (instrument.InstrType == InstrumentTypeEnum.INDICES)
            {
                return false;
            }
            if (Double.IsNaN(settlementPrice))
                return false;
            return true;
        }

        /// <summary>
        /// The number of decimals is taken from the value itself, so 0.125 is written with three
        /// decimals. Callers pass only non-NaN values, since converting NaN to decimal throws.
        /// </summary>
        private string formatPriceAsIs(double price)
        {
            int priceDigitsAfterPoint = Utils.GetDecimalPlaces((decimal)price);
            return global::TradeHistory.PriceFormatter.FormatPrice(price, priceDigitsAfterPoint);
        }
        
        public void Dispose()
        {
            
        }

        /// <summary>
        /// NAString follows the current translation, while the normal market size key is always
        /// looked up in the "en" locale. Both values are shared by every instance.
        /// </summary>
        public static void LocalizeStatic()
        {
            NAString = Localization2.Translate("general.N_A");
            strNormalMarketSizeKey = Localization2.TranslateInLocale("Instrument.Level1.ExtendedFields.NormalMarketSize", "en");
        }

        /// <summary>
        /// Advances the shared clock that every instance's Recalculate stamps on Quote1 and Quote3
        /// arrivals.
        /// </summary>
        public static void Tick()
        {
            currentDateTime = Utils.ServerTime;
        }


        /// <summary>
        /// Shared by all instances; written only by the static constructor and Tick.
        /// </summary>
        private static DateTime currentDateTime;
    }
}
