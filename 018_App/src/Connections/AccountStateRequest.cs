namespace Connections
{
    /// <summary>
    /// The request about the closing of the user's account (the close-account screen): the status the user asks
    /// for (the request created, or cancelled), or none to ask only for the request's status. The stream fills
    /// Status with the status the server answers with, or azpe with its error text.
    /// </summary>
    public class AccountStateRequest : TerminalMessage
    {
        public override MessageType2 Code => MessageType2.req_account_state;

        /// <summary>The status asked for; null to ask only for the current one.</summary>
        public int? RequestedStatus { get; set; }

        /// <summary>The request's status on the server; null while no answer came.</summary>
        public int? Status { get; set; }
    }
}
