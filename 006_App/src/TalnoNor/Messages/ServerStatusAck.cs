/*
 * Acknowledgement message that only sets code 427 and carries no fields.
 */
using FieldModel;

namespace TalnoNor.Messages {
	class ServerStatusAck : TradeMessageBase {
		public ServerStatusAck() : this(new FieldSet()) {
		}

		public ServerStatusAck(FieldSet fieldSet) : base(fieldSet) {
			this.Code = 427;
		}
	}
}
