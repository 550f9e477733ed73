using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Threading.Tasks;
using System.Windows.Forms;

using AccountLookup;
using AccountSelection;
using Controls2;
using Core2;
using Instruments2;
using OrderEntry2;
using Positions;
using Resources;
using Scalper;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using ToolTipHelper = TooltipTypes.ToolTipR;
using ChartMode = Scalper.ScalperViewMode;

namespace App.Panels
{
	[ScreenName("ScalperPanel")]
    public partial class ScalperPanel: ApplicationPanelBase
    {

		public override bool ShowToolBar
		{
			get
			{
				return base.ShowToolBar;
			}
			set
			{
				buttonPanel.Visible = base.ShowToolBar = value;
			}
		}

		public ScalperPanel(global::Charting.AppContext app)
			: base(app)
        {
            #region Initialize
            buttonPanel = new ButtonPanel();
            canChangeAccount = true;
            accountData = global::Charting.UserSession.Current;
            linkAccountEnabled = true;
            linkSymbolEnabled = true;
            linkingEnabled = true;
            scalperControl = new ScalperControl();
            scalperControl.Dock = DockStyle.Fill;
            this.Controls.Add(scalperControl);
            #endregion
            #region JBInit
            jbInit();
            ThemeChanged();
            Localize();
			#endregion
			isInitialized = true;
			HelpTopic = "scalperPanel.helpIndex";
            DragEnter += Panel_DragEnter;
            DragDrop += Panel_DragDrop;
			PopupMenu.VisibleChanged += toolBar_VisibleChanged;
			UpdateTotal();
			SetSizeLimited( 610, 650 );
		}
		static ScalperPanel()
		{
			LoadIcons3();
			ThemeManager.Instance.AddThemeChangedHandler(new Action(LoadIcons3), true); // reloads the icons on a theme switch, before the other handlers
		}

        protected override Rectangle CorrectDefaultDetachSize(Rectangle r)
        {
            //correct size when frame size large then form size
            const int maxWidth = 1050;
            const int maxHeight = 640;
            int minusWidth = r.Width > maxWidth ? (r.Width - maxWidth) / 2 : 0;
            int minusHeight = r.Height > maxHeight ? (r.Height - maxHeight) / 2 : 0;
            r.Inflate(new Size(-minusWidth, -minusHeight));
            return r;
        }

        private void Panel_DragDrop( object sender, DragEventArgs e )
        {
            if ( e.Data.GetDataPresent( typeof( String ) ) )
            {
                object item = e.Data.GetData( typeof( String ) );
                if ( item != null )
                    list1_DropOperation( new object[] { item } );
            }
            else if ( e.Data.GetDataPresent( typeof( Object[] ) ) )
            {
                Object[] item = (Object[])e.Data.GetData( typeof( Object[] ) );
                if ( item != null )
                    list1_DropOperation( item );
            }
        }

