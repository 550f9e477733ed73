/*
 * Builds a trading view with a strategy-list column and a two-tab chart/performance area side by
 * side on top, and a five-tab area along the bottom, separated by splitters. InitializeComponent
 * creates and docks the controls. The constructor then hides each content panel, docks it to fill,
 * and binds it to a tab item before calling Localize and ThemeChanged. ThemeChanged paints every
 * panel from the current palette and needs the chart tab item to exist already. onStrategySelect
 * remembers the table supplied by a DockManager sender and refreshes it, and ReleaseView drops
 * that reference and disposes the control.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using ck;
using Panels;
using AppSettings;
using Localization;


namespace OrderEntry
{
    /// <summary>
    /// TSLControl control.
    /// </summary>
    public partial class TslControl : UserControl, ISkinnable, ILocalizable
    {
        /// <summary>
        /// Create TSL Control
        /// </summary>
        public TslControl()
        {
            InitializeComponent();
            // Replaces the MiddleLeft alignment set in InitializeComponent, so the 16x16 icon sits
            // centred in the 25-pixel-wide button.
            addStrategyButton.ImageAlign = ContentAlignment.MiddleCenter;

            // Every content panel starts hidden and docked to fill, so panels sharing a parent
            // overlap exactly, and each is reached only through the tab item it is attached to
            // below.
            tradesNewPanel.Visible = false;
            tradesNewPanel.Dock = DockStyle.Fill;
            ordersNewPanel.Visible = false;
            ordersNewPanel.Dock = DockStyle.Fill;
            positionsNewPanel.Visible = false;
            positionsNewPanel.Dock = DockStyle.Fill;
            orderBookNewPanel.Visible = false;
            orderBookNewPanel.Dock = DockStyle.Fill;
            logNewPanel.Visible = false;
            logNewPanel.Dock = DockStyle.Fill;
            chartNewPanel.Visible = false;
            chartNewPanel.Dock = DockStyle.Fill;
            perfomanceNewPanel.Visible = false;
            perfomanceNewPanel.Dock = DockStyle.Fill;

            topLeftTabStrip.addButton.Visible = false;
            topLeftTabStrip.LeftPadding = 0;
            topLeftTabStrip.DrawBottomLine = true;

            // The chart tab is kept in a field rather than a local because ThemeChanged later sets
            // its action images, and it is the only tab that allows an action button.
            chartTabItem = new AdvancedTabItem(Localizer.GetString("Panels.BackTester.chartTabItem"));
            chartTabItem.AttachedControl = chartNewPanel;
            chartTabItem.AllowClose = false;
            chartTabItem.AllowActionButton = true;
            topLeftTabStrip.TabItems.Add(chartTabItem);
            AdvancedTabItem tabItem2 = new AdvancedTabItem(Localizer.GetString("Panels.BackTester.pefomanceTabItem"));
            tabItem2.AttachedControl = perfomanceNewPanel;
            tabItem2.AllowClose = false;
            topLeftTabStrip.TabItems.Add(tabItem2);
            // Index 0 selects the chart tab, which was added first.
            topLeftTabStrip.SelectedTabIndex = 0;


            // This strip is docked at the top of bottomPanel and holds the five tabs added below,
            // in order: positions, trades, orders, the tab attached to orderBookNewPanel, and
            // logs.
            topRightTabStrip.addButton.Visible = false;
            topRightTabStrip.LeftPadding = 0;
            topRightTabStrip.DrawBottomLine = true;


            AdvancedTabItem tabItem = new AdvancedTabItem(Localizer.GetString("panel.positions"));
            tabItem.AttachedControl = positionsNewPanel;
            tabItem.AllowClose = false;
            topRightTabStrip.TabItems.Add(tabItem);
            AdvancedTabItem tabItem0 = new AdvancedTabItem(Localizer.GetString("Panels.BackTester.tradesTabItem"));
            tabItem0.AttachedControl = tradesNewPanel;
            tabItem0.AllowClose = false;
            topRightTabStrip.TabItems.Add(tabItem0);
            AdvancedTabItem tabItem3 = new AdvancedTabItem(Localizer.GetString("panel.orders"));
            tabItem3.AttachedControl = ordersNewPanel;
            tabItem3.AllowClose = false;
            topRightTabStrip.TabItems.Add(tabItem3);
            AdvancedTabItem tabItem1 = new AdvancedTabItem(Localizer.GetString("Panels.BackTester.ordersTabItem"));
            tabItem1.AttachedControl = orderBookNewPanel;
            tabItem1.AllowClose = false;
            topRightTabStrip.TabItems.Add(tabItem1);
            AdvancedTabItem tabItem4 = new AdvancedTabItem(Localizer.GetString("Panels.BackTester.logsTabItem"));
            tabItem4.AttachedControl = logNewPanel;
            tabItem4.AllowClose = false;
            topRightTabStrip.TabItems.Add(tabItem4);
            // Index 0 selects the positions tab.
            topRightTabStrip.SelectedTabIndex = 0;

            this.Localize();
            // Must run after chartTabItem is assigned, since ThemeChanged dereferences it.
            this.ThemeChanged();
        }

        void onStrategySelect(object sender, EventArgs e)
        {

            // The previously current table is refreshed before being replaced. If the sender is
            // not a DockManager, currentTable stays the same and is simply refreshed twice.
            if (currentTable != null && currentTable is ApplicationPanel)
            {
                ((ApplicationPanel)currentTable).chart.chartPanel.Refresh();
                ((ApplicationPanel)currentTable).Refresh();
            }

            if (sender is DockManager)
            {
                currentTable = ((DockManager)sender).Table;
            }

            if (currentTable != null && currentTable is ApplicationPanel)
            {
                ((ApplicationPanel)currentTable).chart.chartPanel.Refresh();
                ((ApplicationPanel)currentTable).Refresh();
            }
        }

        void chartPanelButton_MouseClick(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Localize all captions
        /// </summary>
        public void Localize()
        {
            // Both values are overwritten on each call, so calling this again after a language
            // change just replaces the old captions.
            ToolTipHelper.ToolTipService().SetToolTip(addStrategyButton, Localizer.GetString("builder.ribbon.enviroment.AddStrategy"), false, false);
            strategyListLabel.Text = Localizer.GetString("panels.AutoTradingPanel.StrtegyList");
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
        }

        /// <summary>
        /// Destroy component
        /// </summary>
        public void ReleaseView()
        {
            // Clears the reference first, so no later refresh reaches a table that belonged to
            // this view. After Dispose the control must not be reused.
            currentTable = null;
            this.Dispose(true);
        }

        /// <summary>
        /// Apply color scheme
        /// </summary>
        public void ThemeChanged()
        {
            Image img = ThemeManager.Current2().ThemePalette.GetBitmap("common_icons.16x16_icon_add.png", false);
            // The same icon serves for all five image states passed here.
            addStrategyButton.ApplyImages(img, img, img, img, img, null, false);

            // The normal-state brush is the table-row colour, the same colour given to
            // addStrategyButtonPanel below, so the idle button blends into its strip. The hover
            // brush also serves for the fourth state.
            addStrategyButton.ApplyCustomBackgroundStyle(ThemeManager.Current2().ThemePalette.TableRowBackColorBrush,
                                                  ThemeManager.Current2().ThemePalette.Button_Toolbar_BackgroundHoverBrush,
                                                  ThemeManager.Current2().ThemePalette.Button_Toolbar_BackgroundDisableBrush,
                                                  ThemeManager.Current2().ThemePalette.Button_Toolbar_BackgroundHoverBrush,
                                                  ThemeManager.Current2().ThemePalette.Button_Toolbar_BackgroundCeckedHoverBrush);

            strategyListLabelPanel.BackColor = ThemeManager.Current2().ThemePalette.TableHeaderBackColor;
            addStrategyButtonPanel.BackColor = ThemeManager.Current2().ThemePalette.TableRowBackColor;
            addStrategyButtonPanel.advButtonsPanel.ApplyColor(ThemeManager.Current2().ThemePalette.Window_BackgroundColor);
            chartPerfomancePanel.BorderColor.ApplyColor(ThemeManager.Current2().ThemePalette.TabFrameOuterBorder);
            chartPerfomancePanel.TabPageBorderColor.ApplyColor(ThemeManager.Current2().ThemePalette.TabFrameOuterBorder);
            // The inner border's default colour is set to the outer-border colour, while its
            // applied colour is the inner-border colour.
            chartPerfomancePanel.InnerBorderColor.DefaultColor = ThemeManager.Current2().ThemePalette.TabFrameOuterBorder;
            chartPerfomancePanel.InnerBorderColor.ApplyColor(ThemeManager.Current2().ThemePalette.TabFrameInnerBorder);


            // The chained assignment gives the outer and inner chart panels the same window
            // background.
            chartPerfomanceMainPanel.BackColor = chartPerfomancePanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            blotterMainPanel.BorderColor.ApplyColor(ThemeManager.Current2().ThemePalette.TabFrameOuterBorder);
            blotterMainPanel.TabPageBorderColor.ApplyColor(ThemeManager.Current2().ThemePalette.TabFrameOuterBorder);
            blotterMainPanel.InnerBorderColor.DefaultColor = ThemeManager.Current2().ThemePalette.TabFrameOuterBorder;
            blotterMainPanel.InnerBorderColor.ApplyColor(ThemeManager.Current2().ThemePalette.TabFrameInnerBorder);

            // Every container gets the window background, which replaces the placeholder colours
            // set in InitializeComponent.
            blotterMainPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            chartNewPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            perfomanceNewPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            positionsNewPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            ordersNewPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            tradesNewPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            orderBookNewPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            logNewPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            bottomPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            topPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            strategyListPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            mainFillPanel.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            topRightTabStrip.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;
            topLeftTabStrip.BackColor = ThemeManager.Current2().ThemePalette.Window_BackgroundColor;

            // Set after its panel is coloured, so the button shows the panel's table-row colour
            // through itself.
            addStrategyButton.BackColor = Color.Transparent;


            // These images are for the chart tab's action button, the only tab with
            // AllowActionButton set, and they are reloaded on each theme change.
            chartTabItem.ActionImage = ThemeManager.Current2().ThemePalette.GetBitmap("components.window_header.16_16_fullscreen_default.png", false);
            chartTabItem.ActionImageHover = ThemeManager.Current2().ThemePalette.GetBitmap("components.window_header.16_16_fullscreen_hover.png", false);
        }

        /// <summary>
        /// Dispose component
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing)
        {


            // Components are released only on an explicit dispose. When called from a finalizer,
            // disposing is false and managed objects are left alone.
            if (disposing && (components != null))
            {
                components.Dispose();
            }

            // Always runs; Control's base Dispose also disposes child controls, which covers every
            // panel created in InitializeComponent.
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Initialize all components.
        /// </summary>
        private void InitializeComponent()
        {
            this.strategyListChartVerticalSplitter = new AppSettings.Splitter();
            this.strategyListPanel = new AdvancedPanel();
            this.strategyListLabelPanel = new AdvancedPanel();
            this.strategyListLabel = new AdvancedLabel();
            this.addStrategyButtonPanel = new AdvancedPanel();
            this.addStrategyButton = new AdvancedButton();
            this.mainFillPanel = new System.Windows.Forms.Panel();
            this.topPanel = new System.Windows.Forms.Panel();
            this.chartPerfomanceMainPanel = new AdvancedPanel();
            this.chartPerfomancePanel = new AdvancedPanel();
            this.perfomanceNewPanel = new System.Windows.Forms.Panel();
            this.chartNewPanel = new System.Windows.Forms.Panel();
            this.topLeftTabStrip = new AdvancedTabStrip();
            this.topbottompanelsHorizontalSplitter = new AppSettings.Splitter();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.blotterMainPanel = new AdvancedPanel();
            this.logNewPanel = new System.Windows.Forms.Panel();
            this.orderBookNewPanel = new System.Windows.Forms.Panel();
            this.ordersNewPanel = new System.Windows.Forms.Panel();
            this.tradesNewPanel = new System.Windows.Forms.Panel();
            this.positionsNewPanel = new System.Windows.Forms.Panel();
            this.topRightTabStrip = new AdvancedTabStrip();
            this.strategyListPanel.SuspendLayout();
            this.strategyListLabelPanel.SuspendLayout();
            this.addStrategyButtonPanel.SuspendLayout();
            this.strategyListLabel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.addStrategyButton)).BeginInit();
            this.mainFillPanel.SuspendLayout();
            this.topPanel.SuspendLayout();
            this.chartPerfomanceMainPanel.SuspendLayout();
            this.chartPerfomancePanel.SuspendLayout();
            this.bottomPanel.SuspendLayout();
            this.blotterMainPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // strategyListPanel
            // 
            this.strategyListPanel.Controls.Add(this.strategyListLabelPanel);
            this.strategyListPanel.Controls.Add(this.addStrategyButtonPanel);
            this.strategyListPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.strategyListPanel.Location = new System.Drawing.Point(0, 0);
            this.strategyListPanel.Name = "strategyParamsPanel";
            this.strategyListPanel.Size = new System.Drawing.Size(565, 501);
            this.strategyListPanel.TabIndex = 1;
            // 
            // strategyListLabelPanel
            // 
            this.strategyListLabelPanel.Controls.Add(this.strategyListLabel);
            this.strategyListLabelPanel.Dock = DockStyle.Top;
            this.strategyListLabelPanel.Height = 25;
            this.strategyListLabelPanel.Name = "strategyListLabelPanel";
            // 
            // strategyListLabel
            // 
            this.strategyListLabel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.strategyListLabel.Name = "strategyListLabel";
            this.strategyListLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            // 
            // addStrategyButtonPanel
            // 
            this.addStrategyButtonPanel.Controls.Add(this.addStrategyButton);
            this.addStrategyButtonPanel.Dock = DockStyle.Bottom;
            this.addStrategyButtonPanel.Height = 26;
            this.addStrategyButtonPanel.Name = "addStrategyButtonPanel";
            this.addStrategyButtonPanel.Padding = new Padding(0, 1, 0, 0);
            // 
            // addStrategyButton
            // 
            this.addStrategyButton.BackColor = System.Drawing.Color.LightBlue;
            this.addStrategyButton.Checked = false;
            this.addStrategyButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.addStrategyButton.Dock = System.Windows.Forms.DockStyle.Left;
            this.addStrategyButton.Group = null;
            this.addStrategyButton.Image = null;
            this.addStrategyButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.addStrategyButton.ImageCheked = null;
            this.addStrategyButton.Location = new System.Drawing.Point(0, 0);
            this.addStrategyButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.addStrategyButton.Name = "addStrategyButton";
            this.addStrategyButton.NotAllowedReasonMainButtons = null;
            this.addStrategyButton.Size = new System.Drawing.Size(25, 19);
            this.addStrategyButton.TabIndex = 0;
            this.addStrategyButton.AdvancedButtonStyle = AdvancedButtonStyle.Standard;
            this.addStrategyButton.GroupLocation = AdvancedButtonGroupLocation.None;
            this.addStrategyButton.ToolStripItemGroupIndex = -1;
            this.addStrategyButton.ToolStripItemText = "";
            this.addStrategyButton.Tooltip = null;
            this.addStrategyButton.TooltipDirection = TooltipDirection2.Auto;
            // 
            // strategyListChartVerticalSplitter
            // 
            this.strategyListChartVerticalSplitter.Dock = System.Windows.Forms.DockStyle.Right;
            this.strategyListChartVerticalSplitter.Location = new System.Drawing.Point(565, 0);
            this.strategyListChartVerticalSplitter.Name = "strategyListChartVerticalSplitter";
            this.strategyListChartVerticalSplitter.Size = new System.Drawing.Size(5, 501);
            this.strategyListChartVerticalSplitter.TabIndex = 2;
            this.strategyListChartVerticalSplitter.TabStop = false;
            // 
            // mainFillPanel
            // 
            this.mainFillPanel.BackColor = System.Drawing.Color.LightSlateGray;
            this.mainFillPanel.Controls.Add(this.topPanel);
            this.mainFillPanel.Controls.Add(this.topbottompanelsHorizontalSplitter);
            this.mainFillPanel.Controls.Add(this.bottomPanel);
            this.mainFillPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainFillPanel.Location = new System.Drawing.Point(0, 0);
            this.mainFillPanel.Name = "mainFillPanel";
            this.mainFillPanel.Size = new System.Drawing.Size(1334, 706);
            this.mainFillPanel.TabIndex = 5;
            // 
            // topPanel
            // 
            this.topPanel.BackColor = System.Drawing.Color.PowderBlue;
            this.topPanel.Controls.Add(this.strategyListPanel);
            this.topPanel.Controls.Add(this.strategyListChartVerticalSplitter);
            this.topPanel.Controls.Add(this.chartPerfomanceMainPanel);
            this.topPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.topPanel.Location = new System.Drawing.Point(0, 0);
            this.topPanel.Name = "topPanel";
            this.topPanel.Size = new System.Drawing.Size(1334, 501);
            this.topPanel.TabIndex = 1;
            // 
            // chartPerfomanceMainPanel
            // 
            this.chartPerfomanceMainPanel.BackColor = System.Drawing.Color.PowderBlue;
            this.chartPerfomanceMainPanel.Controls.Add(this.chartPerfomancePanel);
            this.chartPerfomanceMainPanel.Controls.Add(this.topLeftTabStrip);
            this.chartPerfomanceMainPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.chartPerfomanceMainPanel.Location = new System.Drawing.Point(570, 0);
            this.chartPerfomanceMainPanel.Name = "chartPerfomanceMainPanel";
            this.chartPerfomanceMainPanel.Size = new System.Drawing.Size(764, 501);
            this.chartPerfomanceMainPanel.TabIndex = 4;
            // 
            // chartPerfomancePanel
            // 
            this.chartPerfomancePanel.BackColor = System.Drawing.Color.PowderBlue;
            this.chartPerfomancePanel.Controls.Add(this.perfomanceNewPanel);
            this.chartPerfomancePanel.Controls.Add(this.chartNewPanel);
            this.chartPerfomancePanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.chartPerfomancePanel.Location = new System.Drawing.Point(0, 25);
            this.chartPerfomancePanel.Name = "chartPerfomancePanel";
            this.chartPerfomancePanel.Padding = new System.Windows.Forms.Padding(1, 0, 1, 2);
            this.chartPerfomancePanel.Size = new System.Drawing.Size(764, 476);
            this.chartPerfomancePanel.TabIndex = 4;
            // 
            // perfomanceNewPanel
            // 
            this.perfomanceNewPanel.BackColor = System.Drawing.Color.CadetBlue;
            this.perfomanceNewPanel.Location = new System.Drawing.Point(179, 45);
            this.perfomanceNewPanel.Name = "perfomanceNewPanel";
            this.perfomanceNewPanel.Size = new System.Drawing.Size(136, 47);
            this.perfomanceNewPanel.TabIndex = 4;
            // 
            // chartNewPanel
            // 
            this.chartNewPanel.BackColor = System.Drawing.Color.CadetBlue;
            this.chartNewPanel.Location = new System.Drawing.Point(19, 45);
            this.chartNewPanel.Name = "chartNewPanel";
            this.chartNewPanel.Size = new System.Drawing.Size(136, 47);
            this.chartNewPanel.TabIndex = 3;
            // 
            // topLeftTabStrip
            // 
            this.topLeftTabStrip.BackColor = System.Drawing.Color.PaleGoldenrod;
            this.topLeftTabStrip.Dock = System.Windows.Forms.DockStyle.Top;
            this.topLeftTabStrip.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(119)))), ((int)(((byte)(119)))), ((int)(((byte)(119)))));
            this.topLeftTabStrip.Location = new System.Drawing.Point(0, 0);
            this.topLeftTabStrip.Name = "chartPerfomanceTabStrip";
            this.topLeftTabStrip.SelectedTabIndex = -1;
            this.topLeftTabStrip.SelectedTabItem = null;
            this.topLeftTabStrip.ShowTooltips = false;
            this.topLeftTabStrip.Size = new System.Drawing.Size(764, 25);
            this.topLeftTabStrip.TabIndex = 1;
            this.topLeftTabStrip.AdvancedTabStripStyle = AdvancedTabStripStyle.Default;
            this.topLeftTabStrip.Text = "advancedTabStrip2";
            this.topLeftTabStrip.TooltipDirection = TooltipDirection2.Auto;
            // 
            // topbottompanelsHorizontalSplitter
            // 
            this.topbottompanelsHorizontalSplitter.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.topbottompanelsHorizontalSplitter.Location = new System.Drawing.Point(0, 501);
            this.topbottompanelsHorizontalSplitter.Name = "topbottompanelsHorizontalSplitter";
            this.topbottompanelsHorizontalSplitter.Size = new System.Drawing.Size(1334, 5);
            this.topbottompanelsHorizontalSplitter.TabIndex = 2;
            this.topbottompanelsHorizontalSplitter.TabStop = false;
            // 
            // bottomPanel
            // 
            this.bottomPanel.BackColor = System.Drawing.Color.Brown;
            this.bottomPanel.Controls.Add(this.blotterMainPanel);
            this.bottomPanel.Controls.Add(this.topRightTabStrip);
            this.bottomPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.bottomPanel.Location = new System.Drawing.Point(0, 506);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(1334, 200);
            this.bottomPanel.TabIndex = 4;
            // 
            // blotterMainPanel
            // 
            this.blotterMainPanel.BackColor = System.Drawing.Color.PowderBlue;
            this.blotterMainPanel.Controls.Add(this.logNewPanel);
            this.blotterMainPanel.Controls.Add(this.orderBookNewPanel);
            this.blotterMainPanel.Controls.Add(this.ordersNewPanel);
            this.blotterMainPanel.Controls.Add(this.tradesNewPanel);
            this.blotterMainPanel.Controls.Add(this.positionsNewPanel);
            this.blotterMainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.blotterMainPanel.Location = new System.Drawing.Point(0, 25);
            this.blotterMainPanel.Name = "blotterMainPanel";
            this.blotterMainPanel.Padding = new System.Windows.Forms.Padding(1, 0, 1, 2);
            this.blotterMainPanel.Size = new System.Drawing.Size(1334, 175);
            this.blotterMainPanel.TabIndex = 3;
            // 
            // logNewPanel
            // 
            this.logNewPanel.BackColor = System.Drawing.Color.CadetBlue;
            this.logNewPanel.Location = new System.Drawing.Point(337, 98);
            this.logNewPanel.Name = "logNewPanel";
            this.logNewPanel.Size = new System.Drawing.Size(136, 47);
            this.logNewPanel.TabIndex = 4;
            // 
            // orderBookNewPanel
            // 
            this.orderBookNewPanel.BackColor = System.Drawing.Color.CadetBlue;
            this.orderBookNewPanel.Location = new System.Drawing.Point(179, 98);
            this.orderBookNewPanel.Name = "orderBookNewPanel";
            this.orderBookNewPanel.Size = new System.Drawing.Size(136, 47);
            this.orderBookNewPanel.TabIndex = 4;
            // 
            // ordersNewPanel
            // 
            this.ordersNewPanel.BackColor = System.Drawing.Color.CadetBlue;
            this.ordersNewPanel.Location = new System.Drawing.Point(337, 45);
            this.ordersNewPanel.Name = "ordersNewPanel";
            this.ordersNewPanel.Size = new System.Drawing.Size(136, 47);
            this.ordersNewPanel.TabIndex = 4;
            // 
            // tradesNewPanel
            // 
            this.tradesNewPanel.BackColor = System.Drawing.Color.CadetBlue;
            this.tradesNewPanel.Location = new System.Drawing.Point(179, 45);
            this.tradesNewPanel.Name = "tradesNewPanel";
            this.tradesNewPanel.Size = new System.Drawing.Size(136, 47);
            this.tradesNewPanel.TabIndex = 4;
            // 
            // positionsNewPanel
            // 
            this.positionsNewPanel.BackColor = System.Drawing.Color.CadetBlue;
            this.positionsNewPanel.Location = new System.Drawing.Point(19, 45);
            this.positionsNewPanel.Name = "positionsNewPanel";
            this.positionsNewPanel.Size = new System.Drawing.Size(136, 47);
            this.positionsNewPanel.TabIndex = 3;
            // 
            // topRightTabStrip
            // 
            this.topRightTabStrip.BackColor = System.Drawing.Color.PaleGoldenrod;
            this.topRightTabStrip.Dock = System.Windows.Forms.DockStyle.Top;
            this.topRightTabStrip.ForeColor = System.Drawing.Color.FromArgb(((int)(((byte)(119)))), ((int)(((byte)(119)))), ((int)(((byte)(119)))));
            this.topRightTabStrip.Location = new System.Drawing.Point(0, 0);
            this.topRightTabStrip.Name = "blotterTabStrip";
            this.topRightTabStrip.SelectedTabIndex = -1;
            this.topRightTabStrip.SelectedTabItem = null;
            this.topRightTabStrip.ShowTooltips = false;
            this.topRightTabStrip.Size = new System.Drawing.Size(1334, 25);
            this.topRightTabStrip.TabIndex = 4;
            this.topRightTabStrip.AdvancedTabStripStyle = AdvancedTabStripStyle.Default;
            this.topRightTabStrip.Text = "advancedTabStrip1";
            this.topRightTabStrip.TooltipDirection = TooltipDirection2.Auto;
            // 
            // TslControl
            // 
            this.Controls.Add(this.mainFillPanel);
            this.Name = "TSLControl";
            this.Size = new System.Drawing.Size(1334, 706);
            this.strategyListPanel.ResumeLayout(false);
            this.strategyListLabelPanel.ResumeLayout(false);
            this.addStrategyButtonPanel.ResumeLayout(false);
            this.strategyListLabel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.addStrategyButton)).EndInit();
            this.mainFillPanel.ResumeLayout(false);
            this.topPanel.ResumeLayout(false);
            this.chartPerfomanceMainPanel.ResumeLayout(false);
            this.chartPerfomancePanel.ResumeLayout(false);
            this.bottomPanel.ResumeLayout(false);
            this.blotterMainPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
