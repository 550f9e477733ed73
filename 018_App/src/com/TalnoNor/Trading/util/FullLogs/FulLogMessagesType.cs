namespace com.TalnoNor.Trading.Util.FullLogs
{
    /// <summary>
    /// The code of a message in the full log (the protocol's message code, as MessageRecord.Code holds it). The full
    /// logs panel filters and counts messages by it; a code with no name here is still a value of the type.
    /// </summary>
    public enum FulLogMessagesType
    {
        /// <summary>The keep-alive request (code 57), which the panel lists whatever its message filter.</summary>
        ClockSyncRequestTime = 57
    }
}
