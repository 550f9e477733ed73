using System;

namespace Charting
{
    /// <summary>
    /// One dot of the volume dots: the trades grouped into it, with their buy and sell volume and
    /// their volume-weighted price, from the first trade's time to the last one's.
    /// </summary>
    public class VolumeDot
    {
        private readonly DateTime time;
        private DateTime lastTime;
        private DateTime endTime;
        private double buyVolume;
        private double sellVolume;
        private double volume;
        private double price;
        private double priceVolumeSum;

        /// <summary>A new dot starts empty at the time of its first trade.</summary>
        public VolumeDot(DateTime time)
        {
            this.time = time;
            this.lastTime = time;
            this.endTime = time;
        }

        public void AddTrade(DateTime tradeTime, DateTime rightTime, double tradePrice, double tradeVolume, bool isBuy)
        {
            lastTime = tradeTime;
            endTime = rightTime;
            priceVolumeSum += tradeVolume * tradePrice;
            volume += tradeVolume;
            // The dot's price is the volume-weighted mean of its trades: 10 at 100 and 30 at 104
            // give (1000 + 3120) / 40 = 103.
            price = priceVolumeSum / volume;
            if (isBuy)
                buyVolume += tradeVolume;
            else
                sellVolume += tradeVolume;
        }

        public void SetEndTime(DateTime rightTime)
        {
            endTime = rightTime;
        }

        /// <summary>The time of the dot's first trade.</summary>
        public DateTime GetTime() { return time; }

        /// <summary>The time of the dot's last trade (equal to GetTime for a single trade).</summary>
        public DateTime GetLastTime() { return lastTime; }

        public DateTime GetEndTime() { return endTime; }

        public double GetVolume() { return volume; }

        public double GetBuyVolume() { return buyVolume; }

        public double GetSellVolume() { return sellVolume; }

        /// <summary>The volume-weighted price of the dot's trades.</summary>
        public double GetPrice() { return price; }
    }
}
