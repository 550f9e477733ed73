namespace Core2
{
    /// <summary>One commission of a margin answer: its amount and the currency it is charged in.</summary>
    public class CommissionItemField
    {
        private readonly double amount;
        private readonly string currency;

        public CommissionItemField(double amount, string currency)
        {
            this.amount = amount;
            this.currency = currency;
        }

        public double GetAmount() => amount;

        public string GetCurrency() => currency;
    }
}
