using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using ClockInfoBarGroup = Trading.Orders.ClockInfoBarGroup;
using ClockInfoBarItem = Trading.Orders.ClockInfoBarItem;
using InfoBarItem = Trading.Orders.InfoBarGroup;

namespace BlotterRenderers
{
    /// <summary>
    /// One item of the info bar as the renderer list lays it out: where it is drawn (Bounds: the list sets
    /// its left edge and height, UpdateSize its width), whether it takes a place at all (ItemWidth, 0 for
    /// an item with nothing to show), and its drawing, theme and disposal. CreateRenderer makes the item
    /// for one group of the info bar's settings; a group it cannot draw gives null (the list skips it).
    /// </summary>
    public abstract class InfoItemRenderer : IDisposable
    {
        public Rectangle Bounds { get; set; }

        /// <summary>The width the item takes; 0 when it shows nothing (a hidden group, no entry selected).</summary>
        public abstract int ItemWidth { get; }

        public abstract void Draw(Graphics gr);

        public abstract void ThemeChanged();

        /// <summary>Measures the item with the graphics it is drawn on and sets Bounds' width.</summary>
        public abstract void UpdateSize(Graphics gr);

        public virtual void Dispose()
        {
        }

        /// <summary>
        /// The renderer of one settings group: the clock group draws a clock per selected time zone. The
        /// account and symbol groups have no renderer this build can draw (their renderers are the other
        /// info bar rendering's, which does not compile), so they give null.
        /// </summary>
        public static InfoItemRenderer CreateRenderer(InfoBarItem settings)
        {
            if (settings is ClockInfoBarGroup clocks)
            {
                return new ClockGroupRenderer(clocks);
            }
            return null;
        }

        /// <summary>The clocks of the clock group's selected time zones, side by side, each the info bar's clock.</summary>
        private sealed class ClockGroupRenderer : InfoItemRenderer
        {
            private const int Gap = 2;

            private readonly ClockInfoBarGroup group;

            private readonly List<InfoBarRenderers.ClockRenderer> clocks = new List<InfoBarRenderers.ClockRenderer>();

            public ClockGroupRenderer(ClockInfoBarGroup group)
            {
                this.group = group;
                foreach (ClockInfoBarItem item in group.Items.OfType<ClockInfoBarItem>().Where(i => i.Selected))
                {
                    clocks.Add(new InfoBarRenderers.ClockRenderer(item));
                }
            }

            public override int ItemWidth
            {
                get
                {
                    if (!group.Visible || clocks.Count == 0)
                    {
                        return 0;
                    }
                    // Not measured yet: a place is still taken, so the list measures it.
                    return Math.Max(Bounds.Width, 1);
                }
            }

            public override void Draw(Graphics gr)
            {
                foreach (InfoBarRenderers.ClockRenderer clock in clocks)
                {
                    clock.Draw(gr);
                }
            }

            public override void ThemeChanged()
            {
                foreach (InfoBarRenderers.ClockRenderer clock in clocks)
                {
                    clock.ThemeChanged();
                }
            }

            public override void UpdateSize(Graphics gr)
            {
                int x = Bounds.X;
                foreach (InfoBarRenderers.ClockRenderer clock in clocks)
                {
                    clock.Bounds = new Rectangle(x, Bounds.Y, 0, Bounds.Height);
                    clock.UpdateSize(gr);
                    x += clock.Bounds.Width + Gap;
                }
                int width = clocks.Count == 0 ? 0 : x - Bounds.X - Gap;
                Bounds = new Rectangle(Bounds.X, Bounds.Y, width, Bounds.Height);
            }
        }
    }
}
