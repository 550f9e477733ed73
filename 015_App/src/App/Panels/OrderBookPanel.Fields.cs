using System.Threading;
using System.Windows.Forms;

namespace App.Panels
{
	/// <summary>
	/// The state of the order book (order history) panel: the period selector above the table (in its host
	/// panel; shown only when the server allows smart loading), the loading layer and the loading thread, the
	/// server's smart-loading switch and its longest period, and the panel's symbol and account linking switches.
	/// </summary>
	public partial class OrderBookPanel
	{
		private OrderEntry2.NewTradeSelector searchBar;
		private Panel searchHost;
		private bool searchBarAvailable;
		private Positions.WaitingController loadingIndicator;
		private Thread loadThread;
		private bool smartLoadingEnabled;
		private long smartLoadingMaxPeriod;
		private bool allowSymbolLinking;
		private bool allowAccountLinking;
	}
}
