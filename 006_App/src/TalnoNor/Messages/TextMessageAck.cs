/*
 * Acknowledgement that only sets code 402 and has no fields.
 */
using FieldModel;

namespace TalnoNor.Messages {
	class TextMessageAck : TradeMessageBase {
		public TextMessageAck() : this(new FieldSet()) {
		}

		public TextMessageAck(FieldSet fieldSet) : base(fieldSet) {
			this.Code = 402;
		}
	}
}
