using System;
using com.TalnoNor.Trading.message;

namespace ReferenceModels
{
    /// <summary>
    /// A quote snapshot of one tradable (protocol code 490): prices and sizes, NaN where the
    /// server sent none, stamped with the time it was decoded.
    /// </summary>
    internal class ClientNumberHandler : Message
    {
        private int routeId;
        private string tradableId;
        private double bid, bidVolume, ask, askVolume, lastPrice, lastSize, high, low, volume, closePrice;
        private DateTime time;

        public ClientNumberHandler()
        {
            Code = 490;
        }

        public void SetRouteId(int value) { routeId = value; }
        public void SetTradableId(string value) { tradableId = value; }
        public void SetBid(double value) { bid = value; }
        public void SetBidVolume(double value) { bidVolume = value; }
        public void SetAsk(double value) { ask = value; }
        public void SetAskVolume(double value) { askVolume = value; }
        public void SetLastPrice(double value) { lastPrice = value; }
        public void SetLastSize(double value) { lastSize = value; }
        public void SetHigh(double value) { high = value; }
        public void SetLow(double value) { low = value; }
        public void SetVolume(double value) { volume = value; }
        public void SetClosePrice(double value) { closePrice = value; }
        public void SetTime(DateTime value) { time = value; }
    }
}
