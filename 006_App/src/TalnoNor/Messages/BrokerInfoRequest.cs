using System;
using System.Collections.Generic;
using FieldModel;
using App.Messaging;
using com.TalnoNor.Trading.cache;
using Messages3;
using ReferenceModels;
using LorbeVik.Cache.Instruments;
using HistoryData;
using Helpers;
using Messages2;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace TalnoNor.Messages
{
    internal class BrokerInfoRequest : TradeMessageBase
    {
        public BrokerInfoRequest()
            : this(new FieldSet())
        {
        }

        public BrokerInfoRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 458;
        }

        public void SetName(string name)
        {
            SetField(FieldTags.Name, name);
        }

        public void SetBrokerName(string brokerName)
        {
            SetField(FieldTags.BrokerName, brokerName);
        }

        public void SetCurrencyId(int currencyId)
        {
            SetField(FieldTags.CurrencyId, currencyId);
        }

        public void SetDescription(string description)
        {
            SetField(FieldTags.Description, description);
        }

        public void SetExtName(string extName)
        {
            SetField(FieldTags.ExtName, extName);
        }

        public void SetStatus(int status)
        {
            SetField(FieldTags.Status, status);
        }

        public void SetMode(int mode)
        {
            SetField(FieldTags.Mode, mode);
        }

        public void SetEquity(double equity)
        {
            SetField(FieldTags.Equity, equity);
        }

        public void SetType(byte type)
        {
            SetField(FieldTags.Type, type);
        }

        public void SetUserId(int userId)
        {
            SetField(FieldTags.ClientId, userId);
        }

        public void AddRuleEntryGroup(AlertRequestFields ruleEntryGroup)
        {
            Fields.AddGroup(ruleEntryGroup);
        }
    }
}
