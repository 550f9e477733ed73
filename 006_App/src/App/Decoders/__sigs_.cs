/*
 * Turns decoded protocol field sets into application message objects. Every class implements
 * IMessageConverter.ConvertFields, and most read their values through the shared
 * ProtocolFields.Instance and return a one-element array. PositionDecoder can add a second, linked
 * message. Quote1Decoder returns a quote plus a depth message that may be null, and Level2Decoder
 * can return an empty array. Decoders that resolve venue or source names get an IRouteDirectory,
 * which maps a route id and a short source id to a name. Quote1Decoder keeps state across calls:
 * each instance caches the last merged quote per route and instrument, so partial updates depend
 * on the order in which that instance sees them.
 */
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using FieldModel;
using Gateway;
using App.Messages2;
using TalnoNor.Messages;

namespace App.Decoders {
    internal class SimpleOrderDecoder : IMessageConverter {
        public SimpleOrderDecoder ( ) {
        }
        /// <summary>
        /// Copies four integer fields into a PortfolioInvestorMessage; the account id becomes
        /// decimal text in Name, and the status integer is cast straight to AccountStatus without
        /// range checking.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            ProtocolFields fields = ProtocolFields.Instance;
            App.Alerts.PortfolioInvestorMessage reply = new App.Alerts.PortfolioInvestorMessage();
            reply.InvestorId = fieldSet.GetInt(fields.FieldPortfolioSystemId);
            reply.Investor = (App.Alerts.AccountStatus)fieldSet.GetInt(fields.FieldStatus);
            reply.Name = fieldSet.GetInt(fields.AccountId).ToString();
            reply.Status = fieldSet.GetInt(fields.FieldPortfolioModelId);
            return new Message[] { reply };
        }
    }
    internal class ItemListDecoder2 : IMessageConverter {
        public ItemListDecoder2 ( ) {
        }
        /// <summary>
        /// Builds one PortfolioModelMessage from the scalar fields, then appends one
        /// PortfolioModelItem per repeating-group entry, keeping the group's order.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            ProtocolFields fields = ProtocolFields.Instance;
            App.Alerts.PortfolioModelMessage reply = new App.Alerts.PortfolioModelMessage();
            reply.PortfolioId = fieldSet.GetInt(fields.FieldPortfolioModelId);
            reply.ModelVersion = fieldSet.GetInt(fields.FieldPortfolioSystemId);
            reply.ModelName = fieldSet.GetString(fields.Name);
            reply.Description = fieldSet.GetString(fields.Description);
            reply.Weight = fieldSet.GetDouble(fields.LiquidationLevel);
            reply.ValidFrom = fieldSet.GetDateTime(fields.CreatedAt);
            foreach (OrderPriceFields item in fieldSet.GetGroups<OrderPriceFields>(74)) {
                long? tradableId = item.TradableId;
                int? routeId = item.QuoteRouteId;
                App.Alerts.PortfolioModelItem instrument = new App.Alerts.PortfolioModelItem();
                instrument.Ratio = item.Price;
                // Symbol and Quantity keep their defaults when the entry lacks the tradable id or
                // route id, while Ratio is always copied from the entry's price.
                if (tradableId.HasValue) {
                    instrument.Symbol = tradableId.Value.ToString();
                }
                if (routeId.HasValue) {
                    instrument.Quantity = routeId.Value;
                }
                reply.Items.Add(instrument);
            }
            return new Message[] { reply };
        }
    }
    internal class OrderEventDecoder2 : IMessageConverter {
        public OrderEventDecoder2 ( ) {
        }
        /// <summary>
        /// Maps four integer fields onto a PortfolioSubscribeMessage, casting the status integer
        /// straight to AccountStatus as the filter.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            ProtocolFields fields = ProtocolFields.Instance;
            App.Alerts.PortfolioSubscribeMessage reply = new App.Alerts.PortfolioSubscribeMessage();
            reply.SubscriptionId = fieldSet.GetInt(fields.FieldPortfolioModelId);
            reply.SubscriptionType = fieldSet.GetInt(fields.FieldPortfolioSystemId);
            reply.Filter = (App.Alerts.AccountStatus)fieldSet.GetInt(fields.FieldStatus);
            reply.MaxRows = fieldSet.GetInt(fields.AccountId);
            return new Message[] { reply };
        }
    }
    internal class PortfolioStatisticsDecoder : IMessageConverter {
        public PortfolioStatisticsDecoder ( ) {
        }
        /// <summary>
        /// Reads the key, type and threshold, then adds one PortfolioStatisticsItem per
        /// repeating-group entry to the reply's existing StatisticItems list.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            App.Alerts.PortfolioStatisticsMessage reply = new App.Alerts.PortfolioStatisticsMessage();
            ProtocolFields fields = ProtocolFields.Instance;
            reply.StatisticsKey = fieldSet.GetInt(fields.AccountId).ToString();
            // The type is read as a single byte and cast, so only values 0 to 255 can arrive here.
            reply.StatisticsType = (PortfolioStatisticsType)fieldSet.GetByte(fields.Type);
            reply.Threshold = fieldSet.GetNullableDouble(fields.FieldTotalReturn);
            foreach (QuoteDetails details in fieldSet.GetGroups<QuoteDetails>(88)) {
                List<App.Alerts.PortfolioStatisticsItem> entries = reply.StatisticItems;
                App.Alerts.PortfolioStatisticsItem entry = new App.Alerts.PortfolioStatisticsItem();
                entry.Amount = details.Price;
                // When the entry has no TradableInstrumentId field the label is an empty string
                // rather than null, so consumers never see a null Label.
                entry.Label = details.HasField(fields.TradableInstrumentId) ? details.Volume.ToString() : string.Empty;
                // Count is null, not zero, when the RouteId field is absent, so a missing count
                // can be told apart from a real 0.
                entry.Count = details.HasField(fields.RouteId) ? details.QuoteRouteId : (int?)null;
                entries.Add(entry);
            }
            return new Message[] { reply };
        }
    }
    internal class AccountDecoder : IMessageConverter {
        public AccountDecoder ( ) {
        }
        /// <summary>
        /// Fills a PortfolioSystemMessage from scalar fields and appends each key/value group
        /// entry's value to Arguments in arrival order; no entries leaves Arguments as the message
        /// created it.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            ProtocolFields fields = ProtocolFields.Instance;
            App.Alerts.PortfolioSystemMessage reply = new App.Alerts.PortfolioSystemMessage();
            reply.SystemCode = fieldSet.GetInt(fields.FieldPortfolioSystemId);
            reply.Level = (App.Alerts.ModelKind)fieldSet.GetInt(fields.FieldStatus);
            reply.Text = fieldSet.GetString(fields.Login);
            reply.Details = fieldSet.GetString(fields.Name);
            reply.Kind = (App.Portfolio.NotificationKind)fieldSet.GetInt(fields.OrderLinkType);
            foreach (KeyValueEntry entry in fieldSet.GetGroups<KeyValueEntry>(11)) {
                reply.Arguments.Add(entry.GetValue());
            }
            return new Message[] { reply };
        }
    }
    internal class PositionDecoder : IMessageConverter {
        private IRouteDirectory routeDirectory;
        internal PositionDecoder ( IRouteDirectory parentDecoder ) {
            routeDirectory = parentDecoder;
        }
        /// <summary>
        /// Builds one PositionMessage and, when Utils.BuildPositionReportMessage returns a non-null
        /// result for it, a second linked message, so the result has one or two elements with the
        /// position always first.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            List<Message> messages = new List<Message>();
            PositionMessage position = new PositionMessage();
            ProtocolFields fields = ProtocolFields.Instance;
            // All identifier fields are read as longs and stored as decimal strings, so for
            // example 12345 becomes "12345".
            position.PositionId = fieldSet.GetLong(fields.PositionId).ToString();
            if (fieldSet.HasField(fields.SuperPositionId)) {
                position.SuperPositionId = fieldSet.GetLong(fields.SuperPositionId).ToString();
            }
            position.TradableId = fieldSet.GetLong(fields.TradableInstrumentId).ToString();
            position.RouteId = fieldSet.GetInt(fields.RouteId);
            position.Account = fieldSet.GetInt(fields.AccountId).ToString();
            if (fieldSet.HasField(fields.OperationType)) {
                // The side byte goes through OrderEntryMessage.ToSideCode; when the field is
                // absent OperationType keeps its default.
                position.OperationType = OrderEntryMessage.ToSideCode(fieldSet.GetByte(fields.OperationType));
            }
            position.Amount = fieldSet.GetNullableDouble(fields.Amount);
            if (fieldSet.HasField(fields.OrderId)) {
                position.OpenOrderId = fieldSet.GetLong(fields.OrderId).ToString();
            } else {
                // Without an OrderId the position id doubles as the opening order id, so
                // OpenOrderId is never left unset.
                position.OpenOrderId = position.PositionId;
            }
            position.OpenPrice = fieldSet.GetNullableDouble(fields.OpenPrice);
            position.OpenTime = fieldSet.GetNullableDateTime(fields.Date);
            position.CloseTime = fieldSet.GetNullableDateTime(fields.CloseTime);
            if (fieldSet.HasField(fields.SlOrderId)) {
                // An absent stop-loss or take-profit order id is stored as the text "-1", so both
                // properties always hold a string.
                position.StopLossOrderId = fieldSet.GetNullableLong(fields.SlOrderId).ToString();
            } else {
                position.StopLossOrderId = "-1";
            }
            if (fieldSet.HasField(fields.TpOrderId)) {
                position.TakeProfitOrderId = fieldSet.GetLong(fields.TpOrderId).ToString();
            } else {
                position.TakeProfitOrderId = "-1";
            }
            position.Swaps = fieldSet.GetNullableDouble(fields.Swap);
            position.Comment = fieldSet.GetStringOrNull(fields.Comment);
            position.OrderGroupId = fieldSet.GetNullableLong(fields.OrderGroupId);
            if (fieldSet.HasField(fields.Commision)) {
                // The round trip through decimal rounds the double to at most 15 significant
                // digits, trimming binary noise such as 1.2000000000000002 back to 1.2; NaN or
                // values outside decimal's range throw OverflowException here.
                position.Commission = (double)(decimal)fieldSet.GetDouble(fields.Commision);
            }
            position.OpenCrossPrice = fieldSet.GetNullableDouble(fields.OpenCrossPrice);
            if (fieldSet.HasField(fields.ProductType)) {
                position.ProductType = (ProductType)fieldSet.GetByte(fields.ProductType);
            }
            // The protocol's bytes are signed: the status none (Empty, -1) comes as 0xFF.
            byte? exerciseStatus = fieldSet.GetNullableByte(fields.FieldOptionExerciseStatus);
            position.OptionExerciseStatus = exerciseStatus.HasValue
                ? (com.TalnoNor.Trading.cache.Positions.OptionExerciseStatus)(sbyte)exerciseStatus.Value
                : (com.TalnoNor.Trading.cache.Positions.OptionExerciseStatus?)null;
            // Unlike the exercise status, this byte is cast without going through sbyte, so 0xFF
            // maps to enum value 255.
            byte? corporateAction = fieldSet.GetNullableByte(fields.FieldCorpActionType);
            position.CorporateActionType = corporateAction.HasValue
                ? (com.TalnoNor.Trading.cache.Positions.CorporateActionType)corporateAction.Value
                : (com.TalnoNor.Trading.cache.Positions.CorporateActionType?)null;
            position.StartOfDayAmount = fieldSet.GetNullableDouble(fields.FieldUploadedAmount);
            // ModifiedAmount is read through the generic GetValueAs<double?> accessor rather than
            // GetNullableDouble, unlike the other amounts.
            position.ModifiedAmount = fieldSet.GetValueAs<double?>(fields.FieldModifiedAmount);
            messages.Add(position);
            App.Messages2.DetailMessage linked = Utils.BuildPositionReportMessage(position);
            if (linked != null) {
                messages.Add(linked);
            }
            return messages.ToArray();
        }
    }
    internal class SymbolDecoder : IMessageConverter {
        public SymbolDecoder ( ) {
        }
        /// <summary>
        /// Reads a name/value pair and handles three cases. If OwnerType is present, it sets the
        /// kind and a numeric index taken from Id. If only Id is present, it prefixes the value
        /// with it, so Id 42 and value "abc" give "42 abc". If neither is present, the pair is kept
        /// unchanged.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            App.Messages2.PropertyMessage symbol = new App.Messages2.PropertyMessage();
            ProtocolFields fields = ProtocolFields.Instance;
            symbol.name = fieldSet.GetString(fields.Name);
            symbol.value = fieldSet.GetString(fields.Value);
            if (fieldSet.HasField(fields.OwnerType)) {
                symbol.propertyKind = (App.Messages2.ErrorCodeB)fieldSet.GetInt(fields.OwnerType);
                // The long Id is truncated to int by the cast, so ids above int.MaxValue wrap
                // around.
                symbol.index = (int)fieldSet.GetLong(fields.Id);
            } else if (fieldSet.HasField(fields.Id)) {
                symbol.value = fieldSet.GetLong(fields.Id).ToString() + " " + symbol.value;
            }
            return new Message[] { symbol };
        }
    }
    internal class Quote1Decoder : IMessageConverter {
        private readonly IRouteDirectory routeDirectory;
        /// <summary>
        /// Nested dictionary from the provider, used only to build depth messages in ConvertFields;
        /// it stays null when no provider is given.
        /// </summary>
        private readonly Dictionary<string, Dictionary<int, int>> advancedTable;
        /// <summary>
        /// Last merged quote per route id, then per tradable id string; each call overwrites the
        /// entry, so later partial updates merge against the newest values.
        /// </summary>
        public Dictionary<int, Dictionary<string, Quote1Message>> quoteCache = new Dictionary<int, Dictionary<string, Quote1Message>>();
        internal Quote1Decoder ( IRouteDirectory parentDecoder , IAdvancedTableProvider advancedTableContainer ) {
            routeDirectory = parentDecoder;
            if (advancedTableContainer != null) {
                advancedTable = advancedTableContainer.GetAvancedTable();
            }
        }
        /// <summary>
        /// Reads bid, ask, sizes and venues. For any price or size that is missing it falls back to
        /// the cached quote for the same route and instrument, or to NaN if none is cached. It then
        /// stores the result back in the cache and returns it with an optional depth message.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            Quote1Message quote = new Quote1Message();
            ProtocolFields fields = ProtocolFields.Instance;
            quote.TradableId = fieldSet.GetLong(fields.TradableInstrumentId).ToString();
            int routeId = fieldSet.GetInt(fields.RouteId);
            quote.QuoteRouteId = routeId;
            double? bid = fieldSet.GetNullableDouble(fields.Bid);
            double? ask = fieldSet.GetNullableDouble(fields.Ask);
            // Sizes start from the volume fields and are overridden below by BidSize/AskSize when
            // those fields are present.
            double? bidSize = fieldSet.GetNullableDouble(fields.BidVolume);
            double? askSize = fieldSet.GetNullableDouble(fields.AskVolume);
            // Venue names are resolved only when the venue field is present; otherwise null here,
            // possibly filled from the cached quote below.
            string bidVenue = fieldSet.HasField(fields.FieldBidVenue) ? routeDirectory.GetRouteName(routeId, fieldSet.GetShort(fields.FieldBidVenue)) : null;
            string askVenue = fieldSet.HasField(fields.FieldAskVenue) ? routeDirectory.GetRouteName(routeId, fieldSet.GetShort(fields.FieldAskVenue)) : null;
            quote.cTime = fieldSet.GetDateTime(fields.Date);
            short? subId = fieldSet.GetNullableShort(fields.FieldSubId);
            // The short sub id widens to int; an absent field leaves QuoteUniqueID null.
            quote.QuoteUniqueID = subId.HasValue ? subId.Value : (int?)null;
            if (fieldSet.HasField(fields.BidSize)) {
                bidSize = fieldSet.GetDouble(fields.BidSize);
            }
            if (fieldSet.HasField(fields.AskSize)) {
                askSize = fieldSet.GetDouble(fields.AskSize);
            }
            Quote1Message previous = null;
            string tradableId = quote.TradableId;
            // The cache is consulted only when at least one price or size is missing. With all
            // four present, previous stays null, so absent venues also stay null instead of being
            // carried over.
            if (!bid.HasValue || !ask.HasValue || !bidSize.HasValue || !askSize.HasValue) {
                Dictionary<string, Quote1Message> routeQuotes;
                quoteCache.TryGetValue(routeId, out routeQuotes);
                if (routeQuotes != null) {
                    routeQuotes.TryGetValue(tradableId, out previous);
                }
            }
            // Example: route 3, instrument "100", only bid 1.5 arrives. Bid becomes 1.5, and ask
            // and sizes come from the cached quote. With nothing cached they become NaN.
            quote.Bid = bid.HasValue ? bid.Value : previous != null ? previous.Bid : double.NaN;
            quote.Ask = ask.HasValue ? ask.Value : previous != null ? previous.Ask : double.NaN;
            quote.BidSize = bidSize.HasValue ? bidSize.Value : previous != null ? previous.BidSize : double.NaN;
            quote.AskSize = askSize.HasValue ? askSize.Value : previous != null ? previous.AskSize : double.NaN;
            quote.BidVenue = bidVenue ?? previous?.BidVenue;
            quote.AskVenue = askVenue ?? previous?.AskVenue;
            // The cache holds the merged quote, not the raw update, so values filled from an
            // earlier quote keep propagating until a new value replaces them.
            if (quoteCache.ContainsKey(routeId)) {
                quoteCache[routeId][tradableId] = quote;
            } else {
                quoteCache[routeId] = new Dictionary<string, Quote1Message> { { tradableId, quote } };
            }
            // A depth message is built only when the table exists and has entries; otherwise the
            // second array element is null, so callers must expect a null entry.
            Quote2Message depthQuote = advancedTable != null && advancedTable.Count > 0 ? Quote2Message.GetQute2MessagesFromQuote1ByDenyTable(quote, advancedTable) : null;
            return new Message[] { quote, depthQuote };
        }
    }
    internal class Level2Decoder : IMessageConverter {
        /// <summary>
        /// Default update type used when the Type field is absent. It is also the only type for
        /// which an empty level list still yields a message.
        /// </summary>
        private const Level2Update FullUpdate = (Level2Update)1;
        private IRouteDirectory routeDirectory;
        private ProtocolFields fields;
        internal Level2Decoder ( IRouteDirectory parentDecoder ) {
            routeDirectory = parentDecoder;
            fields = ProtocolFields.Instance;
        }
        /// <summary>
        /// Turns every level group entry into a Quote2Message sharing the instrument, route and
        /// update type. The first level is returned as the head, with the remaining levels attached
        /// through Thail.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            string tradableId = fieldSet.GetLong(fields.TradableInstrumentId).ToString();
            int routeId = fieldSet.GetInt(fields.RouteId);
            Level2Update update = FullUpdate;
            if (fieldSet.HasField(fields.Type)) {
                update = (Level2Update)fieldSet.GetByte(fields.Type);
            }
            List<FieldSet> levels = fieldSet.GetGroups(7);
            Quote2Message[] quotes = new Quote2Message[levels.Count];
            // Tail has one slot fewer than the level count. Example: 3 levels give quotes[0..2]
            // and a tail holding levels 1 and 2 at tail[0] and tail[1].
            Quote2Message[] tail = new Quote2Message[levels.Count > 0 ? levels.Count - 1 : 0];
            for (int i = 0; i < levels.Count; i++) {
                Quote2Message quote = new Quote2Message();
                quote.TradableId = tradableId;
                quote.QuoteRouteId = routeId;
                FieldSet level = levels[i];
                quote.Side = level.GetByte(fields.Side);
                quote.MMID = level.GetString(fields.QuoteId);
                quote.Price = level.GetDouble(fields.Price);
                quote.MdOrderId = level.GetNullableInt(fields.FieldMdOrderId);
                quote.PreviousMdOrderId = level.GetNullableInt(fields.FieldPrevMdOrderId);
                short? sourceId = level.GetNullableShort(fields.SourceId);
                if (sourceId.HasValue) {
                    // A numeric source id wins over the textual Source field and is resolved to a
                    // name through the route directory for this route.
                    quote.Source = routeDirectory.GetRouteName(routeId, sourceId.Value);
                } else {
                    quote.Source = level.GetString(fields.Source);
                }
                quote.Size = level.GetDouble(fields.Volume);
                quote.NumberOfOrders = level.GetInt(fields.NumbersOfOrders);
                quote.cTime = level.GetDateTime(fields.Date);
                bool isClosed = level.GetBool(fields.IsClosed);
                // A level counts as closed when its size is exactly zero or its IsClosed flag is
                // set; both operands are already plain bools.
                quote.Closed = quote.Size == 0d | isClosed;
                if (level.HasField(fields.FieldQuoteType)) {
                    quote.QuoteType = (Leve2QuoteType)level.GetByte(fields.FieldQuoteType);
                }
                quotes[i] = quote;
                if (i != 0) {
                    tail[i - 1] = quote;
                }
                // Update is set after the quote is placed in the arrays; since they hold the same
                // object, the order does not matter.
                quote.Update = update;
            }
            if (quotes.Length != 0) {
                Quote2Message head = quotes[0];
                // Only the head is returned; the other levels reach consumers solely through its
                // Thail array.
                head.Thail = tail;
                return new Message[] { head };
            }
            // With no levels, a full update still produces a closed placeholder with Side -1 and
            // an empty Thail, while any other update type returns an empty array.
            if (update == FullUpdate) {
                Quote2Message empty = new Quote2Message();
                empty.TradableId = tradableId;
                empty.QuoteRouteId = routeId;
                empty.Side = -1;
                empty.Closed = true;
                empty.Thail = quotes;
                empty.Update = FullUpdate;
                return new Message[] { empty };
            }
            return new Message[0];
        }
    }
    internal class Quote2Decoder : IMessageConverter {
        private IRouteDirectory routeDirectory;
        private ProtocolFields fields;
        internal Quote2Decoder ( IRouteDirectory parentDecoder ) {
            routeDirectory = parentDecoder;
            fields = ProtocolFields.Instance;
        }
        /// <summary>
        /// Decodes a single depth quote from flat fields, without a level group.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            Quote2Message quote = new Quote2Message();
            quote.MdOrderId = fieldSet.GetNullableInt(fields.FieldMdOrderId);
            quote.PreviousMdOrderId = fieldSet.GetNullableInt(fields.FieldPrevMdOrderId);
            quote.TradableId = fieldSet.GetLong(fields.TradableInstrumentId).ToString();
            quote.QuoteRouteId = fieldSet.GetInt(fields.RouteId);
            quote.Price = fieldSet.GetDouble(fields.Price);
            quote.Side = fieldSet.GetByte(fields.Side);
            quote.Size = fieldSet.GetDouble(fields.Volume);
            quote.NumberOfOrders = fieldSet.GetInt(fields.NumbersOfOrders);
            short? sourceId = fieldSet.GetNullableShort(fields.SourceId);
            // A numeric source id is resolved through the route directory; otherwise the textual
            // Source field is used.
            if (sourceId.HasValue) {
                quote.Source = routeDirectory.GetRouteName(quote.QuoteRouteId, sourceId.Value);
            } else {
                quote.Source = fieldSet.GetString(fields.Source);
            }
            quote.cTime = fieldSet.GetDateTime(fields.Date);
            quote.MMID = fieldSet.GetString(fields.QuoteId);
            // The quote is marked closed only when Volume, Price and Date are all absent, so an
            // update carrying just one of them stays open.
            quote.Closed = !fieldSet.HasField(fields.Volume) && !fieldSet.HasField(fields.Price) && !fieldSet.HasField(fields.Date);
            if (fieldSet.HasField(fields.FieldQuoteType)) {
                quote.QuoteType = (Leve2QuoteType)fieldSet.GetByte(fields.FieldQuoteType);
            }
            return new Message[] { quote };
        }
    }
    internal class Quote3Decoder : IMessageConverter {
        private const int UnknownAggressor = -1;
        private readonly IRouteDirectory routeDirectory;
        internal Quote3Decoder ( IRouteDirectory parentDecoder ) {
            routeDirectory = parentDecoder;
        }
        /// <summary>
        /// Decodes a trade. The aggressor flag defaults to -1 when Type is absent, and size comes
        /// from Volume or else from the integer Size field. The trade gets buyer and seller names,
        /// or a single exchange name, depending on which source fields are present.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            Quote3Message trade = new Quote3Message();
            // unchecked is required because -1 is cast to the aggressor enum; this value is
            // overwritten a few lines below in every path.
            trade.LType = unchecked((Quote3Message.AgressorFlagType)UnknownAggressor);
            ProtocolFields fields = ProtocolFields.Instance;
            trade.TradableId = fieldSet.GetLong(fields.TradableInstrumentId).ToString();
            int routeId = fieldSet.GetInt(fields.RouteId);
            trade.QuoteRouteId = routeId;
            trade.Price = fieldSet.GetDouble(fields.Price);
            trade.Size = fieldSet.HasField(fields.Volume) ? fieldSet.GetDouble(fields.Volume) : fieldSet.GetLong(fields.Size);
            int aggressor = fieldSet.HasField(fields.Type) ? fieldSet.GetByte(fields.Type) : UnknownAggressor;
            trade.LType = (Quote3Message.AgressorFlagType)aggressor;
            trade.cTime = fieldSet.GetDateTime(fields.Date);
            short? subId = fieldSet.GetNullableShort(fields.FieldSubId);
            trade.QuoteUniqueID = subId.HasValue ? subId.Value : (int?)null;
            int? buyerSellerId = fieldSet.GetNullableInt(fields.SourceBuyerSellerId);
            // Priority order: packed buyer/seller id, then numeric venue, then textual Exchange.
            // In the first case Exchange is never set.
            if (buyerSellerId.HasValue) {
                // The buyer name is resolved from the packed id's High16 part and the seller name
                // from its Low16 part, both against this trade's route.
                Charting3.PackedFieldId brokers = new Charting3.PackedFieldId(buyerSellerId.Value);
                trade.Brokers = brokers;
                trade.BuyerSource = routeDirectory.GetRouteName(routeId, brokers.High16);
                trade.SellerSource = routeDirectory.GetRouteName(routeId, brokers.Low16);
            } else if (fieldSet.HasField(fields.FieldVenue)) {
                trade.Exchange = routeDirectory.GetRouteName(routeId, fieldSet.GetShort(fields.FieldVenue));
            } else {
                // Exchange ends up null when none of the three source fields is present.
                trade.Exchange = fieldSet.HasField(fields.Exchange) ? fieldSet.GetString(fields.Exchange) : null;
            }
            trade.OpenInterest = fieldSet.GetNullableLong(fields.OpenInterest);
            return new Message[] { trade };
        }
    }
    internal class ObjectWrapperDecoderA : IMessageConverter {
        public ObjectWrapperDecoderA ( ) {
        }
        /// <summary>
        /// Wraps the entire field set in a SessionTokenRequest, which reads its own fields from it.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            SessionTokenRequest request = new SessionTokenRequest(fieldSet);
            return new Message[] { request };
        }
    }
    internal class ObjectWrapperDecoderB : IMessageConverter {
        public ObjectWrapperDecoderB ( ) {
        }
        /// <summary>
        /// Wraps the entire field set in an OrderCommentRequest, which reads its own fields from
        /// it.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            OrderCommentRequest request = new OrderCommentRequest(fieldSet);
            return new Message[] { request };
        }
    }
    internal class ObjectWrapperDecoderC : IMessageConverter {
        public ObjectWrapperDecoderC ( ) {
        }
        /// <summary>
        /// Wraps the entire field set in an OrderCommentUpdate, which reads its own fields from it.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            OrderCommentUpdate update = new OrderCommentUpdate(fieldSet);
            return new Message[] { update };
        }
    }
    internal class NestedListDecoder2 : IMessageConverter {
        public NestedListDecoder2 ( ) {
        }
        /// <summary>
        /// Builds one ReportGroupResponseMessage with a ReportGroup per node group entry, holding
        /// column definitions from the node's child entries and notes from its items.
        /// </summary>
        public Message[] ConvertFields ( FieldSet fieldSet ) {
            App.Alerts.ReportGroupResponseMessage message = new App.Alerts.ReportGroupResponseMessage();
            ProtocolFields fields = ProtocolFields.Instance;
            // IsComplete is assigned only when the end marker is present; otherwise it keeps the
            // message's default.
            if (fieldSet.HasField(fields.ResponceEnd)) {
                message.IsComplete = fieldSet.GetBool(fields.ResponceEnd);
            }
            foreach (NodeFields item in fieldSet.GetGroups<NodeFields>(75)) {
                App.Alerts.ReportGroup node = new App.Alerts.ReportGroup();
                node.Name = item.Label;
                // Both list projections use null-conditional access, so a node without a child,
                // entries or items gets a null list rather than an empty one.
                node.Lines = item.Child?.Entries?.Select(x => new App.Alerts.ColumnDefinition(x.StatusCode, x.Name)).ToList();
                node.Notes = item.Items?.Select(x => new App.Alerts.ColumnNamesMessage(x.GetValues())).ToList();
                message.Groups.Add(node);
            }
            return new Message[] { message };
        }
    }
}
