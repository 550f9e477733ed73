/*
 * Fetches and shows a one-off market snapshot (last, bid, ask, sizes, change, day high/low,
 * volume) for one instrument in a modal dialog. Show builds the form. Its constructor subscribes
 * to a main-form tick that keeps the request button in step with the remaining request count, then
 * applies theme colours and localized text. RefreshSnapshot blanks the labels and starts the first
 * request before ShowDialog. Each request runs on a worker task that hands a snapshot request to
 * the session's vendor stream and blocks for the reply; the reply is written into the labels and
 * ArrangeControls refits the columns. The snapshot time is drawn beside the caption when the
 * background is painted.
 */
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Message = com.TalnoNor.Trading.message.Message;
namespace Screens
{
    internal partial class GetSnapshotScreen : AdvancedForm, ILocalizable, Resources.IThemeable
    {
        /// <summary>
        /// ThemeChanged must run before any snapshot is shown, because it sets the neutral, up and
        /// down colours that ShowSnapshot applies. Localize sets the N/A text the formatters return
        /// for NaN values.
        /// </summary>
        public GetSnapshotScreen(Trading.Orders.IInstrument instrument)
        {
            this.instrument = instrument;
            this.isDrawCaptionSeparator = true;
            this.InitializeComponent();
            // The handler stays attached until Dispose removes it, so the button state follows the
            // session rule for the dialog's whole life.
            MainForm.Instance.GuiTick6 += this.UpdateAvailableRequests;
            this.ThemeChanged();
            this.Localize();
        }

        public void Localize()
        {
            AdvancedLabel obj = this.lblLastPrice;
            Font font;
            // The chained assignment gives the last, bid and ask price labels the same control
            // font.
            this.lblBidPrice.Font = (font = (this.lblAskPrice.Font = AppContext2.Instance.GetFonts().GetControlFont()));
            obj.Font = font;
            this.Text = (Charting.Localization2.Translate("Screen.GetSnapshot.Title"));
            this.lblLast.Text = (Charting.Localization2.Translate("Screen.GetSnapshot.Lablel.Last"));
            this.lblBid.Text = (Charting.Localization2.Translate("Screen.GetSnapshot.Lablel.Bid"));
            this.lblAsk.Text = (Charting.Localization2.Translate("Screen.GetSnapshot.Lablel.Ask"));
            this.lblPrice.Text = (Charting.Localization2.Translate("Screen.GetSnapshot.Lablel.Price"));
            this.lblSize.Text = (Charting.Localization2.Translate("Screen.GetSnapshot.Lablel.Size"));
            this.lblChange.Text = (Charting.Localization2.Translate("Screen.GetSnapshot.Lablel.Change"));
            this.lblChangePercent.Text = (Charting.Localization2.Translate("Screen.GetSnapshot.Lablel.ChangePercent"));
            this.lblTodayHigh.Text = (Charting.Localization2.Translate("Screen.GetSnapshot.Lablel.TodayHigh"));
            this.lblTodayVolume.Text = (Charting.Localization2.Translate("Screen.GetSnapshot.Lablel.TodayVolume"));
            this.lblTodayLow.Text = (Charting.Localization2.Translate("Screen.GetSnapshot.Lablel.TodayLow"));
            // The translated button text is kept so UpdateAvailableRequests can append the
            // remaining request count to it.
            this.btnGetSnapshot.Text = (this.getSnapshotText = Charting.Localization2.Translate("Screen.GetSnapshot.Button.GetSnapshot"));
            this.btnCancel.Text = (Charting.Localization2.Translate("Screen.GetSnapshot.Button.Close"));
            // FormatPrice, FormatSize, FormatVolume and the percent label return this text for any
            // NaN value.
            this.notAvailableText = Charting.Localization2.Translate("general.N_A");
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            AdvancedLabel obj = this.lblLast;
            AdvancedLabel obj2 = this.lblBid;
            AdvancedLabel obj3 = this.lblAsk;
            AdvancedLabel obj4 = this.lblPrice;
            AdvancedLabel objAux = this.lblSize;
            AdvancedLabel obj5 = this.lblChange;
            AdvancedLabel obj6 = this.lblChangePercent;
            AdvancedLabel obj7 = this.lblTodayHigh;
            Color customForeColor;
            // The chained assignment gives every caption label one foreground colour.
            this.lblTodayLow.CustomForeColor = (customForeColor = this.lblTodayVolume.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.OeSnapshotControlTextBoxForegroundColor);
            obj7.CustomForeColor = (customForeColor);
            obj6.CustomForeColor = (customForeColor);
            obj5.CustomForeColor = (customForeColor);
            objAux.CustomForeColor = (customForeColor);
            obj4.CustomForeColor = (customForeColor);
            obj3.CustomForeColor = (customForeColor);
            obj2.CustomForeColor = (customForeColor);
            obj.CustomForeColor = (customForeColor);
            AdvancedLabel obj9 = this.lblLastPrice;
            AdvancedLabel obj10 = this.lblLastSize;
            AdvancedLabel obj11 = this.lblBidSize;
            AdvancedLabel obj12 = this.lblAskSize;
            AdvancedLabel obj13 = this.lblTodayHighValue;
            AdvancedLabel obj14 = this.lblTodayLowValue;
            AdvancedLabel obj15 = this.lblTodayVolumeValue;
            AdvancedLabel obj16 = this.lblChangePercentValue;
            // The same colour is stored as neutralColor; ShowSnapshot later recolours the two
            // change labels by sign and falls back to this one.
            this.lblChangeValue.CustomForeColor = (customForeColor = this.neutralColor = AppContext2.Instance.ThemeColors.Colors.SnapshotScreenVolumeForegroundColor);
            obj16.CustomForeColor = (customForeColor);
            obj15.CustomForeColor = (customForeColor);
            obj14.CustomForeColor = (customForeColor);
            obj13.CustomForeColor = (customForeColor);
            obj12.CustomForeColor = (customForeColor);
            obj11.CustomForeColor = (customForeColor);
            obj10.CustomForeColor = (customForeColor);
            obj9.CustomForeColor = (customForeColor);
            // OnPaintBackground reads this label's colour to draw the snapshot time.
            this.lblBidPrice.CustomForeColor = AppContext2.Instance.ThemeColors.Colors.SnapshotScreenBidForegroundColor;
            AdvancedLabel objAux2 = this.lblAskPrice;
            AdvancedLabel astAdvanced = objAux2;
            // The ask colour doubles as downColor, used by ShowSnapshot for a negative change.
            this.downColor = (customForeColor = AppContext2.Instance.ThemeColors.Colors.SnapshotScreenAskForegroundColor);
            astAdvanced.CustomForeColor = (customForeColor);
            // upColor is only stored here; ShowSnapshot applies it when the change is positive.
            this.upColor = AppContext2.Instance.ThemeColors.Colors.SnapshotScreenChangeForegroundColor;
            this.mainPanel.BackColor = AppContext2.Instance.ThemeColors.Colors.SnapshotScreenMainBackgroundColor;
        }