        private void Panel_DragEnter( object sender, DragEventArgs e )
        {
            if ( AccessControl.Instance != null )
                AccessControl.Instance.HandleDragEnter( this, e );
        }
        public override void Localize()
        {
            base.Localize();
			ToolTipHelper.Instance().SetToolTip( dynamicCompression, global::Charting.Localization2.Translate( "Scalper.collapseSpreadButton.tooltip" ), false, false );
			ToolTipHelper.Instance().SetToolTip( autoCenter, global::Charting.Localization2.Translate( "Scalper.autoCenterButton.tooltip" ), false, false );
            ToolTipHelper.Instance().SetToolTip(autoTrading, global::Charting.Localization2.Translate("Scalper.autoTradingButton.tooltip"), false, false);
            ToolTipHelper.Instance().SetToolTip( mouseTrading, global::Charting.Localization2.Translate( "Scalper.mouseTradingButton.tooltip" ), false, false );
			ToolTipHelper.Instance().SetToolTip(menuButton, global::Charting.Localization2.Translate("Scalper.menuButton.tooltip"), false, false);
			if (symbolLookup != null) symbolLookup.Localize();
			ToolTipHelper.Instance().SetToolTip(usersLookup, global::Charting.Localization2.Translate("Scalper.usersLookup.tooltip"), false, false);
			if (miShowCumulative != null)
			{
				miCollapseSpread.Text = global::Charting.Localization2.Translate("panel.scalper.marketDepthChartRender.CollapseSpread");
				miShowClusters.Text = global::Charting.Localization2.Translate("Scalper.ShowClusterMI");
				miShowImpuleIndicators.Text = global::Charting.Localization2.Translate("Scalper.ShowImpulseIndicatorMI") + " 1";
				miShowImpuleIndicators2.Text = global::Charting.Localization2.Translate("Scalper.ShowImpulseIndicatorMI") + " 2";
				miShowImpuleIndicators3.Text = global::Charting.Localization2.Translate("Scalper.ShowImpulseIndicatorMI") + " 3";
				miShowCumulative.Text = global::Charting.Localization2.Translate("Scalper.ShowCumulativeMI");
				miShowSizeChanges.Text = global::Charting.Localization2.Translate("Scalper.ShowSizeChangesMI");
				miSettings.Text = global::Charting.Localization2.Translate("Scalper.SettingsMI");
			}

			if (scalperControl != null) scalperControl.Localize();
			usersLookup?.Localize();

        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            if (scalperControl != null) scalperControl.ThemeChanged();
            var skin = AppContext2.Instance.ThemeColors;

			if (dynamicCompression != null)
			{
				AdvancedControls.ButtonStyleMap style = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
				style.SetButtonIcon(adcnShow, adcnShowHover, adcnShow, adcnShowDisabled);
				style.SetPopupButtonIcon(adcnHide, adcnHide, adcnHide, adcnShowDisabled);
				dynamicCompression.ApplyStyles(style);
				dynamicCompression.SetToolStripItemImages(skin.GetBitmap("b_toolbar.toolStripMenuIcons.compress_spread_regular.png"), skin.GetBitmap("b_toolbar.toolStripMenuIcons.compress_spread_hover.png"));
			}
			if (autoCenter != null)
			{
				AdvancedControls.ButtonStyleMap style1 = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
				style1.SetButtonIcon(atcShow, atcShowHover, atcShow, atcShowDisabled);
				style1.SetPopupButtonIcon(atcHide, atcHide, atcHide, atcShowDisabled);
				autoCenter.ApplyStyles(style1);
				autoCenter.SetToolStripItemImages(skin.GetBitmap("b_toolbar.toolStripMenuIcons.autocenter_regular.png"), skin.GetBitmap("b_toolbar.toolStripMenuIcons.autocenter_hover.png"));
			}
			if (mouseTrading != null)
			{
				var defalut = skin.GetBitmap("p_visual_trading.mouse_trading_button_default.png");
				var hover = skin.GetBitmap("p_visual_trading.mouse_trading_button_hover.png");
				var check = skin.GetBitmap("p_visual_trading.mouse_trading_button_checked.png");
				var disabled = skin.GetBitmap("p_visual_trading.mouse_trading_button_disabled.png");
				var disablCheck = skin.GetBitmap("p_visual_trading.mouse_trading_button_checked_disabled.png");
				AdvancedControls.ButtonStyleMap style2 = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
				style2.SetButtonIcon(defalut, hover, defalut, disabled);
				style2.SetPopupButtonIcon(check, check, check, disablCheck);
				mouseTrading.ApplyStyles(style2);
				mouseTrading.SetToolStripItemImages(skin.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_regular.png"), skin.GetBitmap("b_toolbar.toolStripMenuIcons.mouse_trading_hover.png"));
			}
			if (autoTrading != null)
			{
				AdvancedControls.ButtonStyleMap style3 = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
				style3.SetButtonIcon(aktDefault, aktHover, aktDefault, aktDisabled);
				style3.SetPopupButtonIcon(aktEnabled, aktEnabled, aktEnabled, aktDisabled);
				autoTrading.ApplyStyles(style3);
				autoTrading.SetToolStripItemImages(skin.GetBitmap("b_toolbar.toolStripMenuIcons.hot_keys_regular.png"), skin.GetBitmap("b_toolbar.toolStripMenuIcons.hot_keys_hover.png"));
			}
			if (menuButton != null)
			{
				AdvancedControls.ButtonStyleMap style4 = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
				if (scalperControl.IsColumnsMode)
				{
					style4.SetButtonIcon(adsettingsDefault, adsettingsHover, adsettingsDefault, adsettingsDefault);
					style4.SetPopupButtonIcon(adsettingsEnabled, adsettingsEnabled, adsettingsEnabled, adsettingsEnabled);
				}
				else
				{
					style4.SetButtonIcon(adMoreDefault, adMoreHover, adMoreDefault, adMoreDefault);
					style4.SetPopupButtonIcon(adMoreEnabled, adMoreEnabled, adMoreEnabled, adMoreEnabled);
				}
				menuButton.ApplyStyles(style4);
				menuButton.SetToolStripItemImages(skin.GetBitmap("b_toolbar.toolStripMenuIcons.more_regular.png"), skin.GetBitmap("b_toolbar.toolStripMenuIcons.more_hover.png"));
			}
			usersLookup?.ThemeChanged();
            if (symbolLookup != null)
                symbolLookup.LoadThemeResources();
            UpdatePanelSkin();
        }

        public static void LoadIcons3()
        {
            adMoreDefault = AppContext2.Instance.ThemeColors.GetBitmap( "common_icons.16x16_icon_actions.png" );
            adMoreEnabled = AppContext2.Instance.ThemeColors.GetBitmap( "common_icons.16x16_icon_actions_checked.png" );
            adMoreHover = AppContext2.Instance.ThemeColors.GetBitmap( "common_icons.16x16_icon_actions_hover.png" );

            adsettingsDefault = AppContext2.Instance.ThemeColors.GetBitmap( "common_icons.icon_settings_default.png" );
            adsettingsEnabled = AppContext2.Instance.ThemeColors.GetBitmap( "common_icons.icon_settings_checked.png" );
            adsettingsHover = AppContext2.Instance.ThemeColors.GetBitmap( "common_icons.icon_settings_hover.png" );

            aktEnabled = AppContext2.Instance.ThemeColors.GetBitmap( "p_visual_trading.scalper_keyboard_trading_toggle_16x16.png" );
            aktDefault = AppContext2.Instance.ThemeColors.GetBitmap( "p_visual_trading.scalper_keyboard_trading_default_16x16.png" );
            aktHover = AppContext2.Instance.ThemeColors.GetBitmap( "p_visual_trading.scalper_keyboard_trading_hover_16x16.png" );
            aktDisabled = AppContext2.Instance.ThemeColors.GetBitmap("p_visual_trading.scalper_keyboard_trading_disabled_16x16.png");

            atcHide = AppContext2.Instance.ThemeColors.GetBitmap( "p_visual_trading.scalper_autoscale_toggle_16x16.png" );
            atcShow = AppContext2.Instance.ThemeColors.GetBitmap( "p_visual_trading.scalper_autoscale_default_16x16.png" );
            atcShowHover = AppContext2.Instance.ThemeColors.GetBitmap( "p_visual_trading.scalper_autoscale_hover_16x16.png" );
            atcShowDisabled = AppContext2.Instance.ThemeColors.GetBitmap( "p_visual_trading.scalper_autoscale_disabled_16x16.png" );

            adcnHide = AppContext2.Instance.ThemeColors.GetBitmap( "p_visual_trading.scalper_spread_colapse_toggle.png" );
            adcnShow = AppContext2.Instance.ThemeColors.GetBitmap( "p_visual_trading.scalper_spread_colapse_default.png" );
            adcnShowHover = AppContext2.Instance.ThemeColors.GetBitmap( "p_visual_trading.scalper_spread_colapse_hover.png" );
            adcnShowDisabled = AppContext2.Instance.ThemeColors.GetBitmap( "p_visual_trading.scalper_spread_colapse_disabled.png" );
		}
		#region properties

		public override string PanelHeader
		{
			get
			{
				return global::Charting.Localization2.Translate("panel.scalper");
			}
		}

		#endregion


		public override string ToString()
        {
            return "SCALPERPANEL";
        }

        public override void destroy()
        {
            base.destroy();
        }

        public override void UpdateTotal()
        {
            base.UpdateTotal();
            if (scalperControl != null)
            {
                scalperControl.UpdateTimedValues();
                bool afEn = !Utils.HideAccountLoginInMonitoring() && scalperControl.HasAllowedAccount;
                if (scalperControl.TradingAccount != null)
                {
					afEn &= scalperControl.TradingAccount.FDataCache?.Rules.IsAllowed("FUNCTION_TRADING", scalperControl.TradingAccount) ?? false;
                }
                mouseTrading.Enabled = autoTrading.Enabled = afEn;
				UpdatePanelSkin();
			}
		}
		public override void UpdateGraphics()
        {
            base.UpdateGraphics();
			scalperControl?.RefreshGraphics();
        }

        public override void RecalculateTotal()
        {
            try
            {
                base.RecalculateTotal();
				if (scalperControl != null)
					scalperControl.UpdateLadder();
			}
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }
		public override void UpdateItemsAsync()
		{
			base.UpdateItemsAsync();
		}

		public override void ReInitialize()
		{
			base.ReInitialize();

			if (scalperControl != null)
				scalperControl.ResetLadder();
		}

		#region Initialize



		public override void jbInit()
		{

			buttonPanel.Dock = DockStyle.Top;
			buttonPanel.Rows = 1;
			buttonPanel.Height = 26;

			symbolLookup = new AdvancedSymbolLookup(null, TradeHistory.SubscriptionFlags.Scalper, this);
			symbolLookup.SetInstrumentTypeFilter(symbolLookup.DataProvider.InstrumentTypes);
			symbolLookup.Size = new Size(200, 25);
			ButtonPanel.SetToolbarPanelAlignment(symbolLookup, AutoHideToolstripPanelAlignment.Left);
			symbolLookup.SymbolChanged += symbolLookup_SymbolChanged;
			symbolLookup.KeyDown += Accountlookup_KeyDown;
			buttonPanel.Buttons.Add(symbolLookup);

			usersLookup = new AccountLookup2();
			usersLookup.Size = new Size(200, 25);
			ButtonPanel.SetToolbarPanelAlignment(usersLookup, AutoHideToolstripPanelAlignment.Left);
			usersLookup.SelectedItemsChanged += new Action<List<Account>>(Users_accountChanged);
			usersLookup.ShowEnabled = HasMultipleAccounts();
			buttonPanel.Buttons.Add(usersLookup);

			this.Controls.Add(buttonPanel);
			buttonPanel.SendToBack();

			miCollapseSpread = new ToolStripMenuItem();
			miCollapseSpread.Click += mi_CollapseSpread;

			miShowClusters = new ToolStripMenuItem();
			miShowClusters.Click += mi_ShowClusters;

			miShowImpuleIndicators = new ToolStripMenuItem();
			miShowImpuleIndicators.Tag = 0;
			miShowImpuleIndicators.Click += mi_ShowImpuleIndicators;

			miShowImpuleIndicators2 = new ToolStripMenuItem();
			miShowImpuleIndicators2.Tag = 1;
			miShowImpuleIndicators2.Click += mi_ShowImpuleIndicators;

			miShowImpuleIndicators3 = new ToolStripMenuItem();
			miShowImpuleIndicators3.Tag = 2;
			miShowImpuleIndicators3.Click += mi_ShowImpuleIndicators;

			miShowCumulative = new ToolStripMenuItem();
			miShowCumulative.Click += mi_ShowCumulative;

			miShowSizeChanges = new ToolStripMenuItem();
			miShowSizeChanges.Click += mi_ShowSizeChanges;

			PopupMenu.Items.Clear();
			PopupMenu.Items.Add(miCollapseSpread);

			PopupMenu.Items.Add(new ToolStripSeparator());
			PopupMenu.Items.Add(miShowImpuleIndicators);
			PopupMenu.Items.Add(miShowImpuleIndicators2);
			PopupMenu.Items.Add(miShowImpuleIndicators3);
			PopupMenu.Items.Add(new ToolStripSeparator());
			PopupMenu.Items.Add(miShowCumulative);
			PopupMenu.Items.Add(miShowSizeChanges);
			PopupMenu.Items.Add(new ToolStripSeparator());

			miSettings = new ToolStripMenuItem(global::Charting.Localization2.Translate("panel.menu.ColumnsManager"));
			miSettings.Tag = "panel.menu.ColumnsManager";
			miSettings.Click += clickColumnManager;
			miSettings.MergeIndex = 7;
			PopupMenu.Items.Add(miSettings);

			dynamicCompression = new AdvancedButton();
			dynamicCompression.Style = AdvancedButtonStyle.ToolBar;
			dynamicCompression.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
			dynamicCompression.Size = new Size(25, 25);
			dynamicCompression.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			dynamicCompression.Click += dynamicCompression_Click;
			dynamicCompression.CheckedChanged += dynamicCompression_CheckedChanged;
			ButtonPanel.SetToolbarPanelAlignment(dynamicCompression, AutoHideToolstripPanelAlignment.Right);
			buttonPanel.Buttons.Add(dynamicCompression);

			mouseTrading = new AdvancedButton()
			{
				MainButtonGroupLocation = AdvancedButtonGroupLocation.Right,
				Size = new System.Drawing.Size(25, 25),
				ImageAlign = ContentAlignment.MiddleCenter
			};
			mouseTrading.Click += mouseTrading_Click;
			mouseTrading.CheckedChanged += mouseTrading_CheckedChanged;
			ButtonPanel.SetToolbarPanelAlignment(mouseTrading, AutoHideToolstripPanelAlignment.Right);
			if (scalperControl.IsColumnsMode)
			{
				buttonPanel.Buttons.Add(mouseTrading);
			}

			autoCenter = new AdvancedButton();
			autoCenter.Style = AdvancedButtonStyle.ToolBar;
			autoCenter.Size = new System.Drawing.Size(25, 25);
			autoCenter.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
			autoCenter.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			autoCenter.Click += autoCenter_Click;
			ButtonPanel.SetToolbarPanelAlignment(autoCenter, AutoHideToolstripPanelAlignment.Right);
			buttonPanel.Buttons.Add(autoCenter);

			autoTrading = new AdvancedButton();
			autoTrading.Style = AdvancedButtonStyle.ToolBar;
			autoTrading.Size = new System.Drawing.Size(25, 25);
			autoTrading.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
			autoTrading.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			autoTrading.Click += autoTrading_Click;
			ButtonPanel.SetToolbarPanelAlignment(autoTrading, AutoHideToolstripPanelAlignment.Right);
			buttonPanel.Buttons.Add(autoTrading);

			if (!scalperControl.IsColumnsMode)
			{
				buttonPanel.Buttons.Add(mouseTrading);
			}

			menuButton = new AdvancedButton();
			menuButton.Style = AdvancedButtonStyle.ToolBar;
			menuButton.Size = new System.Drawing.Size(25, 25);
			menuButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
			menuButton.ImageAlign = System.Drawing.ContentAlignment.MiddleCenter;
			ButtonPanel.SetToolbarPanelAlignment(menuButton, AutoHideToolstripPanelAlignment.Right);
			buttonPanel.Buttons.Add(menuButton);
			menuButton.Click += menuButton_Click;

			UpdatePanelSkin();

			ProcessHotkeysMenu();

			panelDocking = PanelMode.DockRight;
		}

		#endregion

		private void mouseTrading_CheckedChanged(object sender, EventArgs e)
		{
			scalperControl.ConfirmOrders = mouseTrading.Checked;
		}

		private void dynamicCompression_CheckedChanged(object sender, EventArgs e)
		{
			scalperControl.CenterOnPrice = dynamicCompression.Checked;
		}

		void Accountlookup_KeyDown(object sender, KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Return)
			{
				scalperControl.Focus();
			}
		}
		public override void preparePopup()
		{
			base.preparePopup();
			miCollapseSpread.Checked = scalperControl.CenterOnPrice;
			miShowImpuleIndicators.Checked = scalperControl.ImpulseIndicators[0].Enabled;
			miShowImpuleIndicators2.Checked = scalperControl.ImpulseIndicators[1].Enabled;
			miShowImpuleIndicators3.Checked = scalperControl.ImpulseIndicators[2].Enabled;
			miShowCumulative.Checked = scalperControl.Cumulative.Visible;
			miShowSizeChanges.Checked = scalperControl.SizeChanges.Enabled;
		}

