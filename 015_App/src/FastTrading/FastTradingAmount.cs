namespace FastTrading
{
    /// <summary>One preset amount of the fast-trading amounts: the amount (in lots) and whether it is offered.</summary>
    public class FastTradingAmount
    {
        private readonly double amount;
        private readonly bool active;

        public FastTradingAmount(double amount, bool active)
        {
            this.amount = amount;
            this.active = active;
        }

        public double GetAmount()
        {
            return amount;
        }

        public bool IsActive()
        {
            return active;
        }
    }
}
