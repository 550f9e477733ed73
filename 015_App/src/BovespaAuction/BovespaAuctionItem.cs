/*
 * Wraps one auction instrument as a ten-column table row. getValue returns the raw cell values
 * used for sorting, and GetDataType gives the comparison for each column. getColumnLabel returns
 * the displayed text, mostly read from the instrument's Level1 data and shown as not available
 * when that data is absent. Each non-null quote arriving through newQuote makes fireUpdate tell
 * the registered listeners to refresh the row. Dispose only drops the reference to the instrument.
 */
using System;
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using HotKeys;

namespace BovespaAuction
{
    /// <summary>
    /// Column numbers 0 to 9 index the columns array, the columnTypes array and the switch cases in
    /// getValue and getColumnLabel, so adding or moving a column means changing all four together.
    /// </summary>
    internal class BovespaAuctionItem : AccountsPanel.ItemBase, Contracts.IQuickTableItem, IQuoteListener, IDisposable
    {
        #region members
        private BovespaItem bovespaItem;
        /// <summary>
        /// Shared counter across instances; each new item takes the current value as its id, so ids
        /// run "0", "1", "2" in construction order.
        /// </summary>
        private static int _nextItemId;
        private string _itemId;
        private List<IItemListener> listeners;
        private bool disposed = false;
        #endregion

        public string ItemId { get { return _itemId; } }

        public BovespaAuctionItem(BovespaItem bovespaItem, AppContext2.SessionSettings sessionSettings)
            : base(sessionSettings)
        {
            int count = _nextItemId++;
            _itemId = count.ToString();

            listeners = new List<IItemListener>();
            this.bovespaItem = bovespaItem;
        }

        public void addItemListener(IItemListener listener)
        {
            // Contains uses the listener's equality, so a listener already registered is not added
            // a second time and notifications keep registration order.
            if (!listeners.Contains(listener))
                listeners.Add(listener);
        }

        public void removeItemListener(IItemListener listener)
        {
            // Removing a listener that is not registered does nothing.
            if (listeners.Contains(listener))
                listeners.Remove(listener);
        }

        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }

        public int ColumnCount()
        {
            return columns.Length;
        }

        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);

            // Columns 3, 5 and 6 show text that differs from getValue; columns 7 and 9 show the
            // same text as getValue, and column 8 shows the quantity as a string instead of the
            // number.
            switch (column)
            {
                case 5: //"AuctionPrice":
                    if (bovespaItem.Level1() == null)
                        return Localization.Localizer.GetString("general.N_A");
                    // The price is shown as the feed's preformatted string, while getValue parses
                    // it into a number for sorting.
                    return bovespaItem.Level1().Level1.strIndicativeAuctionPrice;

                case 6: //"LastPrice":
                    if (bovespaItem.Level1() == null)
                        return Localization.Localizer.GetString("general.N_A");
                    return bovespaItem.Level1().Level1.strLastPrice(DateFormatter.Default);

                case 3: //"TheoreticalQty":
                    // When Level1 is missing, the ?. chain passes null as the second argument to
                    // sGetBovespaInfoLabel, together with the part value.
                    return Utils.sGetBovespaInfoLabel(bovespaItem.Part(), bovespaItem.Level1()?.DataCache.sGetPI(bovespaItem.Level1(), bovespaItem.Part(), false, Utils.BovespaCacheTitle), null);

                case 7: //"AuctionEndTime":
                    return bovespaItem.Level1()?.Level1.AuctionEndTime ?? Localization.Localizer.GetString("general.N_A");

                case 8: //"RemainingQty":
                    return bovespaItem.Level1()?.Level1.RemainingQuantityStr ?? Localization.Localizer.GetString("general.N_A");

                case 9: //"RemainingQtySide":
                    return bovespaItem.Level1()?.Level1.RemainingQuantitySideStr ?? Localization.Localizer.GetString("general.N_A");

                default:
                    // Covers columns 0, 1, 2 and 4 and any other index; a null value, as from an
                    // index outside 0 to 9, becomes an empty string.
                    return value?.ToString() ?? string.Empty;
            }
        }

        public object getValue(int column)
        {
            switch (column)
            {
                case 0: //"Symbol":
                    {
                        return bovespaItem.Symbol();
                    }
                case 1: //"Description":
                    {
                        return bovespaItem.Description();
                    }
                case 2: //"Type":
                    {
                        return bovespaItem.Type();
                    }
                case 3: //"TheoreticalQty":
                    {
                        // Column 3 sorts by Part(), the same value its label is built from in
                        // getColumnLabel.
                        return bovespaItem.Part();
                    }
                case 4: //"Part":
                    {
                        return bovespaItem.onMarket();
                    }
                case 5: //"AuctionPrice":
                    {
                        // Without Level1 data the auction price sorts as zero.
                        return bovespaItem.Level1() != null
                            ? Utils.ParseDouble(bovespaItem.Level1().Level1.getIndicativeAuctionPrice, 0)
                            : 0;
                    }
                case 6: //"LastPrice":
                    {
                        return bovespaItem.Level1()?.Level1.getLastPrice(DateFormatter.Default);
                    }
                case 7: //"AuctionEndTime":
                    {
                        return bovespaItem.Level1()?.Level1.AuctionEndTime ?? Localization.Localizer.GetString("general.N_A");
                    }
                case 8: //"RemainingQty":
                    {
                        // A missing quantity becomes NaN rather than null, so the column still
                        // holds a number.
                        return bovespaItem.Level1()?.Level1.RemainingQuantity ?? double.NaN;
                    }
                case 9: //"RemainingQtySide":
                    {
                        return bovespaItem.Level1()?.Level1.RemainingQuantitySideStr ?? Localization.Localizer.GetString("general.N_A");
                    }
            }
            // Any column outside 0 to 9 has no value.
            return null;
        }

        #region dispose methods

        protected virtual void Dispose(bool disposing)
        {
            // Repeated calls have no further effect; only the first clears the instrument
            // reference, the disposing flag does not change what happens, and the listeners are
            // left registered.
            if (!disposed)
            {
                this.bovespaItem = null;
                disposed = true;
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion dispose methods

        #region COLUMS

        /// <summary>
        /// One entry per column, in the same order as columns: text columns 0, 1, 2, 7 and 9
        /// compare case-insensitively, and the rest use the default comparison.
        /// </summary>
        private static QuickTableComparingType[] columnTypes = new QuickTableComparingType[]
            {
                QuickTableComparingType.CellComparingType_StringCaseInsensitive,
                QuickTableComparingType.CellComparingType_StringCaseInsensitive,
                QuickTableComparingType.CellComparingType_StringCaseInsensitive,
                QuickTableComparingType.CellComparingType_DefaultComparison,
                QuickTableComparingType.CellComparingType_DefaultComparison,
                QuickTableComparingType.CellComparingType_DefaultComparison,
                QuickTableComparingType.CellComparingType_DefaultComparison,
                QuickTableComparingType.CellComparingType_StringCaseInsensitive,
                QuickTableComparingType.CellComparingType_DefaultComparison,
                QuickTableComparingType.CellComparingType_StringCaseInsensitive
            };

        /// <summary>
        /// The first seven columns are fixed in width through Resizable = false; the last three
        /// keep the ColumnParams default.
        /// </summary>
        private static ColumnParams[] columns =
            {
                new ColumnParams("panel.bovespa.tableItem.Symbol",65, ColumnAlignment.MiddleLeft, false, true, false, false, false, 0.0, 30, ColumnFormat.Symbol, true) { Resizable = false },
                new ColumnParams("panel.bovespa.tableItem.Description",65, ColumnAlignment.MiddleLeft, false, true, false, false, false, 0.0, 30, ColumnFormat.Text, false) { Resizable = false },
                new ColumnParams("panel.bovespa.tableItem.Type",65, ColumnAlignment.MiddleLeft, false, true, false, false, false, 0.0, 30, ColumnFormat.Text, false) { Resizable = false },
                new ColumnParams("panel.bovespa.tableItem.TheoreticalQty",65, ColumnAlignment.MiddleRight, false, true, false, false, false, 0.0, 30, ColumnFormat.Number, false) { Resizable = false },
                new ColumnParams("panel.bovespa.tableItem.Part",65, ColumnAlignment.MiddleLeft, false, true, false, false, false, 0.0, 30, ColumnFormat.Text, false) { Resizable = false },
                new ColumnParams("panel.bovespa.tableItem.AuctionPrice",65, ColumnAlignment.MiddleRight, false, true, false, false, false, 0.0, 30, ColumnFormat.Number, false) { Resizable = false },
                new ColumnParams("panel.bovespa.tableItem.LastPrice",65, ColumnAlignment.MiddleRight, false, true, false, false, false, 0.0, 30, ColumnFormat.Number, false) { Resizable = false },
                new ColumnParams("panel.bovespa.tableItem.AuctionEndTime",65, ColumnAlignment.MiddleLeft, false, true, false, false, false, 0.0, 30, ColumnFormat.Text, true),
                new ColumnParams("panel.bovespa.tableItem.RemainingQty",65, ColumnAlignment.MiddleRight, false, false, false, false, false, 0.0, 30, ColumnFormat.Text, true),
                new ColumnParams("panel.bovespa.tableItem.RemainingQtySide",65, ColumnAlignment.MiddleLeft, false, false, false, false, false, 0.0, 30, ColumnFormat.Text, true)
            };

        #endregion COLUMS

        #region event handlers for quote and ticker update events
        public void newQuote(QuoteMessage message)
        {
            // A null message is ignored; any other quote refreshes the whole row, whatever it
            // contains.
            if(message == null)
                return;
            {
                this.fireUpdate();
            }
        }

        #endregion event handlers for quote and ticker update events

        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            // Indexes past the end of the array fall back to the default comparison.
            if (columnIndex < columnTypes.Length)
            {
                return columnTypes[columnIndex];
            }
            return QuickTableComparingType.CellComparingType_DefaultComparison;
        }

        /// <summary>
        /// Exceptions from any listener are traced, and the remaining listeners after the
        /// failing one still get the update for that round.
        /// </summary>
        public override void fireUpdate()
        {
            // iterate through the listeners and send out the items to be updated...
            for (int i = 0; i < listeners.Count; i++)
            {
                try
                {
                    // Count is read on every pass, so a listener added during an update is also
                    // called in the same round, and removing one during it shifts the later
                    // listeners down one index.
                    listeners[i].updateItem(this);
                }
                catch (Exception ex)
                {
                    System.Diagnostics.Trace.WriteLine(ex);
                }
            }
        }
    }
}