		void menuButton_Click( object sender, EventArgs e )
		{
			if ( scalperControl.IsColumnsMode )
				clickColumnManager( sender, e );
			else
			{
				PopupMenu.Location = buttonPanel.PointToScreen( new System.Drawing.Point( menuButton.Left, menuButton.Bottom ) );
				PopupMenu.Show(AdvancedComboBox.CorrectPopupLocation(menuButton, PopupMenu.Bounds));
			}
		}

		private void toolBar_VisibleChanged( object sender, EventArgs e )
		{
			UpdatePanelSkin();
		}
		void autoCenter_Click(object sender, EventArgs e)
		{
			scalperControl.AutoCenter = !scalperControl.AutoCenter;
			UpdatePanelSkin();
		}
		void autoTrading_Click(object sender, EventArgs e)
		{
			scalperControl.IsTradingEnabled = !scalperControl.IsTradingEnabled;
			UpdatePanelSkin();
		}
		void dynamicCompression_Click(object sender, EventArgs e)
		{
			scalperControl.CenterOnPrice = !scalperControl.CenterOnPrice;
			UpdatePanelSkin();
		}
		void mouseTrading_Click(object sender, EventArgs e)
		{
			scalperControl.IsOrderingEnabled = !scalperControl.IsOrderingEnabled;
			UpdatePanelSkin();
		}
		private void UpdatePanelSkin()
		{
			if (mouseTrading == null)
			{
				return;
			}
			menuButton.Checked = PopupMenu.Visible;
			mouseTrading.Checked = scalperControl.IsOrderingEnabled;
			autoTrading.Checked = scalperControl.IsTradingEnabled;
			autoCenter.Checked = scalperControl.AutoCenter;
			dynamicCompression.Checked = scalperControl.CenterOnPrice;
            menuButton.Refresh();
            mouseTrading.Refresh();
            autoTrading.Refresh();
			autoCenter.Refresh();
			dynamicCompression.Refresh();
			scalperControl.RequestRedraw();

		}
        void mi_CollapseSpread(object sender, EventArgs e)
        {
			scalperControl.CenterOnPrice = !scalperControl.CenterOnPrice;

        }
        void mi_ShowCumulative(object sender, EventArgs e)
        {
			scalperControl.Cumulative.Visible = !scalperControl.Cumulative.Visible;

        }
		void mi_ShowClusters(object sender, EventArgs e)
		{
		}
		void mi_ShowImpuleIndicators(object sender, EventArgs e)
		{
			if (sender is ToolStripMenuItem && ((ToolStripMenuItem)sender).Tag is int) scalperControl.ImpulseIndicators[(int)((ToolStripMenuItem)sender).Tag].Enabled = !scalperControl.ImpulseIndicators[(int)((ToolStripMenuItem)sender).Tag].Enabled;
		}
		void mi_ShowSizeChanges( object sender, EventArgs e )
		{
			scalperControl.SizeChanges.Enabled = !scalperControl.SizeChanges.Enabled;
		}

