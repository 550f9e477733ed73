/*
 * Builds and runs a dockable trading panel form. The instance constructor sets the field defaults,
 * lays out the form and wires two context menus. Right-clicking opens an empty ContextMenuStrip
 * whose handlers show the separate popupMenu at the cursor. When popupMenu opens, preparePopup
 * sets item visibility, checks and availability from PositionStore, feature toggles and localizer
 * hiding rules. The items come from BuildPopupMenu and preparePopup null-checks them, so unbuilt
 * items are skipped. The Group By submenu is built lazily from the store's columns, and its clicks
 * set PositionStore.SortColumnIndex2 and queue a regroup.
 */
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using AccountSelection;
using Bindings2;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Menus;
using QuickTableControls;
using Resources;
using Screens;
using LorbeVik.Cache.Instruments;
using InstrumentKey = App.Panels.ApplicationPanelBase.ButtonState;

namespace App.Panels
{
    [ScreenName("ApplicationPanelNew")]
    public abstract partial class ApplicationPanelBase : Docking2.FormBase, IPropertyProvider, IDockable, IQuoteListener, IPanelProvider, IThemeable, ChartSymbol
    {
        #region Constructor / Destructor

        /// <summary>
        /// Initializes a new instance of the <see cref="ApplicationPanelBase"/> class.
        /// </summary>
        /// <param name="app">The app.</param>
        /// <param name="satelite">if set to <c>true</c> [satelite].</param>
        public ApplicationPanelBase(global::Charting.AppContext app, bool satelite)
		{
            // Defaults are assigned before InitializeComponentLayout and before app and satellite
            // are stored, so every later step of this constructor already sees them.
            DragStartPoint = Point.Empty;
            isVisibleFlag = true;
            isEnabledFlag = true;
            statusKind = FormActivation.PanelState.Ready;
            notAllowedText = "Not allowed";
            notAllowedCaptionKey = "panel.caption.NotAllowedMode";
            loadingText = "Loading Data..";
            pendingIndex = -1;
            isAutoSized = true;
            isAutoHeight = true;
            isMenuEnabled = true;
            // popupMenu is the menu the user actually sees; the ChartActionToolStrip assigned to
            // ContextMenuStrip below has no items and only acts as a trigger that shows popupMenu.
            popupMenu = new ChartActionToolStrip();
            headerColor = Color.FromArgb(183, 206, 255);
            captionText = "";
            isTitleShown = true;
            defaultSize = new Size(200, 150);
            IsDragLocked = true;
            isGridVisible = true;
            isSortable = true;
            isFilterable = true;
            isResizable = true;
            dockMode = App.Panels.ResizeDirections.Document;
            isDraggable = true;
            isCollapsible = true;
            isPinnable = true;
            isCloseable = true;
            // The header button rectangles start as the same 16x16 square at the origin or as
            // empty rectangles, so until they are laid out a point such as (5,5) hit-tests as
            // Close because that check comes first.
            closeButtonRect = new Rectangle(0, 0, 16, 16);
            closeZone = new Rectangle(0, 0, 16, 16);
            maximizeButtonRect = new Rectangle(0, 0, 16, 16);
            helpButtonRect = new Rectangle(0, 0, 16, 16);
            dockZone = Rectangle.Empty;
            fullsizeButtonRect = Rectangle.Empty;
            accountLinkButtonRect = new Rectangle(0, 0, 16, 16);
            lockZone = Rectangle.Empty;
            headerRect = Rectangle.Empty;
            showHeaderFlag = true;
            useCompactPadding = true;
            headerRowCount = 11;
            columnManagerAvailable = true;
            enableNew = true;
            rowsA = new List<OrderTypes.ConditionGroup>();
            rowsB = new List<OrderTypes.ConditionGroup>();
            legacyItems = new ArrayList();
            firstIndex = -1;
            secondIndex = -1;
            zoomLevel = 1;
            instrumentList = new List<AccountLookup.AccountLookup2>();
            primaryKind = AppTitles.Primary;
            secondaryKind = AppTitles.Secondary;
            selectedKey = "";
            isExportAvailable = true;

            // The app and satellite flag are stored only after the base layout is initialized;
            // isSatellite later stops PositionOnScreen from correcting an off-screen location.
            InitializeComponentLayout();
            application = app;
            isSatellite = satelite;

			Icon = Localizer.GetIcon("resources.Icon.ico");

			InitializeStyle();
			StartPosition = FormStartPosition.Manual;
			DockAreas = WeifenLuo.WinFormsUI.Docking.DockAreas.DockLeft | WeifenLuo.WinFormsUI.Docking.DockAreas.DockRight | WeifenLuo.WinFormsUI.Docking.DockAreas.DockTop | WeifenLuo.WinFormsUI.Docking.DockAreas.DockBottom | WeifenLuo.WinFormsUI.Docking.DockAreas.Document;
			AllowDrop = true;
			KeyPreview = true;
			SubscribeKeyPanel();
			SetStyle(ControlStyles.Selectable, true);

			AutoScaleMode = AutoScaleMode.None;

			// popupMenu1_OnPrepare forwards to preparePopup; OnPopupOpening also calls
			// popupMenu.OnPrepare through menu_TrackingPopup each time the popup opens.
			popupMenu.AddPrepareHandler(popupMenu1_OnPrepare);
			popupMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
			ChartActionToolStrip menu = new ChartActionToolStrip();
			menu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
			ContextMenuStrip = menu;
			// The Opened subscription calls show_Popup directly, while OnContextMenuOpening
			// forwards to it only when statusKind is Ready.
			menu.Opened += show_Popup;
			menu.Opening += OnContextMenuOpening;

			popupMenu.Opening += OnPopupOpening;
			popupMenu.ShowItemToolTips = true;

			ContextMenuStrip = menu;

			// The panel is registered with access control only when that singleton exists at
			// construction time; a later-created instance is not told about this panel here.
			if (AccessControl.Instance != null)
			{
				AccessControl.Instance.Register(this);
			}

			Localize();

			infoLabel = new AdvancedLabel();
			infoLabel.AutoSize = false;
			infoLabel.Size = Size;
			infoLabel.Location = new Point(0, 0);
			infoLabel.TextAlign = ContentAlignment.MiddleCenter;
			infoLabel.Dock = DockStyle.None;

			// The overlay is sized to the form's size at construction and uses Dock None, so it
			// does not follow later resizes on its own; it stays hidden until the locker shows it.
			overlayPanel = new Panel();
			overlayPanel.AutoSize = false;
			overlayPanel.Size = Size;
			overlayPanel.Location = new Point(0, 0);
			overlayPanel.Dock = DockStyle.None;
			overlayPanel.Visible = false;
			Controls.Add(overlayPanel);

			overlayHelper = new Overlays.PanelLocker(overlayPanel);
			ThemeChanged();
			// Set last so the IsInitialized getter reports true only after construction finishes,
			// and even then only outside arrangement load mode.
			IsInitialized = true;
		}

