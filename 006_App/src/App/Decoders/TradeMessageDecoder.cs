namespace App.Decoders
{
    using System;
    using System.Text;
    using Gateway;
    using TalnoNor.Messages;
    using FieldModel;


    /// <summary>
    /// Builds one trade message per field set, with ids turned into decimal strings.
    /// </summary>
    internal class TradeMessageDecoder : IMessageConverter
    {
        private IRouteDirectory parent;

        internal TradeMessageDecoder(IRouteDirectory parentDecoder)
        {
            parent = parentDecoder;
        }

        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            com.TalnoNor.Trading.message.TradeMessage o = new com.TalnoNor.Trading.message.TradeMessage();
            o.OpenCrossPrise = fieldSet.GetDouble(c.CrossPrice);
            // A zero or absent cross price becomes divisor 1, so rebates and PnL pass through
            // unscaled instead of dividing by zero; e.g. cross 0.5 turns a PnL of 20 into 40.
            double p = o.OpenCrossPrise != 0 ? o.OpenCrossPrise : 1;
            o.TradeId = fieldSet.GetLong(c.TradeId).ToString();
            o.OrderId = fieldSet.GetLong(c.OrderId).ToString();
            o.TradableId = fieldSet.GetLong(c.TradableInstrumentId).ToString();
            o.AccountId = fieldSet.GetInt(c.AccountId).ToString();
            o.Amount = fieldSet.GetDouble(c.Amount);
            o.Price = fieldSet.GetDouble(c.Price);
            o.Comission = fieldSet.GetDouble(c.Commision);
            // Rebates and PnL are divided by the cross price, while commission, price and amount
            // are kept as received.
            o.Rebates = fieldSet.GetDouble(c.Rebates) / p;
            o.PnL = fieldSet.GetDouble(c.Pnl) / p;
            o.Time = fieldSet.GetDateTime(c.Date);
            o.ExtId = fieldSet.GetString(c.ExtId);
            // Buy maps to 10000 and sell to 10001; other code comparing BuySell must use these
            // same two codes.
            o.BuySell = fieldSet.GetBool(c.IsBuy) ? 10000 : 10001;
            o.RouteId = fieldSet.GetInt(c.RouteId);
            o.ExternalPrice = fieldSet.GetDouble(c.ExternalPrice);
            o.Exchange = fieldSet.GetString(c.Exchange);
            byte x = fieldSet.GetByte(c.OrderType);
            o.OrderType = OrderEntryMessage.ToOrderTypeCode(x);
            o.PositionID = fieldSet.GetLong(c.PositionId).ToString();
            o.LastPositionAmount = fieldSet.GetDouble(c.FilledAmount);
            o.PositionSide = (int)fieldSet.GetByte(c.Side);
            // A missing counter order id gives an empty string rather than the text of a zero id.
            o.CounterOrderID = fieldSet.HasField(c.CounterOrderId) ? fieldSet.GetLong(c.CounterOrderId).ToString() : "";
            o.ExternalOrderId = fieldSet.GetString(c.ExternalOrderId);
            o.ProductType = (com.TalnoNor.Trading.cache.ProductType)fieldSet.GetByte(c.ProductType);
            o.ExecutionVenue = fieldSet.GetStringOrNull(c.FieldExecutionVenue);
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    /// <summary>
    /// Builds session rules from two semicolon lists where each entry is a per-position switch.
    /// </summary>
    internal class SessionDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            Messages2.SessionMessage o = new Messages2.SessionMessage();
            o.Id = fieldSet.GetLong(c.Id);
            o.Name = fieldSet.GetString(c.Name);
            o.IsDecreaseOnlyPositionCount = fieldSet.GetBool(c.IsDecreaseOnlyPositionCount);
            // Flags are read by position: first entry update snapshot, second cancel open orders,
            // third liquidate open positions. Any entry other than "0" sets its flag, and missing
            // trailing entries leave their flags clear.
            string[] p = fieldSet.GetString(c.SessionAllowedOperations).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length != 0)
            {
                // An empty list leaves AllowedOperations at its default, so no operation is added.
                if (p[0] != "0")
                    o.AllowedOperations |= com.TalnoNor.Trading.cache.SessionOpeartions.UpdateSnapshot;
                if (p.Length > 1 && p[1] != "0")
                    o.AllowedOperations |= com.TalnoNor.Trading.cache.SessionOpeartions.CancelOpenOrders;
                if (p.Length > 2 && p[2] != "0")
                    o.AllowedOperations |= com.TalnoNor.Trading.cache.SessionOpeartions.LiquidateOpenPositions;
            }
            string[] x = fieldSet.GetString(c.SessionAllowedOrderTypes).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            // Index 0 is skipped; position y in the list is passed as the raw order type byte, so
            // "0;1;0;1" allows only the types for bytes 1 and 3.
            for (byte y = 1; y < x.Length; y++)
                if (x[y] != "0")
                    o.AllowedOrderTypes.Add(OrderEntryMessage.ToOrderTypeCode(y));
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    internal class AccountLoginDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            Messages2.LoginMessage c = new Messages2.LoginMessage();
            ProtocolFields o = ProtocolFields.Instance;
            c.SetTradeSessionId(fieldSet.GetInt(o.TradeSessionId));
            c.SetTradeSessionStatusId(fieldSet.GetInt(o.TradeSessionStatusId));
            c.SetExchangeSessionName(fieldSet.GetStringOrNull(o.ExchangeSessionName));
            return new com.TalnoNor.Trading.message.Message[] { c };
        }
    }

    internal class SimpleStatusDecoder3 : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            Messages2.SubscriptionStatusMessage o = new Messages2.SubscriptionStatusMessage();
            o.TradingSystemId = fieldSet.GetLong(c.TradingSystemId);
            o.SubscriptionStatus = fieldSet.GetByte(c.TradingStrategySubscriptionStatus);
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    internal class SingleIdDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            Messages2.SingleIdMessage o = new Messages2.SingleIdMessage();
            o.TradingSignalId = fieldSet.GetLong(c.TradingSignalId);
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    /// <summary>
    /// Builds a trading signal message in which optional fields stay null or NaN when absent.
    /// </summary>
    internal class ExecutionReportDecoder : IMessageConverter
    {
        private ClientContext context;

        internal ExecutionReportDecoder(IRouteDirectory parentDecoder)
        {
            // The cast throws if the directory passed in is not a ClientContext.
            context = (ClientContext)parentDecoder;
        }

        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            Messages2.ExecutionReportMessage o = new Messages2.ExecutionReportMessage();
            o.TradingSignalId = fieldSet.GetLong(c.TradingSignalId);
            o.TradingSystemId = fieldSet.GetLong(c.TradingSystemId);
            o.TradableId = fieldSet.GetLong(c.TradableInstrumentId).ToString();
            o.RouteId = fieldSet.GetInt(c.RouteId);
            o.OpenPrice = fieldSet.GetDouble(c.OpenPrice);
            // Absent stop loss and take profit prices become NaN, so a real price of zero stays
            // distinct from "not sent".
            o.SlPrice = fieldSet.HasField(c.SlPrice) ? fieldSet.GetDouble(c.SlPrice) : double.NaN;
            o.SlLimitPrice = fieldSet.HasField(c.SlLimitPrice) ? fieldSet.GetDouble(c.SlLimitPrice) : double.NaN;
            o.SlPriceType = fieldSet.GetByte(c.SlPriceType);
            o.TpPrice = fieldSet.HasField(c.TpPrice) ? fieldSet.GetDouble(c.TpPrice) : double.NaN;
            o.TpPriceType = fieldSet.GetByte(c.TpPriceType);
            o.SignalExpirationTime = fieldSet.GetDateTime(c.TradingSignalExpTime);
            o.ExpireAt = fieldSet.GetDateTime(c.ExpireAt);
            o.SignalTime = fieldSet.GetDateTime(c.TradingSignalTime);

            // Order type, side and validity are converted only when present; otherwise the message
            // keeps its own defaults.
            byte? u = fieldSet.GetNullableByte(c.OrderType);
            if (u != null)
                o.OrderType = OrderEntryMessage.ToOrderTypeCode((byte)u);

            byte? ad = fieldSet.GetNullableByte(c.OperationType);
            if (ad != null)
                o.Side = OrderEntryMessage.ToSideCode((byte)ad);

            byte? vf = fieldSet.GetNullableByte(c.Validity);
            if (vf != null)
                o.Validity = OrderEntryMessage.ToValidityCode((byte)vf);

            o.ScreenAddress = fieldSet.GetStringOrNull(c.TradingSignalScreenAddress);
            o.AttachmentAddress = fieldSet.GetStringOrNull(c.FieldTradingSignalAttachmentAddress);
            o.IsNotSeen = fieldSet.GetNullableBool(c.FieldIsTradingSignalNotSeen);
            o.Title = fieldSet.GetStringOrNull(c.TradingSignalTitle);
            o.Comment = fieldSet.GetStringOrNull(c.Comment);
            o.ProductType = fieldSet.GetNullableByte(c.ProductType);
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    internal class AccountUpdateDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            Messages2.AccountUpdateMessage o = new Messages2.AccountUpdateMessage();
            o.TradingSystemId = fieldSet.GetLong(c.TradingSystemId);
            o.Login = fieldSet.GetStringOrNull(c.Login);
            o.Name = fieldSet.GetStringOrNull(c.Name);
            o.CompanyName = fieldSet.GetStringOrNull(c.TradingSystemCompanyName);
            o.TradingSystemLogo = fieldSet.GetBytes(c.TradingSystemLogo);
            o.RiskDisclosure = fieldSet.GetStringOrNull(c.TradingSystemRiskDisclosure);
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    internal class TradableIdDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            Messages2.TradableIdMessage o = new Messages2.TradableIdMessage()
            {
                TradingSystemId = fieldSet.GetLong(c.TradingSystemId)
            };
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    internal class FlagDecoder2 : IMessageConverter
    {
        private IRouteDirectory parent;

        public FlagDecoder2(IRouteDirectory parentDecoder)
        {
            parent = parentDecoder;
        }

        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            TradingUnlockResponse c = new TradingUnlockResponse();
            ProtocolFields o = ProtocolFields.Instance;
            c.SetUnlock(fieldSet.GetBool(o.TradingUnlockMessageResponse));
            return new com.TalnoNor.Trading.message.Message[] { c };
        }
    }

    internal class UserInfoDecoder : IMessageConverter
    {
        private IRouteDirectory parent;

        internal UserInfoDecoder(IRouteDirectory parentDecoder)
        {
            parent = parentDecoder;
        }

        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            Messages2.UserInfoMessage o = new Messages2.UserInfoMessage();
            o.SetName(fieldSet.GetString(c.Name));
            o.SetGroupId(fieldSet.GetInt(c.GroupId));
            o.SetMasterId(fieldSet.GetLong(c.MasterId));
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    /// <summary>
    /// Builds one part of a long text document that may arrive over several messages.
    /// </summary>
    internal class ContractDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            Messages2.CompletableMessage o = new Messages2.CompletableMessage();
            // A single body field takes priority; otherwise the body is joined from the set's text
            // chunks.
            if (fieldSet.HasField(c.XmlBody))
                o.SetBody(fieldSet.GetString(c.XmlBody));
            else
                o.SetBody(TextChunk.JoinContent(fieldSet));
            // The completion flag is set only when the end marker is present, so a document sent
            // in several parts stays open until then.
            if (fieldSet.HasField(c.ResponceEnd))
                o.SetCompleted(fieldSet.GetBool(c.ResponceEnd));
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    /// <summary>
    /// Builds a price level message; the yield rate is read as a float.
    /// </summary>
    internal class PriceLevelDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            Messages2.PriceLevelMessage o = new Messages2.PriceLevelMessage()
            {
                InstrumentId = fieldSet.GetInt(c.InstrumentId),
                RouteId = fieldSet.GetInt(c.RouteId),
                YieldRate = fieldSet.GetFloat(c.YieldRateValue)
            };
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }
}