        /// <summary>
        /// The using block disposes the dialog once ShowDialog returns, and that disposal
        /// unsubscribes the tick handler. RefreshSnapshot is not awaited, so the request is still
        /// running when the dialog opens.
        /// </summary>
        public static void Show(Form parent, Trading.Orders.IInstrument instrument)
        {
            using (GetSnapshotScreen winGetSnapshot = new GetSnapshotScreen(instrument))
            {
                winGetSnapshot.StartPosition = FormStartPosition.CenterParent;
                winGetSnapshot.FormBorderStyle = FormBorderStyle.FixedDialog;
                winGetSnapshot.RefreshSnapshot();
                winGetSnapshot.ShowDialog(parent);
            }
        }

        /// <summary>
        /// The positions and sample texts set here are placeholders. Localize and ShowSnapshot
        /// replace the texts, and ArrangeControls recomputes the positions on resize. The snapshot
        /// button starts disabled until UpdateAvailableRequests enables it.
        /// </summary>
        private void InitializeComponent()
        {
            this.lblPrice = new AdvancedLabel();
            this.lblSize = new AdvancedLabel();
            this.lblChange = new AdvancedLabel();
            this.lblTodayHigh = new AdvancedLabel();
            this.lblTodayLow = new AdvancedLabel();
            this.lblLast = new AdvancedLabel();
            this.lblLastPrice = new AdvancedLabel();
            this.lblLastSize = new AdvancedLabel();
            this.lblChangeValue = new AdvancedLabel();
            this.lblTodayHighValue = new AdvancedLabel();
            this.lblTodayLowValue = new AdvancedLabel();
            this.lblTodayVolume = new AdvancedLabel();
            this.lblChangePercent = new AdvancedLabel();
            this.lblBidSize = new AdvancedLabel();
            this.lblBidPrice = new AdvancedLabel();
            this.lblBid = new AdvancedLabel();
            this.lblTodayVolumeValue = new AdvancedLabel();
            this.lblChangePercentValue = new AdvancedLabel();
            this.lblAskSize = new AdvancedLabel();
            this.lblAskPrice = new AdvancedLabel();
            this.lblAsk = new AdvancedLabel();
            this.btnGetSnapshot = new AdvancedButton();
            this.btnCancel = new AdvancedButton();
            this.mainPanel = new Controls2.ThemedPanel();
            ((ISupportInitialize)this.btnGetSnapshot).BeginInit();
            ((ISupportInitialize)this.btnCancel).BeginInit();
            this.mainPanel.SuspendLayout();
            base.SuspendLayout();
            this.lblPrice.AutoSize = true;
            this.lblPrice.CustomBackColor = Color.Empty;
            this.lblPrice.CustomForeColor = Color.Empty;
            this.lblPrice.CustomShadowColor = Color.Empty;
            this.lblPrice.Location = new Point(9, 24);
            this.lblPrice.Name = "lblPrice";
            this.lblPrice.ShowToolTip = false;
            this.lblPrice.Size = new Size(46, 18);
            this.lblPrice.TabIndex = 0;
            this.lblPrice.Text = "Price:";
            this.lblPrice.TextAlign = ContentAlignment.MiddleLeft;
            this.lblPrice.TextAlignment = StringAlignment.Near;
            this.lblPrice.TextLineAlignment = StringAlignment.Center;
            this.lblSize.AutoSize = true;
            this.lblSize.CustomBackColor = Color.Empty;
            this.lblSize.CustomForeColor = Color.Empty;
            this.lblSize.CustomShadowColor = Color.Empty;
            this.lblSize.Location = new Point(9, 42);
            this.lblSize.Name = "lblSize";
            this.lblSize.ShowToolTip = false;
            this.lblSize.Size = new Size(40, 18);
            this.lblSize.TabIndex = 1;
            this.lblSize.Text = "Size:";
            this.lblSize.TextAlign = ContentAlignment.MiddleLeft;
            this.lblSize.TextAlignment = StringAlignment.Near;
            this.lblSize.TextLineAlignment = StringAlignment.Center;
            this.lblChange.AutoSize = true;
            this.lblChange.CustomBackColor = Color.Empty;
            this.lblChange.CustomForeColor = Color.Empty;
            this.lblChange.CustomShadowColor = Color.Empty;
            this.lblChange.Location = new Point(9, 60);
            this.lblChange.Name = "lblChange";
            this.lblChange.ShowToolTip = false;
            this.lblChange.Size = new Size(57, 18);
            this.lblChange.TabIndex = 2;
            this.lblChange.Text = "Change:";
            this.lblChange.TextAlign = ContentAlignment.MiddleLeft;
            this.lblChange.TextAlignment = StringAlignment.Near;
            this.lblChange.TextLineAlignment = StringAlignment.Center;
            this.lblTodayHigh.AutoSize = true;
            this.lblTodayHigh.CustomBackColor = Color.Empty;
            this.lblTodayHigh.CustomForeColor = Color.Empty;
            this.lblTodayHigh.CustomShadowColor = Color.Empty;
            this.lblTodayHigh.Location = new Point(9, 78);
            this.lblTodayHigh.Name = "lblTodayHigh";
            this.lblTodayHigh.ShowToolTip = false;
            this.lblTodayHigh.Size = new Size(77, 18);
            this.lblTodayHigh.TabIndex = 3;
            this.lblTodayHigh.Text = "Today high:";
            this.lblTodayHigh.TextAlign = ContentAlignment.MiddleLeft;
            this.lblTodayHigh.TextAlignment = StringAlignment.Near;
            this.lblTodayHigh.TextLineAlignment = StringAlignment.Center;
            this.lblTodayLow.AutoSize = true;
            this.lblTodayLow.CustomBackColor = Color.Empty;
            this.lblTodayLow.CustomForeColor = Color.Empty;
            this.lblTodayLow.CustomShadowColor = Color.Empty;
            this.lblTodayLow.Location = new Point(9, 96);
            this.lblTodayLow.Name = "lblTodayLow";
            this.lblTodayLow.ShowToolTip = false;
            this.lblTodayLow.Size = new Size(74, 18);
            this.lblTodayLow.TabIndex = 4;
            this.lblTodayLow.Text = "Today low:";
            this.lblTodayLow.TextAlign = ContentAlignment.MiddleLeft;
            this.lblTodayLow.TextAlignment = StringAlignment.Near;
            this.lblTodayLow.TextLineAlignment = StringAlignment.Center;
            this.lblLast.AutoSize = true;
            this.lblLast.CustomBackColor = Color.Empty;
            this.lblLast.CustomForeColor = Color.Empty;
            this.lblLast.CustomShadowColor = Color.Empty;
            this.lblLast.Location = new Point(98, 6);
            this.lblLast.Name = "lblLast";
            this.lblLast.ShowToolTip = false;
            this.lblLast.Size = new Size(36, 18);
            this.lblLast.TabIndex = 5;
            this.lblLast.Text = "Last";
            this.lblLast.TextAlign = ContentAlignment.MiddleRight;
            this.lblLast.TextAlignment = StringAlignment.Far;
            this.lblLast.TextLineAlignment = StringAlignment.Center;
            this.lblLastPrice.AutoSize = true;
            this.lblLastPrice.CustomBackColor = Color.Empty;
            this.lblLastPrice.CustomForeColor = Color.Empty;
            this.lblLastPrice.CustomShadowColor = Color.Empty;
            this.lblLastPrice.Location = new Point(71, 24);
            this.lblLastPrice.Name = "lblLastPrice";
            this.lblLastPrice.ShowToolTip = false;
            this.lblLastPrice.Size = new Size(63, 18);
            this.lblLastPrice.TabIndex = 6;
            this.lblLastPrice.Text = "1,808.71";
            this.lblLastPrice.TextAlign = ContentAlignment.MiddleRight;
            this.lblLastPrice.TextAlignment = StringAlignment.Far;
            this.lblLastPrice.TextLineAlignment = StringAlignment.Center;
            this.lblLastSize.AutoSize = true;
            this.lblLastSize.CustomBackColor = Color.Empty;
            this.lblLastSize.CustomForeColor = Color.Empty;
            this.lblLastSize.CustomShadowColor = Color.Empty;
            this.lblLastSize.Location = new Point(114, 42);
            this.lblLastSize.Name = "lblLastSize";
            this.lblLastSize.ShowToolTip = false;
            this.lblLastSize.Size = new Size(20, 18);
            this.lblLastSize.TabIndex = 7;
            this.lblLastSize.Text = "3";
            this.lblLastSize.TextAlign = ContentAlignment.MiddleRight;
            this.lblLastSize.TextAlignment = StringAlignment.Far;
            this.lblLastSize.TextLineAlignment = StringAlignment.Center;
            this.lblChangeValue.AutoSize = true;
            this.lblChangeValue.CustomBackColor = Color.Empty;
            this.lblChangeValue.CustomForeColor = Color.Empty;
            this.lblChangeValue.CustomShadowColor = Color.Empty;
            this.lblChangeValue.Location = new Point(96, 60);
            this.lblChangeValue.Name = "lblChangeValue";
            this.lblChangeValue.ShowToolTip = false;
            this.lblChangeValue.Size = new Size(38, 18);
            this.lblChangeValue.TabIndex = 8;
            this.lblChangeValue.Text = "4.04";
            this.lblChangeValue.TextAlign = ContentAlignment.MiddleRight;
            this.lblChangeValue.TextAlignment = StringAlignment.Far;
            this.lblChangeValue.TextLineAlignment = StringAlignment.Center;
            this.lblTodayHighValue.AutoSize = true;
            this.lblTodayHighValue.CustomBackColor = Color.Empty;
            this.lblTodayHighValue.CustomForeColor = Color.Empty;
            this.lblTodayHighValue.CustomShadowColor = Color.Empty;
            this.lblTodayHighValue.Location = new Point(82, 78);
            this.lblTodayHighValue.Name = "lblTodayHighValue";
            this.lblTodayHighValue.ShowToolTip = false;
            this.lblTodayHighValue.Size = new Size(52, 18);
            this.lblTodayHighValue.TabIndex = 9;
            this.lblTodayHighValue.Text = "385.92";
            this.lblTodayHighValue.TextAlign = ContentAlignment.MiddleRight;
            this.lblTodayHighValue.TextAlignment = StringAlignment.Far;
            this.lblTodayHighValue.TextLineAlignment = StringAlignment.Center;
            this.lblTodayLowValue.AutoSize = true;
            this.lblTodayLowValue.CustomBackColor = Color.Empty;
            this.lblTodayLowValue.CustomForeColor = Color.Empty;
            this.lblTodayLowValue.CustomShadowColor = Color.Empty;
            this.lblTodayLowValue.Location = new Point(82, 96);
            this.lblTodayLowValue.Name = "lblTodayLowValue";
            this.lblTodayLowValue.ShowToolTip = false;
            this.lblTodayLowValue.Size = new Size(52, 18);
            this.lblTodayLowValue.TabIndex = 10;
            this.lblTodayLowValue.Text = "385.92";
            this.lblTodayLowValue.TextAlign = ContentAlignment.MiddleRight;
            this.lblTodayLowValue.TextAlignment = StringAlignment.Far;
            this.lblTodayLowValue.TextLineAlignment = StringAlignment.Center;
            this.lblTodayVolume.AutoSize = true;
            this.lblTodayVolume.CustomBackColor = Color.Empty;
            this.lblTodayVolume.CustomForeColor = Color.Empty;
            this.lblTodayVolume.CustomShadowColor = Color.Empty;
            this.lblTodayVolume.Location = new Point(165, 78);
            this.lblTodayVolume.Name = "lblTodayVolume";
            this.lblTodayVolume.ShowToolTip = false;
            this.lblTodayVolume.Size = new Size(94, 18);
            this.lblTodayVolume.TabIndex = 15;
            this.lblTodayVolume.Text = "Today volume:";
            this.lblTodayVolume.TextAlign = ContentAlignment.MiddleRight;
            this.lblTodayVolume.TextAlignment = StringAlignment.Far;
            this.lblTodayVolume.TextLineAlignment = StringAlignment.Center;
            this.lblChangePercent.AutoSize = true;
            this.lblChangePercent.CustomBackColor = Color.Empty;
            this.lblChangePercent.CustomForeColor = Color.Empty;
            this.lblChangePercent.CustomShadowColor = Color.Empty;
            this.lblChangePercent.Location = new Point(165, 60);
            this.lblChangePercent.Name = "lblChangePercent";
            this.lblChangePercent.ShowToolTip = false;
            this.lblChangePercent.Size = new Size(70, 18);
            this.lblChangePercent.TabIndex = 14;
            this.lblChangePercent.Text = "Change,%:";
            this.lblChangePercent.TextAlign = ContentAlignment.MiddleRight;
            this.lblChangePercent.TextAlignment = StringAlignment.Far;
            this.lblChangePercent.TextLineAlignment = StringAlignment.Center;
            this.lblBidSize.AutoSize = true;
            this.lblBidSize.CustomBackColor = Color.Empty;
            this.lblBidSize.CustomForeColor = Color.Empty;
            this.lblBidSize.CustomShadowColor = Color.Empty;
            this.lblBidSize.Location = new Point(197, 42);
            this.lblBidSize.Name = "lblBidSize";
            this.lblBidSize.ShowToolTip = false;
            this.lblBidSize.Size = new Size(20, 18);
            this.lblBidSize.TabIndex = 13;
            this.lblBidSize.Text = "7";
            this.lblBidSize.TextAlign = ContentAlignment.MiddleRight;
            this.lblBidSize.TextAlignment = StringAlignment.Far;
            this.lblBidSize.TextLineAlignment = StringAlignment.Center;
            this.lblBidPrice.AutoSize = true;
            this.lblBidPrice.CustomBackColor = Color.Empty;
            this.lblBidPrice.CustomForeColor = Color.Empty;
            this.lblBidPrice.CustomShadowColor = Color.Empty;
            this.lblBidPrice.Location = new Point(154, 24);
            this.lblBidPrice.Name = "lblBidPrice";
            this.lblBidPrice.ShowToolTip = false;
            this.lblBidPrice.Size = new Size(63, 18);
            this.lblBidPrice.TabIndex = 12;
            this.lblBidPrice.Text = "1,808.65";
            this.lblBidPrice.TextAlign = ContentAlignment.MiddleRight;
            this.lblBidPrice.TextAlignment = StringAlignment.Far;
            this.lblBidPrice.TextLineAlignment = StringAlignment.Center;
            this.lblBid.AutoSize = true;
            this.lblBid.CustomBackColor = Color.Empty;
            this.lblBid.CustomForeColor = Color.Empty;
            this.lblBid.CustomShadowColor = Color.Empty;
            this.lblBid.Location = new Point(181, 6);
            this.lblBid.Name = "lblBid";
            this.lblBid.ShowToolTip = false;
            this.lblBid.Size = new Size(31, 18);
            this.lblBid.TabIndex = 11;
            this.lblBid.Text = "Bid";
            this.lblBid.TextAlign = ContentAlignment.MiddleRight;
            this.lblBid.TextAlignment = StringAlignment.Far;
            this.lblBid.TextLineAlignment = StringAlignment.Center;
            this.lblTodayVolumeValue.AutoSize = true;
            this.lblTodayVolumeValue.CustomBackColor = Color.Empty;
            this.lblTodayVolumeValue.CustomForeColor = Color.Empty;
            this.lblTodayVolumeValue.CustomShadowColor = Color.Empty;
            this.lblTodayVolumeValue.Location = new Point(258, 78);
            this.lblTodayVolumeValue.Name = "lblTodayVolumeValue";
            this.lblTodayVolumeValue.ShowToolTip = false;
            this.lblTodayVolumeValue.Size = new Size(41, 18);
            this.lblTodayVolumeValue.TabIndex = 20;
            this.lblTodayVolumeValue.Text = "285k";
            this.lblTodayVolumeValue.TextAlign = ContentAlignment.MiddleRight;
            this.lblTodayVolumeValue.TextAlignment = StringAlignment.Far;
            this.lblTodayVolumeValue.TextLineAlignment = StringAlignment.Center;
            this.lblChangePercentValue.AutoSize = true;
            this.lblChangePercentValue.CustomBackColor = Color.Empty;
            this.lblChangePercentValue.CustomForeColor = Color.Empty;
            this.lblChangePercentValue.CustomShadowColor = Color.Empty;
            this.lblChangePercentValue.Location = new Point(272, 60);
            this.lblChangePercentValue.Name = "lblChangePercentValue";
            this.lblChangePercentValue.ShowToolTip = false;
            this.lblChangePercentValue.Size = new Size(38, 18);
            this.lblChangePercentValue.TabIndex = 19;
            this.lblChangePercentValue.Text = "4.04";
            this.lblChangePercentValue.TextAlign = ContentAlignment.MiddleRight;
            this.lblChangePercentValue.TextAlignment = StringAlignment.Far;
            this.lblChangePercentValue.TextLineAlignment = StringAlignment.Center;
            this.lblAskSize.AutoSize = true;
            this.lblAskSize.CustomBackColor = Color.Empty;
            this.lblAskSize.CustomForeColor = Color.Empty;
            this.lblAskSize.CustomShadowColor = Color.Empty;
            this.lblAskSize.Location = new Point(280, 42);
            this.lblAskSize.Name = "lblAskSize";
            this.lblAskSize.ShowToolTip = false;
            this.lblAskSize.Size = new Size(27, 18);
            this.lblAskSize.TabIndex = 18;
            this.lblAskSize.Text = "12";
            this.lblAskSize.TextAlign = ContentAlignment.MiddleRight;
            this.lblAskSize.TextAlignment = StringAlignment.Far;
            this.lblAskSize.TextLineAlignment = StringAlignment.Center;
            this.lblAskPrice.AutoSize = true;
            this.lblAskPrice.CustomBackColor = Color.Empty;
            this.lblAskPrice.CustomForeColor = Color.Empty;
            this.lblAskPrice.CustomShadowColor = Color.Empty;
            this.lblAskPrice.Location = new Point(247, 24);
            this.lblAskPrice.Name = "lblAskPrice";
            this.lblAskPrice.ShowToolTip = false;
            this.lblAskPrice.Size = new Size(63, 18);
            this.lblAskPrice.TabIndex = 17;
            this.lblAskPrice.Text = "1,808.93";
            this.lblAskPrice.TextAlign = ContentAlignment.MiddleRight;
            this.lblAskPrice.TextAlignment = StringAlignment.Far;
            this.lblAskPrice.TextLineAlignment = StringAlignment.Center;
            this.lblAsk.AutoSize = true;
            this.lblAsk.CustomBackColor = Color.Empty;
            this.lblAsk.CustomForeColor = Color.Empty;
            this.lblAsk.CustomShadowColor = Color.Empty;
            this.lblAsk.Location = new Point(274, 6);
            this.lblAsk.Name = "lblAsk";
            this.lblAsk.ShowToolTip = false;
            this.lblAsk.Size = new Size(33, 18);
            this.lblAsk.TabIndex = 16;
            this.lblAsk.Text = "Ask";
            this.lblAsk.TextAlign = ContentAlignment.MiddleRight;
            this.lblAsk.TextAlignment = StringAlignment.Far;
            this.lblAsk.TextLineAlignment = StringAlignment.Center;
            this.btnGetSnapshot.Style = AdvancedButtonStyle.Blue;
            this.btnGetSnapshot.Enabled = false;
            this.btnGetSnapshot.TabIndex = 21;
            this.btnGetSnapshot.Location = new Point(137, 144);
            this.btnGetSnapshot.Name = "btnGetSnapshot";
            this.btnGetSnapshot.Text = "GetSnapshot";
            this.btnGetSnapshot.Width = 78;
            this.btnGetSnapshot.Height = 18;
            this.btnGetSnapshot.Click += new EventHandler(this.btnGetSnapshot_Click);
            this.btnCancel.Style = AdvancedButtonStyle.ToolBar;
            this.btnCancel.Enabled = true;
            this.btnCancel.TabIndex = 21;
            this.btnCancel.Location = new Point(147, 162);
            this.btnCancel.Width = 45;
            this.btnCancel.Height = 18;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Text = "Cancel";
            this.btnCancel.Click += new EventHandler(this.btnCancel_Click);
            this.mainPanel.Controls.Add(this.lblChangePercentValue);
            this.mainPanel.Controls.Add(this.lblPrice);
            this.mainPanel.Controls.Add(this.lblSize);
            this.mainPanel.Controls.Add(this.lblTodayVolumeValue);
            this.mainPanel.Controls.Add(this.lblChange);
            this.mainPanel.Controls.Add(this.lblTodayHigh);
            this.mainPanel.Controls.Add(this.lblAskSize);
            this.mainPanel.Controls.Add(this.lblTodayLow);
            this.mainPanel.Controls.Add(this.lblAskPrice);
            this.mainPanel.Controls.Add(this.lblLast);
            this.mainPanel.Controls.Add(this.lblAsk);
            this.mainPanel.Controls.Add(this.lblLastPrice);
            this.mainPanel.Controls.Add(this.lblTodayVolume);
            this.mainPanel.Controls.Add(this.lblLastSize);
            this.mainPanel.Controls.Add(this.lblChangePercent);
            this.mainPanel.Controls.Add(this.lblChangeValue);
            this.mainPanel.Controls.Add(this.lblBidSize);
            this.mainPanel.Controls.Add(this.lblTodayHighValue);
            this.mainPanel.Controls.Add(this.lblBidPrice);
            this.mainPanel.Controls.Add(this.lblTodayLowValue);
            this.mainPanel.Controls.Add(this.lblBid);
            this.mainPanel.Location = new Point(0, 16);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new Size(341, 161);
            this.mainPanel.TabIndex = 23;
            this.MinimumSize = new System.Drawing.Size(343, 293);
            base.ClientSize = new Size(343, 293);
            base.Controls.Add(this.mainPanel);
            base.Controls.Add(this.btnCancel);
            base.Controls.Add(this.btnGetSnapshot);
            base.Name = "GetSnapshotScreen";
            ((ISupportInitialize)this.btnGetSnapshot).EndInit();
            ((ISupportInitialize)this.btnCancel).EndInit();
            this.mainPanel.ResumeLayout(false);
            this.mainPanel.PerformLayout();
            base.ResumeLayout(false);
            base.PerformLayout();
        }

