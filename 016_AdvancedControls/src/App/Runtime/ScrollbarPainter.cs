/*
 * Keeps the theme colours for scrollbar drawing and uses them to fill track backgrounds and draw
 * rounded thumbs. The static constructor reads the colours from the active theme and registers
 * themeChanged, so later theme switches refresh the cached values. Thumb drawing picks the normal
 * or hover colour from ThumbState, with an alpha-aware variant and a forwarding wrapper. The
 * nested SharedTimer hands out one shared WinForms timer that ticks every 100 ms.
 */
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using System.Windows.Forms.VisualStyles;
using System.Threading;

namespace App.Runtime
{
    public static class ScrollbarPainter
    {
        /// <summary>
        /// Cached colours read by every draw call and written only by the static constructor and
        /// themeChanged.
        /// </summary>
        private static Color scrollBackColor;
        private static Color scrollThumbColor;
        private static Color scrollThumbHoverColor;

        static ScrollbarPainter()
        {
            scrollBackColor = ThemeManager.Instance.ActiveTheme.Colors.scrollbackgroundColor;
            // Registers for theme changes, then calls themeChanged once so the thumb colours are
            // set before any draw.
            ThemeManager.Instance.AddBaseThemeHandler(new RefreshCallback(themeChanged), true);
            themeChanged();
        }

        private static void themeChanged()
        {
            scrollThumbColor = ThemeManager.Instance.ActiveTheme.Colors.scrollThumbColor;
            scrollThumbHoverColor = ThemeManager.Instance.ActiveTheme.Colors.scrollThumbHoverColor;
            scrollBackColor = ThemeManager.Instance.ActiveTheme.Colors.scrollbackgroundColor;
        }

        public static void DrawBackground(Graphics gr, Rectangle rect, int alpha = 255)
        {
            // Color.FromArgb replaces the theme colour's alpha with the argument, which must lie
            // in 0..255; the brush is disposed after the fill.
            using (SolidBrush backBrush = new SolidBrush(Color.FromArgb(alpha, scrollBackColor)))
            {
                gr.FillRectangle(backBrush, rect);
            }
        }

        public static void DrawThumbWithAlpha(Graphics gr, Rectangle scrollActiveRect, ThumbState state, int alpha = 255)
        {
            // Only Normal and its alias Inactive use the thumb colour; every other state,
            // including Active and Pressed, uses the hover colour.
            if (state == ThumbState.Normal)
            {
                using (SolidBrush thumbBrush = new SolidBrush(Color.FromArgb(alpha, scrollThumbColor)))
                {
                    ThemeManager.DrawRoundedPanelCorners(gr, scrollActiveRect, 7, "", thumbBrush, Color.Empty, null, false, null, null, false, false);
                }
            }
            else
            {
                using (SolidBrush thumbBrush = new SolidBrush(Color.FromArgb(alpha, scrollThumbHoverColor)))
                {
                    ThemeManager.DrawRoundedPanelCorners(gr, scrollActiveRect, 7, "", thumbBrush, Color.Empty, null, false, null, null, false, false);
                }
            }
        }

        /// <summary>
        /// Same colour choice as DrawThumbWithAlpha, at the colour's own alpha.
        /// </summary>
        public static void DrawThumb(Graphics gr, Rectangle scrollActiveRect, ThumbState state, bool isChart = false)
        {
            if (state == ThumbState.Normal)
            {
                using (SolidBrush thumbBrush = new SolidBrush(scrollThumbColor))
                {
                    ThemeManager.DrawRoundedPanelCorners(gr, scrollActiveRect, 7, "", thumbBrush, Color.Empty, null, false, null, null, false, false);
                }
            }
            else
            {
                using (SolidBrush thumbBrush = new SolidBrush(scrollThumbHoverColor))
                {
                    ThemeManager.DrawRoundedPanelCorners(gr, scrollActiveRect, 7, "", thumbBrush, Color.Empty, null, false, null, null, false, false);
                }
            }
        }

        public class SharedTimer : System.Windows.Forms.Timer
        {
            private static SharedTimer instance = null;

            /// <summary>
            /// Private, so Instance is the only way to get the timer; it starts ticking at once,
            /// every 100 ms.
            /// </summary>
            private SharedTimer()
            {
                Interval = 100;
                Enabled = true;
            }

            public static SharedTimer Instance
            {
                get
                {
                    // The lock is taken only while no instance exists, and the second test stops
                    // two threads that both passed the first from each creating a timer.
                    if (instance == null)
                    {
                        lock (syncRoot)
                        {
                            if (instance == null)
                            {
                                instance = new SharedTimer();
                            }
                        }
                    }
                    return instance;
                }
            }
            /// <summary>
            /// A static field initializer, so it is set before Instance can first take the lock.
            /// </summary>
            private static object syncRoot = new object();

            /// <summary>
            /// Returns the same object as Instance.
            /// </summary>
            public static SharedTimer Current2() { return Instance; }
        }

        /// <summary>
        /// Passes its arguments unchanged to DrawThumbWithAlpha.
        /// </summary>
        public static void DrawStateThumb(Graphics gr, Rectangle scrollActiveRect, ThumbState state, int alpha = 255) { DrawThumbWithAlpha(gr, scrollActiveRect, state, alpha); }

        // TextBoxScrollBar names the thumb states Active (under the mouse) and Inactive, and its
        // pending repeat scroll Off, UpSmall and DownSmall.
        // Pressed: the thumb while it is dragged, drawn as under the mouse.
        public enum ThumbState { Normal = 0, Hover = 1, Inactive = Normal, Active = Hover, Pressed = Hover };
        /// <summary>
        /// Off shares Idle's value, so code cannot tell the two apart at run time.
        /// </summary>
        public enum PartState { Idle = 0, Pressed = 1, Disabled = 2, Off = Idle, UpSmall = 3, DownSmall = 4 };
    }
}
