/*
 * Presents a portfolio section as one table row, reading its name, last quote and Level1 prices
 * from the section itself. Resubscribe drops the listener subscriptions held on the previously
 * tracked instruments, then subscribes to each instrument of the section and records it in
 * instruments, so quote callbacks from any of them reach newQuote. Both newQuote and Resubscribe
 * end in fireUpdate, which tells every registered item listener to refresh this row. Column
 * metadata comes from static arrays shared by all rows, and Dispose unsubscribes from the
 * section's current instruments.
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
    public partial class PortfolioTableItem : TableItemBase, ITableItem, IDisposable, IQuoteListener
    {
        /// <summary>
        /// There is no bounds check, so columnIndex must be 0 to 5, the length of columns_datatype.
        /// </summary>
        public override QuickTableComparingType GetDataType(int columnIndex)
        {
            return columns_datatype[columnIndex];
        }

        static int counterId = 0;

        /// <summary>
        /// Rebuilds the tracked list from section.instruments in three steps. It first unsubscribes
        /// and clears the old entries, then creates the list when it is null, and finally
        /// subscribes each non-null instrument of the section.
        /// </summary>
        public void Resubscribe()
        {
            // Any exception is swallowed, including one from a subscription call or from a null
            // section. In that case the list is left partly rebuilt and listeners are not
            // notified.
            try
            {
                if (instruments != null && instruments.Count > 0)
                {
                    foreach (Trading.Orders.IInstrument instrument in instruments)
                    {
                        if (instrument != null)
                        {
                            instrument.UnsubscribeListener(this, (TradeHistory.SubscriptionFlags)33, (TradeHistory.SubscriptionSource)0);
                        }
                    }
                    instruments.Clear();
                }
                if (instruments == null)
                {
                    instruments = new List<Trading.Orders.IInstrument>();
                }
                foreach (Trading.Orders.IInstrument instrument in section.instruments)
                {
                    if (instrument != null)
                    {
                        instrument.SubscribeListener(this, (TradeHistory.SubscriptionFlags)33, (TradeHistory.SubscriptionSource)0, true);
                    }
                    // Null entries are added too, so instruments keeps the same order and count as
                    // section.instruments.
                    instruments.Add(instrument);
                }
                fireUpdate();
            }
            catch { }
        }


        public string ItemId
        {
            get { return id; }
        }

        /// <summary>
        /// Six types aligned with the six columns below. The name column 0 and the remove column 2
        /// sort as strings.
        /// </summary>
        static QuickTableComparingType[] columns_datatype = new QuickTableComparingType[]
        {
            QuickTableComparingType.SortingString,
            QuickTableComparingType.SortingObject,
            QuickTableComparingType.SortingString,
            QuickTableComparingType.SortingObject,
            QuickTableComparingType.SortingObject,
            QuickTableComparingType.SortingObject
        };

        /// <summary>
        /// Shared by all rows, with resource keys as labels. Column 2 is the remove column, whose
        /// value is always an empty string.
        /// </summary>
        private static ColumnParams[] columns = new ColumnParams[]
        {
            new ColumnParams("panel.PortfolioInstruments.name", 120, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Never, true),
            new ColumnParams("panel.PortfolioInstruments.price", 90, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Never, true),
            new ColumnParams("panel.PortfolioInstruments.remove", 60, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Never, true),
            new ColumnParams("panel.PortfolioInstruments.bid", 90, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Never, true),
            new ColumnParams("panel.PortfolioInstruments.ask", 90, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Never, true),
            new ColumnParams("panel.PortfolioInstruments.last", 90, ColumnAlignment.Left, false, true, false, false, false, 0, 30, ColumnAlignment2.Never, true)
        };

        /// <summary>
        /// Calls updateItem on each listener in list order.
        /// </summary>
        public virtual void fireUpdate()
        {
            for (int i = 0; i < listeners.Count; i++)
            {
                listeners[(i)].updateItem(this);
            }
        }

        /// <summary>
        /// Iterates section.instruments and skips null entries. The listener list is left as it is.
        /// </summary>
        public void Dispose()
        {
            foreach (Trading.Orders.IInstrument instrument in section.instruments)
            {
                if (instrument != null)
                {
                    instrument.UnsubscribeListener(this, (TradeHistory.SubscriptionFlags)33, (TradeHistory.SubscriptionSource)0);
                }
            }
        }

        public virtual int ColumnCount()
        {
            return columns.Length;
        }

        /// <summary>
        /// Duplicates are ignored, so each listener is called once per fireUpdate.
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
        /// getValue runs first for every column and fills value. Only columns 1, 3, 4 and 5 get
        /// formatted text; the others print the raw value.
        /// </summary>
        public string getColumnLabel(int column, out object value)
        {
            value = getValue(column);
            switch (column)
            {
                case 1:

                    // Without a section or a last quote, column 1 shows a localized no-data text
                    // while getValue reports 0.
                    if (section == null || section.LastQuote == null)
                    {
                        return Charting.Localization2.Translate("panels.portfolio.NoAvailable");
                    }
                    // Column 1 shows the bid of the section's last quote, formatted by the
                    // section.
                    return section.formatPrice(section.LastQuote.Bid, true);
                case 3:

                    if (section == null)
                    {
                        return Charting.Localization2.Translate("general.N_A");
                    }
                    // strBid also returns the numeric bid through the out parameter; only the
                    // string is used here.
                    double bid;
                    return section.Level1.strBid(Charting.AppContext.Instance.GetSession().SelectedAccount, out bid);
                case 4:

                    if (section == null)
                    {
                        return Charting.Localization2.Translate("general.N_A");
                    }
                    double ask;
                    return section.Level1.strAsk(Charting.AppContext.Instance.GetSession().SelectedAccount, out ask);
                case 5:

                    if (section == null)
                    {
                        return Charting.Localization2.Translate("general.N_A");
                    }
                    return section.Level1.strLastPrice(Charting.AppContext.Instance.GetSession().SelectedAccount);

                default:
                    return value.ToString();

            }
        }

        /// <summary>
        /// Column 0 is the section name, 1 the last quote's bid, and 3, 4 and 5 are Level1 bid, ask
        /// and last for the selected account. Without a section, the name is empty, the price 0,
        /// and bid, ask and last are -1.
        /// </summary>
        public object getValue(int column)
        {
            switch (column)
            {
                case 0:
                    if (section == null)
                    {
                        return "";
                    }
                    return section.DisplayName;
                case 1:

                    return section != null && section.LastQuote != null ? section.LastQuote.Bid : 0;
                case 2:

                    return "";
                case 3:

                    // In the label, -1 is never shown, because getColumnLabel returns the N/A text
                    // itself when there is no section.
                    return section != null ? section.Level1.getBid(Charting.AppContext.Instance.GetSession().SelectedAccount) : -1;
                case 4:

                    return section != null ? section.Level1.getAsk(Charting.AppContext.Instance.GetSession().SelectedAccount) : -1;
                case 5:

                    return section != null ? section.Level1.getLastPrice(Charting.AppContext.Instance.GetSession().SelectedAccount, true) : -1;

                default:
                    return "";
            }
        }

        /// <summary>
        /// No column is hidden here, and i must be 0 to 5.
        /// </summary>
        public ColumnParams GetColumnParams(int i)
        {
            return columns[i];
        }

        /// <summary>
        /// Quote listener callback for the subscribed instruments. It only triggers fireUpdate, and
        /// listeners then read fresh values.
        /// </summary>
        public void newQuote(QuoteMessage message)
        {
            fireUpdate();
        }

    }
}
