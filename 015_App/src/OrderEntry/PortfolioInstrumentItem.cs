/*
 * Presents one portfolio leg as a table row: instrument, coefficient, bid, ask, an empty fifth
 * column and last price, plus two more defined columns. SetInstrument moves the row between
 * instruments. It detaches the IQuoteListener subscription and NewQuote handler from the old
 * instrument, drops its _koef entry, attaches both to the new one, seeds a first refresh, and
 * keeps a nonzero _koef entry for the new instrument. Quotes from either channel end in
 * fireUpdate, which pushes the row to the registered listeners. Dispose detaches both channels
 * from the current instrument.
 */
using System;
using System.Collections.Generic;
using AccountsPanel;
using Calendar;
using HotKeys;
using Localization;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;

namespace OrderEntry
{
    public partial class PortfolioInstrumentItem : ItemBase,
        Contracts.IAccountTableRow,
        IQuoteListener,
        IDisposable
    {

        public string ItemId
        {
            get { return _guid; }
        }

        /// <summary>
        /// Returns the instrument last given to SetInstrument, or null before the first call.
        /// </summary>
        public override Instrument2 GetCurrentInstrument()
        {
            return _ins;
        }

        /// <summary>
        /// Moves the row from its current instrument to ins; ins may be null to detach. Both quote
        /// channels are removed from the old instrument, and its _koef entry is dropped, before
        /// _ins changes, so the old instrument stops calling this row.
        /// </summary>
        public void SetInstrument(Instrument2 ins)
        {
            if (_ins != null)
            {
                _ins.UnsubscribeListener(this, QuoteEvent.Quote);
                _ins.NewQuote -= this.UpdateQuote;
                _koef.Remove(_ins.InstrumentDescription);
            }
            _ins = ins;

            if (_ins != null)
            {
                _ins.NewQuote += this.UpdateQuote;
                _ins.SubscribeListener(this, QuoteEvent.Quote);
                // Seeds the row with a quote at once. It uses LastQuote first; if that is null and
                // the instrument is not an ISpecialInstrument, it uses the portfolio's cached
                // quote from the instrument's DataCache.
                Quote1Message q = _ins.LastQuote;
                if ((q == null) && !(_ins is ISpecialInstrument))
                    if ((_ins as IInstrumentCache).DataCache.GetPortfolio() != null)
                        q = (_ins as IInstrumentCache).DataCache.GetPortfolio().GetCachedQuote(_ins);
                if (q != null)
                    newQuote(q);
                // Keeps a nonzero coefficient and replaces zero with 1. If Get returns 2.5, 2.5 is
                // stored again; if it returns 0, the entry becomes 1.
                _koef.Set(_ins.InstrumentDescription, _koef.Get(_ins.InstrumentDescription) != 0 ? _koef.Get(_ins.InstrumentDescription) : 1);
            }
            // Runs even when ins is null, so tables redraw the emptied row.
            fireUpdate();
        }

        /// <summary>
        /// Handles NewQuote by reading the last quote with QuoteValid.SOFT and refreshing only when
        /// one is returned.
        /// </summary>
        private void UpdateQuote()
        {
            Quote1Message q = _ins != null ? _ins.GetLastQuote(QuoteValid.SOFT) : null;
            if (q != null)
                newQuote(q);
        }
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return dataTypes[columnIndex];
        }

        private static readonly uint logId = 0;

