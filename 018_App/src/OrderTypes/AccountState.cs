/*
 * Keeps an account's execution flag, an optional amount and a table of values per operation type,
 * all filled from alert rule messages. ApplyMessage copies the rule's source and replaces the
 * amount only when the rule carries a threshold, so an earlier amount survives a rule without one.
 * It then stores each step's weight under its operation type. GetOperationValue reads that table
 * back and gives 0.0 for any type never set.
 */
using System;
using com.TalnoNor.Trading.message;
using App.Alerts;
using System.Collections.Generic;

namespace OrderTypes
{
    public class AccountState
    {
        private ExecutionFlag account;
        private double? amount;
        private readonly Dictionary<AccountOperationType, double> operationValues;
        public ExecutionFlag Account
        {
            get { return this.account; }
            set { this.account = value; }
        }

        public double? Amount
        {
            get { return this.amount; }
            set { this.amount = value; }
        }
          
        public AccountState()
        {
            this.operationValues = new Dictionary<AccountOperationType, double>();
        }

        internal void ApplyMessage(AlertRule message)
        {
            this.Account = message.Source;
            if (message.Threshold.HasValue)
                this.Amount = message.Threshold;

            foreach (AlertRuleStep op in message.Steps)
            {
                // Step codes that AccountOperationType does not define are skipped, and a repeated
                // step overwrites the earlier weight, so the last one wins.
                if (Enum.IsDefined(typeof(AccountOperationType), (AccountOperationType)op.Step))
                {
                    this.operationValues[(AccountOperationType)op.Step] = op.Weight;
                }
            }
        }
        internal double GetOperationValue(AccountOperationType accountOperationType)
        {
            double v;
            if (this.operationValues.TryGetValue(accountOperationType, out v))
                return v;
            return 0.0;
        }
    }
}
