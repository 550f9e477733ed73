namespace LorbeVik.Cache.Instruments
{
    /// <summary>The delivery method code of a physically delivered instrument (through the system: 0, as the trade checks read it).</summary>
    public static class DeliveryMethodType
    {
        public const int Physically = 0;
    }

    /// <summary>The instrument details panel's price text with its sign: "+" before a positive price (formatPrice's text otherwise).</summary>
    public static class InstrumentPriceText
    {
        public static string formatPrice(this global::Trading.Orders.IInstrument instrument, double price, bool includeSign)
        {
            string text = instrument.formatPrice(price, true);
            return includeSign && price > 0 ? "+" + text : text;
        }
    }
}
