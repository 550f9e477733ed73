namespace AccountMessages
{
    /// <summary>
    /// The result of a password-recovery request as the recovery form shows it: its code, the text (a localization key)
    /// and the login it was made for.
    /// </summary>
    public class RecoveryResult
    {
        private readonly BrokerResponses.RecoveryResultCode code;
        private readonly string message;
        private readonly string login;

        public RecoveryResult(BrokerResponses.RecoveryResultCode code, string message, string login)
        {
            this.code = code;
            this.message = message;
            this.login = login;
        }

        public BrokerResponses.RecoveryResultCode GetCode()
        {
            return code;
        }

        public string GetMessage()
        {
            return message;
        }

        public string GetLogin()
        {
            return login;
        }
    }
}
