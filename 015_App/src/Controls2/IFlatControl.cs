namespace Controls2
{
    /// <summary>
    /// Marks a card control drawn flat in its list (the alert card, the trading-idea card): no member;
    /// the cards name it in their base lists.
    /// </summary>
    public interface IFlatControl
    {
    }
}
