namespace Messages3
{
    /// <summary>
    /// The kinds of message the server pushes to a history stream besides the answers to its requests.
    /// </summary>
    internal enum BrokerMessageType
    {
        ActualUntilTime,
        ReceiveHistoryBarsArray
    }
}