        /// <summary>
        /// The form is modal, so closing makes ShowDialog return and Show then disposes it.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            base.Close();
        }

        /// <summary>
        /// The continuation after the await resumes on the UI thread, so the labels are updated
        /// there. A reply that is not a SnapshotMessage becomes null through the as cast, and the
        /// labels then show the empty-message values. Labels are AutoSize, so new texts change
        /// their widths and ArrangeControls must run afterwards. Each click starts its own request.
        /// </summary>
        private async void btnGetSnapshot_Click(object sender, EventArgs e)
        {
            if (this.instrument != null)
            {
                Message msg = await this.RequestSnapshotAsync();
                this.ShowSnapshot(msg as MarketData.SnapshotMessage);
                this.ArrangeControls();
                Application.DoEvents();
            }
        }

        internal Task<Message> RequestSnapshotAsync()
        {
            // With no instrument, the caller gets an already-completed task holding null.
            if (this.instrument == null)
            {
                return Task.FromResult<Message>(null);
            }
            // The request runs on a pool thread because WaitResponse blocks, and blocking the UI
            // thread would freeze the dialog.
            return Task<Message>.Factory.StartNew(new Func<Message>(() =>
            {
                Connection.SnapshotRequest requestSnapshot = new Connection.SnapshotRequest(this.instrument.InstrumentDescription.GetCorrectTradableId(), this.instrument.QuoteRouteId);
                // If the session has no cache or vendor stream, nothing is sent, but WaitResponse
                // is still called below.
                global::Charting.UserSession.Current.DCache?.VendorStream?.SendMessageToVendor(requestSnapshot);
                // Blocks this worker until the broker reply for this request arrives.
                return ((Connection.IBrokerResponseCase)requestSnapshot).WaitResponse();
            }));
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            // The layout depends on the current label widths, so it is recomputed on every resize.
            this.ArrangeControls();
        }

