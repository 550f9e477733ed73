/*
 * Code-461 message holding a user name, a password and a token as string fields. Defaults are
 * applied in the FieldSet constructor, which the parameterless one chains to.
 */
using FieldModel;

namespace TalnoNor.Messages {
	internal class ClientInfoRequest : TradeMessageBase {
		public string UserName {
			get {
				return this.fields.GetValueAs<string>((fieldIds.Login));
			}
			set {
				this.fields.SetValue((fieldIds.Login), value);
			}
		}
		public string Password {
			get {
				return this.fields.GetValueAs<string>((fieldIds.Password));
			}
			set {
				this.fields.SetValue((fieldIds.Password), value);
			}
		}
		/// <summary>
		/// Token is stored under the Key field id.
		/// </summary>
		public string Token {
			get {
				return this.fields.GetValueAs<string>((fieldIds.Key));
			}
			set {
				this.fields.SetValue((fieldIds.Key), value);
			}
		}

        internal ClientInfoRequest() : this(new FieldSet()) {
		}

		internal ClientInfoRequest(FieldSet fieldSet) : base(fieldSet) {
			this.Code = 461;
			this.SetDefaults();
		}
	}
}
