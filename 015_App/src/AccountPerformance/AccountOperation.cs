/*
 * Holds one account operation record: the account and login, when it was created, the operation,
 * order, position and trade identifiers, the operation type, a numeric value and free-text
 * comments. The constructor copies each argument unchanged into a public field, and every field
 * stays writable afterwards.
 */
using System;

namespace AccountPerformance
{
    public class AccountOperation
    {
        public string Account;
        public string Login;
        public DateTime CreateDate;
        public string OperationId;
        public string OrderId;
        public string PositionId;
        public string TradeId;
        public string OperationType;
        public double Value;
        public string Comments;

        public AccountOperation(string account,
            string login,
            DateTime createDate,
            string operationId,
            string orderId,
            string positionId,
            string tradeId,
            string operationType,
            double value,
            string comments)
        {
            Account = account;
            Login = login;
            CreateDate = createDate;
            OperationId = operationId;
            OrderId = orderId;
            PositionId = positionId;
            TradeId = tradeId;
            OperationType = operationType;
            Value = value;
            Comments = comments;
        }
    }
}
