using Accounts;
using AccountSelection;
using Charting;
using Instruments2;
using ITableItem2;
using Parties;
using com.TalnoNor.Trading.util;
using PriceLevelInfo = Charting3.VolumeStatistics;

namespace App.Panels
{
    partial class AllPriceItem
    {
        /// <summary>The price level of the row and its trade statistics.</summary>
        private double price;
        internal PriceLevelInfo info;

        /// <summary>The instrument (its price format, lot size, volume mode) and the panel's "big trade" sizes, set by the panel.</summary>
        internal global::Trading.Orders.IInstrument symbolInfo;
        internal double rangeFrom;
        internal double rangeTo;
        internal double sessionFilter;
    }
}
