namespace Import
{
    /// <summary>
    /// One row of an account-operations import (a deposit, withdrawal or other balance operation read from
    /// a file): the fourteen cells as the user gave them, in the order of the import columns: account,
    /// operation label id, sum, basis row id, counter account, counter sum, created at, settlement date,
    /// order id, trade id, settlement system id, session id, position id, details. AccountImport's
    /// AccountOperationsImportModel checks each cell before it stores it here.
    /// </summary>
    public partial class AccountOperationItemData
    {
        private string account;
        private string operationLabelId;
        private string summ;
        private string accountOperationBasisRowId;
        private string counterAccount;
        private string counterSumm;
        private string createdAt;
        private string settlementDate;
        private string orderRawId;
        private string tradeRowId;
        private string settlementSystemRawId;
        private string sessionRowId;
        private string positionRowId;
        private string details;

        private readonly System.Guid id = System.Guid.NewGuid();

        /// <summary>The row's own id (the import table's item id; rows built over this data share it).</summary>
        public System.Guid GetId() { return id; }

        public string GetAccount() { return account; }
        public void SetAccount(string value) { account = value; }

        public string GetOperationLabelId() { return operationLabelId; }
        public void SetOperationLabelId(string value) { operationLabelId = value; }

        public string GetSumm() { return summ; }
        public void SetSumm(string value) { summ = value; }

        public string GetAccountOperationBasisRowId() { return accountOperationBasisRowId; }
        public void SetAccountOperationBasisRowId(string value) { accountOperationBasisRowId = value; }

        public string GetCounterAccount() { return counterAccount; }
        public void SetCounterAccount(string value) { counterAccount = value; }

        public string GetCounterSumm() { return counterSumm; }
        public void SetCounterSumm(string value) { counterSumm = value; }

        public string GetCreatedAt() { return createdAt; }
        public void SetCreatedAt(string value) { createdAt = value; }

        public string GetSettlementDate() { return settlementDate; }
        public void SetSettlementDate(string value) { settlementDate = value; }

        public string GetOrderRawId() { return orderRawId; }
        public void SetOrderRawId(string value) { orderRawId = value; }

        public string GetTradeRowId() { return tradeRowId; }
        public void SetTradeRowId(string value) { tradeRowId = value; }

        public string GetSettlementSystemRawId() { return settlementSystemRawId; }
        public void SetSettlementSystemRawId(string value) { settlementSystemRawId = value; }

        public string GetSessionRowId() { return sessionRowId; }
        public void SetSessionRowId(string value) { sessionRowId = value; }

        public string GetPositionRowId() { return positionRowId; }
        public void SetPositionRowId(string value) { positionRowId = value; }

        public string GetDetails() { return details; }
        public void SetDetails(string value) { details = value; }
    }
}
