/*
 * Presents a portfolio group as a table row with six columns, each with a fixed comparison type in
 * dataTypes and a definition in columns. getValue and getColumnLabel build raw and display values
 * from _instrument; bid, ask and last come from its Level1 data at the current user's QuoteLevel,
 * read afresh on each call. The row listens for quotes on each leg in _instrument.Instruments.
 * RefreshSubscriptions rebuilds that set of legs and Dispose releases it. A refresh or any
 * incoming quote calls fireUpdate, which pushes the row to every registered IItemListener.
 */
using System;
using System.Collections.Generic;
using AccountsPanel;
using Calendar;
using HotKeys;
using Localization;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace OrderEntry
{
    public partial class PortfolioGroupItem : ItemBase,
        Contracts.IAccountTableRow,
        IDisposable,
        IQuoteListener
    {
        /// <summary>
        /// Looks up the column's comparison type in dataTypes. columnIndex must be 0 to 5, because
        /// the array has six entries parallel to columns.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return dataTypes[columnIndex];
        }

        /// <summary>
        /// Brings the quote subscriptions in line with the legs now in _instrument.Instruments. It
        /// unsubscribes from and forgets the legs tracked last time, subscribes to each current
        /// leg, then refreshes the row. Any exception is swallowed. For example, if _instrument is
        /// null, the second loop throws after the old list was cleared, so the row ends with no
        /// subscriptions and no update is sent.
        /// </summary>
        public void RefreshSubscriptions()
        {
            try
            {
                if (_instruments != null && _instruments.Count > 0)
                {
                    foreach (var ins in _instruments)
                        ins?.UnsubscribeListener(this, QuoteEvent.Quote);

                    _instruments.Clear();
                }

                // The list is created on first use so that later refreshes and Dispose have one
                // place to find every subscribed leg.
                if (_instruments == null)
                    _instruments = new List<Instrument2>();

                foreach (var ins in _instrument.Instruments)
                {
                    if (ins != null)
                        ins.SubscribeListener(this, QuoteEvent.Quote);

                    // Null legs are recorded too, so the list holds one entry per leg; the ?.
                    // calls on unsubscribe and in Dispose tolerate them.
                    _instruments.Add(ins);
                }

                fireUpdate();
            }
            catch
            {
            }
        }

        public string ItemId
        {
            get { return _guid; }
        }

        /// <summary>
        /// Calls updateItem on each registered listener in order of registration so its table
        /// redraws this row.
        /// </summary>
        public virtual void fireUpdate()
        {
            for (int i = 0; i < _table.Count; i++)
            {
                _table[i].updateItem(this);
            }
        }
        public void Dispose()
        {
            // Unsubscribes from the legs tracked at the last subscription refresh.
            if (_instruments != null)
                foreach (var instr in _instruments)
                    instr?.UnsubscribeListener(this, QuoteEvent.Quote);
        }
        public virtual int ColumnCount()
        {
            return columns.Length;
        }
        /// <summary>
        /// A listener that is already registered is not added again, so each listener gets one
        /// updateItem call per fireUpdate.
        /// </summary>
        public virtual void addItemListener(IItemListener listener)
        {
            if (!(_table.Contains(listener)))
            {
                _table.Add(listener);
            }
        }

        public virtual void removeItemListener(IItemListener listener)
        {
            if (_table.Contains(listener))
            {
                _table.Remove(listener);
            }
        }
        /// <summary>
        /// Returns the display text for a column and passes back the raw value from getValue.
        /// Column 1 formats the last quote's bid. Columns 3 to 5 take bid, ask and last as text
        /// from Level1 at the current user's QuoteLevel. Missing data shows a localized
        /// placeholder.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            switch (column)
            {
                case 1:
                    {
                        if (_instrument == null || _instrument.LastQuote == null)
                        {
                            return Localizer.GetString("panels.portfolio.NoAvailable");
                        }

                        return _instrument.formatPrice(_instrument.LastQuote.Bid, true);
                    }

                case 3:
                    {
                        if (_instrument == null)
                        {
                            return Localizer.GetString("general.N_A");
                        }

                        double bid;
                        return _instrument.Level1.strBid(AppContext2.AppContext.CurrentUser().GetSettings().QuoteLevel, out bid);
                    }

                case 4:
                    {
                        if (_instrument == null)
                        {
                            return Localizer.GetString("general.N_A");
                        }

                        double ask;
                        return _instrument.Level1.strAsk(AppContext2.AppContext.CurrentUser().GetSettings().QuoteLevel, out ask);
                    }

                case 5:
                    {
                        if (_instrument == null)
                        {
                            return Localizer.GetString("general.N_A");
                        }

                        return _instrument.Level1.strLastPrice(AppContext2.AppContext.CurrentUser().GetSettings().QuoteLevel);
                    }

                default:
                    {
                        // Columns 0 and 2 end up here: column 0 shows DisplayName or an empty
                        // string, and column 2 shows an empty string.
                        return value.ToString();
                    }
            }
        }
        /// <summary>
        /// Raw cell values in the same column order. When _instrument is null, columns 0 and 2 give
        /// empty strings and columns 3 to 5 give -1.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    {
                        return _instrument == null ? "" : _instrument.DisplayName;
                    }

                case 1:
                    {
                        // The conditional's type is double, so a missing quote yields 0.0 rather
                        // than an int.
                        return _instrument != null && _instrument.LastQuote != null ? _instrument.LastQuote.Bid : 0;
                    }

                case 2:
                    {
                        return "";

                    }

                case 3:
                    {
                        return _instrument != null ? _instrument.Level1.getBid(AppContext2.AppContext.CurrentUser().GetSettings().QuoteLevel) : -1;
                    }

                case 4:
                    {
                        return _instrument != null ? _instrument.Level1.getAsk(AppContext2.AppContext.CurrentUser().GetSettings().QuoteLevel) : -1;
                    }

                case 5:
                    {
                        return _instrument != null ? _instrument.Level1.getLastPrice(AppContext2.AppContext.CurrentUser().GetSettings().QuoteLevel) : -1;
                    }

                default:
                    {
                        return "";
                    }
            }
        }
        /// <summary>
        /// Returns the shared static entry, so any change a caller makes to it applies to every
        /// row.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }

        /// <summary>
        /// A quote on any subscribed leg redraws the whole row; the message itself is not read.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            fireUpdate();
        }

        private static readonly uint logId = 0;

        /// <summary>
        /// One comparison type per column, parallel to columns: name and column 2 compare as
        /// strings, the price columns as doubles.
        /// </summary>
        public static readonly QuickTableComparingType[] dataTypes = { QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE };

        /// <summary>
        /// Definitions in display order (name, price, remove, bid, ask, last), matching the cases
        /// in getValue.
        /// </summary>
        public static readonly ColumnParams[] columns = { new ColumnParams("panel.PortfolioInstruments.name", 120, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true), new ColumnParams("panel.PortfolioInstruments.price", 90, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true), new ColumnParams("panel.PortfolioInstruments.remove", 60, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true), new ColumnParams("panel.PortfolioInstruments.bid", 90, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true), new ColumnParams("panel.PortfolioInstruments.ask", 90, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true), new ColumnParams("panel.PortfolioInstruments.last", 90, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true) };

    }
}
