using System;
using com.TalnoNor.Trading.cache;

namespace TradeHistory
{
	/// <summary>
	/// The order entry's subscriptions on a connection: an account updated (AccountChanged), a risk plan received
	/// or updated (with the plan), and an instrument of the connection updated (the instrument cache's
	/// InstrumentUpdated, raised once the connection is ready).
	/// </summary>
	public partial class DataCache2
	{
		/// <summary>A risk plan of the connection was received or updated (after RiskPlanUpdated).</summary>
		public event Action<RiskPlan> RiskPlanChanged;

		public event InstrumentEventHandler OnUpdateInstrumentEvent
		{
			add { instrumentCache.InstrumentUpdated += value; }
			remove { instrumentCache.InstrumentUpdated -= value; }
		}
	}
}
