using Connections;

namespace TradeHistory
{
	public partial class DataCache2
	{
		/// <summary>
		/// Sends the operator's answer to an account operation (confirm or refuse, with the amount and cross price
		/// as edited) and keeps the server's answer on the request: its error text, or nothing when none came.
		/// </summary>
		public void ConfirmAccountOperation(OrderEntry2.AccountOperationRequest request)
		{
			if (request == null)
				return;
			AccountOperationConfirmMessage message = new AccountOperationConfirmMessage
			{
				RequestId = request.GetRequestId(),
				OperationId = request.GetRequestId(),
				Amount = request.GetAmount(),
				CrossPrice = request.GetCrossPrice(),
				Mode = request.GetAction()
			};
			SendToVendor(message);
			request.SetResponseText(message.azpe);
		}
	}
}
