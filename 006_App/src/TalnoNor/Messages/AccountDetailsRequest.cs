/*
 * Code-460 message that carries a login and an account code. Both constructors end in SetDefaults,
 * so a new FieldSet and a supplied one get the same defaults.
 */
using FieldModel;

namespace TalnoNor.Messages {
	internal class AccountDetailsRequest : TradeMessageBase {
		public string Login {
			get {
				return this.fields.GetValueAs<string>((fieldIds.Login));
			}
			set {
				this.fields.SetValue((fieldIds.Login), value);
			}
		}
		/// <summary>
		/// AccountCode is read from and written to the Email field id.
		/// </summary>
		public string AccountCode {
			get {
				return this.fields.GetValueAs<string>((fieldIds.Email));
			}
			set {
				this.fields.SetValue((fieldIds.Email), value);
			}
		}

        internal AccountDetailsRequest() : this(new FieldSet()) {
		}

		internal AccountDetailsRequest(FieldSet fieldSet) : base(fieldSet) {
			this.Code = 460;
			this.SetDefaults();
		}
	}
}
