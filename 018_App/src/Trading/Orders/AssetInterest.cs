/*
 * Stores the latest positive and negative interest values for one asset id, which
 * InterestRateCache keeps per asset and refreshes in place. The id is set once by the constructor.
 * Both values change only together through Update, which the constructor also calls, so creation
 * and refresh assign them the same way.
 */
namespace Trading.Orders
{
    public class AssetInterest
    {
        #region Properties

        private int assetId;
        private double interestValue;
        private double negativeInterestValue;

        public int AssetId
        {
            get { return this.assetId; }
            private set { this.assetId = value; }
        }

        public double InterestValue
        {
            get { return this.interestValue; }
            private set { this.interestValue = value; }
        }

        public double NegativeInterestValue
        {
            get { return this.negativeInterestValue; }
            private set { this.negativeInterestValue = value; }
        }
        #endregion Properties

        #region Constructor

        public AssetInterest(int assetId, double interestValue, double negativeInsterestValue)
        {
            this.AssetId = assetId;
            this.Update(interestValue, negativeInsterestValue);
        }
        #endregion Constructor

        #region Methods
        public void Update(double interestValue, double negativeInsterestValue)
        {
            this.InterestValue = interestValue;
            this.NegativeInterestValue = negativeInsterestValue;
        }
        #endregion Methods
    }
}
