/*
 * Hosts an option trading workspace: a toolbar on top, an upper tab strip that switches between
 * option chain, analyzer and volatility views, and a lower tab strip that switches between
 * embedded positions, orders and paper trading panels. The constructor creates one controller
 * object and hands it to every child view, so account, instrument and calculation state pass
 * through it rather than between the children. InitializeComponent3 builds the frames and strips,
 * and jbInit then fills them, which needs both the controls and the controller to exist. Lifecycle
 * calls such as populate, UpdateTotal, Localize, ThemeChanged and destroy fan out to the children,
 * and settings are saved as dynamic properties and XML that include the children's own sections.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Linq;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using OrderEntry;
using AccountLookup;
using OptionTraderPanels;
using NetTrader;

namespace Panels
{
	[ControlName("OptionTraderPanel")]
	public partial class OptionTraderPanel : ApplicationPanel, Localization.IChartPanelHost
	{
		/// <summary>
		/// Setting the value also toggles the toolbar's trading buttons and resizes it to 64 pixels
		/// when shown or 36 when hidden. The height is chosen by reading the getter after base has
		/// stored the value, so it follows whatever base accepted.
		/// </summary>
		public override bool ShowToolBar
		{
			get
			{
				return base.ShowToolBar;
			}
			set
			{
				ToolBar.TradingButtonsVisible = base.ShowToolBar = value;
				if (ShowToolBar)
				{
					ToolBar.Height = 64;
				}
				else
				{
					ToolBar.Height = 36;
				}
			}
		}

		/// <summary>
		/// Locking is pushed to the three embedded lower panels as well as to base, so after each
		/// set their lock state matches the host.
		/// </summary>
		public override bool Locked
		{
			get
			{
				return base.Locked;
			}
			set
			{
				OrdersPanel.Locked = PositionsPanel.Locked = PaperTradingPanel.Locked = base.Locked = value;
			}
		}

		/// <summary>
		/// The account is whatever the shared controller holds; the toolbar's account lookup writes
		/// into it through MDTopPanel1_SelectedItemsChanged.
		/// </summary>
		public override Account getAccount()
		{
			return OptionMasterController.GetAccount();
		}

		/// <summary>
		/// Besides storing the flag, the setter applies it to the info bar and refreshes the bar;
		/// ShowTopTab reassigns the property to itself to reapply this.
		/// </summary>
		public bool OptionInfoVisible
		{
			get
			{
				return optionInfoVisible;
			}
			set
			{
				optionInfoVisible = value;
				BottomBar.Visible = optionInfoVisible;
				BottomBar.RefreshAll();
			}
		}

		public override string PanelHeader
		{
			get
			{
				return Localization.Localizer.getString("panel.OptionTrader");
			}
		}

		/// <summary>
		/// Order matters here: InitializeComponent3 creates the tab strips and frames that jbInit
		/// uses, and the controller must exist before jbInit because every child view is
		/// constructed with it. The date-settings callback registered here is removed again in
		/// destroy.
		/// </summary>
		public OptionTraderPanel()
			: base(AppContext2.AppContext.CurrentUser(), false)
		{
			InitializeComponent3();
			OptionMasterController = new OptionTrader();
			OptionMasterController.SetInsDateSettings(OnInstrDateSettings);
			HelpTopic = "optionsMaster.helpIndex";
			jbInit();
			AllowInstrumentLinking = false;
			AllowPanelRename = false;
			HasOwnSettings = true;
		}

		/// <summary>
		/// Keeps the latest selection reported by the controller; getInstrument reads it and
		/// AttachOptionChainTab clears it.
		/// </summary>
		private void OnInstrDateSettings(InstrDateSettings ids)
		{
			SelectedInstrDateSettings = ids;
		}

		/// <summary>
		/// The toolbar is sent to the back so it is docked first and sits above the top tab strip.
		/// Embedded lower panels go into BottomPanel and the three upper views into TopPanel, all
		/// hidden until their tab is selected. Theme, localization and the option chain attachment
		/// run only at the end because they touch every child created here, and calculation in the
		/// controller is switched on last.
		/// </summary>
		public override void jbInit()
		{
			ResizePanel(1228, 750);
			TopPanel.BringToFront();
			ToolBar = new MdTopPanel(true, 10, 2);
			ToolBar.Dock = DockStyle.Top;
			Controls.Add(ToolBar);
			ToolBar.SendToBack();
			ToolBar.Resize += this.MDTopPanel1_Resize;
			ToolBar.Height = 64;
			ToolBar.SymbolSelectionChanged += this.MDTopPanel1_InstrumentSelected;
			ToolBar.AccountLookupControl.SelectedIndexChanged += this.MDTopPanel1_SelectedItemsChanged;
			ToolBar.OptionSettingsClick += this.clickColumnManager;
			ToolBar.OptionInfoClick += this.ToolBar_OptionInfoClick;
			ToolBar.ShowMouseTradingButton = false;
			ToolBar.Padding = new Padding(1, 0, 1, 0);
			OptionMasterController.MDTop = ToolBar;
			BottomPanel.Padding = new Padding(1, 2, 1, 2);
			BottomPanel.SendToBack();
			PositionsPanel = (OptionPositionsPanel)EmbedPanel("OPTION_POSITIONSPANEL", new OptionPositionsPanel(OptionMasterController));
			PositionsPanel.ShowToolBar = false;
			// Hides one column of the embedded positions table by fixed index; the orders table
			// below hides column 29 the same way.
			PositionsPanel.mainTable.tableColumns[25].Hidden = true;
			PositionsPanel.BringToFront();
			PositionsPanel.Dock = DockStyle.Fill;
			PositionsPanel.IsEmbedded = true;
			OrdersPanel = (OptionOrdersPanel)EmbedPanel("OPTION_ORDERSPANEL", new OptionOrdersPanel(OptionMasterController));
			OrdersPanel.ShowToolBar = false;
			OrdersPanel.mainTable.tableColumns[29].Hidden = true;
			OrdersPanel.BringToFront();
			OrdersPanel.Dock = DockStyle.Fill;
			OrdersPanel.IsEmbedded = true;
			PaperTradingPanel = (TestOnPaperPanel)EmbedPanel("TESTONPAPERPANEL", new TestOnPaperPanel(OptionMasterController));
			PaperTradingPanel.BringToFront();
			PaperTradingPanel.Dock = DockStyle.Fill;
			PaperTradingPanel.IsEmbedded = true;
			OptionChainPanel = new OptionChainPanelType(OptionMasterController);
			OptionChainPanel.Size = new Size(TopPanel.Width - 4, TopPanel.Height - 4);
			OptionChainPanel.Location = new System.Drawing.Point(2, 2);
			OptionChainPanel.Dock = DockStyle.Fill;
			OptionChainPanel.Visible = false;
			TopPanel.Controls.Add(OptionChainPanel);
			BottomBar = new OptionTraderInfoControl(OptionMasterController);
			BottomBar.Width = TopPanel.Width - 4;
			BottomBar.Height = 56;
			BottomBar.Location = new System.Drawing.Point(2, TopPanel.Height - 48);
			// Docking at the bottom overrides the location set just above, but the 56-pixel height
			// is kept.
			BottomBar.Dock = DockStyle.Bottom;
			TopPanel.Controls.Add(BottomBar);
			BottomBar.Visible = false;
			AnalyzerPanel = new AnalyzerPanelType(OptionMasterController);
			((WidgetKit.ChartControl)AnalyzerPanel.ChartControl).Parent2TradingDriverPanel = this;
			AnalyzerPanel.Location = new System.Drawing.Point(2, 2);
			AnalyzerPanel.Width = TopPanel.Width - 4;
			AnalyzerPanel.Height = TopPanel.Height - 4;
			AnalyzerPanel.Dock = DockStyle.Fill;
			AnalyzerPanel.Visible = false;
			TopPanel.Controls.Add(AnalyzerPanel);
			VolatilityPanel = new VolatilityPanelType(OptionMasterController);
			VolatilityPanel.Visible = false;
			VolatilityPanel.Location = new System.Drawing.Point(2, 2);
			VolatilityPanel.Width = TopPanel.Width - 4;
			VolatilityPanel.Height = TopPanel.Height - 4;
			VolatilityPanel.Dock = DockStyle.Fill;
			TopPanel.Controls.Add(VolatilityPanel);
			AddTab(Localization.Localizer.getString("OptionTraderPanel.Tab.Option chain"), TabKey.OptionChain, TopTabStrip, OptionChainPanel);
			AddTab(Localization.Localizer.getString("OptionTraderPanel.Tab.Analyzer"), TabKey.Analyzer, TopTabStrip, AnalyzerPanel);
			AddTab(Localization.Localizer.getString("OptionTraderPanel.Tab.Volatility smile"), TabKey.VolatilitySmile, TopTabStrip, VolatilityPanel);
			// The handler is attached after the three tabs exist, so every Tag it casts is a
			// TabKey.
			TopTabStrip.SelectedTabChanged += this.TopTabStrip_SelectedTabChanged;
			TopTabStrip.addButton.Visible = false;
			TopTabStrip.DrawBottomLine = true;
			TopTabStrip.SelectedTabIndex = 0;
			TopTabStrip.LeftPadding = 0;
			AddTab(Localization.Localizer.getString("OptionTraderPanel.Tab.Positions"), TabKey.Positions, BottomTabStrip, PositionsPanel);
			AddTab(Localization.Localizer.getString("OptionTraderPanel.Tab.Orders"), TabKey.Orders, BottomTabStrip, OrdersPanel);
			AddTab(Localization.Localizer.getString("OptionTraderPanel.Tab.Test on paper"), TabKey.TestOnPaper, BottomTabStrip, PaperTradingPanel);
			BottomTabStrip.SelectedTabChanged += this.BottomTabStrip_SelectedTabChanged;
			BottomTabStrip.addButton.Visible = false;
			BottomTabStrip.DrawBottomLine = true;
			BottomTabStrip.SelectedTabIndex = 0;
			BottomTabStrip.LeftPadding = 0;
			// Sending the info bar to the back docks it before the fill-docked views, so they take
			// the space above it instead of covering it.
			BottomBar.SendToBack();
			OnResize(EventArgs.Empty);
			Refresh();
			ThemeChanged();
			Localize();
			AttachOptionChainTab();
			OptionMasterController.SetIsCalculation(true);
		}

		/// <summary>
		/// Finds the option chain tab by its TabKey tag; SingleOrDefault throws if two tabs carry
		/// that tag and yields null if none does, in which case nothing happens. When that tab is
		/// already selected the chain view is shown directly through ShowTopTab. Clearing
		/// SelectedInstrDateSettings makes getInstrument return null until the controller reports a
		/// new selection.
		/// </summary>
		private void AttachOptionChainTab()
		{
			AdvancedTabItem advancedTabItem = (from t in TopTabStrip.TabItems
				where (TabKey)t.Tag == TabKey.OptionChain
				select t).SingleOrDefault();
			if (advancedTabItem != null)
			{
				advancedTabItem.AttachedControl = OptionChainPanel;
				OptionChainPanel.OnTabAttached();
				if (advancedTabItem.Selected)
				{
					ShowTopTab(TabKey.OptionChain);
				}
				SelectedInstrDateSettings = null;
			}
		}

		/// <summary>
		/// A selection that is not an Account reaches the controller as null through the as-cast.
		/// </summary>
		private void MDTopPanel1_SelectedItemsChanged(object sender, EventArgs e)
		{
			OptionMasterController.SetAccount(ToolBar.AccountLookupControl.SelectedItem as Account);
		}

		/// <summary>
		/// The ins argument is never read; the instrument comes from the toolbar's symbol lookup
		/// instead, which is why ReInitialize can pass null here to reapply the current selection.
		/// </summary>
		private void MDTopPanel1_InstrumentSelected(Calendar.Instrument2 ins)
		{
			try
			{
				// Acts only when the lookup holds a NumberFormat. Any exception from setting the
				// instrument is traced, and the panel name is then not updated.
				if (ToolBar.SymbolLookup.SelectedItems is Calendar.NumberFormat ins2)
				{
					OptionMasterController.SetInstrument((Calendar.Instrument2)ins2);
					UpdatePanelName();
				}
			}
			catch (Exception e)
			{
				Utils.TraceErrorStackUnhandled(e);
			}
		}

		private void MDTopPanel1_Resize(object sender, EventArgs e)
		{
			Refresh();
		}

		private void ToolBar_OptionInfoClick(object sender, EventArgs e)
		{
			OptionInfoVisible = !OptionInfoVisible;
		}

		/// <summary>
		/// sender must be an AdvancedButton, or the cast throws. The button stays checked while the
		/// settings screen is open, and the FormClosing hook unchecks it.
		/// </summary>
		public override void clickColumnManager(object sender, EventArgs e)
		{
			if (ColumnsEnabled)
			{
				((AdvancedButton)sender).Checked = true;
				PanelSettingsScreen.ShowForPanel(this, PanelSettingsPage.ORDERS_DEFAULTS);
				bool found;
				PanelSettingsScreen.FindOpenScreen(this, out found).FormClosing += ColumnsSettings_Form_FormClosing;
			}
		}

		/// <summary>
		/// Unsubscribes itself first, so reopening the screen does not stack handlers on the same
		/// form.
		/// </summary>
		private void ColumnsSettings_Form_FormClosing(object sender, FormClosingEventArgs e)
		{
			((PanelSettingsScreen)sender).FormClosing -= ColumnsSettings_Form_FormClosing;
			ToolBar.OptionSettingsButton.Checked = false;
		}

		/// <summary>
		/// Every lower panel is hidden first and only the one matching the tab's TabKey is shown; a
		/// tag outside these three leaves all of them hidden.
		/// </summary>
		private void BottomTabStrip_SelectedTabChanged(AppSettings.TabChangedEventArgs ev)
		{
			BottomTabStrip.Focus();
			PositionsPanel.Visible = false;
			OrdersPanel.Visible = false;
			PaperTradingPanel.Visible = false;
			Control control = null;
			switch ((TabKey)ev.TabItem.Tag)
			{
			case TabKey.Positions:
				control = PositionsPanel;
				break;
			case TabKey.Orders:
				control = OrdersPanel;
				break;
			case TabKey.TestOnPaper:
				control = PaperTradingPanel;
				break;
			}
			if (control != null)
			{
				control.Visible = true;
				control.Focus();
			}
		}

		private void TopTabStrip_SelectedTabChanged(AppSettings.TabChangedEventArgs ev)
		{
			ShowTopTab((TabKey)ev.TabItem.Tag);
		}

		/// <summary>
		/// Same hide-all-then-show-one scheme as the lower strip, also called directly by
		/// AttachOptionChainTab.
		/// </summary>
		private void ShowTopTab(TabKey tab)
		{
			TopTabStrip.Focus();
			OptionChainPanel.Visible = false;
			AnalyzerPanel.Visible = false;
			VolatilityPanel.Visible = false;
			Control control = null;
			switch (tab)
			{
			case TabKey.OptionChain:
				control = OptionChainPanel;
				break;
			case TabKey.Analyzer:
				control = AnalyzerPanel;
				break;
			case TabKey.VolatilitySmile:
				control = VolatilityPanel;
				break;
			}
			// Reassigning the property to itself reruns its setter, reapplying the info bar's
			// visibility and refreshing it after the views beside it in TopPanel have changed.
			OptionInfoVisible = OptionInfoVisible;
			if (control != null)
			{
				control.Visible = true;
				control.Focus();
			}
		}

		/// <summary>
		/// Turns a panel into a borderless child control with no header, taskbar-list entry,
		/// workspace saving or linking. The registry's saving-defaults flag is raised only around
		/// SaveDeafaultSettings. The panel is then populated, left hidden for its tab handler to
		/// reveal, and added to BottomPanel; the returned control is the same instance passed in.
		/// </summary>
		private Control EmbedPanel(string panelId, ApplicationPanel app)
		{
			RssManagement.WorkspaceRegistry.Current2.IsSavingDefaults = true;
			app.TabStripHandler = null;
			app.ShowInTaskbar = true;
			app.TopLevel = false;
			app.FormBorderStyle = FormBorderStyle.None;
			app.IsFloating = false;
			app.IsPinned = false;
			app.UseHeaderPadding = true;
			app.IsEmbeddedPanel = true;
			app.ShowInWindowList = false;
			app.IsSubPanel = true;
			app.SaveToWorkspace = false;
			app.SupportsLinking = false;
			app.ShowPanelHeader = false;
			app.UseHeaderPadding = app.UseHeaderPadding;
			app.ForceSimpleVersion = true;
			app.SaveDeafaultSettings(true);
			RssManagement.WorkspaceRegistry.Current2.IsSavingDefaults = false;
			app.populate();
			app.Visible = false;
			BottomPanel.Controls.Add(app);
			return app;
		}

		/// <summary>
		/// The Tag holds the TabKey that every tab switch in this class casts back, so tabs in
		/// either strip need to be created here or carry a TabKey tag. AllowClose is false, and a
		/// null AttachedControl leaves the attachment unset.
		/// </summary>
		private void AddTab(string text, TabKey tag, AdvancedTabStrip AdvancedTabStrip, Control AttachedControl = null)
		{
			AdvancedTabItem advancedTabItem = new AdvancedTabItem(text);
			advancedTabItem.Tag = tag;
			advancedTabItem.AllowClose = false;
			if (AttachedControl != null)
			{
				advancedTabItem.AttachedControl = AttachedControl;
			}
			AdvancedTabStrip.TabItems.Add(advancedTabItem);
		}

		/// <summary>
		/// Only PANEL_SETTINGS does anything, and the result is null in every case. A
		/// PanelSettingsDefaultPage entry must be a boxed int because it is unboxed to int before
		/// the enum cast; without one, the orders-defaults page opens.
		/// </summary>
		public object ShowScreen(Localization.IPanelScreen type, Hashtable parameters)
		{
			if (type == Localization.IPanelScreen.PANEL_SETTINGS)
			{
				if (parameters != null && parameters["PanelSettingsDefaultPage"] != null)
				{
					PanelSettingsScreen.ShowForPanel(this, (PanelSettingsPage)(int)parameters["PanelSettingsDefaultPage"]);
				}
				else
				{
					PanelSettingsScreen.ShowForPanel(this, PanelSettingsPage.ORDERS_DEFAULTS);
				}
				return null;
			}
			return null;
		}

		/// <summary>
		/// Hides the lower container once the panel is less than 25 pixels taller than it: with the
		/// designer height of 191, the container disappears below a panel height of 216.
		/// </summary>
		protected override void OnSizeChanged(EventArgs e)
		{
			base.OnSizeChanged(e);
			if (BottomContainer != null)
			{
				if (base.Height < BottomContainer.Height + 25)
				{
					BottomContainer.Visible = false;
				}
				else
				{
					BottomContainer.Visible = true;
				}
			}
		}

		/// <summary>
		/// Returns a fixed identifier, not translated display text.
		/// </summary>
		public override string ToString()
		{
			return "OPTIONTRADERPANEL";
		}

		/// <summary>
		/// Picks one tradable option from the latest date settings: the first strike in the list,
		/// with its call id when calls are enabled and its put id otherwise. The result stays null
		/// when no settings have arrived and when anything throws, such as an empty strike list or
		/// a failed lookup. The discarded reads still evaluate those properties, so a getter that
		/// throws also ends in null.
		/// </summary>
		public override Calendar.Instrument2 getInstrument()
		{
			Calendar.Instrument2 optionInstrument = null;
			if (SelectedInstrDateSettings != null)
			{
				try
				{
					_ = SelectedInstrDateSettings.ExpirationDate;
					StrikePriceSettings strikePriceSettings = SelectedInstrDateSettings.StrikePricesList[0];
					_ = strikePriceSettings.CallEnabled;
					string tradableId = (strikePriceSettings.CallEnabled ? strikePriceSettings.TradableIdCall : strikePriceSettings.TradableIdPut);
					((Action)delegate
					{
						try
						{
							optionInstrument = OptionMasterController.InstrumentById(tradableId);
						}
						catch
						{
						}
					})();
				}
				catch
				{
				}
			}
			return optionInstrument;
		}

		/// <summary>
		/// Lower tab captions are rebuilt from each panel's Text plus its amount text, with paper
		/// trading taking the amount from its bottom panel. If a panel is null, both
		/// null-conditional parts are null and the concatenation gives an empty caption instead of
		/// throwing.
		/// </summary>
		public override void UpdateTotal()
		{
			base.UpdateTotal();
			ToolBar?.RefreshMouseTradingButton();
			PositionsPanel?.UpdateTotal();
			OrdersPanel?.UpdateTotal();
			AnalyzerPanel?.UpdateTotal();
			VolatilityPanel?.UpdateTotal();
			PaperTradingPanel?.UpdateTotal();
			BottomBar?.UpdateAccountLabels();
			if (BottomTabStrip != null)
			{
				foreach (AdvancedTabItem tabItem in BottomTabStrip.TabItems)
				{
					switch ((TabKey)tabItem.Tag)
					{
					case TabKey.Positions:
						tabItem.Text = PositionsPanel?.Text + PositionsPanel?.AmountText;
						break;
					case TabKey.Orders:
						tabItem.Text = OrdersPanel?.Text + OrdersPanel?.AmountText;
						break;
					case TabKey.TestOnPaper:
						tabItem.Text = PaperTradingPanel?.Text + PaperTradingPanel?.panelBottom.AmountText;
						break;
					}
				}
				BottomTabStrip.Refresh();
			}
		}

		/// <summary>
		/// Passing null works because the instrument handler ignores its argument and rereads the
		/// toolbar lookup.
		/// </summary>
		public override void ReInitialize()
		{
			base.ReInitialize();
			MDTopPanel1_InstrumentSelected(null);
			PositionsPanel?.ReInitialize();
			OrdersPanel?.ReInitialize();
			PaperTradingPanel?.ReInitialize();
			AnalyzerPanel?.ReInitialize();
		}

		/// <summary>
		/// The lots flag reaches the three lower panels and the controller; the upper views are not
		/// called directly.
		/// </summary>
		public override void UpdateSettings(bool showLots)
		{
			base.UpdateSettings(showLots);
			PositionsPanel?.UpdateSettings(showLots);
			OrdersPanel?.UpdateSettings(showLots);
			PaperTradingPanel?.UpdateSettings(showLots);
			OptionMasterController?.UpdateSettings(showLots);
		}

		public override void UpdateItemsAsync()
		{
			base.UpdateItemsAsync();
			PositionsPanel?.mainTable?.UpdateItemsAsync();
			OrdersPanel?.mainTable?.UpdateItemsAsync();
			PaperTradingPanel?.mainTable?.UpdateItemsAsync();
			OptionChainPanel?.UpdateItemsAsync();
		}

		/// <summary>
		/// The toolbar's pending updates are flushed last, after every child has recalculated.
		/// </summary>
		public override void RecalculateTotal()
		{
			base.RecalculateTotal();
			PositionsPanel?.RecalculateTotal();
			OrdersPanel?.RecalculateTotal();
			AnalyzerPanel?.RecalculateTotal();
			PaperTradingPanel?.RecalculateTotal();
			VolatilityPanel?.RecalculateTotal();
			OptionChainPanel?.RecalculateTotal();
			ToolBar?.FlushPendingUpdates();
		}

		/// <summary>
		/// Tab visibility is settled by the trading permission before anything is filled, and the
		/// symbol lookup is switched to the alternate source only if it uses another one. The
		/// symbols restored by callBack are pushed to the toolbar here, together with the
		/// controller account's login or null.
		/// </summary>
		public override void populate()
		{
			base.populate();
			UpdateTabVisibility();
			if (!(ToolBar.SymbolLookup.Source is SymbolLookupSourceAlternate))
			{
				ToolBar.SymbolLookup.SetSource(new SymbolLookupSourceAlternate());
			}
			if (ToolBar != null)
			{
				ToolBar.SelectedInstrument = selectedSymbols;
				ToolBar.AccountLogin = OptionMasterController.GetAccount() != null ? OptionMasterController.GetAccount().AccountLogin : null;
				ToolBar.RefreshOptionButtons();
			}
			OrdersPanel.populate();
			PositionsPanel.populate();
			PaperTradingPanel.populate();
			// The info bar is forced off when the user lacks FUNCTION_TRADING or the info button's
			// tooltip text is empty; this line only ever turns it off.
			if (!(AppContext2.AppContext.CurrentUser().Session.DCache.getCache().isAllowedForMyUser("FUNCTION_TRADING") && !Localization.Localizer.isEmptyText("panel.MDTopPanel.optionInfoButton.ToolTip")) && OptionInfoVisible)
			{
				OptionInfoVisible = false;
			}
			// The controller state is updated after every lower panel has been populated.
			OptionMasterController.UpdateState();
		}

		/// <summary>
		/// Because the constructor sets AllowPanelRename to false, the panel-name property falls
		/// into the hidden group. The selected symbols are stored as text for callBack to parse
		/// back, and the controller's, analyzer's and volatility view's properties are appended to
		/// the same list. The setter ignores assignments; saved values return through callBack.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				ArrayList arrayList = base.Properties;
				DynProperty propertyByName = DynProperty.FindProperty(arrayList, "property.panel name");
				if (propertyByName != null)
				{
					propertyByName.Group = (AllowPanelRename ? "property.Options" : "property.hidden");
				}
				if (ToolBar.SymbolLookup.SelectedItems != null)
				{
					propertyByName = new DynProperty("MDTopPanel.symbolsLookup.SelectedItems", Calendar.NumberFormat.GetTextValueByFromat(ToolBar.SymbolLookup.SelectedItems), 3, "property.hidden");
					arrayList.Add(propertyByName);
				}
				propertyByName = new DynProperty("OptionsTrader.OptionInfoVisible", OptionInfoVisible, 4, "property.hidden");
				arrayList.Add(propertyByName);
				propertyByName = new DynProperty("OptionTraderPanel.ShowToolBar", ShowToolBar, 4, "property.Options");
				propertyByName.SeparatorGroup = "#0#property.OptionsTrader.Separator.Calculation";
				arrayList.Add(propertyByName);
				arrayList.AddRange(OptionMasterController.Properties);
				arrayList.AddRange(AnalyzerPanel.Properties);
				arrayList.AddRange(VolatilityPanel.Properties);
				return arrayList;
			}
			set
			{
			}
		}

		/// <summary>
		/// The controller is applied first, so the toolbar symbol can be taken from its underlying
		/// instrument; then this panel's own entries, then the analyzer and volatility views.
		/// OptionInfoVisible is applied only when its value is a bool, while the ShowToolBar value
		/// is cast directly and must be a bool when present.
		/// </summary>
		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			OptionMasterController.callBack(properties);
			ToolBar.SetSymbolAsync(OptionMasterController.GetUnderlyingInstrument()?.InstrumentDescription);
			DynProperty propertyByName = DynProperty.FindProperty(properties, "MDTopPanel.symbolsLookup.SelectedItems");
			if (propertyByName != null && propertyByName.Value is string)
			{
				// Only stored here; populate later hands it to the toolbar.
				selectedSymbols = Calendar.NumberFormat.MakeFamilyFromTextValue((string)propertyByName.Value);
			}
			propertyByName = DynProperty.FindProperty(properties, "OptionsTrader.OptionInfoVisible");
			if (propertyByName != null && propertyByName.Value is bool)
			{
				OptionInfoVisible = (bool)propertyByName.Value;
			}
			propertyByName = DynProperty.FindProperty(properties, "OptionTraderPanel.ShowToolBar");
			if (propertyByName != null)
			{
				ShowToolBar = (bool)propertyByName.Value;
			}
			AnalyzerPanel.callBack(properties);
			VolatilityPanel.ApplyProperties(properties);
		}

		/// <summary>
		/// Children go first and base last. The toolbar's click handlers are removed before it is
		/// detached, and the date-settings callback from the constructor is removed before the
		/// controller is disposed. Once ToolBar is null, ThemeChanged returns at its guard.
		/// </summary>
		public override void destroy()
		{
			PositionsPanel?.destroy();
			PositionsPanel = null;
			OrdersPanel?.destroy();
			OrdersPanel = null;
			if (ToolBar != null)
			{
				ToolBar.OptionSettingsClick -= clickColumnManager;
				ToolBar.OptionInfoClick -= ToolBar_OptionInfoClick;
				ToolBar.Detach();
				ToolBar = null;
			}
			OptionChainPanel?.destroy();
			OptionChainPanel?.Dispose();
			OptionChainPanel = null;
			PaperTradingPanel?.Dispose();
			PaperTradingPanel = null;
			AnalyzerPanel?.Dispose();
			AnalyzerPanel = null;
			BottomBar?.Dispose();
			BottomBar = null;
			VolatilityPanel?.Dispose();
			VolatilityPanel = null;
			if (OptionMasterController != null)
			{
				OptionMasterController.RemoveInsDateSettings(OnInstrDateSettings);
				OptionMasterController.Dispose();
				OptionMasterController = null;
			}
			base.destroy();
		}

		/// <summary>
		/// Any failure while building the template is traced and yields null instead of an
		/// exception.
		/// </summary>
		public override XmlElement GetXmlSettingsTemplate(bool isCommon, bool allowHidden)
		{
			try
			{
				XmlElement xmlSettingsTemplate = base.GetXmlSettingsTemplate(isCommon, allowHidden);
				AppendOptionChainSettings(xmlSettingsTemplate);
				return xmlSettingsTemplate;
			}
			catch (Exception e)
			{
				Utils.TraceErrorStackUnhandled(e);
				return null;
			}
		}

		/// <summary>
		/// The option chain section is picked out before base applies the rest of the element.
		/// </summary>
		public override void SetXmlSettingsTemplate(XmlElement element)
		{
			ApplyOptionChainSettings(element);
			base.SetXmlSettingsTemplate(element);
		}

		/// <summary>
		/// The getter adds the option chain section and the toolbar layout to the base XML. The
		/// setter takes the option chain element, passes any non-empty DetailQuoteItems element to
		/// the toolbar when it exists, then lets base apply the rest. With several matching
		/// children the last one wins, since neither loop stops early.
		/// </summary>
		public override XmlElement XmlSettings
		{
			get
			{
				XmlElement xmlSettings = base.XmlSettings;
				AppendOptionChainSettings(xmlSettings);
				xmlSettings.AppendChild(ToolBar.LayoutXml);
				return xmlSettings;
			}
			set
			{
				ApplyOptionChainSettings(value);
				for (int i = 0; i < value.ChildNodes.Count; i++)
				{
					if (value.ChildNodes[i].NodeType == XmlNodeType.Element && value.ChildNodes[i].Name == "DetailQuoteItems" && (value.ChildNodes[i] as XmlElement).ChildNodes.Count > 0 && ToolBar != null)
					{
						ToolBar.DetailQuoteItems.XmlSettings = (value.ChildNodes[i] as XmlElement);
					}
				}
				base.XmlSettings = value;
			}
		}

		/// <summary>
		/// The guard returns until the layout controls exist and again after destroy clears the
		/// toolbar; past it, every child is used without null checks because jbInit creates them
		/// all. The ask color reuses the ATM strike color and the ATM text color reuses the
		/// standard color.
		/// </summary>
		public override void ThemeChanged()
		{
			base.ThemeChanged();
			if (TopTabStrip == null || ToolBar == null || TopPanel == null || BottomPanel == null)
			{
				return;
			}
			OptionMasterController.AtmColor = AppContext2.ThemeManager.Current2().ThemePalette.OptionMaster_AtmStrikeColor;
			OptionMasterController.UnderPriceColor = AppContext2.ThemeManager.Current2().ThemePalette.OptionMaster_StdColor;
			OptionMasterController.UnderPriceBidX2Color = AppContext2.ThemeManager.Current2().ThemePalette.OptionMaster_stdColor_x_2;
			OptionMasterController.UnderPriceAskColor = AppContext2.ThemeManager.Current2().ThemePalette.OptionMaster_AtmStrikeColor;
			OptionMasterController.AtmTextColor = AppContext2.ThemeManager.Current2().ThemePalette.OptionMaster_StdColor;
			TopTabStrip.BackColor = BottomTabStrip.BackColor = TopPanel.BackColor = BottomPanel.BackColor = BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
			Color outerBorder = AppContext2.ThemeManager.Current2().ThemePalette.TabFrameOuterBorder;
			BottomPanel.InnerFrame.BorderColor = outerBorder;
			BottomPanel.HeaderFrame.ApplyColor(outerBorder);
			BottomPanel.OuterFrame.ApplyColor(outerBorder);
			TopPanel.InnerFrame.BorderColor = outerBorder;
			TopPanel.HeaderFrame.ApplyColor(outerBorder);
			TopPanel.OuterFrame.ApplyColor(outerBorder);
			Color innerBorder = AppContext2.ThemeManager.Current2().ThemePalette.TabFrameInnerBorder;
			TopPanel.InnerFrame.ApplyColor(innerBorder);
			BottomPanel.InnerFrame.ApplyColor(innerBorder);
			ToolBar.ThemeChanged();
			VolatilityPanel.ApplyTheme();
			PositionsPanel.ThemeChanged();
			OrdersPanel.ThemeChanged();
			PaperTradingPanel.ThemeChanged();
			AnalyzerPanel.ApplyTheme();
			OptionChainPanel.ThemeChanged();
			BottomBar.ThemeChanged();
		}

		/// <summary>
		/// Tab captions are matched by TabKey, not by position. The toolbar check also covers the
		/// four child views and the info bar, since jbInit creates them together with it.
		/// </summary>
		public override void Localize()
		{
			base.Localize();
			if (TopTabStrip != null)
			{
				foreach (AdvancedTabItem tabItem in TopTabStrip.TabItems)
				{
					switch ((TabKey)tabItem.Tag)
					{
					case TabKey.VolatilitySmile:
						tabItem.Text = Localization.Localizer.getString("OptionTraderPanel.Tab.Volatility smile");
						break;
					case TabKey.Analyzer:
						tabItem.Text = Localization.Localizer.getString("OptionTraderPanel.Tab.Analyzer");
						break;
					case TabKey.OptionChain:
						tabItem.Text = Localization.Localizer.getString("OptionTraderPanel.Tab.Option chain");
						break;
					}
				}
			}
			AnalyzerPanel?.Localize();
			OptionChainPanel?.Localize();
			if (ToolBar != null)
			{
				ToolBar.UpdateTooltips();
				PositionsPanel.Localize();
				OrdersPanel.Localize();
				PaperTradingPanel.Localize();
				VolatilityPanel.Localize();
				BottomBar.LoadLabels();
			}
			if (BottomTabStrip != null)
			{
				foreach (AdvancedTabItem tabItem2 in BottomTabStrip.TabItems)
				{
					switch ((TabKey)tabItem2.Tag)
					{
					case TabKey.Positions:
						tabItem2.Text = Localization.Localizer.getString("OptionTraderPanel.Tab.Positions");
						break;
					case TabKey.Orders:
						tabItem2.Text = Localization.Localizer.getString("OptionTraderPanel.Tab.Orders");
						break;
					case TabKey.TestOnPaper:
						tabItem2.Text = Localization.Localizer.getString("OptionTraderPanel.Tab.Test on paper");
						break;
					}
				}
			}
		}

		/// <summary>
		/// Positions and Orders are shown only with FUNCTION_TRADING; the paper trading tab is left
		/// as it is.
		/// </summary>
		private void UpdateTabVisibility()
		{
			foreach (AdvancedTabItem tabItem in BottomTabStrip.TabItems)
			{
				switch ((TabKey)tabItem.Tag)
				{
				case TabKey.Positions:
					tabItem.Visible = AppContext2.AppContext.CurrentUser().Session.DCache.getCache().isAllowedForMyUser("FUNCTION_TRADING");
					break;
				case TabKey.Orders:
					tabItem.Visible = AppContext2.AppContext.CurrentUser().Session.DCache.getCache().isAllowedForMyUser("FUNCTION_TRADING");
					break;
				}
			}
		}

		/// <summary>
		/// ImportNode makes a deep copy owned by the shared factory document, so the option chain's
		/// own element stays where it is.
		/// </summary>
		private void AppendOptionChainSettings(XmlElement elem)
		{
			elem.AppendChild(Localization.XmlDocumentFactory.xmlDoc.ImportNode(OptionChainPanel.xmlSettings, deep: true));
		}

		/// <summary>
		/// A null element is ignored. A matching child is handed over by reference, not copied, and
		/// the last match wins.
		/// </summary>
		private void ApplyOptionChainSettings(XmlElement elem)
		{
			if (elem == null)
			{
				return;
			}
			for (int i = 0; i < elem.ChildNodes.Count; i++)
			{
				if (elem.ChildNodes[i].Name == "innerTableClassic")
				{
					OptionChainPanel.xmlSettings = (XmlElement)elem.ChildNodes[i];
				}
			}
		}

		public void ChartVisualTrading(Calendar.Order parentOrder, Localization.ChartOperation AdvancedChartTradingOperation, Localization.ChartOperationValues AdvancedChartTradingOperationValues = null)
		{
		}

		public void ChartAlerts(com.TalnoNor.Trading.Alerts.InstrumentAlert instrumentAlert, Localization.AlertOperation alertOperation)
		{
		}

		/// <summary>
		/// Each of the four items keeps the localization key of its caption in Tag, giving an
		/// identifier that does not depend on the translated text.
		/// </summary>
		public static Grid.AccountToolStrip CreateNewPanelMenu()
		{
			Grid.AccountToolStrip windowContextMenu = new Grid.AccountToolStrip
			{
				Renderer = (ToolStripRenderer)AppContext2.ButtonImages.Current2()
			};
			ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem(Localization.Localizer.getString("panel.neworder"));
			toolStripMenuItem.Tag = "panel.neworder";
			windowContextMenu.Items.Add(toolStripMenuItem);
			toolStripMenuItem = new ToolStripMenuItem(Localization.Localizer.getString("panel.chart"));
			toolStripMenuItem.Tag = "panel.chart";
			windowContextMenu.Items.Add(toolStripMenuItem);
			toolStripMenuItem = new ToolStripMenuItem(Localization.Localizer.getString("panel.LadderViewPanel"));
			toolStripMenuItem.Tag = "panel.LadderViewPanel";
			windowContextMenu.Items.Add(toolStripMenuItem);
			toolStripMenuItem = new ToolStripMenuItem(Localization.Localizer.getString("panel.level2"));
			toolStripMenuItem.Tag = "panel.level2";
			windowContextMenu.Items.Add(toolStripMenuItem);
			return windowContextMenu;
		}

		/// <summary>
		/// Only side decides the sign, since the quantity's sign is dropped: price 2.5 and qty -4
		/// give -10 when side is 10000 and 10 for any other side.
		/// </summary>
		public static double CalculateSignedValue(double price, double qty, int side)
		{
			if (side == 10000)
			{
				return price * -1.0 * Math.Abs(qty);
			}
			return price * Math.Abs(qty);
		}

		/// <summary>
		/// components is disposed only on an explicit dispose and only if it was created.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Creates the tab strips, the two frames, the lower container and the splitter, configures
		/// them while layout is suspended, adds them to the form and then resumes layout once.
		/// BottomContainer holds the lower strip and BottomPanel, TopPanel is the fill area for the
		/// upper views, and the Name strings given here differ from the field names.
		/// </summary>
		private void InitializeComponent3()
		{
			ComponentResourceManager componentResourceManager = new ComponentResourceManager(typeof(OptionTraderPanel));
			this.TopTabStrip = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip();
			this.BottomTabStrip = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip();
			this.TopPanel = new AppSettings.AdvancedPanel();
			this.BottomPanel = new AppSettings.AdvancedPanel();
			this.BottomContainer = new AppSettings.AdvancedPanel();
			this.BottomSplitter = new AppSettings.Splitter();
			this.BottomContainer.SuspendLayout();
			SuspendLayout();
			this.TopTabStrip.Dock = System.Windows.Forms.DockStyle.Top;
			this.TopTabStrip.ForeColor = System.Drawing.Color.FromArgb(119, 119, 119);
			this.TopTabStrip.Location = new System.Drawing.Point(5, 5);
			this.TopTabStrip.Padding = new System.Windows.Forms.Padding(0, 5, 0, 0);
			this.TopTabStrip.Name = "tabStripOption";
			this.TopTabStrip.SelectedTabIndex = -1;
			this.TopTabStrip.SelectedTabItem = null;
			this.TopTabStrip.ShowTooltips = false;
			this.TopTabStrip.Size = new System.Drawing.Size(1161, 30);
			this.TopTabStrip.TabIndex = 0;
			this.TopTabStrip.AdvancedTabStripStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStripStyle.PreferencesForm;
			this.TopTabStrip.Text = "advancedTabStrip1";
			this.BottomTabStrip.Dock = System.Windows.Forms.DockStyle.Top;
			this.BottomTabStrip.ForeColor = System.Drawing.Color.FromArgb(119, 119, 119);
			this.BottomTabStrip.Location = new System.Drawing.Point(0, 0);
			this.BottomTabStrip.Name = "tabStripOrder";
			this.BottomTabStrip.SelectedTabIndex = -1;
			this.BottomTabStrip.SelectedTabItem = null;
			this.BottomTabStrip.ShowTooltips = false;
			this.BottomTabStrip.Size = new System.Drawing.Size(1161, 25);
			this.BottomTabStrip.TabIndex = 1;
			this.BottomTabStrip.AdvancedTabStripStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStripStyle.PreferencesForm;
			this.BottomTabStrip.Text = "advancedTabStrip1";
			this.TopPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.TopPanel.Location = new System.Drawing.Point(5, 5);
			this.TopPanel.Name = "panelOption";
			this.TopPanel.Padding = new System.Windows.Forms.Padding(2);
			this.TopPanel.Size = new System.Drawing.Size(1161, 218);
			this.TopPanel.TabIndex = 2;
			this.BottomPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.BottomPanel.Location = new System.Drawing.Point(0, 25);
			this.BottomPanel.Name = "panelOrder";
			this.BottomPanel.Size = new System.Drawing.Size(1161, 166);
			this.BottomPanel.TabIndex = 2;
			this.BottomContainer.Controls.Add(this.BottomPanel);
			this.BottomContainer.Controls.Add(this.BottomTabStrip);
			this.BottomContainer.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.BottomContainer.Location = new System.Drawing.Point(5, 226);
			this.BottomContainer.Name = "panelBottom";
			this.BottomContainer.Size = new System.Drawing.Size(1161, 191);
			this.BottomContainer.TabIndex = 2;
			this.BottomSplitter.Dock = System.Windows.Forms.DockStyle.Bottom;
			this.BottomSplitter.Location = new System.Drawing.Point(5, 223);
			this.BottomSplitter.MinExtra = 111;
			this.BottomSplitter.MinSize = 125;
			this.BottomSplitter.Name = "advancedSplitter1";
			this.BottomSplitter.Size = new System.Drawing.Size(1161, 5);
			this.BottomSplitter.TabIndex = 4;
			this.BottomSplitter.TabStop = false;
			base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
			base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			base.ClientSize = new System.Drawing.Size(1171, 422);
			base.Controls.Add(this.TopTabStrip);
			base.Controls.Add(this.TopPanel);
			base.Controls.Add(this.BottomSplitter);
			base.Controls.Add(this.BottomContainer);
			base.Name = "OptionTraderPanel";
			this.Text = "OptionTraderPanel";
			this.BottomContainer.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
