/*
 * Decoders that turn a parsed field set into message objects for ClientContext's dispatch table.
 * InstrumentSearchDecoder walks repeating group 64 and its nested group 65 into account records
 * with balances. OperationUpdateDecoder and AccountOperationDecoder copy scalar fields by protocol
 * tag, preferring a short operation-type field and falling back to a byte one.
 * AccountOperationDecoder appends a second, derived message after the decoded one, and because
 * ParseMessages stamps ids only on element 0, the derived message receives none.
 */
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace App.Decoders
{
    /// <summary>
    /// Returns exactly one message even when group 64 is empty; in that case its data list stays
    /// empty.
    /// </summary>
    internal class InstrumentSearchDecoder : IMessageConverter {
        public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
        {
            var message = new App.Alerts.OmnibusAccountMessage();
            var tags = FieldModel.ProtocolFields.Instance;
            var groups = fieldSet.GetGroups<TalnoNor.Messages.InstrumentSearchResult>(64);
            foreach (var grp_fixmeSymList in groups)
            {
                var grpAnother = new global::Accounts.AccountInfo()
                {
                    Id = grp_fixmeSymList.AccountId,
                    Name = grp_fixmeSymList.Name,
                    Description = grp_fixmeSymList.Code,
                    Currency = grp_fixmeSymList.Source,
                    IsRemoved = grp_fixmeSymList.IsConfirmed
                };
                // Each search result's nested group 65 becomes the balance list of that account
                // record.
                var grps = grp_fixmeSymList.GetGroups<TalnoNor.Messages.InstrumentPosition> (65);
                foreach (var grp_relSymLim in grps)
                {
                   var relSymbolLimit = new global::Accounts.AccountBalance()
                    {
                        Name = grp_relSymLim.Name,
                        Login = grp_relSymLim.Isin,
                        Balance = grp_relSymLim.Weight
                    };
                    grpAnother.Balances.Add(relSymbolLimit);
                }
                message.data.Add(grpAnother);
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
            var message = new App.Alerts.PositionMessage2();
            var tags = FieldModel.ProtocolFields.Instance;
            message.ReqerenceId = fieldSet.GetInt(tags.RequestId);
            message.Isin = fieldSet.GetLong(tags.OrderId).ToString();
            message.operId = fieldSet.GetInt(tags.AccountId).ToString();
            // counterId is set only when its field is present; the other fields are read
            // unconditionally.
            if (fieldSet.HasField(tags.CounterId))
            {
                message.counterId = fieldSet.GetLong(tags.CounterId).ToString();
            }

            message.Limit = fieldSet.GetNullableDouble(tags.CrossPrice);
            message.amount = fieldSet.GetDouble(tags.Amount);
            message.LotSize = fieldSet.GetInt(tags.Mode);
            message.opertime = fieldSet.GetDateTime(tags.Date);
            // FieldOperationType2 is used when present; otherwise the byte OperationType field
            // supplies Decimals.
            message.Decimals = (fieldSet.HasField(tags.FieldOperationType2) ? fieldSet.GetShort(tags.FieldOperationType2) : fieldSet.GetByte(tags.OperationType));
            message.opertype = fieldSet.GetInt(tags.AssetId);
            message.Venue = fieldSet.GetString(tags.Comment);

            return new Message[] { message };
        }
    }

    internal class AccountOperationDecoder : IMessageConverter
    {
        private ClientContext _parentDecoder;
        internal AccountOperationDecoder(Gateway.IRouteDirectory parentDecoder)
        {
           // The cast requires the parent to be a ClientContext; any other IRouteDirectory throws
           // InvalidCastException here.
           this._parentDecoder = (ClientContext)parentDecoder;
        }

        public Message[] ConvertFields(FieldModel.FieldSet fieldSet)
        {
            var tags = FieldModel.ProtocolFields.Instance;
            // Optional ids become null strings when absent, and amounts and dates use nullable
            // getters, so missing fields do not fail.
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
            // The second message is built from the first, so the first must be fully populated
            // before this call.
            return new Message[] { message, Utils.BuildAccountOperationMessage(message) };
        }
    }
}
