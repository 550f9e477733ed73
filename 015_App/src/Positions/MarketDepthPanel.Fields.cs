using System;
using System.Collections.Generic;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.gui.panel;
using Charting;

using DepthSide = Positions.DepthSource;

namespace Positions;

/// <summary>
/// The state of the market depth panel: its depth table, menus, the selected instrument and
/// account, the colour conditions and the VWAP cell.
/// </summary>
public partial class MarketDepthPanel
{
    private Level2Panel level2Panel;

    private IInstrument instrument;

    private Account selectedAccount;

    private TradeHistory.TradeAccessResult accountFilterResult;

    private List<AccountSelection.ActionInfo> hotkeyActions = new List<AccountSelection.ActionInfo>();

    private ToolStripMenuItem addMmidMenuItem;
    private ToolStripMenuItem addPriceMenuItem;
    private ToolStripMenuItem instrInfoMenuItem;
    private ToolStripMenuItem level1MenuItem;
    private ToolStripMenuItem monitorMenuItem;
    private ToolStripMenuItem removeMmidMenuItem;
    private ToolStripMenuItem removePriceMenuItem;
    private ToolStripMenuItem showScrollMenuItem;

    private MarketDepthTabOrder.MarketDepthTabOrderManager<MarketDepthPanel> tabOrderManager;

    private bool showToolBar;
    private bool quotesVisible;
    private bool instrInfoVisible;
    private bool vertScrollVisible;
    private bool toolBarShownByLookup;

    private LotsMode lotsMode;
    private bool roundLots;
    private int lotsPrecision;

    private DepthSide orderSide;

    private double rightPanelWidthRatio;

    private string tableGroupId;
    private string tiersGroupId;
    private string monitorsGroupId;
    private string tradingGroupId;

    private List<Condition<string>> sourceConditionList;
    private bool sourceConditionWholeRow;
    // The level-2 table colours rows by these source conditions (the whole row when so set).
    internal List<Condition<string>> SourceConditions => sourceConditionList;
    internal bool ColorRowBySource => sourceConditionWholeRow;
    private List<Condition<double>> volumeConditionList;
    private bool volumeConditionWholeRow;
    // ... and by the volume conditions (the whole row when so set); whether the table shows its scroll bar.
    internal bool ColorRowByVolume => volumeConditionWholeRow;

    private OrderEntry2.DetailQuoteCell vwapCell;
    private bool vwapCellVisible;
    private string vwapCalculatingText;
    private string vwapWaitingText;
    private Interval<TimeSpan> vwapInterval;
    private Trading.Orders.VwapIndicator vwapSubscription;

    private List<double> workingQuantities;

    // The header's symbol lookup while its popup is open (the panel keeps it as the popup it shows the toolbar for).
    private AccountLookup.AdvancedSymbolLookup PopupForm;
}
