namespace com.TalnoNor.Trading.xmlmessage
{
    /// <summary>
    /// How a broker text message is shown.
    /// </summary>
    public enum MessageDisplayMethod
    {
    }
}
