namespace TradeCluster
{
    /// <summary>
    /// The code the user entered on the verification screen; null when the user cancelled.
    /// </summary>
    public class VerificationResult
    {
        public string Password;
    }
}
