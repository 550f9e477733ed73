using com.TalnoNor.Trading.cache;
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;

namespace InfoBars
{
    /// <summary>
    /// Base class for implementation of InfoBarItem control (like Risk & Reward)
    /// </summary>
    public abstract partial class InfoBarBase : IDisposable
    {
        public int ItemCount => Items?.Count ?? 0;
        public Rectangle Bounds { get => bounds; set => bounds = value; }

        private Rectangle bounds;

        public const int ItemGap = 10;
        public const int LeftMargin = 8;
        public const int PaddingRight = 10;
        public const int PaddingBottom = 10;

        protected Brush BackgroundBrush;
        protected Pen SeparatorPen;
        protected bool IsDisposed;

        protected abstract void Dispose(bool disposing);

        protected InfoBarBase(BrokerModels.InfoBarSettings settings)
        {
            Items = new List<InfoBarItem>();
            Settings = settings;
        }

        /// <summary>
        /// Creates the info bar that matches the settings
        /// </summary>
        /// <param name="settings"> Info bar settings </param>
        /// <returns>Instance of the info bar, or null for an unknown type</returns>
        public static InfoBarBase Create (BrokerModels.InfoBarSettings settings)
        {
            InfoBarBase result = null;
            switch(settings.Type)
            {
                case InfoBarDataType.InfoBarPrice: result = new TextInfoBar(settings); break;
                case InfoBarDataType.InfoBarLabel: result = new ChartInfoBar(settings); break;
                case InfoBarDataType.RiskReward: result = new GaugeInfoBar(settings); break;
            }
            // Unknown types yield null, so callers must check before use.
            if(result != null)
            {
                result.Initialize(settings);
            }

            return result;
        }

        /// <summary>
        /// This method draws the info bar and its items
        /// </summary>
        /// <param name="gr"> Instance of Graphics </param>
        public virtual void Draw(Graphics gr)
        {
            // A null Settings counts as enabled; an empty bar paints nothing, not even its
            // background.
            if (Items.Count == 0 || Settings != null && !Settings.IsEnabled())
            { return; }
            if (BackgroundBrush != null) gr.FillRectangle(BackgroundBrush, Bounds);
            for (int i = 0; i < Items.Count; i++)
            {
                InfoBarItem item = Items[i];
                item.Draw(gr);
                // A separator follows only a visible item and never the last one; drawing hidden
                // items is left to the item.
                if (i < Items.Count - 1 && item.Visible) DrawSeparator(gr, item.Bounds);
            }
        }

        /// <summary>
        /// This method draws a separator after an item
        /// </summary>
        /// <param name="gr"> Instance of graphics </param>
        protected virtual void DrawSeparator(Graphics gr, Rectangle lastItemRect)
        {
            if (Settings != null && !Settings.IsEnabled())
            { return; }
            // 5 is half of the 10-pixel item gap, so the line sits midway between two items.
            float x = lastItemRect.Right + 5; 
            gr.DrawLine(SeparatorPen, x, 0, x, lastItemRect.Height);
        }

        /// <summary>
        /// This method updates the size of the info bar
        /// </summary>
        /// <param name="gr"> Instance of graphics </param>
        public virtual void UpdateSize(Graphics gr)
        {
            if (Settings != null && !Settings.IsEnabled())
            { return; }
            // 8 and 10 below equal LeftMargin and ItemGap.
            int x = Bounds.X + 8;
            foreach (InfoBarItem item in Items)
            {
                item.UpdateSize(gr);
                // Each item keeps its own Y and width but takes the bar's height.
                Rectangle newBounds = new Rectangle(x, item.Bounds.Y, item.Bounds.Width, Bounds.Height);
                item.Bounds = newBounds;
                x += item.Bounds.Width + 10;
            }
            // Width runs from Bounds.X to the end of the last gap, so the trailing 10-pixel gap
            // acts as right padding. With X=0 and items 50 and 30 wide: 8+50+10+30+10 = 108.
            Bounds = new Rectangle(Bounds.X, Bounds.Y, x - Bounds.X - 10 + 10, Bounds.Height);
        }

        /// <summary>
        /// This method applies the current theme to the items and the separator pen
        /// </summary>
        public virtual void ThemeChanged()
        {
            foreach (InfoBarItem item in Items)
                item.ThemeChanged();
            SeparatorPen?.Dispose();
            SeparatorPen = ThemeManager.GetCurrentTheme().ThemeBrushes.Brushes.CreateSeparatorPen();
            // Width is forced to 1 whatever the theme pen has.
            SeparatorPen.Width = 1;
        }

        ~InfoBarBase() { Dispose(false); }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
    }
}
