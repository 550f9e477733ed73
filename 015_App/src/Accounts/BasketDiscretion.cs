using OrderSide = App.Alerts.OffsetType;

namespace Accounts
{
    /// <summary>
    /// The discretion of a basket order: how far from its displayed price the order may fill, and
    /// whether that distance is a price, an offset or a hidden offset (a hidden order takes the
    /// hidden-offset mode); a second value for orders priced on two levels, and the furthest the
    /// order may go (a price or an offset).
    /// </summary>
    public class BasketDiscretion
    {
        public double Value { get; set; } = double.NaN;

        public OrderSide ValueMode { get; set; } = OrderSide.Price;

        public double SecondaryValue { get; set; } = double.NaN;

        public double MaxValue { get; set; } = double.NaN;

        public OrderSide MaxValueMode { get; set; } = OrderSide.Price;
    }
}
