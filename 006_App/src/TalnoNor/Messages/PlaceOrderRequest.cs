/*
 * Code-93 order request in which each setter writes one typed field. SendPlaceOrder copies an
 * incoming order message into it. It adds the price legs, product type and attachments only when
 * they are present, and it always sets time in force and expiry. It then stamps a request id and
 * hands both the request and the source message to the order cache. Operation type and time in
 * force go through OrderEntryMessage conversions before they are stored.
 */
using System;

using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages {
    class PlaceOrderRequest : TradeMessageBase {
        public PlaceOrderRequest() : this(new FieldSet()) {
        }

        public PlaceOrderRequest(FieldSet fieldSet) : base(fieldSet) {
            this.Code = 93;
        }

        public void SetStrategyId(long strategyId) {
            this.SetField((fieldIds.TradingSystemId), strategyId);
        }

        /// <summary>
        /// SetPrice writes the SlPrice field and SetStopPrice writes SlLimitPrice; the field ids,
        /// not the method names, decide where each value lands.
        /// </summary>
        public void SetPrice(double price) {
            this.SetField((fieldIds.SlPrice), price);
        }

        public void SetStopPrice(double price) {
            this.SetField((fieldIds.SlLimitPrice), price);
        }

        public void SetPriceType(byte priceType) {
            this.SetField((fieldIds.SlPriceType), priceType);
        }

        /// <summary>
        /// SetLimitPrice and SetLimitPriceType write the Tp price fields, which are separate from
        /// the Sl pair above.
        /// </summary>
        public void SetLimitPrice(double price) {
            this.SetField((fieldIds.TpPrice), price);
        }

        public void SetLimitPriceType(byte priceType) {
            this.SetField((fieldIds.TpPriceType), priceType);
        }

        public void SetTradableId(long tradableId) {
            this.SetField((fieldIds.TradableInstrumentId), tradableId);
        }

        public void SetRouteId(int routeId) {
            this.SetField((fieldIds.RouteId), routeId);
        }

        public void SetOpenPrice(double openPrice) {
            this.SetField((fieldIds.OpenPrice), openPrice);
        }

        public void SetLifeTime(int lifeTime) {
            this.SetField((fieldIds.FieldTradingSignalLifetime), lifeTime);
        }

        /// <summary>
        /// The int operation type is converted by OrderEntryMessage.ToSideByte, and only the
        /// converted value is stored.
        /// </summary>
        public void SetOperationType(int operationType) {
            var op = OrderEntryMessage.ToSideByte(operationType);
            this.SetField((fieldIds.OperationType), op);
        }

        /// <summary>
        /// Time in force goes through ToValidityByte in the same way and lands in the Validity
        /// field.
        /// </summary>
        public void SetTimeInForce(int tif) {
            var tifSet = OrderEntryMessage.ToValidityByte(tif);
            this.SetField((fieldIds.Validity), tifSet);
        }

        /// <summary>
        /// SetRawBytes writes the RawBytes field. SetByteArray and SetExtension below write the
        /// attachment bytes and attachment metadata fields instead.
        /// </summary>
        public void SetRawBytes(byte[] rawBytes) {
            this.SetField((fieldIds.RawBytes), rawBytes);
        }

        public void SetComment(string comment) {
            this.SetField((fieldIds.Comment), comment);
        }

        public void SetTitle(string title) {
            this.SetField((fieldIds.TradingSignalTitle), title);
        }

        public void SetOptionType(byte optionType) {
            this.SetField((fieldIds.OptionType), optionType);
        }

        public void SetDay(byte day) {
            this.SetField((fieldIds.ExpDay), day);
        }

        public void SetMonth(byte month) {
            this.SetField((fieldIds.ExpMonth), month);
        }

        public void SetYear(short year) {
            this.SetField((fieldIds.ExpYear), year);
        }

        public void SetStrikePrice(double strikePrice) {
            this.SetField((fieldIds.StrikePrice), strikePrice);
        }

        public void SetExpireAt(DateTime expireAt) {
            this.SetField((fieldIds.ExpireAt), expireAt);
        }

        public void SetByteArray(byte[] byteArray) {
            this.SetField((fieldIds.FieldRawBytesAttachment), byteArray);
        }

        public void SetExtension(string extension) {
            this.SetField((fieldIds.FieldAttachmentMetadata), extension);
        }

        public void SetProductType(byte productType) {
            this.SetField((fieldIds.ProductType), productType);
        }

        public static void SendPlaceOrder(MessageProcessor2 processor, Messages3.__n5f7fee60e85938f879836d47 message) {
            var req = new PlaceOrderRequest();
            req.SetStrategyId(message.__n719a50eb4c241c362b54429a());
            req.SetOpenPrice(message.__n56df86d31434c1f4709dde24());

            req.SetComment(message.__nd6e24b6e4414bfe23c1e7fa1());
            req.SetTitle(message.__nf2152224f134ff597bdf101e());

            // The tradable id is parsed to long and made non-negative with Math.Abs, so -42
            // becomes 42; long.MinValue makes Math.Abs throw OverflowException.
            req.SetTradableId(Math.Abs(Convert.ToInt64(message.__n27860f58c29b16bc5eb9c328())));
            req.SetRouteId(message.__n33d8cf3bfe3681804e7098f3());

            req.SetOperationType(message.__n593b1f2c636fb7f506cdc408());
            req.SetLifeTime(message.__n7a89ba19cb255fd3152deac6());

            // The price block is read once. The first leg needs it to be non-null with a non-NaN
            // primary price, and its stop value is set only when that value is not NaN either.
            var pr = message.__n9a36b8c1288590c4c6926a6c();
            if(pr != null && !Double.IsNaN(pr.__nb2c0209b9c0481c8557f950c)) {
                req.SetPrice(pr.__nb2c0209b9c0481c8557f950c);
                req.SetPriceType((byte)pr.__nef318569591b6548d1d2851f);
                if(!Double.IsNaN(pr.__n14a57fdee9f12f51009e4140))
                    req.SetStopPrice(pr.__n14a57fdee9f12f51009e4140);
            }

            // The second leg is checked on its own, so a request can carry only the limit pair,
            // only the first pair, both pairs or neither.
            if(pr != null && !Double.IsNaN(pr.__n364f41e5eb8081af66f2fa22)) {
                req.SetLimitPrice(pr.__n364f41e5eb8081af66f2fa22);
                req.SetLimitPriceType((byte)pr.__n6da385b3fd1b91471265add7);
            }

            // Product type and raw bytes are optional and are set only when the message returns a
            // value.
            if(message.__n912091ad95046f35ed079402() != null)
                req.SetProductType((byte)message.__n912091ad95046f35ed079402().Value);

            if(message.__n4e2e3568a0d62296f6b9754c() != null)
                req.SetRawBytes(message.__n4e2e3568a0d62296f6b9754c());

            // Attachment bytes and extension are written together only when both are present, so
            // one without the other is dropped.
            if(message.__n45419a30b853823a21dc3ed2() != null &&
               message.__nbc6ab49c2e177785ce59af07() != null) {
                req.SetByteArray(message.__n45419a30b853823a21dc3ed2());
                req.SetExtension(message.__nbc6ab49c2e177785ce59af07());
            }

            // Time in force and expiry are always written, whatever the message holds.
            req.SetTimeInForce(message.__n1687ad9f4d82a91430f32805());
            req.SetExpireAt(message.__n72d0ef792bd76437db2c5d4a());

            var seq = req.ReadRequestId();
            req.SetField(processor.Session.FieldIds.RequestId, (int)seq);

            // Here the order cache's SendAndGetSingle, typed for ExecutionReportMessage, is the
            // only dispatch call; SendRequest is not called directly.
            processor.OrderCache.SendAndGetSingle<Messages2.ExecutionReportMessage>(req, message);
        }
    }
}
