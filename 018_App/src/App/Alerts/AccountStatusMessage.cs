/*
 * Message pairing an account id with a one-byte status; the constructor sets Code to 97.
 */
using com.TalnoNor.Trading.message;

namespace App.Alerts
{
    public class AccountStatusMessage : Message
    {
        public long AccountId;
        public byte Status;
        public AccountStatusMessage() { Code = 97; }
    }
}
