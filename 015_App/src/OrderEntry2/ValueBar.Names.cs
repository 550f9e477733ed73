using System.Drawing;

namespace OrderEntry2
{
    /// <summary>
    /// The bar's range, value, caption, colour and mode under the names the aggressor-balance panel
    /// sets them by (Positions/AggressorBalancePanel). A change repaints the bar.
    /// </summary>
    public partial class ValueBar
    {
        public double aguk
        {
            get { return minValue; }
            set { minValue = value; Invalidate(); }
        }

        public double agul
        {
            get { return maxValue; }
            set { maxValue = value; Invalidate(); }
        }

        public double agum
        {
            get { return currentValue; }
            set { currentValue = value; Invalidate(); }
        }

        public string agup
        {
            get { return caption; }
            set { caption = value; Invalidate(); }
        }

        public SolidBrush aguo
        {
            get { return barBrush; }
            set { barBrush = value; Invalidate(); }
        }

        public ValueBarMode agun
        {
            get { return (ValueBarMode)mode; }
            set { mode = (int)value; Invalidate(); }
        }
    }
}
