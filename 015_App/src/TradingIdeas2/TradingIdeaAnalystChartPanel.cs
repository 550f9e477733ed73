/*
 * Hosts an advanced chart panel with a bottom strip holding one button that captures the chart's
 * screen area as an image file in the temp folder. A click works out the panel's screen rectangle
 * without the strip and passes it, with a random .jpg path, to the screenshot service. The
 * service's callback saves the returned image in the format matching the path's extension, raises
 * FileSaved with the path and closes the panel. Order entry and the mouse-trade, order-entry and
 * template-list toolbar buttons are removed, and theme and language changes restyle and
 * retranslate the button.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;


namespace TradingIdeas2
{
    [Controls2.ScreenName("TradingIdeaAnalystChartPanel")]
    internal partial class TradingIdeaAnalystChartPanel : App.Panels.AdvancedChartPanel2
    {
        public TradingIdeaAnalystChartPanel()
            : base(Charting.AppContext.Instance, false, App.Panels.PanelKind.stocks)
        {
            this.bottomPanel = new Panel();
            this.bottomPanel.Dock = DockStyle.Bottom;
            // The strip is docked to the bottom, and its 39-pixel height is what
            // snapshotButton_Click subtracts from the panel height, so the strip is not captured.
            this.bottomPanel.Height = 39;
            this.Controls.Add(this.bottomPanel);

            this.snapshotButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.snapshotButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Blue;
            this.snapshotButton.Click += snapshotButton_Click;
            this.snapshotButton.Width = 160;
            this.snapshotButton.Height = 25;
            // Right-aligned 15 pixels from the panel's edge and 10 pixels below the strip's top;
            // OnResize repeats this formula, so the two must change together. Example: a 600-wide
            // panel puts the 160-wide button at x = 600 - 160 - 15 = 425.
            this.snapshotButton.Location = new Point(this.Width - this.snapshotButton.Width - 15, 10);
            this.snapshotButton.Text = "Take snapshot";
            this.bottomPanel.Controls.Add(this.snapshotButton);

            this.ShowOrderEntry = false;
            // Both calls touch snapshotButton, so they run after it is created; their null checks
            // cover any call made before it exists.
            this.ThemeChanged();
            this.Localize();
        }

        private void snapshotButton_Click(object sender, EventArgs e)
        {
            // The rectangle starts at the panel's top-left corner in screen coordinates.
            var pos = this.PointToScreen(Point.Empty);
            var height = this.Height - this.bottomPanel.Height;
            // A detached panel has a 20-pixel header on top, so the rectangle moves down and
            // shrinks by that much. Example: a detached panel 400 high is captured 400 - 39 - 20 =
            // 341 high, starting 20 pixels lower.
            if (IsDetached)
            {
                int headerHeight = 20;
                pos = new Point(pos.X, pos.Y + headerHeight);
                height -= headerHeight;
            }
            var width = this.Width - 2;
            var tempPath = Path.GetTempPath();
            // The .jpg extension is what makes the callback's switch choose JPEG.
            var fileName = Path.ChangeExtension(Path.GetRandomFileName(), "jpg");
            var filePath = Path.Combine(tempPath, fileName);

            // Nothing is written here; ScreenCaptureCallBack receives the image together with a
            // path.
            OrderEntry2.ScreenshotService.Capture(new Action<Image, String>(this.ScreenCaptureCallBack), new Rectangle(pos.X, pos.Y, width, height), Size.Empty, filePath);
        }

        private void ScreenCaptureCallBack(Image im, String path)
        {
            // A null image means no file is written, FileSaved is not raised and the panel stays
            // open.
            if (im == null)
            {
                return;
            }

            Bitmap screenShot = null;
            try
            {
                string name = Path.GetFileName(path);
                // The copy is owned by this method and disposed in finally; the image passed in is
                // not disposed here.
                screenShot = new Bitmap(im);

                // Any other extension, or none, falls back to JPEG.
                switch (Path.GetExtension(name))
                {
                    case ".jpg":
                        screenShot.Save(path, ImageFormat.Jpeg);
                        break;
                    case ".bmp":
                        screenShot.Save(path, ImageFormat.Bmp);
                        break;
                    case ".png":
                        screenShot.Save(path, ImageFormat.Png);
                        break;
                    default:
                        screenShot.Save(path, ImageFormat.Jpeg);
                        break;
                }

                // Subscribers get the path only after the write succeeded. A throw from the save,
                // a subscriber or Close shows the localized store-error dialog instead.
                if (this.FileSaved != null)
                {
                    this.FileSaved(path);
                }

                this.Close();
            }
            catch (Exception)
            {
                OrderEntry2.AdvancedMessageBox.ShowErrorDialog(Charting.Localization2.Translate("file_store_error"), null);
            }
            finally
            {
                screenShot?.Dispose();
            }
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (this.snapshotButton != null)
            {
                this.snapshotButton.Location = new Point(this.Width - this.snapshotButton.Width - 15, 10);
            }
        }

        protected override List<App.Panels.AdvancedChartPanel2.AdvancedChartToolbarButtonsType> ForbiddenButtons
        {
            get
            {
                var list = base.ForbiddenButtons;
                // Adds mouse trading, order entry and the template list to the base's list of
                // buttons kept off the toolbar.
                list.AddRange(new List<App.Panels.AdvancedChartPanel2.AdvancedChartToolbarButtonsType>() { 
                    App.Panels.AdvancedChartPanel2.AdvancedChartToolbarButtonsType.mouseTrade, 
                    App.Panels.AdvancedChartPanel2.AdvancedChartToolbarButtonsType.oe,
                    App.Panels.AdvancedChartPanel2.AdvancedChartToolbarButtonsType.templateList,
                })
                ;
                return list;
            }
        }

        public override void ThemeChanged()
        {
            if (this.snapshotButton != null)
            {
                // The button's font follows the app's default font before the base restyles the
                // chart.
                this.snapshotButton.Font = AppContext2.Instance.GetFonts().GetDefaultFont();
            }
            base.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            if (this.snapshotButton != null)
            {
                this.snapshotButton.Text = Charting.Localization2.Translate("panel.tradingIdeasV2.AnalystOE.TakeSnapShot");
            }
        }
    }
}
