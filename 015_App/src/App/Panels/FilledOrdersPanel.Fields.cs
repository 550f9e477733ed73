using System.Threading;
using System.Windows.Forms;

namespace App.Panels
{
	/// <summary>
	/// The state of the filled orders panel: the period selector above the table (in its host panel), the
	/// loading layer and the thread that loads the trades, whether the totals must be recomputed, the server's
	/// smart-loading switch and its longest period, whether the toolbar (the selector) may be shown, and the
	/// panel's account and symbol linking switches.
	/// </summary>
	public partial class FilledOrdersPanel
	{
		private OrderEntry2.NewTradeSelector tradeSelector;
		private Panel selectorHost;
		private Positions.WaitingController loadingIndicator;
		private Thread loadingThread;
		private bool totalsDirty;
		private bool smartLoadingEnabled;
		private long smartLoadingMaxPeriod;
		private bool toolBarAllowed;
		private bool allowAccountLinking;
		private bool allowSymbolLinking;
	}
}
