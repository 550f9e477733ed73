using System.Collections.Generic;
using System.Linq;
using OrderTypes;
using TradeHistory;

namespace Charting
{
	/// <summary>
	/// The account operations awaiting the operator (the connections' operation records, message 78), and
	/// their arrivals and changes (the manager's AccountOperationInfo event).
	/// </summary>
	public partial class UserSession
	{
		public void AddAccountOperationHandler(AccountOperationHandler handler)
		{
			TradingDataManager manager = this.Manager;
			if (manager != null && handler != null)
			{
				manager.AccountOperationInfo += handler;
			}
		}

		public void RemoveAccountOperationHandler(AccountOperationHandler handler)
		{
			TradingDataManager manager = this.Manager;
			if (manager != null && handler != null)
			{
				manager.AccountOperationInfo -= handler;
			}
		}

		/// <summary>The operations received so far on all connections, oldest first.</summary>
		public List<AccountOperationRecord> GetAccountOperations()
		{
			TradingDataManager manager = this.Manager;
			if (manager == null)
			{
				return new List<AccountOperationRecord>();
			}
			return manager.CollectAccountOperationInfos().OrderBy(r => r.Time).ToList();
		}
	}
}
