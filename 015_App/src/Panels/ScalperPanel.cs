/*
 * Hosts a scalper trading view, held in scalperKeyboardTrading, under a top tool strip with a
 * symbol lookup, an account lookup and four buttons. The buttons and the drop-down menu only flip
 * flags or visibility on scalperKeyboardTrading, and SetPushButtonStates then redraws the buttons
 * from those flags. A chosen symbol or account is stored on scalperKeyboardTrading and sent out
 * through linking, and incoming links come back in through SetInstrument and SetAccount. jbInit
 * reads scalperKeyboardTrading.UseSettingsMenu without a null check, so the scalper view must
 * exist before jbInit runs. Settings go out through Properties and come back through callBack, and
 * hotkey releases clear held-key flags on the scalper.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using Calendar;
using com.TalnoNor.Trading.cache;
using AccountsUi;
using AccountLookup;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using Localization;
using HotKeys;
using com.TalnoNor.Trading.util;
using AppSettings;
using PanelEnums;
using Orders2;
using OrderEntry;
using App.Scalper;

namespace Panels
{
    [ControlName("ScalperPanel")]
    public partial class ScalperPanel : ApplicationPanel
    {
        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set 
            {
                // The chained assignment sets the base flag and the strip's visibility together,
                // so every write, including the one from callBack, shows or hides the strip at
                // once.
                topToolStrip.Visible = base.ShowToolBar = value;
            }
        }

        /// <summary>
        /// Runs once for the type: it loads the static images shared by all scalper panels and
        /// registers LoadIcons2 for theme changes, so those bitmaps follow the active theme without
        /// any instance being involved.
        /// </summary>
        static ScalperPanel()
        {
            LoadIcons2();

            ThemeManager.Current2().AddThemeChangedHandler(new ThemeChangedHandler(LoadIcons2), true);
        }

        /// <summary>
        /// Centres a rectangle of at most 1050 by 640 inside r by shrinking each side by half the
        /// excess. For example, 1250 by 800 gives width 100 and height 80, and Inflate(-100, -80)
        /// leaves 1050 by 640 around the same centre. A dimension at or below the limit is left
        /// alone, and integer division means an excess of 1 (such as 1051) also stays unchanged.
        /// </summary>
        protected override Rectangle CorrectDefaultDetachSize(Rectangle r)
        {
            int width = r.Width > 1050 ? (r.Width - 1050) / 2 : 0;
            int height = r.Height > 640 ? (r.Height - 640) / 2 : 0;
            r.Inflate(new Size(-width, -height));
            return r;
        }

        /// <summary>
        /// A single string is tried first and wrapped in a one-element array, so
        /// list1_DropOperation always receives an array. Data that is neither a string nor an
        /// object array is ignored.
        /// </summary>
        private void list1_DragDrop(object sender, DragEventArgs e)
        {
            if (e.Data.GetDataPresent(typeof(string)))
            {
                object data = e.Data.GetData(typeof(string));
                if (data != null)
                {
                    list1_DropOperation(new object[] { data });
                }
            }
            else if (e.Data.GetDataPresent(typeof(object[])))
            {
                object[] objs = (object[])e.Data.GetData(typeof(object[]));
                if (objs != null)
                {
                    list1_DropOperation(objs);
                }
            }
        }

        /// <summary>
        /// The drag-enter decision is handed to the window manager when one is registered. Without
        /// one, the event is left as it arrived.
        /// </summary>
        private void list1_DragEnter(object sender, DragEventArgs e)
        {
            if (PanelFactory.WindowManager != null)
            {
                PanelFactory.WindowManager.OnDragEnter(this, e);
            }
        }

        public override void Localize()
        {
            base.Localize();
            ToolTipHelper.ToolTipService().SetToolTip(autoCenterButton, Localizer.GetString("Scalper.autoCenterButton.tooltip"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(autoTradingButton, Localizer.GetString("Scalper.autoTradingButton.tooltip"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(mouseTradingButton, Localizer.GetString("Scalper.mouseTradingButton.tooltip"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(menuButton, Localizer.GetString("Scalper.menuButton.tooltip"), false, false);
            if (symbolCombo != null)
            {
                symbolCombo.Localize();
            }

            ToolTipHelper.ToolTipService().SetToolTip(usersLookup, Localizer.GetString("Scalper.usersLookup.tooltip"), false, false);

            // jbInit creates all the menu items together, so one null check on ShowCumulativeMI
            // stands for the whole group. Before jbInit runs, none of them exist.
            if (ShowCumulativeMI != null)
            {
                ShowClusterMI.Text = Localizer.GetString("Scalper.ShowClusterMI");
                // All three impulse items share one localized label with a 1 to 3 suffix, which
                // matches their Tags 0 to 2.
                ImpulseIndicatorMI1.Text = Localizer.GetString("Scalper.ShowImpulseIndicatorMI") + " 1";
                ImpulseIndicatorMI2.Text = Localizer.GetString("Scalper.ShowImpulseIndicatorMI") + " 2";
                ImpulseIndicatorMI3.Text = Localizer.GetString("Scalper.ShowImpulseIndicatorMI") + " 3";
                ShowCumulativeMI.Text = Localizer.GetString("Scalper.ShowCumulativeMI");
                ShowSizeChangesMI.Text = Localizer.GetString("Scalper.ShowSizeChangesMI");
                SettingsMI.Text = Localizer.GetString("Scalper.SettingsMI");
            }

            if (scalperKeyboardTrading != null)
            {
                scalperKeyboardTrading.Localize();
            }
        }

        /// <summary>
        /// Every control is null-checked because this can run before jbInit has built the tool
        /// strip. Only the per-instance toolbar images are reloaded here; the static state images
        /// come from LoadIcons2.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();

            if (scalperKeyboardTrading != null)
            {
                scalperKeyboardTrading.ThemeChanged();
            }

            if (autoCenterButton != null)
            {
                autoCenterButton.SetToolStripItemImages(
                    ThemeManager.Current2().ThemePalette.GetBitmap(@"b_toolbar.toolStripMenuIcons.autocenter_regular.png", false),
                        ThemeManager.Current2().ThemePalette.GetBitmap(@"b_toolbar.toolStripMenuIcons.autocenter_hover.png", false));
            }
            if (mouseTradingButton != null)
            {
                mouseTradingButton.SetToolStripItemImages(ThemeManager.Current2().ThemePalette.GetBitmap(@"b_toolbar.toolStripMenuIcons.mouse_trading_regular.png", false),
                    ThemeManager.Current2().ThemePalette.GetBitmap(@"b_toolbar.toolStripMenuIcons.mouse_trading_hover.png", false));
            }
            if (autoTradingButton != null)
            {
                autoTradingButton.SetToolStripItemImages(ThemeManager.Current2().ThemePalette.GetBitmap(@"b_toolbar.toolStripMenuIcons.hot_keys_regular.png", false),
                    ThemeManager.Current2().ThemePalette.GetBitmap(@"b_toolbar.toolStripMenuIcons.hot_keys_hover.png", false));
            }
            if (menuButton != null)
            {
                menuButton.SetToolStripItemImages(ThemeManager.Current2().ThemePalette.GetBitmap(@"b_toolbar.toolStripMenuIcons.more_regular.png", false),
                    ThemeManager.Current2().ThemePalette.GetBitmap(@"b_toolbar.toolStripMenuIcons.more_hover.png", false));
            }
            if (usersLookup != null)
            {
                usersLookup.ThemeChanged();
            }
            if (symbolCombo != null)
            {
                symbolCombo.ApplyTheme();
            }

            // Reapplies the state-dependent images and checked states, so buttons whose image
            // depends on a flag also pick up the new theme.
            SetPushButtonStates();
        }

        #region Menu Images Load

        /// <summary>
        /// Fills the static image fields that SetPushButtonStates chooses between in pairs. The
        /// fields are shared, so reloading them affects every scalper panel.
        /// </summary>
        public static void LoadIcons2()
        {
            ScalperMenuImage = ThemeManager.Current2().ThemePalette.GetBitmap(@"common_icons.16x16_icon_actions.png", false);
            ScalperMenuCheckedImage = ThemeManager.Current2().ThemePalette.GetBitmap(@"common_icons.16x16_icon_actions_checked.png", false);
            ScalperSettingsImage = ThemeManager.Current2().ThemePalette.GetBitmap(@"common_icons.icon_settings.png", false);
            ScalperSettingsCheckedImage = ThemeManager.Current2().ThemePalette.GetBitmap(@"common_icons.icon_settings_checked.png", false);

            TradingCheckedImage = ThemeManager.Current2().ThemePalette.GetBitmap(@"p_visual_trading.mouse_trading_button_checked.png", false);
            TradingRegularImage = ThemeManager.Current2().ThemePalette.GetBitmap(@"p_visual_trading.mouse_trading_button_regular.png", false);
            AutoTraderRegularImage = ThemeManager.Current2().ThemePalette.GetBitmap(@"p_visual_trading.scalper_keyboard_trading_toggle_16x16.png", false);
            AutoTraderImage = ThemeManager.Current2().ThemePalette.GetBitmap(@"p_visual_trading.scalper_keyboard_trading_default_16x16.png", false);
            AutoTraderCheckedTOImage = ThemeManager.Current2().ThemePalette.GetBitmap(@"p_visual_trading.scalper_autoscale_toggle_16x16.png", false);
            DefaultRegularImage = ThemeManager.Current2().ThemePalette.GetBitmap(@"p_visual_trading.scalper_autoscale_default_16x16.png", false);
        }

        #endregion

        public override string PanelHeader
        {
            get { return Localizer.GetString("panel.scalper"); }
        }

        public override string ToString()
        {
            // Returns a fixed identifier that does not depend on the current language, unlike
            // PanelHeader.
            return "SCALPERPANEL";
        }

        public override void destroy()
        {
            base.destroy();
        }

        public override void UpdateTotal()
        {
            base.UpdateTotal();

            // Without a scalper view nothing is touched, including the button states.
            if (scalperKeyboardTrading != null)
            {
                scalperKeyboardTrading.SetColors();

                // Trading buttons start enabled only when drawing is not suppressed and the
                // scalper reports trading as allowed.
                bool tradingEnabled = !Utils.IsNotDrawingOrShow() && scalperKeyboardTrading.IsTradingAllowed;
                // With a workgroup account selected, two more checks must pass: the account's data
                // cache must allow the FUNCTION_TRADING feature, and the session must permit
                // workgroup functionality. With no account, only the two checks above apply.
                if (scalperKeyboardTrading.WorkgroupAccount != null)
                {
                    tradingEnabled &= ((DataCacheBusinessObject)scalperKeyboardTrading.WorkgroupAccount).FDataCache.GetCustomFeatures().IsAllowed("FUNCTION_TRADING", scalperKeyboardTrading.WorkgroupAccount)
                        && AppContext2.AppContext.CurrentUser().Session.Permissions.IsWorkgroupFunctionalityAllowed();
                }

                mouseTradingButton.Enabled = autoTradingButton.Enabled = tradingEnabled;
                SetPushButtonStates();
            }
        }

        public override void UpdateGraphics()
        {
            base.UpdateGraphics();
        }

        public override void RecalculateTotal()
        {
            // Any exception from the base recalculation or from SetMasterVolume is logged and
            // swallowed, so a failure here does not reach the caller.
            try
            {
                base.RecalculateTotal();
                if (scalperKeyboardTrading != null)
                {
                    scalperKeyboardTrading.SetMasterVolume();
                }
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
            if (scalperKeyboardTrading != null)
            {
                scalperKeyboardTrading.ReInit();
            }
        }

        /// <summary>
        /// Builds the whole tool strip and menu. It reads scalperKeyboardTrading.UseSettingsMenu
        /// without a null check, so the scalper view must already be assigned.
        /// </summary>
        public override void jbInit()
        {
            this.topToolStrip.Dock = DockStyle.Top;
            this.topToolStrip.GripStyle = 1;
            this.topToolStrip.Height = 26;

            // The lookup is created without a data cache, and its instrument types are restricted
            // to those the lookup provider allows for a panel.
            symbolCombo = new AdvancedSymbolLookup((DataCache2)null);
            symbolCombo.SetInstrumentTypeFilter(symbolCombo.LookupDataProvider.ForPanel);
            symbolCombo.Size = new Size(200, 25);
            AutoHideToolstrip.SetAlignment(symbolCombo, AutoHideToolstripPanelAlignment.Left);
            symbolCombo.SymbolSelected += new SymbolEventHandler(symbolCombo_SymbolChange);
            symbolCombo.KeyDown += symbolCombo_KeyDown;
            topToolStrip.Items.Add(symbolCombo);

            usersLookup = new AdvancedAccountLookup();
            usersLookup.Size = new Size(200, 25);
            AutoHideToolstrip.SetAlignment(usersLookup, AutoHideToolstripPanelAlignment.Left);
            usersLookup.SelectedItemsChanged += new AccountChangedHandler(UsersLookup_AccountChange);
            // Visible only when there is more than one account to choose from. PopulateComboUsers
            // checks this again after loading the accounts.
            usersLookup.Visible = DisplayUsersLookup();
            topToolStrip.Items.Add(usersLookup);

            // Windows Forms docks controls from the back of the z-order first, so sending the
            // strip to the back gives it the top edge ahead of the other docked controls.
            this.Controls.Add(topToolStrip);
            topToolStrip.SendToBack();

            ShowClusterMI = new ToolStripMenuItem();
            ShowClusterMI.Click += ShowClusterMI_Click;
            ImpulseIndicatorMI1 = new ToolStripMenuItem();
            // The Tags 0, 1 and 2 are indexes into ImpulseIndicators. All three items share the
            // handler ImpulseIndicatorMI1_Click, which reads the index back from Tag.
            ImpulseIndicatorMI1.Tag = 0;
            ImpulseIndicatorMI1.Click += ImpulseIndicatorMI1_Click;
            ImpulseIndicatorMI2 = new ToolStripMenuItem();
            ImpulseIndicatorMI2.Tag = 1;
            ImpulseIndicatorMI2.Click += ImpulseIndicatorMI1_Click;
            ImpulseIndicatorMI3 = new ToolStripMenuItem();
            ImpulseIndicatorMI3.Tag = 2;
            ImpulseIndicatorMI3.Click += ImpulseIndicatorMI1_Click;
            ShowCumulativeMI = new ToolStripMenuItem();
            ShowCumulativeMI.Click += ShowCumulativeMI_Click;
            ShowSizeChangesMI = new ToolStripMenuItem();
            ShowSizeChangesMI.Click += ShowSizeChangesMI_Click;
            // Clears the inherited menu items and rebuilds the list: three impulse items, a
            // separator, cumulative and size-change items, another separator, then the settings
            // item.
            toolStrip.Items.Clear();
            toolStrip.Items.Add(ImpulseIndicatorMI1);
            toolStrip.Items.Add(ImpulseIndicatorMI2);
            toolStrip.Items.Add(ImpulseIndicatorMI3);
            toolStrip.Items.Add(new ToolStripSeparator());
            toolStrip.Items.Add(ShowCumulativeMI);
            toolStrip.Items.Add(ShowSizeChangesMI);
            toolStrip.Items.Add(new ToolStripSeparator());
            SettingsMI = new ToolStripMenuItem(Localizer.GetString("panel.menu.ColumnsManager"));
            // The Tag keeps the localization key, while Localize later replaces the visible text
            // with the Scalper.SettingsMI string.
            SettingsMI.Tag = "panel.menu.ColumnsManager";
            SettingsMI.Click += clickColumnManager;
            SettingsMI.MergeIndex = 7;
            toolStrip.Items.Add(SettingsMI);
            mouseTradingButton = new AdvancedButton();
            mouseTradingButton.AdvancedButtonStyle = AdvancedButtonStyle.StyleFutures;
            mouseTradingButton.Size = new Size(25, 25);
            mouseTradingButton.ImageAlign = ContentAlignment.MiddleCenter;
            mouseTradingButton.Click += MouseTradingButton_Click;
            mouseTradingButton.CheckedChanged += mouseTradingButton_CheckedChanged;
            AutoHideToolstrip.SetAlignment(mouseTradingButton, AutoHideToolstripPanelAlignment.Right);
            // Where the mouse-trading button sits depends on the mode. In settings-menu mode it is
            // added before the auto-centre button; otherwise it is added after the auto-trading
            // button further down.
            if (scalperKeyboardTrading.UseSettingsMenu)
            {
                topToolStrip.Items.Add(mouseTradingButton);
            }

            autoCenterButton = new AdvancedButton();
            autoCenterButton.AdvancedButtonStyle = AdvancedButtonStyle.StyleFutures;
            autoCenterButton.Size = new Size(25, 25);
            autoCenterButton.ImageAlign = ContentAlignment.MiddleCenter;
            autoCenterButton.Click += AutoCenterButton_Click;
            AutoHideToolstrip.SetAlignment(autoCenterButton, AutoHideToolstripPanelAlignment.Right);
            topToolStrip.Items.Add(autoCenterButton);

            autoTradingButton = new AdvancedButton();
            autoTradingButton.AdvancedButtonStyle = AdvancedButtonStyle.StyleFutures;
            autoTradingButton.Size = new Size(25, 25);
            autoTradingButton.ImageAlign = ContentAlignment.MiddleCenter;
            autoTradingButton.Click += AutoTradingButton_Click;
            AutoHideToolstrip.SetAlignment(autoTradingButton, AutoHideToolstripPanelAlignment.Right);
            topToolStrip.Items.Add(autoTradingButton);

            if (!scalperKeyboardTrading.UseSettingsMenu)
            {
                topToolStrip.Items.Add(mouseTradingButton);
            }

            menuButton = new AdvancedButton();
            menuButton.AdvancedButtonStyle = AdvancedButtonStyle.StyleFutures;
            menuButton.Size = new Size(25, 25);
            menuButton.ImageAlign = ContentAlignment.MiddleCenter;
            AutoHideToolstrip.SetAlignment(menuButton, AutoHideToolstripPanelAlignment.Right);
            topToolStrip.Items.Add(menuButton);
            menuButton.Click += MenuButton_Click;
            // Sets the first images and checked states now that every button exists. Before this
            // point SetPushButtonStates returns early.
            SetPushButtonStates();
            ProcessHotkeysMenu();
            panelFlags = PanelFlags.Customizable;
        }

        private void mouseTradingButton_CheckedChanged(object sender, EventArgs e)
        {
            scalperKeyboardTrading.MouseTradingButtonChecked = mouseTradingButton.Checked;
        }

        private void symbolCombo_KeyDown(object sender, KeyEventArgs e)
        {
            // Enter moves focus from the symbol lookup to the scalper view, so the next keystrokes
            // go to keyboard trading instead of the lookup.
            if (e.KeyCode == Keys.Return)
            {
                scalperKeyboardTrading.Focus();
            }
        }

        /// <summary>
        /// Updates the menu check marks from the live visibility just before the menu opens. This
        /// assumes ImpulseIndicators holds at least three entries.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();

            ImpulseIndicatorMI1.Checked = scalperKeyboardTrading.ImpulseIndicators[0].Visible;
            ImpulseIndicatorMI2.Checked = scalperKeyboardTrading.ImpulseIndicators[1].Visible;
            ImpulseIndicatorMI3.Checked = scalperKeyboardTrading.ImpulseIndicators[2].Visible;
            ShowCumulativeMI.Checked = scalperKeyboardTrading.CumulativeDepth.Visible;
            ShowSizeChangesMI.Checked = scalperKeyboardTrading.SizeChanges.Visible;
        }

        private void MenuButton_Click(object sender, EventArgs e)
        {
            // In settings-menu mode the button opens the column manager directly, and the
            // drop-down menu is never shown.
            if (scalperKeyboardTrading.UseSettingsMenu)
            {
                clickColumnManager(sender, e);
                return;
            }

            // Converts the button's bottom-left corner from tool-strip coordinates to screen
            // coordinates so the menu opens under the button. The final position is then adjusted
            // by CorrectPopupLocation.
            toolStrip.Location = topToolStrip.PointToScreen(new Point(menuButton.Left, menuButton.Bottom));
            toolStrip.Show(AdvancedComboBox.CorrectPopupLocation(menuButton, toolStrip.Bounds, false));
        }

        private void contextMenu_Opening(object sender, EventArgs e)
        {
            SetPushButtonStates();
        }

        /// <summary>
        /// Each toggle handler flips one flag on the scalper view, then calls SetPushButtonStates
        /// so the button's image and checked state match the new value.
        /// </summary>
        private void MouseTradingButton_Click(object sender, EventArgs e)
        {
            scalperKeyboardTrading.MouseTrading = !scalperKeyboardTrading.MouseTrading;
            SetPushButtonStates();
        }

        private void AutoTradingButton_Click(object sender, EventArgs e)
        {
            scalperKeyboardTrading.KeyboardTrading = !scalperKeyboardTrading.KeyboardTrading;
            SetPushButtonStates();
        }

        private void AutoCenterButton_Click(object sender, EventArgs e)
        {
            scalperKeyboardTrading.FAutoCenter = !scalperKeyboardTrading.FAutoCenter;
            SetPushButtonStates();
        }

        /// <summary>
        /// Redraws all four buttons from the current state and is called after nearly every change.
        /// It returns early until jbInit has created the buttons. The menu button's image depends
        /// on the mode and on whether the drop-down is open. Each other button's Checked and Image
        /// follow its scalper flag. The explicit Refresh calls repaint at once, and RefreshState
        /// finally lets the scalper view update itself.
        /// </summary>
        private void SetPushButtonStates()
        {
            if (mouseTradingButton == null)
            {
                return;
            }

            if (scalperKeyboardTrading.UseSettingsMenu)
            {
                menuButton.Image = toolStrip.Visible ? ScalperSettingsCheckedImage : ScalperSettingsImage;
            }
            else
            {
                menuButton.Image = toolStrip.Visible ? ScalperMenuCheckedImage : ScalperMenuImage;
            }
            menuButton.Checked = toolStrip.Visible;
            mouseTradingButton.Checked = scalperKeyboardTrading.MouseTrading;
            autoTradingButton.Checked = scalperKeyboardTrading.KeyboardTrading;
            autoCenterButton.Checked = scalperKeyboardTrading.FAutoCenter;

            mouseTradingButton.Image = scalperKeyboardTrading.MouseTrading ? TradingCheckedImage : TradingRegularImage;
            // The pairing is reversed from what the names suggest: AutoTraderRegularImage is shown
            // while keyboard trading is on, and AutoTraderImage while it is off.
            autoTradingButton.Image = scalperKeyboardTrading.KeyboardTrading ? AutoTraderRegularImage : AutoTraderImage;
            autoCenterButton.Image = scalperKeyboardTrading.FAutoCenter ? AutoTraderCheckedTOImage : DefaultRegularImage;


            menuButton.Refresh();
            mouseTradingButton.Refresh();
            autoTradingButton.Refresh();
            autoCenterButton.Refresh();

            scalperKeyboardTrading.RefreshState();
        }

        private void ShowClusterMI_Click(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// Toggles the impulse indicator whose index is stored in the clicked item's Tag. A sender
        /// that is not a menu item, or a Tag that is not an int, is ignored.
        /// </summary>
        private void ImpulseIndicatorMI1_Click(object sender, EventArgs e)
        {
            if ((sender is ToolStripMenuItem) && (((ToolStripMenuItem)sender).Tag is Int32))
            {
                scalperKeyboardTrading.ImpulseIndicators[(Int32)((ToolStripMenuItem)sender).Tag].Visible = !scalperKeyboardTrading.ImpulseIndicators[(Int32)((ToolStripMenuItem)sender).Tag].Visible;
            }
        }

        private void ShowCumulativeMI_Click(object sender, EventArgs e)
        {
            scalperKeyboardTrading.CumulativeDepth.Visible = !scalperKeyboardTrading.CumulativeDepth.Visible;
        }

        private void ShowSizeChangesMI_Click(object sender, EventArgs e)
        {
            scalperKeyboardTrading.SizeChanges.Visible = !scalperKeyboardTrading.SizeChanges.Visible;
        }

        private void UsersLookup_AccountChange(string obj)
        {
            // The `as` cast leaves WorkgroupAccount null when the selection is not an Account.
            scalperKeyboardTrading.WorkgroupAccount = usersLookup.SelectedItem as Account;
            // This is async void, so it returns at its first await. The linking call below may run
            // before the pending instrument has been restored.
            SetUserQuotesAndStudiesTrading();

            // accountLinkingEnabled is false only while SetAccount applies an incoming link. The
            // check stops an incoming account from being sent straight back out.
            if (scalperKeyboardTrading.WorkgroupAccount != null && accountLinkingEnabled)
            {
                AccountLinking_Out(scalperKeyboardTrading.WorkgroupAccount.ToString());
            }
        }

        private void symbolCombo_SymbolChange(object obj)
        {
            // Whatever the lookup now holds becomes the scalper's instrument, even null. Only a
            // non-null instrument is sent out by symbol linking, but the panel name is updated in
            // both cases.
            scalperKeyboardTrading.Instrument = symbolCombo.SelectedInstrument;
            if (scalperKeyboardTrading.Instrument != null)
            {
                SymbolLinking_Out(scalperKeyboardTrading.Instrument?.InstrumentDescription);
            }
            UpdatePanelName();
        }

        public override string GetLinkingAccount()
        {
            return scalperKeyboardTrading.WorkgroupAccount?.ToString();
        }

        public override Instrument2 GetLinkingSymbol()
        {
            return scalperKeyboardTrading.Instrument;
        }

        public override void SymbolLinking_In(InstrumentDescription newName, ApplicationPanel app = null)
        {
            base.SymbolLinking_In(newName, null);
            SetInstrument(newName);
        }

        public override void AccountLinking_In(string account, ApplicationPanel app = null)
        {
            base.AccountLinking_In(account, null);
            SetAccount(account);
        }
        /// <summary>
        /// Resolves the description through the session's instrument cache. It selects the
        /// instrument only when it is found and differs from the current selection, so an unknown
        /// symbol or a repeated link changes nothing.
        /// </summary>
        public void SetInstrument(InstrumentDescription symbol)
        {
            Instrument2 lookupItem = ((IInstrumentCache)AppContext2.AppContext.CurrentUser().Session.GetInstrumentCache()).FindInstrument(symbol);
            if ((lookupItem != null) && (symbolCombo.SelectedInstrument != lookupItem))
            {
                symbolCombo.SelectInstrumentAsync(lookupItem);
            }
        }

        /// <summary>
        /// Applies an incoming linked account. An identical string returns at once. Otherwise
        /// outgoing account linking is switched off around the assignment, so the selection change
        /// it causes is not sent back out. A null account leaves the selection as it was.
        /// </summary>
        public void SetAccount(string account)
        {
            if (usersLookup.SelectedItems == account)
            {
                return;
            }

            accountLinkingEnabled = false;

            if (account != null)
            {
                usersLookup.SelectedItems = account;
            }

            accountLinkingEnabled = true;
        }

        public override void clickProperties(object sender, EventArgs e)
        {
            // Does nothing unless the menu and the settings item exist and the settings item is
            // available.
            if (toolStrip == null || SettingsMI == null || !SettingsMI.Available) return;

            clickColumnManager(sender, e);
        }

        /// <summary>
        /// Decides whether the context menu may open by cancelling the CancelEventArgs when a
        /// blocking condition holds. In settings-menu mode, only active mouse trading blocks it.
        /// Otherwise it is blocked when the panel is disabled, when there is no Basis, or when
        /// Basis is in Cluster, Histogram or Profile mode. If the event is not a CancelEventArgs,
        /// the base popup is always shown.
        /// </summary>
        public override void show_Popup(object sender, EventArgs e)
        {
            bool checkSettingStatus = false;
            if (scalperKeyboardTrading != null && scalperKeyboardTrading.UseSettingsMenu)
            {
                checkSettingStatus = scalperKeyboardTrading.MouseTrading;
            }
            else
            {
                checkSettingStatus = (panelState == PanelState.Disabled || scalperKeyboardTrading.Basis == null || scalperKeyboardTrading.Basis.CurBasis == HitTestKind.Cluster || scalperKeyboardTrading.Basis.CurBasis == HitTestKind.Histogram || scalperKeyboardTrading.Basis.CurBasis == HitTestKind.Profile);
            }

            if (e is CancelEventArgs && checkSettingStatus)
            {
                ((CancelEventArgs)e).Cancel = true;
            }
            else
            {
                base.show_Popup(sender, e);
            }
        }

        public override Account getAccount()
        {
            return scalperKeyboardTrading.WorkgroupAccount;
        }

        public override Instrument2 getInstrument()
        {
            return scalperKeyboardTrading.Instrument;
        }

        /// <summary>
        /// Runs the base populate and SetFullAmount on the scalper, then reloads the account list
        /// from every account available to the application.
        /// </summary>
        public override void populate()
        {
            base.populate();

            if (scalperKeyboardTrading != null)
            {
                scalperKeyboardTrading.SetFullAmount();
            }

            List<Account> users = AccountQueries.GetAvailableAccounts(_application, (DataCache)null, false);
            PopulateComboUsers(new List<object>(users));
        }

        public void PlaceOrderForSymbol()
        {
            // Passes the current instrument and account to OrdersPanel.CancelLatestOrder, marked
            // as coming from the scalper panel.
            OrdersPanel.CancelLatestOrder(scalperKeyboardTrading.Instrument, scalperKeyboardTrading.WorkgroupAccount, PlacedFrom.ScalperPanel);
        }

        public void CloseOrdersForSymbol()
        {
            OrdersPanel.CancelOrdersForInstrument(scalperKeyboardTrading.Instrument, scalperKeyboardTrading.WorkgroupAccount, PlacedFrom.ScalperPanel);
        }

        /// <summary>
        /// Picks the account to select from the first match in priority order: the pending account
        /// id, which is used up even when no account matches it; the current workgroup account
        /// looked up by its string form; the last used workgroup account; and finally the current
        /// user's own account. For example, a pending id with no matching account falls through to
        /// the current workgroup account. If all lookups fail, null is passed and the lookup keeps
        /// its default choice. Any exception is logged and swallowed.
        /// </summary>
        private void PopulateComboUsers(List<object> arAccounts)
        {
            try
            {
                if (arAccounts == null)
                {
                    return;
                }

                Account currentUserToSet = null;

                if (!String.IsNullOrEmpty(scalperKeyboardTrading.PendingAccountId))
                {
                    currentUserToSet = _application.GetAccounts().GetAccountByID(scalperKeyboardTrading.PendingAccountId);
                    scalperKeyboardTrading.PendingAccountId = null;
                }

                if (currentUserToSet == null && scalperKeyboardTrading.WorkgroupAccount != null)
                {
                    currentUserToSet = _application.GetAccounts().GetAccountByID(scalperKeyboardTrading.WorkgroupAccount.ToString());
                }

                if (currentUserToSet == null && !string.IsNullOrEmpty(Utils.LastUsedWorkgroupAccount))
                {
                    currentUserToSet = _application.GetAccounts().GetAccountByID(Utils.LastUsedWorkgroupAccount);
                }

                if (currentUserToSet == null && _application.HasCurrentUser())
                {
                    User currentUser = _application.GetCurrentUser();
                    if (currentUser != null)
                    {
                        currentUserToSet = currentUser.Account;
                    }
                }

                usersLookup.AddItemsWithClear(arAccounts, true, currentUserToSet);
                usersLookup.Visible = DisplayUsersLookup();
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// One account or none leaves nothing to choose, so the lookup is hidden in those cases.
        /// </summary>
        private bool DisplayUsersLookup()
        {
            return usersLookup.Items.Count > 1;
        }

        /// <summary>
        /// Restores the instrument saved for the panel when there is one, clearing it so it is used
        /// only once, then resets the symbol lookup to that instrument or to null. It marks the
        /// restore as done even when nothing was pending. Because the method is async void,
        /// exceptions must be caught here; the caller cannot observe them.
        /// </summary>
        private async void SetUserQuotesAndStudiesTrading()
        {
            try
            {
                Instrument2 business = null;
                if (scalperKeyboardTrading.PendingInstrument != null)
                {
                    business = await ((IInstrumentCache)AppContext2.AppContext.CurrentUser().Session.GetInstrumentCache()).GetInstrumentAsync(scalperKeyboardTrading.PendingInstrument);
                    scalperKeyboardTrading.PendingInstrument = null;
                }
                symbolCombo.Reset(business, false);
                scalperKeyboardTrading.InstrumentRestored = true;
            }
            catch (Exception e)
            {
                Utils.LogException(e);
            }
        }

        /// <summary>
        /// Returns true only for a non-null instrument that is not an option.
        /// </summary>
        bool IsValidAndNotOptionForTrading(Instrument2 instr)
        {
            if (instr != null && instr.InstrType != InstrumentTypeEnum.OPTIONS)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// The wheel scrolls the scalper only when its Basis is in Profile, Cluster or Histogram
        /// mode. Each 120-unit notch moves 4 steps, so a delta of -240 gives ScrollDown(8). Integer
        /// division turns a partial delta such as 60 into ScrollUp(0).
        /// </summary>
        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            if (scalperKeyboardTrading.Basis != null)
            {
                if ((scalperKeyboardTrading.Basis.CurBasis == HitTestKind.Profile) || (scalperKeyboardTrading.Basis.CurBasis == HitTestKind.Cluster) || (scalperKeyboardTrading.Basis.CurBasis == HitTestKind.Histogram))
                {
                    if (e.Delta < 0)
                    {
                        scalperKeyboardTrading.ScrollDown(Math.Abs(e.Delta / 120) * 4);
                    }
                    else if (e.Delta > 0)
                    {
                        scalperKeyboardTrading.ScrollUp(Math.Abs(e.Delta / 120) * 4);
                    }
                }
            }
        }

        /// <summary>
        /// Combines the base properties, the scalper's own properties and a toolbar-visibility
        /// entry. callBack finds that entry again by the same key string, so the two must stay
        /// identical.
        /// </summary>
        public override System.Collections.ArrayList Properties
        {
            get
            {
                System.Collections.ArrayList list = base.Properties;
                list.AddRange(scalperKeyboardTrading.Properties);

                DynProperty param = new DynProperty("panel.Scalper.ShowToolbar", ShowToolBar,
                    4, "property.General");
                list.Add(param);

                return list;
            }
            set
            {
                base.Properties = value;
            }
        }

        /// <summary>
        /// Applies edited properties in order: base, scalper, then the toolbar flag if present. The
        /// button states are refreshed last because the scalper's flags may have changed.
        /// </summary>
        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);
            scalperKeyboardTrading.callBack(properties);

            DynProperty param = DynProperty.FindProperty(properties, "panel.Scalper.ShowToolbar");
            if (param != null)
            {
                ShowToolBar = (bool)param.Value;
            }

            SetPushButtonStates();
        }

        public override void CallbackColorProperties(System.Collections.ArrayList properties)
        {
            base.CallbackColorProperties(properties);
        }

        public override List<PanelAction> GetActions
        {
            get
            {
                // While drawing or showing is suppressed there are no actions. OnKeyUp then
                // ignores every key release.
                if (Utils.IsNotDrawingOrShow()) return null;

                return ActionObjects;
            }
        }

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // Handles key releases only, clearing the scalper's held-key flags.
            string currentKey = HotKeyResolver.Instance().GetHotKeyText(e);
            if (String.IsNullOrEmpty(currentKey) || GetActions == null)
            {
                return;
            }

            // Keeps only the text after the last '+' to drop modifiers. For example,
            // "Ctrl+Shift+F" becomes "F", which is then compared case-insensitively with each
            // action's hotkey code.
            int i = currentKey.LastIndexOf('+');
            if (i != -1)
            {
                currentKey = currentKey.Substring(i + 1);
            }

            PanelAction currentAction = null;
            // The first action whose hotkey code matches wins, and actions without a code are
            // skipped.
            for (int actionIndex = 0; actionIndex < GetActions.Count; actionIndex++)
            {
                if (GetActions[actionIndex].HotKeyCode != null && GetActions[actionIndex].HotKeyCode.ToLower() == currentKey.ToLower())
                {
                    currentAction = GetActions[actionIndex];
                    break;
                }
            }

            if (currentAction == null)
            {
                return;
            }

            // Several action IDs share one held flag. IDs not listed change no flag, but
            // RefreshState below still runs for them.
            switch (currentAction.GetID())
            {
                case 137:
                case 160:
                    scalperKeyboardTrading.FirstHotKeyHeld = false;
                    break;
                case 146:
                    scalperKeyboardTrading.SecondHotKeyHeld = false;
                    break;
                case 147:
                case 161:
                    scalperKeyboardTrading.ThirdHotKeyHeld = false;
                    break;
                case 148:
                    scalperKeyboardTrading.FourthHotKeyHeld = false;
                    break;
                case 149:
                    scalperKeyboardTrading.AutoCenterHotKeyHeld = false;
                    break;
                case 150:
                    scalperKeyboardTrading.FifthHotKeyHeld = false;
                    break;
                default:
                    break;
            }

            scalperKeyboardTrading.RefreshState();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            // Escape cancels the scalper's pending action. SuppressKeyPress stops the matching
            // KeyPress event, and the base handler still runs afterwards.
            if (e.KeyCode == Keys.Escape)
            {
                scalperKeyboardTrading.CancelPendingAction();
                e.SuppressKeyPress = true;
                e.Handled = true;
            }
            base.OnKeyDown(e);
        }
    }
}