        private void ArrangeControls()
        {
            // Resize can fire before InitializeComponent has created the panel.
            if (this.mainPanel == null)
            {
                return;
            }
            // gap is the left margin. col2, col3 and col4 are the right edges of the three
            // right-aligned columns, and row1 to row6 are their y offsets.
            int gap = 12;
            int col2 = 141;
            int col3 = 233;
            int col4 = 328;
            int row1 = 6;
            int row2 = 26;
            int row3 = 54;
            int row4 = 84;
            int row5 = 115;
            int row6 = 136;
            // Each list yields the widest label of one column, so that column's right edge can be
            // pushed out to fit it.
            int maxLeft = (new List<int>()
            {
                this.lblPrice.Width,
                this.lblSize.Width,
                this.lblChange.Width,
                this.lblTodayHigh.Width,
                this.lblTodayLow.Width
            }
            ).Max<int>();
            int maxRight1 = (new List<int>()
            {
                this.lblLast.Width,
                this.lblLastPrice.Width,
                this.lblLastSize.Width,
                this.lblChangeValue.Width,
                this.lblTodayHighValue.Width,
                this.lblTodayLowValue.Width
            }
            ).Max<int>();
            int maxLeft2 = (new List<int>()
            {
                this.lblBid.Width,
                this.lblBidPrice.Width,
                this.lblBidSize.Width,
                this.lblChangePercent.Width,
                this.lblTodayVolume.Width
            }
            ).Max<int>();
            int maxRight2 = (new List<int>()
            {
                this.lblAsk.Width,
                this.lblAskPrice.Width,
                this.lblAskSize.Width,
                this.lblChangePercentValue.Width,
                this.lblTodayVolumeValue.Width
            }
            ).Max<int>();
            int col2Padding = 3;
            // Columns only ever grow. For example, with maxLeft 77 and maxRight1 63, 141 − 12 =
            // 129 is less than 140, so col2 becomes 12 + 77 + 63 + 3 = 155.
            if (col2 - gap < maxLeft + maxRight1)
            {
                col2 = gap + maxLeft + maxRight1 + col2Padding;
            }
            // This check uses the possibly moved col2, so widening one column shifts every column
            // to its right.
            if (col3 - col2 < maxLeft2)
            {
                col3 = col2 + maxLeft2 + col2Padding;
            }
            if (col4 - col3 < maxRight2)
            {
                col4 = col3 + maxRight2 + col2Padding;
            }
            // The form is sized to the last column's right edge plus 10 pixels.
            this.Width = col4 + 10;
            this.lblPrice.Location = new Point(gap, row2);
            this.lblSize.Location = new Point(gap, row3);
            this.lblChange.Location = new Point(gap, row4);
            this.lblTodayHigh.Location = new Point(gap, row5);
            this.lblTodayLow.Location = new Point(gap, row6);
            // Right alignment: x is the column's right edge minus the label's width, so values
            // line up on their last digit whatever their length.
            this.lblLast.Location = new Point(col2 - this.lblLast.Width, row1);
            this.lblLastPrice.Location = new Point(col2 - this.lblLastPrice.Width, row2);
            this.lblLastSize.Location = new Point(col2 - this.lblLastSize.Width, row3);
            this.lblChangeValue.Location = new Point(col2 - this.lblChangeValue.Width, row4);
            this.lblTodayHighValue.Location = new Point(col2 - this.lblTodayHighValue.Width, row5);
            this.lblTodayLowValue.Location = new Point(col2 - this.lblTodayLowValue.Width, row6);
            this.lblBid.Location = new Point(col3 - this.lblBid.Width, row1);
            this.lblBidPrice.Location = new Point(col3 - this.lblBidPrice.Width, row2);
            this.lblBidSize.Location = new Point(col3 - this.lblBidSize.Width, row3);
            this.lblChangePercent.Location = new Point(col3 - this.lblChangePercent.Width, row4);
            this.lblTodayVolume.Location = new Point(col3 - this.lblTodayVolume.Width, row5);
            this.lblAsk.Location = new Point(col4 - this.lblAsk.Width, row1);
            this.lblAskPrice.Location = new Point(col4 - this.lblAskPrice.Width, row2);
            this.lblAskSize.Location = new Point(col4 - this.lblAskSize.Width, row3);
            this.lblChangePercentValue.Location = new Point(col4 - this.lblChangePercentValue.Width, row4);
            this.lblTodayVolumeValue.Location = new Point(col4 - this.lblTodayVolumeValue.Width, row5);
            // Both buttons span the form width less 16 pixels on each side.
            this.btnGetSnapshot.Size = new Size(this.Width - 32, 25);
            this.btnCancel.Size = new Size(this.Width - 32, 25);
            // Cancel sits at the bottom and the snapshot button 4 pixels above it. For example,
            // with Height 293, Cancel's top is 293 − 30 − 25 − 16 = 222 and the snapshot button's
            // top is 222 − 4 − 25 = 193.
            this.btnCancel.Location = new Point(16, this.Height - 30 - this.btnCancel.Height - 16);
            this.btnGetSnapshot.Location = new Point(16, this.btnCancel.Top - 4 - this.btnGetSnapshot.Height);
        }

