namespace Connection
{
    /// <summary>
    /// A reserved withdrawal (the withdrawal window's Withdraw button): a new account operation of the withdrawal kind
    /// (AccountOperationType.Withdraw, 3), sent with the account-operation request code as the transfers are
    /// (Transfers.TransferRequest): the account (AccountId), the amount (negative: money leaves the account), the
    /// note and, for a multi-asset account, the asset. The stream fills the server's error text (azpe) or its reply
    /// (azpf).
    /// </summary>
    public class ReserveWithdrawOperation : Connections.TerminalMessage, IBrokerResponseCase
    {
        public override Connections.MessageType2 Code => Connections.MessageType2.req_acc_operation;

        /// <summary>The operation kind (AccountOperationType).</summary>
        public int OperationTypeId { get; set; }

        public decimal TransferAmount { get; set; }

        public string Notes { get; set; }

        /// <summary>The asset's id; -1 for the account's default balance.</summary>
        public int AssetID { get; set; } = -1;

        public com.TalnoNor.Trading.message.Message WaitResponse()
        {
            return azpf as com.TalnoNor.Trading.message.Message;
        }

        public bool IsSuccessful()
        {
            return string.IsNullOrEmpty(azpe) && azpf != null;
        }

        public System.Collections.IEnumerable GetResults()
        {
            if (azpf == null)
                return new object[0];
            return azpf as System.Collections.IEnumerable ?? new object[] { azpf };
        }
    }
}