		void Users_accountChanged(List<Account> accounts)
		{
			scalperControl.TradingAccount = Account.GetFirstAccount(accounts);
			RestoreInstrumentAsync();
			if (scalperControl.TradingAccount != null && canChangeAccount)
			{
				AccountLinking_Out(scalperControl.TradingAccount.ToList());
			}
		}


		private void symbolLookup_SymbolChanged(object sender)
		{
			scalperControl.Instrument = symbolLookup.SelectedInstrument;
			if (scalperControl.Instrument != null)
				SymbolLinking_Out(scalperControl.Instrument.InstrumentDescription);
			UpdatePanelName();
		}

		#region Linking
		public override List<Account> GetLinkingAccount()
		{
			return scalperControl.TradingAccount?.ToList();
		}

		public override global::Trading.Orders.IInstrument GetLinkingSymbol()
		{
			return scalperControl.Instrument;
		}

		#region in

		public override void SymbolLinking_In(InstrumentDescription newName, ApplicationPanelBase app = null)
		{
			base.SymbolLinking_In(newName, app);
			SelectSymbol(newName);
		}

		public override void AccountLinking_In(List<Account> accounts, ApplicationPanelBase app = null)
		{
			base.AccountLinking_In(accounts, app);
			SelectAccounts(accounts);
		}
		#endregion

