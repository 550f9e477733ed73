using System;
using System.Drawing;
using System.Windows.Forms;

namespace Positions
{
    /// <summary>
    /// The "loading" layer a panel lays over itself while it requests its data (the watchlist while it
    /// loads its instruments): Show puts it on top of the panel with the text the given function returns
    /// (read again while it is shown, so a panel that re-localizes its text changes the layer's), Hide takes
    /// it away.
    /// </summary>
    public class ProgressOverlay : IDisposable
    {
        private readonly Control owner;
        private readonly Label layer;
        private readonly Timer watchTimer;
        private Func<string> textProvider;

        public ProgressOverlay(Control owner)
        {
            this.owner = owner;
            layer = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Text = "Loading...",
                Visible = false
            };
            owner.Controls.Add(layer);
            watchTimer = new Timer { Interval = 250 };
            watchTimer.Tick += OnWatchTick;
        }

        /// <summary>Shows the layer until Hide, with the text <paramref name="text"/> returns ("Loading..." when it is null).</summary>
        public void Show(Func<string> text)
        {
            textProvider = text;
            layer.Text = textProvider?.Invoke() ?? "Loading...";
            layer.BackColor = owner.BackColor;
            layer.ForeColor = owner.ForeColor;
            layer.Visible = true;
            layer.BringToFront();
            if (textProvider != null)
                watchTimer.Start();
        }

        public void Hide()
        {
            watchTimer.Stop();
            textProvider = null;
            layer.Visible = false;
        }

        private void OnWatchTick(object sender, EventArgs e)
        {
            if (textProvider != null)
                layer.Text = textProvider() ?? layer.Text;
        }

        public void Dispose()
        {
            watchTimer.Stop();
            watchTimer.Dispose();
            owner.Controls.Remove(layer);
            layer.Dispose();
        }
    }
}