        #endregion

        /// <summary>
        /// Restores the default and automatic layouts stored for this panel, keyed by ToString();
        /// it does nothing when there is no PositionStore.
        /// </summary>
        public virtual void ResetToDefaults()
		{
			if (PositionStore == null)
				return;
			
			var el = Accounts.TemplateStore.Instance.GetDefaultLayout(ToString());
			var elAuto = Accounts.TemplateStore.Instance.GetAutoLayout(ToString());
			if (el != null)
				PositionStore.LoadLayoutFromXMLNode(el, true);
			// The auto layout is loaded after the default one, so it is applied on top of whatever
			// the default layout set.
			if(elAuto != null)
				PositionStore.LoadLayoutFromXMLNode(elAuto, true);
			// The store is refreshed only when at least one layout was found; with neither layout,
			// the current table is left untouched.
			if (el != null || elAuto != null)
			{
				PositionStore.RefreshAlerts();
				PositionStore.Invalidate();
				PositionStore.SortRows();
				PositionStore.RefreshColumns();
			}
		}
        /// <summary>
        /// Runs once per process before first use of the type and sets state shared by every panel
        /// instance, including the instrument cache and account list.
        /// </summary>
        static ApplicationPanelBase()
        {
            DefaultColumnNames = new List<string> { "symbol", "account", "guid", "SymbolLinkColor", "topMostApplicationLevel", "isDetached" };
            TextFormat = new StringFormat()
            {
                LineAlignment = StringAlignment.Center,
                Trimming = StringTrimming.EllipsisCharacter,
                FormatFlags = StringFormatFlags.LineLimit
            };
            instrumentCache = new ConcurrentDictionary<InstrumentKey, InstrumentDescription>();
            accountList = new List<Account>();
            defaultState = default(InstrumentKey);
            activeMenu = null;
            pendingCallback = null;
            isPopupSuppressed = false;

            LoadThemeResources();
            // The theme handler is registered once here rather than per instance, so shared theme
            // resources are reloaded once per theme change.
            ThemeManager.Instance.AddThemeChangedHandler(new AppHost.ThemeChangedHandler(LoadThemeResources));
        }
        

