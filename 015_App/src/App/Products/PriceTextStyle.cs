namespace App.Products
{
    /// <summary>
    /// How a piece of a product's price text is drawn: the main figure (Primary) or the smaller
    /// decimals, currency and separators beside it (Secondary).
    /// </summary>
    public enum PriceTextStyle
    {
        Primary,
        Secondary
    }
}
