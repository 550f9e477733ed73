/*
 * Message for one account operation, with operation, counter and account ids, a type, nullable
 * amount, balance and dates, currency and comment; the constructor sets Code to 88.
 */
using System;

namespace com.TalnoNor.Trading.message
{
    /// <summary>
    /// Marks the type for .NET runtime serialization, which writes all of its fields.
    /// </summary>
    [System.Serializable]
    public class AccountOperationMessage : Message
    {
        public string OperationID;
        public int OperationType;
        public string CounterID;
        public string AccountID;
        public double? Amount;
        public double? Balance;
        public DateTime? CreatedAt;
        public DateTime? SettlementDate;
        public string Currency;
        public string Comment;

        public AccountOperationMessage() { Code = 88; }
    }
}
