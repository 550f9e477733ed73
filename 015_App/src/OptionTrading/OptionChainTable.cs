/*
 * Shows an option chain as three grids side by side: calls on the left, strike prices in the
 * middle and puts on the right, with one vertical scrollbar and a series picker above them. The
 * constructor subscribes to the option trader's events. Quote, day-bar and paper-order callbacks
 * each find the call or put grid from the instrument's put/call value, then find the row by a key
 * built from expiry, strike version and strike price. Picking a series changes the trader's Shown
 * marks, and the series-marks callback rebuilds the strike list and recreates both chain grids,
 * carrying over their column layout. Underlier quotes only set a flag that ApplyPendingUpdates
 * later acts on, and selection, column layout and scrolling are mirrored across the grids behind
 * reentrancy flags.
 */
using App.Panels;
using Bindings2;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using OrderEntry2;
using QuickTableControls;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TableRow = QuickTableControls.TableRow;

namespace OptionTrading
{
    /// <summary>
    /// Implements the theme and localization interfaces through ThemeChanged and Localize, which
    /// update all three grids and the series picker.
    /// </summary>
    public class OptionChainTable : UserControl, Resources.IThemeable, global::Charting.ILocalizable
    {
        private Panel headerPanel;
        private AdvancedComboBox seriesComboBox;
        private AdvancedLabel putLabel;
        private AdvancedLabel callLabel;
        private Panel callPanel;
        private Panel strikesPanel;
        private Panel putPanel;
        private Core2.ScrollBarAdapter scrollBar;
        /// <summary>
        /// Middle grid with one row per strike of the Shown series; column 0 is hidden and column 1
        /// holds the strike cell that ApplyPendingUpdates shades.
        /// </summary>
        private QuickTable strikeTable;
        /// <summary>
        /// Both chain grids are null until the first PopulateStrikesList and are disposed and
        /// replaced on every rebuild, which is why most handlers null-check them.
        /// </summary>
        private OptionChainControl callTable;
        private OptionChainControl putTable;
        private PricingLibrary.OptionTrader optionTrader;
        /// <summary>
        /// Column layout taken from the old call grid just before it is disposed, so the
        /// replacement grids start with the same layout.
        /// </summary>
        private SavedLayout savedLayout;
        /// <summary>
        /// Layout handed in through ClassicTableXml; PopulateStrikesList applies it once and then
        /// clears it.
        /// </summary>
        private System.Xml.XmlElement savedTableXml;
        /// <summary>
        /// Covers the whole control and paints overlayText when SetNoDataText is given a non-empty
        /// message.
        /// </summary>
        private AdvancedControls.AdvancedPanel overlayPanel;
        private string overlayText;
        private IContainer extraDisposable;
        /// <summary>
        /// Set while CallsPutsTable_OnColumnMoved copies layout to the other grid, so the change
        /// events that copy raises do not copy it back again.
        /// </summary>
        private bool isSyncingColumns;
        /// <summary>
        /// Set while Table_SelectionChanged mirrors a selection, because selecting rows in the
        /// other grids raises SelectionChanged again.
        /// </summary>
        private bool isSyncingScroll;
        /// <summary>
        /// True only inside PopulateUi, so that LoadParmChanged does not run a second rebuild while
        /// the combo box is being refilled.
        /// </summary>
        private bool isReloading;
        /// <summary>
        /// Dirty flag set by underlier quotes and theme changes, and cleared when
        /// ApplyPendingUpdates has refreshed colours and strike shading.
        /// </summary>
        private bool quotesChanged;

        /// <summary>
        /// Saved layout: the getter wraps the call grid's AlertsXml in an innerTableClassic
        /// element, or returns it empty if there is no call grid yet.
        /// </summary>
        public System.Xml.XmlElement ClassicTableXml
        {
            get
            {
                System.Xml.XmlElement element = Charting.SettingsXmlStore.XmlDocumentProvider.CreateElement("innerTableClassic");
                if (callTable != null)
                {
                    element.InnerXml = callTable.agvq.AlertsXml.OuterXml;
                }

                return element;
            }

            // Only stores the layout; it takes effect on the next PopulateStrikesList.
            set
            {
                // A null value or an element with no children is ignored and leaves any earlier
                // pending layout in place; only the first child is kept.
                if (value != null && value.ChildNodes.Count > 0)
                {
                    savedTableXml = (System.Xml.XmlElement)value.ChildNodes[0];
                }
            }
        }

