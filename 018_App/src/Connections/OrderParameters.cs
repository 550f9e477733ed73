/*
 * Carries the fields of a manual order (symbol, price, stop price, quantity and tag) as a terminal
 * message whose Code is fixed at manualOrder whatever values are set. All fields start at their
 * type defaults and are changed only through the properties.
 */
namespace Connections
{
    public class OrderParameters : TerminalMessage
    {
        private string symbol;
        private double price;
        private double stopPrice;
        private int quantity;
        private string tag;

        public override MessageType2 Code => MessageType2.manualOrder;

        public string Symbol
        {
            get => symbol;
            set => symbol = value;
        }

        public double Price
        {
            get => price;
            set => price = value;
        }

        public double StopPrice
        {
            get => stopPrice;
            set => stopPrice = value;
        }

        public int Quantity
        {
            get => quantity;
            set => quantity = value;
        }

        public string Tag
        {
            get => tag;
            set => tag = value;
        }

        public OrderParameters()
        {
        }
    }
}