		public bool IsInitialized {
			get
			{
                // During arrangement loading every panel reports not initialized, whatever the
                // stored flag says.
                if (Utils.ArrangmentLoadMode) return false;
                return isInitializedFlag;
			}
			set {
				isInitializedFlag = value;
			}
        }

		/// <summary>
		/// The first rectangle containing the point wins, in the order shown, so overlapping zones
		/// resolve to the earlier entry. With the constructor's initial values, (5,5) lies in the
		/// close, close-zone, maximize, account-link and help rectangles and returns Close.
		/// </summary>
		private App.Panels.HeaderButton HitTestBorder2(Point pt)
		{
			if (closeButtonRect.Contains(pt))
			{
				return App.Panels.HeaderButton.Close;
			}
			if (closeZone.Contains(pt))
			{
				return App.Panels.HeaderButton.CloseZone;
			}
			if (maximizeButtonRect.Contains(pt))
			{
				return App.Panels.HeaderButton.Maximize;
			}
			if (accountLinkButtonRect.Contains(pt))
			{
				return App.Panels.HeaderButton.AccountLink;
			}
			if (dockZone.Contains(pt))
			{
				return App.Panels.HeaderButton.Dock;
			}
			if (lockZone.Contains(pt))
			{
				return App.Panels.HeaderButton.Lock;
			}
			if (helpButtonRect.Contains(pt))
			{
				return App.Panels.HeaderButton.Help;
			}
            // Buttons checked above take precedence over the header area, but fullsizeButtonRect
            // is tested after headerRect, so a point in both returns Header.
            if (headerRect.Contains(pt))
            {
                return App.Panels.HeaderButton.Header;
            }
            if (fullsizeButtonRect.Contains(pt))
            {
                return App.Panels.HeaderButton.FullSize;
            }
            return App.Panels.HeaderButton.None;
		}

		private void InitializeStyle()
		{
			// Setting HasHeader runs UpdatePadding; with useCompactPadding already true, this
			// gives Padding (5, 2, 5, 5).
			HasHeader = false;
			SetStyle(ControlStyles.ResizeRedraw, true);
			DoubleBuffered = true;
		}

		public Padding PanelPadding
		{
			get { return Padding; }
			set { }
		}

		public void SetPanelPadding(Padding padding)
		{
			Padding = padding;
		}

		public bool HasHeader
		{
			get { return showHeaderFlag; }
			set
			{
				showHeaderFlag = value;
				UpdatePadding();
			}
		}

		/// <summary>
		/// The header adds to the top padding. Compact with header gives (5, 31, 5, 5) and compact
		/// without gives (5, 2, 5, 5). Non-compact with header gives (3, 32, 3, 3).
		/// </summary>
		internal virtual void UpdatePadding()
		{
			if (useCompactPadding)
				Padding = new Padding(5, 2 + (showHeaderFlag ? 29 : 0), 5, 5);
			else
				Padding = new Padding(3, 2 + (showHeaderFlag ? 30 : 0), 3, 3);
		}

		protected override void OnLoad(EventArgs e)
		{
			if (LinkedAccounts != null && LinkedAccounts.Count > 0 && isAccountLinkable)
			{
				bool wasPropagating = isPropagatingAccounts;
				// Incoming account links are applied before base.OnLoad. Any exception from
				// linking is swallowed so the form still loads, and the previous propagation flag
				// is restored in finally so nested linking calls see the right state.
				try
				{
					isPropagatingAccounts = true;
					AccountLinking_In(LinkedAccounts, this);
				}
				catch
				{
				}
				finally
				{
					isPropagatingAccounts = wasPropagating;
				}
			}

			base.OnLoad(e);

			// Setting the float window's width up and back by one leaves its size unchanged but
			// makes it go through a resize for the newly loaded content.
			if (CurrentDockState == WeifenLuo.WinFormsUI.Docking.DockState.Float)
			{
				Pane.FloatWindow.Width++;
				Pane.FloatWindow.Width--;
			}
		}

