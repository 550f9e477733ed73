namespace Messages2
{
    /// <summary>
    /// Marks the server messages that arrive as the entries of a list answer: MessageCaches.SendAndGetList
    /// gathers the entries of such a type for one request.
    /// </summary>
    internal interface IMessageContract
    {
    }
}
