/*
 * Uses message code 81 and the same OrderId and Comment fields as the order comment request, with
 * identical constructors and accessors.
 */
using FieldModel;

namespace TalnoNor.Messages {
	class OrderCommentUpdate : TradeMessageBase {
        public OrderCommentUpdate() : this(new FieldSet()) {
		}

		public OrderCommentUpdate(FieldSet fieldSet) : base(fieldSet) {
			this.Code = 81;
		}

        /// <summary>
        /// This is an unboxing cast, so an order id stored as an int would throw here.
        /// </summary>
        public long GetOrderId() {
            return (long)this.GetField((fieldIds.OrderId));
        }
        
        public void SetOrderId(long orderId) {
            this.SetField((fieldIds.OrderId), orderId);
        }
        
        public string GetComment() {
            return (string)this.GetField((fieldIds.Comment));
        }
        
        public void SetComment(string comment) {
            this.SetField((fieldIds.Comment), comment);
        }
	}
}