        /// <summary>
        /// Subscribes to the trader and builds the strike grid and overlay; the chain grids and
        /// series list are created later by PopulateUi or by the series-marks callback.
        /// </summary>
        public OptionChainTable(PricingLibrary.OptionTrader optionTrader)
        {
            InitializeComponent();
            this.optionTrader = optionTrader;
            optionTrader.SubscribeAccountChanged(OrderManager_onAccountChanged);
            optionTrader.SubscribeStrikeInfo(OnStrikeInfoChanged);
            optionTrader.SubscribeToolsUnloaded(ToolsControl_onUnloadTools);
            optionTrader.Quote1Received += Quote1Method;
            optionTrader.Quote3Received += Quote3Method;
            optionTrader.SubscribeDayBar(InstrumentDayBarMsg);
            optionTrader.SubscribeSeriesMarksChanged(LoadParmChanged);
            optionTrader.SubscribePricingChanged(OnPmTypeChanged);
            // The three paper-cache registrations feed paper-order events into the matching chain
            // grid.
            optionTrader.PaperPositionCache.TwYB(new global::Trading.Orders.PaperHandler(onPaperExecute_Quote3Method));
            optionTrader.PaperPositionCache.VQYB(new global::Trading.Orders.PaperQuoteHandler(onPaperExecute_Quote1Method));
            optionTrader.PaperPositionCache.UgYB(new global::Trading.Orders.PaperHandler(OnPaperExecute_TtusType));
            strikeTable = new QuickTable();
            // Bound with a StrikePriceItem that has no underlying and no strike; the real rows are
            // added by CreateStrikesList.
            strikeTable.BindTable(new StrikePriceItem(null, null, Charting.AppContext.Instance.GetSettings()), null);
            strikeTable.tableColumns[1].CellAlignment = DataGridViewContentAlignment.MiddleCenter;
            strikeTable.tableColumns[1].CellRenderer = new QuickTableControls.CellStyle();
            strikeTable.qdt = false;
            strikeTable.Dock = DockStyle.Fill;
            strikeTable.HeaderVisible = true;
            strikeTable.qdz = false;
            strikeTable.qhw = true;
            strikeTable.qdv = false;
            strikeTable.qiw = true;
            strikeTable.qjs = false;
            strikeTable.tableColumns[0].Hidden = true;
            strikeTable.DisplayMode = TableSelectionMode.Single;
            // The same wheel and selection handlers are also attached to both chain grids, so any
            // of the three grids drives the shared scrollbar and selection.
            strikeTable.MouseWheel += TableStrikes_MouseWheel;
            strikeTable.SelectionChanged += new EventHandler(Table_SelectionChanged);
            strikesPanel.Controls.Add(strikeTable);
            // RecenterColumnWidths does nothing until the scrollbar is created, so handle creation
            // triggers the first sizing pass.
            scrollBar.HandleCreated += Scrollbar_HandleCreated;
            scrollBar.ScrollValueChanged += Scrollbar_ValueChanged;
            overlayPanel = new AdvancedControls.AdvancedPanel();
            overlayPanel.Visible = false;
            overlayPanel.Paint += NoData_Paint;
            overlayPanel.TopBorder.Visible = true;
            overlayPanel.LeftBorder.Visible = true;
            overlayPanel.RightBorder.Visible = true;
            overlayPanel.BottomBorder.Visible = true;
            this.Controls.Add(overlayPanel);
        }

        /// <summary>
        /// Full rebuild: the combo box first, so the Shown series is settled, then the strike rows,
        /// then the chain grids for that series.
        /// </summary>
        private void PopulateUi()
        {
            isReloading = true;
            CreateSeries();
            CreateStrikesList();
            PopulateStrikesList();
            // Scrollbar sizing waits for the strike grid to paint, because it uses the strike
            // grid's ScrollRange.
            strikeTable.ScheduleAfterPaint(delegate (QuickTable qt)
            {
                RecenterColumnWidths();
            }, true);
            isReloading = false;
        }

        /// <summary>
        /// Width goes back to 200 on each call, so RecenterSeriesWidth only has to widen it for
        /// longer series names.
        /// </summary>
        private void CreateSeries()
        {
            seriesComboBox.Items.Clear();
            seriesComboBox.Width = 200;
            foreach (PricingLibrary.SeriesItem playList in optionTrader.Series.GetAll())
            {
                seriesComboBox.Items.Add(new Utils.ComboItem(playList.Series.ToString(), playList));
            }

            RecenterSeriesWidth();
            List<PricingLibrary.SeriesItem> playListIndexes = optionTrader.Series.GetMarked(PricingLibrary.SeriesMarks.Shown);
            // Selection falls back from the first Shown series to the first series of all; with no
            // series at all, nothing is selected.
            PricingLibrary.SeriesItem item = playListIndexes.Count > 0 ? playListIndexes[0] : optionTrader.Series.GetAll().Count > 0 ? optionTrader.Series.GetAll()[0] : null;
            if (item != null)
            {
                ComboBoxHelper.SelectItem(seriesComboBox, item);
            }
        }

        /// <summary>
        /// Widens the picker to the longest item text plus 5 pixels but never narrows it; for
        /// example, a widest text of 230 pixels gives 235, while 150 pixels leaves the width at
        /// 200. It then re-centres the header.
        /// </summary>
        private void RecenterSeriesWidth()
        {
            if (seriesComboBox.Items.Count == 0)
            {
                return;
            }

            int PAD = 5;
            int maxWidth = 0;
            foreach (object item in seriesComboBox.Items)
            {
                int width = System.Windows.Forms.TextRenderer.MeasureText(((Utils.ComboItem)item).Text, seriesComboBox.Font).Width;
                if (width > maxWidth)
                {
                    maxWidth = width;
                }
            }

            int newWidth = maxWidth + PAD;
            if (newWidth > seriesComboBox.Width)
            {
                seriesComboBox.Width = newWidth;
            }

            panelLayout();
        }

        /// <summary>
        /// Clears all rows and adds one per strike of every Shown series, of all strike kinds.
        /// </summary>
        private void CreateStrikesList()
        {
            strikeTable.ResetRows();
            foreach (StrikePriceSettings strike in optionTrader.GetMarkedSeriesStrikes(PricingLibrary.SeriesMarks.Shown, PricingLibrary.StrikeKind.All))
            {
                strikeTable.GetOrCreateRow(new StrikePriceItem(optionTrader.GetUnderlying(), strike, Charting.AppContext.Instance.GetSettings()));
            }
        }

