using System.Globalization;
using System.Text;

namespace TableAlerts
{
    /// <summary>
    /// The text of the order a table alert places, for its "Place order ..." message (czl keeps
    /// the hashed name): the instrument, the side code, the quantity, the order type code and the
    /// prices that are set; "no order" when there are no parameters.
    /// </summary>
    internal static class OrderParametersText
    {
        public static string czl(Instruments2.OrderParameters p)
        {
            if (p == null)
                return "(no order)";
            var text = new StringBuilder();
            text.Append(p.GetInstrument()?.ToString() ?? "?");
            if (p.GetSide().HasValue)
                text.Append(" side ").Append(p.GetSide().Value);
            if (p.GetQuantity().HasValue)
                text.Append(" qty ").Append(p.GetQuantity().Value.ToString(CultureInfo.InvariantCulture));
            if (p.GetOrderType().HasValue)
                text.Append(" type ").Append(p.GetOrderType().Value);
            if (p.GetPrice().HasValue)
                text.Append(" @ ").Append(p.GetPrice().Value.ToString(CultureInfo.InvariantCulture));
            if (p.GetStopPrice().HasValue)
                text.Append(" stop ").Append(p.GetStopPrice().Value.ToString(CultureInfo.InvariantCulture));
            return text.ToString();
        }
    }
}
