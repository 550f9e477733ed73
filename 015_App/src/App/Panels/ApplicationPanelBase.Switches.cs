namespace App.Panels
{
    public abstract partial class ApplicationPanelBase
    {
        // Switches the panels set on themselves once, in their constructors (the omnibus blotter's panels, the
        // portfolio, report, news, gainers/losers and high/low panels, the option positions panel ...), written for
        // a panel base with more header, tab and toolbar options than this one. Nothing of this base reads them;
        // they hold what the panels set. The two with a readable counterpart here are that counterpart under
        // the panels' names.
        protected bool allowSettings { get { return AllowSettings; } set { AllowSettings = value; } }
        protected bool showMaximizeButton { get { return MaximizeButtonVisible; } set { MaximizeButtonVisible = value; } }

        public bool allowAddTabs { get; set; }
        public bool allowCloseTabs { get; set; }
        public bool allowDetach { get; set; }
        public bool allowFilter { get; set; }
        public bool allowRowPane { get; set; }
        public bool allowSelectColumns { get; set; }
        public bool allowSelectionChange { get; set; }
        public bool allowTablesAutoScrolling { get; set; }
        public bool AutoMinimize { get; set; }
        public bool autoSelectFirstGroup { get; set; }
        public bool CanBeClosed { get; set; }
        public bool CanBeHidden { get; set; }
        public bool CanBeSelected { get; set; }
        public bool canBeTemplate { get; set; }
        public bool CanSnap { get; set; }
        public bool ChildCreating { get; set; }
        public bool Creating { get; set; }
        public bool DrawingNameChangingOn { get; set; }
        public bool ExtraButtonsVisible { get; set; }
        public bool filterVisible { get; set; }
        public bool Floating { get; set; }
        public bool FloatingValue { get; set; }
        public bool harmonizeSettings { get; set; }
        public bool hasAddButtons { get; set; }
        public bool hasClearButton { get; set; }
        public bool hasMenuButtons { get; set; }
        public bool hasPosTable { get; set; }
        public bool hasToolBar { get; set; }
        public bool hasWatchButtons { get; set; }
        public bool isCloseMenuItemVisible { get; set; }
        public bool isCollapsable { get; set; }
        public bool isCompactLayout { get; set; }
        public bool IsDetachable { get; set; }
        public bool IsExternalDataSource { get; set; }
        public bool isFooterShown { get; set; }
        public bool isGroupEnabled { get; set; }
        public bool IsHideSwitchingMenu { get; set; }
        public bool isInfoPanelShown { get; set; }
        public bool IsLayoutAvailable { get; set; }
        public bool isLinkable { get; set; }
        public bool isLinkEnabled { get; set; }
        public bool isListable { get; set; }
        public bool IsMdiManaged { get; set; }
        public bool isModified { get; set; }
        public bool isPositionsCurrentDecimal { get; set; }
        public bool IsProductPanel { get; set; }
        public bool IsShouldAutoSelectNextRow { get; set; }
        public bool IsShouldFlashInstruments { get; set; }
        public bool isSyntheticsPanel { get; set; }
        public bool isThemeable { get; set; }
        public bool IsToolTipAvailabe { get; set; }
        public bool IsTrackingMarketChanges { get; set; }
        public bool IsUsingPLColumnColor { get; set; }
        public bool LoadFromCabinet { get; set; }
        public bool manageableParameters { get; set; }
        public bool MinimumMenuVisible { get; set; }
        public bool NoCloseButton { get; set; }
        public bool panelForm1_5 { get; set; }
        public bool showAccountBalance { get; set; }
        public bool showAccountsHeader { get; set; }
        public bool showCloseBtn { get; set; }
        public bool showCloseButton { get; set; }
        public bool ShowExpandButton { get; set; }
        public bool showExportButton { get; set; }
        public bool showGroupsPanel { get; set; }
        public bool showImportExport { get; set; }
        public bool ShowInMenu { get; set; }
        public bool showInWindowList { get; set; }
        public bool showMinMaxRows { get; set; }
        public bool ShowNewWindow { get; set; }
        public bool showSummary { get; set; }
        public bool showTable { get; set; }
        public bool ShowTitle { get; set; }
        public bool showTotals { get; set; }
        public bool showTotalsRow { get; set; }
        public bool ShowValue { get; set; }
        public bool ShowWindowName { get; set; }
        public bool SizeToFit { get; set; }
        public bool SnapshotMode { get; set; }
        public bool storeSettingsInTextBlock { get; set; }
        public bool TabVisible { get; set; }
        public bool ToolBarAllowClosing { get; set; }
        public bool ToolBarAllowFloating { get; set; }
        public bool ToolBarAllowMoving { get; set; }
        public bool topToolStrip { get; set; }
        public bool useFilterBox { get; set; }
            // Under other owners' panels' names: the link, settings-button and header switches this base has.
        public bool AccountLinkingEnabled { get { return AccountLinkEnabled; } set { AccountLinkEnabled = value; } }
        public bool SymbolLinkingEnabled { get { return SymbolLinkEnabled; } set { SymbolLinkEnabled = value; } }
        public bool SupportsSymbolLinking { get { return AllowSymbolLinking; } set { AllowSymbolLinking = value; } }
        public bool ShowLinking { get { return ShowLinkButton; } set { ShowLinkButton = value; } }
        public bool HasSettingsButton { get { return ShowSettingsButton; } set { ShowSettingsButton = value; } }
        public bool ShowInstrumentInName { get { return ShowInstrumentInHeader; } set { ShowInstrumentInHeader = value; } }
        public bool IsBorderless { get { return !ShowBorder; } set { ShowBorder = !value; } }

        // The same kind of set-once switches on the chart, ladder, market depth, positions, orders, trading
        // central and builder panels; nothing of the base reads them.
        public bool Activable { get; set; }
        public bool AllowsFilter { get; set; }
        public bool AllowSymbolChange { get; set; }
        public bool AllowTemplates { get; set; }
        public bool InitializeInBackground { get; set; }
        public bool IsContextMenuHidden { get; set; }
        public bool IsItModal { get; set; }
        public bool IsMenuStripItemLastState { get; set; }
        public bool IsUsingSlpTPColumnColors { get; set; }
        public bool m_mouseZoomEnabled { get; set; }
        public bool m_panelLockable { get; set; }
        public bool m_showIcons { get; set; }
        public bool m_showTradePanel { get; set; }
        public bool OrderFindOnMarket { get; set; }
        public bool RenderToBitmap { get; set; }
        public bool RestoreLayoutOnLoad { get; set; }
        public bool ShowOrderPanel { get; set; }
        public bool ShowPanelIcon { get; set; }
        public bool ShowSymbolLookup { get; set; }
        public bool ShowTradeButtons { get; set; }
        public bool SupportResizeNoData { get; set; }
        public bool SupportsTemplates { get; set; }

        // The portfolio model accounts panel's names: its load flag and resize switch are this base's
        // (IsLoading, isResizable); the others are set-once switches as above.
        protected bool isLoading { get { return IsLoading; } set { IsLoading = value; } }
        protected bool allowResize { get { return isResizable; } set { isResizable = value; } }
        public bool isReadOnly { get; set; }
        public bool isDirty { get; set; }
        public bool isVisibleInitially { get; set; }
        public bool allowSorting { get; set; }
        public bool showFilter { get; set; }
        public bool isTopLevelShell { get; set; }
        public bool allowEditing { get; set; }
        public bool showFooter { get; set; }
        public bool showHeader { get; set; }
    }
}
