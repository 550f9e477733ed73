/*
 * Returns the orders a portfolio generated, as a list of GeneratedOrder records under the
 * portfolio generated-orders code. The list starts empty, and each GeneratedOrder only stores the
 * values given, with no checks between its fields.
 */
using System.Collections.Generic;

namespace App.Alerts
{
    public class PortfolioGeneratedOrdersResponse : com.TalnoNor.Trading.message.Message {
        private List<GeneratedOrder> orders = new List<GeneratedOrder>();

        public PortfolioGeneratedOrdersResponse() {
            // 0475 is 475, because C# has no octal literals.
            Code = PORTFOLIO_GENERATED_ORDERS_RESPONSE;
        }

        public List<GeneratedOrder> Orders {
            get { return orders; }
            // The setter keeps whatever list is passed, null included, so readers of Orders can
            // get null after it is replaced.
            set { orders = value; }
        }
    }

    public class GeneratedOrder {
        private string symbol;
        private long ticket;
        private double price;
        /// <summary>
        /// Side is typed as MarketDataField, not as an int as in the order message classes.
        /// </summary>
        private OrderTypes.MarketDataField side;
        /// <summary>
        /// OrderKind is a plain int, and no enum restricts its values here.
        /// </summary>
        private int orderKind;
        private double stopPrice;
        private int leverage;
        private int multiplier;
        /// <summary>
        /// CreatedAt starts at DateTime.MinValue until it is set.
        /// </summary>
        private System.DateTime createdAt;
        private com.TalnoNor.Trading.cache.ProductType product;
        private bool isActive;

        public string Symbol {
            get { return symbol; }
            set { symbol = value; }
        }

        public long Ticket {
            get { return ticket; }
            set { ticket = value; }
        }

        public double Price {
            get { return price; }
            set { price = value; }
        }

        public OrderTypes.MarketDataField Side {
            get { return side; }
            set { side = value; }
        }

        public int OrderKind {
            get { return orderKind; }
            set { orderKind = value; }
        }

        public double StopPrice {
            get { return stopPrice; }
            set { stopPrice = value; }
        }

        public int Leverage {
            get { return leverage; }
            set { leverage = value; }
        }

        public int Multiplier {
            get { return multiplier; }
            set { multiplier = value; }
        }

        public System.DateTime CreatedAt {
            get { return createdAt; }
            set { createdAt = value; }
        }

        public com.TalnoNor.Trading.cache.ProductType Product {
            get { return product; }
            set { product = value; }
        }

        public bool IsActive {
            get { return isActive; }
            set { isActive = value; }
        }
    }
}
