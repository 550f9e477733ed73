/*
 * Modal dialog that asks for the name and optional description of a new portfolio model. The
 * create button stays disabled, showing a localized message, while the name box is empty. Clicking
 * the button sets DialogResult to OK, and ShowModal then returns the two texts.
 */
using System;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Forms2;

namespace PortfolioModelDialogs
{
    
    /// <summary>
    /// Class that creates the dialog for creating a new portfolio model. 
    /// </summary>
    internal partial class CreatePortfolioModelForm : AdvancedForm
    {
        #region Definitions and declarations
        /// <summary>
        /// Localized reason shown on the disabled create button. It is set in InitializeResources.
        /// </summary>
        string _nameNotAllowedMessage;
        private AdvancedLabel lblDescription;
        private AdvancedButton btnCreateNew;
        private AdvancedTextBox tbName;
        private AdvancedLabel lblName;
        private AdvancedTextBox tbDescription;
        private AdvancedControls.AdvancedPanel infoPanel;

        public string GetName()
        {
            return tbName.Text;
        }

        public string GetDescription()
        {
            return tbDescription.Text;
        }
        #endregion

        /// <summary>
        /// Sets up the basic layout.
        /// </summary>
        public CreatePortfolioModelForm()
        {
            // The controls must exist before their texts and the message are loaded. The first
            // OnTextChanged call then sees an empty name and disables the button with that
            // message.
            InitializeComponent();
            InitializeResources();
            OnTextChanged(null, null);
            

            StartPosition = FormStartPosition.CenterParent;
            tbDescription.Bounds = new System.Drawing.Rectangle(99, 52, 198, 69);
            tbDescription.ForceHideScrollbar = true;
            tbDescription.ThemeChanged();
            
        }

        /// <summary>
        /// Shows the dialog and returns the entered name and description, or nulls when cancelled. 
        /// The description is optional. 
        /// </summary>
        public static (string, string) ShowModal(IWin32Window owner)
        {
            // The name and description are read inside the using block, before the form is
            // disposed.
            using (var form = new CreatePortfolioModelForm())
            {
                // Any result other than OK, such as closing the window, returns (null, null).
                if (form.ShowDialog(owner) != DialogResult.OK)
                    return (null, null);

                return (form.GetName(), form.GetDescription());
            }
        }

        #region UI creation

