/*
 * Code-81 message carrying an order id and a comment, stored as long and string fields.
 */
using FieldModel;

namespace TalnoNor.Messages {
	class OrderCommentRequest : TradeMessageBase {
        public OrderCommentRequest() : this(new FieldSet()) {
		}

		public OrderCommentRequest(FieldSet fieldSet) : base(fieldSet) {
			this.Code = 81;
		}

        /// <summary>
        /// The getters cast the stored object directly, so each field must hold a value of exactly
        /// that type: a long for the id and a string for the comment.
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
