/*
 * Builds a trading panel with a ladder view (Root, a ScalperPanel) that fills the area and an
 * order-entry Toolbar docked on the right. Account and symbol change events are passed on to the
 * Toolbar. Two top-bar buttons control Root.ShowVolume and Toolbar visibility, and context-menu
 * items each flip one ScalperView display flag; preparePopup copies those flags into the check
 * marks before the menu opens. Properties exports the Toolbar and button settings and callBack
 * reads the same keys back, then calls Toolbar.UpdateControls. Holding Ctrl turns ladder dragging
 * on through OnModifierKeyPressed, and releasing it turns dragging off in OnKeyUp.
 */
using AppSettings;
using HotKeys;
using Localization;
using OrderEntry;
using OrderEntry2;
using Scalper.Views;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.Drawing;

namespace Panels
{
    [ControlName("LadderViewPanel")]
    public class LadderViewPanel : ScalperPanelBase
    {
        /// <summary>
        /// Evaluates to null when Root is unset or is not a ScalperPanel; ToggleDragging,
        /// EnableTrading and OnKeyUp's trading branch check for that.
        /// </summary>
        private ScalperPanel ScalperView => Root as ScalperPanel;

        public override string PanelHeader => Localizer.GetString("panel.LadderViewPanel");

        protected override int RightButtonsWidth => 84;

        public override bool ShowToolBar
        {
            get
            {
                return base.ShowToolBar;
            }
            set
            {
                // The chained assignment stores the value in the base property and gives the same
                // value to TopPanel.Visible, so hiding the toolbar also hides the top panel.
                base.TopPanel.Visible = (base.ShowToolBar = value);
            }
        }

        /// <summary>
        /// Runs once for the type before the first instance is built: it loads the header bitmaps
        /// now and registers LoadHeaderBitmaps to run again on every theme change.
        /// </summary>
        static LadderViewPanel()
        {
            ApplicationPanel.LoadHeaderBitmaps();
            ThemeManager.Current2().AddThemeChangedListener(new ThemeChangedHandler(ApplicationPanel.LoadHeaderBitmaps), true);
        }

        /// <summary>
        /// jbInit must run before ThemeChanged and Localize because both forward to Toolbar; the
        /// top-bar buttons they touch are null-checked there because they only exist once
        /// GetTopPanelButtons has run.
        /// </summary>
        public LadderViewPanel()
            : base(AppContext2.AppContext.CurrentUser())
        {
            HelpTopic = "LadderViewPanel.helpIndex";
            jbInit();
            HasLoadedState = true;
            ResizePanel(610, 650);
            ThemeChanged();
            Localize();
        }

        public override string ToString()
        {
            // Returns a fixed identifier whatever the panel's state.
            return "LADDER_VIEW";
        }

        public override void jbInit()
        {
            // The Toolbar is built from the current user's layout node and hotkey layout, and both
            // direction properties are set before Populate is called.
            Toolbar = new PlacedFromOverridePanel(AppContext2.AppContext.CurrentUser().AppLayoutNode, AppContext2.AppContext.CurrentUser().GetCurrentHotkeyLayout());
            Toolbar.ShowTotals = false;
            Toolbar.AlFromSettings = true;
            Toolbar.TbDirection = PlacedFrom.LadderViewPanel;
            Toolbar.EqDirection = PlacedFrom.LadderViewPanel;
            Toolbar.Populate();
            Toolbar.Dock = System.Windows.Forms.DockStyle.Right;
            Toolbar.Width = 126;
            // Root takes the Toolbar in its constructor, so the Toolbar has to be created first.
            Root = new ScalperPanel(Toolbar);
            Root.Dock = System.Windows.Forms.DockStyle.Fill;
            // Adding the Fill-docked Root before the Right-docked Toolbar puts Root at the front
            // of the z-order, and WinForms docks later children first, so Root fills only the
            // space the Toolbar leaves.
            base.Controls.Add(Root);
            base.Controls.Add(Toolbar);
            // The base initialisation runs after both child controls are in place.
            base.jbInit();
            AccountProvider.AccountChanged += OnAccountChanged;
            SymbolProvider.SymbolChanged += OnSymbolChanged;
        }