		private void OnContextMenuOpening(object sender, CancelEventArgs e)
		{
			if (statusKind == FormActivation.PanelState.Ready)
				show_Popup(null, e);
		}

		/// <summary>
		/// Centers the panel on the screen containing the center of the given rectangle, falling
		/// back to the primary screen. Example: a rectangle (0,0,1000,800) has center (500,400); on
		/// a working area (0,0,1920,1040) a 200x150 panel goes to (860,445).
		/// </summary>
		public void PositionOnScreen(Rectangle location)
		{
			Point center = new Point(location.Left + location.Width / 2, location.Top + location.Height / 2);
			Screen target = Screen.PrimaryScreen;
			foreach (Screen screen in Screen.AllScreens)
			{
				if (screen.Bounds.Contains(center))
				{
					target = screen;
					break;
				}
			}

			Rectangle workingArea = target.WorkingArea;
			SetLocation(workingArea.Left + workingArea.Width / 2 - Width / 2, workingArea.Top + workingArea.Height / 2 - Height / 2);

			// The popup-location correction applies only to non-satellite panels with linking
			// enabled and a created handle, and only when the top-left corner falls outside the
			// working area.
			if (!isSatellite && IsLinkingEnabled && IsHandleCreated && !workingArea.Contains(Location))
			{
				Location = AdvancedComboBox.CorrectPopupLocation(null, Bounds, false);
			}
		}

		public void PositionOnOwner()
		{
			// The main form's bounds are the fallback when the panel has no Owner.
			Rectangle ownerBounds = MainForm.Instance.Bounds;
			if (Owner != null)
				ownerBounds = Owner.Bounds;
			PositionOnScreen(ownerBounds);
		}

		/// <summary>
		/// Sets the base client size and the form name; the name matches the ScreenName attribute
		/// on the class.
		/// </summary>
		private void InitializeComponentLayout()
		{
            components = new System.ComponentModel.Container();
            new System.ComponentModel.ComponentResourceManager(typeof(ApplicationPanelBase));
            SuspendLayout();
            AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            ClientSize = new System.Drawing.Size(695, 314);
            Name = "ApplicationPanelNew";
            StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            ResumeLayout(false);
        }



