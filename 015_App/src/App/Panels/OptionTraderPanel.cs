/*
 * Hosts an options trading screen built around one OptionTrader created in the constructor and
 * handed to every child view, so each child works on the same instrument, account and data. A top
 * panel supplies the symbol lookup and account selector, and what is picked there is pushed into
 * the trader. An upper tab strip switches between the option chain, the analyzer chart and the
 * volatility smile, and a lower one switches between embedded positions, orders and test-on-paper
 * panels. Host lifecycle calls (totals, recalculation, theme, localization, settings, destroy) fan
 * out to the children. InitializeComponent must run before jbInit, and populate applies the
 * permission rules that decide which tabs and areas show.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using OrderEntry2;
using com.TalnoNor.Trading.Alerts;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using OptionTrading;
using RssManagement;
using AccountLookup;
using ChartMenus;
using Controls2;
using Instruments2;
using Resources;
using Screens;
using Charting;
using PricingLibrary;
using SymbolSource = AccountLookup.OptionLookupDataProvider;

namespace App.Panels
{
	using Rules = com.TalnoNor.Trading.cache.Rules;
	using OptionTrader = PricingLibrary.OptionTrader;
	// The chart alert call the visual-trading host gets (the chart panel aliases the same two types).
	using ChartAlertAction = ChartStyles.AlertAction;
	using ChartAlertArgs = ChartStyles.AlertMoveArgs;
	// The analyzer's chart as a panel-hosted chart (the option analyzer's chart library).
	using IChartStyle = OptionCharts.IChartStyle;
	[ScreenName( "OptionTraderPanel" )]
	public partial class OptionTraderPanel : ApplicationPanelBase, IScreenHandler, VisualTradingController
	{
		public PlacedFrom VisualPlacedFrom => PlacedFrom.OPTION_MASTER; // the option trader is the option master panel

		public override bool ShowToolBar
		{
			get
			{
				return base.ShowToolBar;
			}
			set
			{
				topPanel.ShowOptionButtons = base.ShowToolBar = value;
				// The top panel height follows the toolbar: 64 pixels with the option buttons row,
				// 36 without. jbInit also starts it at 64.
				if ( ShowToolBar )
				{
					topPanel.Height = 64;
				}
				else
				{
					topPanel.Height = 36;
				}
			}
		}

		public override bool Locked
		{
			get
			{
				return base.Locked;
			}
			set
			{
				OptionOrdersPanel orders = ordersPanel;
				OptionPositionsPanel positions = positionsPanel;
				bool flag;
				// The chained assignment sets base.Locked first, then the test-on-paper panel, and
				// flag ends up holding value, so all three child panels share the same lock state.
				flag = ( testOnPaperPanel.Locked = ( base.Locked = value ) );
				positions.Locked = flag;
				orders.Locked = flag;
			}
		}

		public override Account GetAccount()
		{
			return optionTrader.GetAccount();
		}

		public bool OptionInfoVisible
		{
			get
			{
				return optionInfoVisible;
			}
			set
			{
				optionInfoVisible = value;
				UpdateOptionInfoVisibility();
			}
		}

		/// <summary>
		/// Shows or hides the info strip and asks the info control to refresh its totals.
		/// ShowOptionTab calls it too, so the info is refreshed on every upper tab switch, not only
		/// when the flag changes.
		/// </summary>
		private void UpdateOptionInfoVisibility()
		{
			panelInfo.Visible = optionInfoVisible;
			infoControl.MarkRefreshPending();
			infoControl.UpdateAnalyzedPaperTotals( false );
		}

		public override string PanelHeader
		{
			get
			{
				return Localization2.Translate( "panel.OptionTrader" );
			}
		}

		public OptionTraderPanel( global::Charting.AppContext app )
			: base( app, false )
		{
			InitializeComponent();
			CurrentMode = PanelMode._1MinRefreshValue;
			// The trader must exist before jbInit runs, because every child view there is
			// constructed with it. The date-settings subscription feeds getInstrument.
			optionTrader = new OptionTrader();
			optionTrader.SubscribeDateSettings( OnInstrDateSettings );
			base.HelpTopic = "optionsMaster.helpIndex";
			jbInit();
			ShowInstrumentInHeader = false;
			ShowPanelName = false;
			UsesOwnSettings = true;
			IsAccountLinked = true;
		}

		/// <summary>
		/// Keeps only the latest settings pushed by the trader. getInstrument reads them, and
		/// AttachChainTab clears them.
		/// </summary>
		private void OnInstrDateSettings( InstrDateSettings ids )
		{
			instrDateSettings = ids;
		}

		/// <summary>
		/// Builds the child views in dependency order: top panel, embedded order-area panels, then
		/// the option-area views and both tab strips. Theme, localization and the first trader
		/// reload run only at the end, when every control they touch exists.
		/// </summary>
		public override void jbInit()
		{
			SetSizeLimited( 1228, 750 );
			panelOption.BringToFront();
			topPanel = new TopPanel( true, 10, 2 );
			topPanel.Dock = DockStyle.Top;
			topPanel.HeaderPadding = new Padding( 5, topPanel.HeaderPadding.Top, 5, topPanel.HeaderPadding.Bottom );
			Controls.Add( topPanel );
			topPanel.SendToBack();
			topPanel.Resize += OnTopPanelResize;
			topPanel.Height = 64;
			topPanel.SymbolChanged += OnSymbolChanged;
			topPanel.LookupPopup.FilterRequested += OnFilterRequested;
			topPanel.AccountSelector.SelectedIndexChanged += OnAccountSelected;
			topPanel.OptionSettingsClicked += clickColumnManager;
			topPanel.OptionInfoClicked += OnOptionInfoClicked;
			topPanel.MouseTradingVisible = ( false );
			optionTrader.TopPanel = topPanel;
			panelOrder.Padding = new Padding( 1, 2, 1, 2 );
			panelOrder.SendToBack();
			// EmbedPanel returns a Control, so the result is cast back to its concrete type. The
			// indexes 25 and 29 are positions in each store's tableColumns list and move if
			// columns are inserted before them.
			positionsPanel = (OptionPositionsPanel)EmbedPanel( "OPTION_POSITIONSPANEL", new OptionPositionsPanel( optionTrader ) );
			positionsPanel.ShowToolBar = false;
			positionsPanel.PositionStore.tableColumns[ 25 ].Hidden = true;
			positionsPanel.BringToFront();
			positionsPanel.Dock = DockStyle.Fill;
			positionsPanel.FillParent = true;
			ordersPanel = (OptionOrdersPanel)EmbedPanel( "OPTION_ORDERSPANEL", new OptionOrdersPanel( optionTrader ) );
			ordersPanel.ShowToolBar = false;
			ordersPanel.PositionStore.tableColumns[ 29 ].Hidden = true;
			ordersPanel.BringToFront();
			ordersPanel.Dock = DockStyle.Fill;
			ordersPanel.FillParent = true;
			testOnPaperPanel = (TestOnPaperPanel)EmbedPanel( "TESTONPAPERPANEL", new TestOnPaperPanel( optionTrader ) );
			testOnPaperPanel.BringToFront();
			testOnPaperPanel.Dock = DockStyle.Fill;
			testOnPaperPanel.FillParent = true;
			chainTable = new OptionChainTable( optionTrader );
			// The explicit size and location sit inside the 2-pixel padding of panelOption. Dock
			// Fill takes over once layout runs.
			chainTable.Size = new Size( panelOption.Width - 4, panelOption.Height - 4 );
			chainTable.Location = new Point( 2, 2 );
			chainTable.Dock = DockStyle.Fill;
			chainTable.Visible = false;
			panelOption.Controls.Add( chainTable );
			// This replaces the panelInfo made in InitializeComponent. It is docked at the bottom
			// of the option area, 78 pixels high, and stays hidden until OptionInfoVisible is set.
			panelInfo = new AdvancedControls.AdvancedPanel();
			panelInfo.Width = panelOption.Width - 4;
			panelInfo.Height = 78;
			panelInfo.Location = new Point( 2, panelOption.Height - 48 );
			panelInfo.Padding = new Padding( 0, 1, 0, 1 );
			panelInfo.Dock = DockStyle.Bottom;
			panelOption.Controls.Add( panelInfo );
			panelInfo.Visible = false;
			Panel panel = new Panel();
			panel.Dock = DockStyle.Fill;
			panelInfo.Controls.Add( panel );
			infoControl = new OptionTraderInfoControl( optionTrader );
			infoControl.Dock = DockStyle.Fill;
			infoControl.Visible = true;
			panel.Controls.Add( infoControl );
			analyzerControl = new OptionTraderAnalyzerControl( optionTrader );
			( (IChartStyle)analyzerControl.Chart ).OwnerPanel = this;
			analyzerControl.Location = new Point( 2, 2 );
			analyzerControl.Width = panelOption.Width - 4;
			analyzerControl.Height = panelOption.Height - 4;
			analyzerControl.Dock = DockStyle.Fill;
			analyzerControl.Visible = false;
			panelOption.Controls.Add( analyzerControl );
			volatilitySmilePanel = new VolatilitySmilePanel( optionTrader );
			volatilitySmilePanel.Visible = false;
			volatilitySmilePanel.Location = new Point( 2, 2 );
			volatilitySmilePanel.Width = panelOption.Width - 4;
			volatilitySmilePanel.Height = panelOption.Height - 4;
			volatilitySmilePanel.Dock = DockStyle.Fill;
			panelOption.Controls.Add( volatilitySmilePanel );
			// Each tab's Tag holds its OptionTab value. OnOptionTabChanged, ShowOptionTab,
			// Localize and UpdateTotal cast Tag back to OptionTab, and CreateTab always sets it,
			// so that cast holds for every tab made here.
			analyzerTab = CreateTab( Localization2.Translate( "OptionTraderPanel.Tab.Analyzer" ), OptionTab.VolatilityAnalyzerTab, analyzerControl );
			volatilityTab = CreateTab( Localization2.Translate( "OptionTraderPanel.Tab.Volatility smile" ), OptionTab.VolatilityTab, volatilitySmilePanel );
			chainTab = CreateTab( Localization2.Translate( "OptionTraderPanel.Tab.Option chain" ), OptionTab.Chain, chainTable );
			// The chain tab is added first, so SelectedTabIndex 0 below selects it.
			tabStripOption.TabItems.AddTabItem(chainTab);
			tabStripOption.TabItems.AddTabItem(analyzerTab);
			tabStripOption.TabItems.AddTabItem(volatilityTab);
			tabStripOption.SelectedTabChanged += delegate (AdvancedControls.TabItemPair ev)
			{
				OnOptionTabChanged( ev );
			};
			tabStripOption.addButton.Visible = false;
			tabStripOption.DrawBottomLine = ( true );
			tabStripOption.SelectedTabIndex = ( 0 );
			tabStripOption.LeftPadding = ( 8 );
			tabStripOption.OffsetBetweenTabs = ( 2 );
			// The texts given to these three order-area tabs are replaced by Localize and
			// UpdateTotal. OnOrderTabChanged picks the panel to show from the Tag, not from the
			// attached control.
			positionsTab = CreateTab( Localization2.Translate( "OptionTraderPanel.Tab.Analyzer" ), OptionTab.Positions, analyzerControl );
			tabStripOrder.TabItems.AddTabItem(positionsTab);
			ordersTab = CreateTab( Localization2.Translate( "OptionTraderPanel.Tab.Analyzer" ), OptionTab.Orders, analyzerControl );
			tabStripOrder.TabItems.AddTabItem(ordersTab);
			testOnPaperTab = CreateTab( Localization2.Translate( "OptionTraderPanel.Tab.Analyzer" ), OptionTab.TestOnPaper, analyzerControl );
			tabStripOrder.TabItems.AddTabItem(testOnPaperTab);
			tabStripOrder.SelectedTabChanged += delegate (AdvancedControls.TabItemPair ev)
			{
				OnOrderTabChanged( ev );
			};
			tabStripOrder.addButton.Visible = false;
			tabStripOrder.DrawBottomLine = ( true );
			tabStripOrder.SelectedTabIndex = ( 0 );
			tabStripOrder.LeftPadding = ( 8 );
			tabStripOrder.OffsetBetweenTabs = ( 2 );
			// With every child in place, one layout, repaint, theme and localization pass runs.
			// Then the chain tab is wired and the trader reloads.
			panelInfo.SendToBack();
			OnResize( EventArgs.Empty );
			Refresh();
			ThemeChanged();
			Localize();
			AttachChainTab();
			optionTrader.Reload( true );
		}

		private void AttachChainTab()
		{
			// SingleOrDefault would throw if two tabs carried the Chain tag. jbInit adds exactly
			// one.
			AdvancedTabItem advancedTabItem = tabStripOption.TabItems.SingleOrDefault( t => (OptionTab)t.Tag == OptionTab.Chain );
			if ( advancedTabItem != null )
			{
				advancedTabItem.AttachedControl = chainTable;
				chainTable.Activate();
				if ( advancedTabItem.Selected )
				{
					ShowOptionTab( OptionTab.Chain );
				}
				// After this getInstrument returns null until the trader pushes new date settings.
				instrDateSettings = null;
			}
		}

		private void OnAccountSelected( object sender, EventArgs e )
		{
			// "as" gives null when nothing or a non-Account is selected. The trader still receives
			// that null, but account linking only runs for a real account.
			Account account = topPanel.AccountSelector.SelectedItem as Account;
			optionTrader.SetAccount( account );
			if ( account != null )
			{
				AccountLinking_Out( account?.ToList() );
			}
		}

		/// <summary>
		/// Whatever instrument is passed in, the first entry of the lookup list is always used, so
		/// ReInitialize can call this with null. Any exception is logged, and a failed lookup
		/// leaves the current instrument as it is.
		/// </summary>
		private void OnSymbolChanged( global::Trading.Orders.IInstrument ins )
		{
			try
			{
				topPanel.LookupPopup.SelectIndex( 0 );
				CachedInstrument formatter = topPanel.LookupPopup.SelectedInstrument as CachedInstrument;
				if ( formatter != null )
				{
					optionTrader.SetInstrument( formatter );
					// The description is kept so populate can restore it into the top panel, and
					// callBack can overwrite it from saved properties.
					instrumentDescription = formatter.InstrumentDescription;
					UpdatePanelName();
				}
			}
			catch ( Exception exObj )
			{
				Utils.LogException( exObj );
			}
		}

		private void OnFilterRequested( object sender )
		{
			// When the lookup asks for a filter, it is pointed back at the index the trader
			// reports as current.
			if ( optionTrader != null )
			{
				topPanel.LookupPopup.SelectIndex( optionTrader.GetSelectedIndex() );
			}
		}

		private void OnTopPanelResize( object sender, EventArgs e )
		{
			Refresh();
		}

		private void OnOptionInfoClicked( object sender, EventArgs e )
		{
			OptionInfoVisible = !OptionInfoVisible;
		}

		/// <summary>
		/// The sender is cast to AdvancedButton and checked while the settings screen is open.
		/// OnSettingsFormClosing clears the top panel's settings button afterwards.
		/// </summary>
		public override void clickColumnManager( object sender, EventArgs e )
		{
			if ( IsColumnManagerAvailable )
			{
				( (AdvancedButton)sender ).Checked = true;
				PanelSettingsScreen.Show( this, Screens.DefaultPage.SettingsTab );
				// A closing handler is attached each time the screen is opened. The handler
				// removes itself, so handlers do not pile up over repeated openings.
				PanelSettingsScreen.FindOpenPanelForm( this, out bool _ ).FormClosing += OnSettingsFormClosing;
			}
		}

		private void OnSettingsFormClosing( object sender, FormClosingEventArgs e )
		{
			( (PanelSettingsScreen)sender ).FormClosing -= OnSettingsFormClosing;
			topPanel.SettingsButton.Checked = false;
		}

		/// <summary>
		/// All three order-area panels are hidden first, then only the one matching the tab's Tag
		/// is shown. A null right tab or an unknown tag ("as OptionTab?" gives null) leaves all
		/// three hidden.
		/// </summary>
		private void OnOrderTabChanged( AdvancedControls.TabItemPair ev )
		{
			tabStripOrder.Focus();
			positionsPanel.Visible = false;
			ordersPanel.Visible = false;
			testOnPaperPanel.Visible = false;
			Control control = null;
			switch ( ev.RightTab?.Tag as OptionTab? )
			{
			case OptionTab.Positions:
				control = positionsPanel;
				break;
			case OptionTab.Orders:
				control = ordersPanel;
				break;
			case OptionTab.TestOnPaper:
				control = testOnPaperPanel;
				break;
			}
			if ( control != null )
			{
				control.Visible = true;
				control.Focus();
			}
		}

		/// <summary>
		/// Unlike the order-tab handler, this casts directly, so RightTab and its Tag must be
		/// non-null here.
		/// </summary>
		private void OnOptionTabChanged( AdvancedControls.TabItemPair ev )
		{
			ShowOptionTab( (OptionTab)ev.RightTab.Tag );
		}

		/// <summary>
		/// Same hide-all-then-show-one pattern as the order area. The info strip is refreshed
		/// before the chosen view is shown and focused.
		/// </summary>
		private void ShowOptionTab( OptionTab tab )
		{
			tabStripOption.Focus();
			chainTable.Visible = false;
			analyzerControl.Visible = false;
			volatilitySmilePanel.Visible = false;
			Control control = null;
			switch ( tab )
			{
			case OptionTab.Chain:
				control = chainTable;
				break;
			case OptionTab.VolatilityAnalyzerTab:
				control = analyzerControl;
				break;
			case OptionTab.VolatilityTab:
				control = volatilitySmilePanel;
				break;
			}
			UpdateOptionInfoVisibility();
			if ( control != null )
			{
				control.Visible = true;
				control.Focus();
			}
		}

		/// <summary>
		/// Workspace layout is suspended while the child's window flags are set and its defaults
		/// saved, then resumed before populate. The panel is added hidden to panelOrder, and only a
		/// tab switch makes it visible.
		/// </summary>
		private Control EmbedPanel( string panelId, ApplicationPanelBase app )
		{
			TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = true;
			app.ParentPanel = null;
			app.ShowInTaskbar = true;
			app.TopLevel = false;
			app.FormBorderStyle = FormBorderStyle.None;
			app.IsFloating = false;
			app.IsDockable = false;
			app.HasHeader = true;
			app.IsEmbedded = true;
			app.ShowBorder = false;
			app.HideCaption = true;
			app.IsSaveable = false;
			app.IsInitialized = false;
			app.CanMaximize = false;
			app.UpdatePadding();
			app.IsChildPanel = true;
			app.SaveDeafaultSettings( true );
			TalnoNor.Workspaces.WorkspaceManager.Instance.IsLayoutSuspended = false;
			app.populate();
			app.Visible = false;
			panelOrder.Controls.Add( app );
			return app;
		}

		/// <summary>
		/// AllowClose is false so users cannot close the fixed tabs. A null attachedControl leaves
		/// the tab without an attached control.
		/// </summary>
		private AdvancedTabItem CreateTab( string text, OptionTab tag, Control attachedControl = null )
		{
			AdvancedTabItem advancedTabItem = new AdvancedTabItem( text );
			advancedTabItem.Tag = tag;
			advancedTabItem.AllowClose = false;
			if ( attachedControl != null )
			{
				advancedTabItem.AttachedControl = attachedControl;
			}
			return advancedTabItem;
		}

		/// <summary>
		/// The default page parameter is unboxed as int before conversion to DefaultPage, so a
		/// stored value of another type throws. Every screen type, including the handled one,
		/// returns null.
		/// </summary>
		public object ShowScreen( global::Charting.ScreenType type , Hashtable parameters)
		{
			switch ( type )
			{
			case global::Charting.ScreenType.ShowPanelSettings:
				if ( parameters != null && parameters[ "PanelSettingsDefaultPage" ] != null )
				{
					PanelSettingsScreen.Show( this, (Screens.DefaultPage)(int)parameters[ "PanelSettingsDefaultPage" ] );
				}
				else
				{
					PanelSettingsScreen.Show( this, Screens.DefaultPage.SettingsTab );
				}
				return null;
			default:
				return null;
			}
		}

		/// <summary>
		/// Intentionally empty; together with IsAllowedAction returning false for every action,
		/// this panel takes no screen actions.
		/// </summary>
		public void ProcessAction( int actionType )
		{
		}

		public bool IsAllowedAction( int actionType )
		{
			return false;
		}

		/// <summary>
		/// Size changes can arrive before panelBottom exists, hence the guard. The bottom area
		/// hides when the panel is shorter than its height plus 25. With the designer height of
		/// 191, any height under 216 hides it. Otherwise the bottom area and splitter show only if
		/// at least one of the three order-area functions is allowed.
		/// </summary>
		protected override void OnSizeChanged( EventArgs e )
		{
			base.OnSizeChanged( e );
			if ( panelBottom == null )
			{
				return;
			}
			if ( base.Height < panelBottom.Height + 25 )
			{
				panelBottom.Visible = false;
				return;
			}
			Rules rules = UserSession.Current.DCache.Rules;
			bool flag = rules.isAllowedForMyUser( "FUNCTION_OPTION_TRADER_POSITIONS" );
			bool flag2 = rules.isAllowedForMyUser( "FUNCTION_OPTION_TRADER_WORKING_ORDERS" );
			bool flag3 = rules.isAllowedForMyUser( "FUNCTION_OPTION_TRADER_TEST_ON_PAPER" );
			advancedSplitter1.Visible = ( panelBottom.Visible = ( flag || flag2 || flag3 ) );
		}

		public override string ToString()
		{
			return "OPTIONTRADERPANEL";
		}

		/// <summary>
		/// Only the first strike entry is used, and its call id is chosen when calls are enabled,
		/// otherwise its put id. The lookup runs in an immediately invoked delegate with its own
		/// catch. Missing settings, an empty strike list or any failure in the lookup all yield
		/// null.
		/// </summary>
		public override global::Trading.Orders.IInstrument getInstrument()
		{
			string tradableId;
			global::Trading.Orders.IInstrument optionInstrument = null;
			if ( instrDateSettings != null )
			{
				try
				{
					_ = instrDateSettings.ExpirationDate;
					StrikePriceSettings strikePriceSettings = instrDateSettings.StrikePricesList[ 0 ];
					_ = strikePriceSettings.CallEnabled;
					tradableId = ( strikePriceSettings.CallEnabled ? strikePriceSettings.TradableIdCall : strikePriceSettings.TradableIdPut );
					new Action( delegate
					{
						try
						{
							optionInstrument = optionTrader.FindInstrument( tradableId );
						}
						catch
						{
						}
					} )();
				}
				catch
				{
				}
			}
			return optionInstrument;
		}

		/// <summary>
		/// After refreshing each child, every lower tab's text is rebuilt as the panel's text
		/// followed by its amount text. A null child contributes empty strings to the
		/// concatenation.
		/// </summary>
		public override void UpdateTotal()
		{
			base.UpdateTotal();
			topPanel?.UpdateMouseTradingState();
			positionsPanel?.UpdateTotal();
			ordersPanel?.UpdateTotal();
			analyzerControl?.OnLayoutComplete();
			volatilitySmilePanel?.Invalidate();
			testOnPaperPanel?.UpdateTotal();
			infoControl?.UpdatePortfolioDisplay();
			if ( tabStripOrder != null )
			{
				foreach ( AdvancedTabItem tabItem in tabStripOrder.TabItems )
				{
					switch ( (OptionTab)tabItem.Tag )
					{
					case OptionTab.Positions:
						tabItem.Text = positionsPanel?.Text + positionsPanel?.AmountText;
						break;
					case OptionTab.Orders:
						tabItem.Text = ordersPanel?.Text + ordersPanel?.AmountText;
						break;
					case OptionTab.TestOnPaper:
						tabItem.Text = testOnPaperPanel?.Text + testOnPaperPanel?.Summary.AmountText;
						break;
					}
				}
				tabStripOrder.Refresh();
			}
		}

		public override void UpdateGraphics()
		{
			base.UpdateGraphics();
			testOnPaperPanel?.UpdateGraphics();
		}

		/// <summary>
		/// OnSymbolChanged(null) re-applies the first lookup entry to the trader before the
		/// children reinitialize and the analyzer chart is marked dirty.
		/// </summary>
		public override void ReInitialize()
		{
			base.ReInitialize();
			OnSymbolChanged( null );
			positionsPanel?.ReInitialize();
			ordersPanel?.ReInitialize();
			testOnPaperPanel?.ReInitialize();
			analyzerControl?.MarkChartDirty();
		}

		public override void UpdateSettings( bool showLots )
		{
			base.UpdateSettings( showLots );
			positionsPanel?.UpdateSettings( showLots );
			ordersPanel?.UpdateSettings( showLots );
			testOnPaperPanel?.UpdateSettings( showLots );
			optionTrader?.ShowLots = showLots;
		}

		/// <summary>
		/// Each embedded store re-applies its link, then the chain table refreshes its rows.
		/// </summary>
		public override void UpdateItemsAsync()
		{
			base.UpdateItemsAsync();
			positionsPanel?.PositionStore?.ApplyLink();
			ordersPanel?.PositionStore?.ApplyLink();
			testOnPaperPanel?.PositionStore?.ApplyLink();
			chainTable?.UpdateItemsAsync();
		}

		public override void RecalculateTotal()
		{
			base.RecalculateTotal();
			positionsPanel?.RecalculateTotal();
			ordersPanel?.RecalculateTotal();
			analyzerControl?.RefreshChartIfNeeded();
			testOnPaperPanel?.RecalculateTotal();
			volatilitySmilePanel?.Recalculate();
			chainTable?.RecalculateTotal();
			topPanel?.FlushPendingUpdates();
		}

		/// <summary>
		/// UpdateTradingTabs sets tab visibility from the general trading right, then ApplyRules
		/// later sets the same tabs again from the per-function rights, so ApplyRules decides the
		/// final state. The lookup provider is replaced only when it is not already a SymbolSource.
		/// </summary>
		public override void populate()
		{
			base.populate();
			optionTrader?.StartUpdates();
			UpdateTradingTabs();
			if ( !( topPanel.LookupPopup.DataProvider is SymbolSource ) )
			{
				topPanel.LookupPopup.SetLookupDataProvider( new SymbolSource() );
			}
			if ( topPanel != null )
			{
				topPanel.SelectedInstrument = instrumentDescription;
				// The first linked account wins when linking is on and any account is linked.
				// Otherwise the trader's own account login is shown.
				if ( IsAccountLinked && ApplicationPanelBase.LinkedAccounts != null && ApplicationPanelBase.LinkedAccounts.Count > 0 )
				{
					topPanel.AccountLogin = ApplicationPanelBase.LinkedAccounts[ 0 ].AccountLogin;
				}
				else
				{
					topPanel.AccountLogin = optionTrader?.GetAccount()?.AccountLogin;
				}
				topPanel.ApplyPermissions();
			}
			ordersPanel.populate();
			positionsPanel.populate();
			testOnPaperPanel.populate();
			Rules rules = UserSession.Current.DCache.Rules;
			// The info strip is forced off when trading is not allowed or the info button's
			// tooltip is hidden by the localizer.
			if ( !( rules.isAllowedForMyUser( "FUNCTION_TRADING" ) && !Localizer.IsHidden( "panel.MDTopPanel.optionInfoButton.ToolTip" ) ) && OptionInfoVisible )
			{
				OptionInfoVisible = false;
			}
			ApplyRules();
			optionTrader.StartUpdates();
		}

		/// <summary>
		/// The upper strip shows when the analyzer or the volatility tab is allowed. The bottom
		/// area shows when any order-area tab is allowed.
		/// </summary>
		private void ApplyRules()
		{
			Rules rules = UserSession.Current.DCache.Rules;
			volatilityTab.Visible = rules.isAllowedForMyUser( "FUNCTION_OPTION_TRADER_VOLATILITY_LAB" );
			analyzerTab.Visible = rules.isAllowedForMyUser( "FUNCTION_OPTION_TRADER_ANALYZER" );
			tabStripOption.Visible = analyzerTab.Visible || volatilityTab.Visible;
			bool flag = rules.isAllowedForMyUser( "FUNCTION_OPTION_TRADER_POSITIONS" );
			bool flag2 = rules.isAllowedForMyUser( "FUNCTION_OPTION_TRADER_WORKING_ORDERS" );
			bool flag3 = rules.isAllowedForMyUser( "FUNCTION_OPTION_TRADER_TEST_ON_PAPER" );
			panelBottom.Visible = ( flag || flag2 || flag3 );
			positionsTab.Visible = flag;
			ordersTab.Visible = flag2;
			testOnPaperTab.Visible = flag3;
			if ( panelBottom.Visible )
			{
				// First cannot fail here: panelBottom is only visible when at least one of the
				// three flags is true, and each flag makes its tab visible.
				tabStripOrder.SelectedTabIndex = tabStripOrder.TabItems.IndexOf( tabStripOrder.TabItems.First( ( AdvancedTabItem i ) => i.Visible ) );
			}
		}

		/// <summary>
		/// Keeps the base top and bottom padding but removes left and right padding so the children
		/// reach the panel edges.
		/// </summary>
		internal override void UpdatePadding()
		{
			base.UpdatePadding();
			SetPanelPadding( new Padding( 0, PanelPadding.Top, 0, PanelPadding.Bottom ) );
		}

		/// <summary>
		/// The keys added here are the same keys callBack reads back. Selected symbol and info
		/// visibility go into the hidden group, and the panel name moves to the hidden group when
		/// ShowPanelName is off. The setter ignores assignments.
		/// </summary>
		public override ArrayList Properties
		{
			get
			{
				ArrayList arrayList = base.Properties;
				PropertyItem similarProperty = PropertyItem.Find( arrayList, "property.panel name" );
				if ( similarProperty != null )
				{
					similarProperty.Group = ShowPanelName ? "property.Options" : "property.hidden";
				}
				if ( topPanel.LookupPopup.SelectedInstrument != null )
				{
					similarProperty = new PropertyItem( "MDTopPanel.symbolsLookup.SelectedItems", CachedInstrument.ToSettingsString( topPanel.LookupPopup.SelectedInstrument ), 3, "property.hidden" );
					arrayList.Add( similarProperty );
				}
				similarProperty = new PropertyItem( "OptionsTrader.OptionInfoVisible", OptionInfoVisible, 4, "property.hidden" );
				arrayList.Add( similarProperty );
				similarProperty = new PropertyItem( "OptionTraderPanel.ShowToolBar", ShowToolBar, 4, "property.Options" );
				similarProperty.ParentGroup = "#0#property.OptionsTrader.Separator.Calculation";
				arrayList.Add( similarProperty );
				arrayList.AddRange( optionTrader.Properties );
				arrayList.AddRange( analyzerControl.Properties );
				arrayList.AddRange( volatilitySmilePanel.SettingsProperties );
				return arrayList;
			}
			set
			{
			}
		}

		/// <summary>
		/// The trader's properties are applied first, so its underlying can seed an empty top panel
		/// before the saved lookup description, info visibility and toolbar flag are read.
		/// </summary>
		public override void callBack( ArrayList properties )
		{
			base.callBack( properties );
			optionTrader.callBack( properties );
			if ( topPanel.CurrentSymbol == null )
			{
				topPanel.SetInstrumentAsync( optionTrader.GetUnderlying()?.InstrumentDescription );
			}
			PropertyItem similarProperty = PropertyItem.Find( properties, "MDTopPanel.symbolsLookup.SelectedItems" );
			if ( similarProperty != null && similarProperty.Value is string text )
			{
				instrumentDescription = CachedInstrument.ParseDescription( text );
			}
			similarProperty = PropertyItem.Find( properties, "OptionsTrader.OptionInfoVisible" );
			if ( similarProperty != null && similarProperty.Value is bool )
			{
				OptionInfoVisible = (bool)similarProperty.Value;
			}
			similarProperty = PropertyItem.Find( properties, "OptionTraderPanel.ShowToolBar" );
			if ( similarProperty != null )
			{
				ShowToolBar = (bool)similarProperty.Value;
			}
			analyzerControl.callBack( properties );
			volatilitySmilePanel.ApplyProperties( properties );
		}

		/// <summary>
		/// Each child is released and its field nulled, so later host calls that use ?. skip them.
		/// The trader is unsubscribed before it is disposed, and base.destroy runs last.
		/// </summary>
		public override void destroy()
		{
			positionsPanel?.destroy();
			positionsPanel = null;
			ordersPanel?.destroy();
			ordersPanel = null;
			if ( topPanel != null )
			{
				topPanel.LookupPopup.FilterRequested -= OnFilterRequested;
				topPanel.OptionSettingsClicked -= clickColumnManager;
				topPanel.OptionInfoClicked -= OnOptionInfoClicked;
				topPanel.ReleaseResources();
				topPanel = null;
			}
			chainTable?.Deactivate();
			chainTable?.Dispose();
			chainTable = null;
			testOnPaperPanel?.Dispose();
			testOnPaperPanel = null;
			analyzerControl?.Dispose();
			analyzerControl = null;
			infoControl?.Dispose();
			infoControl = null;
			volatilitySmilePanel?.Dispose();
			volatilitySmilePanel = null;
			if ( optionTrader != null )
			{
				optionTrader.UnsubscribeDateSettings( OnInstrDateSettings );
				optionTrader.Dispose();
				optionTrader = null;
			}
			base.destroy();
		}

		/// <summary>
		/// Any failure while building the settings is logged and null is returned instead of the
		/// exception.
		/// </summary>
		public override XmlElement GetXmlSettings( bool isCommon, bool allowHidden , bool isTemplate)
		{
			try
			{
				XmlElement xmlElement = base.GetXmlSettings( isCommon, allowHidden, isTemplate );
				AppendChainSettings( xmlElement );
				return xmlElement;
			}
			catch ( Exception exObj )
			{
				Utils.LogException( exObj );
				return null;
			}
		}

		/// <summary>
		/// Chain table settings are taken from the element before the base applies the rest.
		/// </summary>
		public override void SetXmlSettings( XmlElement element )
		{
			ReadChainSettings( element );
			base.SetXmlSettings( element );
		}

		/// <summary>
		/// The getter appends the chain table settings and the top panel's settings to the base
		/// element. The setter restores the chain settings, hands a non-empty DetailQuoteItems
		/// element to the quote panel, then lets the base apply the whole element.
		/// </summary>
		public override XmlElement XmlSettings
		{
			get
			{
				XmlElement xmlElement = base.XmlSettings;
				AppendChainSettings( xmlElement );
				xmlElement.AppendChild( topPanel.XmlSettings );
				return xmlElement;
			}
			set
			{
				ReadChainSettings( value );
				for ( int i = 0; i < value.ChildNodes.Count; i++ )
				{
					if ( value.ChildNodes[ i ].NodeType == XmlNodeType.Element && value.ChildNodes[ i ].Name == "DetailQuoteItems" && ( value.ChildNodes[ i ] as XmlElement ).ChildNodes.Count > 0 && topPanel != null )
					{
						topPanel.QuotePanel.XmlSettings = (value.ChildNodes[ i ] as XmlElement);
					}
				}
				base.XmlSettings = value;
			}
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();
			// Theme changes can arrive before jbInit has built the children. Until then nothing
			// past the base call is touched.
			if ( tabStripOption == null || topPanel == null || panelOption == null || panelOrder == null )
			{
				return;
			}
			optionTrader.AtmStrikeColor = AppContext2.Instance.ThemeColors.Colors.OptionMaster_AtmStrikeColor;
			optionTrader.StdColor = AppContext2.Instance.ThemeColors.Colors.OptionMaster_StdColor;
			optionTrader.StdColorX2 = AppContext2.Instance.ThemeColors.Colors.OptionMaster_stdColor_x_2;
			optionTrader.ChainAtmStrikeColor = AppContext2.Instance.ThemeColors.Colors.OptionMaster_AtmStrikeColor;
			optionTrader.ChainStdColor = AppContext2.Instance.ThemeColors.Colors.OptionMaster_StdColor;
			// The chained assignment gives the panel, both tab strips and all three containers the
			// same window background color.
			tabStripOption.BackColor = tabStripOrder.BackColor = panelOption.BackColor = (panelOrder.BackColor = ( panelInfo.BackColor = BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor));
			panelInfo.SetBorderColors( AppContext2.Instance.ThemeColors.Colors.OptionMaster_InfoPanel_BorderColor, Color.Empty );
			topPanel.ThemeChanged();
			volatilitySmilePanel.ApplyTheme();
			positionsPanel.ThemeChanged();
			ordersPanel.ThemeChanged();
			testOnPaperPanel.ThemeChanged();
			analyzerControl.ApplyTheme();
			chainTable.ThemeChanged();
			infoControl.ThemeChanged();
			advancedSplitter1?.ThemeChanged();
		}

		/// <summary>
		/// Tab texts are reset from their Tags. The children are only localized while topPanel is
		/// non-null, that is after jbInit and before destroy.
		/// </summary>
		public override void Localize()
		{
			base.Localize();
			if ( tabStripOption != null )
			{
				foreach ( AdvancedTabItem tabItem in tabStripOption.TabItems )
				{
					switch ( (OptionTab)tabItem.Tag )
					{
					case OptionTab.VolatilityTab:
						tabItem.Text = Localization2.Translate( "OptionTraderPanel.Tab.Volatility smile" );
						break;
					case OptionTab.VolatilityAnalyzerTab:
						tabItem.Text = Localization2.Translate( "OptionTraderPanel.Tab.Analyzer" );
						break;
					case OptionTab.Chain:
						tabItem.Text = Localization2.Translate( "OptionTraderPanel.Tab.Option chain" );
						break;
					}
				}
			}
			analyzerControl?.LocalizeTexts();
			chainTable?.Localize();
			if ( topPanel != null )
			{
				topPanel.ApplyLocalization();
				positionsPanel.Localize();
				ordersPanel.Localize();
				testOnPaperPanel.Localize();
				volatilitySmilePanel.ApplyLocalization();
				infoControl.ApplyLocalizedText();
			}
			if ( tabStripOrder != null )
			{
				foreach ( AdvancedTabItem tabItem2 in tabStripOrder.TabItems )
				{
					switch ( (OptionTab)tabItem2.Tag )
					{
					case OptionTab.Positions:
						tabItem2.Text = Localization2.Translate( "OptionTraderPanel.Tab.Positions" );
						break;
					case OptionTab.Orders:
						tabItem2.Text = Localization2.Translate( "OptionTraderPanel.Tab.Orders" );
						break;
					case OptionTab.TestOnPaper:
						tabItem2.Text = Localization2.Translate( "OptionTraderPanel.Tab.Test on paper" );
						break;
					}
				}
			}
		}

		/// <summary>
		/// Accounts linked from another panel are pushed into the selector, which in turn can fire
		/// OnAccountSelected.
		/// </summary>
		public override void AccountLinking_In( List<Account> accounts, ApplicationPanelBase app = null )
		{
			base.AccountLinking_In( accounts, app );
			topPanel.AccountSelector.SelectedItems = accounts;
		}

		/// <summary>
		/// Positions and orders tabs depend on the general trading right. The test-on-paper tab is
		/// left as it is.
		/// </summary>
		private void UpdateTradingTabs()
		{
			foreach ( AdvancedTabItem tabItem in tabStripOrder.TabItems )
			{
				switch ( (OptionTab)tabItem.Tag )
				{
				case OptionTab.Positions:
					tabItem.Visible = UserSession.Current.DCache.Rules.isAllowedForMyUser( "FUNCTION_TRADING" );
					break;
				case OptionTab.Orders:
					tabItem.Visible = UserSession.Current.DCache.Rules.isAllowedForMyUser( "FUNCTION_TRADING" );
					break;
				}
			}
		}

		/// <summary>
		/// ImportNode copies the chain table's settings into the shared settings document, which
		/// lets the copy be appended to an element owned by that document.
		/// </summary>
		private void AppendChainSettings( XmlElement elem )
		{
			elem.AppendChild( global::Charting.SettingsXmlStore.XmlDocumentProvider.ImportNode( chainTable.TableSettings, deep: true ) );
		}

		/// <summary>
		/// Only children named innerTableClassic are applied, and if several exist the last one
		/// wins. A null element is ignored.
		/// </summary>
		private void ReadChainSettings( XmlElement elem )
		{
			if ( elem == null )
			{
				return;
			}
			for ( int i = 0; i < elem.ChildNodes.Count; i++ )
			{
				if ( elem.ChildNodes[ i ].Name == "innerTableClassic" )
				{
					chainTable.TableSettings = (XmlElement)elem.ChildNodes[ i ];
				}
			}
		}

		/// <summary>
		/// Intentionally empty; visual trading requests on this panel do nothing.
		/// </summary>
		public void VisualTrading( OrderTypes.PositionBase parentBaseOrderPosition , ChartStyles.VisualTradingAction AdvancedChartTradingOperation , ChartStyles.TradingContext AdvancedChartTradingOperationValues = null )
		{
		}

		/// <summary>
		/// Intentionally empty; chart alert requests on this panel do nothing.
		/// </summary>
		public void ChartAlerts( InstrumentAlert instrumentAlert , ChartAlertAction alertOperation , ChartAlertArgs advancedChartAlertsOperationValues = null )
		{
		}

		/// <summary>
		/// Each item's Tag holds the untranslated key, so handlers can identify items whatever the
		/// display language.
		/// </summary>
		public static ChartActionToolStrip CreateContextMenu()
		{
			ChartActionToolStrip globalContextMenu = new ChartActionToolStrip();
			globalContextMenu.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
			ToolStripMenuItem toolStripMenuItem = new ToolStripMenuItem( Localization2.Translate( "panel.neworder" ) );
			toolStripMenuItem.Tag = "panel.neworder";
			globalContextMenu.Items.Add( toolStripMenuItem );
			toolStripMenuItem = new ToolStripMenuItem( Localization2.Translate( "panel.chart" ) );
			toolStripMenuItem.Tag = "panel.chart";
			globalContextMenu.Items.Add( toolStripMenuItem );
			toolStripMenuItem = new ToolStripMenuItem( Localization2.Translate( "panel.LadderViewPanel" ) );
			toolStripMenuItem.Tag = "panel.LadderViewPanel";
			globalContextMenu.Items.Add( toolStripMenuItem );
			toolStripMenuItem = new ToolStripMenuItem( Localization2.Translate( "panel.level2" ) );
			toolStripMenuItem.Tag = "panel.level2";
			globalContextMenu.Items.Add( toolStripMenuItem );
			ToolStripSeparator item = new ToolStripSeparator();
			globalContextMenu.Items.Add( item );
			toolStripMenuItem = new ToolStripMenuItem( Localization2.Translate( "OptionTraderPanel.ContextMenu.AddToWatchlist" ) );
			toolStripMenuItem.Tag = "OptionTraderPanel.ContextMenu.AddToWatchlist";
			globalContextMenu.Items.Add( toolStripMenuItem );
			return globalContextMenu;
		}

		/// <summary>
		/// Returns price times the absolute quantity, negated when side equals 10000. For example,
		/// price 2.5 and qty -4 give -10 for side 10000 and 10 for any other side.
		/// </summary>
		public static double SignedNotional( double price, double qty, int side )
		{
			if ( side == 10000 )
			{
				return price * -1.0 * Math.Abs( qty );
			}
			return price * Math.Abs( qty );
		}

		/// <summary>
		/// Disposes designer components only on explicit disposal, then lets the base release the
		/// rest.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Creates the two tab strips, the option, order and bottom containers and the splitter
		/// that jbInit later fills. The order area and its tab strip sit inside panelBottom, which
		/// is docked under the splitter.
		/// </summary>
		private void InitializeComponent()
		{
			_ = new ComponentResourceManager(typeof(OptionTraderPanel));
			tabStripOption = new AdvancedTabStrip();
			tabStripOrder = new AdvancedTabStrip();
			panelOption = new AdvancedControls.AdvancedPanel();
			panelInfo = new AdvancedControls.AdvancedPanel();
			panelOrder = new AdvancedControls.AdvancedPanel();
			panelBottom = new AdvancedControls.AdvancedPanel();
			advancedSplitter1 = new AdvancedSplitter();
			panelBottom.SuspendLayout();
			SuspendLayout();
			tabStripOption.Dock = DockStyle.Top;
			tabStripOption.ForeColor = System.Drawing.Color.FromArgb(119, 119, 119);
			tabStripOption.Location = new Point(0, 5);
			tabStripOption.Padding = new Padding(0, 5, 0, 0);
			tabStripOption.Name = "tabStripOption";
			tabStripOption.SelectedTabIndex = -1;
			tabStripOption.SelectedTabItem = null;
			tabStripOption.ShowTooltips = false;
			tabStripOption.Size = new Size(1166, 30);
			tabStripOption.TabIndex = 0;
			tabStripOption.AdvancedTabStripStyle = AdvancedTabStripStyle.WithoutRightBorderAndBottomBorder;
			tabStripOption.Text = "advancedTabStrip1";
			tabStripOrder.Dock = DockStyle.Top;
			tabStripOrder.ForeColor = System.Drawing.Color.FromArgb(119, 119, 119);
			tabStripOrder.Location = new Point(0, 0);
			tabStripOrder.Name = "tabStripOrder";
			tabStripOrder.SelectedTabIndex = -1;
			tabStripOrder.SelectedTabItem = null;
			tabStripOrder.ShowTooltips = false;
			tabStripOrder.Size = new Size(1161, 25);
			tabStripOrder.TabIndex = 1;
			tabStripOrder.AdvancedTabStripStyle = AdvancedTabStripStyle.WithoutRightBorderAndBottomBorder;
			tabStripOrder.Text = "advancedTabStrip1";
			panelOption.Dock = DockStyle.Fill;
			panelOption.Location = new Point(5, 5);
			panelOption.Name = "panelOption";
			panelOption.Padding = new Padding(2);
			panelOption.Size = new Size(1161, 218);
			panelOption.TabIndex = 2;
			panelOrder.Dock = DockStyle.Fill;
			panelOrder.Location = new Point(0, 25);
			panelOrder.Name = "panelOrder";
			panelOrder.Size = new Size(1161, 166);
			panelOrder.TabIndex = 2;
			panelBottom.Controls.Add(panelOrder);
			panelBottom.Controls.Add(tabStripOrder);
			panelBottom.Dock = DockStyle.Bottom;
			panelBottom.Location = new Point(5, 226);
			panelBottom.Name = "panelBottom";
			panelBottom.Size = new Size(1161, 191);
			panelBottom.TabIndex = 2;
			advancedSplitter1.Dock = DockStyle.Bottom;
			advancedSplitter1.Location = new Point(5, 223);
			advancedSplitter1.MinExtra = 111;
			advancedSplitter1.MinSize = 125;
			advancedSplitter1.Name = "advancedSplitter1";
			advancedSplitter1.Size = new Size(1161, 5);
			advancedSplitter1.TabIndex = 4;
			advancedSplitter1.TabStop = false;
			ClientSize = new Size(1171, 422);
			Controls.Add(tabStripOption);
			Controls.Add(panelOption);
			Controls.Add(advancedSplitter1);
			Controls.Add(panelBottom);
			Name = "OptionTraderPanel";
			Text = "OptionTraderPanel";
			panelBottom.ResumeLayout(false);
			ResumeLayout(false);
			PerformLayout();
		}
	}
}
