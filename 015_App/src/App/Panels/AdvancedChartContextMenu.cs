/*
 * Builds one shared right-click menu for advanced charts and refreshes it each time it opens. The
 * first GetInstance call builds a tree of entries, each wrapping a ChartAction of a given type and
 * optional value, and has ChartActionProcessor.BuildMenu turn that tree into strip items for the
 * chart passed in. Assign stores the chart in the strip's Tag and UnAssign clears it. When the
 * menu opens, OnOpening reads the chart from Tag and asks its ActionProcessor for the current
 * state of every action item. The instance, the entry list and the pending-assign flag are static,
 * so every chart shares the same menu and entry tree.
 */
using Charting;
using com.TalnoNor.Trading.AdvancedChartNamespace;
using com.TalnoNor.Trading.cache.Tools;
using com.TalnoNor.Trading.util;
using Controls2;
using Core2;
using Resources;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using MenuEntry = Menus.MenuItem;
using IChartActionProcessor = Charting.ChartActionProcessor;
using IChartMenu = Charting.IAssignableMenu;

namespace App.Panels
{
    internal partial class AdvancedChartContextMenu : ChartActionToolStrip, IChartMenu
    {
        /// <summary>
        /// Returns the shared menu. Once it exists, the chart argument is ignored and the existing
        /// instance comes back unchanged, so the tree is built and bound to a chart only on the
        /// first call. Later charts reach the menu through Assign.
        /// </summary>
        public static ChartActionToolStrip GetInstance(global::Charting.AdvancedChartControl chart)
        {
            // Each entry's Tag-bound action comes from ChartAction.Create; enabledByDefault is
            // passed on as is and defaults to true.
            MenuEntry CreateEntry(ChartActionType type, object value = null, bool enabledByDefault = true)
            {
                return new MenuEntry(ChartAction.Create(type, value, enabledByDefault));
            }

            // Adds one child per value, all sharing the given action type; only the value tells
            // siblings apart.
            void AddChildren(MenuEntry parent, ChartActionType type, params object[] values)
            {
                foreach (object value in values)
                {
                    parent.ChildrenItems.Add(CreateEntry(type, value));
                }
            }

            // Early return keeps later calls from subscribing OnOpening again or appending a
            // second set of entries to the shared list.
            if (instance != null)
            {
                return instance;
            }
            instance = new AdvancedChartContextMenu();
            instance.Renderer = App.Runtime.ThemedMenuRenderer.Instance;
            // Opening is the only point where item state is refreshed, so items show what the
            // assigned chart reports at the moment the menu opens.
            instance.Opening += new CancelEventHandler(OnOpening);
            // The list is kept in a static field so Assign can rebuild the strip from the same
            // tree later.
            menuEntries = new List<MenuEntry>();
            // Compact mode puts an exit entry at the very top. The same flag later drops the
            // Advanced toolbar entry, so the two entries are never both present.
            if (FeatureToggles.IsCompactMode())
            {
                menuEntries.Add(CreateEntry(ChartActionType.ExitCompactMode));
            }
            menuEntries.Add(CreateEntry(ChartActionType.Symbol));
            menuEntries.Add(CreateEntry(ChartActionType.Timeframe));
            menuEntries.Add(CreateEntry(ChartActionType.Separator));

            // The parent and its children share the Drawing type. The children differ only by
            // their drawing-type value.
            MenuEntry drawingEntry = CreateEntry(ChartActionType.Drawing);
            AddChildren(drawingEntry, ChartActionType.Drawing,
                AdvancedChartDrawingType.Pointer,
                AdvancedChartDrawingType.Crosshair,
                AdvancedChartDrawingType.Line,
                AdvancedChartDrawingType.HorizontalLine,
                AdvancedChartDrawingType.VerticalLine,
                AdvancedChartDrawingType.Rectangle,
                AdvancedChartDrawingType.Ellipse,
                AdvancedChartDrawingType.Fibonacci,
                AdvancedChartDrawingType.Text,
                AdvancedChartDrawingType.Channel,
                AdvancedChartDrawingType.Measure,
                AdvancedChartDrawingType.Arrow,
                AdvancedChartDrawingType.Eraser);
            menuEntries.Add(drawingEntry);

            // The parent uses the YAxis type while its children use YAxisScale, so the scale modes
            // are separate actions from the submenu itself.
            MenuEntry yAxisEntry = CreateEntry(ChartActionType.YAxis);
            // The price scale's modes (the chart's DataMode: logarithmic, the percent scale
            // relative to the first bar, the regular linear scale).
            AddChildren(yAxisEntry, ChartActionType.YAxisScale,
                global::Charting.DataMode.Logarithmic,
                global::Charting.DataMode.Relative,
                global::Charting.DataMode.Regular);
            menuEntries.Add(yAxisEntry);

            MenuEntry editBarsEntry = CreateEntry(ChartActionType.EditBars);
            // The chart's bar editing actions (BarSelectionTool.ApplyEditAction): edit, remove,
            // reset all changes, finish editing.
            AddChildren(editBarsEntry, ChartActionType.EditBars,
                AdvancedChartEditBarsEnum.EditBar,
                AdvancedChartEditBarsEnum.RemoveBar,
                AdvancedChartEditBarsEnum.ResetAllChanges,
                AdvancedChartEditBarsEnum.FinishEditing);
            menuEntries.Add(editBarsEntry);

            MenuEntry clearEntry = CreateEntry(ChartActionType.ClearDrawings);
            menuEntries.Add(clearEntry);

            // Style values are wrapped in ChartStyleOption objects rather than passed as bare enum
            // values like the other groups.
            MenuEntry chartStyleEntry = CreateEntry(ChartActionType.ChartStyle);
            AddChildren(chartStyleEntry, ChartActionType.ChartStyle,
                new ChartStyleOption(ChartStyleKind.Candles),
                new ChartStyleOption(ChartStyleKind.Bars),
                new ChartStyleOption(ChartStyleKind.Line),
                new ChartStyleOption(ChartStyleKind.Area),
                new ChartStyleOption(ChartStyleKind.HeikinAshi));
            menuEntries.Add(chartStyleEntry);
            menuEntries.Add(CreateEntry(ChartActionType.Separator));

            MenuEntry orderBookEntry = CreateEntry(ChartActionType.OrderBook);
            // params receives two values here, so the order book submenu gets two children: one
            // carrying ScreenType.OpenOrderBook and one carrying the boxed value true.
            AddChildren(orderBookEntry, ChartActionType.OrderBook, global::Charting.ScreenType.OpenOrderBook, true);
            menuEntries.Add(orderBookEntry);

            MenuEntry timeAndSalesEntry = CreateEntry(ChartActionType.TimeAndSales);
            // Same pattern as the order book: two children, one with ScreenType.OpenTimeAndSales
            // and one with true.
            AddChildren(timeAndSalesEntry, ChartActionType.TimeAndSales, global::Charting.ScreenType.OpenTimeAndSales, true);
            menuEntries.Add(timeAndSalesEntry);

            MenuEntry toolsEntry = CreateEntry(ChartActionType.Tools);
            toolsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolsManager));
            toolsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolsFavorites));
            toolsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolsRecent));
            toolsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.Separator));

            // Group parents use the Tools type with a DataCacheToolGroup value, and their children
            // use the same type with a DataCacheToolToolType value. The state query can tell a
            // group header from a single tool only by the value's type.
            MenuEntry movingAveragesEntry = CreateEntry(ChartActionType.Tools, DataCacheToolGroup.MovingAverages);
            AddChildren(movingAveragesEntry, ChartActionType.Tools,
                DataCacheToolToolType.Sma,
                DataCacheToolToolType.Ema,
                DataCacheToolToolType.Wma,
                DataCacheToolToolType.Hma,
                DataCacheToolToolType.Vwma,
                DataCacheToolToolType.Smma);
            toolsEntry.ChildrenItems.Add(movingAveragesEntry);

            MenuEntry oscillatorsEntry = CreateEntry(ChartActionType.Tools, DataCacheToolGroup.Oscillators);
            AddChildren(oscillatorsEntry, ChartActionType.Tools,
                DataCacheToolToolType.Rsi,
                DataCacheToolToolType.Macd,
                DataCacheToolToolType.Stochastic,
                DataCacheToolToolType.Cci,
                DataCacheToolToolType.Momentum);
            toolsEntry.ChildrenItems.Add(oscillatorsEntry);

            MenuEntry volatilityEntry = CreateEntry(ChartActionType.Tools, DataCacheToolGroup.Volatility);
            AddChildren(volatilityEntry, ChartActionType.Tools,
                DataCacheToolToolType.Atr,
                DataCacheToolToolType.BollingerBands,
                DataCacheToolToolType.KeltnerChannel,
                DataCacheToolToolType.DonchianChannel,
                DataCacheToolToolType.StandardDeviation,
                DataCacheToolToolType.Envelopes,
                DataCacheToolToolType.ParabolicSar,
                DataCacheToolToolType.Adx,
                DataCacheToolToolType.Aroon);
            toolsEntry.ChildrenItems.Add(volatilityEntry);

            MenuEntry volumeEntry = CreateEntry(ChartActionType.Tools, DataCacheToolGroup.Volume);
            AddChildren(volumeEntry, ChartActionType.Tools,
                DataCacheToolToolType.Obv,
                DataCacheToolToolType.VolumeProfile,
                DataCacheToolToolType.Vwap);
            toolsEntry.ChildrenItems.Add(volumeEntry);

            MenuEntry trendEntry = CreateEntry(ChartActionType.Tools, DataCacheToolGroup.Trend);
            AddChildren(trendEntry, ChartActionType.Tools,
                DataCacheToolToolType.Ichimoku,
                DataCacheToolToolType.SuperTrend,
                DataCacheToolToolType.ZigZag,
                DataCacheToolToolType.LinearRegression);
            toolsEntry.ChildrenItems.Add(trendEntry);

            MenuEntry levelsEntry = CreateEntry(ChartActionType.Tools, DataCacheToolGroup.Levels);
            AddChildren(levelsEntry, ChartActionType.Tools,
                DataCacheToolToolType.Pivots,
                DataCacheToolToolType.FibonacciLevels,
                DataCacheToolToolType.HighLow,
                DataCacheToolToolType.OpenRange,
                DataCacheToolToolType.SessionLevels);
            toolsEntry.ChildrenItems.Add(levelsEntry);

            MenuEntry statisticsEntry = CreateEntry(ChartActionType.Tools, DataCacheToolGroup.Statistics);
            AddChildren(statisticsEntry, ChartActionType.Tools,
                DataCacheToolToolType.Correlation,
                DataCacheToolToolType.Spread,
                DataCacheToolToolType.Ratio,
                DataCacheToolToolType.Beta);
            toolsEntry.ChildrenItems.Add(statisticsEntry);

            MenuEntry customEntry = CreateEntry(ChartActionType.Tools, DataCacheToolGroup.Custom);
            AddChildren(customEntry, ChartActionType.Tools,
                DataCacheToolToolType.Script,
                DataCacheToolToolType.Formula);
            toolsEntry.ChildrenItems.Add(customEntry);
            // The separator splits the indicator groups from the bulk remove and settings entries
            // below.
            toolsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.Separator));
            toolsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.RemoveAllTools));
            toolsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolsSettings));
            menuEntries.Add(toolsEntry);

            MenuEntry windowEntry = CreateEntry(ChartActionType.Window);
            // The window entry is added to the list before its children. This is harmless because
            // BuildMenu reads the tree only after all children are attached.
            menuEntries.Add(windowEntry);
            windowEntry.ChildrenItems.Add(CreateEntry(ChartActionType.CopyImage));
            windowEntry.ChildrenItems.Add(CreateEntry(ChartActionType.SaveImage));
            windowEntry.ChildrenItems.Add(CreateEntry(ChartActionType.Print));
            windowEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ExportData));
            windowEntry.ChildrenItems.Add(CreateEntry(ChartActionType.Share));
            windowEntry.ChildrenItems.Add(CreateEntry(ChartActionType.OpenInNewWindow));
            windowEntry.ChildrenItems.Add(CreateEntry(ChartActionType.Detach));
            windowEntry.ChildrenItems.Add(CreateEntry(ChartActionType.FullScreen));
            menuEntries.Add(CreateEntry(ChartActionType.Separator));

            // Toolbar entries are created with enabledByDefault false, while the separators
            // between them keep the default true.
            MenuEntry toolBarsEntry = CreateEntry(ChartActionType.ToolBars, null, false);
            toolBarsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolBars, ToolBarType.Main, false));
            toolBarsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolBars, ToolBarType.Timeframes, false));
            toolBarsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolBars, ToolBarType.Symbols, false));
            toolBarsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolBars, ToolBarType.Layouts, false));
            toolBarsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolBars, ToolBarType.Navigation, false));
            toolBarsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.Separator));
            toolBarsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolBars, ToolBarType.Drawing, false));
            toolBarsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolBars, ToolBarType.Tools, false));
            toolBarsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolBars, ToolBarType.Indicators, false));
            toolBarsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolBars, ToolBarType.Trading, false));
            toolBarsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolBars, ToolBarType.Orders, false));
            toolBarsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.Separator));
            toolBarsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolBars, ToolBarType.Status, false));
            if (!FeatureToggles.IsCompactMode())
            {
                toolBarsEntry.ChildrenItems.Add(CreateEntry(ChartActionType.ToolBars, ToolBarType.Advanced, false));
            }
            menuEntries.Add(toolBarsEntry);
            menuEntries.Add(CreateEntry(ChartActionType.Separator));
            menuEntries.Add(CreateEntry(ChartActionType.Properties));
            MenuEntry closeEntry = CreateEntry(ChartActionType.Close);
            menuEntries.Add(closeEntry);

            // Turns the finished entry tree into strip items for the first chart. Until this runs
            // the menu has no items to show.
            IChartActionProcessor.BuildMenu(instance, menuEntries, chart);
            return instance;
        }

        /// <summary>
        /// Binds the menu to a chart before it is shown. When the pending flag is set, the strip is
        /// first rebuilt for this chart, and the cast throws if obj is not an AdvancedChartControl.
        /// The Tag is then set either way, so the next Opening reads state from this chart. This
        /// works on the static instance, not on this object.
        /// </summary>
        public void Assign(object obj)
        {
            if (isPendingAssign)
            {
                IChartActionProcessor.BuildMenu(instance, menuEntries, (global::Charting.AdvancedChartControl)obj);
                isPendingAssign = false;
            }
            instance.Tag = obj;
        }

        /// <summary>
        /// Clears the binding only when obj is the chart currently in Tag, compared by reference.
        /// Unassigning a chart that another chart has already replaced leaves the newer binding
        /// alone.
        /// </summary>
        public void UnAssign(object obj)
        {
            if (instance.Tag == obj)
            {
                instance.Tag = null;
            }
        }

        public static void Reset()
        {
        }

        /// <summary>
        /// Casting a null Tag yields null, so an unassigned menu and a disposed chart both end here
        /// with the opening cancelled. Nothing appears rather than showing items tied to no usable
        /// chart.
        /// </summary>
        private static void OnOpening(object sender, CancelEventArgs e)
        {
            global::Charting.AdvancedChartControl chart = (global::Charting.AdvancedChartControl)instance.Tag;
            if (chart != null && !chart.IsDisposed)
            {
                UpdateItems(instance.Items, chart);
                // Item visibility changes during the refresh, so separators are handled only after
                // every item has been updated.
                ChartActionToolStrip.UpdateSeparators(instance.Items);
                return;
            }
            e.Cancel = true;
        }

        /// <summary>
        /// Walks the item tree recursively. Only menu items (as ChartActionProcessor.BuildMenu makes
        /// them) that carry a ChartAction are refreshed or descended into. Any other item,
        /// including its children, is left as it is.
        /// </summary>
        private static void UpdateItems(ToolStripItemCollection toolStripItems, global::Charting.AdvancedChartControl chart)
        {
            // Any exception is logged and swallowed, so one failing state query leaves later items
            // untouched and the menu still opens.
            try
            {
                if (chart == null)
                {
                    return;
                }
                foreach (object item in toolStripItems)
                {
                    // Separators and other non-menu items fail this cast and are skipped.
                    ToolStripMenuItem menuItem = item as ToolStripMenuItem;
                    if (menuItem != null)
                    {
                        ChartAction action = menuItem.Tag as ChartAction;
                        if (action != null)
                        {
                            ChartActionState state = chart.ActionProcessor.GetAdvancedChartActionState(action);
                            // With no text argument the key goes through Localization2.Translate.
                            // Otherwise Localizer.GetString formats the key with the argument, so
                            // one entry can show a changing label such as a current value.
                            menuItem.Text = state.TextArgument == null ? Localization2.Translate(state.MenuKey) : Localizer.GetString(state.MenuKey, state.TextArgument, null);
                            menuItem.Enabled = state.Enabled;
                            menuItem.Visible = state.IsVisible;
                            menuItem.Checked = state.IsChecked;
                            menuItem.ShortcutKeys = state.Shortcut;
                            // The image is replaced only when a caption is given. An empty caption
                            // keeps whatever image the item already had rather than clearing it.
                            if (!string.IsNullOrEmpty(state.Caption))
                            {
                                menuItem.Image = AppContext2.Instance.ThemeColors.GetBitmap(state.Caption, false);
                            }
                            // Submenus are refreshed by recursion into their drop-down items, with
                            // the same chart and the same rules at each level.
                            if (menuItem.DropDownItems.Count > 0)
                            {
                                UpdateItems(menuItem.DropDownItems, chart);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Adds nothing of its own; all clean-up is left to the base strip.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
        }
    }
}
