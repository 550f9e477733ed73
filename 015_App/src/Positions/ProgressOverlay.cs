using System;
using System.Drawing;
using System.Windows.Forms;

namespace Positions
{
    /// <summary>
    /// The "loading" layer a panel lays over itself while it requests its data (the watchlist while it
    /// loads its instruments): Show puts it on top of the panel for as long as the given condition holds,
    /// Hide takes it away.
    /// </summary>
    public class ProgressOverlay : IDisposable
    {
        private readonly Control owner;
        private readonly Label layer;
        private readonly Timer watchTimer;
        private Func<bool> condition;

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

        /// <summary>Shows the layer while <paramref name="whileTrue"/> returns true (until Hide, if it is null).</summary>
        public void Show(Func<bool> whileTrue)
        {
            condition = whileTrue;
            if (condition != null && !condition())
                return;
            layer.BackColor = owner.BackColor;
            layer.ForeColor = owner.ForeColor;
            layer.Visible = true;
            layer.BringToFront();
            if (condition != null)
                watchTimer.Start();
        }

        public void Hide()
        {
            watchTimer.Stop();
            condition = null;
            layer.Visible = false;
        }

        private void OnWatchTick(object sender, EventArgs e)
        {
            if (condition == null || !condition())
                Hide();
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
