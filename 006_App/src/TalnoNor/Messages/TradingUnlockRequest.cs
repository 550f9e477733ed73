/*
 * Code-438 unlock request carrying a password and an optional external id. SendTradingUnlock
 * derives the password from an encrypted value and the last unlock status message, then sends the
 * request.
 */
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages {
    class TradingUnlockRequest : TradeMessageBase {
        public TradingUnlockRequest() : this(new FieldSet()) {
        }

        public TradingUnlockRequest(FieldSet fieldSet) : base(fieldSet) {
            this.Code = 438;
        }

        public void SetPassword(string password) {
            this.SetField((fieldIds.Password), password);
        }

        public string GetPassword() {
            return (string)this.GetField((fieldIds.Password));
        }

        public void SetExternalId(byte externalID) {
            this.SetField((fieldIds.ExtResource), externalID);
        }

        public static void SendTradingUnlock(MessageProcessor2 processor, Messages3.__n087197687bc707a0e63a7923 tradingUnlockMsg) {
            // The last unlock message supplies a text and a request id. These are passed, together
            // with the encrypted password, to the session's act method, and its result is stored
            // as the password.
            var lastUnlock = tradingUnlockMsg.__n45fdf9152f2bc8daa965134a() as StatusRequestMessage;
            string lastToken = lastUnlock.GetText();
            long lastSeq = lastUnlock.GetRequestId();

            string encryptedPassword = tradingUnlockMsg.__nc7ad6d0b0a1dfa824997cdb1();
            var userReq = new TradingUnlockRequest();

            userReq.SetPassword(processor.Session.act(encryptedPassword, lastToken, lastSeq));

            // The external id is set only when the nullable value is present; otherwise the field
            // is not written.
            if(__n6c0bbce2f4dd6ffc5908f6f9.__naee6a85cd2d909afe7504f87.__n13220318b42ec0fe82c278b3() != null) {
                userReq.SetExternalId(__n6c0bbce2f4dd6ffc5908f6f9.__naee6a85cd2d909afe7504f87.__n13220318b42ec0fe82c278b3().Value);
            }
            
            processor.SendRequest(userReq);
        }
    }
}
