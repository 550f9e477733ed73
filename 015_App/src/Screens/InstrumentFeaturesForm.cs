using System.Drawing;
using System.Windows.Forms;

namespace Screens
{
    /// <summary>
    /// Stand-in for the window that customizes the instrument features the info bar offers: it lists the features
    /// the session makes available (InfoBarScreenNames.AvailableFeatureIds; none come from the server here) and
    /// closes with OK.
    /// </summary>
    public class InstrumentFeaturesForm : Form
    {
        public InstrumentFeaturesForm()
        {
            Text = Charting.Localization2.Translate("screen.TimeZoneSelector.Customize");
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            ClientSize = new Size(260, 220);

            ListBox features = new ListBox { Dock = DockStyle.Fill };
            TradeHistory.SessionSettings settings = Charting.AppContext.Instance?.GetSettings();
            if (settings != null)
            {
                foreach (int id in settings.AvailableFeatureIds)
                {
                    features.Items.Add(id);
                }
            }

            Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK, Dock = DockStyle.Bottom };
            Controls.Add(features);
            Controls.Add(ok);
            AcceptButton = ok;
        }
    }
}
