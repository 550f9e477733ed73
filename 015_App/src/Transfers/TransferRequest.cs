using Connections;

namespace Transfers
{
    /// <summary>
    /// A new account operation of the transfer kind (AccountOperationType.Transfer), sent with the account-operation
    /// request code as the operator's confirmations are: the account the money leaves (AccountId), the account it goes
    /// to, the amount as given and the asset. The stream fills the server's error text (azpe) or its reply (azpf).
    /// </summary>
    public class TransferRequest : TerminalMessage
    {
        public override MessageType2 Code => MessageType2.req_acc_operation;

        /// <summary>The operation kind: AccountOperationType.Transfer (17).</summary>
        public int OperationType { get; set; }

        /// <summary>The account the money goes to.</summary>
        public string CounterAccountId { get; set; }

        public double Amount { get; set; }

        /// <summary>The asset's id; -1 when the account's default balance asset is unknown.</summary>
        public int AssetId { get; set; } = -1;

        /// <summary>The asset's name (its currency).</summary>
        public string Currency { get; set; }
    }
}
