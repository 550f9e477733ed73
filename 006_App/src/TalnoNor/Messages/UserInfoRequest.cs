/*
 * Code-65 message holding a user id, an id and an instrument id as int fields, each with a get and
 * set pair.
 */
using FieldModel;

namespace TalnoNor.Messages {
    class UserInfoRequest : TradeMessageBase {
        public UserInfoRequest() : this(new FieldSet()) {
        }

        public UserInfoRequest(FieldSet fieldSet) : base(fieldSet) {
            this.Code = 65;
        }

        public int GetUserId() {
            return (int)this.GetField((fieldIds.UserId));
        }

        public void SetUserId(int userId) {
            this.SetField((fieldIds.UserId), userId);
        }

        /// <summary>
        /// GetId and SetId use the AccountId field, so the id and the account id share one field
        /// here.
        /// </summary>
        public int GetId() {
            return (int)this.GetField((fieldIds.AccountId));
        }

        public void SetId(int id) {
            this.SetField((fieldIds.AccountId), id);
        }

        public int GetInstrumentId() {
            return (int)this.GetField((fieldIds.InstrumentId));
        }

        public void SetInstrumentId(int id) {
            this.SetField((fieldIds.InstrumentId), id);
        }
    }
}
