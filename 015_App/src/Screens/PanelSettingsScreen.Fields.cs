using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using AlertActions;
using App.Panels;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using QuickTableControls;
using Alert = OrderTypes.Alert;
using ColumnDefinition = QuickTableControls.QuickTableColumn;

namespace Screens
{
	public partial class PanelSettingsScreen
	{
        private System.ComponentModel.IContainer components;
		/// <summary>The pages of the General tab's category list (one row of the left table each).</summary>
		enum PropertyCategory
		{
			DataStyle,
			View,
			Colors,
			Filters,
			PredefinedFilters,
			TimeScale,
			PriceScale,
			PercentScale,
			BalanceScale,
			ReturnScale,
			Alerts,
			VisualTrading,
			ChartOE,
			DataBox,
			General,
			Trading,
			TimeAndSalesChart,
			Cluster,
			MarketDepth,
			ImpulseIndicator,
			OverlayIndicator,
			Options,
			OptionChain,
			OptionsAnalyzer,
			InfoWindow,
			VolatilityLab,
			Separator,
			AllPrice,
			VolumeProfile,
			Volume,
			BarStatistics,
			ChartTimeAndSales,
			VWAP,
			VolumeDots,
			BarPattern,
			MarketDepthAdditional,
			TabOrder,
			Returns,
			Assets,
			Seasonality
		}

		/// <summary>Where Apply sends the settings: the edited panel, or also the other panels of its kind.</summary>
		enum ApplyMode
		{
			Current,
			All,
			Workspace,
			Grid,
			AllGrid
		}

		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton saveLayoutButton;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip tabStrip;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton addCustomColumnButton;
		private AdvancedTabItem generalTab;
		private System.Windows.Forms.Panel generalPanel;
		private AdvancedTabItem columnsTab;
		private System.Windows.Forms.Panel columnsPanel;
		private AdvancedTabItem coloringTab;
		private System.Windows.Forms.Panel coloringPanel;
		private AdvancedTabItem alertsTab;
		private System.Windows.Forms.Panel alertsPanel;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton applyButton;
		private ToolStripMenuItem applyToAllItem;
		private ToolStripMenuItem applyToWorkspaceItem;
		private ToolStripMenuItem applyToGridItem;
		private ToolStripMenuItem applyToAllGridItem;
		private ToolStripMenuItem setAsDefaultItem;
		private ToolStripMenuItem resetToDefaultItem;
		private ToolStripMenuItem resetToFactoryItem;
		private QuickTable columnsGrid;
		private AdvancedControls.AdvancedPanel columnsLeftPanel;
		private QuickTable propertyGrid;
		private AdvancedControls.AdvancedPanel generalLeftPanel;
		private AlertBaseManager alertsTable;
		private ActionBaseManager alertActionsTable;
		private AlertFooterManager alertFooter;
		private ConditionBaseManager alertConditionsTable;
		private ConditionBaseManager alertFiltersTable;
		private System.Windows.Forms.Panel generalFillPanel;
		private AlertBaseManager coloringAlertsTable;
		private AdvancedControls.AdvancedPanel coloringLeftPanel;
		private ConditionBaseManager coloringConditionsTable;
		private System.Windows.Forms.Panel coloringFillTopPanel;
		private List<ColumnDefinition> editableColumns;
		private List<Alert> regularAlerts;
		private List<Alert> coloringRules;
		private AdvancedControls.AdvancedScrollablePanel categoryScrollablePanel;
		private AdvancedControls.AdvancedPanel mainPanel;
		private AdvancedControls.AdvancedScrollablePanel coloringScrollablePanel;
		private ArrayList commonProperties;
		private AdvancedControls.AdvancedScrollablePanel columnsScrollablePanel;
		private AdvancedControls.AdvancedPanel coloringFillBottomPanel;
		private AdvancedControls.AdvancedPanel bottomPanel;
		private System.Windows.Forms.Panel columnsLeftAddButtonPanel;
		private System.Windows.Forms.Panel columnsFillPanel;
		private System.Windows.Forms.Panel coloringFillPanel;
		private PropertyCategory selectedCategory;
		private int alertsCount;
		private int coloringCount;
		/// <summary>The panel whose settings the screen edits.</summary>
		private ApplicationPanelBase targetPanel;
		/// <summary>The panel's table (its columns), null when it has none.</summary>
		private IQuickTableHost sourceColumns;
		private ArrayList panelProperties;
		private ArrayList coloringProperties;
		/// <summary>The table's filter and search alerts, edited on the General tab.</summary>
		private Alert primaryAlert;
		private Alert secondaryAlert;
		private Alert selectedColoringAlert;
		/// <summary>The columns selected on the Columns tab, whose common settings are edited together.</summary>
		private List<ColumnDefinition> selectedPanels;
		private bool hasPendingChanges;
		private bool suppressColumnEvents;
		private bool pendingCallback;
		private bool isClosed;
	}
}
