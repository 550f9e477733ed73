/*
 * Holds the value and fixed flag behind the manual order's cross-rate property. Its button text
 * and tooltip localization keys are translated again on each read.
 */
using bq;

namespace Trading.Orders
{
	public class CrossRateProperty
    {
        private string buttonTextKey;
        
        private string buttonToolTipKey;

        /// <summary>
        /// Set to 0 by the manual order type when no account is chosen or no cross price is found.
        /// </summary>
        private double crossRate;

        private bool isFixed;

        public string ButtonText => Charting.Localization2.Translate(buttonTextKey);

        public string ButtonToolTip => Charting.Localization2.Translate(buttonToolTipKey);

        public double CrossRate
        {
            get
            {
                return crossRate;
            }
            set
            {
                crossRate = value;
            }
        }

        public bool IsFixed
        {
            get
            {
                return isFixed;
            }
            set
            {
                isFixed = value;
            }
        }

        public CrossRateProperty(string buttonTextKey, string buttonToolTipKey)
        {
            this.buttonTextKey = buttonTextKey;
            this.buttonToolTipKey = buttonToolTipKey;
        }
    }
}
