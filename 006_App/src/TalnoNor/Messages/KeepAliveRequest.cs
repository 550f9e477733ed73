/*
 * Empty message that only sets code 4002; it carries no fields and applies no defaults.
 */
using FieldModel;

namespace TalnoNor.Messages {
    class KeepAliveRequest : TradeMessageBase {
        public KeepAliveRequest() : this(new FieldSet()) {
		}
		
		public KeepAliveRequest(FieldSet fieldSet) : base(fieldSet) {
			this.Code = 4002;
		}
	}
}
