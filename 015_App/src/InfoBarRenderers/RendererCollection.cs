/*
 * Owns a list of renderers built from InfoBarItem settings by axj.aeah, skipping null results, and
 * forwards ThemeChanged, Draw and disposal to each one. LayoutRenderers places those whose aqun is
 * non-zero from left to right with 2-pixel gaps, optionally re-measuring them, and returns the
 * width the bar needs.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Calendar;
using Localization;

namespace InfoBarRenderers
{
    public class RendererCollection : IDisposable, IThemedComponent
    {
        private List<axj> renderers;
        private bool isDisposed = false;

        public int RendererCount => renderers.Count;

        public bool HasNoVisibleRenderers => !renderers.Any(r => r.aqun > 0);

        public RendererCollection()
        {
            renderers = new List<axj>();
        }

        public void AddRenderer(InfoBarItem settings)
        {
            var renderer = axj.aeah(settings);
            if (renderer != null)
            {
                renderers.Add(renderer);
            }
        }

        public void ClearRenderers()
        {
            // Renderers are disposed before the list is emptied, so cleared renderers must not be
            // reused.
            renderers.ForEach(delegate(axj renderer) { renderer.Dispose(); });
            renderers.Clear();
        }

        public void ThemeChanged()
        {
            renderers.ForEach(delegate(axj renderer) { renderer.ThemeChanged(); });
        }

        public void DrawAll(Graphics gr)
        {
            foreach (var item in renderers)
            {
                item.Draw(gr);
            }
        }

        /// <summary>
        /// Renderers are disposed only on an explicit Dispose call; the finalizer path just sets
        /// the flag, and a second call does nothing.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (isDisposed)
            {
                return;
            }

            if (disposing)
            {
                renderers.ForEach(delegate(axj renderer) { renderer.Dispose(); });
                renderers.Clear();
            }
            isDisposed = true;
        }

        ~RendererCollection()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        public int LayoutRenderers(Graphics gr, int infoRectangleWidth)
        {
            var num = 0;
            foreach (var renderer in renderers)
            {
                // Renderers whose aqun is 0 are skipped and keep their old rectangle.
                if (renderer.aqun != 0)
                {
                    // Height is fixed at 36. Without a Graphics the previous width is kept;
                    // otherwise the renderer's UpdateSize is called before its width is read.
                    renderer.aquo = new Rectangle(num, 0, renderer.aquo.Width, 36);
                    if (gr != null)
                    {
                        renderer.UpdateSize(gr);
                    }

                    num += renderer.aquo.Width + 2;
                }
            }

            // The total sums the visible renderers' widths, plus 2-pixel gaps between
            // visible ones. With 3 visible widths of 100 it is 300 + 4 = 304; with none visible,
            // Max clamps it to 0.
            var num2 = Math.Max(renderers.Where(i => i.aqun > 0).Select(i => i.aquo.Width).Sum() + (renderers.Count(g => g.aqun > 0) - 1) * 2, 0);
            var lastVisible = renderers.LastOrDefault(r => r.aqun > 0);
            // When the content is narrower than the bar, the last visible renderer is stretched to
            // the end of the bar.
            if (lastVisible != null && num2 < infoRectangleWidth)
            {
                num2 = infoRectangleWidth;
                // The stretched width runs from the renderer's X to the bar's right edge: a bar of
                // 500 with the last renderer at X 102 gives a width of 398, and the method then
                // returns 500.
                lastVisible.aquo = new Rectangle(lastVisible.aquo.Location, new Size(num2 - lastVisible.aquo.X, lastVisible.aquo.Height));
            }

            return num2;
        }
    }
}
