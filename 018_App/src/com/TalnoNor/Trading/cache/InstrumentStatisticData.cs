/*
 * A serializable per-broker statistics row that the InstrumentStatistics builders fill with id,
 * quantity, volume, volume share and average price.
 */
using System;

namespace com.TalnoNor.Trading.cache
{
    [Serializable]
    public class InstrumentStatisticData
    {
        public bool IsBuy;

        public bool IsChecked;

        public DateTime Time;

        public short SourceId;

        public double Price;

        public double Quantity;

        public double Volume;

        public double VolumePercentage;

        public InstrumentStatisticData()
        {
        }
    }
}