        /// <summary>
        /// Replaces both chain grids with new ones for the first Shown series, using the default
        /// expiry when none is shown.
        /// </summary>
        private void PopulateStrikesList()
        {
            if (callTable != null)
            {
                savedLayout = new SavedLayout(0, callTable.agvq.AlertsXml);
                callPanel.Controls.Remove(callTable);
                callTable.Dispose();
            }

            if (putTable != null)
            {
                putPanel.Controls.Remove(putTable);
                putTable.Dispose();
            }

            List<PricingLibrary.SeriesItem> playListIndexes = optionTrader.Series.GetMarked(PricingLibrary.SeriesMarks.Shown);
            OrderTypes.ExpiryDate playListIndex = playListIndexes.Count > 0 ? playListIndexes[0].Series : default(OrderTypes.ExpiryDate);
            List<StrikePriceSettings> strikePrices = optionTrader.GetSeriesStrikes(playListIndex);
            // Both grids get the same sorted list, so call and put rows come in the same order;
            // selection mirroring matches rows by index.
            strikePrices.Sort();
            // The third argument is 0 for calls and 1 for puts, the same values
            // GetStrikeTableByPutCall uses.
            callTable = new OptionChainControl(optionTrader, playListIndex, 0, strikePrices, null);
            callTable.Dock = DockStyle.Fill;
            callTable.PaperPositionChanged += CallsPutsTable_OnPaperClick;
            callTable.ContextMenu = OptionTraderPanel.CreateContextMenu();
            // Visibility and width changes both go through the column-copy handler, so either
            // grid's layout change reaches the other.
            callTable.agvq.ColumnVisibleChanged += CallsPutsTable_OnColumnMoved;
            callTable.agvq.ColumnWidthChanged += CallsPutsTable_OnColumnMoved;
            callTable.agvq.ResetRequested += CallsPutsTable_OnReset;
            callTable.agvq.ColumnDisplayIndexChanged += Table_OnColumnDisplayIndexChanged;
            callTable.agvq.MouseWheel += TableStrikes_MouseWheel;
            callTable.agvq.SelectionChanged += new EventHandler(Table_SelectionChanged);
            callPanel.Controls.Add(callTable);
            putTable = new OptionChainControl(optionTrader, playListIndex, 1, strikePrices, null);
            putTable.Dock = DockStyle.Fill;
            putTable.PaperPositionChanged += CallsPutsTable_OnPaperClick;
            putTable.ContextMenu = OptionTraderPanel.CreateContextMenu();
            putTable.agvq.ColumnVisibleChanged += CallsPutsTable_OnColumnMoved;
            putTable.agvq.ColumnWidthChanged += CallsPutsTable_OnColumnMoved;
            putTable.agvq.ColumnDisplayIndexChanged += Table_OnColumnDisplayIndexChanged;
            putTable.agvq.ResetRequested += CallsPutsTable_OnReset;
            putTable.agvq.MouseWheel += TableStrikes_MouseWheel;
            putTable.agvq.SelectionChanged += new EventHandler(Table_SelectionChanged);
            // The put grid takes its column order from the call grid so both read the same way
            // outward from the strike column.
            putTable.agvq.CopyColumnOrderFrom(callTable.agvq);
            putPanel.Controls.Add(putTable);
            // The layout kept from the old call grid is applied to both new grids, and then the
            // put grid's order is copied from the call grid again.
            if (savedLayout != null)
            {
                callTable.agvq.AlertsXml = savedLayout.akmo;
                putTable.agvq.AlertsXml = savedLayout.akmo;
                putTable.agvq.CopyColumnOrderFrom(callTable.agvq);
            }

            // Runs after the saved-layout step, so an externally supplied layout wins; if applying
            // it throws, the error is logged and the grids keep what they had.
            if (savedTableXml != null)
            {
                try
                {
                    callTable.agvq.AlertsXml = savedTableXml;
                    putTable.agvq.AlertsXml = savedTableXml;
                    putTable.agvq.CopyColumnOrderFrom(callTable.agvq);
                }
                catch (Exception ex)
                {
                    Utils.LogException(ex);
                }

                // Cleared whether or not it applied, so the supplied layout is used only once.
                savedTableXml = null;
            }

            // The new grids need theme colours, and ThemeChanged also sets quotesChanged so the
            // next pending-update pass recolours them.
            ThemeChanged();
            ShowLayoutWarningToolTip();
        }

        private void Quote1Method(Quote1Message q1m)
        {
            AdvertiseQuote(q1m);
        }

        private void Quote3Method(Quote3Message q3m)
        {
            AdvertiseQuote(q3m);
        }

        /// <summary>
        /// A day bar refreshes the matching row so it redraws; day bars for instruments the cache
        /// cannot resolve, or rows not in the current grid, are ignored.
        /// </summary>
        private void InstrumentDayBarMsg(InstrumentDayBarMessage idbm)
        {
            Trading.Orders.IInstrument instrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(idbm.TradableId, idbm.QuoteRouteId);
            if (instrument == null)
            {
                return;
            }

            OptionChainControl chain = GetStrikeTableByPutCall(instrument.PutCall);
            if (chain == null || idbm == null)
            {
                return;
            }

            string key = PricingLibrary.OptionTrader.MakeStrikeKey(instrument.ExpDate, instrument.StrikeVersion, (decimal)instrument.StrikePrice);
            TableRow row = chain.agvq.FindRow(key);
            if (row != null)
            {
                row.updateItem(row.Item);
                chain.agvq.RequestRepaint();
            }
        }

        /// <summary>
        /// Any instrument load rebuilds the whole control; this is only wired between
        /// SubscribeInstruments and UnsubscribeInstruments.
        /// </summary>
        private void AllCallsPuts_onInstrumentsImported(Trading.Orders.IInstrument instr)
        {
            PopulateUi();
        }

        private void OrderManager_onAccountChanged(Account account)
        {
            RefreshTables(true);
        }

