namespace App.Products
{
    /// <summary>
    /// One piece of a product's price text with the style it is drawn in
    /// (ProductPrices.SplitPriceText gives the pieces in reading order).
    /// </summary>
    public class PriceTextPart
    {
        public string Text { get; }

        public PriceTextStyle Style { get; }

        public PriceTextPart(string text, PriceTextStyle style)
        {
            Text = text;
            Style = style;
        }

        public override string ToString()
        {
            return Text;
        }
    }
}
