/*
 * Base class for info-bar renderers that holds the data item, bounds, visibility, theme brushes
 * and fonts, and a list of measured widths. Subclasses fill itemWidths in UpdateSize after the
 * base clears it, and read the widths back in the same order in Draw.
 */
using System.Collections.Generic;
using System.Drawing;
using Localization;

namespace InfoBarRenderers
{
    public class InfoRenderer<TData> : IThemedComponent
    {
        protected TData data;
        protected Rectangle bounds;
        protected bool isVisible;
        protected Brush labelBrush;
        protected Brush valueBrush;
        protected Brush negativeBrush;
        protected Brush positiveBrush;
        protected Font regularFont11;
        protected Font boldFont12;
        protected Font regularFont12;
        protected List<int> itemWidths;
        protected StringFormat stringFormat;
        protected SizeF maxSize;
        public Rectangle Bounds
        {
            get => bounds;
            set { bounds = value; }
        }

        public bool Visible
        {
            get => isVisible;
            set => isVisible = value;
        }

        public InfoRenderer(TData data)
        {
            this.data = data;
            itemWidths = new List<int>();
            // The typographic format and the unbounded maxSize make MeasureString return the
            // unwrapped width without extra padding, so the measured widths match the drawn text.
            stringFormat = StringFormat.GenericTypographic;
            maxSize = new SizeF(float.MaxValue, float.MaxValue);
            Visible = true;
            // ThemeChanged is virtual, so a derived override runs here, before the derived
            // constructor's own body.
            ThemeChanged();
        }

        public virtual void Draw(Graphics gr)
        {
        }

        public virtual void ThemeChanged()
        {
            regularFont11 = ThemeManager.Current2().ThemePalette.Font_11_25px_regular;
            boldFont12 = ThemeManager.Current2().ThemePalette.Font_12px_bold;
            regularFont12 = ThemeManager.Current2().ThemePalette.Font_12px_regular;
        }

        public virtual void UpdateSize(Graphics gr)
        {
            itemWidths.Clear();
        }
    }
}