        /// <summary>
        /// Null entries in the listener list are skipped.
        /// </summary>
        public virtual void fireUpdate()
        {
            for (int i = 0; i < _table.Count; i++)
            {
                _table[i]?.updateItem(this);
            }
        }
        /// <summary>
        /// Detaches both quote channels from the current instrument. _ins stays set, and its _koef
        /// entry is left in place.
        /// </summary>
        public void Dispose()
        {
            if (_ins != null)
            {
                _ins.NewQuote -= this.UpdateQuote;
                _ins?.UnsubscribeListener(this, QuoteEvent.Quote);
            }
        }
        /// <summary>
        /// Counts all eight definitions, including columns 6 and 7, for which getValue returns an
        /// empty string.
        /// </summary>
        public virtual int ColumnCount()
        {
            return columns.Length;
        }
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
        /// Returns display text and passes back the raw value. Column 0 shows DisplayName even
        /// though getValue gives InstrumentDescription. Columns not listed show the raw value's
        /// ToString.
        /// </summary>
        public virtual string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            switch (column)
            {
                case 0:
                    {
                        if (_ins == null)
                        {
                            return string.Empty;
                        }

                        return _ins.DisplayName;
                    }

                case 2:
                case 3:
                case 5:
                    {
                        // When _ins is null, getValue gives NaN here, so the check below shows the
                        // localized N/A text.
                        double price = (double)value;
                        if (_ins == null || double.IsNaN(price))
                        {
                            return Localizer.GetString("general.N_A");
                        }

                        return _ins.formatPrice(price, true);
                    }

                default:
                    {
                        return value.ToString();
                    }
            }
        }
        /// <summary>
        /// Raw cell values: column 0 is InstrumentDescription, column 1 is the _koef coefficient,
        /// and columns 2, 3 and 5 are bid, ask and last from Level1 at the current user's
        /// QuoteLevel, read afresh on each call.
        /// </summary>
        public virtual object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    {
                        return _ins?.InstrumentDescription;
                    }

                case 1:
                    {
                        // 0d keeps column 1 a double when no instrument is set.
                        return _ins != null ? _koef.Get(_ins?.InstrumentDescription) : 0d;
                    }

                case 2:
                    {
                        return _ins != null ? _ins.Level1.getBid(AppContext2.AppContext.CurrentUser().GetSettings().QuoteLevel) : double.NaN;
                    }

                case 3:
                    {
                        return _ins != null ? _ins.Level1.getAsk(AppContext2.AppContext.CurrentUser().GetSettings().QuoteLevel) : double.NaN;
                    }

                case 4:
                    {
                        return "";
                    }

                case 5:
                    {
                        return _ins != null ? _ins.Level1.getLastPrice(AppContext2.AppContext.CurrentUser().GetSettings().QuoteLevel) : double.NaN;
                    }

                default:
                    {
                        return "";
                    }
            }
        }
        /// <summary>
        /// Editable is set on the shared static array, so once any row is asked for column 6 or 7,
        /// that column is editable for every row.
        /// </summary>
        public virtual ColumnParams GetColumnParams(int i)
        {
            if ((i == 6) || (i == 7))
            {
                columns[i].Editable = true;
            }

            return columns[i];
        }

        /// <summary>
        /// Called by UpdateQuote and SetInstrument as well; any quote redraws the whole row.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            fireUpdate();
        }

        /// <summary>
        /// Eight types parallel to columns; indexes 0, 4 and 6 compare as strings and the rest as
        /// doubles.
        /// </summary>
        public static readonly QuickTableComparingType[] dataTypes = { QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE, QuickTableComparingType.STRING, QuickTableComparingType.DOUBLE };

        /// <summary>
        /// Order matches getValue: instrument, coefficient, bid, ask, remove, last, then Legs and
        /// Coefficient.
        /// </summary>
        public static readonly ColumnParams[] columns = { new ColumnParams("panel.PortfolioInstruments.instrument", 90, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true), new ColumnParams("panel.PortfolioInstruments.koefficient", 90, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true), new ColumnParams("panel.PortfolioInstruments.bid", 60, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true), new ColumnParams("panel.PortfolioInstruments.ask", 60, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true), new ColumnParams("panel.PortfolioInstruments.remove", 60, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true), new ColumnParams("panel.PortfolioInstruments.last", 60, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true), new ColumnParams("panel.PortfolioInstruments.Legs", 60, ColumnAlignment.Left, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true), new ColumnParams("panel.PortfolioInstruments.Coefficient", 60, ColumnAlignment.Right, false, true, false, false, false, 0.0, 30, ColumnFormat.Default, true) };

    }
}
