namespace App.Trading.Gateway
{
    /// <summary>
    /// One lot limit a stream announces: the smallest and largest lot, the lot step and how much of
    /// the limit is in use (100 once the initial transfer has ended), with the rules it was last
    /// applied under.
    /// </summary>
    internal class RiskSetting
    {
        private decimal minLot;
        private decimal maxLot;
        private decimal lotStep;
        private double limit;
        private object target;
        private object sender;
        private object cache;

        public decimal MinLot { get { return this.minLot; } }

        public decimal MaxLot { get { return this.maxLot; } }

        public decimal LotStep { get { return this.lotStep; } }

        public double Limit { get { return this.limit; } }

        public void SetMinLot(decimal value) { this.minLot = value; }

        public void SetMaxLot(decimal value) { this.maxLot = value; }

        public void SetLotStep(decimal value) { this.lotStep = value; }

        public void SetLimit(double value) { this.limit = value; }

        /// <summary>
        /// Applies the setting under the given rules: what it is checked against, who announces it
        /// and where it is kept.
        /// </summary>
        public void Send(object target, object sender, object cache)
        {
            this.target = target;
            this.sender = sender;
            this.cache = cache;
        }
    }
}
