/*
 * Shows a secret key in a label, masked by default with one ● per character. Beside it, an eye
 * icon toggles the mask and a copy icon puts the unmasked key on the clipboard; below sit an
 * instruction text and a QR image recolored for the current theme. Setting SecretKey refreshes the
 * label text, then the layout, which measures the label and places both icons from the right edge.
 * The fields passwordVisible and showHideHovered together pick one of four eye bitmaps. The
 * constructor must build the controls before measuring and load theme bitmaps before
 * show_hide_pass assigns one.
 */
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Bindings2;
using Controls2;
using Core2;
using ICSharpCode.NRefactory;
using Resources;
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace GoogleAuth.Setup
{
    public class StepCopyControl : UserControl, IThemeable, ILocalizable
    {
        #region Public

        /// <summary>
        /// Возвращает или задает значение, указывающее будет ли отображаться пароль.
        /// </summary>
        public bool IsPasswordVisible
        {
            get { return passwordVisible; }
            // Setting this alone leaves the label and eye icon unchanged; the click handler
            // follows the toggle with show_hide_pass and DisplayPassword to refresh both.
            set { passwordVisible = value; }
        }

        /// <summary>
        /// Возвращает или задает отображаемый пароль.
        /// </summary>
        public string SecretKey
        {
            get { return secretKey; }
            set
            {
                secretKey = value;
                // Redraws the label from the new key and measures it; an empty or whitespace key
                // leaves the previous label text in place.
                DisplayPassword();
                CalculateMaxframeSize();
            }
        }

        /// <summary>
        /// Отображает охранную картинку QR-кода.
        /// </summary>
        /// <param name="byteArray">Охранная картинка.</param>
        /// <param name="fileFormat">Формат файла.</param>
        public void SetQrCodeImage(byte[] byteArray, string fileFormat)
        {
            // Matching is case-sensitive: only the exact string "svg" takes the vector path, while
            // "png", any other value and null all fall to the raster decoder.
            switch (fileFormat)
            {
                case "svg":
                    Bitmap svgBitmap = ComboBoxHelper.LoadSvgBitmap(byteArray, new Size(80, 80));
                    // A null result from the SVG loader leaves the previously shown QR image
                    // unchanged; otherwise the bitmap is recolored before the final scale to 80 by
                    // 80.
                    if (svgBitmap != null) qrCodePictureBox.Image = ImageScaler.ResizeImage(RecolorBitmap(svgBitmap), 80, 80);
                    break;
                case "png":
                default:
                    // Raster bytes go through LoadImageFromBytes, which already recolors, so both
                    // branches end with a theme-colored 80 by 80 image.
                    qrCodePictureBox.Image = ImageScaler.ResizeImage(LoadImageFromBytes(byteArray), 80, 80);
                    break;
            }
        }

        /// <summary>
        /// Загружает картинку из массива байтов и перекрашивает ее под текущую тему.
        /// </summary>
        /// <param name="imageBytes">Данные картинки.</param>
        public Bitmap LoadImageFromBytes(byte[] imageBytes)
        {
            // Both the stream and the decoded image are disposed on return; this works because
            // RecolorBitmap always hands back a separate bitmap, either a clone or a newly drawn
            // one, rather than the decoded image itself.
            using (MemoryStream stream = new MemoryStream(imageBytes))
            {
                using (Bitmap image = (Bitmap)Image.FromStream(stream))
                {
                    return RecolorBitmap(image);
                }
            }
        }

        /// <summary>
        /// Каждый пиксель картинки qr-кода с черным цветом изменяет на белый в темной теме или на черный в светлой теме, пиксели других цветов делает прозрачными.
        /// </summary>
        /// <param name="originalImg">Исходная картинка с qr-кодом.</param>
        public Bitmap RecolorBitmap(Bitmap originalImg)
        {
            // The dark theme draws the code in opaque white, any other theme in opaque black.
            Color adjustColor = AppContext2.Instance.GetTheme() == ThemeCode.Dark ?
                Color.FromArgb(255, 255, 255, 255) : Color.FromArgb(255, 0, 0, 0);
            bool hasBlack = false;
            // The first pass only looks for one pixel that is pure black with nonzero alpha, and
            // it stops both loops at the first hit.
            for (int y = 0; y < originalImg.Height; y++)
            {
                for (int x = 0; x < originalImg.Width; x++)
                {
                    Color pixelColor = originalImg.GetPixel(x, y);
                    if (pixelColor.A != 0 && (pixelColor.R == 0 && pixelColor.G == 0 && pixelColor.B == 0))
                    {
                        hasBlack = true;
                        break;
                    }
                }
                if (hasBlack) break;
            }
            // With no such pixel the image comes back as an unchanged copy, so a code drawn in
            // dark gray (R=G=B=30) is not recolored at all.
            if (!hasBlack) return (Bitmap)originalImg.Clone();

            // In the second pass, each pure black pixel with any nonzero alpha becomes adjustColor
            // at full opacity, and every other pixel becomes fully transparent. For example,
            // (A=128, 0, 0, 0) turns into opaque white in the dark theme, while (255, 1, 1, 1)
            // vanishes.
            Bitmap adjustedImg = new Bitmap(originalImg.Width, originalImg.Height, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            for (int y = 0; y < originalImg.Height; y++)
            {
                for (int x = 0; x < originalImg.Width; x++)
                {
                    Color pixelColor = originalImg.GetPixel(x, y);
                    if (pixelColor.A != 0 && pixelColor.R == 0 && pixelColor.G == 0 && pixelColor.B == 0)
                    {
                        adjustedImg.SetPixel(x, y, adjustColor);
                    }
                    else
                    {
                        adjustedImg.SetPixel(x, y, Color.FromArgb(0, 255, 255, 255));
                    }
                }
            }
            return adjustedImg;
        }

        /// <summary>
        /// Отображает пароль.
        /// </summary>
        void DisplayPassword()
        {
            // A null or whitespace key returns early, leaving whatever the label showed before.
            if (ExtensionString.IsNullOrWhiteSpace(SecretKey)) return;
            // The mask keeps the key length, so "ABCD" shows as four ● characters.
            keyLabel.Text = IsPasswordVisible ? secretKey : new string('●', secretKey.Length);
            CalculateMaxframeSize();
        }

        public StepCopyControl()
        {
            // The controls must exist before the calls below touch keyLabel, the panels and the
            // picture boxes.
            InitializeComponent();

            CalculateMaxframeSize();
            Localize();
            ThemeChanged();
            // Runs after ThemeChanged so the eye bitmaps are loaded, and after Localize so the
            // tooltip gets translated text; passwordVisible starts false, so the masked-state icon
            // is shown.
            show_hide_pass();
        }

        public void Localize()
        {
            AppContext2 context = AppContext2.Instance;
            keyLabel.Font = context.GetFonts().GetHeaderFont();
            stepInstructionLabel.Font = context.GetFonts().GetHeaderFont();
            // These two texts are only stored here; show_hide_pass applies one of them as the eye
            // icon tooltip on its next call.
            showPasswordOffTooltip = Charting.Localization2.Translate("AdvancedPasswordBoxWPF.showPasswordOff.ToolTip");
            showPasswordOnTooltip = Charting.Localization2.Translate("AdvancedPasswordBoxWPF.showPasswordOn.ToolTip");
            stepInstructionLabel.Text = Charting.Localization2.Translate("GoogleAuth.ConfigureVerificationScreen.Step.Copy.Text");
        }

        public void ThemeChanged()
        {
            Theme theme = AppContext2.Instance.ThemeColors;
            keyPanel.BackColor = theme.Colors.Step_GoogleAuth_Copy_Key_BackColor;
            // The four eye bitmaps are only cached; the eye picture box keeps its old image until
            // show_hide_pass runs again.
            showPasswordOnDefault = theme.GetBitmap("components.passwordbox.show_password_on_default.png", false);
            showPasswordOnHovered = theme.GetBitmap("components.passwordbox.show_password_on_hovered.png", false);
            showPasswordOffDefault = theme.GetBitmap("components.passwordbox.show_password_off_default.png", false);
            showPasswordOffHovered = theme.GetBitmap("components.passwordbox.show_password_off_hovered.png", false);
            // The copy icon is assigned at once as well as cached, since the hover handlers swap
            // between the two cached versions.
            copyPictureBox.Image = copyIconDefault = ComboBoxHelper.LoadSvgImage("components.passwordbox.copy_icon_default.svg", new Size(14, 14), null);
            copyIconHover = ComboBoxHelper.LoadSvgImage("components.passwordbox.copy_icon_hover.svg", new Size(14, 14), null);
        }
        #endregion Public
        #region Events

        private void showHidePassPictureBox_Click(object sender, EventArgs e)
        {
            // Order matters: the flag flips first, then the icon and tooltip follow it, then the
            // label text is masked or unmasked.
            IsPasswordVisible = !IsPasswordVisible;
            show_hide_pass();
            DisplayPassword();
        }

        private void copyPictureBox_Click(object sender, EventArgs e)
        {
            // The real key is copied whatever the mask state; an empty or whitespace key leaves
            // the clipboard untouched.
            if (!ExtensionString.IsNullOrWhiteSpace(SecretKey))
            {
                Clipboard.SetText(SecretKey);
            }
        }

        private void copyPictureBox_MouseLeave(object sender, EventArgs e)
        {
            copyPictureBox.Image = copyIconDefault;
        }

        private void copyPictureBox_MouseEnter(object sender, EventArgs e)
        {
            copyPictureBox.Image = copyIconHover;
        }

        private void showHidePassPictureBox_MouseLeave(object sender, EventArgs e)
        {
            showHideHovered = false;
            show_hide_pass();
        }

        private void showHidePassPictureBox_MouseEnter(object sender, EventArgs e)
        {
            // Hover only changes which variant of the current eye icon is drawn, not the mask
            // state.
            showHideHovered = true;
            show_hide_pass();
        }
        #endregion Events
        #region Internal

        void show_hide_pass()
        {
            // The tooltip names the action a click would take: while the key is visible it shows
            // the "off" text, while masked the "on" text.
            TooltipTypes.ToolTipR.Instance().SetTooltip(showHidePictureBox, IsPasswordVisible ? showPasswordOffTooltip : showPasswordOnTooltip, AdvancedControls.TooltipPlacement.Auto, Rectangle.Empty, false, false);
            Image showHidePicture, defaultPicture;
            if (showHideHovered)
            {
                showHidePicture = showPasswordOffHovered;
                defaultPicture = showPasswordOnHovered;
            }
            else
            {
                showHidePicture = showPasswordOffDefault;
                defaultPicture = showPasswordOnDefault;
            }
            // A visible key shows an "off" bitmap and a masked key an "on" bitmap; hover selects
            // the hovered variant, so masked and hovered gives showPasswordOnHovered.
            showHidePictureBox.Image = IsPasswordVisible ? showHidePicture : defaultPicture;
            CalculateMaxframeSize();
        }

        void CalculateMaxframeSize()
        {
            int keyHeight;
            using (Graphics graphics = keyLabel.CreateGraphics())
            {
                // The 270-pixel width limit from keyLabel.MaximumSize makes long keys wrap, so the
                // measured height grows by lines while the width stays within the limit.
                SizeF textSize = graphics.MeasureString(keyLabel.Text, keyLabel.Font, keyLabel.MaximumSize.Width);// определяет размер текста в контроле keyLabelControl.
                // Five extra pixels are added to the width; the label's minimum height of 23 still
                // applies to the size set here.
                keyLabel.Size = new Size((int)textSize.Width + 5, (int)textSize.Height); // присваиваем размер контроля keyLabel.
            };
            keyHeight = keyLabel.Height;
            int topPanelWidth = topPanel.ClientSize.Width;
            // This offset centers the 14-pixel copy icon against a taller label: a 41-pixel label
            // gives (41 - 14) / 2 = 13, and a label no taller than the icon gives 0. The eye icon
            // reuses the same offset.
            int verticalCenterTopPanel = keyHeight > copyPictureBox.Height ? (keyHeight - copyPictureBox.Height) / 2 : 0;
            // Centers keyPanel in the 50-pixel top panel; a keyPanel taller than that gets a
            // negative top.
            int verticalCenterKeyPanel = (topPanel.Height - keyPanel.Height) / 2;
            keyPanel.Top = verticalCenterKeyPanel;
            // keyPanel is made at least as wide as the whole control, so icons placed from the
            // right edge stay inside it.
            keyPanel.MinimumSize = new Size(Width, 0);

            // Icons are laid right to left with 16-pixel gaps: a 300-pixel top panel puts the
            // 16-wide eye icon at x = 268 and the 14-wide copy icon at x = 238.
            showHidePictureBox.Location = new Point(topPanelWidth - 16 - showHidePictureBox.Width, verticalCenterTopPanel);
            copyPictureBox.Location = new Point(showHidePictureBox.Left - 16 - copyPictureBox.Width, verticalCenterTopPanel);
        }

        protected override void OnSizeChanged(EventArgs e)
        {
            base.OnSizeChanged(e);
            // Layout is recomputed after each resize, since icon positions depend on the top panel
            // width.
            CalculateMaxframeSize();
        }

        protected override void Dispose(bool disposing)
        {
            // Only the components container is disposed here; the child controls are released by
            // the base class.
            if (disposing && components != null) components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds a 50-pixel top strip holding an auto-sized key panel with the label and both
        /// icons. Below it, a 96-pixel bottom strip holds the instruction text, which fills the
        /// space left of the 80-pixel QR box docked right. Icon handlers are wired here, so hover
        /// and click work from construction.
        /// </summary>
        void InitializeComponent()
        {
            topPanel = new AdvancedPanel();
            keyPanel = new AdvancedPanel();
            textWithCodePanel = new AdvancedPanel();
            keyLabel = new AdvancedLabel();
            stepInstructionLabel = new AdvancedLabel();
            copyPictureBox = new PictureBox();
            showHidePictureBox = new PictureBox();
            qrCodePictureBox = new PictureBox();

            // 
            // keyPanel
            // 
            keyPanel.Name = "keyPanel";
            keyPanel.AutoSize = true;
            keyPanel.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            keyPanel.Controls.Add(keyLabel);
            keyPanel.Controls.Add(copyPictureBox);
            keyPanel.Controls.Add(showHidePictureBox);
            // 
            // topPanel
            // 
            topPanel.Dock = DockStyle.Top;
            topPanel.Name = "topPanel";
            topPanel.Height = 50;
            topPanel.Controls.Add(keyPanel);
            // 
            // textWithCodePanel
            // 
            textWithCodePanel.Dock = DockStyle.Bottom;
            textWithCodePanel.Name = "textWithCodePanel";
            textWithCodePanel.Padding = new Padding(14, 0, 14, 16);
            textWithCodePanel.Height = 96;
            textWithCodePanel.Controls.Add(stepInstructionLabel);
            textWithCodePanel.Controls.Add(qrCodePictureBox);
            // 
            // keyLabel
            // 
            keyLabel.Name = "keyLabel";
            keyLabel.MaximumSize = new Size(270, 0);
            keyLabel.MinimumSize = new Size(0, 23);
            keyLabel.Location = new Point(14, 0);
            keyLabel.TextAlign = ContentAlignment.MiddleLeft;

            // 
            // stepCopyInstructionLabel
            // 
            stepInstructionLabel.Name = "stepCopyInstructionLabel";
            stepInstructionLabel.Dock = DockStyle.Fill;
            stepInstructionLabel.Text = "Open the Google Authenticator app and look for an option to \"Add account\" or \"Manual entry.\" Paste the provided secret key into the designated field  or scan QR code";
            stepInstructionLabel.TextAlign = ContentAlignment.TopLeft;
            // 
            // copyPictureBox
            // 
            copyPictureBox.Name = "copyPictureBox";
            copyPictureBox.Size = new Size(14, 14);
            copyPictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            copyPictureBox.TabStop = false;
            copyPictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.copyPictureBox.MouseEnter += new System.EventHandler(this.copyPictureBox_MouseEnter);
            this.copyPictureBox.MouseLeave += new System.EventHandler(this.copyPictureBox_MouseLeave);
            this.copyPictureBox.Click += new System.EventHandler(this.copyPictureBox_Click);
            // 
            // showHidePassPictureBox
            // 
            showHidePictureBox.Name = "showHidePassPictureBox";
            showHidePictureBox.Size = new Size(16, 15);
            showHidePictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            showHidePictureBox.TabStop = false;
            showHidePictureBox.Cursor = System.Windows.Forms.Cursors.Hand;
            this.showHidePictureBox.MouseEnter += new System.EventHandler(this.showHidePassPictureBox_MouseEnter);
            this.showHidePictureBox.MouseLeave += new System.EventHandler(this.showHidePassPictureBox_MouseLeave);
            this.showHidePictureBox.Click += new System.EventHandler(this.showHidePassPictureBox_Click);
            // 
            // qrCodePictureBox
            // 
            qrCodePictureBox.Name = "qrCodePictureBox";
            qrCodePictureBox.Dock = DockStyle.Right;
            qrCodePictureBox.SizeMode = PictureBoxSizeMode.CenterImage;
            qrCodePictureBox.Size = new Size(80, 80);
            qrCodePictureBox.TabStop = false;
            // 
            // StepCopyControl
            // 
            this.components = new Container();
            this.Dock = DockStyle.Fill;
            this.Name = "StepCopyControl";
            this.Controls.Add(topPanel);
            this.Controls.Add(textWithCodePanel);
        }
        #endregion Internal

        /// <summary>
        /// False by default, so the key starts masked.
        /// </summary>
        private bool passwordVisible;
        private string secretKey;
        private string showPasswordOffTooltip;
        private string showPasswordOnTooltip;
        private Image showPasswordOnDefault;
        private Image showPasswordOnHovered;
        private Image showPasswordOffDefault;
        private Image showPasswordOffHovered;
        private Image copyIconDefault;
        private Image copyIconHover;
        /// <summary>
        /// True while the pointer is over the eye icon; only show_hide_pass reads it.
        /// </summary>
        private bool showHideHovered;

        /// <summary>
        /// Контейнер для всех компонентов.
        /// </summary>
        private Container components;

        private AdvancedPanel topPanel;
        private AdvancedPanel keyPanel;
        private AdvancedPanel textWithCodePanel;
        private AdvancedLabel keyLabel;
        private AdvancedLabel stepInstructionLabel;
        private PictureBox copyPictureBox;
        private PictureBox showHidePictureBox;
        private PictureBox qrCodePictureBox;
    }
}