		/// <summary>
		/// Builds the standard items into a list and adds them to popupMenu in one AddRange call;
		/// the addBottomMenu hook then lets subclasses append after them.
		/// </summary>
		public void BuildPopupMenu(bool addMnNew)
		{
			List<ToolStripItem> toolStripItems = new List<ToolStripItem>();
			// The leading separator is added only when the menu already holds items, so a fresh
			// menu does not start with a separator.
			if (popupMenu.Items.Count > 0)
				toolStripItems.Add(new ToolStripSeparator());

			settingsMenuItem = new ChartMenuItem(global::Charting.Localization2.Translate("panel.menu.view.layout.Settings"));
            settingsMenuItem.ShowShortcutKeys = false;
			settingsMenuItem.Click += clickProperties;
			settingsMenuItem.Tag = "panel.menu.view.layout.Settings";
			settingsMenuItem.MergeIndex = 7;

            if (FeatureToggles.IsAdvancedGridEnabled())
            {
                filterManagerMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.menu.filter.Manager"));
                filterManagerMenuItem.Click += clickFilter;
                filterManagerMenuItem.Tag = "panel.menu.filter.Manager";
                filterManagerMenuItem.MergeIndex = 6;
                toolStripItems.Add(filterManagerMenuItem);
            }

            // Watchlist panels get no symbol info item from this method.
            if (!(this is Positions.WatchlistPanel))
            {
                AddSymbolInfoMenu(toolStripItems);
            }
            findMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.menu.filter.Find"), null, clickFind)
			{
				Tag = "panel.menu.filter.Find"
			};
            toolStripItems.Add(findMenuItem);

            if (!Localizer.IsHidden("panel.menu.export"))
			{
				exportMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.menu.export"), null)
				{
					Tag = "panel.menu.export"
				};

				exportMenuItem = CreateExportMenuItem(true);
				toolStripItems.Add(exportMenuItem);
            }

            groupByMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.menu.GroupBy"));
			groupByMenuItem.Tag = "panel.menu.GroupBy";
			groupByMenuItem.DropDownOpening += OnGroupByOpening;
			groupByMenuItem.DropDownItemClicked += OnGroupByItemClicked;
			toolStripItems.Add(groupByMenuItem);

			// The GroupBy item is hidden when its English translation is the "#hidden#" marker,
			// whatever the current UI language is.
			if (global::Charting.Localization2.TranslateIn("panel.menu.GroupBy", "en") == "#hidden#")
				groupByMenuItem.Visible = false;

			ToolStripMenuItem miNone = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.menu.GroupBy.None"));
			miNone.CheckOnClick = true;
			// Column index -1 in this tag stands for "no grouping"; OnGroupByItemClicked then sets
			// SortColumnIndex2 to -1.
			miNone.Tag = new GroupByTag(0, -1, null);
			groupByMenuItem.DropDownItems.Add(miNone);


			alertsMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.menu.TableAlerts"));
			alertsMenuItem.Click += clickAlertsManager;
			alertsMenuItem.Tag = "panel.menu.TableAlerts";
			// Available, not just Visible, is tied to the feature toggle, so the item takes no
			// layout space when advanced grid features are off.
			alertsMenuItem.Available = FeatureToggles.IsAdvancedGridEnabled();
			toolStripItems.Add(alertsMenuItem);

			columnsMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.menu.ColumnsManager"));
			columnsMenuItem.Click += clickColumnManager;
			columnsMenuItem.Tag = "panel.menu.ColumnsManager";
			toolStripItems.Add(columnsMenuItem);
			columnsMenuItem.MergeIndex = 7;
			ToolStripSeparator groupBySeparator = new ToolStripSeparator();
			groupBySeparator.AutoSize = false;
			groupBySeparator.Height = 1;
			groupBySeparator.Width = 1;
			toolStripItems.Add(groupBySeparator);

			popupMenu.Items.AddRange(toolStripItems.ToArray());
            addBottomMenu();
		}

		protected void AddSymbolInfoMenu(IList popupItems)
		{
			// The symbol info item is added only when the FUNCTION_SYMBOL_INFO rule allows it,
			// outside arrangement load mode, and when it is enabled and not hidden. One instance
			// is created lazily and reused on later builds.
			if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SYMBOL_INFO"))
			{
				if (!Utils.ArrangmentLoadMode && IsSymbolInfoEnabled && !Localizer.IsHidden("panel.menu.SymbolInfo"))
				{
					if (symbolInfoMenuItem == null)
					{
						symbolInfoMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.menu.SymbolInfo"), null, OpenSymbolInfo);
						symbolInfoMenuItem.Tag = "panel.menu.SymbolInfo";
					}

					popupItems.Add(symbolInfoMenuItem);
				}
			}
		}

		private void UpdateSymbolInfoMenu()
		{
			// The symbol info item is validated from the current selection: no rows gives a
			// selection-kind-specific "nothing selected" reason.
			if (PositionStore?.SelectedRows == null || PositionStore.SelectedRows.Count == 0)
			{
				MenuHelper.ApplyValidation(symbolInfoMenuItem, TradeHistory.TradeAccessResult.Create(GetNoSelectionReason()), null);
				return;
			}

			InstrumentDescription prevDescription = null;
			foreach (object item in PositionStore.SelectedRows)
			{
				ITableItem row = item as ITableItem;
				InstrumentDescription currDescription = (row as Accounts.TableItemBase)?.GetCurrentInstrument()?.InstrumentDescription;
				// Each row's instrument description is compared with the previous row's by !=; the
				// first difference gives the "more than one" reason. A row whose description is
				// null resets prevDescription, so the next row is not compared.
				if (prevDescription != null && row != null && currDescription != prevDescription)
				{
					MenuHelper.ApplyValidation(symbolInfoMenuItem, TradeHistory.TradeAccessResult.Create(GetMultipleSelectionReason()), null);
					return;
				}

				prevDescription = currDescription;
			}

			// Instruments found in the portfolio cache are refused with the synthetic reason;
			// otherwise the item is marked allowed.
			if (global::Charting.UserSession.Current.GetInstrumentCache().PortfolioCache.Contains(prevDescription))
			{
				MenuHelper.ApplyValidation(symbolInfoMenuItem, TradeHistory.TradeAccessResult.Create(global::Charting.Localization2.Translate("IsAllowedResponceReason.NotAllowedForSynthetic")), null);
				return;
			}

			MenuHelper.ApplyValidation(symbolInfoMenuItem, TradeHistory.TradeAccessResult.CreateAllowed(), null);
		}
        
