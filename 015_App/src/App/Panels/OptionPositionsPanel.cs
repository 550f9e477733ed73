/*
 * Shows the option trader's paper positions in the positions table, built from
 * PaperPositionCache.ActivePapers and kept current by the cache's added, removed, updated and
 * refreshed events. Papers without a Position are ignored in every handler and in the list. After
 * each populate and each added paper, RefreshTableOptions gives every PositionRow the option
 * trader and unhides columns 37 to 42. A footer callback passes the table's own totals through for
 * those columns and replaces column 3 with a signed notional sum; destroy removes the four
 * handlers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.util;
using Accounts;
using Controls2;
using Core2;
using Instruments2;
using Positions;
using PricingLibrary;
using QuickTableControls;
using Resources;
using Screens;
using PositionRow = Accounts.PositionRow;
using TradeItem = OrderTypes.PositionBase;

namespace App.Panels
{
    using OptionTrader = PricingLibrary.OptionTrader;
    using Paper = global::Trading.Orders.PaperOrder;
    using PaperPositionHandler = global::Trading.Orders.PaperHandler;
    using PaperChangedHandler = global::Trading.Orders.PaperQuoteHandler;
    [ScreenName("OptionPositionsPanel")]
    public class OptionPositionsPanel : Positions.PositionsPanel
    {
        /// <summary>
        /// Set in the constructor and nulled by destroy; the constructor reads its
        /// PaperPositionCache without a null check, so that cache must exist when the panel is
        /// built.
        /// </summary>
        private OptionTrader _optionTrader;

        public OptionPositionsPanel(OptionTrader optionTrader) : base(global::Charting.AppContext.Instance, true)
        {
            this._optionTrader = optionTrader;
            // Each of these four subscriptions has a matching removal in destroy.
            _optionTrader.PaperPositionCache.PaperAdded += new PaperPositionHandler(_optionTrader_PaperCreated);
            _optionTrader.PaperPositionCache.PaperRemoved += new PaperPositionHandler(_optionTrader_PaperRemoved);
            _optionTrader.PaperPositionCache.PaperUpdated += new PaperChangedHandler(_optionTrader_PaperChanged);
            _optionTrader.PaperPositionCache.Refreshed += new RefreshHandler(_optionTrader_PaperPopulated);

            IsShouldAutoSelectNextRow = false;

            IsUsingPLColumnColor = false;

            IsShouldFlashInstruments = false;
            
            IsTrackingMarketChanges = false;
            IsExternalDataSource = true;

            var mi = GetMenuCommandById("panel.copypanel");
            if (mi != null)
            {
                mi.Visible = false;
            }
            PositionStore.AllowReorder = true;

            // Column 3 is the one whose footer total CellValueCallback computes itself.
            PositionStore.tableColumns[3].IsUsingAddedColor = true;
        }
        public override void destroy()
        {
            // A second destroy skips the cache because _optionTrader is already null. Removal with
            // new delegate instances works because delegates compare by target and method.
            if (_optionTrader?.PaperPositionCache != null)
            {
                _optionTrader.PaperPositionCache.PaperAdded -= new PaperPositionHandler(_optionTrader_PaperCreated);
                _optionTrader.PaperPositionCache.PaperRemoved -= new PaperPositionHandler(_optionTrader_PaperRemoved);
                _optionTrader.PaperPositionCache.PaperUpdated -= new PaperChangedHandler(_optionTrader_PaperChanged);
                _optionTrader.PaperPositionCache.Refreshed -= new RefreshHandler(_optionTrader_PaperPopulated);
                _optionTrader = null;
            }
            base.destroy();
        }
        private void _optionTrader_PaperPopulated()
        {
            populate();
        }
        private void _optionTrader_PaperRemoved(Paper paper)
        {
            if (paper.Position != null)
            {
                // Calls the base version explicitly, with a null sender, because this class
                // overrides BaseDataCache_RemovePositionEvent with an empty body.
                base.BaseDataCache_RemovePositionEvent(null, paper.Position);
            }
        }
        private void _optionTrader_PaperCreated(Paper paper)
        {
            if (paper.Position != null)
            {
                // Same explicit base call for adding; RefreshTableOptions then hands the option
                // trader to the new row and rebuilds the columns.
                base.BaseDataCache_AddPositionEvent(null, paper.Position);
                RefreshTableOptions();
            }
        }
        /// <summary>
        /// Every row whose underlying instrument id matches the paper's position is told to update,
        /// so one paper change can refresh several rows; byQuote is not used. Rows that are not
        /// PositionRow are skipped.
        /// </summary>
        private void _optionTrader_PaperChanged(Paper paper, bool byQuote)
        {
            if (paper.Position != null)
            {
                foreach (TableRow row in PositionStore.Rows)
                {
                    PositionRow trp = row.rowBase as PositionRow;
                    if (trp != null)
                        if (trp.Position.UnderlyingInstrumentId == paper.Position.UnderlyingInstrumentId)
                        {
                            trp.fireUpdate();
                        }
                }
            }
        }
        public override void populate()
        {
            base.populate();
            // The footer callback is attached again after every populate rather than once in the
            // constructor.
            PositionStore.TotalFormatter = CellValueCallback;
        }
        protected override void OnPopulateFinished()
        {
            base.OnPopulateFinished();
            // Runs after the base has finished filling the table, so the new rows exist to receive
            // the option trader.
            RefreshTableOptions();
        }
        #region Overrides
        /// <summary>
        /// Builds a new list each call from ActivePapers in their order, keeping only papers whose
        /// Position is set; a null trader or cache gives an empty list.
        /// </summary>
        protected override List<OrderTypes.Position2> GetPositionList()
        {
            if (_optionTrader?.PaperPositionCache == null)
            {
                return new List<OrderTypes.Position2>();
            }
            List<Paper> paperList = _optionTrader.PaperPositionCache.ActivePapers;
            List<OrderTypes.Position2> list = new List<OrderTypes.Position2>();
            foreach (Paper paper in paperList)
            {
                if (paper.Position != null)
                {
                    list.Add(paper.Position);
                }
            }
            return list;
        }
        public override void closeAllPositions(object event_sender, EventArgs e)
        {
            try
            {
                List<OrderTypes.Position2> po = GetPositionList();
                // Every position must be a TradeItem for the cast. Any exception from building the
                // list or showing the dialog is shown to the user.
                ClosePositionsForm.ShowCloseAllPositions(false, po.Cast<TradeItem>().ToList(), null, null);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
        }

        /// <summary>
        /// Left empty, together with the removal override below, so positions enter and leave the
        /// table only through the paper handlers above, which call the base versions directly.
        /// </summary>
        protected override void BaseDataCache_AddPositionEvent(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {

        }
        protected override void BaseDataCache_RemovePositionEvent(TradeHistory.DataCache2 sender, OrderTypes.Position2 position)
        {

        }
        public override string ToString()
        {
            return "OPTION_POSITIONSPANEL";
        }
        #region FooterCustomization
        /// <summary>
        /// Only columns 37 to 42 and column 3 are handled; every other column gets false with a
        /// zero total and an empty string.
        /// </summary>
        private bool CellValueCallback(QuickTableColumn col, out double totalValue, out string formatedTotalValue, int parTotalCount, double parTotalValue, double parAbsTotalValue)
        {
            totalValue = 0;
            formatedTotalValue = string.Empty;
            var columnID = col.Index;

            if (!(
                (columnID > 36 && columnID < 43)
                || (columnID == 3)))
            { return false; }

            // For columns 37 to 42 the passed total is used as is. Column 41 is shown as a
            // percentage with three decimals, for example 0.01234 shows about 1.234%, with the
            // symbol placed by the current culture; the others use Utils.GetDecimalPlaces with 2
            // and 4.
            if (columnID != 3)
            {
                totalValue = parTotalValue;
                if (columnID == 41)
                {
                    formatedTotalValue = parTotalValue.ToString("P3");
                }
                else
                {
                    formatedTotalValue = CachedInstrument.FormatValue(parTotalValue, Utils.GetDecimalPlaces(parTotalValue, 2, 4));
                }
                return true;
            }

            double total = 0;
            int precCount = 0;
            for (var i = 0; i < PositionStore.Rows.Count; i++)
            {
                if (PositionStore.Rows[i] is GroupRow)
                    continue;

                // Non-group rows must hold a PositionRow, since the result is used without a null
                // check. Rows for the trader's current instrument are left out of the sum.
                PositionRow rowPosition = PositionStore.Rows[i].rowBase as PositionRow;
                if (rowPosition.GetCurrentInstrument() == _optionTrader.GetCurrentInstrument())
                    continue;

                // The column 2 cell value is unboxed straight to double, so it must hold a boxed
                // double or this throws InvalidCastException.
                total += OptionTraderPanel.SignedNotional(
                    rowPosition.Position.GetCurrentPrice(),
                    (double)PositionStore.Rows[i].Cells[2, true].Value,
                    rowPosition.Position.Operation);

                // The total is formatted with the largest underlying precision among summed rows,
                // 0 when none count.
                precCount = Math.Max(rowPosition.Position.UnderlyingInstrumentInfo.getPrecision(), precCount);
            }

            totalValue = total;
            formatedTotalValue = CachedInstrument.FormatValue(totalValue, precCount);

            return true;
        }
        #endregion

        /// <summary>
        /// Does nothing without a table. Columns 37 to 42 are unhidden on every call, so a user who
        /// hides one of them sees it again after the next populate, added paper or reset.
        /// </summary>
        private void RefreshTableOptions()
        {
            if (PositionStore == null)
                return;

            foreach (TableRow row in PositionStore.Rows)
            {
                PositionRow rowPosition = row.rowBase as PositionRow;
                if (rowPosition == null)
                    continue;

                rowPosition.optionTrader = _optionTrader;
            }

            var column23 = PositionStore.tableColumns[37];
            var column24 = PositionStore.tableColumns[38];
            var column25 = PositionStore.tableColumns[39];
            var column26 = PositionStore.tableColumns[40];
            var column27 = PositionStore.tableColumns[41];

            PositionStore.tableColumns[42].Hidden =
            column27.Hidden =
            column26.Hidden =
            column25.Hidden =
            column24.Hidden =
            column23.Hidden = false;

            PositionStore.CollectUpdateColumns();
            PositionStore.SortColumns();
            PositionStore.RebuildColumnMenu();
            // UpdateAllItems runs after the column rebuild, so the rows are redrawn with the
            // trader reference set above.
            PositionStore.UpdateAllItems(true);
        }
        public override void ResetToDefaults()
        {
            base.ResetToDefaults();
            ApplyColumnVisibility();
            ApplyColumnOrder();

            // Column 25 is hidden after the visibility and order are reapplied;
            // RefreshTableOptions then leaves it hidden while making columns 37 to 42 visible and
            // rebuilding the column menu.
            PositionStore.tableColumns[25].Hidden = true;

            RefreshTableOptions();
        }
        #endregion
    }
}
