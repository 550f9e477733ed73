/*
 * A serializable record of one closed trade: open and close times, symbol, route, account, prices,
 * quantity and profit. All of these are public fields added to DataCacheBusinessObject.
 */
using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public class ClosedPosition :DataCacheBusinessObject
    {
        public DateTime OpenTime;
        public DateTime CloseTime;
        public string Symbol;
        public string TradableId;
        public int RouteId;
        public string Account;
        public double PNL;
        public string ID;
        public double OpenPrice;
        public double ClosedPrice;
        public double Quantity;
        public int OperationType;
    }
}
