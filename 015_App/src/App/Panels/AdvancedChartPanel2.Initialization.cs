// The instrument series the panel names ChartDataCollection is the program's bar store.
using ChartDataCollection = Charting3.ChartHost;
#region

using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using AccountLookup;
using Bindings2;
using ChartTemplates;
using Charting;
using Controls2;
using Core2;
using Handlers;
using Mvc;
using OrderEntry2;
using Parties;
using Resources;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.controls;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;

#endregion

namespace App.Panels
{
    // The chart's tool strip is the panels' button strip.
    using ButtonPanel = global::Positions.ButtonPanel;
    using App.Shared;
    // The chart model's change keys.
    using ChartModelItem = global::Charting.ChartPropertyKey;
    [ScreenName("AdvancedChartPanel")]
    internal partial class AdvancedChartPanel2
      : ApplicationPanelBase,
        ICommonWindow,
        VisualTradingController,
        IChartHost,
        IModelSource<ChartModelItem>,
        ICommandHandler<ChartsExecutorTarget>,
        IChartQuantityHost
    {
        /// <summary>
        /// Builds the whole panel in one pass: the chart control and its callbacks first, then the
        /// tool strip, whose buttons are each created only when their type is absent from the
        /// ignore list, and finally the order-entry, theme and text setup that needs those controls
        /// to exist.
        /// </summary>
        public override void jbInit()
        {
            // The base setup runs first, so everything below is added on top of whatever the base
            // panel builds.
            base.jbInit();

            Mode = PanelMode.Chart;

            // panel1 is added to Controls before toolBar; WinForms docks the control added later
            // first, so the top tool bar takes its 25 pixels and panel1 fills what is left.
            panel1 = new Panel();
            panel1.Dock = DockStyle.Fill;

            mainChartPanelFiller = new Panel();
            mainChartPanelFiller.Dock = DockStyle.Fill;

            panel1.Controls.Add(mainChartPanelFiller);
            Controls.Add(panel1);

            // The chart has to exist before the callbacks, the view model and the context menu
            // below, since all of them are taken from chartControl.
            chartControl = new global::Charting.AdvancedChartControl(this, FeatureToggles);

            chartControl.Dock = DockStyle.Fill;

            // Changes to the chart's view settings reach the panel through MVCModelItemChanged,
            // keyed by ChartPropertyKey.
            chartControl.ViewSettings.ModelItemChanged += new ChartItems.ItemChangedHandler<ChartPropertyKey>(MVCModelItemChanged);

            // When a new history load finishes, the loaded bar store is handed to ApplyCashUpdate.
            chartControl.LoadHistoryNewFinished += new Action<ChartDataCollection>(ApplyCashUpdate);
            chartControl.AddRefreshCallback(new RefreshHandler(InvokePopulateCallback));
            chartControl.Resize += new EventHandler(OnContentPanelResized);
            // The view model wraps the same ViewSettings object that raises ModelItemChanged
            // above, so both work on one settings instance.
            this._remoteModel = new ChartViewModel(chartControl.ViewSettings);
            this.accountService = new AccountProvider();
            chartControl.ContextMenuOverride = AdvancedChartContextMenu.GetInstance(chartControl);

            InitializeLayout();

            // Registers an empty slot for each chart action that has a localizer key; the
            // ContainsKey check stops Add from being called twice for an action already present.
            foreach (ChartActionType actionEnum in Enum.GetValues(typeof(ChartActionType)))
            {
                if (Localizer.HasKey("AdvancedChartActionEnum." + actionEnum.ToString()) && !chartControl.ActionButtons.ContainsKey(actionEnum))
                {
                    chartControl.ActionButtons.Add(actionEnum, null);
                }
            }
            //顶部按钮工具栏
            toolBar = new ToolBarContainer();
            toolBar.Margin = Padding.Empty;
            // Top and bottom padding are set to 0 here, so the height below works out to 25 + 0 +
            // 0 = 25, the same height as the button strip inside it.
            toolBar.Padding = new Padding(toolBar.Padding.Left, 0, 2, 0);
            toolBar.Dock = DockStyle.Top;
            toolBar.Height = (int)(25 + toolBar.Padding.Top + toolBar.Padding.Bottom);
            Controls.Add(toolBar);

            toolStrip = new ButtonPanel();
            toolStrip.Dock = DockStyle.Top;
            toolStrip.Height = 25;
            toolStrip.TabStop = false;
            toolStrip.Spacing = 1;
            toolBar.Controls.Add(toolStrip);

            // The base ForbiddenButtons getter builds a new list on every read, so the additions
            // below change only this local list.
            var ignoreList = this.ForbiddenButtons;
            // A toolbar button type is hidden when the localizer has a key
            // "AdvancedChartToolbarButtonsType." plus its name; for example, a key for
            // "AdvancedChartToolbarButtonsType.Overlay" keeps the overlay button off the strip.
            foreach (AdvancedChartToolbarButtonsType type in Enum.GetValues(typeof(AdvancedChartToolbarButtonsType)))
            {
                if (Localizer.HasKey("AdvancedChartToolbarButtonsType." + type.ToString()))
                {
                    ignoreList.Add(type);
                }
            }

            // Every block from here on follows the same pattern: the control field is set only
            // when its type is not ignored, so any of these fields can stay null for the panel's
            // lifetime.
            if (!ignoreList.Contains(AdvancedChartToolbarButtonsType.Lookup))
            {
                symbolLookup = new AdvancedSymbolLookup(
                    UserSession.Current,
                    TradeHistory.SubscriptionFlags.AdvancedToolStrip,
                    this
                );
                symbolLookup.Name = "AdvancedChartPanel.symbolsLookup";
                symbolLookup.Size = new Size(150, 25);
                symbolLookup.SymbolChanged += symbolLookup_SelectedItemsChange;
                symbolLookup.TabStop = false;
                toolStrip.Buttons.Add(symbolLookup);
                symbolLookup = symbolLookup;
            }

            if (!ignoreList.Contains(AdvancedChartToolbarButtonsType.AccountLookup))
            {
                // Its enabled state depends on how many accounts it lists, which
                // UpdateAccountLookupState sets after all buttons are added.
                accountLookup = new AccountLookup2();
                accountLookup.Size = new Size(150, 25);
                accountLookup.SelectedItemsChanged += OnAccountListChanged;
                accountLookup.TabStop = false;
                toolStrip.Buttons.Add(accountLookup);
            }

            if (!ignoreList.Contains(AdvancedChartToolbarButtonsType.Overlay))
            {
                overlayButton = new AdvancedButton
                {
                    MainButtonGroupLocation = AdvancedButtonGroupLocation.None,
                    ImageAlign = ContentAlignment.MiddleCenter,
                    Name = "AdvancedChartPanel.overlayButton",
                    Size = new Size(25, 25),
                    TabStop = false
                };
                overlayButton.Click += OnSecondaryChartActionClicked;
                toolStrip.Buttons.Add(overlayButton);
            }

            if (!ignoreList.Contains(AdvancedChartToolbarButtonsType.TFS))
            {
                // Bounds first sets the size to 98 by 25, and the Width line then replaces the 98,
                // so the selector ends up 150 by 25.
                styleControl = new TimeFrameSelector();
                styleControl.TimeFrameChanged += ExecuteTimeframeSelected;
                styleControl.Bounds = new Rectangle(0, 0, 98, 25);
                styleControl.Width = 150;
                styleControl.TabStop = false;
                // The selector is given the chart control as its parent field, not as a WinForms
                // parent; it is added to the tool strip just below.
                styleControl.parent = this.chartControl;
                toolStrip.Buttons.Add(styleControl);
            }

            if (!ignoreList.Contains(AdvancedChartToolbarButtonsType.drawing))
            {
                // The Size line's width of 80 is replaced by Width = 50 further down, so the combo
                // starts 50 pixels wide.
                drawingStyleCombobox = new AdvancedComboBox();
                drawingStyleCombobox.Name = "DrawingSyleCombobox";
                drawingStyleCombobox.Size = new Size(80, 25);
                drawingStyleCombobox.SelectedIndexChanged += OnDrawingTypeChanged;
                // DrawComboItem paints each entry as an icon plus text, so the look depends on
                // that handler as well as the items.
                drawingStyleCombobox.DrawItem += DrawComboItem;
                drawingStyleCombobox.TabStop = false;
                drawingStyleCombobox.Width = 50;
                // The 20 here matches the 20 pixels DrawComboItem shifts the text to the right to
                // make room for the icon; with LeftOffset 4 the offset is 20 + 8 = 28.
                drawingStyleCombobox.ContentWidthOffset = 20 + drawingStyleCombobox.LeftOffset * 2;

                toolStrip.Buttons.Add(drawingStyleCombobox);
            }

            if (!ignoreList.Contains(AdvancedChartToolbarButtonsType.range))
            {
                styleTypeCombobox = new AdvancedComboBox();
                styleTypeCombobox.Name = "RangeComboBox";
                styleTypeCombobox.Size = new Size(80, 25);
                styleTypeCombobox.SelectedIndexChanged += OnComboSelectionChanged;
                styleTypeCombobox.TabStop = false;

                toolStrip.Buttons.Add(styleTypeCombobox);
            }

            if (!ignoreList.Contains(AdvancedChartToolbarButtonsType.lastDateSelector))
            {
                // ForbiddenButtons lists lastDateSelector in the base class, so this block runs
                // only when a derived panel leaves it out of its list.
                lastDateSelector = new AdvancedButton();

                lastDateSelector.Size = new Size(98, 25);

                lastDateSelector.AutoCheckOnClick = true;
                lastDateSelector.AutoExpandOnClick = true;
                lastDateSelector.ShowSubItems = true;

                // Each menu item keeps its untranslated localization key in Tag, which stays the
                // same whatever the display language; both items share one Click handler.
                ToolStripItem tsItem = new ToolStripMenuItem(
                    Localization2.Translate("chart.timeframeselector.Last"))
                {
                    Tag = "chart.timeframeselector.Last"
                };
                tsItem.Click += lastDateSelector_SelectedIndexChanged;
                lastDateSelector.DropDownItems.Add(tsItem);

                tsItem = new ToolStripMenuItem(
                    Localization2.Translate("chart.timeframeselector.Specify"))
                {
                    Tag = "chart.timeframeselector.Specify"
                };
                tsItem.Click += lastDateSelector_SelectedIndexChanged;
                // The button caption starts as the translated "Last" text.
                lastDateSelector.Text = Localization2.Translate("chart.timeframeselector.Last");
                lastDateSelector.DropDownItems.Add(tsItem);
                lastDateSelector.TabStop = false;
                toolStrip.Buttons.Add(lastDateSelector);
            }

            if (!ignoreList.Contains(AdvancedChartToolbarButtonsType.tools))
            {
                toolsButton = new AdvancedButton
                {
                    MainButtonGroupLocation = AdvancedButtonGroupLocation.None,
                    ImageAlign = ContentAlignment.MiddleCenter,
                    Name = "AdvancedChartPanel.toolsButton",
                    Size = new Size(25, 25),
                    Tooltip = Localization2.Translate("chart.ChartSymbolSelector.drawingButton.ToolTip"),
                    ToolStripItemGroupIndex = 0
                };
                toolsButton.Click += OnOptionOneToggled;
                toolStrip.Buttons.Add(toolsButton);
            }

            if (!ignoreList.Contains(AdvancedChartToolbarButtonsType.AnalyseTools))
            {
                // The button is always created, but it is shown only when HasChartFunctionEnabled
                // returns true at this point.
                analyseToolsVisible = HasChartFunctionEnabled();
                analyseToolsButton = new AdvancedButton
                {
                    MainButtonGroupLocation = AdvancedButtonGroupLocation.None,
                    ImageAlign = ContentAlignment.MiddleCenter,
                    Name = "AdvancedChartPanel.analyseToolsButton",
                    Size = new Size(25, 25),
                    Tooltip = Localization2.Translate("chart.ChartSymbolSelector.AnalyseToolsButton.ToolTip"),
                    Visible = analyseToolsVisible,
                    ToolStripItemGroupIndex = 0
                };
                analyseToolsButton.Click += OnCustomItemClicked;
                toolStrip.Buttons.Add(analyseToolsButton);
            }

            if (!ignoreList.Contains(AdvancedChartToolbarButtonsType.indicator))
            {
                //Study button
                addIndicatorButton = new AdvancedButton
                {
                    TabStop = false,
                    MainButtonGroupLocation = AdvancedButtonGroupLocation.None,
                    ImageAlign = ContentAlignment.MiddleCenter,
                    Name = "AdvancedChartPanel.indicatorButton",
                    Size = new Size(25, 25),
                    Tooltip = Localization2.Translate("chart.ChartSymbolSelector.addIndicator.ButtonToolTip"),
                    ToolStripItemGroupIndex = 0
                };
                addIndicatorButton.Click += OnChartActionClicked;
                toolStrip.Buttons.Add(addIndicatorButton);
            }

            if (!ignoreList.Contains(AdvancedChartToolbarButtonsType.objectManager))
            {
                objectManagerButton = new AdvancedButton
                {
                    MainButtonGroupLocation = AdvancedButtonGroupLocation.None,
                    ImageAlign = ContentAlignment.MiddleCenter,
                    Name = "AdvancedChartPanel.objectManagerButton",
                    Size = new Size(25, 25),
                    Tooltip = Localization2.Translate("chart.ChartSymbolSelector.objectManager.ButtonToolTip"),
                    ToolStripItemGroupIndex = 0
                };
                objectManagerButton.Click += OnShowScreenClicked;
                toolStrip.Buttons.Add(objectManagerButton);
            }

            if(!ignoreList.Contains(AdvancedChartToolbarButtonsType.templateList)) {
                // The template button is created only when ChartTemplateMenu.createTemplateCaption
                // is false, on top of the ignore-list check.
                if(!ChartTemplateMenu.createTemplateCaption) {
                    templateListButton = new AdvancedButton
                    {
                        AutoCheckOnClick = true,
                        MainButtonGroupLocation = AdvancedButtonGroupLocation.None,
                        ImageAlign = ContentAlignment.MiddleCenter,
                        Name = "AdvancedChartPanel.templateListButton",
                        Size = new Size(25, 25),
                        Tooltip = Localization2.Translate("chart.TemplateList.CreateTemplate.Tooltip"),
                        ToolStripItemGroupIndex = 0
                    };

                    templateListButton.Click += OnCheckedButtonClicked;
                    toolStrip.Buttons.Add(templateListButton);
                }
            }

            // Mouse trading needs all three conditions: not ignored, not in read-only mode, and
            // trading not disabled on the chart control.
            if (!ignoreList.Contains(AdvancedChartToolbarButtonsType.mouseTrade)
                && !Utils.IsReadOnlyMode
                && !global::Charting.AdvancedChartControl.TradingDisabled)
            {
                //单鼠标下单按键
                mouseTradeButton = new AdvancedButton
                {
                    MainButtonGroupLocation = AdvancedButtonGroupLocation.None,
                    ImageAlign = ContentAlignment.MiddleCenter,
                    Tooltip = Localization2.Translate("chart.ChartSymbolSelector.mouseTradeButton.ToolTip"),
                    Name = "AdvancedChartPanel.mouseTradeButton",
                    Size = new Size(25, 25),
                    ToolStripItemGroupIndex = 0
                };
                mouseTradeButton.Click += MouseTradeClick;
                // Click sends the toggle action to the chart, while CheckedChanged copies the
                // button's checked state into the mouse-trade controller.
                mouseTradeButton.CheckedChanged += SyncMouseTradeChecked;
                // Mouse trade and order entry are the two buttons pinned to the right side of the
                // strip.
                ButtonPanel.SetToolbarPanelAlignment(mouseTradeButton, AutoHideToolstripPanelAlignment.Right);
                toolStrip.Buttons.Add(mouseTradeButton);
            }

            // Order entry is gated by the same three conditions as mouse trading.
            if (!ignoreList.Contains(AdvancedChartToolbarButtonsType.oe)
                && !Utils.IsReadOnlyMode
                && !global::Charting.AdvancedChartControl.TradingDisabled
                )
            {
                //add OE to advanced chart
                oeButton = new AdvancedButton
                {
                    IsTradingButton = true,
                    MainButtonGroupLocation = AdvancedButtonGroupLocation.None,
                    ImageAlign = ContentAlignment.MiddleCenter,
                    Tag = "OrderEntry",
                    Tooltip = Localization2.Translate("chart.ChartSymbolSelector.oeButton.ToolTip"),
                    Name = "AdvancedChartPanel.oeButton",
                    Size = new Size(25, 25),
                    ToolStripItemGroupIndex = 0
                };

                oeButton.Click += OnOptionTwoToggled;

                ButtonPanel.SetToolbarPanelAlignment(oeButton, AutoHideToolstripPanelAlignment.Right);

                toolStrip.Buttons.Add(oeButton);
            }

            // These calls run only after all buttons are added, so the account lookup state and
            // the strip layout cover the final set of controls.
            UpdateAccountLookupState();
            InitializeCustomToolstripItem();
            UpdateToolBarLayout();

            InitializeOESystem();

            // This check uses only the ignore list, not the read-only and trading flags that gate
            // the mouse-trade button above.
            if (!ignoreList.Contains(AdvancedChartToolbarButtonsType.mouseTrade)) {
                InitializeBindedOrders();
            }

            // Theme and localization run last, after every control above has been created.
            IsLogScaleEnabled = false;
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Paints one drawing-type entry as an icon followed by its text, and draws nothing for any
        /// other sender or event-args type.
        /// </summary>
        private void DrawComboItem(object sender, DrawItemEventArgs e) 
        {
            // The combo paints its items through CustomDrawEventArgs (on its face or in its list).
            var eApt = e as global::AdvancedControls.CustomDrawEventArgs;
            AdvancedComboBox cbx = sender as AdvancedComboBox;
            // Only CustomDrawEventArgs raised by an AdvancedComboBox are handled; anything else
            // leaves the item unpainted.
            if (eApt == null || cbx == null)
                return;
            cbx.DrawSelectItemBackground(e);
            // Each item is a Utils.ComboItem whose value holds an AdvancedChartDrawingType, so any
            // other item type makes these casts throw.
            Utils.ComboItem itemVe = (Utils.ComboItem)cbx.Items[e.Index];
            AdvancedChartDrawingType layer = (AdvancedChartDrawingType)itemVe.value;
            // The icon differs for the selected and unselected states.
            Bitmap oBitmap = GetDrawingIcon(layer, eApt.IsSelected);
            Rectangle rect = e.Bounds;
            // The icon is centered vertically with integer division; with a 25-pixel row and a
            // 16-pixel icon it sits (25 - 16) / 2 = 4 pixels down.
            Rectangle imageRect = new Rectangle(rect.X + cbx.LeftOffset, rect.Y + (rect.Height - oBitmap.Height)/2, oBitmap.Width, oBitmap.Height);
            e.Graphics.DrawImageUnscaledAndClipped(oBitmap,imageRect);
            // The text starts 20 pixels past the left offset, leaving room for the icon drawn just
            // before it.
            rect.X += 20 + cbx.LeftOffset;
            var font = AppContext2.Instance.GetFonts().GetBoldMiddle();
            rect.Y += (rect.Height - font.Height) / 2;
            // On the combo's face (the edit area) only the icon is drawn, while list entries show
            // both icon and text.
            if (!eApt.IsEditArea)
            {
                // The brush is made from the item's fore color and disposed right after drawing.
                using (var brush = new SolidBrush(e.ForeColor))
                {
                    e.Graphics.DrawString(itemVe.Text, font, brush, rect, StringFormat.GenericDefault);
                }
            }
        }

        /// <summary>
        /// Sets whether the account lookup is enabled, based on how many accounts it lists.
        /// </summary>
        private void UpdateAccountLookupState()
        {
            // Invoke runs the same method synchronously on the UI thread and returns, so the code
            // below always runs on that thread.
            if (ComboBoxHelper.UiThreadControl.InvokeRequired)
            {
                ComboBoxHelper.UiThreadControl.Invoke(new Action(UpdateAccountLookupState));
                return;
            }

            // Nothing changes when the lookup was never created or showMarginPosition is false.
            if (accountLookup == null || !this.showMarginPosition)
            {
                return;
            }
            var accountCount = accountLookup.Items.Count;

            // The lookup is enabled only with two or more accounts; with zero or one it is
            // disabled, since there is nothing to pick from.
            if (accountCount > 1)
            {
                accountLookup.ShowEnabled = true;
            }
            else
            {
                accountLookup.ShowEnabled = false;
            }
        }

        /// <summary>
        /// Copies the button's checked state into the controller's showPopupMenu flag; if the
        /// controller is null, the change is dropped.
        /// </summary>
        private void SyncMouseTradeChecked(object sender, EventArgs e)
        {
            if (mouseTradeController != null)
            {
                mouseTradeController.showPopupMenu = mouseTradeButton.Checked;
            }
        }

        /// <summary>
        /// A click does not toggle anything here; it sends a ToggleMouseTradeMenu action through
        /// the chart's action processor.
        /// </summary>
        private void MouseTradeClick(object sender, EventArgs e)
        {
            chartControl.ActionProcessor.ProcessAdvancedChartAction(ChartAction.CreateInstance(ChartActionType.ToggleMouseTradeMenu, null, true), false);
        }

        /// <summary>
        /// These button types are always hidden, whatever the localizer keys say; the base list
        /// holds only lastDateSelector, and derived panels can override it.
        /// </summary>
        protected virtual List<AdvancedChartToolbarButtonsType> ForbiddenButtons
        {
            get
            {
                return new List<AdvancedChartToolbarButtonsType>{
                    AdvancedChartToolbarButtonsType.lastDateSelector
                };
            }
        }
    }
}
