namespace BrokerResponses
{
    /// <summary>
    /// The answer to a password-recovery request: done, or not available (the answer of the recovery stand-in,
    /// AccountServices.RecoveryService, since no server takes the request here).
    /// </summary>
    public enum RecoveryResultCode
    {
        Success = 0,
        NotAvailable = 1,
    }
}
