/*
 * Input control for a theme name and a target folder, with a browse button, OK and Cancel. The
 * owning form learns of OK through OkClicked and reads ThemeName and ThemePath from the text boxes
 * at that moment. The constructor makes sure the default exported-themes folder exists and puts it
 * in the path box. Browse then starts from the typed path if that folder exists, or from the
 * default otherwise.
 */
namespace Screens
{
    using System;
    using System.Drawing;
    using System.IO;
    using System.Windows.Forms;
    using com.TalnoNor.Trading.controls.AdvancedStyle;

    public class ThemeExportImportControl : UserControl, Resources.IThemeable
    {
        private System.ComponentModel.IContainer components;
        private AdvancedTextBox m_textBoxThemeName;
        private AdvancedTextBox m_textBoxThemePath;
        private AdvancedButton m_butFolderDialog;
        private AdvancedButton m_okButton;
        private AdvancedButton m_cancelButton;

        /// <summary>
        /// Handlers are attached straight to the OK button's Click, so the sender they receive is
        /// the button, not this control.
        /// </summary>
        public event EventHandler OkClicked
        {
            add
            {
                this.m_okButton.Click += value;
            }
            remove
            {
                this.m_okButton.Click -= value;
            }
        }

        public string ThemeName
        {
            get
            {
                return this.m_textBoxThemeName.Text;
            }
        }

        public string ThemePath
        {
            get
            {
                return this.m_textBoxThemePath.Text;
            }
        }

        /// <summary>
        /// Only the browse button's image depends on the theme.
        /// </summary>
        public void ThemeChanged()
        {
            this.m_butFolderDialog.Image = AppContext2.Instance.ThemeColors.GetBitmap("j_velnonix.16x16_icon_browse.png", false);
        }

        public ThemeExportImportControl()
        {
            this.InitializeComponent();
            // CreateDirectory does nothing when the folder already exists. Doing it here means the
            // prefilled path exists when the form later checks it.
            Directory.CreateDirectory(Resources.ProjectPaths.ExportedThemesFolder);
            this.m_textBoxThemePath.Text = Resources.ProjectPaths.ExportedThemesFolder;
        }

        private void m_butFolderDialog_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog dialog = new FolderBrowserDialog();
            dialog.RootFolder = Environment.SpecialFolder.Desktop;
            // A typed path that is not an existing folder falls back to the default folder.
            dialog.SelectedPath = Directory.Exists(this.m_textBoxThemePath.Text)

                                ? this.m_textBoxThemePath.Text
                                : Resources.ProjectPaths.ExportedThemesFolder;

