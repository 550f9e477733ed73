namespace TradeApi.History
{
    /// <summary>
    /// Side of a trade whose broker TradeData names.
    /// </summary>
    internal enum BuyerSeller
    {
        Buyer,
        Seller
    }
}
