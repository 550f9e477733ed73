/*
 * Shows a fixed-size warning dialog with a red heading and a message beside a warning icon, then a
 * divider and a shaded list of label and value pairs, with an OK button and a show-next-time check
 * box. The constructor measures the message once and sizes the window from that height and the
 * field count. OnPaint uses the same measured height, so the drawing and the window size stay in
 * step. The check box reads the shared RunOverNightMarginNotificationMessageHandler flag when the
 * dialog opens, and the flag is written back only in the OK handler.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace Screens
{
    [Controls2.ScreenName("AdvancedInfoPlusMessageForm")]
    public class AdvancedInfoPlusMessageForm : AdvancedForm, Resources.ILocalisable
    {
        private string _redText;
        private string _message;
        /// <summary>
        /// Each entry is drawn as one row, with element 0 as the label and element 1 as the value,
        /// so every array needs at least two elements.
        /// </summary>
        private List<string[]> _fields;
        /// <summary>
        /// Measured message height plus 15 pixels; it drives both the window height and the
        /// vertical layout in OnPaint.
        /// </summary>
        private int _messageHeight;
        private int _textWidth;
        private IContainer components;
        private AdvancedButton okButton;
        private AdvancedCheckBox showNextTimeCheckBox;

        public AdvancedInfoPlusMessageForm(List<string[]> fields, string redText, string message, string caption) : base(false)
        {
            _redText = "";
            _message = "";
            _fields = new List<string[]>();

            InitializeComponent();
            FormBorderStyle = FormBorderStyle.FixedSingle;
            DrawThemeFooter = true;
            Text = caption;
            _fields = fields;
            _redText = redText;
            _message = message;
            _textWidth = 400;
            using (Graphics graphics = CreateGraphics())
            {
                // Wraps the message at the 400-pixel text width; for example, a message measuring
                // 30 pixels tall gives 45.
                _messageHeight = (int)graphics.MeasureString(message, Font, _textWidth).Height + 15;
            }
            // Adds the header margin, 20 pixels per field row, the message block, and room for the
            // divider, list padding and buttons: three fields and a 45-pixel message give 45 + 60
            // + 45 + 82 = 232.
            Height = 45 + fields.Count * 20 + _messageHeight + 82;
            // The box is shown and ticked only while the shared flag is set; when the flag is
            // false the box is hidden and unchecked, so OK writes false back and it stays hidden
            // next time.
            showNextTimeCheckBox.Checked = com.TalnoNor.Trading.util.Utils.RunOverNightMarginNotificationMessageHandler;
            showNextTimeCheckBox.Visible = com.TalnoNor.Trading.util.Utils.RunOverNightMarginNotificationMessageHandler;
            ThemeChanged();
            LocalizeTexts();
        }

        private void LocalizeTexts()
        {

            showNextTimeCheckBox.Text = Charting.Localization2.Translate("general.messageBox.showNextTime");
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();
            BackColor = AppContext2.Instance.ThemeColors.Colors.Window_ConfirmAreaBackgroundColor;
        }

        private void OkButtonClick(object sender, EventArgs e)
        {
            // Stores the user's choice in the same shared flag the constructor read.
            com.TalnoNor.Trading.util.Utils.RunOverNightMarginNotificationMessageHandler = showNextTimeCheckBox.Checked;
            Close();
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);

            //Important Message
            e.Graphics.DrawImageUnscaled(AppContext2.Instance.ThemeColors.GetBitmap("i_messagebox.32x32_icon_warning.png", false), 20, 38 + (_messageHeight - 32) / 2);
            // yPos is built up to 38, the same top the icon is centred against, so the text block
            // and the 32-pixel icon line up.
            var yPos = 18;
            yPos += 20;
            Brush textBrush = AppContext2.Instance.ThemeColors.Brushes.LabelForeBrush;
            Brush textShadowBrush = AppContext2.Instance.ThemeColors.Brushes.LabelShadowBrush;
            // The light theme swaps to the alternate label brushes for the message text only.
            if (AppContext2.Instance.ThemeColors.Name == "light")
            {
                textBrush = AppContext2.Instance.ThemeColors.Brushes.LabelForeAltBrush;
                textShadowBrush = AppContext2.Instance.ThemeColors.Brushes.LabelShadowAltBrush;
            }
            // The heading is drawn without a shadow, and the message starts 15 pixels below it in
            // a box of the same width, which is why the measured height carries an extra 15.
            AppContext2.DrawShadowedString(_redText, Font, e.Graphics, AppContext2.Instance.ThemeColors.Brushes.TableValueDownForeBrush, null, new Rectangle(70, yPos, _textWidth, _messageHeight), null, Core2.TextAlignment.Near);
            AppContext2.DrawShadowedString(_message, Font, e.Graphics, textBrush, textShadowBrush, new Rectangle(70, yPos + 15, _textWidth, _messageHeight), null, Core2.TextAlignment.Near);
            yPos += _messageHeight + 15;

            // Divider
            yPos += 2;
            // A two-pixel divider, made of a top-pen line with a bottom-pen line directly beneath
            // it.
            e.Graphics.DrawLine(AppContext2.Instance.ThemeColors.Brushes.WindowSeparatorConfirmTopPen, 2, yPos, Width - 3, yPos);
            e.Graphics.DrawLine(AppContext2.Instance.ThemeColors.Brushes.WindowSeparatorConfirmBottomPen, 2, yPos + 1, Width - 3, yPos + 1);
            yPos += 2;

            //Confirm List
            e.Graphics.FillRectangle(AppContext2.Instance.ThemeColors.Brushes.WindowConfirmAreaBackgroundBrush, new Rectangle(2, yPos, Width - 3, _fields.Count * 20 + 27));
            yPos += 17;
            // Each label is drawn at x 70 and each value at x 267, 20 pixels apart per field,
            // matching the 20 per field added to the window height.
            foreach (var confirmField in _fields)
            {
                AppContext2.DrawShadowedString(confirmField[0], Font, e.Graphics, AppContext2.Instance.ThemeColors.Brushes.LabelForeBrush, AppContext2.Instance.ThemeColors.Brushes.LabelShadowBrush, 70f, yPos, null, Core2.TextAlignment.Near);
                AppContext2.DrawShadowedString(confirmField[1], Font, e.Graphics, AppContext2.Instance.ThemeColors.Brushes.LabelForeAltBrush, AppContext2.Instance.ThemeColors.Brushes.LabelShadowAltBrush, 267f, yPos, null, Core2.TextAlignment.Near);
                yPos += 20;
            }
        }



        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        private void InitializeComponent()
        {
            okButton = new AdvancedButton();
            showNextTimeCheckBox = new AdvancedCheckBox();

            ((ISupportInitialize)okButton).BeginInit();
            SuspendLayout();

            okButton.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            okButton.Checked = false;
            okButton.Cursor = Cursors.Default;
            okButton.DialogResult = DialogResult.OK;
            okButton.Image = null;
            okButton.ImageAlign = ContentAlignment.MiddleLeft;
            okButton.LinkArea = new LinkArea(0, 0);
            okButton.Location = new Point(371, 230);
            okButton.MinimumDropDownSize = new Size(0, 0);
            okButton.Name = "okButton";
            okButton.Size = new Size(98, 25);
            okButton.TabIndex = 0;
            okButton.Style = AdvancedButtonStyle.Blue;
            okButton.Text = "OK";
            okButton.Tooltip = null;
            okButton.Click += new EventHandler(OkButtonClick);

            showNextTimeCheckBox.Anchor = (AnchorStyles.Bottom | AnchorStyles.Left);
            showNextTimeCheckBox.Location = new Point(13, 233);
            showNextTimeCheckBox.Name = "showNextTimeCheckBox";
            showNextTimeCheckBox.Size = new Size(140, 17);
            showNextTimeCheckBox.TabIndex = 3;
            showNextTimeCheckBox.Text = "Show next time";
            this.AutoScaleMode = AutoScaleMode.None;
            base.ClientSize = new Size(480, 264);
            base.Controls.Add(this.showNextTimeCheckBox);
            base.Controls.Add(this.okButton);
            base.Name = "AdvancedInfoPlusMessageForm";
            Text = "AdvancedInfoPlusMessageForm";

            ((ISupportInitialize)okButton).EndInit();
            base.ResumeLayout(false);
        }
    }
}
