namespace App.Messages2
{
    /// <summary>
    /// One part of the answer to a report asked as a stop-order request (servers that do not know the
    /// report id field): a piece of the report's text; the parts are joined in arrival order, and the
    /// part that completes the answer ends the wait.
    /// </summary>
    internal class CompletableMessage : com.TalnoNor.Trading.message.Message
    {
        public string Text;

        public bool IsComplete;

        public string GetText() { return Text; }

    }
}
