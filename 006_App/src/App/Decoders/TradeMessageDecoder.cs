/*
 * Each class converts one decoded FieldSet into a message object, reading named fields through the
 * shared ProtocolFields.Instance descriptor and copying them onto a new message. Every
 * ConvertFields call returns that one message wrapped in a single-element array and keeps no state
 * between calls. Optional fields are handled in three ways: a HasField check before reading, a
 * nullable getter, or GetStringOrNull. Byte codes for order type, side and validity are turned
 * into message codes by the static OrderEntryMessage helpers. Some decoders take an
 * IRouteDirectory in their constructor, and ExecutionReportDecoder requires it to be a
 * ClientContext.
 */
namespace App.Decoders
{
    using System;
    using System.Text;
    using Gateway;
    using TalnoNor.Messages;
    using FieldModel;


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
            // Rebates and PnL are divided by the cross price, so a zero price falls back to a
            // divisor of 1 and leaves them unscaled. For example, with a cross price of 2.0 and
            // rebates of 10, Rebates is 5; with a cross price of 0, Rebates stays 10.
            double p = o.OpenCrossPrise != 0 ? o.OpenCrossPrise : 1;
            // Numeric ids are stored as strings. AccountId is read as an int, while the other ids
            // are read as longs.
            o.TradeId = fieldSet.GetLong(c.TradeId).ToString();
            o.OrderId = fieldSet.GetLong(c.OrderId).ToString();
            o.TradableId = fieldSet.GetLong(c.TradableInstrumentId).ToString();
            o.AccountId = fieldSet.GetInt(c.AccountId).ToString();
            o.Amount = fieldSet.GetDouble(c.Amount);
            o.Price = fieldSet.GetDouble(c.Price);
            o.Comission = fieldSet.GetDouble(c.Commision);
            o.Rebates = fieldSet.GetDouble(c.Rebates) / p;
            o.PnL = fieldSet.GetDouble(c.Pnl) / p;
            o.Time = fieldSet.GetDateTime(c.Date);
            o.ExtId = fieldSet.GetString(c.ExtId);
            // The buy flag becomes a numeric code: true gives 10000 and false gives 10001.
            o.BuySell = fieldSet.GetBool(c.IsBuy) ? 10000 : 10001;
            o.RouteId = fieldSet.GetInt(c.RouteId);
            o.ExternalPrice = fieldSet.GetDouble(c.ExternalPrice);
            o.Exchange = fieldSet.GetString(c.Exchange);
            byte x = fieldSet.GetByte(c.OrderType);
            o.OrderType = OrderEntryMessage.ToOrderTypeCode(x);
            o.PositionID = fieldSet.GetLong(c.PositionId).ToString();
            o.LastPositionAmount = fieldSet.GetDouble(c.FilledAmount);
            o.PositionSide = (int)fieldSet.GetByte(c.Side);
            // A missing counter order id becomes an empty string, so CounterOrderID is never left
            // unset.
            o.CounterOrderID = fieldSet.HasField(c.CounterOrderId) ? fieldSet.GetLong(c.CounterOrderId).ToString() : "";
            o.ExternalOrderId = fieldSet.GetString(c.ExternalOrderId);
            // The byte is cast straight to the enum with no range check, so a byte that matches no
            // named member is still stored.
            o.ProductType = (com.TalnoNor.Trading.cache.ProductType)fieldSet.GetByte(c.ProductType);
            o.ExecutionVenue = fieldSet.GetStringOrNull(c.FieldExecutionVenue);
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    internal class SessionDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            App.Alerts.SessionOperationsMessage o = new App.Alerts.SessionOperationsMessage();
            o.RequestId = fieldSet.GetLong(c.Id);
            o.SessionName = fieldSet.GetString(c.Name);
            o.IsConfirmed = fieldSet.GetBool(c.IsDecreaseOnlyPositionCount);
            // Allowed operations arrive as a semicolon-separated list, where position 0 sets Open,
            // position 1 sets Modify and position 2 sets Cancel. Any entry other than exactly "0"
            // sets its flag, and entries after the third are ignored. For example, "1;0;1" gives
            // Open and Cancel. RemoveEmptyEntries drops empty slots, which shifts later entries
            // left, so ";1" sets Open.
            string[] p = fieldSet.GetString(c.SessionAllowedOperations).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            if (p.Length != 0)
            {
                if (p[0] != "0")
                    o.Operations |= com.TalnoNor.Trading.cache.SessionOpeartions.Open;
                if (p.Length > 1 && p[1] != "0")
                    o.Operations |= com.TalnoNor.Trading.cache.SessionOpeartions.Modify;
                if (p.Length > 2 && p[2] != "0")
                    o.Operations |= com.TalnoNor.Trading.cache.SessionOpeartions.Cancel;
            }
            // Each position in this list is itself the order type byte, and the loop starts at 1,
            // so position 0 is skipped. For example, "0;1;0;1" adds the codes for bytes 1 and 3.
            // SessionIds is only appended to, so it keeps whatever it already held.
            string[] x = fieldSet.GetString(c.SessionAllowedOrderTypes).Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            for (byte y = 1; y < x.Length; y++)
                if (x[y] != "0")
                    o.SessionIds.Add(OrderEntryMessage.ToOrderTypeCode(y));
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    internal class AccountLoginDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            App.Alerts.ScopeMessage c = new App.Alerts.ScopeMessage();
            ProtocolFields o = ProtocolFields.Instance;
            // Session id and status are copied as integers, and the exchange session name is null
            // when the field is absent.
            c.ScopeId = fieldSet.GetInt(o.TradeSessionId);
            c.ScopeLevel = fieldSet.GetInt(o.TradeSessionStatusId);
            c.ScopeName = fieldSet.GetStringOrNull(o.ExchangeSessionName);
            return new com.TalnoNor.Trading.message.Message[] { c };
        }
    }

    internal class SimpleStatusDecoder3 : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            App.Alerts.AccountStatusMessage o = new App.Alerts.AccountStatusMessage();
            // The account id comes from the TradingSystemId field as a long, and the status byte
            // is copied with no conversion.
            o.AccountId = fieldSet.GetLong(c.TradingSystemId);
            o.Status = fieldSet.GetByte(c.TradingStrategySubscriptionStatus);
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    internal class SingleIdDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            App.Alerts.PingMessage o = new App.Alerts.PingMessage();
            // Only the TradingSignalId field is read, and it is stored in session.
            o.session = fieldSet.GetLong(c.TradingSignalId);
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    internal class ExecutionReportDecoder : IMessageConverter
    {
        private ClientContext context;

        internal ExecutionReportDecoder(IRouteDirectory parentDecoder)
        {
            // The cast throws InvalidCastException when the directory passed in is not a
            // ClientContext.
            context = (ClientContext)parentDecoder;
        }

        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            App.Alerts.OrderDetailsMessage o = new App.Alerts.OrderDetailsMessage();
            o.accountId = fieldSet.GetLong(c.TradingSignalId);
            o.session = fieldSet.GetLong(c.TradingSystemId);
            o.number = fieldSet.GetLong(c.TradableInstrumentId).ToString();
            o.type = fieldSet.GetInt(c.RouteId);
            o.Price = fieldSet.GetDouble(c.OpenPrice);
            // NaN marks the three optional prices as absent. Because NaN never equals itself,
            // consumers must test these with double.IsNaN rather than with ==.
            o.StopPrice = fieldSet.HasField(c.SlPrice) ? fieldSet.GetDouble(c.SlPrice) : double.NaN;
            o.Filled = fieldSet.HasField(c.SlLimitPrice) ? fieldSet.GetDouble(c.SlLimitPrice) : double.NaN;
            o.accountantMode = fieldSet.GetByte(c.SlPriceType);
            o.AveragePrice = fieldSet.HasField(c.TpPrice) ? fieldSet.GetDouble(c.TpPrice) : double.NaN;
            o.OrderState = fieldSet.GetByte(c.TpPriceType);
            o.CreatedAt = fieldSet.GetDateTime(c.TradingSignalExpTime);
            o.UpdatedAt = fieldSet.GetDateTime(c.ExpireAt);
            o.Closed = fieldSet.GetDateTime(c.TradingSignalTime);

            // The three code conversions run only when their byte is present. When a byte is
            // missing, its target property keeps its default value.
            byte? u = fieldSet.GetNullableByte(c.OrderType);
            if (u != null)
                o.internalAccountRank = OrderEntryMessage.ToOrderTypeCode((byte)u);

            byte? ad = fieldSet.GetNullableByte(c.OperationType);
            if (ad != null)
                o.maxTicketRank = OrderEntryMessage.ToSideCode((byte)ad);

            byte? vf = fieldSet.GetNullableByte(c.Validity);
            if (vf != null)
                o.FormatVersion = OrderEntryMessage.ToValidityCode((byte)vf);

            o.currency = fieldSet.GetStringOrNull(c.TradingSignalScreenAddress);
            o.custom_currency = fieldSet.GetStringOrNull(c.FieldTradingSignalAttachmentAddress);
            // The nullable read keeps a missing flag distinct from false.
            o.startMargin = fieldSet.GetNullableBool(c.FieldIsTradingSignalNotSeen);
            o.disclaimer_text = fieldSet.GetStringOrNull(c.TradingSignalTitle);
            o.time_zone = fieldSet.GetStringOrNull(c.Comment);
            // ProductType is stored as a raw nullable byte, without the enum cast that
            // TradeMessageDecoder uses.
            o.ValidityType = fieldSet.GetNullableByte(c.ProductType);
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    internal class AccountUpdateDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            App.Alerts.ReportMessage o = new App.Alerts.ReportMessage();
            o.session = fieldSet.GetLong(c.TradingSystemId);
            o.Title = fieldSet.GetStringOrNull(c.Login);
            o.domain = fieldSet.GetStringOrNull(c.Name);
            o.name = fieldSet.GetStringOrNull(c.TradingSystemCompanyName);
            // The RawBytes field is stored exactly as GetBytes returns it. The string fields
            // around it are null when absent.
            o.last_cert_md5 = fieldSet.GetBytes(c.RawBytes);
            o.alt_name = fieldSet.GetStringOrNull(c.TradingSystemRiskDisclosure);
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    internal class TradableIdDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            // Only the TradingSystemId field is carried, and it is stored in session.
            App.Alerts.SessionCloseMessage o = new App.Alerts.SessionCloseMessage()
            {
                session = fieldSet.GetLong(c.TradingSystemId)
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
            // The decoded boolean is passed through SetUnlock rather than assigned to a property.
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
            App.Alerts.GroupMessage o = new App.Alerts.GroupMessage();
            // Name is read with GetString rather than the null-tolerant GetStringOrNull that other
            // decoders use for optional text.
            o.GroupName = fieldSet.GetString(c.Name);
            o.GroupId = fieldSet.GetInt(c.GroupId);
            o.SuperGroupId = fieldSet.GetLong(c.MasterId);
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    internal class ContractDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            App.Alerts.TextFlagMessage o = new App.Alerts.TextFlagMessage();
            // A whole XmlBody field takes priority. Without one, the text is assembled from the
            // set's chunk fields by TextChunk.JoinContent.
            if (fieldSet.HasField(c.XmlBody))
                o.Text = fieldSet.GetString(c.XmlBody);
            else
                o.Text = TextChunk.JoinContent(fieldSet);
            // IsEnabled is assigned only when the end marker field is present; otherwise it keeps
            // the message's default.
            if (fieldSet.HasField(c.ResponceEnd))
                o.IsEnabled = fieldSet.GetBool(c.ResponceEnd);
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }

    internal class PriceLevelDecoder : IMessageConverter
    {
        public com.TalnoNor.Trading.message.Message[] ConvertFields(FieldSet fieldSet)
        {
            ProtocolFields c = ProtocolFields.Instance;
            // Three fields are copied with no conversion: the instrument id becomes
            // SettlementDays, the route id becomes Frequency, and the yield is read as a float.
            App.Alerts.YtmMessage o = new App.Alerts.YtmMessage()
            {
                SettlementDays = fieldSet.GetInt(c.InstrumentId),
                Frequency = fieldSet.GetInt(c.RouteId),
                YieldToMaturity = fieldSet.GetFloat(c.YieldRateValue)
            };
            return new com.TalnoNor.Trading.message.Message[] { o };
        }
    }
}
