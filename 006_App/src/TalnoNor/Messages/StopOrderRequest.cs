using FieldModel;

namespace TalnoNor.Messages {
    /// <summary>
    /// Stop-order request with code 69. Most properties are write-only.
    /// </summary>
    class StopOrderRequest : TradeMessageBase {
        public int RequestId {
            get {
                return (int)this.GetField((fieldIds.cix));
            }
            set {
                this.SetField((fieldIds.cix), value);
            }
        }
        /// <summary>
        /// Uses the same field id as the statistics type in PortfolioStatisticsRequest.
        /// </summary>
        public byte OrderType {
            set {
                this.SetField((fieldIds.ckf), value);
            }
        }
        public string Language {
            set {
                this.SetField((fieldIds.dgy), value);
            }
        }
        public bool IsTechnical {
            set {
                this.SetField((fieldIds.djw), value);
            }
        }
        public string Description {
            set {
                this.SetField((fieldIds.crd), value);
            }
        }
        /// <summary>
        /// Sent as the byte 1 or 0. Any stored byte other than 1 reads back as false.
        /// </summary>
        public bool IsEnabled {
            get {
                return (byte)this.GetField((fieldIds.ciu)) == 1;
            }
            set {
                this.SetField((fieldIds.ciu), value ? (byte)1 : (byte)0);
            }
        }

        public StopOrderRequest() : this(new FieldSet()) {
        }

        public StopOrderRequest(FieldSet fieldSet) : base(fieldSet) {
            this.Code = 69;
        }

        /// <summary>
        /// Appends a key/value group. Duplicate names are not merged.
        /// </summary>
        public void AddField(string name, string value) {
            KeyValueEntry entry = new KeyValueEntry();
            entry.SetKey(name);
            entry.SetValue(value);

            Fields.AddGroup(entry);
        }
    }
}
