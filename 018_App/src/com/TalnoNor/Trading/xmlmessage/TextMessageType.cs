namespace com.TalnoNor.Trading.xmlmessage
{
    /// <summary>
    /// The kind of a broker text message. The names are one apart in their generated order
    /// (zbq, zbr, zbs, zbt ...), and the values follow that order.
    /// </summary>
    public enum TextMessageType
    {
        zbq = 0,
        zbt = 3,
        zbu = 4,
        zbv = 5,
        zbw = 6,
        zbx = 7
    }
}
