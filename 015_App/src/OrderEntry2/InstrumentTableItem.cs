/*
 * Presents one instrument as a table row: getValue produces raw cell values, getColumnLabel turns
 * them into display text, and GetDataType and GetColumnParams describe each column from static
 * arrays shared by every row. SetInstrument moves the quote event handler, the listener
 * subscription and the synchronizer entry from the old instrument to the new one, then pushes an
 * initial quote if one is cached. Each incoming quote, through instrument_NewQuote or newQuote,
 * ends in fireUpdate, which calls updateItem on each registered item listener. Dispose drops the
 * event handler and the subscription, while the synchronizer entry stays.
 */
using System;
using System.Collections.Generic;
using System.Text;
using AccountSelection;
using Accounts;

using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Core2;
using Instruments2;
using ITableItem2;
using Resources;

namespace OrderEntry2
{
    public partial class InstrumentTableItem : TableItemBase, ITableItem, IQuoteListener, IDisposable
    {
        public string ItemId
        {
            get { return id; }
        }


        public override Trading.Orders.IInstrument GetCurrentInstrument()
        {
			return instrument;
        }

        /// <summary>
        /// Detaches from the previous instrument before attaching, so the row stops getting quotes
        /// from an instrument it no longer shows. The event handler, subscription and synchronizer
        /// entry are set up only when the new instrument has a data cache, but listeners are
        /// notified in either case.
        /// </summary>
        public void SetInstrument(Trading.Orders.IInstrument ins)
        {
			if (instrument != null)
			{
				instrument.UnsubscribeListener(this, (TradeHistory.SubscriptionFlags)33, (TradeHistory.SubscriptionSource)0);
				// A delegate built from the same method and target compares equal to the one added
				// earlier, so this removes that subscription.
				instrument.NewQuote -= new Action(instrument_NewQuote);
				synchronizer.RemoveInstrument(instrument.InstrumentDescription);
			}
			instrument = ins;
			if (instrument.DataCache != null)
			{
				instrument.NewQuote += new Action(instrument_NewQuote);
				instrument.SubscribeListener(this, (TradeHistory.SubscriptionFlags)33, (TradeHistory.SubscriptionSource)0, true);
				
				// LastQuote is tried first, and when it is null the cache's quote controller is
				// asked by description, so a newly bound row can show prices before the next tick.
				Quote1Message quoteItem = instrument.LastQuote;
				if(quoteItem == null && instrument.DataCache.QuoteController != null) quoteItem = instrument.DataCache.QuoteController.GetLastQuote(instrument.InstrumentDescription);
				if (quoteItem != null)
				{
					newQuote(quoteItem);
				}
				// Keeps a weight the synchronizer already has for this description and uses 1 when
				// the stored weight is 0; for example, a stored 3 stays 3 and a stored 0 becomes
				// 1.
				synchronizer.AddInstrument(instrument.InstrumentDescription, synchronizer.GetWeight(instrument.InstrumentDescription) != 0 ? synchronizer.GetWeight(instrument.InstrumentDescription) : 1);
			}
			fireUpdate();
        }

        /// <summary>
        /// Handles the instrument's NewQuote event: it reads the latest quote of any validity and
        /// notifies listeners only when one exists.
        /// </summary>
        void instrument_NewQuote()
        {
            Quote1Message quoteItem = instrument != null ? instrument.GetLastQuote(QuoteValid.ANY) : null;
            if (quoteItem != null)
            {
                newQuote(quoteItem);
            }
        }

        /// <summary>
        /// Indexes the static table directly, so columnIndex must be 0 to 7, and any other index
        /// throws.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return columns_datatype[columnIndex];
        }

        /// <summary>
        /// Null entries in the listener list are skipped.
        /// </summary>
        public virtual void fireUpdate()
        {
            for (int i = 0; i < listeners.Count; i++)
            {
                if (listeners[(i)] != null)
                {
                    listeners[(i)].updateItem(this);
                }
            }
        }

        /// <summary>
        /// Undoes only the quote event and the subscription. The synchronizer entry added by
        /// SetInstrument is not touched here.
        /// </summary>
        public void Dispose()
        {
            if (instrument != null)
			{
				instrument.NewQuote -= new Action(instrument_NewQuote);
				instrument?.UnsubscribeListener(this, (TradeHistory.SubscriptionFlags)33, (TradeHistory.SubscriptionSource)0);
			}
        }

        public virtual int ColumnCount()
        {
            return columns.Length;
        }

        /// <summary>
        /// Duplicates are ignored, so each listener gets at most one updateItem call per
        /// fireUpdate.
        /// </summary>
        public virtual void addItemListener(IItemListener listener)
        {
            if (!listeners.Contains(listener))
            {
                listeners.Add(listener);
            }
        }

