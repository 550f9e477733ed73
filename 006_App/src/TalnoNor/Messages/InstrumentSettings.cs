namespace TalnoNor.Messages
{
    using System.Linq;

    // message 93
    internal class InstrumentSettings : FieldModel.FieldSet
    {
        public InstrumentSettings() : base(93) { }
        public InstrumentSettings(App.Messaging.BinaryBuffer buffer) : base(93, buffer) { }
        /// <summary>
        /// Type is cast straight to ResultType in ToSettings, with no range check.
        /// </summary>
        public byte Type { get { return GetByte(Schema.FieldProductBasisType); } }
        public int[] BrokerIds { get { return GetInts(Schema.FieldInstrumentIds); } }
        public int[] AccountIds { get { return GetInts(Schema.FieldInstrumentGroupIds); } }
        public System.Collections.Generic.List<string> Labels { get { return GetValueAs<System.Collections.Generic.List<string>>(Schema.FieldTradingExchanges); } }
        public bool IsEnabled { get { return GetBool(Schema.FieldIsDataSource); } }
        public bool IsVisible { get { return GetValueAs<bool>(Schema.IsDelay); } }
        public bool IsLocked { get { return GetValueAs<bool>(Schema.FieldIsSnapshot); } }
        public bool AllowPartial { get { return GetValueAs<bool>(Schema.FieldIsL1); } }
        public bool AllowSplit { get { return GetValueAs<bool>(Schema.FieldIsMd); } }
        public bool AllowCancel { get { return GetValueAs<bool>(Schema.FieldIsL3); } }

        /// <summary>
        /// Builds a TradeRegisteredResponse from the fields. Absent id arrays or label lists become
        /// empty lists, so the response never carries null collections.
        /// </summary>
        public TradeProtocol.TradeRegisteredResponse ToSettings()
        {
            var response = new TradeProtocol.TradeRegisteredResponse();
            response.SetResult((TradeProtocol.TradeRegisteredResponse.ResultType)Type);
            // BrokerIds feeds SetAccountIds and AccountIds feeds SetManagerIds; the property names
            // do not match the targets, so keep this pairing as it is.
            response.SetAccountIds(BrokerIds?.ToList() ?? new System.Collections.Generic.List<int>());
            response.SetManagerIds(AccountIds?.ToList() ?? new System.Collections.Generic.List<int>());
            response.SetRequestedTrades(Labels ?? new System.Collections.Generic.List<string>());
            response.SetActiveStateIndicator(IsEnabled);
            // The six flags map one to one in declaration order; reordering them swaps meanings on
            // the response.
            response.SetPartial(IsVisible);
            response.SetAllTradesAreKnown(IsLocked);
            response.SetAsyncAccountRequestsComplete(AllowPartial);
            response.SetAsyncManagerRequestsComplete(AllowSplit);
            response.SetAsyncAssetRequestsComplete(AllowCancel);
            return response;
        }
    }
}
