/*
 * Code-401 text message with defaults applied; the text is kept in the Name field and read back
 * with a string cast.
 */
using FieldModel;

namespace TalnoNor.Messages {
	class TextMessage2 : TradeMessageBase {
		#region Methods
		public TextMessage2() : this(new FieldSet()) {
		}
		
		public TextMessage2(FieldSet fieldSet) : base(fieldSet) {
			this.Code = 401;
			this.SetDefaults();
		}

        public string GetText() {
            return (string)this.GetField((fieldIds.Name));
        }
        
        public void SetText(string text) {
            this.SetField((fieldIds.Name), text);
        }
        #endregion
    }
}
