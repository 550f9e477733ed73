/*
 * Unlock reply whose code is the CODE_TRADING_UNLOCK_MESSAGE_RESPONSE constant; the unlock result
 * is kept as a bool in one field.
 */
using FieldModel;

namespace TalnoNor.Messages {
	class TradingUnlockResponse : TradeMessageBase {
		public TradingUnlockResponse() : this(new FieldSet()) {
		}

		public TradingUnlockResponse(FieldSet fieldSet) : base(fieldSet) {
			this.Code = CODE_TRADING_UNLOCK_MESSAGE_RESPONSE;
		}

        /// <summary>
        /// This unboxes straight to bool, so the field must hold a bool.
        /// </summary>
        public bool IsUnlocked() {
            return (bool)this.GetField((fieldIds.TradingUnlockMessageResponse));
        }
        
        public void SetUnlock(bool unlock) {
            this.SetField((fieldIds.TradingUnlockMessageResponse), unlock);
        }
	}
}