        /// <summary>
        /// Reacts only when the Shown mark changed and no PopulateUi is running. Strike rows are
        /// rebuilt before the chain grids, and scrolling is resized after them.
        /// </summary>
        private void LoadParmChanged(PricingLibrary.SeriesMarksChange parameter)
        {
            if (!isReloading && parameter.Changed.HasFlag(PricingLibrary.SeriesMarks.Shown))
            {
                CreateStrikesList();
                PopulateStrikesList();
                RecenterColumnWidths();
            }
        }

        private void OnPmTypeChanged()
        {
            RefreshTables(true);
        }

        /// <summary>
        /// Resets that strike's row state to None in both grids, since the grids themselves do not
        /// show which side the strike belongs to.
        /// </summary>
        private void OnStrikeInfoChanged(PricingLibrary.StrikeInfo info)
        {
            callTable?.UpdateRowState(info.Series, info.Version, info.Strike, RowState.None);
            putTable?.UpdateRowState(info.Series, info.Version, info.Strike, RowState.None);
        }

        private void ToolsControl_onUnloadTools()
        {
            callTable?.ResetRowStates();
            putTable?.ResetRowStates();
        }

        /// <summary>
        /// Paper orders that already have a Position are skipped here; the remaining ones update
        /// their grid with false as the flag.
        /// </summary>
        private void onPaperExecute_Quote3Method(global::Trading.Orders.PaperOrder paper)
        {
            if (paper.Position != null)
            {
                return;
            }

            GetStrikeTableByPutCall(paper.PutCall)?.UpdatePaper(paper, false);
        }

        private void onPaperExecute_Quote1Method(global::Trading.Orders.PaperOrder paper, bool byQuote)
        {
            if (paper.Position != null)
            {
                return;
            }

            GetStrikeTableByPutCall(paper.PutCall)?.UpdatePaper(paper, false);
        }

        /// <summary>
        /// Unlike the two handlers above, this does not skip positioned orders and passes true.
        /// </summary>
        private void OnPaperExecute_TtusType(global::Trading.Orders.PaperOrder paper)
        {
            GetStrikeTableByPutCall(paper.PutCall)?.UpdatePaper(paper, true);
        }

        /// <summary>
        /// A paper change made in either grid is handed to the trader rather than applied to the
        /// grid directly.
        /// </summary>
        private void CallsPutsTable_OnPaperClick(global::Trading.Orders.PaperOrder PaperPosition, PricingLibrary.PaperChangeType PaperPosMode)
        {
            optionTrader.ApplyPaperChange(PaperPosition, PaperPosMode);
        }

        /// <summary>
        /// A reset in one grid refreshes the other grid's columns; both then reapply their column
        /// order, and the put grid copies the call grid's order.
        /// </summary>
        private void CallsPutsTable_OnReset(object sender, EventArgs e)
        {
            if (sender as QuickTable == callTable.agvq)
            {
                putTable.agvq.RefreshColumns(false);
            }
            else
            {
                callTable.agvq.RefreshColumns(false);
            }

            callTable.ApplyColumnOrder();
            putTable.ApplyColumnOrder();
            putTable.agvq.CopyColumnOrderFrom(callTable.agvq);
        }

        /// <summary>
        /// Copies display index and visibility column by column from the grid that changed to the
        /// other grid; any exception ends the copy silently with later columns left unsynced.
        /// </summary>
        private void CallsPutsTable_OnColumnMoved(QuickTable sourceTable, int index)
        {
            if (isSyncingColumns)
            {
                return;
            }

            try
            {
                isSyncingColumns = true;
                QuickTable table = sourceTable == callTable.agvq ? putTable.agvq : callTable.agvq;
                for (int a = 0; a < sourceTable.tableColumns.Count; a++)
                {
                    table.tableColumns[a].DisplayIndex = sourceTable.tableColumns[a].DisplayIndex;
                    table.tableColumns[a].Visible = sourceTable.tableColumns[a].Visible;
                }

                table.RequestRepaint();
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                isSyncingColumns = false;
            }
        }

        /// <summary>
        /// Makes the chosen series the only Shown one; the rebuild then happens in LoadParmChanged
        /// when the mark change is reported.
        /// </summary>
        private void SeriesComboBox_SelectionChanged(object sender, EventArgs e)
        {
            PricingLibrary.SeriesItem obj = (PricingLibrary.SeriesItem)((Utils.ComboItem)seriesComboBox.SelectedItem).value;
            OrderTypes.ExpiryDate series = obj.Series;
            optionTrader.Series.SetMarkOnAll(PricingLibrary.SeriesMarks.Shown, false);
            optionTrader.Series.SetMark(series, PricingLibrary.SeriesMarks.Shown, true, !isReloading);
        }

        /// <summary>
        /// Moves the shared scrollbar by Delta/60 steps. For example, one standard wheel notch of
        /// -120 (scrolling down) raises Value by 2.
        /// </summary>
        private void TableStrikes_MouseWheel(object sender, MouseEventArgs e)
        {
            if (!(sender is QuickTable))
            {
                return;
            }

            scrollBar.Value -= e.Delta / 60;
        }

