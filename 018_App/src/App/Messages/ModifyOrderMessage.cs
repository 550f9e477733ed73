/*
 * Order message for changing an order already placed. One constructor leaves all fields unset, and
 * the other fills the base order fields from a ModifyOrderData and keeps that data in ModifyData.
 */
using System;
using Charting;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using OrderTypes;

namespace App.Messages
{
    public class ModifyOrderMessage : OrderMessageBase
    {
        public double? NewPrice;
        public ModifyOrderData ModifyData;
        /// <summary>
        /// The quantity shown to the market (the whole quantity when the order shows all of it).
        /// </summary>
        public double? DisclosedQuantity;

        public ModifyOrderMessage()
        {
        }

        /// <summary>
        /// Needs modifyOrderData, its Position and Position.Instrument to be non-null, or a
        /// NullReferenceException is thrown partway through, leaving the fields set so far in
        /// place. Contract and Instrument both come from Position.Instrument, and Comment holds the
        /// position id. NewPrice, DisclosedQuantity, Quantity and Side stay null.
        /// </summary>
        public ModifyOrderMessage(ModifyOrderData modifyOrderData)
        {
            this.ModifyData = modifyOrderData;
            this.Priority = new int?(modifyOrderData.Priority);
            this.Notes = modifyOrderData.Notes;
            this.ExchangeOrderId = modifyOrderData.ExchangeOrderId;
            this.ValidFrom = new DateTime?(modifyOrderData.ValidFrom);
            this.Comment = modifyOrderData.Position.PositionId;
            this.Contract = modifyOrderData.Position.Instrument;
            this.Account = modifyOrderData.Position.Account;
            this.Instrument = modifyOrderData.Position.Instrument.InstrumentDescription;
            ModifyOrderMessage instanceThis = this;
            ProtectiveOrder clearingInstrument = modifyOrderData.Position as ProtectiveOrder;
            // True only when Position is a ProtectiveOrder whose IsProtective is set. Any other
            // position type gives false, never null.
            instanceThis.IsClosing = new bool?(clearingInstrument != null && clearingInstrument.IsProtective);
            this.StopPrice = new double?(modifyOrderData.StopPrice);
            this.Price = new double?(modifyOrderData.Price);
            this.DisplayQuantity = new int?(modifyOrderData.Position.Operation);
            this.LimitPrice = new double?(modifyOrderData.LimitPrice);
            this.ExecutionStyle = modifyOrderData.ExecutionStyle;
            this.TimeInForce = new int?(modifyOrderData.TimeInForce);
            this.ProductType = new ProductType?(modifyOrderData.ProductType);
            this.Trigger = modifyOrderData.Trigger;
        }
    }
}