		private string GetNoSelectionReason()
		{
			// Unknown selection kinds fall back to the watchlist wording.
			switch (selectionKind)
			{
				case SelectionKind.Watchlist:
					return global::Charting.Localization2.Translate("IsAllowedResponceReason.WatchlistHasNoSelectedSymbol");
				case SelectionKind.Position:
					return global::Charting.Localization2.Translate("IsAllowedResponceReason.NoPositionsSelected");
				case SelectionKind.Order:
					return global::Charting.Localization2.Translate("IsAllowedResponceReason.NoOrdersSelected");
			}

			return global::Charting.Localization2.Translate("IsAllowedResponceReason.WatchlistHasNoSelectedSymbol");

		}

		private string GetMultipleSelectionReason()
		{
			// Unknown selection kinds fall back to the instrument wording, as in
			// GetNoSelectionReason.
			switch (selectionKind)
			{
				case SelectionKind.Watchlist:
					return global::Charting.Localization2.Translate("IsAllowedResponceReason.MoreThanOneInstrumentSelected");
				case SelectionKind.Position:
					return global::Charting.Localization2.Translate("IsAllowedResponceReason.MoreThanOnePositionsSelected");
				case SelectionKind.Order:
					return global::Charting.Localization2.Translate("IsAllowedResponceReason.MoreThanOneOrdersSelected");
			}

			return global::Charting.Localization2.Translate("IsAllowedResponceReason.MoreThanOneInstrumentSelected");
		}
		protected virtual void OpenSymbolInfo(object sender, EventArgs e)
		{
			// Reads SelectedRows[0], so it depends on at least one selected row; rows that are not
			// table items, or have no current instrument, open nothing.
			ITableItem row = PositionStore.SelectedRows[0] as ITableItem;
			if (row == null) return;
			IInstrument instrument = (row as Accounts.TableItemBase)?.GetCurrentInstrument();
			if (instrument != null)
				InstrumentDetailsPanel.OpenInstrumentDetailsPanel(instrument.InstrumentDescription, this, GetAccount());
		}

		public bool IsSymbolInfoEnabled
		{
			get { return symbolInfoAllowedFlag; }
			protected set { symbolInfoAllowedFlag = value; }
		}

		public ToolStripMenuItem CreateExportMenuItem(bool addHootkey)
		{
			// The new item is kept in exportHotkeyMenuItem and also returned, so callers and this
			// class refer to the same item.
			exportHotkeyMenuItem = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.menu.export"), null, ShowExportScreen)
			{
				Tag = "panel.menu.export"
			};

			return exportHotkeyMenuItem;
		}

		protected virtual void ShowExportScreen(object sender, EventArgs e)
		{
			// Printing is offered in the export dialog only when the print item is not hidden and
			// AllowPrintMenuPoint allows it.
			App.MutualClosing.ExportHelper.ShowExportDialog(App.MutualClosing.ExportStructureType.csv, PositionStore, VisName, this, this, !Localizer.IsHidden("panel.menu.Print") && AllowPrintMenuPoint);
		}
		

		public void ToggleLockState(object sender, EventArgs e)
		{
			IsLinked = !IsLinked;
		}

