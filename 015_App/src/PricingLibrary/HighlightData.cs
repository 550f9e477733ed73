using System.Drawing;

namespace PricingLibrary
{
    /// <summary>
    /// What the option chain tables highlight: the strike range of the calls and of the puts with the
    /// colour of each, and the underlier's price with its colour (an empty or transparent colour
    /// highlights nothing).
    /// </summary>
    public class HighlightData
    {
        public global::App.Pricing.DoubleRange CallRange { get; set; }

        public Color CallColor { get; set; }

        public global::App.Pricing.DoubleRange PutRange { get; set; }

        public Color PutColor { get; set; }

        public double UnderlierPrice { get; set; }

        public Color UnderlierColor { get; set; }
    }
}
