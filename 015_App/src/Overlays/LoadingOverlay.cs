using System;
using System.Drawing;
using System.Windows.Forms;

namespace Overlays
{
    /// <summary>
    /// The "loading" layer a panel lays over its host control while it fetches its data (the report
    /// selector while a report is built, the watchlists while they load their symbols): ShowLoading /
    /// BlockText put it on top of the host with its message (asked for when shown, so it is the text
    /// localized at that time), HideLoading / StopBlockText take it away. Either may be called from a
    /// loading thread; the layer is changed on the host's thread.
    /// </summary>
    public class LoadingOverlay : IDisposable
    {
        private readonly Control host;
        private Label layer;

        public LoadingOverlay(Control host)
        {
            this.host = host;
            layer = new Label
            {
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                Text = "Loading...",
                Visible = false
            };
            host.Controls.Add(layer);
        }

        public void ShowLoading()
        {
            ShowLoading(null);
        }

        /// <summary>Shows the layer with the text the provider gives (the layer's own text when it is null).</summary>
        public void ShowLoading(Func<string> textProvider)
        {
            RunOnHost(() =>
            {
                if (layer == null)
                    return;
                if (textProvider != null)
                    layer.Text = textProvider();
                layer.BackColor = host.BackColor;
                layer.ForeColor = host.ForeColor;
                layer.Font = host.Font;
                layer.Visible = true;
                layer.BringToFront();
            });
        }

        public void HideLoading()
        {
            RunOnHost(() =>
            {
                if (layer != null)
                    layer.Visible = false;
            });
        }

        /// <summary>After a theme change: the layer takes the host's colours again.</summary>
        public void ApplyTheme()
        {
            RunOnHost(() =>
            {
                if (layer == null)
                    return;
                layer.BackColor = host.BackColor;
                layer.ForeColor = host.ForeColor;
            });
        }

        private void RunOnHost(Action action)
        {
            if (host.IsHandleCreated && host.InvokeRequired)
                host.BeginInvoke(action);
            else
                action();
        }

        public void Dispose()
        {
            if (layer == null)
                return;
            host.Controls.Remove(layer);
            layer.Dispose();
            layer = null;
        }
    }
}
