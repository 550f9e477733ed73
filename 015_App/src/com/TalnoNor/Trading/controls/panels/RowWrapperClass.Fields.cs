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

        /// <summary>
        /// The row is left out of the rows offered in the settings (the margin panel builds its rows with false and
        /// copies the flag); apart from visible, which says whether the panel shows the row.
        /// </summary>
        public bool Hidden;

        /// <summary>The localization key of the row's tooltip (the margin panel gives each row its own id).</summary>
        public string tooltipKey;
    }
}
