namespace Connections
{
    /// <summary>
    /// The operator's answer to a pending account operation (req_acc_operation): the operation's id (the
    /// request id the server gave it), the amount and the cross price, possibly edited, and the action
    /// (1 confirms, 2 refuses). The server's error text comes back in azpe.
    /// </summary>
    public class AccountOperationConfirmMessage : TerminalMessage
    {
        public override MessageType2 Code => MessageType2.req_acc_operation;

        public string OperationId { get; set; }

        public double Amount { get; set; }

        public double CrossPrice { get; set; }

        /// <summary>1 confirms the operation, 2 refuses it.</summary>
        public int Mode { get; set; }
    }
}