        private void InitializeComponent()
        {
            lblName = new AdvancedLabel();
            lblDescription = new AdvancedLabel();
            tbName = new AdvancedTextBox();
            tbName.TextChanged += new System.EventHandler(this.OnTextChanged);
            tbDescription = new AdvancedTextBox();
            btnCreateNew = new AdvancedButton();
            this.infoPanel = new AdvancedControls.AdvancedPanel();
            ((System.ComponentModel.ISupportInitialize)(this.btnCreateNew)).BeginInit();
            this.infoPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // lblName
            // 
            this.lblName.AutoSize = true;
            this.lblName.CustomBackColor = System.Drawing.Color.Empty;
            this.lblName.CustomForeColor = System.Drawing.Color.Empty;
            this.lblName.CustomShadowColor = System.Drawing.Color.Empty;
            this.lblName.Location = new System.Drawing.Point(11, 22);
            this.lblName.Name = "lblName";
            this.lblName.ShowToolTip = false;
            this.lblName.Size = new System.Drawing.Size(11, 22);
            this.lblName.TabIndex = 0;
            this.lblName.Text = "Name";
            this.lblName.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblName.TextAlignment = System.Drawing.StringAlignment.Near;
            this.lblName.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // lblDescription
            // 
            this.lblDescription.AutoSize = true;
            this.lblDescription.CustomBackColor = System.Drawing.Color.Empty;
            this.lblDescription.CustomForeColor = System.Drawing.Color.Empty;
            this.lblDescription.CustomShadowColor = System.Drawing.Color.Empty;
            this.lblDescription.Location = new System.Drawing.Point(11, 59);
            this.lblDescription.Name = "lblDescription";
            this.lblDescription.ShowToolTip = false;
            this.lblDescription.Size = new System.Drawing.Size(78, 18);
            this.lblDescription.TabIndex = 0;
            this.lblDescription.Text = "Description";
            this.lblDescription.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblDescription.TextAlignment = System.Drawing.StringAlignment.Near;
            this.lblDescription.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // tbName
            // 
            this.tbName.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
            this.tbName.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
            this.tbName.BackColor = System.Drawing.Color.Transparent;
            this.tbName.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
            this.tbName.Font = new System.Drawing.Font("Trebuchet MS", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.tbName.ForceHideScrollbar = false;
            this.tbName.Location = new System.Drawing.Point(99, 22);
            this.tbName.MaxLength = 32767;
            this.tbName.Multiline = false;
            this.tbName.Name = "tbName";
            this.tbName.PasswordChar = '\0';
            this.tbName.ReadOnly = false;
            this.tbName.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbName.SelectionLength = 0;
            this.tbName.SelectionStart = 0;
            this.tbName.Size = new System.Drawing.Size(198, 23);
            this.tbName.TabIndex = 1;
            this.tbName.WatermarkText = "";
            this.tbName.WordWrap = true;
            // 
            // tbDescription
            // 
            this.tbDescription.AutoCompleteMode = System.Windows.Forms.AutoCompleteMode.None;
            this.tbDescription.AutoCompleteSource = System.Windows.Forms.AutoCompleteSource.None;
            this.tbDescription.BackColor = System.Drawing.Color.Transparent;
            this.tbDescription.CharacterCasing = System.Windows.Forms.CharacterCasing.Normal;
            this.tbDescription.Font = new System.Drawing.Font("Trebuchet MS", 12f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Pixel);
            this.tbDescription.ForceHideScrollbar = false;
            this.tbDescription.Location = new System.Drawing.Point(99, 52);
            this.tbDescription.MaxLength = 32767;
            this.tbDescription.Multiline = true;
            this.tbDescription.Name = "tbDescription";
            this.tbDescription.PasswordChar = '\0';
            this.tbDescription.ReadOnly = false;
            this.tbDescription.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.tbDescription.SelectionLength = 0;
            this.tbDescription.SelectionStart = 0;
            this.tbDescription.Size = new System.Drawing.Size(198, 69);
            this.tbDescription.TabIndex = 2;
            this.tbDescription.WatermarkText = "";
            this.tbDescription.WordWrap = true;
            // 
            // btnCreateNew
            // 
            this.btnCreateNew.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.StrongRounded;
            this.btnCreateNew.TabIndex = 3;
            this.btnCreateNew.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.PrimaryFlat;
            this.btnCreateNew.Location = new System.Drawing.Point(4, 145);
            this.btnCreateNew.Width = 310;
            this.btnCreateNew.Height = 24;
            this.btnCreateNew.Click += new System.EventHandler(this.ResaultButtonOnClick);
            // 
            // infoPanel
            // 
            this.infoPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.infoPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.infoPanel.Name = "infoPanel";
            this.infoPanel.Padding = new System.Windows.Forms.Padding(0, 0, 0, 0);
            this.infoPanel.Size = new System.Drawing.Size(322 - 0 - 0, 137 - 0 - 0);
            this.infoPanel.BackColor = ThemeManager.GetInstance().ActiveTheme.Colors.ClosePosition_Info_BackgroundColor;
            // 
            // CreateNewPortfolioModelDialog
            // 
            this.ClientSize = new System.Drawing.Size(322, 204);
            this.infoPanel.Controls.Add(this.lblName);
            this.infoPanel.Controls.Add(this.lblDescription);
            this.infoPanel.Controls.Add(this.tbName);
            this.infoPanel.Controls.Add(this.tbDescription);
            this.Controls.Add(this.infoPanel);
            this.Controls.Add(this.btnCreateNew);
            this.Name = "CreateNewPortfolioModelScreen";
            ((System.ComponentModel.ISupportInitialize)(this.btnCreateNew)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        /// <summary>
        /// Whitespace alone counts as a name, since only null or empty text disables the button.
        /// </summary>
        private void OnTextChanged(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(tbName.Text))
            {
                btnCreateNew.SetEnabilityByIsAllowed(true, null);
                ToolTipService.Instance().RemoveToolTip(btnCreateNew);
            }
            else
            {
                btnCreateNew.SetEnabilityByIsAllowed(false, _nameNotAllowedMessage);
            }
        }
        private void ResaultButtonOnClick(object sender, EventArgs e)
        {
            // Setting DialogResult on a modal form closes it and ends ShowDialog with OK.
            DialogResult = DialogResult.OK;
        }

        /// <summary>
        /// Method that loads the correct resources. 
        /// </summary>
        private void InitializeResources()
        {
            Text = Charting.Localization2.Translate("screen.PortfolioManagement.CreateNewModel.Header");
            lblName.Text = Charting.Localization2.Translate("screen.PortfolioManagement.CreateNewModel.Name");
            lblDescription.Text = Charting.Localization2.Translate("screen.PortfolioManagement.CreateNewModel.Description");
            btnCreateNew.Text = Charting.Localization2.Translate("screen.PortfolioManagement.CreateNewModel.Create");
            // The label and button texts set in InitializeComponent are replaced by these
            // translations.
            _nameNotAllowedMessage = Charting.Localization2.Translate("screen.PortfolioManagement.NameNotAllowedResponse");
        }
        #endregion
    }
}