        private void UpdateAvailableRequests()
        {
            int num;
            // Runs on every GUI tick. The rule value is cast to int, so 2.9 becomes 2.
            double? nullable = global::Charting.UserSession.Current.DCache?.Rules.getRuleDoubleValue("AVAILABLE_NUMBER_OF_SNAPSHOT_REQUESTS");
            // With no session cache, or no value for the rule, the count is treated as 0, which
            // disables the button.
            num = (int)(nullable ?? 0.0);
            // The first call always gets past this check because availableRequests starts null.
            // After that, the button is only rewritten when the count changes.
            if (this.availableRequests.HasValue && this.availableRequests.GetValueOrDefault() == num)
            {
                return;
            }
            this.availableRequests = new int?(num);
            int? nullable1 = this.availableRequests;
            int num1 = -1;
            // A value of −1 enables the button with its plain text and the refresh tooltip.
            if (nullable1.GetValueOrDefault() == num1 && nullable1.HasValue)
            {
                this.btnGetSnapshot.Text = (this.getSnapshotText);
                this.btnGetSnapshot.SetEnabilityByIsAllowed(true, string.Empty);
                this.btnGetSnapshot.Tooltip = (Charting.Localization2.Translate("panel.OrderEntry.OeSnapshot.RefreshSnapshot.Tooltip"));
                return;
            }
            nullable1 = this.availableRequests;
            num1 = 0;
            // A value of 0 disables the button and passes the too-many-requests text to
            // SetEnabilityByIsAllowed.
            if (nullable1.GetValueOrDefault() == num1 && nullable1.HasValue)
            {
                this.btnGetSnapshot.Text = (this.getSnapshotText);
                this.btnGetSnapshot.SetEnabilityByIsAllowed(false, (Charting.Localization2.Translate("Screen.GetSnapshot.Error.ToManyRequests")));
                return;
            }
            // Any other value is shown in parentheses; for example, 5 gives "GetSnapshot (5)" with
            // the English text.
            this.btnGetSnapshot.Text = (string.Format("{0} ({1})", this.getSnapshotText, this.availableRequests));
            this.btnGetSnapshot.SetEnabilityByIsAllowed(true, string.Empty);
            this.btnGetSnapshot.Tooltip = (Charting.Localization2.Translate("panel.OrderEntry.OeSnapshot.GetSnapshot.Tooltip"));
        }

