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

        private SolidBrush loggedUserBrush;
        private SolidBrush notOwnerUserBrush;

        /// <summary>The user icon of an account node: the logged-in user's accounts, and the others.</summary>
        public SolidBrush LoggedUserBrush() { return loggedUserBrush; }
        public SolidBrush DefaultUserBrush() { return notOwnerUserBrush; }

        /// <summary>An input's border while focused (active), and while its value is in error.</summary>
        public Pen GetFocusPen() { return InputBorderActivePen; }
        public Pen GetFocusBorderPen() { return InputBorderActivePen; }
        public Pen GetErrorPen() { return InputBorderErrorPen; }
        public Pen GetErrorBorderPen() { return InputBorderErrorPen; }

        /// <summary>The 1-px border of a popup window.</summary>
        public Pen BorderPen() { return WindowBorderDefaultPen; }

        /// <summary>The trading-idea carousel's marks: the selected one (as hovered) and the others.</summary>
        public Pen TradingIdeasCarouselActiveBrush() { return TradingIdeasCarouselHoveredForePen; }
        public Pen TradingIdeasCarouselBackBrush() { return TradingIdeasCarouselDefaultForePen; }

        /// <summary>A grid's hint text over its empty space (the search box's info text).</summary>
        public Brush GetHintTextBrush() { return SearchControlForegroundInfoTextBrush; }

        /// <summary>A bar cell of a grid: the bar, its text and the text's outline.</summary>
        public SolidBrush GetBarBrush() { return DataBarBackBrush; }
        public SolidBrush GetBarTextBrush() { return DataBarText1Brush; }
        public SolidBrush GetBarTextOutlineBrush() { return DataBarText2Brush; }
    }
}
