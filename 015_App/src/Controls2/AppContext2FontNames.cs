using System.Drawing;

namespace Controls2
{
    /// <summary>The font names the product cards call on the user-interface context (in Controls2, the namespace they import).</summary>
    public static class AppContext2FontNames
    {
        /// <summary>
        /// The trading font the product cards' headers are drawn with (App/Products/CategoryControl, made bold there):
        /// the context's label font (its FontSet's GetLabelFont), panels' reading.
        /// </summary>
        public static Font CurrentTradeFont(this global::AppContext2 context)
        {
            return global::AppHost.AppContext2.GetInstance().FontList.GetLabelFont();
        }
    }
}
