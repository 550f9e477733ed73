/*
 * Fills its host with a panel, hidden at first, holding one image-above-text button that is
 * re-centred whenever the panel moves or resizes. Clicking it dispatches an external link action
 * with the Trading Central all-signals address. The constructor sets neither image nor caption, so
 * ThemeChanged and Localize must run for the button to show its logo, colours, font and text.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace TradingCentralSignals
{
    [ControlName("OpenAllSignalsControl")]
    public partial class OpenAllSignalsPanel : Panel, Localization.IGuidProvider, OrderEntry.ILocalizable, IContentControl
    {
        /// <summary>
        /// Created once in the constructor and constant for the panel's lifetime.
        /// </summary>
        public string Guid => guid;

        public OpenAllSignalsPanel()
        {
            guid = GuidFactory.Create();
            Dock = DockStyle.Fill;
            Name = "OpenAllSignalsControl";
            Visible = false;
            openAllSignalsButton = new AppSettings.TextPictureBox();
            openAllSignalsButton.Size = new Size(120, 90);
            openAllSignalsButton.Name = "openAllSignalsPictureBox";
            openAllSignalsButton.SetTextImageRelation(TextImageRelation.ImageAboveText);
            openAllSignalsButton.Click += OnOpenAllSignalsClick;
            Controls.Add(openAllSignalsButton);
        }

        /// <summary>
        /// The button is re-centred on moves as well as resizes, so it stays centred in the client
        /// area.
        /// </summary>
        protected override void OnLocationChanged(EventArgs e)
        {
            base.OnLocationChanged(e);
            RepositionOpenAllButton();
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            RepositionOpenAllButton();
        }

        public void RepositionOpenAllButton()
        {
	        openAllSignalsButton.Location = AppContext2.ThemeManager.CenterInBounds(ClientRectangle, openAllSignalsButton.Size);
        }

        private void OnOpenAllSignalsClick(object sender, EventArgs e)
        {
	        AccountLookup.ActionDispatcher.Instance.Dispatch("EXTERNAL_LINK", ExternalTools.TradingCentralLinks.OpenAllSignalsUrl);
        }

		public void ThemeChanged()
		{
			BackColor = AppContext2.ThemeManager.Current2().ThemePalette.TableBackcolor;
			openAllSignalsButton.ForeColor = AppContext2.ThemeManager.Current2().ThemePalette.LabelForeColor;
			openAllSignalsButton.Font = AppContext2.ThemeManager.Current2().ThemePalette.Font_12px_regular;
			openAllSignalsButton.Image = (Image)AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("external_trading_tools.trading_central_logo_default.png", false);
		}

		public void Localize()
        {
	        openAllSignalsButton.Text = Localization.Localizer.GetString("panel.tradingCentral.OpenAllSignals");
        }

        /// <summary>
        /// Unhooks the click handler after the base disposal has run.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            openAllSignalsButton.Click -= OnOpenAllSignalsClick;
        }
    }
}
