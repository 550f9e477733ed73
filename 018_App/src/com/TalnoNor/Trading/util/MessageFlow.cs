namespace com.TalnoNor.Trading.util
{
    /// <summary>
    /// Which way a message of a vendor stream went, as the stream tells its traffic observers
    /// (HistoryProvider.CallOnMsgSndRcv): sent to the server, or received on the primary or the
    /// backup connection.
    /// </summary>
    public enum MessageFlow
    {
        MessageSent = 0,
        MessagePrimaryReceived = 1,
        MessageBackupReceived = 2
    }
}
