namespace AccountMessages
{
    /// <summary>
    /// The result of a recovery request whose answer is a key sent to the user: on success the form switches to the
    /// key mode, where the user types the key and the new password.
    /// </summary>
    public class ResultMessageWithCode : RecoveryResult
    {
        public ResultMessageWithCode(BrokerResponses.RecoveryResultCode code, string message, string login)
            : base(code, message, login)
        {
        }
    }
}
