using System.Collections.Generic;

namespace OrderEntry2
{
	/// <summary>The status bar's tickets of entitlement products (subscriptions): the deal tickets panel over its own queue.</summary>
	public class EntitlementProductsDealTicketsPanelForStatusBar : com.TalnoNor.Trading.controls.element.DealTicketsPanelForStatusBar
	{
		public EntitlementProductsDealTicketsPanelForStatusBar(StatusBarControl parent, Queue<Resources.ITooltip> source)
			: base(parent, source)
		{
		}
	}
}
