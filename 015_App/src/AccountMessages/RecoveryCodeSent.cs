namespace AccountMessages
{
    /// <summary>
    /// The result of a request made with a recovery code (the new password set with the key the user received): on
    /// failure it carries the server's error number, which the form puts into the message.
    /// </summary>
    public class RecoveryCodeSent : RecoveryResult
    {
        private readonly int errorCode;

        public RecoveryCodeSent(BrokerResponses.RecoveryResultCode code, string message, string login, int errorCode)
            : base(code, message, login)
        {
            this.errorCode = errorCode;
        }

        public int GetErrorCode()
        {
            return errorCode;
        }
    }
}