		public void SelectSymbol(InstrumentDescription symbol)
		{
			var gaib = global::Charting.UserSession.Current.GetInstrumentCache().FindInstrument(symbol);
			if (gaib != null)
			{

				if (symbolLookup.SelectedInstrument != gaib)
					symbolLookup.SelectInstrumentInternalAsync(gaib, false);
			}
		}

		public void SelectAccounts(List<Account> accounts)
		{
			bool accountsEquals = Account.IsEqualLists(usersLookup.SelectedItems, accounts);
			if (accountsEquals)
				return;
			canChangeAccount = false;
			if (accounts != null)
			{
				usersLookup.SelectedItems = accounts;
				if (scalperControl != null)
					scalperControl.PendingAccountLogin = Account.GetFirstAccount(accounts)?.AccountLogin;
			}
			canChangeAccount = true;
		}
		#endregion

		public override void clickProperties(object sender, EventArgs e)
		{
			if (PopupMenu == null || miSettings == null || !miSettings.Available)
				return;
			clickColumnManager(sender, e);
		}

		public override void show_Popup(object sender, EventArgs e)
		{
			var needCancel = false;
			if (scalperControl.IsColumnsMode)
			{
				needCancel = scalperControl.IsOrderingEnabled;
			}
			else
			{
				needCancel = panelTabsState == FormActivation.PanelState.Minimized || scalperControl.CurrentView == null || scalperControl.CurrentView.Mode == ChartMode.Clusters || scalperControl.CurrentView.Mode == ChartMode.Ticks || scalperControl.CurrentView.Mode == ChartMode.Volume;
			}
			if (e is System.ComponentModel.CancelEventArgs && needCancel)
			{
				((System.ComponentModel.CancelEventArgs)e).Cancel = true;
				return;
			}

			base.show_Popup(sender, e);
		}
		public override Account GetAccount()
		{
			return scalperControl.TradingAccount;
		}

