using System.Drawing;

namespace App.Runtime {
    /// <summary>
    /// The accessor forms some screens use for the pens and brushes above.
    /// </summary>
    public partial class ThemeBrushes {
        /// <summary>The pen of a vertical separator between groups of controls (the tool strip's).</summary>
        public Pen SeparatorPen() { return ToolStripSeparatorPen; }

        public SolidBrush GetImpulseBuyBarBrush() { return ScalperImpulseBuyBarBrush; }
        public SolidBrush GetImpulseSellBarBrush() { return ScalperImpulseSellBarBrush; }
        public SolidBrush GetImpulseBuyOverflowBrush() { return ScalperImpulseBuyBarOverflowBrush; }
        public SolidBrush GetImpulseSellOverflowBrush() { return ScalperImpulseSellBarOverflowBrush; }
    }
}
