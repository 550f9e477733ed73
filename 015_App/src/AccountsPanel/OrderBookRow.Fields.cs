/*
 * Holds the per-row state of an order-book row: the wrapped order record, its id, its listeners,
 * the header flag and the two price formats the first constructor resolves for the Bought and Sold
 * labels, plus the static menu order of column keys.
 */
using HotKeys;
using Prado;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime;
using System.Security;
using static com.TalnoNor.Trading.cache.DataCache;

namespace AccountsPanel
{
    public partial class OrderBookRow
    {
        public bool showHeader = false;
 
        /// <summary>
        /// Menu order of column header keys; GetMenuIndex returns a key's position here (Account 0
        /// up to FilledQuantity 21) and 1000 for keys not listed, such as Message or Description.
        /// </summary>
        private static List<string> menuKeys = new List<string>()
        {
            "panel.OrderBook.Account", "panel.OrderBook.Login", "panel.OrderBook.Route",
            "panel.OrderBook.Instrument", "panel.OrderBook.instrType", "panel.OrderBook.OrderNumber",
            "panel.OrderBook.Action", "panel.OrderBook.Type", "panel.OrderBook.Price", "panel.OrderBook.Quantity",
            "panel.OrderBook.Date", "panel.OrderBook.Time", "panel.OrderBook.Event", "panel.OrderBook.TIF",
            "panel.OrderBook.StopPrice", "panel.OrderBook.TraderID",
            "panel.OrderBook.Bought", "panel.OrderBook.Sold", "panel.OrderBook.StrikePrice",
            "panel.OrderBook.ExpirationDate", "panel.OrderBook.ReminingQuantity", 
            "panel.OrderBook.FilledQuantity"
        };

        private com.TalnoNor.Trading.cache.OrderHistory orderHistory;
        /// <summary>
        /// Has a single entry, so GetHeaderValue accepts only column 0 unless a subclass overrides
        /// it.
        /// </summary>
        private string[] headerValues = new string[]
        {
            ""

        };
        private string itemId = "";
        /// <summary>
        /// addItemListener keeps this list free of duplicates.
        /// </summary>
        private ArrayList itemListeners = new ArrayList();

        /// <summary>
        /// Null unless the first constructor finds the instrument and the user's global cache;
        /// getColumnLabel then appends Exp1 or Exp2 to the raw number instead.
        /// </summary>
        private Decimal15 buyPriceFormat;
        private Decimal15 sellPriceFormat;
    }
}
