/*
 * Typed wrappers over a FieldSet for trading messages, each built on TradeMessageBase and tagged
 * with a numeric Code in its constructor. Callers fill or read an OrderRequest2 through getter and
 * setter pairs that store values under FieldTags keys. Side, order type and validity are stored as
 * bytes and translated to and from int codes by OrderEntryMessage. The getters unbox stored values
 * directly, so each field must hold exactly the type its getter casts to.
 * SecurityDataExtendedResponse reuses SecurityDataResponse's symbol lookup and relies on
 * constructor order to replace the inherited Code.
 */
using System;
using System.Collections.Generic;
using FieldModel;
using App.Messaging;
using com.TalnoNor.Trading.cache;
using ReferenceModels;
using LorbeVik.Cache.Instruments;
using Messages2;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace TalnoNor.Messages
{

    internal class OrderRequest2 : TradeMessageBase
    {
        /// <summary>
        /// Chains to the FieldSet constructor with an empty set, so a new request starts with no
        /// fields and still gets its Code.
        /// </summary>
        public OrderRequest2()
            : this(new FieldSet())
        {
        }

        public OrderRequest2(FieldSet fieldSet)
            : base(fieldSet)
        {
            // Runs after the base constructor, so every OrderRequest2, including one wrapping a
            // received FieldSet, reports Code 47.
            this.Code = 47;
        }

        public long GetOrderId()
        {
            // Unboxing needs an exact type match: a boxed int stored under OrderId would make this
            // cast throw rather than widen to long.
            return (long)GetField(FieldTags.OrderId);
        }

        public void SetOrderId(long orderId)
        {
            SetField(FieldTags.OrderId, orderId);
        }

        public string GetComment()
        {
            return (string)GetField(FieldTags.Comment);
        }

        public void SetComment(string comment)
        {
            SetField(FieldTags.Comment, comment);
        }

        public int GetSide()
        {
            // The byte read here is the form written by SetSide through ToSideByte, so a value set
            // with SetSide is converted back through ToSideCode when read.
            return OrderEntryMessage.ToSideCode((byte)GetField(FieldTags.Side));
        }

        public void SetSide(int type)
        {
            byte code = OrderEntryMessage.ToSideByte(type);
            // Stores the translated byte, not the caller's int, which is why GetSide must decode
            // it again.
            SetField(FieldTags.Side, code);
        }

        public int GetOrderType()
        {
            return OrderEntryMessage.ToOrderTypeCode((byte)GetField(FieldTags.OrderType));
        }

        public void SetOrderType(int type)
        {
            byte code = OrderEntryMessage.ToOrderTypeByte(type);
            SetField(FieldTags.OrderType, code);
        }

        public void SetLimitPrice(double price)
        {
            SetField(FieldTags.Price, price);
        }

        public double GetStopPrice()
        {
            return (double)GetField(FieldTags.StopPrice);
        }

        public void SetStopPrice(double price)
        {
            SetField(FieldTags.StopPrice, price);
        }

        public void SetExpireTime(System.DateTime time)
        {
            // Stores the DateTime as given, so any time-zone handling is left to the caller.
            SetField(FieldTags.ExpireAt, time);
        }

        public double GetAmount()
        {
            return (double)GetField(FieldTags.Amount);
        }

        public void SetAmount(double amount)
        {
            SetField(FieldTags.Amount, amount);
        }

        public double GetDisclosedQty()
        {
            return (double)GetField(FieldTags.DisclosedQuantity);
        }

        public void SetDisclosedQty(double disclosedQty)
        {
            SetField(FieldTags.DisclosedQuantity, disclosedQty);
        }

        public int GetValidity()
        {
            return OrderEntryMessage.ToValidityCode((byte)GetField(FieldTags.Validity));
        }

        public void SetValidity(int validity)
        {
            byte code = OrderEntryMessage.ToValidityByte(validity);
            SetField(FieldTags.Validity, code);
        }

        public int GetOnBehalfId()
        {
            // Like the other int getters, this requires the field to have been stored as a boxed
            // int, as SetOnBehalfId does.
            return (int)GetField(FieldTags.OnBehalfUserId);
        }

        public void SetOnBehalfId(int onBehalfId)
        {
            SetField(FieldTags.OnBehalfUserId, onBehalfId);
        }

        public long GetId()
        {
            return (long)GetField(FieldTags.Id);
        }

        public void SetId(long id)
        {
            SetField(FieldTags.Id, id);
        }

        public int GetPortfolioId()
        {
            return (int)GetField(FieldTags.FieldPortfolioSystemId);
        }

        public void SetPortfolioId(int id)
        {
            SetField(FieldTags.FieldPortfolioSystemId, id);
        }

        public int GetAccountId()
        {
            return (int)GetField(FieldTags.AccountId);
        }

        public void SetAccountId(int id)
        {
            SetField(FieldTags.AccountId, id);
        }

        public int GetInstrumentId()
        {
            return (int)GetField(FieldTags.InstrumentId);
        }

        public void SetInstrumentId(int id)
        {
            SetField(FieldTags.InstrumentId, id);
        }

        public ProductType GetProductType()
        {
            return (ProductType)GetField(FieldTags.ProductType);
        }

        public void SetProductType(ProductType type)
        {
            // The enum is narrowed to a byte before storage; GetProductType unboxes that stored
            // byte straight to ProductType.
            SetField(FieldTags.ProductType, (byte)type);
        }

        public void SetUserId(long userId)
        {
            SetField(FieldTags.UserId, userId);
        }

        public void SetReceivedBy(int receivedBy)
        {
            SetField(FieldTags.OrderReceivedBy, receivedBy);
        }
    }

    internal partial class SecurityDataResponse : TradeMessageBase
    {
        public SecurityDataResponse()
            : this(new FieldSet())
        {
        }

        public SecurityDataResponse(FieldSet fieldSet)
            : base(fieldSet)
        {
            // Subclasses may overwrite this value after this constructor returns, as
            // SecurityDataExtendedResponse does.
            this.Code = 408;
        }



        public string GetSymbol()
        {
            // Reads through the FieldSet's own string accessor rather than casting the result of
            // GetField.
            return Fields.GetString(FieldTags.Name);
        }

    }

    internal partial class QuoteHistoryRequest : TradeMessageBase
    {
        public QuoteHistoryRequest()
            : this(new FieldSet())
        {
        }

        public QuoteHistoryRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            // Code 404 is the only behaviour this type adds to TradeMessageBase.
            this.Code = 404;
        }



    }

    /// <summary>
    /// Inherits GetSymbol unchanged and differs from its base only in the Code it reports.
    /// </summary>
    internal class SecurityDataExtendedResponse : SecurityDataResponse
    {
        public SecurityDataExtendedResponse()
            : this(new FieldSet())
        {
        }

        public SecurityDataExtendedResponse(FieldSet fieldSet)
            : base(fieldSet)
        {
            // The base constructor sets Code to 408 first and this assignment runs afterwards, so
            // removing it would leave extended responses reporting 408.
            this.Code = 406;
        }
    }

}
