/*
 * Code-451 token message. It is filled with a refresh token and read back for an access token and
 * two lifetime values. CreateResponseHandler wraps this same instance in an AccessTokens object.
 */
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages {
	internal class SessionTokenRequest : TradeMessageBase {
        #region Methods
        public SessionTokenRequest() : this(new FieldSet()) {
        }

		public SessionTokenRequest(FieldSet fieldSet) : base(fieldSet) {
			this.Code = 451;
			this.SetDefaults();
		}

        public void SetToken(string token) {
            this.SetField((fieldIds.FieldRefreshToken), token);
        }

        public string GetToken() {
            return (string)this.GetField((fieldIds.FieldRefreshToken));
        }

        public string GetSessionKey() {
            return (string)this.GetField((fieldIds.AccessToken));
        }
        #endregion

        #region Properties
        /// <summary>
        /// MinSeqNum and MaxSeqNum read the access token and refresh token lifetime fields as long,
        /// and neither has a setter.
        /// </summary>
        public long MinSeqNum {
            get {
                return (long)this.GetField((fieldIds.FieldAccessTokenLifeTime));
            }
        }
        public long MaxSeqNum {
            get {
                return (long)this.GetField((fieldIds.FieldRefreshTokenLifeTime));
            }
        }
        #endregion

        public AccessTokens CreateResponseHandler() {
            return new AccessTokens(this);
        }
    }
}
