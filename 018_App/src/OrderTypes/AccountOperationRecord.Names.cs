using System;

namespace OrderTypes
{
    /// <summary>
    /// The names the operator's account-operation panel reads a pending operation by (a withdrawal, type 3, or a
    /// transfer to another account, type 17): the request id, the account and the counter account, the asset of
    /// the amount, the state (Status: 0 open, 1 in work, 2 done), the amount, and the cross price with the counter
    /// amount it gives (LotMultiplier and Total, which the operator may edit before confirming).
    /// </summary>
    public partial class AccountOperationRecord
    {

        public string CounterAccountId
        {
            get => Text ?? "";
            set => Text = value;
        }

    }
}
