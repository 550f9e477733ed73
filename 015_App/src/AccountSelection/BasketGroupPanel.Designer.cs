namespace AccountSelection
{
    using Controls2;
    using OrderEntry2;
    using com.TalnoNor.Trading.controls.AdvancedStyle;

    partial class BasketGroupPanel
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BasketGroupPanel));
            this.progressBarX1 = new Controls2.ThemedProgressBar();
            this.placeAllOrdersButton = new AdvancedButton { IsTradingButton = true };
            this.statusLabel = new AdvancedLabel();
            this.cbRecalcArg = new AdvancedComboBox();
            this.recalcButton = new AdvancedButton();
            this.panelMain = new System.Windows.Forms.Panel();
            this.errorPanel = new System.Windows.Forms.Panel();
            this.viewNextButton = new AdvancedButton();
            this.errorLabel = new AdvancedLabel();
            this.pictureBox1 = new AdvancedPictureBox();
            this.nominalNumeric = new NumericComboCtrl();
            ((System.ComponentModel.ISupportInitialize)(this.placeAllOrdersButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.recalcButton)).BeginInit();
            this.panelMain.SuspendLayout();
            this.errorPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.viewNextButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
            this.SuspendLayout();
            // 
            // progressBarX1
            // 
            this.progressBarX1.Location = new System.Drawing.Point(515, 6);
            this.progressBarX1.Maximum = 100;
            this.progressBarX1.MaximumSize = new System.Drawing.Size(0, 15);
            this.progressBarX1.Minimum = 0;
            this.progressBarX1.MinimumSize = new System.Drawing.Size(0, 15);
            this.progressBarX1.Name = "progressBarX1";
            this.progressBarX1.Size = new System.Drawing.Size(266, 15);
            this.progressBarX1.Step = 1;
            this.progressBarX1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.progressBarX1.ShowText = false;
            this.progressBarX1.TabIndex = 49;
            this.progressBarX1.Animated = false;
            this.progressBarX1.Value = 45;
            this.progressBarX1.Visible = false;
            // 
            // placeAllOrdersButton
            // 
            this.placeAllOrdersButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.placeAllOrdersButton.Checked = false;
            this.placeAllOrdersButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.placeAllOrdersButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.placeAllOrdersButton.Image = null;
            this.placeAllOrdersButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.placeAllOrdersButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.placeAllOrdersButton.Location = new System.Drawing.Point(311, 5);
            this.placeAllOrdersButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.placeAllOrdersButton.Name = "placeAllOrdersButton";
            this.placeAllOrdersButton.Size = new System.Drawing.Size(200, 25);
            this.placeAllOrdersButton.TabIndex = 48;
            this.placeAllOrdersButton.Style = AdvancedButtonStyle.Blue;
            this.placeAllOrdersButton.Text = "Place All Orders";
            this.placeAllOrdersButton.Tooltip = null;
            this.placeAllOrdersButton.TooltipSubButton = null;
            this.placeAllOrdersButton.Click += new System.EventHandler(this.placeAllOrdersButton_Click);
            // 
            // statusLabel
            // 
            this.statusLabel.AutoSize = true;
            this.statusLabel.BackColor = System.Drawing.Color.WhiteSmoke;
            this.statusLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.statusLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.statusLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.statusLabel.Image = (System.Drawing.Image)LoadDesignerResource(resources, "statusLabel.Image");
            this.statusLabel.Location = new System.Drawing.Point(514, 2);
            this.statusLabel.MinimumSize = new System.Drawing.Size(30, 25);
            this.statusLabel.Name = "statusLabel";
            this.statusLabel.ShowToolTip = false;
            this.statusLabel.Size = new System.Drawing.Size(272, 25);
            this.statusLabel.TabIndex = 50;
            this.statusLabel.Text = "<b>Operation finished.</b> 17 orders placed succefully.";
            this.statusLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.statusLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.statusLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            this.statusLabel.Visible = false;
            // 
            // cbRecalcArg
            // 
            this.cbRecalcArg.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.cbRecalcArg.DroppedDown = false;
            this.cbRecalcArg.Location = new System.Drawing.Point(103, 5);
            this.cbRecalcArg.MaxDisplayedItems = 10;
            this.cbRecalcArg.MaxDropDownWidth = 400;
            this.cbRecalcArg.MinDropDownWidth = 20;
            this.cbRecalcArg.Name = "cbRecalcArg";
            this.cbRecalcArg.SelectedIndex = -1;
            this.cbRecalcArg.SelectedItem = null;
            this.cbRecalcArg.Size = new System.Drawing.Size(105, 21);
            this.cbRecalcArg.TabIndex = 52;
            this.cbRecalcArg.SelectedIndexChanged += new System.EventHandler(this.cbRecalcArg_SelectedIndexChanged);
            // 
            // recalcButton
            // 
            this.recalcButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.recalcButton.Checked = false;
            this.recalcButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.recalcButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.recalcButton.Image = null;
            this.recalcButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.recalcButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.recalcButton.Location = new System.Drawing.Point(213, 5);
            this.recalcButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.recalcButton.Name = "recalcButton";
            this.recalcButton.Size = new System.Drawing.Size(93, 25);
            this.recalcButton.TabIndex = 48;
            this.recalcButton.Style = AdvancedButtonStyle.Standard;
            this.recalcButton.Text = "Recalculate";
            this.recalcButton.Tooltip = null;
            this.recalcButton.TooltipSubButton = null;
            this.recalcButton.Click += new System.EventHandler(this.recalcButton_Click_1);
            // 
            // panelMain
            // 
            this.panelMain.Controls.Add(this.progressBarX1);
            this.panelMain.Controls.Add(this.cbRecalcArg);
            this.panelMain.Controls.Add(this.statusLabel);
            this.panelMain.Controls.Add(this.nominalNumeric);
            this.panelMain.Controls.Add(this.placeAllOrdersButton);
            this.panelMain.Controls.Add(this.recalcButton);
            this.panelMain.Dock = System.Windows.Forms.DockStyle.Top;
            this.panelMain.Location = new System.Drawing.Point(0, 30);
            this.panelMain.Name = "panelMain";
            this.panelMain.Size = new System.Drawing.Size(800, 30);
            this.panelMain.TabIndex = 53;
            // 
            // errorPanel
            // 
            this.errorPanel.Controls.Add(this.viewNextButton);
            this.errorPanel.Controls.Add(this.errorLabel);
            this.errorPanel.Controls.Add(this.pictureBox1);
            this.errorPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.errorPanel.Location = new System.Drawing.Point(0, 0);
            this.errorPanel.Name = "errorPanel";
            this.errorPanel.Size = new System.Drawing.Size(800, 30);
            this.errorPanel.TabIndex = 54;
            // 
            // viewNextButton
            // 
            this.viewNextButton.Checked = false;
            this.viewNextButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.viewNextButton.Image = null;
            this.viewNextButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.viewNextButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.viewNextButton.Location = new System.Drawing.Point(456, 6);
            this.viewNextButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.viewNextButton.Name = "viewNextButton";
            this.viewNextButton.Size = new System.Drawing.Size(47, 21);
            this.viewNextButton.TabIndex = 2;
            this.viewNextButton.Style = AdvancedButtonStyle.Standard;
            this.viewNextButton.Text = "View";
            this.viewNextButton.Tooltip = null;
            this.viewNextButton.TooltipSubButton = null;
            this.viewNextButton.Click += new System.EventHandler(this.viewNextButton_Click);
            // 
            // errorLabel
            // 
            this.errorLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.errorLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.errorLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.errorLabel.Location = new System.Drawing.Point(23, 4);
            this.errorLabel.Name = "errorLabel";
            this.errorLabel.ShowToolTip = false;
            this.errorLabel.Size = new System.Drawing.Size(424, 23);
            this.errorLabel.TabIndex = 1;
            this.errorLabel.Text = (string)LoadDesignerResource(resources, "errorLabel.Text");
            this.errorLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.errorLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.errorLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // pictureBox1
            // 
            this.pictureBox1.Location = new System.Drawing.Point(3, 8);
            this.pictureBox1.Name = "pictureBox1";
            this.pictureBox1.Size = new System.Drawing.Size(14, 14);
            this.pictureBox1.TabIndex = 0;
            this.pictureBox1.TabStop = false;
            // 
            // nominalNumeric
            // 
            this.nominalNumeric.AltIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            this.nominalNumeric.AccentColor = System.Drawing.Color.Empty;
            this.nominalNumeric.CtrlIncrement = new decimal(new int[] { 1, 0, 0, 0 });
            this.nominalNumeric.CustomForeColor = System.Drawing.Color.Empty;
            this.nominalNumeric.DecimalPlaces = 0;
            this.nominalNumeric.Increment = new decimal(new int[] { 1, 0, 0, 0 });
            this.nominalNumeric.Location = new System.Drawing.Point(0, 5);
            this.nominalNumeric.Margin = new System.Windows.Forms.Padding(0);
            this.nominalNumeric.RecentValueCount = 5;
            this.nominalNumeric.Maximum = new decimal(new int[] { 1000000000, 0, 0, 0 });
            this.nominalNumeric.Minimum = new decimal(new int[] { 0, 0, 0, 0 });
            this.nominalNumeric.Name = "totalAmountNumeric";
            this.nominalNumeric.RoundToValue = new decimal(new int[] { 1, 0, 0, 0 });
            this.nominalNumeric.Width = 98;
            this.nominalNumeric.TabIndex = 51;
            this.nominalNumeric.NumericValue = new decimal(new int[] { 0, 0, 0, 0 });
            this.nominalNumeric.ValueChanged += new System.EventHandler(this.nominalNumeric_ValueChanged);
            // 
            // BasketGroupPanel
            // 
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.panelMain);
            this.Controls.Add(this.errorPanel);
            this.Name = "BasketGroupPanel";
            this.Size = new System.Drawing.Size(800, 60);
            ((System.ComponentModel.ISupportInitialize)(this.placeAllOrdersButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.recalcButton)).EndInit();
            this.panelMain.ResumeLayout(false);
            this.panelMain.PerformLayout();
            this.errorPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.viewNextButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
            this.ResumeLayout(false);
        }

        private AdvancedButton placeAllOrdersButton;
        private Controls2.ThemedProgressBar progressBarX1;
        private AdvancedLabel statusLabel;
        private NumericComboCtrl nominalNumeric;
        private AdvancedComboBox cbRecalcArg;
        private AdvancedButton recalcButton;
        private System.Windows.Forms.Panel panelMain;
        private System.Windows.Forms.Panel errorPanel;
        private AdvancedButton viewNextButton;
        private AdvancedLabel errorLabel;
        private AdvancedPictureBox pictureBox1;
    }
}
