namespace OrderEntry2
{
    /// <summary>
    /// The operator's answer to an account operation (AccountOperationInfo), as sent to the server:
    /// the request id, the amount and cross price (possibly edited), and the action (1 confirm,
    /// 2 refuse); the server's reply text is kept on it once it is sent ("accepted" on success).
    /// </summary>
    public class AccountOperationRequest
    {
        private string requestId;
        private double amount;
        private double crossPrice;
        private int action;
        private string responseText;

        public void SetRequestId(string value) { requestId = value; }
        public string GetRequestId() => requestId;

        public void SetAmount(double value) { amount = value; }
        public double GetAmount() => amount;

        public void SetCrossPrice(double value) { crossPrice = value; }
        public double GetCrossPrice() => crossPrice;

        /// <summary>1 confirms the operation, 2 refuses it.</summary>
        public void SetAction(int value) { action = value; }
        public int GetAction() => action;

        public void SetResponseText(string value) { responseText = value; }
        public string GetResponseText() => responseText;
    }
}
