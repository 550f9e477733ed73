namespace com.TalnoNor.Trading.Util.FullLogs
{
    /// <summary>
    /// The count and the total size of the incoming messages of one code, as the full logs panel gathers them
    /// while its statistics are on.
    /// </summary>
    public class MessageStatistics
    {
        public FulLogMessagesType MessageId;

        public int MessagesCount;

        /// <summary>The sum of the messages' sizes, in bytes.</summary>
        public long totalMessageSize;
    }
}
