using Accounts;
using Controls2;
using Core2;
using QuickTableControls;
using Resources;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using System;
using com.TalnoNor.Trading.Reports;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading;

namespace Positions
{
	/// <summary>
	/// The fields of StatementPanel that its designer part declared: its controls (those that no code creates
	/// are created here, as the designer did) and its state.
	/// </summary>
	partial class StatementPanel
	{
		private WaitingController _waitingControler;
		private Panel __ShowHotkeysPanel;
		private OrderEntry2.NewTradeSelector _searcher;
		private AdvancedButton _btnRefresh;
		private ToolStripMenuItem _viewMenu;
		private ToolStripMenuItem _showTotalsMenu;
		private bool _finishSetup;
		private bool _toolBarInitialized;
		private string noDataString;
		private DateTime _lastStartTime = DateTime.MinValue;
		private DateTime _lastEndTime = DateTime.MinValue;
		private Thread StatementsLoader;
	}
}
