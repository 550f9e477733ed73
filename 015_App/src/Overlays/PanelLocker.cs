using System;
using System.Drawing;
using System.Windows.Forms;

namespace Overlays
{
    /// <summary>
    /// Covers a panel while it loads: paints the loading message (asked for at each paint, so it
    /// follows the current text) centred on the overlay control.
    /// </summary>
    public class PanelLocker : IDisposable
    {
        private readonly Control overlay;
        private Func<string> textProvider;

        public PanelLocker(Control overlay)
        {
            this.overlay = overlay;
            if (overlay != null)
                overlay.Paint += OnPaint;
        }

        public void SetTextProvider(Func<string> provider)
        {
            textProvider = provider;
            overlay?.Invalidate();
        }

        public void Dispose()
        {
            if (overlay != null)
                overlay.Paint -= OnPaint;
            textProvider = null;
        }

        private void OnPaint(object sender, PaintEventArgs e)
        {
            string text = textProvider == null ? null : textProvider();
            if (string.IsNullOrEmpty(text))
                return;
            TextRenderer.DrawText(e.Graphics, text, overlay.Font, overlay.ClientRectangle, overlay.ForeColor,
                TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter | TextFormatFlags.WordBreak);
        }
    }
}
