namespace TradeCluster
{
    /// <summary>
    /// What the verification screen shows: the server's description and the id of the code it
    /// sent, and whether a code was entered wrong before.
    /// </summary>
    public class InputVerificationInfo
    {
        public string Token;

        public string TokenId;

        public bool OnCheckAddition;
    }
}