        // On Cancel the typed path is left unchanged.
        if (dialog.ShowDialog() == DialogResult.OK)
            {
                this.m_textBoxThemePath.Text = dialog.SelectedPath;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.m_textBoxThemeName = new AdvancedTextBox();
            this.m_textBoxThemePath = new AdvancedTextBox();
            this.m_butFolderDialog = new AdvancedButton();
            this.m_okButton = new AdvancedButton();
            this.m_cancelButton = new AdvancedButton();
            ((System.ComponentModel.ISupportInitialize)(this.m_butFolderDialog)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_okButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cancelButton)).BeginInit();
            this.SuspendLayout();
            // 
            // m_textBoxThemeName
            // 
            this.m_textBoxThemeName.AutoCompleteMode = AutoCompleteMode.None;
            this.m_textBoxThemeName.AutoCompleteSource = AutoCompleteSource.None;
            this.m_textBoxThemeName.BackColor = Color.Transparent;
            this.m_textBoxThemeName.CharacterCasing = CharacterCasing.Normal;
            this.m_textBoxThemeName.Font = new Font("Trebuchet MS", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.m_textBoxThemeName.ForceHideScrollbar = false;
            this.m_textBoxThemeName.Location = new Point(3, 34);
            this.m_textBoxThemeName.MaxLength = 32767;
            this.m_textBoxThemeName.Multiline = false;
            this.m_textBoxThemeName.Name = "tbThemeName";
            this.m_textBoxThemeName.PasswordChar = '\0';
            this.m_textBoxThemeName.ReadOnly = false;
            this.m_textBoxThemeName.ScrollBars = ScrollBars.Vertical;
            this.m_textBoxThemeName.SelectionLength = 0;
            this.m_textBoxThemeName.SelectionStart = 0;
            this.m_textBoxThemeName.Size = new Size(175, 25);
            this.m_textBoxThemeName.TabIndex = 0;
            this.m_textBoxThemeName.WordWrap = true;
            this.m_textBoxThemeName.WatermarkText = "Enter theme name";
            // 
            // m_textBoxThemePath
            // 
            this.m_textBoxThemePath.AutoCompleteMode = AutoCompleteMode.None;
            this.m_textBoxThemePath.AutoCompleteSource = AutoCompleteSource.None;
            this.m_textBoxThemePath.BackColor = Color.Transparent;
            this.m_textBoxThemePath.CharacterCasing = CharacterCasing.Normal;
            this.m_textBoxThemePath.Font = new Font("Trebuchet MS", 12F, FontStyle.Bold, GraphicsUnit.Pixel);
            this.m_textBoxThemePath.ForceHideScrollbar = false;
            this.m_textBoxThemePath.Location = new Point(4, 3);
            this.m_textBoxThemePath.MaxLength = 32767;
            this.m_textBoxThemePath.Multiline = false;
            this.m_textBoxThemePath.Name = "tbThemePath";
            this.m_textBoxThemePath.PasswordChar = '\0';
            this.m_textBoxThemePath.ReadOnly = false;
            this.m_textBoxThemePath.ScrollBars = ScrollBars.Vertical;
            this.m_textBoxThemePath.SelectionLength = 0;
            this.m_textBoxThemePath.SelectionStart = 0;
            this.m_textBoxThemePath.Size = new Size(174, 25);
            this.m_textBoxThemePath.TabIndex = 1;
            this.m_textBoxThemePath.WordWrap = true;
            this.m_textBoxThemePath.WatermarkText = "Enter theme path";
            // 
            // m_butFolderDialog
            // 
            this.m_butFolderDialog.AccessibleRole = AccessibleRole.PushButton;
            this.m_butFolderDialog.Style = AdvancedButtonStyle.Standard;
            this.m_butFolderDialog.BackgroundImageLayout = ImageLayout.Center;
            this.m_butFolderDialog.Checked = false;
            this.m_butFolderDialog.Cursor = Cursors.Default;
            this.m_butFolderDialog.DialogResult = DialogResult.None;
            this.m_butFolderDialog.Group = null;
            this.m_butFolderDialog.Image = null;
            this.m_butFolderDialog.ImageAlign = ContentAlignment.MiddleLeft;
            this.m_butFolderDialog.ImageCheked = null;
            this.m_butFolderDialog.IsTradingButton = false;
            this.m_butFolderDialog.Location = new Point(184, 3);
            this.m_butFolderDialog.MinimumDropDownSize = new Size(0, 0);
            this.m_butFolderDialog.Name = "butFolderDialog";
            this.m_butFolderDialog.NotAllowedReasonMainButtons = null;
            this.m_butFolderDialog.Size = new Size(48, 25);
            this.m_butFolderDialog.TabIndex = 10;
            this.m_butFolderDialog.ToolStripItemGroupIndex = -1;
            this.m_butFolderDialog.ToolStripItemText = "";
            this.m_butFolderDialog.Tooltip = null;
            this.m_butFolderDialog.TooltipDirection = AdvancedControls.TooltipPlacement.None;
            this.m_butFolderDialog.Click += this.m_butFolderDialog_Click;
            // 
            // m_okButton
            // 
            this.m_okButton.AccessibleRole = AccessibleRole.PushButton;
            this.m_okButton.Style = AdvancedButtonStyle.Blue;
            this.m_okButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
            this.m_okButton.BackColor = Color.Transparent;
            this.m_okButton.Checked = false;
            this.m_okButton.Cursor = Cursors.Default;
            this.m_okButton.DialogResult = DialogResult.None;
            this.m_okButton.Group = null;
            this.m_okButton.Image = null;
            this.m_okButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.m_okButton.ImageCheked = null;
            this.m_okButton.IsTradingButton = false;
            this.m_okButton.LinkArea = new LinkArea(0, 0);
            this.m_okButton.Location = new Point(3, 112);
            this.m_okButton.MinimumDropDownSize = new Size(0, 0);
            this.m_okButton.Name = "butOK";
            this.m_okButton.NotAllowedReasonMainButtons = null;
            this.m_okButton.Size = new Size(98, 25);
            this.m_okButton.TabIndex = 11;
            this.m_okButton.Text = "OK";
            this.m_okButton.ToolStripItemGroupIndex = -1;
            this.m_okButton.ToolStripItemText = "OK";
            this.m_okButton.Tooltip = null;
            this.m_okButton.TooltipDirection = AdvancedControls.TooltipPlacement.None;
            // 
            // m_cancelButton
            // 
            this.m_cancelButton.AccessibleRole = AccessibleRole.PushButton;
            this.m_cancelButton.Style = AdvancedButtonStyle.Standard;
            this.m_cancelButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.m_cancelButton.BackColor = Color.Transparent;
            this.m_cancelButton.Checked = false;
            this.m_cancelButton.Cursor = Cursors.Default;
            this.m_cancelButton.DialogResult = DialogResult.Cancel;
            this.m_cancelButton.Group = null;
            this.m_cancelButton.Image = null;
            this.m_cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
            this.m_cancelButton.ImageCheked = null;
            this.m_cancelButton.IsTradingButton = false;
            this.m_cancelButton.LinkArea = new LinkArea(0, 0);
            this.m_cancelButton.Location = new Point(134, 112);
            this.m_cancelButton.MinimumDropDownSize = new Size(0, 0);
            this.m_cancelButton.Name = "butCancel";
            this.m_cancelButton.NotAllowedReasonMainButtons = null;
            this.m_cancelButton.Size = new Size(98, 25);
            this.m_cancelButton.TabIndex = 12;
            this.m_cancelButton.Text = "cancel";
            this.m_cancelButton.ToolStripItemGroupIndex = -1;
            this.m_cancelButton.ToolStripItemText = "cancel";
            this.m_cancelButton.Tooltip = null;
            this.m_cancelButton.TooltipDirection = AdvancedControls.TooltipPlacement.None;
            // 
            // ExportImportThemeCtrl
            // 
            this.AutoScaleDimensions = new SizeF(8F, 16F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.m_okButton);
            this.Controls.Add(this.m_cancelButton);
            this.Controls.Add(this.m_butFolderDialog);
            this.Controls.Add(this.m_textBoxThemePath);
            this.Controls.Add(this.m_textBoxThemeName);
            this.Name = "ExportImportThemeCtrl";
            this.Size = new Size(235, 137);
            ((System.ComponentModel.ISupportInitialize)(this.m_butFolderDialog)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_okButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.m_cancelButton)).EndInit();
            this.ResumeLayout(false);
        }
    }
}