        protected override void Dispose(bool disposing)
        {
            // Unsubscribing stops MainForm from holding this form and calling into it after
            // disposal.
            MainForm.Instance.GuiTick6 -= this.UpdateAvailableRequests;
            base.Dispose(disposing);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            base.OnClosing(e);
        }

        /// <summary>
        /// Blanks the labels first, then starts a request. The handler is async void, so this
        /// returns before any data arrives.
        /// </summary>
        public void RefreshSnapshot()
        {
            this.ShowSnapshot(null);
            this.btnGetSnapshot_Click(null, EventArgs.Empty);
        }

        private void ShowSnapshot(MarketData.SnapshotMessage msg)
        {
            if (msg == null)
            {
                // A null reply is shown as a default-constructed message, so every label is
                // rewritten from that message's field values.
                this.ShowSnapshot(new MarketData.SnapshotMessage());
            }
            else
            {
                this.lblLastPrice.Text = (this.FormatPrice(msg.Last));
                this.lblBidPrice.Text = (this.FormatPrice(msg.Bid));
                this.lblAskPrice.Text = (this.FormatPrice(msg.Ask));
                this.lblLastSize.Text = (this.FormatSize(msg.LastQty));
                this.lblBidSize.Text = (this.FormatSize(msg.BidQty));
                this.lblAskSize.Text = (this.FormatSize(msg.AskQty));
                // NaN is checked before the casts because converting NaN to decimal throws. The
                // decimal subtraction avoids binary rounding noise; for example, Last 1808.71 and
                // Close 1804.67 give exactly 4.04.
                double num = !double.IsNaN(msg.Last) && !double.IsNaN(msg.Close) ? (double)((decimal)msg.Last - (decimal)msg.Close) : double.NaN;
                // A Close of 0 gives NaN, which avoids a decimal divide-by-zero exception. For
                // example, 4.04 / 1804.67 × 100 ≈ 0.2239, shown as "0.22".
                double num1 = !double.IsNaN(num) && !double.IsNaN(msg.Close) && msg.Close != 0 ? (double)((decimal)num / (decimal)msg.Close * new decimal(100)) : double.NaN;
                // Both change labels get a colour by sign: NaN or zero is neutral, positive is
                // upColor, and negative is downColor.
                if (double.IsNaN(num) || num == 0)
                {
                    this.lblChangeValue.CustomForeColor = this.neutralColor;
                }
                else if (num > 0)
                {
                    this.lblChangeValue.CustomForeColor = this.upColor;
                }
                else
                {
                    this.lblChangeValue.CustomForeColor = this.downColor;
                }
                if (double.IsNaN(num1) || num1 == 0)
                {
                    this.lblChangePercentValue.CustomForeColor = this.neutralColor;
                }
                else if (num1 > 0)
                {
                    this.lblChangePercentValue.CustomForeColor = this.upColor;
                }
                else
                {
                    this.lblChangePercentValue.CustomForeColor = this.downColor;
                }
                this.lblChangeValue.Text = (this.FormatPrice(num));
                // F2 formats with the current culture and two decimals; NaN shows the N/A text.
                this.lblChangePercentValue.Text = (!double.IsNaN(num1) ? num1.ToString("F2") : this.notAvailableText);
                this.lblTodayHighValue.Text = (this.FormatPrice(msg.High));
                this.lblTodayLowValue.Text = (this.FormatPrice(msg.Low));
                this.lblTodayVolumeValue.Text = (this.FormatVolume(msg.TotalVolume));
                // Invalidate forces a repaint, so OnPaintBackground draws the new snapshot time
                // beside the caption.
                this.snapshotTime = msg.Time;
                base.Invalidate();
            }
        }

