using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AccountSelection;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using Controls2;
using OrderEntry;
using OrderEntry2;
using Resources;
using ScalperElements;
using ButtonPanel = Positions.ButtonPanel;

namespace App.Panels
{
    /// <summary>
    /// Панель вида биржевого стакана.
    /// </summary>
    [ScreenName("LadderViewPanel")]
    internal partial class LadderViewPanel : ScalperPanelBase
    {
        #region Private members

        /// <summary>
        /// Type code passed to every PropertyItem below; all quick-trading settings are stored as
        /// booleans with this code.
        /// </summary>
        private const int BooleanPropertyType = 4;
        /// <summary>
        /// Action type codes compared against ActionInfo.GetActionType() in OnKeyUp; they must
        /// match the codes the hotkey actions report.
        /// </summary>
        private const int DisableMouseTradingAction = 224;
        private const int DisableHoverAction = 228;

        private ScalperControl LadderViewPanelContent
        {
            get { return ViewPanelContent as ScalperControl; }
        }

        #endregion Private members

        #region Visual properties

        /// <summary>
        /// Хидер панели.
        /// </summary>
        public override string PanelHeader
        {
            get { return global::Charting.Localization2.Translate("panel.LadderViewPanel"); }
        }

        protected override int RightButtonsWidth
        {
            get { return 84; }
        }

        public override bool ShowToolBar
        {
            get { return base.ShowToolBar; }
            // The advanced tool strip is shown and hidden together with the base toolbar.
            set { advancedToolStripPanel.Visible = base.ShowToolBar = value; }
        }

        #endregion Visual properties

        #region Constructor, Populate, ThemeChanged

        /// <summary>
        /// Runs once for the type. Theme resources are loaded immediately and reloaded on every
        /// later theme change.
        /// </summary>
        static LadderViewPanel()
        {
            ApplicationPanelBase.LoadThemeResources();
            ThemeManager.Instance.AddThemeChangedHandler(ApplicationPanelBase.LoadThemeResources, true);
        }