        /// <summary>
        /// Copies the sender's selected row indexes into the other two grids and scrolls them to
        /// the position taken from the sender's GetBorderWidth. Indexes past the end of a grid are
        /// skipped.
        /// </summary>
        private void Table_SelectionChanged(object sender, EventArgs e)
        {
            if (isSyncingScroll || callTable == null || putTable == null)
            {
                return;
            }

            try
            {
                isSyncingScroll = true;
                QuickTable table = sender as QuickTable;
                if (table == null)
                {
                    return;
                }

                int firstRowIndex = table.GetBorderWidth();
                List<int> selectedIndexes = new List<int>();
                foreach (TableRow selectedRow in table.SelectedTableRows)
                {
                    selectedIndexes.Add(table.Rows.IndexOf(selectedRow));
                }

                List<QuickTable> tables = new List<QuickTable>();
                tables.Add(strikeTable);
                tables.Add(callTable.agvq);
                tables.Add(putTable.agvq);
                if (sender != null)
                {
                    // agvu is set on both chain grids only while a chain grid's selection is being
                    // mirrored, and is reset to false afterwards.
                    if (sender == callTable.agvq || sender == putTable.agvq)
                    {
                        callTable.agvu = (putTable.agvu = true);
                    }
                }

                foreach (QuickTable otherTable in tables)
                {
                    if (otherTable != null && otherTable != table)
                    {
                        otherTable.ClearSelectedItems();
                        foreach (int index in selectedIndexes)
                        {
                            if (otherTable.Rows.Count > index)
                            {
                                otherTable.SelectItem(otherTable.Rows[index]);
                                otherTable.ScrollToPosition(firstRowIndex);
                            }
                        }
                    }
                }

                callTable.agvu = putTable.agvu = false;
                return;
            }
            catch (Exception)
            {
                return;
            }
            finally
            {
                isSyncingScroll = false;
            }
        }

        /// <summary>
        /// Keeps column order identical: whichever grid changed, the other copies its order from
        /// it.
        /// </summary>
        private void Table_OnColumnDisplayIndexChanged(QuickTable table, int index)
        {
            ((table == callTable.agvq) ? putTable.agvq : callTable.agvq).CopyColumnOrderFrom(table);
        }

        private void Scrollbar_HandleCreated(object sender, EventArgs e)
        {
            RecenterColumnWidths();
        }

        /// <summary>
        /// The strike grid scrolls at once; the chain grids scroll after their next paint through
        /// UpdateScrollBar.
        /// </summary>
        private void Scrollbar_ValueChanged(object sender, EventArgs e)
        {
            if (strikeTable != null)
            {
                strikeTable.ScrollToPosition(scrollBar.Value);
                strikeTable.RequestRepaint();
            }

            UpdateScrollBar(callTable?.agvq);
            UpdateScrollBar(putTable?.agvq);
        }

        /// <summary>
        /// Resizing splits the free width between the call and put panels, resizes the scrollbar
        /// and stretches the overlay over the whole control.
        /// </summary>
        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            panelLayout();
            RecenterColumnWidths();
            if (overlayPanel != null)
            {
                overlayPanel.Bounds = new Rectangle(0, 0, Width, Height);
            }
        }

        private void NoData_Paint(object sender, PaintEventArgs e)
        {
            e.Graphics.DrawString(overlayText, Font, AppContext2.Instance.ThemeColors.Brushes.TableForeBrush, overlayPanel.ClientRectangle, RenderResources.NoDataFormat);
        }

        /// <summary>
        /// A quote counts as the underlier's only when both its tradable id and its quote route id
        /// match; every other quote is treated as a possible option in the chain.
        /// </summary>
        private void AdvertiseQuote(QuoteMessage quote)
        {
            if (quote == null || optionTrader == null)
            {
                return;
            }

            if (optionTrader.GetUnderlying() != null && optionTrader.GetUnderlying().TradableId == quote.TradableId && optionTrader.GetUnderlying().QuoteRouteId == quote.QuoteRouteId)
            {
                HandleUnderlierQuote(quote);
            }
            else
            {
                HandleNonUnderlierQuote(quote);
            }
        }

        /// <summary>
        /// Only sets the flag, so a burst of underlier quotes costs one refresh in the next
        /// ApplyPendingUpdates rather than one per quote.
        /// </summary>
        private void HandleUnderlierQuote(QuoteMessage qm)
        {
            quotesChanged = true;
        }

        /// <summary>
        /// If the quote's own route does not resolve an instrument, the lookup is retried with the
        /// underlier's route id. Unresolved quotes and rows not in the grid are dropped.
        /// </summary>
        private void HandleNonUnderlierQuote(QuoteMessage qm)
        {
            Trading.Orders.IInstrument instrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(qm.TradableId, qm.QuoteRouteId);
            if (instrument == null)
            {
                if (optionTrader?.GetUnderlier() != null)
                {
                    instrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(qm.TradableId, optionTrader.GetUnderlier().RouteId);
                }
            }

            if (instrument == null)
            {
                return;
            }

            OptionChainControl chain = GetStrikeTableByPutCall(instrument.PutCall);
            if (chain == null)
            {
                return;
            }

            string key = PricingLibrary.OptionTrader.MakeStrikeKey(instrument.ExpDate, instrument.StrikeVersion, (decimal)instrument.StrikePrice);
            TableRow row = chain.agvq.FindRow(key);
            if (row != null)
            {
                ((OptionExpDateItem)row.Item).ApplyQuote(qm);
                row.updateItem(row.Item);
                chain.agvq.RequestRepaint();
            }
        }

