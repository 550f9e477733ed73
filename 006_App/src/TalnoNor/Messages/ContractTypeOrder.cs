/*
 * Code-71 message holding a Switch value and a request id.
 */
using FieldModel;

namespace TalnoNor.Messages {
    class ContractTypeOrder : TradeMessageBase {
        public ContractTypeOrder() : this(new FieldSet()) {
        }

        public ContractTypeOrder(FieldSet fieldSet) : base(fieldSet) {
            this.Code = 71;
        }

        /// <summary>
        /// SetContractType stores the Switch as a byte in the SubscriptionAction field, and the
        /// getter unboxes that byte before converting it back to Switch.
        /// </summary>
        public Switch GetContractType() {
            return (Switch)(byte)this.GetField((fieldIds.SubscriptionAction));
        }
        
        public void SetContractType(Switch type) {
            this.SetField((fieldIds.SubscriptionAction), (byte)type);
        }

        public void SetRequestId(int p) {
            this.SetField((fieldIds.RequestId), p);
        }
    }
}