        public LadderViewPanel(global::Charting.AppContext app)
            : base(app)
        {
            HelpTopic = "LadderViewPanel.helpIndex";

            // jbInit runs before ThemeChanged and Localize, because both of those touch the
            // order-entry panel and toolbar buttons it sets up.
            jbInit();

            InitializeInBackground = true;

            SetSizeLimited(610, 650);

            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Строковое представление
        /// </summary>
        public override string ToString()
        {
            return "LADDER_VIEW";
        }

        #endregion Constructor, Populate, ThemeChanged

        #region Overrided

        public override void jbInit()
        {
            // The order-entry panel must exist before ScalperControl is built, because the ladder
            // receives it in its constructor.
            advancedOrderEntryPanel = new PortfolioOrderEntryPanel(global::Charting.UserSession.Current, global::Charting.AppContext.Instance.GetSettings());
            advancedOrderEntryPanel.ToolTipMode = true;
            advancedOrderEntryPanel.PlacedFrom = PlacedFrom.LADDER_VIEW;
            advancedOrderEntryPanel.Populate();
            advancedOrderEntryPanel.Dock = DockStyle.Right;
            advancedOrderEntryPanel.Width = 126;

            ViewPanelContent = new ScalperControl(advancedOrderEntryPanel);
            ViewPanelContent.Dock = DockStyle.Fill;
            // The fill-docked ladder is added before the right-docked panel. WinForms docks the
            // later-added control first, so the order-entry panel claims its 126 pixels and the
            // ladder takes the rest.
            Controls.Add(ViewPanelContent);
            Controls.Add(advancedOrderEntryPanel);

            // The selector events are hooked only after base.jbInit, which runs before
            // accountSelector and symbolSelector are used here.
            base.jbInit();

            accountSelector.SelectedItemsChanged += advancedOrderEntryPanel_OnSelectAccount;
            symbolSelector.SymbolChanged += symbolSelector_OnSymbolChanged;
        }

        private void advancedOrderEntryPanel_OnSelectAccount(List<Account> accounts)
        {
            if (advancedOrderEntryPanel != null)
            {
                // Only the first account of the selection goes to the order entry panel.
                advancedOrderEntryPanel.SetAccount(Account.GetFirstAccount(accounts));
            }
        }

        private void symbolSelector_OnSymbolChanged(object sender)
        {
            if (advancedOrderEntryPanel != null)
            {
                advancedOrderEntryPanel.SetSymbol(symbolSelector.SelectedInstrument);
            }
        }

        /// <summary>
        /// Заполнение таблички биржевого стакана.
        /// </summary>
        public override void populate()
        {
            base.populate();

            advancedOrderEntryPanel?.Populate();
        }

        public override void preparePopup()
        {
            base.preparePopup();
            // Each popup item's check mark is refreshed from the ladder's current state just
            // before the menu opens.
            compressSpread.Checked = ViewPanelContent.ShowOrders;
            fullCellBars.Checked = LadderViewPanelContent.IsCompactView;
            antagonisticSizeBars.Checked = LadderViewPanelContent.IsDomVisible;
            prevSettlementPricePopup.Checked = LadderViewPanelContent.IsLabelVisible;
            settlementPricePopup.Checked = LadderViewPanelContent.IsVolumeLabelVisible;
            dayHighLowPopup.Checked = LadderViewPanelContent.IsHeaderVisible;
        }

        #endregion Overrided

        #region Update methods

        public override void UpdateTotal()
        {
            base.UpdateTotal();

            // The ladder is only marked dirty here; the repaint happens later, not during this
            // call.
            ViewPanelContent.MarkDirty();

            advancedOrderEntryPanel?.Tick();
        }

        /// <summary>
        /// Обновление графики.
        /// </summary>
        public override void UpdateGraphics()
        {
            base.UpdateGraphics();

            advancedOrderEntryPanel?.UpdateGraphics();
        }

        /// <summary>
        /// Any exception from recalculation or the availability update is logged and not rethrown,
        /// so nothing from here reaches the caller.
        /// </summary>
        public override void RecalculateTotal()
        {
            try
            {
                base.RecalculateTotal();

                advancedOrderEntryPanel?.UpdateActionAvailability();
            }
            catch (Exception ex)
            {
                Utils.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Получение счёта для отображения.
        /// </summary>
        public override Account GetAccount()
        {
            return LadderViewPanelContent.Account;
        }

        /// <summary>
        /// Массив с действиями.
        /// </summary>
        public override List<ActionInfo> GetActions
        {
            get
            {
                // Returns null while a modal window is open, so hotkeys are suppressed. Every
                // caller must check for null, as OnKeyUp does.
                if (Utils.IsModalWindowOpened())
                {
                    return null;
                }

                return actions;
            }
        }

        public void ResetOrderEntry()
        {
            if (advancedOrderEntryPanel != null)
                advancedOrderEntryPanel.ApplyPositionQuantity();
        }

        public void ToggleOrderLock()
        {
            if (LadderViewPanelContent != null)
            {
                // Flips hover; SetCheckedButtons then brings the toolbar check marks in line with
                // the new state.
                LadderViewPanelContent.HoverEnabled = !LadderViewPanelContent.HoverEnabled;

                SetCheckedButtons();
            }
        }

        public void EnableAutoCenter()
        {
            if (LadderViewPanelContent != null)
                LadderViewPanelContent.IsMouseTradingEnabled = true;
        }

        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            // Errors from the order-entry refresh are logged by message only. The base settings
            // are applied before this try block, so they stay applied even if it fails.
            try
            {
                if (advancedOrderEntryPanel != null)
                {
                    advancedOrderEntryPanel.RefreshSlTp();
                    advancedOrderEntryPanel.UpdateLots(showLots);
                }
            }
            catch (Exception ex)
            {
                Utils.LogError(ex.Message);
            }
        }

        #endregion Update methods

        #region Additional CallBack

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            advancedOrderEntryPanel?.ThemeChanged();

            var theme = AppContext2.Instance.ThemeColors;

            if (compressSpreadButton != null)
            {
                Bitmap checkedImage = theme.GetBitmap("p_visual_trading.scalper_spread_colapse_toggle.png", false);
                Bitmap defaultImage = theme.GetBitmap("p_visual_trading.scalper_spread_colapse_default.png", false);
                Bitmap hoverImage = theme.GetBitmap("p_visual_trading.scalper_spread_colapse_hover.png", false);
                Bitmap disabledImage = theme.GetBitmap("p_visual_trading.scalper_spread_colapse_disabled.png", false);

                AdvancedControls.ButtonStyleMap advancedButtonStyle = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
                advancedButtonStyle.SetRegularImages(defaultImage, hoverImage, defaultImage, disabledImage);
                advancedButtonStyle.SetCheckedImages(checkedImage, checkedImage, checkedImage, disabledImage);

                compressSpreadButton.ApplyStyles(advancedButtonStyle);
                compressSpreadButton.SetToolStripItemImages(theme.GetBitmap("b_toolbar.toolStripMenuIcons.compress_spread_regular.png", false),
                     theme.GetBitmap("b_toolbar.toolStripMenuIcons.compress_spread_hover.png", false));
            }

            if (buttonOrderEntry != null)
            {
                Bitmap checkedImage = theme.GetBitmap("p_visual_trading.chart_trading_button_checked.png", false);
                Bitmap defaultImage = theme.GetBitmap("p_visual_trading.chart_trading_button_default.png", false);
                Bitmap hoverImage = theme.GetBitmap("p_visual_trading.chart_trading_button_hover.png", false);

                AdvancedControls.ButtonStyleMap advancedButtonStyle = AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);

                advancedButtonStyle.SetRegularImages(defaultImage, hoverImage, defaultImage, defaultImage);
                advancedButtonStyle.SetCheckedImages(checkedImage, checkedImage, checkedImage, checkedImage);

                buttonOrderEntry.ApplyStyles(advancedButtonStyle);
                buttonOrderEntry.SetToolStripItemImages(AppContext2.Instance.ThemeColors.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_regular.png", false),
                     AppContext2.Instance.ThemeColors.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_hover.png", false));
            }
        }

        public override void Localize()
        {
            base.Localize();

            advancedOrderEntryPanel?.Localize();

            if (compressSpreadButton != null)
            {
                compressSpreadButton.Tooltip = global::Charting.Localization2.Translate("Scalper.collapseSpreadButton.tooltip");
            }

            if (buttonOrderEntry != null)
            {
                buttonOrderEntry.Tooltip = global::Charting.Localization2.Translate("panel.MDTopPanel.orderEntryButton.ToolTip");
            }
        }

        /// <summary>
        /// The context menu opens only when the cursor is outside the bar area of the ladder.
        /// </summary>
        public override void show_Popup(object sender, EventArgs eventArgs)
        {
            if (LadderViewPanelContent.IsCursorOutsideBar)
                base.show_Popup(sender, eventArgs);
        }

        #endregion Additional CallBack

        #region Menu and buttons

        protected override List<Control> GetTopPanelButtons()
        {
            List<Control> controls = base.GetTopPanelButtons();

            compressSpreadButton = new AdvancedButton
            {
                Style = AdvancedButtonStyle.ToolBar,
                Size = new Size(25, 25),
                MainButtonGroupLocation = AdvancedButtonGroupLocation.Right,
                Location = new Point(0, 0),
                ImageAlign = ContentAlignment.MiddleCenter,
                AutoCheckOnClick = true
            };

            ButtonPanel.SetToolbarPanelAlignment(compressSpreadButton, AutoHideToolstripPanelAlignment.Right);

            // The handler is attached before Checked is set. If setting Checked raises
            // CheckedChanged, the initial state reaches ShowOrders through RotatePressed.
            compressSpreadButton.CheckedChanged += RotatePressed;
            compressSpreadButton.Checked = true;

            buttonOrderEntry = new AdvancedButton()
            {
                Style = AdvancedButtonStyle.ToolBar,
                ImageAlign = ContentAlignment.MiddleCenter,
                Tag = "OrderEntry",
                Size = new Size(25, 25),
                MainButtonGroupLocation = AdvancedButtonGroupLocation.Right,
                ToolStripItemGroupIndex = 0,
                AutoCheckOnClick = true,
                IsTradingButton = true
            };

            ButtonPanel.SetToolbarPanelAlignment(buttonOrderEntry, AutoHideToolstripPanelAlignment.Right);

            // As with the spread button, the handler is attached first, so the initial Checked
            // value can set the order panel's visibility.
            buttonOrderEntry.CheckedChanged += ButtonOrderEntryPressed;
            buttonOrderEntry.Checked = true;

            // The spread button goes first in the returned list and the order entry button last.
            controls.Insert(0, compressSpreadButton);
            controls.Add(buttonOrderEntry);

            return controls;
        }

        protected override void PopulateContextMenu()
        {
            PopupMenu.Items.Clear();

            compressSpread = new ToolStripMenuItem(global::Charting.Localization2.Translate("Scalper.menu.CompressSpread"));
            compressSpread.Tag = "Scalper.menu.CompressSpread";
            // The menu item flips the toolbar button rather than the ladder directly. The button's
            // CheckedChanged handler then applies the change, so the button and the ladder stay in
            // step.
            compressSpread.Click += (object obj, EventArgs sender) => compressSpreadButton.Checked = !compressSpreadButton.Checked;
            PopupMenu.Items.Add(compressSpread);

            autoCenterPopup = new ToolStripMenuItem(global::Charting.Localization2.Translate("Scalper.menu.AutoCenter"));
            autoCenterPopup.Tag = ("Scalper.menu.AutoCenter");
            autoCenterPopup.Click += OnAutoCenterClicked;
            PopupMenu.Items.Add(autoCenterPopup);

            PopupMenu.Items.Add(new ToolStripSeparator());

            dayHighLowPopup = new ToolStripMenuItem(global::Charting.Localization2.Translate("Scalper.menu.DayHighLow"));
            dayHighLowPopup.Tag = "Scalper.menu.DayHighLow";
            dayHighLowPopup.Click += DayHighLowPopupClick;
            PopupMenu.Items.Add(dayHighLowPopup);

            settlementPricePopup = new ToolStripMenuItem(global::Charting.Localization2.Translate("Scalper.menu.SettlementPrice"));
            settlementPricePopup.Tag = "Scalper.menu.SettlementPrice";
            settlementPricePopup.Click += SettlementPricePopupClick;
            PopupMenu.Items.Add(settlementPricePopup);

            prevSettlementPricePopup = new ToolStripMenuItem(global::Charting.Localization2.Translate("Scalper.menu.PrevSettlementPrice"));
            prevSettlementPricePopup.Tag = "Scalper.menu.PrevSettlementPrice";
            prevSettlementPricePopup.Click += PrevSettlementPricePopupClick;
            PopupMenu.Items.Add(prevSettlementPricePopup);

            PopupMenu.Items.Add(new ToolStripSeparator());

            antagonisticSizeBars = new ToolStripMenuItem(global::Charting.Localization2.Translate("Scalper.menu.AntagonisticSizeBars"));
            antagonisticSizeBars.Tag = ("Scalper.menu.AntagonisticSizeBars");
            antagonisticSizeBars.Click += antagonisticSizeBarsClick;
            PopupMenu.Items.Add(antagonisticSizeBars);

            fullCellBars = new ToolStripMenuItem(global::Charting.Localization2.Translate("Scalper.menu.FullCellsBars"));
            fullCellBars.Tag = "Scalper.menu.FullCellsBars";
            fullCellBars.Click += fullCellBarsClick;
            PopupMenu.Items.Add(fullCellBars);

            PopupMenu.Items.Add(new ToolStripSeparator());

            columnManager = new ChartMenuItem(global::Charting.Localization2.Translate("panel.menu.ColumnsManager"));
            columnManager.AllowImageInvert(false);
            columnManager.Tag = "panel.menu.ColumnsManager";
            columnManager.Click += clickColumnManager;
            // The merge index places this item at position 7 when menus are merged.
            columnManager.MergeIndex = 7;
            PopupMenu.Items.Add(columnManager);

            ProcessHotkeysMenu();
        }

        private void PrevSettlementPricePopupClick(object sender, EventArgs e)
        {
            LadderViewPanelContent.IsLabelVisible = !LadderViewPanelContent.IsLabelVisible;
        }

        private void SettlementPricePopupClick(object sender, EventArgs e)
        {
            LadderViewPanelContent.IsVolumeLabelVisible = !LadderViewPanelContent.IsVolumeLabelVisible;
        }

        private void RotatePressed(object sender, EventArgs e)
        {
            if (ViewPanelContent == null)
                return;

            // The compressed-spread state is held in the button's Checked value and pushed to
            // ShowOrders, which preparePopup reads back for the menu.
            ViewPanelContent.ShowOrders = compressSpreadButton.Checked;
        }

        private void ButtonOrderEntryPressed(object sender, EventArgs e)
        {
            // The order entry panel's visibility follows the button; its saved state is the ShowOe
            // property.
            advancedOrderEntryPanel.Visible = buttonOrderEntry.Checked;
        }

        void antagonisticSizeBarsClick(object sender, EventArgs e)
        {
            LadderViewPanelContent.IsDomVisible = !LadderViewPanelContent.IsDomVisible;
        }

        void fullCellBarsClick(object sender, EventArgs e)
        {
            LadderViewPanelContent.IsCompactView = !LadderViewPanelContent.IsCompactView;
        }

        void DayHighLowPopupClick(object sender, EventArgs e)
        {
            LadderViewPanelContent.IsHeaderVisible = !LadderViewPanelContent.IsHeaderVisible;
        }

        #endregion Menu and buttons

        #region Override methods for panels

        protected override void OnKeyUp(KeyEventArgs e)
        {
            base.OnKeyUp(e);

            // Only the part after the last '+' is matched, so "CTRL+F" becomes "F" and modifiers
            // are ignored when looking up an action. A bare modifier such as "CTRL" has no '+' and
            // stays whole.
            var combinedKey = KeyGestureParser.Instance().GetKeyString(e);

            if (string.IsNullOrEmpty(combinedKey) || GetActions == null) return;

            var dotIndex = combinedKey.LastIndexOf('+');

            if (dotIndex != -1) combinedKey = combinedKey.Substring(dotIndex + 1);

            ActionInfo action = null;

            // The comparison ignores case and skips actions with no key; the first match wins when
            // several actions share a key.
            for (var index = 0; index < GetActions.Count; index++)
            {
                if (GetActions[index].HotKey != null && GetActions[index].HotKey.ToLower() == combinedKey.ToLower())
                {
                    action = GetActions[index];
                    break;
                }
            }

            // Runs before the action-null return, so releasing Ctrl re-locks orders even when no
            // action is bound to it. OnModifierKeyPressed unlocks on Ctrl, and this undoes it on
            // key up.
            if (combinedKey == "CTRL")
                if (LadderViewPanelContent.HoverEnabled)
                    ToggleOrderLock();

            if (action == null)
                return;

            switch (action.GetID())
            {
                case DisableMouseTradingAction:

                    if (LadderViewPanelContent != null) LadderViewPanelContent.IsMouseTradingEnabled = false;

                    break;

                case DisableHoverAction:

                    if (ViewPanelContent != null) ViewPanelContent.HoverEnabled = false;

                    break;
            }
        }

        #endregion Override methods for panels

        #region Settings method

        public override void OnModifierKeyPressed(Keys key, bool isKeyDown)
        {
            base.OnModifierKeyPressed(key, isKeyDown);
            // Pairs with the Ctrl handling in OnKeyUp: here Ctrl only switches hover on, and
            // OnKeyUp only switches it off, so repeated events cannot flip it back and forth.
            if (key == Keys.Control && LadderViewPanelContent.HoverEnabled == false)
                ToggleOrderLock();
        }

        /// <summary>
        /// Свойства панели.
        /// </summary>
        public override ArrayList Properties
        {
            get
            {
                ArrayList l = base.Properties;
                // The group id is a numbered prefix plus the localized group title. All items that
                // share this string are shown in one group, ordered by Order.
                string sep = $"#2#{(global::Charting.Localization2.Translate("property.SeparatorGroup.QuickTrading"))}";
                PropertyItem p = new PropertyItem("property.OE_ShowBuyMarketSellMarket", (object)advancedOrderEntryPanel.IsAdvancedCommentVisible, BooleanPropertyType, "property.appearance")
                {
                    SortIndex = 0,
                    ParentGroup = sep
                };
                l.Add(p);
                // The limit and market button settings are offered only in default click mode.
                // When they are absent, callBack keeps the panel's current values through the
                // PropVal fallback.
                if (AdvancedOrderEntry.CanChangeCloseReverseOrder)
                {
                    p = new PropertyItem("property.OE_ShowSellBidBuyASk", (object)advancedOrderEntryPanel.IsLimitButtonVisible, BooleanPropertyType, "property.appearance")
                    {
                        SortIndex = 1,
                        ParentGroup = sep
                    };
                    l.Add(p);
                    p = new PropertyItem("property.OE_AddBidAddAsk", (object)advancedOrderEntryPanel.IsMarketButtonVisible, BooleanPropertyType, "property.appearance")
                    {
                        SortIndex = 2,
                        ParentGroup = sep
                    };
                    l.Add(p);
                }

                sep = $"#3#{(global::Charting.Localization2.Translate("property.SeparatorViewButtons"))}";

                // Buttons hidden by localization get no property. callBack checks PropByName for
                // null, so their current values stay unchanged.
                if (!Localizer.IsHidden("panel.newOrderEntry.closePosButton"))
                {
                    p = new PropertyItem("OE_ClosePos", (object)advancedOrderEntryPanel.ClosePosButtonVisible, BooleanPropertyType, "property.appearance");
                    p.SetResKey(global::Charting.Localization2.Translate("panel.newOrderEntry.closePosButton"));
                    p.SortIndex = 0;
                    p.ParentGroup = sep;
                    l.Add(p);
                }

                if (!Localizer.IsHidden("panel.newOrderEntry.reversePosButton"))
                {
                    p = new PropertyItem("OE_ReversePos", (object)advancedOrderEntryPanel.ReversePosButtonVisible, BooleanPropertyType, "property.appearance");
                    p.SetResKey(global::Charting.Localization2.Translate("panel.newOrderEntry.reversePosButton"));
                    p.SortIndex = 1;
                    p.ParentGroup = sep;
                    l.Add(p);
                }

                if (!Localizer.IsHidden("panel.newOrderEntry.cancelBidsButton"))
                {
                    p = new PropertyItem("OE_CancelBids", (object)advancedOrderEntryPanel.CancelBidsButtonVisible, BooleanPropertyType, "property.appearance");
                    p.SetResKey(global::Charting.Localization2.Translate("panel.newOrderEntry.cancelBidsButton"));
                    p.SortIndex = 2;
                    p.ParentGroup = sep;
                    l.Add(p);
                }
                if (!Localizer.IsHidden("panel.newOrderEntry.cancelAsksButton"))
                {
                    p = new PropertyItem("OE_CancelAsks", (object)advancedOrderEntryPanel.CancelAsksButtonVisible, BooleanPropertyType, "property.appearance");
                    p.SetResKey(global::Charting.Localization2.Translate("panel.newOrderEntry.cancelAsksButton"));
                    p.SortIndex = 3;
                    p.ParentGroup = sep;
                    l.Add(p);
                }
                if (!Localizer.IsHidden("panel.newOrderEntry.cancelAllButton"))
                {
                    p = new PropertyItem("OE_CancelAll", (object)advancedOrderEntryPanel.CancelAllButtonVisible, BooleanPropertyType, "property.appearance");
                    p.SetResKey(global::Charting.Localization2.Translate("panel.newOrderEntry.cancelAllButton"));
                    p.SortIndex = 4;
                    p.ParentGroup = sep;
                    l.Add(p);
                }

                // A hidden property that saves whether the order entry panel is shown, so callBack
                // can restore it.
                l.Add(new PropertyItem("ShowOe", (object)buttonOrderEntry.Checked, BooleanPropertyType, "property.hidden"));

                return l;
            }
        }

        /// <summary>
        /// Колбэк после настройки свойств.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);

            // The third argument is the fallback used when the property is missing, so the current
            // value is kept in that case.
            advancedOrderEntryPanel.IsAdvancedCommentVisible = (bool)PropertyItem.PropVal(properties, "property.OE_ShowBuyMarketSellMarket", (object)advancedOrderEntryPanel.IsAdvancedCommentVisible);
            advancedOrderEntryPanel.IsLimitButtonVisible = (bool)PropertyItem.PropVal(properties, "property.OE_ShowSellBidBuyASk", (object)advancedOrderEntryPanel.IsLimitButtonVisible);
            advancedOrderEntryPanel.IsMarketButtonVisible = (bool)PropertyItem.PropVal(properties, "property.OE_AddBidAddAsk", (object)advancedOrderEntryPanel.IsMarketButtonVisible);

            PropertyItem p = PropertyItem.Find(properties, "OE_ClosePos");
            // A missing property or a null value leaves the flag unchanged.
            if (p != null && p.Value != null)
                advancedOrderEntryPanel.ClosePosButtonVisible = (bool)p.Value;
            p = PropertyItem.Find(properties, "OE_ReversePos");
            if (p != null && p.Value != null)
                advancedOrderEntryPanel.ReversePosButtonVisible = (bool)p.Value;
            p = PropertyItem.Find(properties, "OE_CancelBids");
            if (p != null && p.Value != null)
                advancedOrderEntryPanel.CancelBidsButtonVisible = (bool)p.Value;
            p = PropertyItem.Find(properties, "OE_CancelAsks");
            if (p != null && p.Value != null)
                advancedOrderEntryPanel.CancelAsksButtonVisible = (bool)p.Value;
            p = PropertyItem.Find(properties, "OE_CancelAll");
            if (p != null && p.Value != null)
                advancedOrderEntryPanel.CancelAllButtonVisible = (bool)p.Value;

            p = PropertyItem.Find(properties, "ShowOe");
            if (p != null)
            {
                object show = p.Value;
                // Applied only when the stored value really is a bool; any other type is ignored
                // instead of failing the cast.
                if (show is bool)
                {
                    bool tmp = (bool)show;
                    buttonOrderEntry.Checked = tmp;
                }
            }

            // Runs once, after every flag is assigned, so the controls are rebuilt a single time
            // with the final settings.
            advancedOrderEntryPanel.UpdateControls();
        }

        #endregion Settings method

        public void OnPanelShown()
        {
        }

        public void OnPanelHidden()
        {
        }
    }
}