        /// <summary>
        /// Flushes pending row updates in both grids; any exception is swallowed so the caller's
        /// update pass carries on.
        /// </summary>
        public void StopTableUpdates()
        {
            try
            {
                callTable?.agvq?.ProcessUpdates();
                putTable?.agvq?.ProcessUpdates();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Acts on quotesChanged: it refreshes all rows without re-centring, then colours rows by
        /// moneyness from the underlier quote and last price, or applies the trader's highlight
        /// data. It also shades the at-the-money strike cells. Aggregates are updated on every
        /// call, and exceptions are swallowed.
        /// </summary>
        public void ApplyPendingUpdates()
        {
            try
            {
                if (quotesChanged)
                {
                    RefreshTables(false);
                    if (optionTrader.GetChainColoring() == PricingLibrary.ChainColoring.Moneyness)
                    {
                        callTable?.UpdateQuote(optionTrader.UnderlierQuote, optionTrader.GetUnderlierLastPrice());
                        putTable?.UpdateQuote(optionTrader.UnderlierQuote, optionTrader.GetUnderlierLastPrice());
                    }
                    else
                    {
                        PricingLibrary.HighlightData highlights = optionTrader.GetHighlightData();
                        if (highlights != null)
                        {
                            callTable?.ApplyHighlights(highlights);
                            putTable?.ApplyHighlights(highlights);
                        }
                    }

                    List<decimal> atmStrikes = optionTrader.GetAtTheMoneyStrikes();
                    // With no at-the-money strikes, the strike cells keep their previous shading.
                    if (strikeTable != null && atmStrikes.Count > 0)
                    {
                        foreach (TableRow row in strikeTable.Rows)
                        {
                            StrikePriceItem rowData = row.Item as StrikePriceItem;
                            if (rowData != null && atmStrikes.Contains(rowData.StrikePrice))
                            {
                                row.Cells[1, true].FillColor = AppContext2.Instance.ThemeColors.Colors.OptionTraderClassicControl_AtmStrikeCellColor;
                            }
                            else
                            {
                                row.Cells[1, true].FillColor = AppContext2.Instance.ThemeColors.Colors.OptionTraderClassicControl_StrikeCellColor;
                            }
                        }

                        strikeTable.RequestRepaint();
                    }

                    quotesChanged = false;
                }

                callTable?.agvq?.UpdateAggregates();
                putTable?.agvq?.UpdateAggregates();
            }
            catch
            {
            }
        }

        /// <summary>
        /// Worked example at the designer size: Width 1007, strikes 80 and scrollbar 6 give
        /// (1007-80-6)/2 = 460 per side. The call label goes to (460-25)/2 = 217, the put label to
        /// 540+(460-24)/2 = 758, and a 200-wide combo box to 460-(200-80)/2 = 400.
        /// </summary>
        private void panelLayout()
        {
            callPanel.Width = (putPanel.Width = (Width - strikesPanel.Width - scrollBar.Width) / 2);
            callLabel.Location = new Point((callPanel.Right - callLabel.Width) / 2, callLabel.Location.Y);
            putLabel.Location = new Point(putPanel.Location.X + (putPanel.Width - putLabel.Width) / 2, putLabel.Location.Y);
            seriesComboBox.Location = new Point(strikesPanel.Location.X - (seriesComboBox.Width - strikesPanel.Width) / 2, seriesComboBox.Location.Y);
        }

        /// <summary>
        /// Sets the scrollbar to one step per scroll position of the strike grid. When
        /// waitForRedraw is true it reschedules itself once after the next strike-grid paint with
        /// waitForRedraw false, and it moves to the UI thread if needed.
        /// </summary>
        private void RecenterColumnWidths(bool centerScroll = true, bool waitForRedraw = true)
        {
            if (!scrollBar.Created)
            {
                return;
            }

            if (waitForRedraw)
            {
                strikeTable.ScheduleAfterPaint(delegate (QuickTable qt)
                {
                    RecenterColumnWidths(centerScroll, waitForRedraw: false);
                }, false);
                strikeTable.RequestRepaint();
                return;
            }

            if (scrollBar.InvokeRequired)
            {
                scrollBar.Invoke(new Action<bool, bool>(RecenterColumnWidths), centerScroll, waitForRedraw);
                return;
            }

            // Maximum is ScrollRange+1 and Value is reset to 0 first, so an old value can never
            // fall outside the new range.
            int visibleRowsCount = strikeTable.ScrollRange + 1;
            _ = scrollBar.Value;
            scrollBar.Value = 0;
            scrollBar.Maximum = visibleRowsCount;
            scrollBar.LargeChange = 1;
            scrollBar.SmallChange = 1;
            if (centerScroll)
            {
                UpdateTableScrollPositions();
            }
        }

        /// <summary>
        /// 0 selects the call grid; every other value selects the put grid.
        /// </summary>
        private OptionChainControl GetStrikeTableByPutCall(int putCall)
        {
            switch (putCall)
            {
                default:
                    return putTable;
                case 0:
                    return callTable;
            }
        }

        /// <summary>
        /// Unless scrolling is manual, centres the selected strike in view and then applies the
        /// position to all grids. For example, selected index 30, 40 visible rows and ScrollRange
        /// 25 give 30-(40-25)/2 = 23, which is then clamped to the scrollbar range.
        /// </summary>
        private void UpdateTableScrollPositions()
        {
            if (optionTrader.GetStrikeScrolling() == PricingLibrary.StrikeScrolling.Manual)
            {
                return;
            }

            List<decimal> selectedStrikes = optionTrader.GetSelectedStrikes(PricingLibrary.StrikeKind.All);
            if (selectedStrikes != null && selectedStrikes.Count > 0)
            {
                int num = optionTrader.GetSelectedStrikeIndex(PricingLibrary.StrikeKind.All);
                if (strikeTable.ScrollRange > 0)
                {
                    num -= (strikeTable.Rows.Count((TableRow x) => x.Visible) - strikeTable.ScrollRange) / 2;
                    if (num < 0)
                    {
                        scrollBar.Value = scrollBar.Minimum;
                    }
                    else if (num > scrollBar.Maximum)
                    {
                        scrollBar.Value = scrollBar.Maximum;
                    }
                    else
                    {
                        scrollBar.Value = num;
                    }
                }
            }

            Scrollbar_ValueChanged(scrollBar, EventArgs.Empty);
        }

        /// <summary>
        /// Reapplies theme colours to all three grids and the overlay, then sets quotesChanged so
        /// strike and moneyness colours are recomputed on the next pass.
        /// </summary>
        public void ThemeChanged()
        {
            ThemeColors colors = AppContext2.Instance.ThemeColors.Colors;
            strikeTable.ThemeChanged();
            strikeTable.HeaderBackColor = (strikeTable.AlternateRowBackColor = colors.OptionTraderClassicControl_TableStrikes_RowBackColor);
            strikeTable.tableColumns[0].ForeColor = (strikeTable.tableColumns[1].ForeColor = colors.ContentColor);
            strikeTable.SeparatorColor = colors.OptionTraderClassicControl_TableStrikes_TableBorderColor;
            callTable?.ThemeChanged();
            putTable?.ThemeChanged();
            overlayPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.TableBackcolor;
            overlayPanel.TopBorder.SetColor(colors.TableGridColor);
            overlayPanel.LeftBorder.SetColor(colors.TableGridColor);
            overlayPanel.RightBorder.SetColor(colors.TableGridColor);
            overlayPanel.BottomBorder.SetColor(colors.TableGridColor);
            quotesChanged = true;
        }

        public void Localize()
        {
            callTable?.agvq.Localize();
            putTable?.agvq.Localize();
            strikeTable.Localize();
            LocalizeSeries();
        }

        /// <summary>
        /// Rebuilds each item's text from its series and then re-widens the picker, which can grow
        /// but never shrink.
        /// </summary>
        private void LocalizeSeries()
        {
            ArrayListCustom items = seriesComboBox?.Items;
            if (items == null || items.Count == 0)
            {
                return;
            }

            foreach (Utils.ComboItem item in items)
            {
                PricingLibrary.SeriesItem series = item.value as PricingLibrary.SeriesItem;
                item.Text = series.Series.ToString();
            }

            RecenterSeriesWidth();
        }

        /// <summary>
        /// Refreshes every row in both grids; passing true also re-centres scrolling on the
        /// selected strike.
        /// </summary>
        private void RefreshTables(bool isRecenterScroll)
        {
            callTable?.agvq.UpdateAllItems(true);
            putTable?.agvq.UpdateAllItems(true);
            if (isRecenterScroll)
            {
                UpdateTableScrollPositions();
            }
        }

        /// <summary>
        /// The scroll is deferred until after the grid's next paint, and RequestRepaint makes sure
        /// that paint happens.
        /// </summary>
        private void UpdateScrollBar(QuickTable table)
        {
            if (table == null)
            {
                return;
            }

            table.ScheduleAfterPaint(delegate (QuickTable qt)
            {
                qt.ScrollToPosition(scrollBar.Value);
            }, true);
            table.RequestRepaint();
        }

        /// <summary>
        /// A null or empty message hides the overlay; any other message shows it on top and
        /// repaints it at once.
        /// </summary>
        private void SetNoDataText(string text)
        {
            overlayText = text;
            if (string.IsNullOrEmpty(text))
            {
                overlayPanel.Visible = false;
            }
            else
            {
                overlayPanel.Visible = true;
                overlayPanel.BringToFront();
                overlayPanel.Refresh();
            }
        }

        private void ShowLayoutWarningToolTip()
        {
            if (optionTrader?.Series.GetAll().Count == 0)
            {
                SetNoDataText("No options for this underlier.");
            }
            else
            {
                SetNoDataText(null);
            }
        }

        /// <summary>
        /// The instrument-loaded subscription is separate from the constructor's subscriptions, so
        /// the rebuild on instrument load runs only while the chain is active.
        /// </summary>
        public void SubscribeInstruments()
        {
            optionTrader.SubscribeInstrumentsLoaded(AllCallsPuts_onInstrumentsImported);
        }

        public void UnsubscribeInstruments()
        {
            optionTrader.UnsubscribeInstrumentsLoaded(AllCallsPuts_onInstrumentsImported);
        }

        // The names the option trader panel uses: the table layout it saves with its settings, the
        // chain tab's activation, and its periodic update and refresh passes.
        public System.Xml.XmlElement TableSettings
        {
            get { return ClassicTableXml; }
            set { ClassicTableXml = value; }
        }

        public void Activate()
        {
            SubscribeInstruments();
        }

        public void Deactivate()
        {
            UnsubscribeInstruments();
        }

        public void UpdateItemsAsync()
        {
            StopTableUpdates();
        }

        public void RecalculateTotal()
        {
            ApplyPendingUpdates();
        }

        /// <summary>
        /// Detaches the handlers from the trader and the paper cache, then drops the trader
        /// reference; extraDisposable is disposed only when disposing is true.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            optionTrader.UnsubscribeInstrumentsLoaded(AllCallsPuts_onInstrumentsImported);
            optionTrader.UnsubscribeAccountChanged(OrderManager_onAccountChanged);
            optionTrader.UnsubscribeStrikeInfo(OnStrikeInfoChanged);
            optionTrader.UnsubscribeToolsUnloaded(ToolsControl_onUnloadTools);
            optionTrader.Quote1Received -= Quote1Method;
            optionTrader.UnsubscribeDayBar(InstrumentDayBarMsg);
            optionTrader.UnsubscribeSeriesMarksChanged(LoadParmChanged);
            optionTrader.UnsubscribePricingChanged(OnPmTypeChanged);
            optionTrader.PaperPositionCache.UAYB(new global::Trading.Orders.PaperHandler(onPaperExecute_Quote3Method));
            optionTrader.PaperPositionCache.VgYB(new global::Trading.Orders.PaperQuoteHandler(onPaperExecute_Quote1Method));
            optionTrader.PaperPositionCache.UwYB(new global::Trading.Orders.PaperHandler(OnPaperExecute_TtusType));
            optionTrader = null;
            if (disposing && extraDisposable != null)
            {
                extraDisposable.Dispose();
            }

            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. Docked controls are laid out from the last added to the first, so the
        /// header takes the top, then the call, strike and put panels stack left to right, and the
        /// scrollbar takes the right edge.
        /// </summary>
        private void InitializeComponent()
        {
            headerPanel = new Panel();
            seriesComboBox = new AdvancedComboBox();
            putLabel = new AdvancedLabel();
            callLabel = new AdvancedLabel();
            callPanel = new Panel();
            strikesPanel = new Panel();
            putPanel = new Panel();
            scrollBar = new Core2.ScrollBarAdapter();
            headerPanel.SuspendLayout();
            SuspendLayout();
            // 
            // panelHeader
            // 
            headerPanel.BackColor = System.Drawing.Color.Transparent;
            headerPanel.Controls.Add(seriesComboBox);
            headerPanel.Controls.Add(putLabel);
            headerPanel.Controls.Add(callLabel);
            headerPanel.Dock = DockStyle.Top;
            headerPanel.Location = new System.Drawing.Point(0, 0);
            headerPanel.Name = "panelHeader";
            headerPanel.Size = new System.Drawing.Size(1007, 25);
            headerPanel.TabIndex = 0;
            // 
            // comboBoxSeries
            // 
            seriesComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            seriesComboBox.DroppedDown = false;
            seriesComboBox.Location = new System.Drawing.Point(424, 2);
            seriesComboBox.MaxDisplayedItems = 10;
            seriesComboBox.MaxDropDownWidth = 400;
            seriesComboBox.MinDropDownWidth = 20;
            seriesComboBox.Name = "comboBoxSeries";
            seriesComboBox.SelectedIndex = -1;
            seriesComboBox.SelectedItem = null;
            seriesComboBox.Size = new System.Drawing.Size(115, 21);
            seriesComboBox.TabIndex = 2;
            seriesComboBox.UseVisualStyleBackColor = true;
            seriesComboBox.SelectedValueChanged += SeriesComboBox_SelectionChanged;
            // 
            // labelPut
            // 
            putLabel.AutoSize = true;
            putLabel.CustomBackColor = System.Drawing.Color.Empty;
            putLabel.CustomForeColor = System.Drawing.Color.Empty;
            putLabel.CustomShadowColor = System.Drawing.Color.Empty;
            putLabel.Location = new System.Drawing.Point(773, 5);
            putLabel.Name = "labelPut";
            putLabel.ShowToolTip = false;
            putLabel.Size = new System.Drawing.Size(24, 13);
            putLabel.TabIndex = 1;
            putLabel.Text = "Put";
            putLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            putLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            putLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // labelCall
            // 
            callLabel.AutoSize = true;
            callLabel.CustomBackColor = System.Drawing.Color.Empty;
            callLabel.CustomForeColor = System.Drawing.Color.Empty;
            callLabel.CustomShadowColor = System.Drawing.Color.Empty;
            callLabel.Location = new System.Drawing.Point(151, 5);
            callLabel.Name = "labelCall";
            callLabel.ShowToolTip = false;
            callLabel.Size = new System.Drawing.Size(25, 13);
            callLabel.TabIndex = 0;
            callLabel.Text = "Call";
            callLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            callLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            callLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // panelCall
            // 
            callPanel.BackColor = System.Drawing.Color.Transparent;
            callPanel.Dock = DockStyle.Left;
            callPanel.Location = new System.Drawing.Point(0, 25);
            callPanel.Name = "panelCall";
            callPanel.Padding = new Padding(1, 0, 2, 0);
            callPanel.Size = new System.Drawing.Size(200, 427);
            callPanel.TabIndex = 1;
            // 
            // panelStrikes
            // 
            strikesPanel.BackColor = System.Drawing.Color.Transparent;
            strikesPanel.Dock = DockStyle.Left;
            strikesPanel.Location = new System.Drawing.Point(200, 25);
            strikesPanel.Name = "panelStrikes";
            strikesPanel.Padding = new Padding(2, 0, 2, 0);
            strikesPanel.Size = new System.Drawing.Size(80, 427);
            strikesPanel.TabIndex = 2;
            // 
            // panelPut
            // 
            putPanel.BackColor = System.Drawing.Color.Transparent;
            putPanel.Dock = DockStyle.Left;
            putPanel.Location = new System.Drawing.Point(280, 25);
            putPanel.Name = "panelPut";
            putPanel.Padding = new Padding(2, 0, 1, 0);
            putPanel.Size = new System.Drawing.Size(200, 427);
            putPanel.TabIndex = 3;
            // 
            // scrollbar
            // 
            scrollBar.Dock = DockStyle.Right;
            scrollBar.Location = new System.Drawing.Point(1003, 25);
            scrollBar.Name = "scrollbar";
            scrollBar.Orientation = Core2.ScrollBarTypes.Orientation.Vertical;
            scrollBar.Size = new System.Drawing.Size(6, 427);
            scrollBar.TabIndex = 4;
            scrollBar.ThumbDown = false;
            scrollBar.ThumbDragging = false;
            // 
            // OptionTraderClassicControl
            // 
            AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = System.Drawing.Color.Transparent;
            Controls.Add(scrollBar);
            Controls.Add(putPanel);
            Controls.Add(strikesPanel);
            Controls.Add(callPanel);
            Controls.Add(headerPanel);
            Name = "OptionTraderClassicControl";
            Padding = new Padding(0, 0, 0, 4);
            Size = new System.Drawing.Size(1007, 456);
            headerPanel.ResumeLayout(false);
            headerPanel.PerformLayout();
            ResumeLayout(false);
        }
    }
}
