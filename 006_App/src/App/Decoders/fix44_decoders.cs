using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace App.Decoders
{
    internal class InstrumentSearchDecoder : IMessageConverter {
        public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
        {
            var message = new Messages2.__necc1e996d0005141385ecae9();
            var tags = FieldModel.ProtocolFields.Instance;
            var groups = fieldSet.GetGroups<TalnoNor.Messages.InstrumentSearchResult>(64);
            foreach (var grp_fixmeSymList in groups)
            {
                var grpAnother = new __nfd21aa03a783fcde538836b6.__n4b07c73f0a322b6a2b5c8fe1()
                {
                    __n25a7a8a0f891f991af306d85 = grp_fixmeSymList.AccountId,
                    __n8b2e53a26fd6b0e1df21d692 = grp_fixmeSymList.Name,
                    __nc8d19c0233e2ff22d8e08c18 = grp_fixmeSymList.Code,
                    __n4bc40b5f7efd05a807a39d61 = grp_fixmeSymList.Source,
                    __n4b64ad2b9d3a4a6c9d95c25e = grp_fixmeSymList.IsConfirmed
                };
                var grps = grp_fixmeSymList.GetGroups<TalnoNor.Messages.InstrumentPosition> (65);
                foreach (var grp_relSymLim in grps)
                {
                   var relSymbolLimit = new __nfd21aa03a783fcde538836b6.__n96f89b4e591453796823782b()
                    {
                        __n8b2e53a26fd6b0e1df21d692 = grp_relSymLim.Name,
                        __n17478c9b7d26731719a03435 = grp_relSymLim.Isin,
                        __n7cfae20bf70a07f740c3cc71 = grp_relSymLim.Weight
                    };
                    grpAnother.__n56ca8dd1c7932c583c047af1.Add(relSymbolLimit);
                }
                message.__n5b91f4c03c50e7892893cbcc.Add(grpAnother);
            }

            return new Message[] { message };
        }

    }

    internal class OperationUpdateDecoder : IMessageConverter
    {
        private Gateway.IRouteDirectory _parentDecoder;
        public OperationUpdateDecoder(Gateway.IRouteDirectory parentDecoder)
        {
            this._parentDecoder = parentDecoder;
        }

        public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
        {
            var message = new Messages2.__n509181abe30e3d40a1418553();
            var tags = FieldModel.ProtocolFields.Instance;
            ((Message)message).ReqerenceId = fieldSet.GetInt(tags.RequestId);
            message.__na4e6fb9f6f7d65f4309c3266 = fieldSet.GetLong(tags.OrderId).ToString();
            message.__nf3b8f0efca605a7e784603c0 = fieldSet.GetInt(tags.AccountId).ToString();
            if (fieldSet.HasField(tags.CounterId))
            {
                message.__n88bdc3ea0955e755e120b646 = fieldSet.GetLong(tags.CounterId).ToString();
            }

            message.__nc799689f106f0c2f7f4be73a = fieldSet.GetNullableDouble(tags.CrossPrice);
            message.__n67895dc4b5a071416803df48 = fieldSet.GetDouble(tags.Amount);
            message.__n43f7b6415ebc212b6314760c = fieldSet.GetInt(tags.Mode);
            message.__n07687b69e5ea2df31cfc8ac2 = fieldSet.GetDateTime(tags.Date);
            message.__n1c21d141c86cd0ded54f92dc = (fieldSet.HasField(tags.FieldOperationType2) ? fieldSet.GetShort(tags.FieldOperationType2) : fieldSet.GetByte(tags.OperationType));
            message.__n33a8add1b5da7d2cc7fa45f8 = fieldSet.GetInt(tags.AssetId);
            message.__nfabc24b66a5fefa61bbb3067 = fieldSet.GetString(tags.Comment);

            return new Message[] { message };
        }
    }

    internal class AccountOperationDecoder : IMessageConverter
    {
        private ClientContext _parentDecoder;
        internal AccountOperationDecoder(Gateway.IRouteDirectory parentDecoder)
        {
           this._parentDecoder = (ClientContext)parentDecoder;
        }

        public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
        {
            var tags = FieldModel.ProtocolFields.Instance;
            var message = new AccountOperationMessage
            {
                OperationID = fieldSet.GetLong(tags.AccountOperationId).ToString(),
                OperationType = (fieldSet.HasField(tags.FieldOperationType2) ? fieldSet.GetShort(tags.FieldOperationType2) : fieldSet.GetByte(tags.OperationType)),
                CounterID = (fieldSet.HasField(tags.CounterId) ? fieldSet.GetLong(tags.CounterId).ToString() : null),
                AccountID = (fieldSet.HasField(tags.AccountId) ? fieldSet.GetInt(tags.AccountId).ToString() : null),
                Amount = fieldSet.GetNullableDouble(tags.Amount),
                Balance = fieldSet.GetNullableDouble(tags.Balance),
                CreatedAt = fieldSet.GetNullableDateTime(tags.CreatedAt),
                SettlementDate = fieldSet.GetNullableDateTime(tags.SettlementDate),
                Currency = fieldSet.GetString(tags.Currency),
                Comment = fieldSet.GetString(tags.Comment)
            };
            return new Message[] { message, Utils.__ndc38dafe16c40230d27d6535(message) };
        }
    }
}
