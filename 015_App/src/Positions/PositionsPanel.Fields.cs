using AccountSelection;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using QuickTableControls;

namespace Positions
{
	/// <summary>
	/// The positions panel's controls and state, which its pieces share. The controls that no piece
	/// creates are created here, as the designer did; the menu items of that kind have no
	/// localization key (an empty Tag), as no piece puts them in a menu.
	/// </summary>
	public partial class PositionsPanel
	{
		// The user's session (the application context) the panel reads its settings and rights from.
		private global::Trading.Core.AppContext Session { get { return Core2.AppContext.AppSession(); } }
		// The close-all dialogs kept per owner (one dialog an owner).
		private static Hashtable mutualClosingForms = new Hashtable();
		private Dictionary<string, IPosition> _addedEventWaitingGroups = new Dictionary<string, IPosition>();
		private CancellationTokenSource _populateCancellationTokenSource;
		private bool _populatedByGroupEvents;
		private bool _populating;
		private bool _primaryInstrumentSaved;
		private static Hashtable _releasedIds;
		private Dictionary<string, IPosition> _removedEventWaitingGroups = new Dictionary<string, IPosition>();
		private ToolStripMenuItem abandonMenuItem = new ToolStripMenuItem();
		private AdvancedButton actionButton1;
		private AdvancedButton actionButton10;
		private AdvancedButton actionButton11;
		private AdvancedButton actionButton12;
		private AdvancedButton actionButton13;
		private AdvancedButton actionButton2;
		private AdvancedButton actionButton3;
		private AdvancedButton actionButton4;
		private AdvancedButton actionButton5;
		private AdvancedButton actionButton6;
		private AdvancedButton actionButton7;
		private AdvancedButton actionButton8;
		private AdvancedButton actionButton9;
		private List<ActionInfo> actionList;
		private ChartActionToolStrip actionToolStrip;
		private ToolStripDropDownButton actionsDropDown;
		private ToolStripMenuItem adminMenuItem = new ToolStripMenuItem { Tag = string.Empty };
		private ToolStripMenuItem allocateSharesMenuItem = new ToolStripMenuItem { Tag = string.Empty };
		private ToolStripMenuItem breakevenButtonMI = new ToolStripMenuItem();
		private ToolStripMenuItem breakevenMenuItem;
		private AdvancedButton breakevenSelectedToolStripButton = new AdvancedButton();
		private ToolStripMenuItem breakevenStripMenuItem = new ToolStripMenuItem();
		private Panel buttonsPanel;
		private ToolStripMenuItem byGroupMenuItem = new ToolStripMenuItem();
		private ToolStripMenuItem cancelExerciseOptionMenuItem;
		private AdvancedButton cb_breakeven = new AdvancedButton();
		private AdvancedButton cb_closeAll = new AdvancedButton();
		private AdvancedButton cb_closeCLXAll = new AdvancedButton();
		private AdvancedButton cb_closeCLXForInstrument = new AdvancedButton();
		private AdvancedButton cb_closeForInstrument = new AdvancedButton();
		private AdvancedButton cb_closeLong = new AdvancedButton();
		private AdvancedButton cb_closeNegative = new AdvancedButton();
		private AdvancedButton cb_closePositive = new AdvancedButton();
		private AdvancedButton cb_closeSelected = new AdvancedButton();
		private AdvancedButton cb_closeShort = new AdvancedButton();
		private AdvancedButton cb_reverseAll = new AdvancedButton();
		private AdvancedButton cb_reverseForInstrument = new AdvancedButton();
		private AdvancedButton cb_reverseSelected = new AdvancedButton();
		private ToolStripMenuItem closeAccountsMenuItem = new ToolStripMenuItem();
		private AdvancedButton closeAllButton = new AdvancedButton();
		private ToolStripMenuItem closeAllButtonMI = new ToolStripMenuItem();
		private ToolStripMenuItem closeAllBySymbolMenuItem;
		private ToolStripMenuItem closeAllForAccountMenuItem;
		private ToolStripMenuItem closeAllForGroupMenuItem;
		private ToolStripMenuItem closeAllMenuItem;
		private ToolStripMenuItem closeAllStripMenuItem = new ToolStripMenuItem();
		private AdvancedButton closeAllToolStripButton = new AdvancedButton();
		private AdvancedButton closeByButton = new AdvancedButton();
		private ToolStripDropDownButton closeByDropDown;
		private ToolStripMenuItem closeByMenuItem = new ToolStripMenuItem { Tag = string.Empty };
		private ToolStripMenuItem closeByOrderEntryMenuItem;
		private ToolStripMenuItem closeCLXAllButtonMI = new ToolStripMenuItem();
		private ToolStripMenuItem closeCLXForInstrumentButtonMI = new ToolStripMenuItem();
		private ToolStripDropDownButton closeDropDown;
		private ToolStripMenuItem closeForInstrumentButtonMI = new ToolStripMenuItem();
		private ToolStripMenuItem closeForInstrumentStripMenuItem = new ToolStripMenuItem();
		private AdvancedButton closeForInstrumentToolStripButton = new AdvancedButton();
		private ToolStripMenuItem closeGroupMenuItem = new ToolStripMenuItem();
		private ToolStripMenuItem closeInstrumentsMenuItem = new ToolStripMenuItem();
		private ToolStripMenuItem closeLimitMenuItem = new ToolStripMenuItem();
		private AdvancedButton closeLongButton = new AdvancedButton();
		private ToolStripMenuItem closeLongButtonMI = new ToolStripMenuItem();
		private ToolStripMenuItem closeLongMenuItem = new ToolStripMenuItem { Tag = string.Empty };
		private ToolStripMenuItem closeLongStripMenuItem = new ToolStripMenuItem();
		private AdvancedButton closeLongToolStripButton = new AdvancedButton();
		private ToolStripMenuItem closeLossMenuItem = new ToolStripMenuItem();
		private ToolStripMenuItem closeMamMenuItem = new ToolStripMenuItem();
		private ToolStripMenuItem closeMarketMenuItem = new ToolStripMenuItem();
		private bool closeMenuAllowed;
		private ToolStripMenuItem closeMenuItem;
		private ToolStripSeparator closeMenuSeparator = new ToolStripSeparator();
		private AdvancedButton closeNegativeButton = new AdvancedButton();
		private ToolStripMenuItem closeNegativeButtonMI = new ToolStripMenuItem();
		private ToolStripMenuItem closeNegativeMenuItem = new ToolStripMenuItem { Tag = string.Empty };
		private ToolStripMenuItem closeNegativeStripMenuItem = new ToolStripMenuItem();
		private AdvancedButton closeNegativeToolStripButton = new AdvancedButton();
		private PlacedFrom closePlacedFrom;
		private AdvancedButton closePositiveButton = new AdvancedButton();
		private ToolStripMenuItem closePositiveButtonMI = new ToolStripMenuItem();
		private ToolStripMenuItem closePositiveStripMenuItem = new ToolStripMenuItem();
		private AdvancedButton closePositiveToolStripButton = new AdvancedButton();
		private ToolStripMenuItem closeProfitMenuItem = new ToolStripMenuItem();
		private AdvancedButton closeSelectedButton = new AdvancedButton();
		private ToolStripMenuItem closeSelectedButtonMI = new ToolStripMenuItem();
		private ToolStripMenuItem closeSelectedMenuItem;
		private ToolStripMenuItem closeSelectedStripMenuItem = new ToolStripMenuItem();
		private AdvancedButton closeSelectedToolStripButton = new AdvancedButton();
		private AdvancedButton closeShortButton = new AdvancedButton();
		private ToolStripMenuItem closeShortButtonMI = new ToolStripMenuItem();
		private ToolStripMenuItem closeShortMenuItem = new ToolStripMenuItem { Tag = string.Empty };
		private ToolStripMenuItem closeShortStripMenuItem = new ToolStripMenuItem();
		private AdvancedButton closeShortToolStripButton = new AdvancedButton();
		private ToolStripMenuItem clxAllStripMenuItem = new ToolStripMenuItem();
		private AdvancedButton clxAllToolStripButton = new AdvancedButton();
		private ToolStripMenuItem clxForInstrumentStripMenuItem = new ToolStripMenuItem();
		private AdvancedButton clxForInstrumentToolStripButton = new AdvancedButton();
		private TradingInstrument currentInstrument;
		private ToolStripMenuItem displayTradesMenuItem;
		private ToolStripMenuItem doubleMenuItem = new ToolStripMenuItem { Tag = string.Empty };
		private ToolStripMenuItem exerciseMenuItem = new ToolStripMenuItem();
		private ToolStripMenuItem exerciseOptionMenuItem;
		private AdvancedButton exportButton = new AdvancedButton();
		private Panel greySep = new Panel();
		// The header strip's menu is the action strip the constructor makes.
		private ContextMenuStrip headerContextMenu { get { return actionToolStrip; } set { actionToolStrip = (ChartActionToolStrip)value; } }
		private Panel headerPanel = new Panel();
		private Panel helpLabelButtonsPanel = new Panel();
		private bool hideWhenGroupInactive;
		private ToolStripMenuItem importPositionsMenuItem;
		private bool keepMenuOpen;
		private Label labelForHelp = new Label();
		private ToolStripMenuItem menuItem1;
		private ToolStripMenuItem menuItem10;
		private ToolStripMenuItem menuItem11;
		private ToolStripMenuItem menuItem12;
		private ToolStripMenuItem menuItem13;
		private ToolStripMenuItem menuItem2;
		private ToolStripMenuItem menuItem3;
		private ToolStripMenuItem menuItem4;
		private ToolStripMenuItem menuItem5;
		private ToolStripMenuItem menuItem6;
		private ToolStripMenuItem menuItem7;
		private ToolStripMenuItem menuItem8;
		private ToolStripMenuItem menuItem9;
		private ToolStripMenuItem menuItemBreakeven = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemClose = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemCloseAllBySymbol = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemCloseAllForAccount = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemCloseAllForGroup = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemCloseByOe = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemCloseOptions = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemCloseSelected = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemCreateIceBergTakeOrders = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemReverse = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemReverseAllBySymbol = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemReverseAllForAccount = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemReverseSelected = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemRunTrailingStop = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemRunTrailingStopCustomSl = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemSelection1 = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemSelection2 = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemSelection3 = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemSelection4 = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemSendReverseOrders = new ToolStripMenuItem();
		private ToolStripMenuItem menuItemShowHideColumns = new ToolStripMenuItem();
		private ToolStripSeparator menuSeparator1;
		private ToolStripSeparator menuSeparator2;
		private ToolStripSeparator menuSeparator3;
		private ToolStripSeparator menuSeparator4;
		private ToolStrip menuStrip = new ToolStrip();
		private AdvancedButton modifyButton = new AdvancedButton();
		private ToolStripMenuItem modifyContextMenuItem = new ToolStripMenuItem();
		private ToolStripMenuItem modifyGroupMenuItem;
		private ToolStripMenuItem modifyMenuItem;
		private ToolStripMenuItem modifyProductTypeMenuItem;
		private ToolStripMenuItem mutualCloseMenuItem = new ToolStripMenuItem { Tag = string.Empty };
		private ToolStripMenuItem mutualMenuItem;
		private AdvancedButton openPositionsDialogButton = new AdvancedButton();
		private ButtonPanel orderButtonPanel;
		private Panel panelClosed;
		private AdvancedButton partialCloseButton = new AdvancedButton();
		private ToolStripMenuItem partialCloseMenuItem = new ToolStripMenuItem { Tag = string.Empty };
		private ConcurrentDictionary<string, IPosition> pendingAdds;
		private List<Order> pendingOrders;
		private object pendingOrdersLock;
		private ConcurrentDictionary<string, IPosition> pendingRemovals;
		private ToolStripMenuItem placeOrderMenuItem = new ToolStripMenuItem { Tag = string.Empty };
		private PlacedFrom placedFrom;
		private ToolStripMenuItem positionsAdminMenuItem = new ToolStripMenuItem();
		private ToolStripMenuItem productTypeQtyMenuItem = new ToolStripMenuItem();
		private ToolStripMenuItem quickSltpMenuItem;
		private AdvancedButton reverseAllButton = new AdvancedButton();
		private ToolStripMenuItem reverseAllButtonMI = new ToolStripMenuItem();
		private ToolStripMenuItem reverseAllBySymbolMenuItem;
		private ToolStripMenuItem reverseAllForAccountMenuItem;
		private ToolStripMenuItem reverseAllMenuItem;
		private ToolStripMenuItem reverseAllStripMenuItem = new ToolStripMenuItem();
		private AdvancedButton reverseAllToolStripButton = new AdvancedButton();
		private ToolStripMenuItem reverseForInstrumentButtonMI = new ToolStripMenuItem();
		private ToolStripMenuItem reverseForInstrumentStripMenuItem = new ToolStripMenuItem();
		private AdvancedButton reverseForInstrumentToolStripButton = new AdvancedButton();
		private ToolStripMenuItem reverseMenuItem;
		private AdvancedButton reverseSelectedButton = new AdvancedButton();
		private ToolStripMenuItem reverseSelectedButtonMI = new ToolStripMenuItem();
		private ToolStripMenuItem reverseSelectedMenuItem;
		private ToolStripMenuItem reverseSelectedStripMenuItem = new ToolStripMenuItem();
		private AdvancedButton reverseSelectedToolStripButton = new AdvancedButton();
		private ToolStripMenuItem rollbackMenuItem;
		private bool savedInstrument;
		private SearchStripPanel searchPanel;
		private ToolStripMenuItem showChartMenuItem;
		private ToolStripMenuItem showCloseAllButtonItem = new ToolStripMenuItem();
		private ToolStripMenuItem showCloseByButtonItem = new ToolStripMenuItem();
		private ToolStripMenuItem showCloseLongButtonItem = new ToolStripMenuItem();
		private ToolStripMenuItem showCloseNegativeButtonItem = new ToolStripMenuItem();
		private ToolStripMenuItem showClosePositiveButtonItem = new ToolStripMenuItem();
		private ToolStripMenuItem showCloseSelectedButtonItem = new ToolStripMenuItem();
		private ToolStripMenuItem showCloseShortButtonItem = new ToolStripMenuItem();
		private ToolStripMenuItem showExportButtonItem = new ToolStripMenuItem();
		private ToolStripMenuItem showMarketDepthMenuItem;
		private ToolStripMenuItem showModifyButtonItem = new ToolStripMenuItem();
		private ToolStripMenuItem showOrderEntryMenuItem;
		private ToolStripMenuItem showPartialCloseButtonItem = new ToolStripMenuItem();
		private ToolStripMenuItem showReverseAllButtonItem = new ToolStripMenuItem();
		private ToolStripMenuItem showReverseSelectedButtonItem = new ToolStripMenuItem();
		private ToolStripMenuItem showSltpButtonItem = new ToolStripMenuItem();
		private ToolStripMenuItem showTimeAndSalesMenuItem;
		private ToolStripMenuItem showToolBarMenuItem = new ToolStripMenuItem();
		private ToolStripMenuItem showToolbarMenuItem;
		private ToolStripMenuItem showTotalsMenuItem;
		private bool showZeroPositions;
		private ToolStripMenuItem showZeroPositionsMenuItem = new ToolStripMenuItem();
		private AdvancedButton sltpButton = new AdvancedButton();
		private TableLayoutPanel tableLayoutPanel = new TableLayoutPanel();
		private ToolStrip toolbarButtonsMenu = new ToolStrip();
		private ToolStripDropDownButton toolsDropDown;
		private AdvancedLabel totalLabel;
		private ToolStripMenuItem transferMenuItem = new ToolStripMenuItem { Tag = string.Empty };
		private ButtonScrollPanel vertScrollbar = new ButtonScrollPanel();
		private ToolStripMenuItem viewMenuItem;
		private bool IsInitialLoad;

		/// <summary>Where the panel's close requests say they come from (the quote panel or a group close).</summary>
		private PlacedFrom ClosedFromPlace;

		/// <summary>The instrument linked out again once the panel has restored its primary instrument.</summary>
		private TradingInstrument Trash;

		/// <summary>Whether the toolbar may be shown at all (the toolbar item is not hidden by the localization).</summary>
		private bool ToolbarAllowed;

		private bool CanShowToolBar
		{
			get { return ToolbarAllowed; }
		}
	}
}
