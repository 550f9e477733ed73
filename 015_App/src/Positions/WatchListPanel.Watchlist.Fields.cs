using AccountSelection;
using Accounts;
using Controls2;
using Core2;
using QuickTableControls;
using Resources;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using System;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading;

namespace Positions
{
	/// <summary>
	/// The fields of WatchlistPanel that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class WatchlistPanel
	{
		private static event Action externalLinkChanged;
		private List<InstrumentItem> _savedSymbolsBeforeSettingUp;
		private string requestingInstr;
		private ToolStripMenuItem removeInstrumentMenuButton;
		private ToolStripMenuItem viewInstrumentReportMI;
		private static ITChartAdvancedExternalLink externalLink;
		private long lastwlclick; // the server time in ticks of a pending selection change, -1 when none
		private ProgressOverlay progressLitener;
		private OrderEntry2.SymbolBasketOrderList _watchlistListCtrl;
		private bool supportsLinking;
		private bool supportsSaving;
		private bool supportsAccountLinking;
		private List<ActionInfo> actions;
		private ToolStripMenuItem clearAllButton;
		private ToolStripMenuItem instrumentListsMenuButton;
		private ToolStripMenuItem showChartPanel;
		private ToolStripMenuItem showMarketDepthPanel;
		private ToolStripMenuItem showTradesPanel;
		private ToolStripMenuItem showOrderEntryPanel;
		private CancellationTokenSource requestResultInstruments;
		private bool accountLinkIn;
		private FormActivation.PanelState state;
		private int waitTime;
	}
}