        /// <summary>
        /// Passes the account string through unchanged; nothing happens while the Toolbar is null.
        /// </summary>
        private void OnAccountChanged(string s)
        {
            if (Toolbar != null)
            {
                Toolbar.SetAccount(s);
            }
        }

        private void OnSymbolChanged(object sender)
        {
            if (Toolbar != null)
            {
                // Reads the symbol from SymbolProvider.CurrentSymbol rather than from the sender
                // argument.
                Toolbar.SetSymbol(SymbolProvider.CurrentSymbol);
            }
        }

        /// <summary>
        /// Base population comes first, then the Toolbar fills its own content.
        /// </summary>
        public override void populate()
        {
            base.populate();
            if (Toolbar != null)
            {
                Toolbar.PopulatePanel();
            }
        }

        /// <summary>
        /// Runs before the context menu is shown, so every check mark reflects the live view state;
        /// the CompressSpread item mirrors Root.ShowVolume, the same flag hideLadderButton drives.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();
            compressSpreadButtonContextMenu.Checked = Root.ShowVolume;
            fullCellsBarContexMenu.Checked = ScalperView.IsBuyOrdering;
            dayHighLowBarContexMenu.Checked = ScalperView.IsHeaderVisible;
            antagonisticSizeBarContexMenu.Checked = ScalperView.ShowTotals;
            settlementPriceBarContexMenu.Checked = ScalperView.ShowGrid;
            prevSettlementPriceBarContexMenu.Checked = ScalperView.ShowLabels;
        }

        /// <summary>
        /// Marks Root for re-render and ticks the Toolbar on each total update; the
        /// null-conditional call skips the Toolbar when it is not built.
        /// </summary>
        public override void UpdateTotal()
        {
            base.UpdateTotal();
            Root.MarkNeedsRender();
            Toolbar?.Tick();
        }

        /// <summary>
        /// An exception from the base or Toolbar recalculation is logged by its message only and is
        /// not rethrown to the caller.
        /// </summary>
        public override void RecalculateTotal()
        {
            try
            {
                base.RecalculateTotal();
                Toolbar?.RecalculateTotal();
            }
            catch (Exception ex)
            {
                Utils.LogError(ex.Message);
            }
        }

        public override Account getAccount()
        {
            return ScalperView.Account;
        }

        /// <summary>
        /// Returns null in view-only mode, and OnKeyUp then returns early with no hotkey handling
        /// at all, including the Ctrl drag release.
        /// </summary>
        public override List<PanelAction> GetActions
        {
            get
            {
                if (Utils.IsViewOnly())
                {
                    return null;
                }
                return panelActions;
            }
        }

        public void FocusOrderEntry()
        {
            if (Toolbar != null)
            {
                Toolbar.FillAmountAndFocus();
            }
        }

        /// <summary>
        /// After flipping the drag flag, SetCheckedButtons is called so the button states follow
        /// the new value.
        /// </summary>
        public void ToggleDragging()
        {
            if (ScalperView != null)
            {
                ScalperView.IsDragging = !ScalperView.IsDragging;
                SetCheckedButtons();
            }
        }

        /// <summary>
        /// Only ever sets trading on; the ToggleScalperSizeBarCellsAlt hotkey in OnKeyUp is the
        /// path here that sets it off.
        /// </summary>
        public void EnableTrading()
        {
            if (ScalperView != null)
            {
                ScalperView.IsTradingEnabled = true;
            }
        }

        /// <summary>
        /// The base settings update runs outside the try block; only the Toolbar refresh and lot
        /// update have their exceptions logged and swallowed.
        /// </summary>
        public override void UpdateSettings(bool showLots)
        {
            base.UpdateSettings(showLots);
            try
            {
                if (Toolbar != null)
                {
                    Toolbar.RefreshDependentPanel();
                    Toolbar.UpdateLots(showLots);
                }
            }
            catch (Exception ex)
            {
                Utils.LogError(ex.Message);
            }
        }