        private string FormatPrice(double price)
        {
            if (double.IsNaN(price))
            {
                return this.notAvailableText;
            }
            // The instrument's own price formatting is used, so decimals follow that instrument.
            return this.instrument.formatPrice(price, true);
        }

        private string FormatSize(double volume)
        {
            bool flag;
            // With no session or settings, the size is shown in units, not lots.
            // (The session settings' IsVolumeInLots; volumes are formatted as the General product type, the
            // level-1 formatter's default.)
            bool? nullable = Charting.AppContext.Instance?.GetSettings()?.IsQuantityInLots;
            // A missing setting counts as false, so sizes are then shown in units.
            flag = nullable.GetValueOrDefault();
            if (double.IsNaN(volume))
            {
                return this.notAvailableText;
            }
            // In lot mode the size is divided by the lot size; for example, 300 with LotSize 100
            // is shown as 3.
            return this.instrument.Level1.getFormatVolume(flag ? volume / this.instrument.LotSize : volume, flag, com.TalnoNor.Trading.cache.ProductType.General);
        }

        private string FormatVolume(double volume)
        {
            if (double.IsNaN(volume))
            {
                return this.notAvailableText;
            }
            // Unlike FormatSize, total volume is never converted to lots.
            return this.instrument.Level1.getFormatVolume(volume, false, com.TalnoNor.Trading.cache.ProductType.General);
        }

