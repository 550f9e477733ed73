/*
 * A Message with code 84 that holds a level, an enabled flag, quantity bounds, a step and a
 * precision as plain get/set properties, with no check tying one value to another. A fresh
 * instance has level, minimum quantity and step at 0, maximum quantity at -1, and the enabled flag
 * and precision null.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.message;

namespace App.Alerts
{
    public class PositionMessage3 : Message
    {
        private int level = 0;
        private bool? isEnabled = null;
        private int minQuantity = 0;
        /// <summary>
        /// Starts at -1, unlike the other integers, so until it is set MaxQuantity is below
        /// MinQuantity.
        /// </summary>
        private int maxQuantity = -1;
        private int step = 0;
        private short? precision;

        public int Level
        {
            get { return level; }
            set { level = value; }
        }
        public bool? IsEnabled
        {
            get { return isEnabled; }
            set { isEnabled = value; }
        }
        public int MinQuantity
        {
            get { return minQuantity; }
            set { minQuantity = value; }
        }
        public int MaxQuantity
        {
            get { return maxQuantity; }
            set { maxQuantity = value; }
        }
        public int Step
        {
            get { return step; }
            set { step = value; }
        }
        public short? Precision
        {
            get { return precision; }
            set { precision = value; }
        }

        public PositionMessage3()
        {
            Code = 84;
        }
    }
}