        /// <summary>
        /// Base and Toolbar are re-themed first; each top-bar button then gets unchecked and
        /// checked images plus regular and hover menu-item images from the current palette.
        /// </summary>
        public override void ThemeChanged()
        {
            base.ThemeChanged();
            Toolbar?.ThemeChanged();
            if (hideLadderButton != null)
            {
                hideLadderButton.ThemeImage = ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.scalper_spread_colapse_default.png", false);
                hideLadderButton.ThemeImageCheked = ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.scalper_spread_colapse_toggle.png", false);
                hideLadderButton.SetToolStripItemImages(ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.compress_spread_regular.png", false), ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.compress_spread_hover.png", false));
            }
            if (orderEntryButton != null)
            {
                orderEntryButton.ThemeImage = ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.chart_trading_button_regular.png", false);
                orderEntryButton.ThemeImageCheked = ThemeManager.Current2().ThemePalette.GetBitmap("p_visual_trading.chart_trading_button_checked.png", false);
                orderEntryButton.SetToolStripItemImages(ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_regular.png", false), ThemeManager.Current2().ThemePalette.GetBitmap("b_toolbar.toolStripMenuIcons.order_entry_hover.png", false));
            }
        }

        /// <summary>
        /// Base and Toolbar are localized first, then the two top-bar button tooltips are set if
        /// the buttons exist.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            Toolbar?.Localize();
            if (hideLadderButton != null)
            {
                hideLadderButton.Tooltip = Localizer.GetString("Scalper.collapseSpreadButton.tooltip");
            }
            if (orderEntryButton != null)
            {
                orderEntryButton.Tooltip = Localizer.GetString("panel.MDTopPanel.orderEntryButton.ToolTip");
            }
        }

        /// <summary>
        /// The base popup is shown only when the ladder view reports the cursor outside itself;
        /// otherwise the menu request is dropped.
        /// </summary>
        public override void show_Popup(object sender, EventArgs e)
        {
            if (ScalperView.IsCursorOutside)
            {
                base.show_Popup(sender, e);
            }
        }

        protected override List<System.Windows.Forms.Control> GetTopPanelButtons()
        {
            // hideLadderButton is inserted at index 0 so it comes first among the base buttons,
            // while orderEntryButton is appended last.
            List<System.Windows.Forms.Control> topPanelButtons = base.GetTopPanelButtons();
            hideLadderButton = new AdvancedButton
            {
                AdvancedButtonStyle = AdvancedButtonStyle.Generic,
                Size = new Size(25, 25),
                Location = new Point(0, 0),
                ImageAlign = ContentAlignment.MiddleCenter,
                AutoCheckOnClick = true
            };
            AutoHideToolstrip.SetAutoHideMode(hideLadderButton, AutoHideToolstripPanelAlignment.Right);
            // The handler is attached before Checked is set to true, so the initial state can go
            // through hideLadderButton_CheckedChanged to Root.ShowVolume.
            hideLadderButton.CheckedChanged += hideLadderButton_CheckedChanged;
            hideLadderButton.Checked = true;
            orderEntryButton = new AdvancedButton
            {
                AdvancedButtonStyle = AdvancedButtonStyle.Generic,
                ImageAlign = ContentAlignment.MiddleCenter,
                Tag = "OrderEntry",
                Size = new Size(25, 25),
                ToolStripItemGroupIndex = 0,
                AutoCheckOnClick = true,
                IsTradingButton = true,
            };
            AutoHideToolstrip.SetAutoHideMode(orderEntryButton, AutoHideToolstripPanelAlignment.Right);
            // As with hideLadderButton, subscribing before setting Checked lets the initial true
            // value reach Toolbar.Visible through the handler.
            orderEntryButton.CheckedChanged += orderEntryButton_CheckedChanged;
            orderEntryButton.Checked = true;
            topPanelButtons.Insert(0, hideLadderButton);
            topPanelButtons.Add(orderEntryButton);
            return topPanelButtons;
        }

        protected override void PopulateContextMenu()
        {
            // Clearing first means a repeated call rebuilds the menu instead of adding duplicate
            // items.
            toolStrip.Items.Clear();
            compressSpreadButtonContextMenu = new System.Windows.Forms.ToolStripMenuItem(Localizer.GetString("Scalper.menu.CompressSpread"))
            {
                Tag = "Scalper.menu.CompressSpread"
            };
            // The menu item toggles the button rather than the view, so hideLadderButton's
            // CheckedChanged handler stays the single path that changes Root.ShowVolume.
            compressSpreadButtonContextMenu.Click += delegate
            {
                hideLadderButton.Checked = !hideLadderButton.Checked;
            };
            toolStrip.Items.Add(compressSpreadButtonContextMenu);
            eventCenterContexMenu = new System.Windows.Forms.ToolStripMenuItem(Localizer.GetString("Scalper.menu.AutoCenter"))
            {
                Tag = "Scalper.menu.AutoCenter"
            };
            eventCenterContexMenu.Click += OnAutoCenterClick;
            toolStrip.Items.Add(eventCenterContexMenu);
            toolStrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());
            dayHighLowBarContexMenu = new System.Windows.Forms.ToolStripMenuItem(Localizer.GetString("Scalper.menu.DayHighLow"))
            {
                Tag = "Scalper.menu.DayHighLow"
            };
            dayHighLowBarContexMenu.Click += dayHighLowBarContexMenu_Click;
            toolStrip.Items.Add(dayHighLowBarContexMenu);
            settlementPriceBarContexMenu = new System.Windows.Forms.ToolStripMenuItem(Localizer.GetString("Scalper.menu.SettlementPrice"))
            {
                Tag = "Scalper.menu.SettlementPrice"
            };
            settlementPriceBarContexMenu.Click += settlementPriceBarContexMenu_Click;
            toolStrip.Items.Add(settlementPriceBarContexMenu);
            prevSettlementPriceBarContexMenu = new System.Windows.Forms.ToolStripMenuItem(Localizer.GetString("Scalper.menu.PrevSettlementPrice"))
            {
                Tag = "Scalper.menu.PrevSettlementPrice"
            };
            prevSettlementPriceBarContexMenu.Click += prevSettlementPriceBarContexMenu_Click;
            toolStrip.Items.Add(prevSettlementPriceBarContexMenu);
            toolStrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());
            antagonisticSizeBarContexMenu = new System.Windows.Forms.ToolStripMenuItem(Localizer.GetString("Scalper.menu.AntagonisticSizeBars"))
            {
                Tag = "Scalper.menu.AntagonisticSizeBars"
            };
            antagonisticSizeBarContexMenu.Click += antagonisticSizeBarContexMenu_Click;
            toolStrip.Items.Add(antagonisticSizeBarContexMenu);
            fullCellsBarContexMenu = new System.Windows.Forms.ToolStripMenuItem(Localizer.GetString("Scalper.menu.FullCellsBars"))
            {
                Tag = "Scalper.menu.FullCellsBars"
            };
            fullCellsBarContexMenu.Click += fullCellsBarContexMenu_Click;
            toolStrip.Items.Add(fullCellsBarContexMenu);
            toolStrip.Items.Add(new System.Windows.Forms.ToolStripSeparator());
            columnManagerContextMenu = new System.Windows.Forms.ToolStripMenuItem(Localizer.GetString("panel.menu.ColumnsManager"))
            {
                Tag = "panel.menu.ColumnsManager"
            };
            columnManagerContextMenu.Click += clickColumnManager;
            columnManagerContextMenu.MergeIndex = 7;
            toolStrip.Items.Add(columnManagerContextMenu);
            ProcessHotkeysMenu();
        }

        /// <summary>
        /// Each menu handler here flips exactly one ScalperView flag, the same flag preparePopup
        /// reads for that item's check mark, so changing the flag in one place means changing it in
        /// the other: PrevSettlementPrice uses ShowLabels, SettlementPrice ShowGrid, FullCellsBars
        /// IsBuyOrdering, AntagonisticSizeBars ShowTotals and DayHighLow IsHeaderVisible.
        /// </summary>
        private void prevSettlementPriceBarContexMenu_Click(object sender, EventArgs e)
        {
            ScalperView.ShowLabels = !ScalperView.ShowLabels;
        }

        private void settlementPriceBarContexMenu_Click(object sender, EventArgs e)
        {
            ScalperView.ShowGrid = !ScalperView.ShowGrid;
        }

        /// <summary>
        /// Root is null-checked because this handler can fire from GetTopPanelButtons setting
        /// Checked.
        /// </summary>
        private void hideLadderButton_CheckedChanged(object sender, EventArgs e)
        {
            if (Root != null)
            {
                Root.ShowVolume = hideLadderButton.Checked;
            }
        }

        /// <summary>
        /// Hiding the right-docked Toolbar frees its width for the Fill-docked Root.
        /// </summary>
        private void orderEntryButton_CheckedChanged(object sender, EventArgs e)
        {
            Toolbar.Visible = orderEntryButton.Checked;
        }

        private void antagonisticAutoArragementButton_Click(object sender, EventArgs eventArgs)
        {
            ScalperView.ShowLevels = !ScalperView.ShowLevels;
        }

        private void fullCellsBarContexMenu_Click(object sender, EventArgs e)
        {
            ScalperView.IsBuyOrdering = !ScalperView.IsBuyOrdering;
        }

        private void antagonisticSizeBarContexMenu_Click(object sender, EventArgs e)
        {
            ScalperView.ShowTotals = !ScalperView.ShowTotals;
        }

        private void dayHighLowBarContexMenu_Click(object sender, EventArgs e)
        {
            ScalperView.IsHeaderVisible = !ScalperView.IsHeaderVisible;
        }

        /// <summary>
        /// Resolves the released key to hotkey text and matches only its last segment against the
        /// panel actions, so modifiers are ignored in the match.
        /// </summary>
        protected override void OnKeyUp(System.Windows.Forms.KeyEventArgs e)
        {
            base.OnKeyUp(e);
            string text = HotKeyResolver.GetInstance().GetHotKeyText(e);
            if (string.IsNullOrEmpty(text) || GetActions == null)
            {
                return;
            }
            // For text "Ctrl+F5" the last '+' is at index 4 and the remainder is "F5"; text
            // without '+' is used whole.
            int num = text.LastIndexOf('+');
            if (num != -1)
            {
                text = text.Substring(num + 1);
            }
            PanelAction action = null;
            // The first action whose HotKeyCode matches wins, comparing both sides lowercased;
            // actions with a null HotKeyCode are skipped.
            for (int i = 0; i < GetActions.Count; i++)
            {
                if (GetActions[i].HotKeyCode != null && GetActions[i].HotKeyCode.ToLower() == text.ToLower())
                {
                    action = GetActions[i];
                    break;
                }
            }
            // This exact, case-sensitive check runs before the action lookup result is used, so
            // releasing Ctrl ends a drag that OnModifierKeyPressed started even when no action
            // matches.
            if (text == "CTRL" && ScalperView.IsDragging)
            {
                ToggleDragging();
            }
            if (action == null)
            {
                return;
            }
            // Unmatched action IDs return at once; the Alt variant turns trading off, and
            // ToggleScalperSizeBarCells breaks out of the switch to clear Root.IsDragging without
            // calling SetCheckedButtons.
            switch (action.GetID())
            {
                default:
                    return;
                case ActionId.ToggleScalperSizeBarCellsAlt:
                    if (ScalperView != null)
                    {
                        ScalperView.IsTradingEnabled = false;
                    }
                    return;
                case ActionId.ToggleScalperSizeBarCells:
                    break;
            }
            if (Root != null)
            {
                Root.IsDragging = false;
            }
        }

        /// <summary>
        /// Dragging is switched on when a Control modifier event arrives while it is off; isKeyDown
        /// is not consulted, and turning dragging off is left to OnKeyUp.
        /// </summary>
        public override void OnModifierKeyPressed(System.Windows.Forms.Keys key, bool isKeyDown)
        {
            base.OnModifierKeyPressed(key, isKeyDown);
            if (key == System.Windows.Forms.Keys.Control && !ScalperView.IsDragging)
            {
                ToggleDragging();
            }
        }

        /// <summary>
        /// Appends to the base property list the current Toolbar settings in two separator groups
        /// and a hidden ShowOe entry; each key must match the name callBack looks up.
        /// </summary>
        public override System.Collections.ArrayList Properties
        {
            get
            {
                System.Collections.ArrayList properties = base.Properties;
                string text = "#2#" + Localizer.GetString("property.SeparatorGroup.QuickTrading");
                // The quick-trading group holds this entry alone, or three entries with SortIndex
                // 0 to 2 when ShowExtendedQuickButtons is set.
                DynProperty element = new DynProperty("property.OE_ShowBuyMarketSellMarket", Toolbar.OE_ShowBuyMarketSellMarket, 4, "property.appearance")
                {
                    SortIndex = 0,
                    SeparatorGroup = text
                };
                properties.Add(element);
                if (NewStyleOrderEntryPanel2.ShowExtendedQuickButtons)
                {
                    element = new DynProperty("property.OE_ShowSellBidBuyASk", Toolbar.OE_ShowSellBidBuyASk, 4, "property.appearance")
                    {
                        SortIndex = 1,
                        SeparatorGroup = text
                    };
                    properties.Add(element);
                    element = new DynProperty("property.OE_AddBidAddAsk", Toolbar.OE_AddBidAddAsk, 4, "property.appearance")
                    {
                        SortIndex = 2,
                        SeparatorGroup = text
                    };
                    properties.Add(element);
                }
                text = "#3#" + Localizer.GetString("property.SeparatorViewButtons");
                // Each view-button entry is left out when the localizer marks its key hidden;
                // SortIndex values are fixed, so a hidden entry leaves a gap in the order rather
                // than shifting the rest.
                if (!Localizer.IsHidden("panel.newOrderEntry.closePosButton"))
                {
                    element = new DynProperty("OE_ClosePos", Toolbar.ShowClosePosButton, 4, "property.appearance")
                    {
                        PropertyComment = Localizer.GetString("panel.newOrderEntry.closePosButton"),
                        SortIndex = 0,
                        SeparatorGroup = text
                    };
                    properties.Add(element);
                }
                if (!Localizer.IsHidden("panel.newOrderEntry.reversePosButton"))
                {
                    element = new DynProperty("OE_ReversePos", Toolbar.ShowReversePosButton, 4, "property.appearance")
                    {
                        PropertyComment = Localizer.GetString("panel.newOrderEntry.reversePosButton"),
                        SortIndex = 1,
                        SeparatorGroup = text
                    };
                    properties.Add(element);
                }
                if (!Localizer.IsHidden("panel.newOrderEntry.cancelBidsButton"))
                {
                    element = new DynProperty("OE_CancelBids", Toolbar.ShowCancelBidsButton, 4, "property.appearance")
                    {
                        PropertyComment = Localizer.GetString("panel.newOrderEntry.cancelBidsButton"),
                        SortIndex = 2,
                        SeparatorGroup = text
                    };
                    properties.Add(element);
                }
                if (!Localizer.IsHidden("panel.newOrderEntry.cancelAsksButton"))
                {
                    element = new DynProperty("OE_CancelAsks", Toolbar.ShowCancelAsksButton, 4, "property.appearance")
                    {
                        PropertyComment = Localizer.GetString("panel.newOrderEntry.cancelAsksButton"),
                        SortIndex = 3,
                        SeparatorGroup = text
                    };
                    properties.Add(element);
                }
                if (!Localizer.IsHidden("panel.newOrderEntry.cancelAllButton"))
                {
                    element = new DynProperty("OE_CancelAll", Toolbar.ShowCancelAllButton, 4, "property.appearance")
                    {
                        PropertyComment = Localizer.GetString("panel.newOrderEntry.cancelAllButton"),
                        SortIndex = 4,
                        SeparatorGroup = text
                    };
                    properties.Add(element);
                }
                // The order-entry visibility is saved under the hidden category so it is persisted
                // with the panel without being shown as an appearance setting.
                properties.Add(new DynProperty("ShowOe", orderEntryButton.Checked, 4, "property.hidden"));
                return properties;
            }
        }

        /// <summary>
        /// The three quick-trading flags are read with the current Toolbar value passed as the
        /// default argument to DynProperty.GetValue.
        /// </summary>
        public override void callBack(System.Collections.ArrayList properties)
        {
            base.callBack(properties);
            Toolbar.OE_ShowBuyMarketSellMarket = (bool)DynProperty.GetValue(properties, "property.OE_ShowBuyMarketSellMarket", Toolbar.OE_ShowBuyMarketSellMarket);
            Toolbar.OE_ShowSellBidBuyASk = (bool)DynProperty.GetValue(properties, "property.OE_ShowSellBidBuyASk", Toolbar.OE_ShowSellBidBuyASk);
            Toolbar.OE_AddBidAddAsk = (bool)DynProperty.GetValue(properties, "property.OE_AddBidAddAsk", Toolbar.OE_AddBidAddAsk);
            DynProperty propertyByName = DynProperty.FindProperty(properties, "OE_ClosePos");
            // Each view-button flag changes only when its property is found with a non-null value;
            // a non-bool value there would make the cast throw.
            if (propertyByName != null && propertyByName.Value != null)
            {
                Toolbar.ShowClosePosButton = (bool)propertyByName.Value;
            }
            propertyByName = DynProperty.FindProperty(properties, "OE_ReversePos");
            if (propertyByName != null && propertyByName.Value != null)
            {
                Toolbar.ShowReversePosButton = (bool)propertyByName.Value;
            }
            propertyByName = DynProperty.FindProperty(properties, "OE_CancelBids");
            if (propertyByName != null && propertyByName.Value != null)
            {
                Toolbar.ShowCancelBidsButton = (bool)propertyByName.Value;
            }
            propertyByName = DynProperty.FindProperty(properties, "OE_CancelAsks");
            if (propertyByName != null && propertyByName.Value != null)
            {
                Toolbar.ShowCancelAsksButton = (bool)propertyByName.Value;
            }
            propertyByName = DynProperty.FindProperty(properties, "OE_CancelAll");
            if (propertyByName != null && propertyByName.Value != null)
            {
                Toolbar.ShowCancelAllButton = (bool)propertyByName.Value;
            }
            propertyByName = DynProperty.FindProperty(properties, "ShowOe");
            // ShowOe is applied only when its value really is a bool, and setting Checked then
            // goes through orderEntryButton_CheckedChanged to set Toolbar.Visible.
            if (propertyByName != null && propertyByName.Value is bool)
            {
                orderEntryButton.Checked = (bool)propertyByName.Value;
            }
            // Called once after all flags are set so the Toolbar updates its controls with the
            // complete new configuration.
            Toolbar.UpdateControls();
        }

        public void OnPanelShown()
        {
        }

        public void OnPanelHidden()
        {
        }

        private void showOeOnLadder_Click(object obj, EventArgs sender)
        {
            hideLadderButton.Checked = !hideLadderButton.Checked;
        }
    }
}
