namespace TalnoNor.Messages
{
    using System.Linq;

    // message 93
    internal class InstrumentSettings : FieldModel.FieldSet
    {
        public InstrumentSettings() : base(93) { }
        public InstrumentSettings(App.Messaging.BinaryBuffer buffer) : base(93, buffer) { }
        /// <summary>
        /// Type is cast straight to FilterKind in ToSettings, with no range check.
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
        /// Builds the product's price level (an InstrumentFilter) from the fields. Absent id arrays or
        /// label lists become empty lists, so the filter never carries null collections.
        /// </summary>
        public EntitlementSubscriptions.InstrumentFilter ToSettings()
        {
            var filter = new EntitlementSubscriptions.InstrumentFilter();
            filter.Kind = (EntitlementSubscriptions.InstrumentFilter.FilterKind)Type;
            // BrokerIds (the instrument ids) feeds InstrumentIds and AccountIds (the instrument group
            // ids) feeds GroupIds; the property names do not match the targets, so keep this pairing as it is.
            filter.InstrumentIds = BrokerIds?.ToList() ?? new System.Collections.Generic.List<int>();
            filter.GroupIds = AccountIds?.ToList() ?? new System.Collections.Generic.List<int>();
            filter.Exchanges = Labels ?? new System.Collections.Generic.List<string>();
            filter.Enabled = IsEnabled;
            // The six flags map one to one in declaration order; reordering them swaps meanings on
            // the filter (the delayed flag allows delayed data, the last one live data).
            filter.Inverted = IsVisible;
            filter.AllowsAll = IsLocked;
            filter.UseCache = AllowPartial;
            filter.IsLoaded = AllowSplit;
            filter.IsDirty = AllowCancel;
            return filter;
        }
    }
}
