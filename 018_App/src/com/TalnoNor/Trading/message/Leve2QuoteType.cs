namespace com.TalnoNor.Trading.message
{
    using System;

    /// <summary>
    /// The spelling Leve2QuoteType is the public type name, so renaming it breaks every reference.
    /// None is the default value, 0.
    /// </summary>
    [Serializable]
    public enum Leve2QuoteType
    {
        None,
        Indicative,
        WithoutPrice,
        // The depth tables' names of the three kinds (the server's quote type codes 0, 1, 2): a market
        // maker's priced quote, the auction quote shown at the indicative auction price, the session
        // quote that carries no price.
        MMMQUOTE = None,
        AUCTIONQUOTE = Indicative,
        SESSIONMMQUOTE = WithoutPrice
    }
}
