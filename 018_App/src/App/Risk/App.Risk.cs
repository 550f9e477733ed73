/*
 * Contracts for order entry, with no implementation: a quote with bid and symbol, an order request
 * with entry, stop and cross prices, lot size and a user risk cap, and text formatting and
 * description of an order.
 */
namespace App.Risk
{
    public interface IPriceQuote
    {
        double Bid { get; }
        string Symbol { get; }
    }

    public interface IOrderRequest
    {
        int Operation { get; }
        /// <summary>
        /// цена входа
        /// </summary>
        double OrderPrice { get; }

        //цена стопа
        double StopLossPrice { get; }
        /// <summary>
        /// кол-во лотов
        /// </summary>
        double LotSize { get; }
        double CrossPrice { get; }
        double MaxRiskByUser { get; }
        decimal RoundPrice(double price);
    }

    /// <summary>
    /// An implementer must also supply Describe, Bid and Symbol, which come through the two
    /// inherited interfaces.
    /// </summary>
    public interface IOrderFormatter : IOrderDescriber, IPriceQuote
    {
        string FormatPrice(double price);
        string FormatOrder();
    }

    public interface IOrderDescriber
    {
        string Describe();
    }
}
