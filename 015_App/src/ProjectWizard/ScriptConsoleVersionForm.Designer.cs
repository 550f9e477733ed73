#pragma warning disable 109
namespace ProjectWizard
{
    [global::Controls2.ScreenNameAttribute("ScriptConsoleVersion")]
    internal partial class ScriptConsoleVersionForm : global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedForm, global::Resources.IThemeable, global::Charting.ILocalizable
    {
        private void InitializeComponent()
        {
            this.cancelButton = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.okButton = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.fileNameTextBox = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTextBox();
            this.browseButton = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.outputPathLabel = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            ((global::System.ComponentModel.ISupportInitialize)(this.cancelButton)).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.okButton)).BeginInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.browseButton)).BeginInit();
            this.SuspendLayout();
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleRole = global::System.Windows.Forms.AccessibleRole.PushButton;
            this.cancelButton.Checked = false;
            this.cancelButton.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.cancelButton.DialogResult = global::System.Windows.Forms.DialogResult.None;
            this.cancelButton.Image = null;
            this.cancelButton.ImageAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
            this.cancelButton.LinkArea = new global::System.Windows.Forms.LinkArea(0, 0);
            this.cancelButton.Location = new global::System.Drawing.Point(122, 83);
            this.cancelButton.MinimumDropDownSize = new global::System.Drawing.Size(0, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new global::System.Drawing.Size(98, 25);
            this.cancelButton.TabIndex = 95;
            this.cancelButton.Style = global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Tooltip = null;
            this.cancelButton.Click += new global::System.EventHandler(CancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.AccessibleRole = global::System.Windows.Forms.AccessibleRole.PushButton;
            this.okButton.Checked = false;
            this.okButton.Cursor = global::System.Windows.Forms.Cursors.Default;
            this.okButton.DialogResult = global::System.Windows.Forms.DialogResult.None;
            this.okButton.Image = null;
            this.okButton.ImageAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
            this.okButton.LinkArea = new global::System.Windows.Forms.LinkArea(0, 0);
            this.okButton.Location = new global::System.Drawing.Point(20, 83);
            this.okButton.MinimumDropDownSize = new global::System.Drawing.Size(0, 0);
            this.okButton.Name = "okButton";
            this.okButton.Size = new global::System.Drawing.Size(98, 25);
            this.okButton.TabIndex = 94;
            this.okButton.Style = global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Blue;
            this.okButton.Text = "Create";
            this.okButton.Tooltip = null;
            this.okButton.Click += new global::System.EventHandler(OkButton_Click);
            // 
            // fileNameTextBox
            // 
            this.fileNameTextBox.AutoCompleteMode = global::System.Windows.Forms.AutoCompleteMode.None;
            this.fileNameTextBox.AutoCompleteSource = global::System.Windows.Forms.AutoCompleteSource.None;
            this.fileNameTextBox.BackColor = global::System.Drawing.Color.Transparent;
            this.fileNameTextBox.Font = new global::System.Drawing.Font("Tahoma", 11.25F, global::System.Drawing.FontStyle.Regular, global::System.Drawing.GraphicsUnit.Pixel);
            this.fileNameTextBox.ForceHideScrollbar = false;
            this.fileNameTextBox.Location = new global::System.Drawing.Point(20, 35);
            this.fileNameTextBox.MaxLength = 32767;
            this.fileNameTextBox.Multiline = false;
            this.fileNameTextBox.Name = "fileNameTextBox";
            this.fileNameTextBox.PasswordChar = '\x0';
            this.fileNameTextBox.ReadOnly = false;
            this.fileNameTextBox.ScrollBars = global::System.Windows.Forms.ScrollBars.Vertical;
            this.fileNameTextBox.SelectionLength = 0;
            this.fileNameTextBox.SelectionStart = 0;
            this.fileNameTextBox.Size = new global::System.Drawing.Size(151, 20);
            this.fileNameTextBox.TabIndex = 106;
            this.fileNameTextBox.WatermarkText = "";
            this.fileNameTextBox.WordWrap = true;
            // 
            // buttonBrowse
            // 
            this.browseButton.AccessibleRole = global::System.Windows.Forms.AccessibleRole.PushButton;
            this.browseButton.Checked = false;
            this.browseButton.DialogResult = global::System.Windows.Forms.DialogResult.None;
            this.browseButton.ForeColor = global::System.Drawing.SystemColors.ControlText;
            this.browseButton.Image = null;
            this.browseButton.ImageAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
            this.browseButton.Location = new global::System.Drawing.Point(175, 35);
            this.browseButton.MinimumDropDownSize = new global::System.Drawing.Size(0, 0);
            this.browseButton.Name = "buttonBrowse";
            this.browseButton.Size = new global::System.Drawing.Size(45, 20);
            this.browseButton.TabIndex = 93;
            this.browseButton.Style = global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.ToolBar;
            this.browseButton.Tooltip = null;
            this.browseButton.Click += new global::System.EventHandler(BrowseButton_Click);
            // 
            // advancedLabel1
            // 
            this.outputPathLabel.AutoSize = true;
            this.outputPathLabel.CustomBackColor = global::System.Drawing.Color.Empty;
            this.outputPathLabel.CustomForeColor = global::System.Drawing.Color.Empty;
            this.outputPathLabel.CustomShadowColor = global::System.Drawing.Color.Empty;
            this.outputPathLabel.Location = new global::System.Drawing.Point(18, 18);
            this.outputPathLabel.Name = "advancedLabel1";
            this.outputPathLabel.Size = new global::System.Drawing.Size(79, 14);
            this.outputPathLabel.TabIndex = 105;
            this.outputPathLabel.Text = "advancedLabel1";
            this.outputPathLabel.TextAlign = global::System.Drawing.ContentAlignment.MiddleLeft;
            this.outputPathLabel.TextAlignment = global::System.Drawing.StringAlignment.Near;
            this.outputPathLabel.TextLineAlignment = global::System.Drawing.StringAlignment.Center;
            // 
            // ScriptConsoleVersion
            // 
            this.ClientSize = new global::System.Drawing.Size(247, 138);
            this.Controls.Add(this.outputPathLabel);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.okButton);
            this.Controls.Add(this.fileNameTextBox);
            this.Controls.Add(this.browseButton);
            this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Name = "ScriptConsoleVersion";
            ((global::System.ComponentModel.ISupportInitialize)(this.cancelButton)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.okButton)).EndInit();
            ((global::System.ComponentModel.ISupportInitialize)(this.browseButton)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
#pragma warning restore 109