		private void UpdateLockMenuState(object sender, EventArgs e)
		{
			// Dereferences filterManagerMenuItem, lockMenuItem and unlockMenuItem without checks.
			// filterManagerMenuItem is created in BuildPopupMenu only when advanced grid features
			// are enabled.
			if (IsLinked)
			{
				filterManagerMenuItem.Visible = false;
				lockMenuItem.Text = global::Charting.Localization2.Translate("panel.menu.filter.Unlock");
				unlockMenuItem.Visible = true;
			}
			else
			{
				filterManagerMenuItem.Visible = true;
				lockMenuItem.Text = global::Charting.Localization2.Translate("panel.menu.filter.Lock");
				unlockMenuItem.Visible = false;
			}
		}
        /// <summary>
        /// Empty hook that BuildPopupMenu calls after adding the standard items, so subclass items
        /// end up last.
        /// </summary>
        public virtual void addBottomMenu()
        {

        }
		public virtual void preparePopup()
		{
		    // This loop only hides top-level items whose Tag is hidden by the localizer; later
		    // steps here may still show the group-by, filter, find and new items by their own
		    // rules.
		    foreach (ToolStripItem item in popupMenu.Items)
		    {
		        if (item.Tag != null && Localizer.IsHidden(item.Tag.ToString()))
		        {
		            item.Visible = false;
		        }
		    }

			if (refreshMenuItem != null)
				refreshMenuItem.Enabled = true;

            if (IsSymbolInfoEnabled && !Utils.ArrangmentLoadMode)
				UpdateSymbolInfoMenu();

			if (syncMenuItem != null)
				syncMenuItem.Checked = IsLinkingEnabled;

			if (PositionStore != null)
			{
                if (groupByMenuItem != null)
                {
					// GroupBy is shown only when the store allows grouping, at least one groupable
					// column is visible, and the item is not marked "#hidden#". Example: three
					// groupable columns all hidden give a count of 0 and hide the item.
					if (PositionStore.AllowGrouping)
					{
						int visibleGroupColumnCount = 0;
						for (int i = 0; i < PositionStore.tableColumns.Count; i++)
						{

                            if (PositionStore.tableColumns[i].Groupable && !PositionStore.tableColumns[i].Hidden)
							{
								visibleGroupColumnCount++;
							}
						}
						if (visibleGroupColumnCount == 0 && groupByMenuItem != null)
                            groupByMenuItem.Visible = false;
						else
							groupByMenuItem.Visible = global::Charting.Localization2.TranslateIn("panel.menu.GroupBy", "en") != "#hidden#";
					}
					else
					{
						if(groupByMenuItem != null)
                            groupByMenuItem.Visible = false;
					}
				}
			}
			else
			{
				if(groupByMenuItem != null)
					groupByMenuItem.Visible = false;
			}

            // The filter manager item is looked up by its tag and follows the store's filter row
            // setting; without a store it is hidden.
            ToolStripMenuItem TSmnFilter = GetMenuCommandById("panel.menu.filter.Manager");
            if (TSmnFilter != null)
            {
                if (PositionStore != null)
                {
                    TSmnFilter.Visible = PositionStore.ShowFilterRow;
                }
                else
                {
                    TSmnFilter.Visible = false;
                }
            }
            // The lock item is hidden every time the popup is prepared.
            if (lockMenuItem != null)
                lockMenuItem.Visible = false;

            if (findMenuItem != null)
                findMenuItem.Visible = (findTarget != null);

			// Exceptions while updating the "new" item are swallowed so the rest of the
			// preparation still runs.
			try
			{
                var menuPoint = GetMenuCommandById("panel.menu.new");
                if (menuPoint != null)
                    menuPoint.Visible = !MainForm.Instance.IsLocked && enableNew;
			}
			catch
			{
			}
			if (columnsMenuItem != null)
				columnsMenuItem.Available = IsColumnManagerAvailable;

                // Settings availability follows the column manager flag, and the item is checked
                // while a settings screen for this panel is open.
                if (settingsMenuItem != null)
                {
					settingsMenuItem.Available = IsColumnManagerAvailable;
                    PanelSettingsScreen.FindOpenPanelForm(this, out bool isOpen);
                    settingsMenuItem.Checked = isOpen;
                }

				if (alertsMenuItem != null)
					alertsMenuItem.Available = FeatureToggles.IsAdvancedGridEnabled() && PositionStore != null && PositionStore.CanShowExceptions;
				if (exportMenuItem != null)
					exportMenuItem.Available = isExportAvailable;
		}

        public bool IsColumnManagerAvailable
        {
            get { return columnManagerAvailable; }
            protected set { columnManagerAvailable = value; }
        }

		public virtual void show_Popup(object sender, EventArgs e)
		{
			// isPopupSuppressed is static, so suppressing the popup affects every panel at once.
			if (!isPopupSuppressed)
				popupMenu.Show(Cursor.Position);
		}

