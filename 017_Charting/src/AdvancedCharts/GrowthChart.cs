/*
 * A chart control that plots an account's balance over time as a single series, with a balance
 * info window, a level line at the last value and its own context menu. The constructor hides
 * scales and panels this chart does not use, inserts the extra renderers, builds the menu and
 * applies an empty series. LoadBalanceSeries then turns balance points into bar items, replaces
 * the series, rescales, scrolls to the newest point and sets price formatting from the account's
 * asset. Each menu item's Tag string is both its translation key in Localize and its command id,
 * both for clicks and for the check marks refreshed when the menu opens. Reload and settings
 * requests are passed on to the host through events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using AppHost;
using Charting;
using ChartStyles;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache;
using CashItem = Charting2.StatisticsSeries;
using IntervalBarItem = Charting2.IntervalBarItem;
using NoDataState = PortfolioCharts.NoDataState;
using ExecutionObject = Charting.ChartPropertyKey;
using BarItem = Charting3.BaseInterval;

namespace AdvancedCharts
{
    [AdvancedControls.ComponentName("ProtfolioGrowthChart")]
    public partial class GrowthChart : AdvancedChartControl
    {
        /// <summary>
        /// Raised by the "chart.layerManager" menu item; the host decides what to show.
        /// </summary>
        public event Action ShowSettingsRequested;
        /// <summary>
        /// Raised by the "chart.refresh" menu item; the chart does not reload any data itself.
        /// </summary>
        public event Action ReloadRequested;

        /// <summary>
        /// Inserted first in the renderer list. Its display variant is driven by the info-window
        /// menu items, and it is disposed in Dispose.
        /// </summary>
        private BalanceInfoWindow m_balance;
        /// <summary>
        /// Draws the level at the last balance value, which LoadBalanceSeries stores in
        /// m_LineValue. It is inserted just before LastPriceIndicator.
        /// </summary>
        private LevelIndicatorRenderer m_lastRenderer;
        private ChartWatermark m_watermark;
        /// <summary>
        /// Null until SetNoDataState is called; it is passed through unchanged when the no-data
        /// view is drawn.
        /// </summary>
        private NoDataState noDataState;

        public GrowthChart(Charting.AppContext app) : base(null, app)
        {
            m_lastRenderer = new LevelIndicatorRenderer("panel.PortfolioManagement.GrowthPanel.LastRenderer.SeparatorGroup",
                                                "panel.PortfolioManagement.GrowthPanel.LastRenderer.Style",
                                                "panel.PortfolioManagement.GrowthPanel.LastRenderer.Color");
            m_mainLayer.ShowYLineForLastItem = true;
            eiy.dhv = AdvancedChartDrawingType.DotLine;

            m_balanceChart.ShowScaleX = false;
            m_scaleX.ShowScaleLabels = false;
            ChartSession.ButtonVisible = ChartSession.Visible = false;
            m_grow.ButtonVisible = m_grow.Visible = false;
            InfoRenderer.Visible = false;

            // Gives the chart an empty series until an account is loaded; the arguments are the
            // same ones LoadBalanceSeries uses for its real series.
            ApplyCashItem(new CashItem(null, 1440, 4, null, true), false, null, false, true);

            TimeToNextBarIndicator timeToNextBar = m_panels.FindRendererOfType<TimeToNextBarIndicator>();
            if (timeToNextBar != null)
            {
                timeToNextBar.Visible = false;
            }

            m_panels.Renderers.Insert(0, m_balance = new BalanceInfoWindow(m_panels));
            int indexNewPb = m_panels.Renderers.IndexOf(m_panels.FindRendererOfType<LastPriceIndicator>());
            // Inserting at the index LastPriceIndicator had puts this renderer directly before it
            // in the drawing order.
            m_panels.Renderers.Insert(indexNewPb, m_lastRenderer);
            m_watermark = m_panels.FindRendererOfType<ChartWatermark>();
            m_watermark.ShowWatermark = false;
            m_scaleX.ShowYLine = false;
            // The menu is built before Localize so that Localize can translate its items; the
            // watermark is also fetched first so Localize can set its header text.
            SubscribeStyle();
            ThemeChanged();
            Localize();
        }

        /// <summary>
        /// Each point becomes a bar of {date ticks, previous value, value, value, value, NaN}, with
        /// the first point using its own value in place of the previous one. For balances 100 then
        /// 120, the bars are {t1, 100, 100, 100, 100, NaN} and {t2, 100, 120, 120, 120, NaN}. After
        /// the loop prevClose holds the last balance, or null for an empty list.
        /// </summary>
        public void LoadBalanceSeries(List<BalancePoint> balanceSeries, Account account)
        {
            List<BarItem> items = new List<BarItem>();
            double? prevClose = null;
            foreach (var item in balanceSeries)
            {
                double value = item.Value;
                items.Add(new IntervalBarItem(new double[] { item.Date.Ticks, prevClose != null ? (double)prevClose : value, value, value, value, double.NaN }, Charting2.StatisticsChartNames.GetTimeInterval(CurrentCashItem), 0));
                prevClose = value;
            }
            var balanceSeriesEx = new CashItem(null, 1440, 4, null, true);
            balanceSeriesEx.Reload(items, 0);
            ApplyCashItem(balanceSeriesEx, false, null, false, true);
            // Integer division of the client width by the point count, with a divisor of at least
            // 1 so an empty list does not divide by zero; 800 px over 30 points gives a zoom of
            // 26.
            m_panels.SetZoomScale(m_panels.ClientRectangle.Width / Math.Max(balanceSeries.Count, 1));
            // The new series keeps the view of the one before (ApplyCashItem), e.g. the empty
            // series shown while no account was chosen; the view moves to the newest point.
            ScrollToEnd();
            // Null for an empty series, which leaves the level renderer without a value.
            m_lastRenderer.m_LineValue = prevClose;
            CalculateMinMax();
            MarkChartDirty();
            m_balance.Account = account;
            // Takes the minimum change and the price formatting from the account's default asset
            // when one exists. Otherwise it resets MinChange to 0 and clears the three formatters,
            // so formatting from an earlier account does not carry over.
            if (account?.assetBalanceDefault?.Asset != null)
            {
                m_panels.PriceScale.MinChange = account.assetBalanceDefault.Asset.MinChange;
                m_lastRenderer.LabelFormatter = m_crossHair.ValueFormatter = m_panels.PriceScale.formatter =
                (value) => account.assetBalanceDefault.Asset.formatTruncatePrice(value);
            }
            else
            {
                m_panels.PriceScale.MinChange = 0d;
                m_lastRenderer.LabelFormatter = m_crossHair.ValueFormatter = m_panels.PriceScale.formatter = null;
            }
        }

        public override void Localize()
        {
            base.Localize();
            // The null-conditional covers calls made before SubscribeStyle has created the menu.
            LocalizeChartMenuHelper(m_chartToolStripMenu?.Items);

            if (m_watermark != null)
                m_watermark.SymbolText = Localization2.Translate("panel.PortfolioManagement.GrowthPanel.Header").ToUpper();
        }

        /// <summary>
        /// Walks the menu tree depth-first and sets each item's text from its string Tag. Items
        /// with drop-downs get both their own text and their children's. Non-menu entries are
        /// skipped by OfType.
        /// </summary>
        private void LocalizeChartMenuHelper(ToolStripItemCollection itemCollection)
        {
            if (itemCollection != null)
            {
                foreach (ToolStripMenuItem item in itemCollection.OfType<ToolStripMenuItem>())
                {
                    var itemTag = item.Tag as string;
                    if (itemTag != null)
                    {
                        item.Text = Localization2.Translate(itemTag);
                    }

                    if (item.HasDropDownItems)
                    {
                        LocalizeChartMenuHelper(item.DropDownItems);
                    }
                }
            }
        }
        protected override void Dispose(bool disposing)
        {
            // The balance window is disposed before the base control.
            m_balance?.Dispose();
            base.Dispose(disposing);  
        }

        protected override void DrawNoData(System.Drawing.Graphics gr)
        {
            Charting2.ListHolder.DrawDepthNoData(gr, this, noDataState);
        }

        public void SetNoDataState(NoDataState noDataState)
        {
            this.noDataState = noDataState;
        }

        /// <summary>
        /// Items are created with only a Tag, so they have no text until Localize runs. Opening
        /// refreshes the check marks, and leaf clicks go through EP_ToolBarButton_Click.
        /// </summary>
        private void SubscribeStyle()
        {

            m_chartToolStripMenu = new ContextMenuStrip()
            {
                Renderer = App.Runtime.ThemedMenuRenderer.Instance
            };
            m_chartToolStripMenu.Opening += EP_ToolStrip_Opening;

            var chartTypesMenu = new ToolStripMenuItem() { Tag = "chart.head.charttype" };
            chartTypesMenu.DropDownItems.Add(new ToolStripMenuItem() { Tag = "chart.tool.line" });
            chartTypesMenu.DropDownItems.Add(new ToolStripMenuItem() { Tag = "chart.tool.dot" });
            chartTypesMenu.DropDownItems.Add(new ToolStripMenuItem() { Tag = "chart.tool.dotline" });
            chartTypesMenu.DropDownItems.Add(new ToolStripMenuItem() { Tag = "chart.tool.forest" });
            chartTypesMenu.DropDownItems.Add(new ToolStripMenuItem() { Tag = "chart.tool.solid" });

            m_chartToolStripMenu.Items.Add(chartTypesMenu);

            var infoWindowMenu = new ToolStripMenuItem() { Tag = "chart.infowindow.infoWindow" };
            infoWindowMenu.DropDownItems.Add(new ToolStripMenuItem() { Tag = "chart.infoWindow.displayVariants.AttachedToCursor" });
            infoWindowMenu.DropDownItems.Add(new ToolStripMenuItem() { Tag = "chart.infoWindow.displayVariants.SeparateWindow" });
            infoWindowMenu.DropDownItems.Add(new ToolStripMenuItem() { Tag = "chart.infoWindow.displayVariants.Hidden" });
            m_chartToolStripMenu.Items.Add(infoWindowMenu);

            var view = new ToolStripMenuItem() { Tag = "chart.view" };
            view.DropDownItems.Add(new ToolStripMenuItem() { Tag = "chart.mainlayer.crosshair" });
            view.DropDownItems.Add(new ToolStripMenuItem() { Tag = "chart.mainlayer.gridTime" });
            view.DropDownItems.Add(new ToolStripMenuItem() { Tag = "chart.mainlayer.gridBalance" });

            m_chartToolStripMenu.Items.Add(view);
            m_chartToolStripMenu.Items.Add(new ToolStripMenuItem() { Tag = "chart.refresh" });
            m_chartToolStripMenu.Items.Add(new ToolStripMenuItem() { Tag = "chart.layerManager" });
            EP_SubscribeMenu(m_chartToolStripMenu.Items, true);
        }

        /// <summary>
        /// Only leaf items with a Tag get the Click handler; parent items only recurse. Passing
        /// false detaches the same handler from the same items.
        /// </summary>
        private void EP_SubscribeMenu(ToolStripItemCollection items, bool isSubscribe)
        {
            if (items != null)
            {
                foreach (ToolStripMenuItem item in items.OfType<ToolStripMenuItem>())
                {
                    if (item.HasDropDownItems)
                    {
                        EP_SubscribeMenu(item.DropDownItems, isSubscribe);
                    }
                    else if (item.Tag != null)
                    {
                        if (isSubscribe)
                        {
                            item.Click += EP_ToolBarButton_Click;
                        }
                        else
                        {
                            item.Click -= EP_ToolBarButton_Click;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Clicks from items whose Tag is not a string are ignored.
        /// </summary>
        private void EP_ToolBarButton_Click(object sender, EventArgs e)
        {
            var menu = sender as ToolStripMenuItem;
            if (menu != null)
            {
                var id = menu.Tag as string;
                if (id != null)
                {
                    EP_ChartMenuClick(id);
                }
            }
        }

        /// <summary>
        /// Check marks are recomputed each time the menu opens, so they reflect changes made
        /// elsewhere, such as through the property list.
        /// </summary>
        private void EP_ToolStrip_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            RecursiveCheckMenuItems(m_chartToolStripMenu.Items);
        }

        /// <summary>
        /// Only leaf items are checked or unchecked. Tags with no case here, such as refresh and
        /// layer manager, keep their current state.
        /// </summary>
        private void RecursiveCheckMenuItems(ToolStripItemCollection itemCollection)
        {
            if (itemCollection != null)
            {
                foreach (ToolStripMenuItem item in itemCollection.OfType<ToolStripMenuItem>())
                {
                    if (item.HasDropDownItems)
                    {
                        RecursiveCheckMenuItems(item.DropDownItems);
                    }
                    else
                    {
                        var id = item.Tag as string;
                        if (id != null)
                        {
                            switch (id)
                            {
                                case "chart.infoWindow.displayVariants.AttachedToCursor":
                                    item.Checked = m_balance.displayVariants == DataBoxWindow.DisplayVariant.AttachedToCursor;
                                    break;
                                case "chart.infoWindow.displayVariants.SeparateWindow":
                                    item.Checked = m_balance.displayVariants == DataBoxWindow.DisplayVariant.SeparateWindow;
                                    break;
                                case "chart.infoWindow.displayVariants.Hidden":
                                    item.Checked = m_balance.displayVariants == DataBoxWindow.DisplayVariant.Hidden;
                                    break;
                                case "chart.mainlayer.crosshair":
                                    // Reflects ShowXLine, which the crosshair menu click flips
                                    // through TrackCursorInvert.
                                    item.Checked = m_crossHair.ShowXLine;
                                    break;
                                case "chart.mainlayer.gridTime":
                                    item.Checked = m_scaleX.GridVisible;
                                    break;
                                case "chart.mainlayer.gridBalance":
                                    item.Checked = m_balanceChart.GridVisible;
                                    break;
                                case "chart.tool.line":
                                    item.Checked = ChartStyle == AdvancedChartDrawingType.Line;
                                    break;
                                case "chart.tool.dot":
                                    item.Checked = ChartStyle == AdvancedChartDrawingType.Dot;
                                    break;
                                case "chart.tool.dotline":
                                    item.Checked = ChartStyle == AdvancedChartDrawingType.DotLine;
                                    break;
                                case "chart.tool.forest":
                                    item.Checked = ChartStyle == AdvancedChartDrawingType.Forest;
                                    break;
                                case "chart.tool.solid":
                                    item.Checked = ChartStyle == AdvancedChartDrawingType.Solid;
                                    break;
                            }

                        }
                    }
                }
            }
        }

        /// <summary>
        /// Info-window items set one variant, so exactly one of those three shows checked. The grid
        /// items toggle their flag. Drawing types go through CommandExecutor with a DrawingType
        /// command rather than being set directly. Unknown ids do nothing.
        /// </summary>
        private void EP_ChartMenuClick(string id)
        {
            switch (id)
            {
                case "chart.infoWindow.displayVariants.AttachedToCursor":
                    m_balance.displayVariants = DataBoxWindow.DisplayVariant.AttachedToCursor;
                    break;
                case "chart.infoWindow.displayVariants.SeparateWindow":
                    m_balance.displayVariants = DataBoxWindow.DisplayVariant.SeparateWindow;
                    break;
                case "chart.infoWindow.displayVariants.Hidden":
                    m_balance.displayVariants = DataBoxWindow.DisplayVariant.Hidden;
                    break;
                case "chart.mainlayer.crosshair":
                    TrackCursorInvert();
                    break;
                case "chart.mainlayer.gridTime":
                    m_scaleX.GridVisible = !m_scaleX.GridVisible;
                    break;
                case "chart.mainlayer.gridBalance":
                    m_balanceChart.GridVisible = !m_balanceChart.GridVisible;
                    break;
                case "chart.refresh":
                    ReloadRequested?.Invoke();
                    break;
                case "chart.layerManager":
                    ShowSettingsRequested?.Invoke();
                    break;
                case "chart.tool.line":
                    CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.DrawingType), AdvancedChartDrawingType.Line);
                    break;
                case "chart.tool.dot":
                    CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.DrawingType), AdvancedChartDrawingType.Dot);
                    break;
                case "chart.tool.dotline":
                    CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.DrawingType), AdvancedChartDrawingType.DotLine);
                    break;
                case "chart.tool.forest":
                    CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.DrawingType), AdvancedChartDrawingType.Forest);
                    break;
                case "chart.tool.solid":
                    CommandExecutor.ExecuteCommand(new ChartItemCommand(ChartPropertyKey.DrawingType), AdvancedChartDrawingType.Solid);
                    break;
            }
        }

        public override System.Collections.ArrayList Properties
        {
            get
            {
                // A new list is built on each get. It holds the hidden ID and drawing type, then
                // the properties of the chart parts in a fixed order: the unnamed eiy member,
                // background, crosshair, price scale mode, balance scale, last-value renderer,
                // time scale, balance window and watermark.
                var prop = new System.Collections.ArrayList();

                var propItem = new PropertyItem("ID", ChartID, 3, "property.hidden");
                prop.Add(propItem);

                propItem = new PropertyItem("property.gr_type", (int)ChartStyle, 185, "property.Data Style");

                var AdvancedChartDrawingTypes = new[]
                    {
                        AdvancedChartDrawingType.Line,
                        AdvancedChartDrawingType.Dot,
                        AdvancedChartDrawingType.DotLine,
                        AdvancedChartDrawingType.Forest,
                        AdvancedChartDrawingType.Solid
                    };

                propItem.ArgAsObject = new object[AdvancedChartDrawingTypes.Length];
                // The combo labels use "chart.tool." plus the lowercased enum name, the same keys
                // as the menu tags; DotLine gives "chart.tool.dotline".
                for (int i = 0; i < AdvancedChartDrawingTypes.Length; i++)
                {
                    propItem.ArgAsObject[i] = new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("chart.tool." + AdvancedChartDrawingTypes[i].ToString().ToLower()), (int)AdvancedChartDrawingTypes[i]);
                }

                propItem.Flags = 0;
                propItem.SortIndex = 0;
                propItem.allChanged.AddRange(new string[] { "property.bodyColor", "property.borderColor", "property.wickColor", "property.Doji", "property.barsHiLowColor", "property.solidPriceColor", "property.HistogramLineColor" });
                propItem.EditorKind = PropertyEditorKind.ComboBox;
                prop.Add(propItem);

                prop.AddRange(eiy.Properties);
                var SeparatorGroupID = "#-1#" + Localization2.Translate("property.SeparatorGroup.WindowColors");
                propItem = new PropertyItem("property.Backgr", ChartBackgroundColor.ToArgb(), 2, "property.appearance");
                propItem.ParentGroup = SeparatorGroupID;
                propItem.Flags = 0;
                prop.Add(propItem);

                prop.AddRange(m_crossHair.Properties);

                SeparatorGroupID = "#1#" + Localization2.Translate("property.SeparatorGroup.Zoom");
                propItem = new PropertyItem("autoYScale", Convert.ToInt32(m_panels.AutoScale), 188, "property.Price Scale");
                // Auto maps to 1 and Manual to 0, matching Convert.ToInt32 of the AutoScale flag
                // above.
                propItem.ArgAsObject = new object[]
                    {
                        new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("property.autoYScale.Auto"), 1),
                        new com.TalnoNor.Trading.util.Utils.ComboItem(Localization2.Translate("property.autoYScale.Manual"), 0)
                    };
                propItem.ParentGroup = SeparatorGroupID;
                propItem.Flags = 0;
                prop.Add(propItem);

                var m_balanceChartProps = m_balanceChart.Properties;

                // Find can return null, so the caption is changed only when the grid item exists;
                // it is renamed to balance wording for this chart.
                var gridPriceItem = PropertyItem.Find(m_balanceChartProps, "GridPrice");
                if (gridPriceItem != null)
                {
                    gridPriceItem.Caption = Localization2.Translate("property.GridBalance");
                }

                prop.AddRange(m_balanceChartProps);

                prop.AddRange(m_lastRenderer.Properties);

                prop.AddRange(m_scaleX.Properties);
                prop.AddRange(m_balance.Properties);
                prop.AddRange(m_watermark.Properties);
                return prop;
            }
        }

        public override void callBack(System.Collections.ArrayList v)
        {
            base.callBack(v);
            // The last-value renderer's properties are added to Properties by this class, so its
            // changes are passed to it as well as to the base.
            m_lastRenderer.callBack(v);
        }

        #region Fields

        /// <summary>
        /// Created in SubscribeStyle and null before it runs.
        /// </summary>
        protected internal ContextMenuStrip m_chartToolStripMenu;
        /// <summary>The chart's main window (its panes and renderers).</summary>
        protected internal ChartWindow m_panels => this.MainWindow2;

        #endregion
    }
}