		public override global::Trading.Orders.IInstrument getInstrument()
		{
			return scalperControl.Instrument;
		}

		public override void populate()
		{

			isPopulating = true;

			base.populate();
			if (scalperControl != null)
			{
				scalperControl.PopulateLadder();
			}

			List<Account> accounts = accountData.GetAccountCache().GetFilteredAccounts(false, true, false);
			LoadLadder(accounts);

			isPopulating = false;
		}

		public void PlaceBuyOrder()
		{
			Positions.OrdersPanel.CancelMostRecent(scalperControl.Instrument, scalperControl.TradingAccount, PlacedFrom.SCALPER);
		}

		public void PlaceSellOrder()
		{
			Positions.OrdersPanel.CancelAllForInstrument(scalperControl.Instrument, scalperControl.TradingAccount, PlacedFrom.SCALPER);
		}

		private void LoadLadder(List<Account> arAccounts)
		{
			try
			{

				if (arAccounts == null)
					return;

				Account firstAccount = null;

				if (!string.IsNullOrEmpty(scalperControl.PendingAccountLogin))
				{
					firstAccount = accountData.GetAccountCache().GetByAccountLogin(scalperControl.PendingAccountLogin);
					scalperControl.PendingAccountLogin = null;
				}

				if (firstAccount == null && scalperControl.TradingAccount != null)
				{
					firstAccount = accountData.GetAccountCache().GetByAccountLogin(scalperControl.TradingAccount.ToString());
				}
				
				if (firstAccount == null && !string.IsNullOrEmpty(Utils.CurrentAccountLogin))
				{
					firstAccount = accountData.GetAccountCache().GetByAccountLogin(Utils.CurrentAccountLogin);
				}
				if (firstAccount == null && Utils.IsAdmin)
				{
					firstAccount = accountData.GetAccountCache().GetNullAccount();
				}
				usersLookup.AddItems(arAccounts, true, firstAccount, true);
				usersLookup.ShowEnabled = HasMultipleAccounts();
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		bool HasMultipleAccounts()
		{
			return ((IList)usersLookup.Items).Count > 1;
		}

		private async Task RestoreInstrumentAsync() 
		{
			try
			{
				global::Trading.Orders.IInstrument instrument = null;
				if (scalperControl.PendingInstrument != null)
				{
					instrument = await global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentAsync(scalperControl.PendingInstrument);
					scalperControl.PendingInstrument = null;
				}
				symbolLookup.ResetLookup(instrument, false);
				scalperControl.IsInstrumentRestored = true;
			}
			catch (Exception ex)
			{
				Utils.LogException(ex);
			}
		}

		private bool IsTradableInstrument(global::Trading.Orders.IInstrument instr)
		{
			return instr != null && instr.InstrType != InstrumentTypeEnum.INDICES;
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			base.OnMouseWheel(e);
			if (scalperControl.CurrentView != null)
			{
				if (scalperControl.CurrentView.Mode == ChartMode.Volume || scalperControl.CurrentView.Mode == ChartMode.Clusters || scalperControl.CurrentView.Mode == ChartMode.Ticks)
				{
					if (e.Delta < 0)
					{
						scalperControl.ScrollDown(Math.Abs(e.Delta / 120) * 4);
						return;
					}
					if (e.Delta > 0)
					{
						scalperControl.ScrollUp(Math.Abs(e.Delta / 120) * 4);
					}
				}
			}
		}

		public override ArrayList Properties
		{
			get
			{
				ArrayList properties = base.Properties;
				properties.AddRange(scalperControl.Properties);
				PropertyItem showToolbarItem = new PropertyItem("panel.Scalper.ShowToolbar", ShowToolBar, 4, "property.General");
				properties.Add(showToolbarItem);
				return properties;
			}
			set
			{
				base.Properties = value;
			}
		}

		public override void callBack(ArrayList properties)
		{
			base.callBack(properties);
			scalperControl.callBack(properties);
			PropertyItem showToolbarItem = PropertyItem.Find(properties, "panel.Scalper.ShowToolbar");
			if (showToolbarItem != null)
			{
				ShowToolBar = (bool)showToolbarItem.Value;
			}
			UpdatePanelSkin();
		}

		public override void CallbackColorProperties(ArrayList properties)
		{
			base.CallbackColorProperties(properties);
		}


		#region KeyBoardTrading
		public override List<ActionInfo> GetActions
		{
			get
			{
				if (Utils.HideAccountLoginInMonitoring())
				{
					return null;
				}
				return hotKeysActions;
			}
		}
		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);
			var hotkey = KeyGestureParser.Instance().GetKeyString(e);
			if (string.IsNullOrEmpty(hotkey) || GetActions == null) return;
			var lastIndex = hotkey.LastIndexOf('+');
			if (lastIndex != -1)
			{
				hotkey = hotkey.Substring(lastIndex + 1);
			}
			ActionInfo actionsHook = null;
			for (int i = 0; i < GetActions.Count; i++)
			{
				if (GetActions[i].HotKey != null && GetActions[i].HotKey.ToLower() == hotkey.ToLower())
				{
					actionsHook = GetActions[i];
					break;
				}
			}
			if (actionsHook == null)
				return;
			switch (actionsHook.GetID())
			{
				case TActions.panelCloseOrdersClick:
				case TActions.ClosePositionMarket:
					scalperControl.ShowBidLine = false;
					break;


				case TActions.panelSLDn:
					scalperControl.ShowAskLine = false;
					break;
				case TActions.DeletePendingOrders:
				case TActions.CancelOrders:
					scalperControl.ShowLastLine = false;
					break;
				case TActions.panelSLUp:
					scalperControl.ShowLots = false;
					break;
				case TActions.panelEnCharge:
					scalperControl.ShowOrdersLine = false;
					break;
				case TActions.panelAddOrders:
					scalperControl.ShowPositionLine = false;
					break;
			}
			scalperControl.RequestRedraw();
        }

		protected override void OnKeyDown(KeyEventArgs e)
		{
			if (e.KeyCode == Keys.Escape)
			{
				scalperControl.ResetPendingOrders();
				e.SuppressKeyPress = true;
				e.Handled = true;
			}
			base.OnKeyDown(e);
		}
		#endregion
	}
}
