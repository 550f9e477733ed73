/*
 * Request message that only sets code 426, with no fields and no defaults.
 */
using FieldModel;

namespace TalnoNor.Messages {
	class ServerStatusRequest : TradeMessageBase {
		public ServerStatusRequest() : this(new FieldSet()) {
		}

		public ServerStatusRequest(FieldSet fieldSet) : base(fieldSet) {
			this.Code = 426;
		}
	}
}
