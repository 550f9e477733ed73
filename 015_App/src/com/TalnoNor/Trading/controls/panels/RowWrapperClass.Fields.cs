using System.Drawing;

namespace com.TalnoNor.Trading.controls.panels
{
    /// <summary>
    /// The four colours RowWrapperClass keeps and edits as two pairs: the highlight of an increase and of a
    /// decrease of the impact values, and of the values after the trade (the margin panel colours its columns
    /// with them).
    /// </summary>
    public partial class RowWrapperClass
    {
        public Color ImpactIncrementColor;
        public Color ImpactDecrementColor;
        public Color AfterTradeIncrementColor;
        public Color AfterTradeDecrementColor;
    }
}
