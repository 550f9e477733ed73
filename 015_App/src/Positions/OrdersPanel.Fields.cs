using AccountSelection;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using App.Panels;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using QuickTableControls;

namespace Positions
{
    /// <summary>
    /// The orders panel's controls and state, which its pieces share. The controls that no piece
    /// creates are created here, as the designer did.
    /// </summary>
    public partial class OrdersPanel
    {
        private ToolStripMenuItem AddOcoBracketToolStripMenuItem = new ToolStripMenuItem();
        private ToolStripMenuItem AddOcoToolStripMenuItem = new ToolStripMenuItem();
        private ToolStripMenuItem CancelMenuItemTagToolStripMenuItem = new ToolStripMenuItem();
        private ToolStripMenuItem ExecuteMenuItemMamTagToolStripMenuItem = new ToolStripMenuItem();
        private ToolStripMenuItem ExecuteMenuItemTagToolStripMenuItem = new ToolStripMenuItem();
        private ToolStripMenuItem OrderModifyTagToolStripMenuItem = new ToolStripMenuItem { Tag = "panel.orders.menu.ModifyOrder" };
        private ToolStripMenuItem RemoveOcoBracketToolStripMenuItem = new ToolStripMenuItem();
        private ToolStripMenuItem RemoveOcoToolStripMenuItem = new ToolStripMenuItem();
        private ToolStripMenuItem ShowToolbarToolStripMenuItem = new ToolStripMenuItem();
        private ToolStripMenuItem UseModifyTagToolStripMenuItem = new ToolStripMenuItem();
        private CancellationTokenSource _cancellationTokenSource;
        private bool _disableClosing;
        private List<ActionInfo> actionList;
        private ChartActionToolStrip contextMenu = new ChartActionToolStrip();
        private ToolStripMenuItem dropDownMenu;
        private bool hideToolBarSetting;
        private bool isGridReady;
        private bool isLayoutReady;
        private bool isMenuMouseDown;
        private bool isTradingPanel;
        private ToolStripMenuItem menuItem1 = new ToolStripMenuItem();
        private ToolStripMenuItem menuItem10 = new ToolStripMenuItem();
        private ToolStripMenuItem menuItem11 = new ToolStripMenuItem();
        private ToolStripMenuItem menuItem2 = new ToolStripMenuItem();
        private ToolStripMenuItem menuItem3 = new ToolStripMenuItem();
        private ToolStripMenuItem menuItem4 = new ToolStripMenuItem();
        private ToolStripMenuItem menuItem5 = new ToolStripMenuItem();
        private ToolStripMenuItem menuItem6 = new ToolStripMenuItem();
        private ToolStripMenuItem menuItem7 = new ToolStripMenuItem();
        private ToolStripMenuItem menuItem8 = new ToolStripMenuItem();
        private ToolStripMenuItem menuItem9 = new ToolStripMenuItem();
        private ToolStripMenuItem miCancelAllInstGroup;
        private ToolStripMenuItem miChart;
        private ToolStripMenuItem miExecuteAsMarket;
        private ToolStripMenuItem miExecuteAsMarketGroup;
        private ToolStripMenuItem miLevel2;
        private ToolStripMenuItem miModifyGroup;
        private ToolStripMenuItem miOrderEntry;
        private ToolStripMenuItem miTrades;
        private ToolStripMenuItem miView;
        private ToolStripMenuItem miViewToolbar;
        private ToolStripMenuItem miViewTotals;
        private ButtonPanel orderSource = new ButtonPanel();
        private ApplicationPanelBase.PanelViewMode panelMode;
        private PlacedFrom placedFrom;
        private bool restrictCloseAll;
        private ToolStripMenuItem secondSubDropDownMenu = new ToolStripMenuItem();
        private bool skipAfterLinkage;
        private ToolStripMenuItem sltpmTooltip = new ToolStripMenuItem();
        private ToolStripMenuItem subDropDownMenu;
        private AdvancedButton toolBarButton1 = new AdvancedButton { IsTradingButton = true };
        private AdvancedButton toolBarButton10 = new AdvancedButton { IsTradingButton = true };
        private AdvancedButton toolBarButton11 = new AdvancedButton { IsTradingButton = true };
        private AdvancedButton toolBarButton2 = new AdvancedButton { IsTradingButton = true };
        private AdvancedButton toolBarButton3 = new AdvancedButton { IsTradingButton = true };
        private AdvancedButton toolBarButton4 = new AdvancedButton { IsTradingButton = true };
        private AdvancedButton toolBarButton5 = new AdvancedButton { IsTradingButton = true };
        private AdvancedButton toolBarButton6 = new AdvancedButton { IsTradingButton = true };
        private AdvancedButton toolBarButton7 = new AdvancedButton { IsTradingButton = true };
        private AdvancedButton toolBarButton8 = new AdvancedButton { IsTradingButton = true };
        private AdvancedButton toolBarButton9 = new AdvancedButton { IsTradingButton = true };
        private Panel toolBarPanel = new Panel();
    }
}
