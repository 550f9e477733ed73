namespace Connection
{
    /// <summary>
    /// A request the server answers with data of its own (the snapshot request, the user lists' request): the
    /// streams here fill a request's answer before SendMessageToVendor returns (TerminalMessage.azpe / azpf), so the
    /// wait ends at once.
    /// </summary>
    public interface IBrokerResponseCase
    {
        /// <summary>The answer as a message; null when none came.</summary>
        com.TalnoNor.Trading.message.Message WaitResponse();

        /// <summary>An answer came and carried no error text.</summary>
        bool IsSuccessful();

        /// <summary>The answer's items (a list answer's items, a single answer as one item; none without an answer).</summary>
        System.Collections.IEnumerable GetResults();
    }
}
