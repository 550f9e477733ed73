namespace Scalper
{
    /// <summary>
    /// A point of the overlay indicator's price line: a traded price, kept in the order received
    /// (the line is drawn from the oldest to the newest point).
    /// </summary>
    public class PricePoint
    {
        public PricePoint(double price)
        {
            Price = price;
        }

        public double Price { get; }
    }
}