        protected override void OnPaintBackground(PaintEventArgs e)
        {
            base.OnPaintBackground(e);
            // Any exception while converting or drawing the time is caught, and the time is simply
            // not drawn.
            try
            {
                // DateTime.MinValue means no snapshot has set a time yet.
                if (this.snapshotTime == DateTime.MinValue)
                {
                    return;
                }
                if (!this.hasCaption)
                {
                    return;
                }
                DateTime dateTime = Charting.AppContext.Instance.GetSettings().ToLocalTime(this.snapshotTime, global::Charting.UserSession.Current.DCache);
                string str = dateTime.ToLongTimeString();
                Graphics graphic = e.Graphics;
                Rectangle clientRectangle = base.ClientRectangle;
                int width = (int)graphic.MeasureString(this.Text, this.Font).Width;
                // The time starts 4 + caption width + 8 pixels from the left. For example, a
                // caption measuring 90 pixels puts it at x = 102, on the caption row.
                Rectangle rectangle = new Rectangle(clientRectangle.X + 4 + width + 8, 5, clientRectangle.Width, 30);
                // EndEllipsis truncates the time with "…" when the rectangle is too narrow.
                TextRenderer.DrawText(graphic, str, this.Font, rectangle, this.lblBidPrice.CustomForeColor, TextFormatFlags.EndEllipsis);
            }
            catch
            {
            }
        }
    }
}
