using com.TalnoNor.Trading.controls.AdvancedStyle;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace App.Charting {
	public partial class EditBarScreen : AdvancedForm {
		
		private IContainer components;

		private AdvancedButton okButton;

		private AdvancedButton cancelButton;

		private AdvancedNumeric maxNumeric;

		private AdvancedLabel sourceLabel;

		private AdvancedLabel openLabel;

		private AdvancedNumeric openNumeric;

		private AdvancedLabel lowLabel;

		private AdvancedNumeric closeNumeric;

		private AdvancedLabel closeLabel;

		private AdvancedNumeric minNumeric;

		private AdvancedComboBox sourceCombo;

		private AdvancedLabel highLabel;

		private AdvancedLabel infoLabel;

		private AdvancedLabel dateTimeLabel;

		/// <summary>
		/// Designer layout. The constructor afterwards replaces label texts, numeric ranges and the
		/// combo items, and in tick mode shifts the bottom controls up. Several Name values such as
		/// label1 and advancedLabel1 differ from the field names.
		/// </summary>
		private void InitializeComponent() {
			this.okButton = new AdvancedButton();
			this.cancelButton = new AdvancedButton();
			this.sourceLabel = new AdvancedLabel();
			this.openLabel = new AdvancedLabel();
			this.lowLabel = new AdvancedLabel();
			this.closeLabel = new AdvancedLabel();
			this.highLabel = new AdvancedLabel();
			this.maxNumeric = new AdvancedNumeric();
			this.openNumeric = new AdvancedNumeric();
			this.sourceCombo = new AdvancedComboBox();
			this.closeNumeric = new AdvancedNumeric();
			this.minNumeric = new AdvancedNumeric();
			this.separatorPanel = new AdvancedControls.AdvancedPanel();
			this.infoLabel = new AdvancedLabel();
			this.dateTimeLabel = new AdvancedLabel();
			((ISupportInitialize)(this.okButton)).BeginInit();
			((ISupportInitialize)(this.cancelButton)).BeginInit();
			((ISupportInitialize)(this.maxNumeric)).BeginInit();
			((ISupportInitialize)(this.openNumeric)).BeginInit();
			((ISupportInitialize)(this.closeNumeric)).BeginInit();
			((ISupportInitialize)(this.minNumeric)).BeginInit();
			this.SuspendLayout();
			this.okButton.AccessibleRole = AccessibleRole.PushButton;
			this.okButton.Checked = false;
			this.okButton.Cursor = Cursors.Default;
			this.okButton.DialogResult = DialogResult.None;
			this.okButton.Image = null;
			this.okButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.okButton.LinkArea = new LinkArea(0, 0);
			this.okButton.Location = new Point(20, 300);
			this.okButton.MinimumDropDownSize = new Size(0, 0);
			this.okButton.Name = "okButton";
			this.okButton.Size = new Size(98, 25);
			this.okButton.TabIndex = 1;
			this.okButton.Style = AdvancedButtonStyle.Blue;
			this.okButton.Text = "OK";
			this.okButton.Tooltip = null;
			this.okButton.TooltipSubButton = null;
			this.okButton.Click += this.okButton_Click;
			this.cancelButton.AccessibleRole = AccessibleRole.PushButton;
			this.cancelButton.Checked = false;
			this.cancelButton.Cursor = Cursors.Default;
			this.cancelButton.DialogResult = DialogResult.None;
			this.cancelButton.Image = null;
			this.cancelButton.ImageAlign = ContentAlignment.MiddleLeft;
			this.cancelButton.LinkArea = new LinkArea(0, 0);
			this.cancelButton.Location = new Point(122, 300);
			this.cancelButton.MinimumDropDownSize = new Size(0, 0);
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Size = new Size(98, 25);
			this.cancelButton.TabIndex = 2;
			this.cancelButton.Style = AdvancedButtonStyle.CancelButton;
			this.cancelButton.Text = "Cancel";
			this.cancelButton.Tooltip = null;
			this.cancelButton.TooltipSubButton = null;
			this.cancelButton.Click += this.cancelButton_Click;
			this.highLabel.AutoSize = true;
			this.highLabel.CustomBackColor = Color.Empty;
			this.highLabel.CustomForeColor = Color.Empty;
			this.highLabel.CustomShadowColor = Color.Empty;
			this.highLabel.Location = new Point(17, 90);
			this.highLabel.Name = "label1";
			this.highLabel.Size = new Size(37, 14);
			this.highLabel.TabIndex = 4;
			this.highLabel.Text = "High:";
			this.highLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.highLabel.TextAlignment = StringAlignment.Near;
			this.highLabel.TextLineAlignment = StringAlignment.Center;
			this.sourceLabel.AutoSize = true;
			this.sourceLabel.CustomBackColor = Color.Empty;
			this.sourceLabel.CustomForeColor = Color.Empty;
			this.sourceLabel.CustomShadowColor = Color.Empty;
			this.sourceLabel.Location = new Point(19, 241);
			this.sourceLabel.Name = "sourceLabel";
			this.sourceLabel.Size = new Size(89, 14);
			this.sourceLabel.TabIndex = 13;
			this.sourceLabel.Text = "Source for bar:";
			this.sourceLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.sourceLabel.TextAlignment = StringAlignment.Near;
			this.sourceLabel.TextLineAlignment = StringAlignment.Center;
			this.lowLabel.AutoSize = true;
			this.lowLabel.CustomBackColor = Color.Empty;
			this.lowLabel.CustomForeColor = Color.Empty;
			this.lowLabel.CustomShadowColor = Color.Empty;
			this.lowLabel.Location = new Point(17, 135);
			this.lowLabel.Name = "label4";
			this.lowLabel.Size = new Size(35, 14);
			this.lowLabel.TabIndex = 10;
			this.lowLabel.Text = "Low:";
			this.lowLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.lowLabel.TextAlignment = StringAlignment.Near;
			this.lowLabel.TextLineAlignment = StringAlignment.Center;
			this.closeLabel.AutoSize = true;
			this.closeLabel.CustomBackColor = Color.Empty;
			this.closeLabel.CustomForeColor = Color.Empty;
			this.closeLabel.CustomShadowColor = Color.Empty;
			this.closeLabel.Location = new Point(17, 180);
			this.closeLabel.Name = "labelAsk";
			this.closeLabel.Size = new Size(40, 14);
			this.closeLabel.TabIndex = 6;
			this.closeLabel.Text = "Close:";
			this.closeLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.closeLabel.TextAlignment = StringAlignment.Near;
			this.closeLabel.TextLineAlignment = StringAlignment.Center;
			this.openLabel.AutoSize = true;
			this.openLabel.CustomBackColor = Color.Empty;
			this.openLabel.CustomForeColor = Color.Empty;
			this.openLabel.CustomShadowColor = Color.Empty;
			this.openLabel.Location = new Point(17, 46);
			this.openLabel.Name = "labelBid";
			this.openLabel.Size = new Size(41, 14);
			this.openLabel.TabIndex = 8;
			this.openLabel.Text = "Open:";
			this.openLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.openLabel.TextAlignment = StringAlignment.Near;
			this.openLabel.TextLineAlignment = StringAlignment.Center;
			this.maxNumeric.AltInc = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.maxNumeric.CtrlInc = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.maxNumeric.CustomForeColor = Color.Empty;
			this.maxNumeric.Location = new Point(19, 106);
			this.maxNumeric.Maximum = new decimal(new int[] {
			1000000000,
			0,
			0,
			0});
			this.maxNumeric.Name = "maxNumeric";
			this.maxNumeric.Size = new Size(200, 21);
			this.maxNumeric.TabIndex = 3;
			this.maxNumeric.ValueChanged += this.maxNumeric_ValueChanged;
			this.openNumeric.AltInc = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.openNumeric.CtrlInc = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.openNumeric.CustomForeColor = Color.Empty;
			this.openNumeric.Location = new Point(19, 62);
			this.openNumeric.Maximum = new decimal(new int[] {
			1000000000,
			0,
			0,
			0});
			this.openNumeric.Name = "openBidNumeric";
			this.openNumeric.Size = new Size(200, 21);
			this.openNumeric.TabIndex = 5;
			this.openNumeric.ValueChanged += this.openNumeric_ValueChanged;
			this.sourceCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this.sourceCombo.DroppedDown = false;
			this.sourceCombo.Location = new Point(20, 257);
			this.sourceCombo.MaxDisplayedItems = 10;
			this.sourceCombo.MaxDropDownWidth = 400;
			this.sourceCombo.MinDropDownWidth = 20;
			this.sourceCombo.Name = "sourceCombo";
			this.sourceCombo.SelectedIndex = -1;
			this.sourceCombo.SelectedItem = null;
			this.sourceCombo.Size = new Size(200, 21);
			this.sourceCombo.TabIndex = 12;
			this.sourceCombo.SelectedIndexChanged += this.sourceCombo_SelectedIndexChanged;
			this.closeNumeric.AltInc = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.closeNumeric.CtrlInc = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.closeNumeric.CustomForeColor = Color.Empty;
			this.closeNumeric.Location = new Point(19, 196);
			this.closeNumeric.Maximum = new decimal(new int[] {
			1000000000,
			0,
			0,
			0});
			this.closeNumeric.Name = "closeAskNumeric";
			this.closeNumeric.Size = new Size(200, 21);
			this.closeNumeric.TabIndex = 7;
			this.closeNumeric.ValueChanged += this.closeNumeric_ValueChanged;
			this.minNumeric.AltInc = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.minNumeric.CtrlInc = new decimal(new int[] {
			1,
			0,
			0,
			0});
			this.minNumeric.CustomForeColor = Color.Empty;
			this.minNumeric.Location = new Point(19, 151);
			this.minNumeric.Maximum = new decimal(new int[] {
			1000000000,
			0,
			0,
			0});
			this.minNumeric.Name = "minNumeric";
			this.minNumeric.Size = new Size(200, 21);
			this.minNumeric.TabIndex = 9;
			this.minNumeric.ValueChanged += this.minNumeric_ValueChanged;
			this.separatorPanel.Location = new Point(-1, 229);
			this.separatorPanel.Name = "advancedMainBorderedPanel1";
			this.separatorPanel.Size = new Size(248, 2);
			this.separatorPanel.TabIndex = 14;
			this.infoLabel.CustomBackColor = Color.Empty;
			this.infoLabel.CustomForeColor = Color.Empty;
			this.infoLabel.CustomShadowColor = Color.Empty;
			this.infoLabel.Location = new Point(17, 9);
			this.infoLabel.Name = "advancedLabel1";
			this.infoLabel.Size = new Size(204, 14);
			this.infoLabel.TabIndex = 8;
			this.infoLabel.Text = "Open:";
			this.infoLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.infoLabel.TextAlignment = StringAlignment.Near;
			this.infoLabel.TextLineAlignment = StringAlignment.Center;
			this.dateTimeLabel.CustomBackColor = Color.Empty;
			this.dateTimeLabel.CustomForeColor = Color.Empty;
			this.dateTimeLabel.CustomShadowColor = Color.Empty;
			this.dateTimeLabel.Location = new Point(17, 26);
			this.dateTimeLabel.Name = "advancedLabel2";
			this.dateTimeLabel.Size = new Size(203, 14);
			this.dateTimeLabel.TabIndex = 8;
			this.dateTimeLabel.Text = "Open:";
			this.dateTimeLabel.TextAlign = ContentAlignment.MiddleLeft;
			this.dateTimeLabel.TextAlignment = StringAlignment.Near;
			this.dateTimeLabel.TextLineAlignment = StringAlignment.Center;
			this.AutoScaleMode = AutoScaleMode.None;
			this.ClientSize = new Size(245, 357);
			this.Controls.Add(this.separatorPanel);
			this.Controls.Add(this.sourceCombo);
			this.Controls.Add(this.sourceLabel);
			this.Controls.Add(this.dateTimeLabel);
			this.Controls.Add(this.infoLabel);
			this.Controls.Add(this.openLabel);
			this.Controls.Add(this.lowLabel);
			this.Controls.Add(this.minNumeric);
			this.Controls.Add(this.closeNumeric);
			this.Controls.Add(this.highLabel);
			this.Controls.Add(this.cancelButton);
			this.Controls.Add(this.okButton);
			this.Controls.Add(this.maxNumeric);
			this.Controls.Add(this.closeLabel);
			this.Controls.Add(this.openNumeric);
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "EditBarScreen";
			this.StartPosition = FormStartPosition.CenterScreen;
			this.Text = "Edit Bar(s)";
			((ISupportInitialize)(this.okButton)).EndInit();
			((ISupportInitialize)(this.cancelButton)).EndInit();
			((ISupportInitialize)(this.maxNumeric)).EndInit();
			((ISupportInitialize)(this.openNumeric)).EndInit();
			((ISupportInitialize)(this.closeNumeric)).EndInit();
			((ISupportInitialize)(this.minNumeric)).EndInit();
			this.ResumeLayout(false);
			this.PerformLayout();
		}

		/// <summary>
		/// Disposes the designer container when disposing is true, then lets the base form release
		/// the controls.
		/// </summary>
		protected override void Dispose(bool disposing) {
			bool shouldDispose = disposing && (this.components != null);
			if (shouldDispose) {
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
