/*
 * Builds the chart panel's control tree: two nested fill panels, the chart control, and a top
 * toolbar whose controls exist only when their button type is neither in ForbiddenButtons nor
 * hidden by a localization key. jbInit fixes the build order: base init, chart creation and event
 * wiring, registration of hidden chart actions, toolbar population, then account-lookup
 * visibility, selector and toolbar state, order entry, theme and localization. The remaining
 * methods are handlers the toolbar uses. They owner-draw drawing-style items, show the account
 * lookup only when there is a real choice, and pass mouse-trade state to the chart.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.util;
using AccountLookup;
using AppSettings;
using CoreTypes;
using Localization;
using OrderEntry;
using Templates;
using Ui2;
using WidgetKit;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

namespace Panels
{
    [ControlName("AdvancedChartPanel")]
    public partial class AdvancedChartPanel2 : ApplicationPanel, Localization.IChartPanelHost, IChartPanelHost, ModelBinding.IPanelDataSource<ChartModelItem>
    {
        /// <summary>
        /// Runs once to build the panel. Each later step relies on fields set by earlier ones, so
        /// statements should not be reordered across the chart, toolbar and initializer sections.
        /// </summary>
        public override void jbInit()
        {
            base.jbInit();
            panelFlags = PanelFlags.multipleObjects;
            outerPanel = new Panel();
            outerPanel.Dock = DockStyle.Fill;
            contentPanel = new Panel();
            contentPanel.Dock = DockStyle.Fill;
            outerPanel.Controls.Add(contentPanel);
            Controls.Add(outerPanel);
            // The cast picks the Localization.IChartPanelHost view of this panel, because the
            // class implements two interfaces named IChartPanelHost.
            advancedChart = new IAdvancedChart((Localization.IChartPanelHost)this, dataProvider);
            advancedChart.Dock = DockStyle.Fill;
            // Subscribed before Initialize, so any model change raised during Initialize already
            // reaches MVCModelItemChanged.
            advancedChart.Model.ModelItemChanged += MVCModelItemChanged;
            advancedChart.Initialize(ApplyCashItem);
            advancedChart.SetSymbolImplementation(InvokePendingCallback);
            advancedChart.SubscribeEditorLeave(OnEditorLeave);
            // Wraps the model of the chart just created, so it must come after the chart is
            // constructed.
            chartObjects = new ChartObjectCollection(advancedChart.Model);
            canvasInteraction = new ChartCanvasInteraction();
            advancedChart.ConfigurationManager = ChartConfigurationFactory.Create(advancedChart);
            SetupChart();
            // For every action kind whose key "AdvancedChartActionEnum.<name>" is hidden, a null
            // entry is registered under that kind. For example, a hidden MouseTrade key yields
            // Actions[MouseTrade] = null. The ContainsKey check keeps Add from being called for a
            // key that is already present.
            foreach (ChartActionKind str in System.Enum.GetValues(typeof(ChartActionKind)))
            {
                if (Localizer.IsHidden(string.Concat("AdvancedChartActionEnum.", str.ToString())) && !advancedChart.Actions.ContainsKey(str))
                    advancedChart.Actions.Add(str, null);
            }
            toolbarContainer = new AdvancedPanel();
            toolbarContainer.Margin = Padding.Empty;
            // Keeps the existing left padding, zeroes top and bottom and sets right to 2. With top
            // and bottom at 0, the height below works out to 25 + 0 + 0 = 25, matching the
            // toolbar.
            toolbarContainer.Padding = new Padding(toolbarContainer.Padding.Left, 0, 2, 0);
            toolbarContainer.Dock = DockStyle.Top;
            toolbarContainer.Height = 25 + toolbarContainer.Padding.Top + toolbarContainer.Padding.Bottom;
            // It is added after outerPanel, so it sits lower in the z-order. WinForms docks it
            // first, and outerPanel fills the space left beneath it.
            Controls.Add(toolbarContainer);
            toolbar = new AutoHideToolstrip();
            toolbar.Dock = DockStyle.Top;
            toolbar.Height = 25;
            toolbar.TabStop = false;
            toolbar.VisibleGroups = 1;
            toolbarContainer.Controls.Add(toolbar);
            // ForbiddenButtons builds a new list on each get, so the additions below change only
            // this local copy. The default list already holds lastDateSelector, so the last-date
            // button is skipped unless a subclass returns a list without it.
            List<AdvancedChartToolbarButtonsType> toolbarButtonsTypeList = ForbiddenButtons;
            // Any button type whose "AdvancedChartToolbarButtonsType.<name>" key is hidden joins
            // the exclusions. Duplicates are harmless because the list is only queried with
            // Contains.
            foreach (AdvancedChartToolbarButtonsType toolbarButtonsType in System.Enum.GetValues(typeof(AdvancedChartToolbarButtonsType)))
            {
                if (Localizer.IsHidden(string.Concat("AdvancedChartToolbarButtonsType.", toolbarButtonsType.ToString())))
                    toolbarButtonsTypeList.Add(toolbarButtonsType);
            }
            // Each block below follows the same pattern: if the type is not excluded, create the
            // control, wire its events and add it to the toolbar. Otherwise its field is not
            // assigned here.
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.Lookup))
            {
                TitleLabel = new AdvancedSymbolLookup(dataProvider.FunctionAccess);
                TitleLabel.Size = new Size(150, 25);
                TitleLabel.SymbolSelected += symbolLookup_SelectedItemsChange;
                TitleLabel.TabStop = false;
                toolbar.Panels.Add(TitleLabel);
                // The symbol lookup also becomes the active lookup.
                activeLookup = TitleLabel;
            }
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.AccountLookup))
            {
                // Whether this control is shown is decided later by UpdateAccountLookupVisibility,
                // based on how many accounts it lists.
                accountLookup = new AdvancedAccountLookup();
                accountLookup.Size = new Size(150, 25);
                accountLookup.SelectedItemsChanged += OnAccountChanged;
                accountLookup.TabStop = false;
                toolbar.Panels.Add(accountLookup);
            }
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.Overlay))
            {
                overlayButton = new AdvancedButton();
                overlayButton.Size = new Size(25, 25);
                overlayButton.AdvancedButtonStyle = AdvancedButtonStyle.Standard;
                overlayButton.Click += OverlayButtonClick;
                overlayButton.TabStop = false;
                toolbar.Panels.Add(overlayButton);
            }
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.TFS))
            {
                timeFrameSelector = new TimeFrameSelector();
                timeFrameSelector.TimeFrameSeriesChanged += OnTimeFrameSeriesChanged;
                // Width 150, set on the next line, overrides the 98 given here, so the selector
                // ends up 150 wide.
                timeFrameSelector.Bounds = new Rectangle(0, 0, 98, 25);
                timeFrameSelector.Width = 150;
                timeFrameSelector.TabStop = false;
                timeFrameSelector.Chart = advancedChart;
                toolbar.Panels.Add(timeFrameSelector);
            }
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.drawing))
            {
                drawingStyleComboBox = new AdvancedComboBox();
                drawingStyleComboBox.Name = "DrawingSyleCombobox";
                drawingStyleComboBox.Size = new Size(80, 25);
                drawingStyleComboBox.SelectedIndexChanged += DrawingStyleSelectedIndexChanged;
                drawingStyleComboBox.DrawItem += DrawingStyleItemDraw;
                drawingStyleComboBox.TabStop = false;
                // Overrides the width of 80 from Size, so the combo box is 50 wide on the toolbar.
                drawingStyleComboBox.Width = 50;
                drawingStyleComboBox.DropDownMode = DropDownFormWidthMode.WithoutSizeRestrictions;
                drawingStyleComboBox.ContentWidthOffset = 36;
                toolbar.Panels.Add(drawingStyleComboBox);
            }
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.range))
            {
                rangeComboBox = new AdvancedComboBox();
                rangeComboBox.Name = "RangeComboBox";
                rangeComboBox.Size = new Size(80, 25);
                rangeComboBox.SelectedIndexChanged += RangeSelectedIndexChanged;
                rangeComboBox.TabStop = false;
                toolbar.Panels.Add(rangeComboBox);
            }
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.lastDateSelector))
            {
                lastDateButton = new AdvancedButton();
                lastDateButton.Size = new Size(98, 25);
                lastDateButton.AutoCheckOnClick = true;
                lastDateButton.AutoExpandOnClick = true;
                lastDateButton.ShowSubItems = true;
                // Both menu items share one click handler. Each Tag holds the untranslated
                // localization key, which stays the same whatever the display language.
                System.Windows.Forms.ToolStripItem toolStripItem = (System.Windows.Forms.ToolStripItem)new ToolStripMenuItem(Localizer.Translate("chart.timeframeselector.Last"))
                {
                    Tag = (object)"chart.timeframeselector.Last"
                };
                toolStripItem.Click += new System.EventHandler(this.lastDateSelector_SelectedIndexChanged);
                lastDateButton.DropDownItems.Add(toolStripItem);
                toolStripItem = (System.Windows.Forms.ToolStripItem)new ToolStripMenuItem(Localizer.Translate("chart.timeframeselector.Specify"))
                {
                    Tag = (object)"chart.timeframeselector.Specify"
                };
                toolStripItem.Click += new System.EventHandler(this.lastDateSelector_SelectedIndexChanged);
                // The button starts out captioned with the translated "Last" text.
                lastDateButton.Text = Localizer.Translate("chart.timeframeselector.Last");
                lastDateButton.DropDownItems.Add(toolStripItem);
                lastDateButton.TabStop = false;
                toolbar.Panels.Add(lastDateButton);
            }
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.tools))
            {
                drawingToolsButton = new AdvancedButton()
                {
                    AdvancedButtonStyle = AdvancedButtonStyle.Standard,
                    ImageAlign = ContentAlignment.MiddleCenter,
                    Size = new Size(25, 25),
                    Tooltip = Localizer.Translate("chart.ChartSymbolSelector.drawingButton.ToolTip"),
                    ToolStripItemGroupIndex = 0
                };
                drawingToolsButton.Click += new System.EventHandler(DrawingToolsButtonClick);
                toolbar.Panels.Add((System.Windows.Forms.Control)drawingToolsButton);
            }
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.AnalyseTools))
            {
                // Computed once here. The analyse-tools button is visible only if any chart
                // function is available at build time.
                hasChartFunctions = HasAnyChartFunction();
                analyseToolsButton = new AdvancedButton()
                {
                    AdvancedButtonStyle = AdvancedButtonStyle.Standard,
                    ImageAlign = ContentAlignment.MiddleCenter,
                    Size = new Size(25, 25),
                    Tooltip = Localizer.Translate("chart.ChartSymbolSelector.AnalyseToolsButton.ToolTip"),
                    Visible = hasChartFunctions,
                    ToolStripItemGroupIndex = 0
                };
                analyseToolsButton.Click += new System.EventHandler(AnalyseToolsButtonClick);
                toolbar.Panels.Add((System.Windows.Forms.Control)analyseToolsButton);
            }
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.indicator))
            {
                indicatorButton = new AdvancedButton();
                indicatorButton.TabStop = false;
                indicatorButton.AdvancedButtonStyle = AdvancedButtonStyle.Standard;
                indicatorButton.ImageAlign = ContentAlignment.MiddleCenter;
                indicatorButton.Size = new Size(25, 25);
                indicatorButton.Tooltip = Localizer.Translate("chart.ChartSymbolSelector.addIndicator.ButtonToolTip");
                indicatorButton.Click += new System.EventHandler(IndicatorButtonClick);
                indicatorButton.ToolStripItemGroupIndex = 0;
                toolbar.Panels.Add((System.Windows.Forms.Control)indicatorButton);
            }
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.objectManager))
            {
                objectManagerButton = new AdvancedButton();
                objectManagerButton.AdvancedButtonStyle = AdvancedButtonStyle.Standard;
                objectManagerButton.ImageAlign = ContentAlignment.MiddleCenter;
                objectManagerButton.Size = new Size(25, 25);
                objectManagerButton.Tooltip = Localizer.Translate("chart.ChartSymbolSelector.objectManager.ButtonToolTip");
                objectManagerButton.Click += new System.EventHandler(ObjectManagerButtonClick);
                objectManagerButton.ToolStripItemGroupIndex = 0;
                toolbar.Panels.Add((System.Windows.Forms.Control)objectManagerButton);
            }
            // Also requires that templates are not globally disabled.
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.templateList) && !TemplateRestrictions.TemplatesDisabled)
            {
                templateButton = new AdvancedButton()
                {
                    AdvancedButtonStyle = AdvancedButtonStyle.Standard,
                    AutoCheckOnClick = true,
                    ImageAlign = ContentAlignment.MiddleCenter,
                    Size = new Size(25, 25),
                    Tooltip = Localizer.Translate("chart.TemplateList.CreateTemplate.Tooltip"),
                    ToolStripItemGroupIndex = 0
                };
                templateButton.Click += new System.EventHandler(TemplateButtonClick);
                toolbar.Panels.Add((System.Windows.Forms.Control)templateButton);
            }
            // Trading buttons also require that the branding is not view-only and chart trading is
            // not disabled. The button is aligned to the right edge of the toolbar.
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.mouseTrade) && !BrandingSettings.IsViewOnly() && !IAdvancedChart.TradingDisabled)
            {
                mouseTradeButton = new AdvancedButton();
                mouseTradeButton.AdvancedButtonStyle = AdvancedButtonStyle.Standard;
                mouseTradeButton.ImageAlign = ContentAlignment.MiddleCenter;
                mouseTradeButton.Tooltip = Localizer.Translate("chart.ChartSymbolSelector.mouseTradeButton.ToolTip");
                mouseTradeButton.Size = new Size(25, 25);
                mouseTradeButton.Click += new System.EventHandler(MouseTradeClick);
                mouseTradeButton.CheckedChanged += new System.EventHandler(MouseTradeCheckedChanged);
                mouseTradeButton.ToolStripItemGroupIndex = 0;
                AutoHideToolstrip.SetPanelAlignment(mouseTradeButton, AutoHideToolstripPanelAlignment.Right);
                toolbar.Panels.Add((System.Windows.Forms.Control)mouseTradeButton);
            }
            // Gated like the mouse-trade button. It is also marked as a trading button and tagged
            // "OrderEntry".
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.oe) && !BrandingSettings.IsViewOnly() && !IAdvancedChart.TradingDisabled)
            {
                orderEntryButton = new AdvancedButton()
                {
                    IsTradingButton = true,
                    AdvancedButtonStyle = AdvancedButtonStyle.Standard,
                    ImageAlign = ContentAlignment.MiddleCenter,
                    Tag = (object)"OrderEntry",
                    Tooltip = Localizer.Translate("chart.ChartSymbolSelector.oeButton.ToolTip"),
                    Size = new Size(25, 25)
                };
                orderEntryButton.Click += new System.EventHandler(OrderEntryButtonClick);
                orderEntryButton.ToolStripItemGroupIndex = 0;
                AutoHideToolstrip.SetPanelAlignment(orderEntryButton, AutoHideToolstripPanelAlignment.Right);
                toolbar.Panels.Add((System.Windows.Forms.Control)orderEntryButton);
            }
            // Runs after the toolbar is populated, so accountLookup is already set when its type
            // is not excluded.
            UpdateAccountLookupVisibility();
            InitializeSelectors();
            RefreshToolBarState();
            InitializeOESystem();
            // Gated only by the exclusion list, not by the view-only or trading checks that gate
            // the mouse-trade button. It can therefore run even when mouseTradeButton was not
            // created.
            if (!toolbarButtonsTypeList.Contains(AdvancedChartToolbarButtonsType.mouseTrade))
                AddOrderPanelToContent();
            IsTradesBinded = false;
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Owner-draws one drawing-style entry: the tool icon at left, then the item text in bold
        /// unless the combo box is in compact mode, which shows the icon only.
        /// </summary>
        private void DrawingStyleItemDraw(object sender, DrawItemEventArgs e)
        {
            IAdvancedDrawItemEventArgs drawItemEventArgs = (object)e as IAdvancedDrawItemEventArgs;
            AdvancedComboBox advancedComboBox = sender as AdvancedComboBox;
            // Does nothing unless both the event args and the sender are the advanced types this
            // drawing needs.
            if (drawItemEventArgs == null || advancedComboBox == null)
                return;
            advancedComboBox.DrawSelectItemBackground(e);
            // The item at e.Index is read as a ComboItem whose value holds the drawing type used
            // to pick the icon.
            Utils.ComboItem comboItem = (Utils.ComboItem)((System.Collections.ArrayList)advancedComboBox.Items)[e.Index];
            AdvancedChartNamespace.AdvancedChartDrawingType index = (AdvancedChartNamespace.AdvancedChartDrawingType)comboItem.value;
            Bitmap imageAbstract = GetToolIcon(index, drawItemEventArgs.ShowOptions());
            Rectangle bounds = e.Bounds;
            // The icon is drawn 8 px from the left and centred vertically. For example, bounds
            // height 25 and icon height 16 give an offset of (25 - 16) / 2 = 4 by integer
            // division.
            e.Graphics.DrawImageUnscaled(imageAbstract, bounds.X + 8, bounds.Y + (bounds.Height - imageAbstract.Height) / 2);
            // Text starts 28 px in, clear of the icon.
            bounds.X += 28;
            Font bold = ThemeManager.Current2().ThemePalette.Font_12px_bold;
            bounds.Y += (bounds.Height - bold.Height) / 2;
            if (drawItemEventArgs.IsCompact())
                return;
            // The brush uses the item's foreground colour and is disposed as soon as the text is
            // drawn.
            using (SolidBrush foreBrush = new SolidBrush(e.ForeColor))
                e.Graphics.DrawString(comboItem.Text, bold, (Brush)foreBrush, (RectangleF)bounds, StringFormat.GenericDefault);
        }

        /// <summary>
        /// Shows the account lookup only when it lists more than one account. One or zero accounts
        /// leave nothing to choose, so the lookup is hidden.
        /// </summary>
        private void UpdateAccountLookupVisibility()
        {
            // When called off the UI thread, it re-runs itself through Invoke on
            // ComboHelper.SyncControl's thread and returns after that call completes.
            if (ComboHelper.SyncControl.InvokeRequired)
            {
                ComboHelper.SyncControl.Invoke((Delegate)new Action(UpdateAccountLookupVisibility));
            }
            else
            {
                // Nothing changes if the lookup was never created or the lookup is disabled, so
                // its visibility is left as it was.
                if (this.accountLookup == null || !this.accountLookupEnabled)
                    return;
                if (((System.Collections.ArrayList)this.accountLookup.Items).Count > 1)
                    this.accountLookup.Visible = true;
                else
                    this.accountLookup.Visible = false;
            }
        }

        /// <summary>
        /// Mirrors the toggle state of the mouse-trade button into the chart control. It does
        /// nothing while there is no chart control.
        /// </summary>
        private void MouseTradeCheckedChanged(object sender, EventArgs e)
        {
            if (this.chartControl == null)
                return;
            this.chartControl.MouseTradeEnabled = this.mouseTradeButton.Checked;
        }

        /// <summary>
        /// Routes the click through the chart's action processor as a MouseTrade action instead of
        /// changing the chart directly.
        /// </summary>
        private void MouseTradeClick(object sender, EventArgs e)
        {
            this.advancedChart.ActionProcessor.ProcessAdvancedChartAction(ChartAction.Create(ChartActionKind.MouseTrade, (object)null, true), false);
        }

        /// <summary>
        /// Button types the toolbar never builds. Subclasses can override it to change the set, and
        /// jbInit extends the returned list with types hidden by localization.
        /// </summary>
        protected virtual List<AdvancedChartToolbarButtonsType> ForbiddenButtons
        {
            get
            {
                return new List<AdvancedChartToolbarButtonsType>()
        {
          AdvancedChartToolbarButtonsType.lastDateSelector
        };
            }
        }
    }
}
