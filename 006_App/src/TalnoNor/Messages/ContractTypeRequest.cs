/*
 * Code-433 message with the same byte-backed Switch accessors as the code-71 order, but without a
 * request id setter.
 */
using FieldModel;

namespace TalnoNor.Messages {
	class ContractTypeRequest : TradeMessageBase {
		#region Methods
		public ContractTypeRequest() : this(new FieldSet()) {
		}
		
		public ContractTypeRequest(FieldSet fieldSet) : base(fieldSet) {
			this.Code = 433;
		}

        /// <summary>
        /// Reads the byte written by SetContractType and converts it to Switch; an int stored in
        /// this field would fail the byte unbox.
        /// </summary>
        public Switch GetContractType() {
            return (Switch)(byte)this.GetField((fieldIds.SubscriptionAction));
        }
        
        public void SetContractType(Switch type) {
            this.SetField((fieldIds.SubscriptionAction), (byte)type);
        }
        #endregion
    }
}
