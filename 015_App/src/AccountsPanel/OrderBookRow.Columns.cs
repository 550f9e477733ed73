/*
 * Defines the two static per-column tables for order-book rows, both indexed by the same column
 * position 0 to 30 that getValue, getColumnLabel, GetDataType and GetColumnParams use.
 * comparingTypes tells the table how to compare a column's raw values when sorting, and columns
 * holds each column's header key and layout parameters. Reordering, inserting or removing an entry
 * in either array shifts every later column, so both arrays and the switch and branch cases in
 * getValue and getColumnLabel must change together. ColumnCount reports the length of columns, so
 * that array fixes how many built-in columns a row has.
 */
using System;
using HotKeys;
using com.TalnoNor.Trading.util;

namespace AccountsPanel
{
    public partial class OrderBookRow
    {

        /// <summary>
        /// One comparison kind per column, in column order; the array has 31 entries, matching the
        /// 31 entries of columns. Column 5 is typeInt because getValue returns the order number
        /// parsed to an int, and columns 11, 12 and 21 are typeDate. typeNone is used exactly for
        /// the columns whose ColumnAlignment is Decimal (7, 8, 15, 18 to 20 and 22 to 24).
        /// GetDataType returns typeNone for any index past the end, which covers the extra columns
        /// at 31 and above.
        /// </summary>
        static QuickTableComparingType[] comparingTypes = new QuickTableComparingType[]

        {
            QuickTableComparingType.typeString, QuickTableComparingType.typeString, QuickTableComparingType.typeString,
            QuickTableComparingType.typeString, QuickTableComparingType.typeString, QuickTableComparingType.typeInt,
            QuickTableComparingType.typeString,
            QuickTableComparingType.typeNone, QuickTableComparingType.typeNone, QuickTableComparingType.typeString,
            QuickTableComparingType.typeString,
            QuickTableComparingType.typeDate, QuickTableComparingType.typeDate, QuickTableComparingType.typeString,
            QuickTableComparingType.typeString,
            QuickTableComparingType.typeNone, QuickTableComparingType.typeString, QuickTableComparingType.typeString,
            QuickTableComparingType.typeNone,
            QuickTableComparingType.typeNone, QuickTableComparingType.typeNone, QuickTableComparingType.typeDate,
            QuickTableComparingType.typeNone,
            QuickTableComparingType.typeNone, QuickTableComparingType.typeNone, QuickTableComparingType.typeString,
            QuickTableComparingType.typeString,
            QuickTableComparingType.typeString, QuickTableComparingType.typeString, QuickTableComparingType.typeString,
            QuickTableComparingType.typeString
        };

        /// <summary>
        /// Column definitions in display-index order; the first argument is the localization key,
        /// which GetColumnParams also looks up in menuKeys to set MenuIndex. Every entry has 70 as
        /// its second argument except DislocedQty with 40, and the alignment follows the value
        /// kind: Str, Decimal or Date. ColumnFormat is Left for most columns; Instrument is Center,
        /// Action uses BuySell and Quantity is Right. The last argument is false only for Price,
        /// StopPrice, Bought, Sold and StrikePrice. MenuIndex, LangPrefix, IsPriceColumn and
        /// IsHidden are not set here but by GetColumnParams at call time.
        /// </summary>
        static ColumnParams[] columns = new ColumnParams[]
        {
            new ColumnParams("panel.OrderBook.Account", 70, ColumnAlignment.Str, false, false, true, false, false, 0, 30,
                ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.Instrument", 70, ColumnAlignment.Str, false, true, true, false, true, 0,
                30, ColumnFormat.Center, true),
            new ColumnParams("panel.OrderBook.Action", 70, ColumnAlignment.Str, false, true, true, false, false, 0, 30,
                ColumnFormat.BuySell, true),
            new ColumnParams("panel.OrderBook.Event", 70, ColumnAlignment.Str, false, true, true, false, false, 0, 30,
                ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.Message", 70, ColumnAlignment.Str, false, false, true, false, false, 0, 30,
                ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.OrderNumber", 70, ColumnAlignment.Str, false, false, false, false, true,
                0, 30, ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.Type", 70, ColumnAlignment.Str, false, true, true, false, false, 0, 30,
                ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.Price", 70, ColumnAlignment.Decimal, false, true, false, false, false, 0,
                30, ColumnFormat.Left, false),
            new ColumnParams("panel.OrderBook.Quantity", 70, ColumnAlignment.Decimal, false, true, false, false, false, 0,
                30, ColumnFormat.Right, true),
            new ColumnParams("panel.OrderBook.Route", 70, ColumnAlignment.Str, false, false, false, false, false, 0, 30,
                ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.RemoteID", 70, ColumnAlignment.Str, false, false, false, false, false, 0, 30,
                ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.Time", 70, ColumnAlignment.Date, false, false, false, false, false, 0, 30,
                ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.Date", 70, ColumnAlignment.Date, false, true, true, false, false, 0, 30,
                ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.TIF", 70, ColumnAlignment.Str, false, false, false, false, false, 0, 30,
                ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.TraderID", 70, ColumnAlignment.Str, false, false, false, false, false, 0, 30,
                ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.StopPrice", 70, ColumnAlignment.Decimal, false, true, false, false, false, 0,
                30, ColumnFormat.Left, false),
            new ColumnParams("panel.OrderBook.Login", 70, ColumnAlignment.Str, false, false, true, false, false, 0, 30,
                ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.instrType", 70, ColumnAlignment.Str, false, true, true, false, false, 0,
                30, ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.Bought", 70, ColumnAlignment.Decimal, false, false, true, false, false, 0,
                30, ColumnFormat.Left, false),
            new ColumnParams("panel.OrderBook.Sold", 70, ColumnAlignment.Decimal, false, false, true, false, false, 0, 30,
                ColumnFormat.Left, false),
            new ColumnParams("panel.OrderBook.StrikePrice", 70, ColumnAlignment.Decimal, false, false, false, false, false,
                0, 30, ColumnFormat.Left, false),
            new ColumnParams("panel.OrderBook.ExpirationDate", 70, ColumnAlignment.Date, false, false, false, false, false,
                0, 30, ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.DislocedQty", 40, ColumnAlignment.Decimal, false, false, false, false, false,
                0, 30, ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.ReminingQuantity", 70, ColumnAlignment.Decimal, false, true, false, false,
                false, 0, 30, ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.FilledQuantity", 70, ColumnAlignment.Decimal, false, true, false, false,
                false, 0, 30, ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.ProductType", 70, ColumnAlignment.Str, false, false, false, false, false, 0,
                30, ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.ExternalID", 70, ColumnAlignment.Str, false, true, false, false, false, 0,
                30, ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.SpreadId", 70, ColumnAlignment.Str, false, false, true, false, false, 0, 30,
                ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.ExchangeTrading", 70, ColumnAlignment.Str, false, true, true, false, false, 0,
                30, ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.SpreadName", 70, ColumnAlignment.Str, false, false, true, false, false, 0, 30,
                ColumnFormat.Left, true),
            new ColumnParams("panel.OrderBook.Description", 70, ColumnAlignment.Str, false, false, true, false, false, 0, 30,
                ColumnFormat.Left, true)
        };
    }
}