        public virtual void removeItemListener(IItemListener listener)
        {
            if (listeners.Contains(listener))
            {
                listeners.Remove(listener);
            }
        }

        /// <summary>
        /// Always computes the raw value through getValue first and returns it through the out
        /// parameter, then formats it. Column 0 shows the display name, columns 2, 3 and 5 show a
        /// formatted price, and every other column uses the raw value's ToString.
        /// </summary>
        public virtual string getColumnLabel(int column, out object value)
        {
            value = getValue(column);

            switch (column)
            {
                case 0:

                    if (instrument == null) return string.Empty;
                    return instrument.DisplayName;
                case 2:
                case 3:
                case 5:
                    // For the price columns, NaN from getValue, as returned when no instrument is
                    // set, is shown as the localized not-available text.
                    double d = (double)value;

                    if (instrument == null || double.IsNaN(d))
                    {
                        return Charting.Localization2.Translate("general.N_A");
                    }

					return instrument.formatPrice(d, true);

                default:
                    // Column 1 prints the weight (0 without an instrument), and columns 4 and
                    // above print an empty string.
                    return value.ToString();

            }
        }

        /// <summary>
        /// Column 0 is the instrument description, 1 its synchronizer weight, and 2, 3 and 5 are
        /// bid, ask and last for the session's selected account. Column 4 and any other index give
        /// an empty string. Without an instrument, prices are NaN and the weight is 0.
        /// </summary>
        public virtual object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    return instrument?.InstrumentDescription;
                case 1:
                    return instrument != null ? synchronizer.GetWeight(instrument?.InstrumentDescription) : 0;
                case 2:
                    return instrument != null ? instrument.Level1.getBid(Charting.AppContext.Instance.GetSession().SelectedAccount) : double.NaN;
                case 3:
                    return instrument != null ? instrument.Level1.getAsk(Charting.AppContext.Instance.GetSession().SelectedAccount) : double.NaN;
                case 4:
                    return "";
                case 5:
                    return instrument != null ? instrument.Level1.getLastPrice(Charting.AppContext.Instance.GetSession().SelectedAccount, true) : double.NaN;

                default:
                    return "";
            }
        }
        static int counterId = 0;

        /// <summary>
        /// One sorting type per column, in the same order as columns. Both arrays have eight
        /// entries, matching the column indexes used above.
        /// </summary>
        static QuickTableComparingType[] columns_datatype = new QuickTableComparingType[]
        {
            QuickTableComparingType.SortingString,
            QuickTableComparingType.SortingObject,
            QuickTableComparingType.SortingObject,
            QuickTableComparingType.SortingObject,
            QuickTableComparingType.SortingString,
            QuickTableComparingType.SortingObject,
            QuickTableComparingType.SortingString,
            QuickTableComparingType.SortingObject
        };

        /// <summary>
        /// Column definitions shared by every row, with resource keys as labels. ColumnCount
        /// returns this length, 8.
        /// </summary>
        private static ColumnParams[] columns = new ColumnParams[]
        {
            new ColumnParams("panel.PortfolioInstruments.instrument", 90, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Never, true),
            new ColumnParams("panel.PortfolioInstruments.koefficient", 90, ColumnAlignment.Right, false, true, false, false, false, 0, 30, ColumnAlignment2.Never, true),
            new ColumnParams("panel.PortfolioInstruments.bid", 60, ColumnAlignment.Right, false, true, false, false, false, 0, 30, ColumnAlignment2.Never, true),
            new ColumnParams("panel.PortfolioInstruments.ask", 60, ColumnAlignment.Right, false, true, false, false, false, 0, 30, ColumnAlignment2.Never, true),
            new ColumnParams("panel.PortfolioInstruments.remove", 60, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Never, true),
            new ColumnParams("panel.PortfolioInstruments.last", 60, ColumnAlignment.Right, false, true, false, false, false, 0, 30, ColumnAlignment2.Never, true),
            new ColumnParams("panel.PortfolioInstruments.Legs", 60, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Never, true),
            new ColumnParams("panel.PortfolioInstruments.Coefficient", 60, ColumnAlignment.Right, false, true, false, false, false, 0, 30, ColumnAlignment2.Never, true)
        };

        /// <summary>
        /// Marks columns 6 and 7 hidden on the shared static ColumnParams, so once the flag is set
        /// it applies to every row of this type.
        /// </summary>
        public virtual ColumnParams GetColumnParams(int i)
        {
            if(i == 6 || i == 7)
            {
                columns[i].Hidden = true;
            }
            return columns[i];
        }

        /// <summary>
        /// Quote listener callback. The message itself is not read; the row only asks listeners to
        /// refresh, and they then pull fresh values through getValue.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            fireUpdate();
        }
    }
}
