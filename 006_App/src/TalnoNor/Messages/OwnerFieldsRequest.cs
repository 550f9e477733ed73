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
    internal class OwnerFieldsRequest : TradeMessageBase
    {
        public OwnerFieldsRequest()
            : this(new FieldSet())
        {
        }

        public OwnerFieldsRequest(FieldSet fieldSet)
            : base(fieldSet)
        {
            this.Code = 459;
        }

        public void SetOwnerType(int ownerType)
        {
            SetField(FieldTags.OwnerType, ownerType);
        }

        public void SetOwnerId(long id)
        {
            SetField(FieldTags.OwnerId, id);
        }

        /// <summary>
        /// Each entry adds its own group of type 54 holding a name and value pair. Calling the
        /// method again appends more groups and does not replace the earlier ones.
        /// </summary>
        public void SetExternalFields(Dictionary<string, string> externalFields)
        {
            foreach (KeyValuePair<string, string> keyValuePair in externalFields)
            {
                // A null dictionary throws here, and an empty one adds no groups.
                FieldSet group = new FieldSet(54);

                group.SetString(FieldTags.FieldName, keyValuePair.Key);
                group.SetString(FieldTags.FieldValue, keyValuePair.Value);

                Fields.AddGroup(group);
            }
        }
    }
}
