using System.Drawing;

namespace App.Runtime {
    /// <summary>
    /// The accessor forms some screens use for the pens and brushes above.
    /// </summary>
    public partial class ThemeBrushes {
        private SolidBrush loggedUserBrush;
        private SolidBrush notOwnerUserBrush;

        /// <summary>The user icon of an account node: the logged-in user's accounts, and the others.</summary>
        public SolidBrush LoggedUserBrush() { return loggedUserBrush; }
        public SolidBrush DefaultUserBrush() { return notOwnerUserBrush; }

        private SolidBrush separatorBrush;

        public SolidBrush GetSeparatorBrush() { return separatorBrush; }

        public System.Drawing.Brush ItemBrush() { return CarouselItemBrush(); }

        /// <summary>The toolbar buttons' default background, as a brush (the model card's buttons take it for their mouse states).</summary>
        public System.Drawing.Brush GetDefaultBrush()
        {
            Color back = ThemeManager.GetCurrent()?.Palette?.Button_Toolbar_BackgroundDefaultColor ?? Color.Empty;
            if (toolbarDefaultBrush == null || toolbarDefaultBrush.Color != back)
                toolbarDefaultBrush = new SolidBrush(back);
            return toolbarDefaultBrush;
        }

        private SolidBrush toolbarDefaultBrush;

        /// <summary>The background of a table cell in error: the error tooltip's background colour.</summary>
        public System.Drawing.Brush ErrorBackBrush()
        {
            Color back = ThemeManager.GetCurrent()?.Palette?.ScalperControl_TooltipError_BackColor ?? Color.Empty;
            if (errorBackBrush == null || errorBackBrush.Color != back)
                errorBackBrush = new SolidBrush(back);
            return errorBackBrush;
        }

        private SolidBrush errorBackBrush;

        private SolidBrush carouselItemBrush;

        private SolidBrush CarouselItemBrush()
        {
            Color back = ThemeManager.GetCurrent()?.Palette?.TradingIdeasCarouselBackColor ?? Color.Empty;
            if (carouselItemBrush == null || carouselItemBrush.Color != back)
                carouselItemBrush = new SolidBrush(back);
            return carouselItemBrush;
        }

        public Pen TransparentBrushGreen0 => new Pen(Color.FromArgb(0, EntitlementProgressBarFilledPen.Color));
        public Pen TextColorGrey4 => new Pen(TextBoxForegroundDisabledBrush.Color);
    }
}