        private void OnGroupByItemClicked(object sender, ToolStripItemClickedEventArgs e)
		{
			GroupByTag tag = e.ClickedItem.Tag as GroupByTag;
			if (tag == null) return;
			if (PositionStore == null) return;
			// Clicking the current group column ungroups and any other column groups by it.
			// Example: with SortColumnIndex2 = 3, clicking column 3 sets -1 and clicking column 5
			// sets 5.
			if (PositionStore.SortColumnIndex2 == tag.ColumnIndex)
				PositionStore.SortColumnIndex2 = -1;
			else
				PositionStore.SortColumnIndex2 = tag.ColumnIndex;
            // The regroup runs as a queued job with a null state argument instead of inside the
            // click handler.
            Utils.QueueJob(new global::Charting.WorkItem(new WaitCallback(PositionStore.RebuildGroups), null));
		}

        public void InvalidateGroupByMenu()
        {
            // Clearing the flag makes the next opening of the submenu rebuild its items from the
            // current columns.
            groupByItemsBuilt = false;
        }
        private void OnGroupByOpening(object sender, EventArgs e)
        {
            if (PositionStore != null)
            {
                int count;
                if (!groupByItemsBuilt)
                {
                    // Items are rebuilt only after InvalidateGroupByMenu, so callers must
                    // invalidate when the column set changes.
                    groupByMenuItem.DropDownItems.Clear();
                    for (int i = 0; i < PositionStore.tableColumns.Count; i++)
                    {
                        QuickTableColumn prop = PositionStore.tableColumns[i];
                        if (!prop.IsFormulaColumn && prop.Groupable)
                        {
                            ChartMenuItem mi = new ChartMenuItem(prop.HeaderText);
                            mi.CheckOnClick = true;
                            mi.ShowShortcutKeys = false;
                            mi.Tag = new GroupByTag(0, prop.Index, prop.ColumnName);
                            groupByMenuItem.DropDownItems.Add(mi);

                        }
                    }
                    groupByItemsBuilt = true;
                }

                count = 0;
                for (int i = 0; i < PositionStore.tableColumns.Count; i++)
                {
                    QuickTableColumn prop = PositionStore.tableColumns[i];
                    if (!prop.IsFormulaColumn && prop.Groupable)
                    {
                        // The second pass uses the same filter as the build loop, so count walks
                        // the items in the order they were added; this holds only while the
                        // columns match those seen when the items were built.
                        ChartMenuItem mi = groupByMenuItem.DropDownItems[count++] as ChartMenuItem;
                        if (prop.Hidden || !prop.Groupable)
                        {
                            mi.Visible = false;
                        }
                        else
                        {
                            mi.Visible = true;
                        }
                        // An item is checked when SortColumnIndex2 equals the column's position i
                        // in tableColumns.
                        mi.Checked = (PositionStore.SortColumnIndex2 == i);

                    }
                }
            }
        }

		/// <summary>
		/// Gets a menu command by its Tag property.
		/// </summary>
		/// <param name="commandId"></param>
		/// <returns></returns>
		public virtual ToolStripMenuItem GetMenuCommandById(string commandId)
		{
			if (popupMenu != null)
			{
				// Returns null when no item carries the given tag.
				return ComboBoxHelper.GetMenuCommandById(popupMenu.Items, commandId);
			}

			return null;
		}

        protected virtual void menu_TrackingPopup(object sender, EventArgs e)
		{
			popupMenu.OnPrepare();
		}

		protected virtual void popupMenu1_OnPrepare(object sender, EventArgs e)
		{
			preparePopup();
		}

        private void OnPopupOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
			menu_TrackingPopup(sender, e);
            if (null != popupMenu)
            {
                // Separators are tidied only after the prepare step has changed item visibility,
                // so they reflect the final visible items.
                ChartActionToolStrip.UpdateSeparators(popupMenu.Items);
            }
		}

		private void ToggleHeaderFlag(object sender, EventArgs e)
		{
			IsDetached = !IsDetached;
		}
		public virtual void clickFilter(object sender, EventArgs e)
		{
			// The panel is activated only when the filter was actually shown and linking is
			// enabled; popupClosed is raised either way when a handler is attached.
			if (TryShowFilter() && IsLinkingEnabled)
				ActivatePanel();
			popupClosed?.Invoke();
		}
	}
}
