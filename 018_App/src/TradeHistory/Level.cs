namespace TradeHistory {
    /// <summary>
    /// One buy or sell level of a price range of the margin calculation (PriceRange.BuyLevels,
    /// SellLevels), as the vendor fills it.
    /// </summary>
    public class Level {
    }
}
