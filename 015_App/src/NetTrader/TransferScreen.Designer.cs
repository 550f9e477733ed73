using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;

namespace NetTrader
{
    partial class TransferScreen
    {
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Освобождает все используемые ресурсы.
        /// </summary>
        /// <param name="disposing">истинно, если управляемый ресурс должен быть удален; иначе ложно.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        #region Код, автоматически созданный конструктором форм Windows

        /// <summary>
        /// Требуемый метод для поддержки конструктора - не изменяйте 
        /// содержимое этого метода с помощью редактора кода.
        /// </summary>
        private void InitializeComponent()
        {
            this.transferAmountLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.fromAccountLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.availableLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.availableValueLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.cancelButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.transferButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.toAccountLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.ResultTransferLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.resultTransferValueLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.operationTextLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.transferRateLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.requiredAmountLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.transferFeeLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.transferRateValueLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.requiredAmountValueLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.transferFeeValueLabel = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.withdrawalNumeric = new AppSettings.NumericInput();
            this.advancedPanel1 = new AppSettings.AdvancedPanel();
            this.buttonPanel = new AppSettings.AdvancedPanel();
            this.asset1ComboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.asset1Label = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.asset2Label = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
            this.asset2ComboBox = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
            this.usersLookup = new AccountLookup.AdvancedAccountLookup();
            this.usersLookup2 = new AccountLookup.AdvancedAccountLookup();
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.transferButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.withdrawalNumeric)).BeginInit();
            this.advancedPanel1.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // transferAmountLabel
            // 
            this.transferAmountLabel.AutoSize = true;
            this.transferAmountLabel.BackColor = System.Drawing.Color.Transparent;
            this.transferAmountLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.transferAmountLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.transferAmountLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.transferAmountLabel.Location = new System.Drawing.Point(21, 41);
            this.transferAmountLabel.Name = "transferAmountLabel";
            this.transferAmountLabel.ShowToolTip = false;
            this.transferAmountLabel.Size = new System.Drawing.Size(55, 14);
            this.transferAmountLabel.TabIndex = 7;
            this.transferAmountLabel.Text = "Amount:";
            this.transferAmountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.transferAmountLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.transferAmountLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // fromAccountLabel
            // 
            this.fromAccountLabel.BackColor = System.Drawing.Color.Transparent;
            this.fromAccountLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.fromAccountLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.fromAccountLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.fromAccountLabel.Location = new System.Drawing.Point(20, 8);
            this.fromAccountLabel.Name = "fromAccountLabel";
            this.fromAccountLabel.ShowToolTip = false;
            this.fromAccountLabel.Size = new System.Drawing.Size(100, 21);
            this.fromAccountLabel.TabIndex = 0;
            this.fromAccountLabel.Text = "From account:";
            this.fromAccountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.fromAccountLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.fromAccountLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // availableLabel
            // 
            this.availableLabel.BackColor = System.Drawing.Color.Transparent;
            this.availableLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.availableLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.availableLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.availableLabel.Location = new System.Drawing.Point(21, 8);
            this.availableLabel.Name = "availableLabel";
            this.availableLabel.ShowToolTip = false;
            this.availableLabel.Size = new System.Drawing.Size(103, 25);
            this.availableLabel.TabIndex = 6;
            this.availableLabel.Text = "Avaliable:";
            this.availableLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.availableLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.availableLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // availableValueLabel
            // 
            this.availableValueLabel.AutoSize = true;
            this.availableValueLabel.BackColor = System.Drawing.Color.Transparent;
            this.availableValueLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.availableValueLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.availableValueLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.availableValueLabel.Location = new System.Drawing.Point(130, 10);
            this.availableValueLabel.Name = "availableValueLabel";
            this.availableValueLabel.ShowToolTip = false;
            this.availableValueLabel.Size = new System.Drawing.Size(150, 25);
            this.availableValueLabel.TabIndex = 10;
            this.availableValueLabel.Text = "label7";
            this.availableValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.availableValueLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.availableValueLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // cancelButton
            // 
            this.cancelButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.cancelButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.cancelButton.Checked = false;
            this.cancelButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Image = null;
            this.cancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cancelButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.cancelButton.Location = new System.Drawing.Point(175, 1);
            this.cancelButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(145, 25);
            this.cancelButton.TabIndex = 22;
            this.cancelButton.AdvancedButtonStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Normal;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.Tooltip = null;
            this.cancelButton.TooltipSubButton = null;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // transferButton
            // 
            this.transferButton.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.transferButton.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.transferButton.Checked = false;
            this.transferButton.Cursor = System.Windows.Forms.Cursors.Default;
            this.transferButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.transferButton.Image = null;
            this.transferButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.transferButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.transferButton.Location = new System.Drawing.Point(20, 1);
            this.transferButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.transferButton.Name = "executeButton";
            this.transferButton.Size = new System.Drawing.Size(145, 25);
            this.transferButton.TabIndex = 21;
            this.transferButton.AdvancedButtonStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Aggree;
            this.transferButton.Text = "Execute";
            this.transferButton.Tooltip = null;
            this.transferButton.TooltipSubButton = null;
            this.transferButton.Click += new System.EventHandler(this.transferButton_Click);
            // 
            // toAccountLabel
            // 
            this.toAccountLabel.BackColor = System.Drawing.Color.Transparent;
            this.toAccountLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.toAccountLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.toAccountLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.toAccountLabel.Location = new System.Drawing.Point(20, 41);
            this.toAccountLabel.Name = "toAccountLabel";
            this.toAccountLabel.ShowToolTip = false;
            this.toAccountLabel.Size = new System.Drawing.Size(100, 25);
            this.toAccountLabel.TabIndex = 16;
            this.toAccountLabel.Text = "To account:";
            this.toAccountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.toAccountLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.toAccountLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // ResultTransferLabel
            // 
            this.ResultTransferLabel.AutoSize = true;
            this.ResultTransferLabel.BackColor = System.Drawing.Color.Transparent;
            this.ResultTransferLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.ResultTransferLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.ResultTransferLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.ResultTransferLabel.Location = new System.Drawing.Point(21, 173);
            this.ResultTransferLabel.Name = "ResultTransferLabel";
            this.ResultTransferLabel.ShowToolTip = false;
            this.ResultTransferLabel.Size = new System.Drawing.Size(89, 25);
            this.ResultTransferLabel.TabIndex = 19;
            this.ResultTransferLabel.Text = "Result amount:";
            this.ResultTransferLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.ResultTransferLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.ResultTransferLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // resultTransferValueLabel
            // 
            this.resultTransferValueLabel.AutoSize = true;
            this.resultTransferValueLabel.BackColor = System.Drawing.Color.Transparent;
            this.resultTransferValueLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.resultTransferValueLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.resultTransferValueLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.resultTransferValueLabel.Location = new System.Drawing.Point(130, 173);
            this.resultTransferValueLabel.Name = "resultTransferValueLabel";
            this.resultTransferValueLabel.ShowToolTip = false;
            this.resultTransferValueLabel.Size = new System.Drawing.Size(73, 25);
            this.resultTransferValueLabel.TabIndex = 20;
            this.resultTransferValueLabel.Text = "849465 usd";
            this.resultTransferValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.resultTransferValueLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.resultTransferValueLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // operationTextLabel
            // 
            this.operationTextLabel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.operationTextLabel.BackColor = System.Drawing.Color.Transparent;
            this.operationTextLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.operationTextLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.operationTextLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.operationTextLabel.Location = new System.Drawing.Point(21, 30);
            this.operationTextLabel.Name = "operationTextLabel";
            this.operationTextLabel.ShowToolTip = false;
            this.operationTextLabel.Size = new System.Drawing.Size(300, 15);
            this.operationTextLabel.TabIndex = 24;
            this.operationTextLabel.Text = "Operation unavailable - same account.";
            this.operationTextLabel.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.operationTextLabel.TextAlignment = System.Drawing.StringAlignment.Center;
            this.operationTextLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // transferRateLabel
            // 
            this.transferRateLabel.AutoSize = true;
            this.transferRateLabel.BackColor = System.Drawing.Color.Transparent;
            this.transferRateLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.transferRateLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.transferRateLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.transferRateLabel.Location = new System.Drawing.Point(19, 140);
            this.transferRateLabel.Name = "transferRateLabel";
            this.transferRateLabel.ShowToolTip = false;
            this.transferRateLabel.Size = new System.Drawing.Size(79, 25);
            this.transferRateLabel.TabIndex = 19;
            this.transferRateLabel.Text = "Transfer rate:";
            this.transferRateLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.transferRateLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.transferRateLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // requiredAmountLabel
            // 
            this.requiredAmountLabel.AutoSize = true;
            this.requiredAmountLabel.BackColor = System.Drawing.Color.Transparent;
            this.requiredAmountLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.requiredAmountLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.requiredAmountLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.requiredAmountLabel.Location = new System.Drawing.Point(19, 74);
            this.requiredAmountLabel.Name = "requiredAmountLabel";
            this.requiredAmountLabel.ShowToolTip = false;
            this.requiredAmountLabel.Size = new System.Drawing.Size(104, 25);
            this.requiredAmountLabel.Text = "Required amount:";
            this.requiredAmountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.requiredAmountLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.requiredAmountLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // transferFeeLabel
            // 
            this.transferFeeLabel.AutoSize = true;
            this.transferFeeLabel.BackColor = System.Drawing.Color.Transparent;
            this.transferFeeLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.transferFeeLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.transferFeeLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.transferFeeLabel.Location = new System.Drawing.Point(19, 74);
            this.transferFeeLabel.Name = "transferFeeLabel";
            this.transferFeeLabel.ShowToolTip = false;
            this.transferFeeLabel.Size = new System.Drawing.Size(77, 25);
            this.transferFeeLabel.TabIndex = 19;
            this.transferFeeLabel.Text = "Transfer Fee:";
            this.transferFeeLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.transferFeeLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.transferFeeLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // transferRateValueLabel
            // 
            this.transferRateValueLabel.AutoSize = true;
            this.transferRateValueLabel.BackColor = System.Drawing.Color.Transparent;
            this.transferRateValueLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.transferRateValueLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.transferRateValueLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.transferRateValueLabel.Location = new System.Drawing.Point(130, 140);
            this.transferRateValueLabel.Name = "transferRateValueLabel";
            this.transferRateValueLabel.ShowToolTip = false;
            this.transferRateValueLabel.Size = new System.Drawing.Size(73, 25);
            this.transferRateValueLabel.TabIndex = 20;
            this.transferRateValueLabel.Text = "849465 usd";
            this.transferRateValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.transferRateValueLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.transferRateValueLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // requiredAmountValueLabel
            // 
            this.requiredAmountValueLabel.AutoSize = true;
            this.requiredAmountValueLabel.BackColor = System.Drawing.Color.Transparent;
            this.requiredAmountValueLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.requiredAmountValueLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.requiredAmountValueLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.requiredAmountValueLabel.Location = new System.Drawing.Point(130, 74);
            this.requiredAmountValueLabel.Name = "requiredAmountValueLabel";
            this.requiredAmountValueLabel.ShowToolTip = false;
            this.requiredAmountValueLabel.Size = new System.Drawing.Size(73, 25);
            this.requiredAmountValueLabel.TabIndex = 20;
            this.requiredAmountValueLabel.Text = "849465 usd";
            this.requiredAmountValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.requiredAmountValueLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.requiredAmountValueLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // transferFeeValueLabel
            // 
            this.transferFeeValueLabel.AutoSize = true;
            this.transferFeeValueLabel.BackColor = System.Drawing.Color.Transparent;
            this.transferFeeValueLabel.CustomBackColor = System.Drawing.Color.Empty;
            this.transferFeeValueLabel.CustomForeColor = System.Drawing.Color.Empty;
            this.transferFeeValueLabel.CustomShadowColor = System.Drawing.Color.Empty;
            this.transferFeeValueLabel.Location = new System.Drawing.Point(130, 74);
            this.transferFeeValueLabel.Name = "transferFeeValueLabel";
            this.transferFeeValueLabel.ShowToolTip = false;
            this.transferFeeValueLabel.Size = new System.Drawing.Size(73, 25);
            this.transferFeeValueLabel.TabIndex = 20;
            this.transferFeeValueLabel.Text = "849465 usd";
            this.transferFeeValueLabel.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.transferFeeValueLabel.TextAlignment = System.Drawing.StringAlignment.Near;
            this.transferFeeValueLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // withdrawalNumeric
            // 
            this.withdrawalNumeric.SetIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
            this.withdrawalNumeric.SetIsScrollWheelControl(true);
            this.withdrawalNumeric.SetLargeIncrement(new decimal(new int[] {
            1,
            0,
            0,
            0}));
            this.withdrawalNumeric.SetLineColor(System.Drawing.Color.Empty);
            this.withdrawalNumeric.Location = new System.Drawing.Point(130, 41);
            this.withdrawalNumeric.Name = "withdrawalNumeric";
            this.withdrawalNumeric.Size = new System.Drawing.Size(190, 25);
            this.withdrawalNumeric.TabIndex = 2;
            this.withdrawalNumeric.SetThousandsSeparator(true);
            this.withdrawalNumeric.SetWatermark(null);
            this.withdrawalNumeric.ValueChanged += new System.EventHandler(this.OnWithdrawValueChanged);
            // 
            // advancedPanel1
            // 
            this.advancedPanel1.Controls.Add(this.buttonPanel);
            this.advancedPanel1.Controls.Add(this.availableValueLabel);
            this.advancedPanel1.Controls.Add(this.availableLabel);
            this.advancedPanel1.Controls.Add(this.transferFeeValueLabel);
            this.advancedPanel1.Controls.Add(this.withdrawalNumeric);
            this.advancedPanel1.Controls.Add(this.requiredAmountValueLabel);
            this.advancedPanel1.Controls.Add(this.transferAmountLabel);
            this.advancedPanel1.Controls.Add(this.transferRateValueLabel);
            this.advancedPanel1.Controls.Add(this.resultTransferValueLabel);
            this.advancedPanel1.Controls.Add(this.transferFeeLabel);
            this.advancedPanel1.Controls.Add(this.requiredAmountLabel);
            this.advancedPanel1.Controls.Add(this.transferRateLabel);
            this.advancedPanel1.Controls.Add(this.ResultTransferLabel);
            this.advancedPanel1.Location = new System.Drawing.Point(0, 101);
            this.advancedPanel1.Name = "advancedPanel1";
            this.advancedPanel1.Size = new System.Drawing.Size(386, 255);
            // 
            // buttonPanel
            // 
            this.buttonPanel.BackColor = System.Drawing.Color.Transparent;
            this.buttonPanel.Controls.Add(this.operationTextLabel);
            this.buttonPanel.Controls.Add(this.transferButton);
            this.buttonPanel.Controls.Add(this.cancelButton);
            this.buttonPanel.Location = new System.Drawing.Point(0, 206);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(386, 46);
            this.buttonPanel.TabIndex = 29;
            // 
            // asset1ComboBox
            // 
            this.asset1ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.asset1ComboBox.DroppedDown = false;
            this.asset1ComboBox.Location = new System.Drawing.Point(540, 44);
            this.asset1ComboBox.MaxDisplayedItems = 10;
            this.asset1ComboBox.MaxDropDownWidth = 400;
            this.asset1ComboBox.MinDropDownWidth = 20;
            this.asset1ComboBox.Name = "asset1ComboBox";
            this.asset1ComboBox.SelectedIndex = -1;
            this.asset1ComboBox.SelectedItem = null;
            this.asset1ComboBox.Size = new System.Drawing.Size(98, 21);
            this.asset1ComboBox.TabIndex = 30;
            this.asset1ComboBox.UseVisualStyleBackColor = true;
            this.asset1ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.asset1ComboBox.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // asset1Label
            // 
            this.asset1Label.BackColor = System.Drawing.Color.Transparent;
            this.asset1Label.CustomBackColor = System.Drawing.Color.Empty;
            this.asset1Label.CustomForeColor = System.Drawing.Color.Empty;
            this.asset1Label.CustomShadowColor = System.Drawing.Color.Empty;
            this.asset1Label.Location = new System.Drawing.Point(441, 44);
            this.asset1Label.Name = "asset1Label";
            this.asset1Label.ShowToolTip = false;
            this.asset1Label.Size = new System.Drawing.Size(100, 21);
            this.asset1Label.TabIndex = 0;
            this.asset1Label.Text = "Asset:";
            this.asset1Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.asset1Label.TextAlignment = System.Drawing.StringAlignment.Near;
            this.asset1Label.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // asset2Label
            // 
            this.asset2Label.BackColor = System.Drawing.Color.Transparent;
            this.asset2Label.CustomBackColor = System.Drawing.Color.Empty;
            this.asset2Label.CustomForeColor = System.Drawing.Color.Empty;
            this.asset2Label.CustomShadowColor = System.Drawing.Color.Empty;
            this.asset2Label.Location = new System.Drawing.Point(441, 78);
            this.asset2Label.Name = "asset2Label";
            this.asset2Label.ShowToolTip = false;
            this.asset2Label.Size = new System.Drawing.Size(100, 21);
            this.asset2Label.TabIndex = 0;
            this.asset2Label.Text = "Asset:";
            this.asset2Label.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.asset2Label.TextAlignment = System.Drawing.StringAlignment.Near;
            this.asset2Label.TextLineAlignment = System.Drawing.StringAlignment.Center;
            // 
            // asset2ComboBox
            // 
            this.asset2ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.asset2ComboBox.DroppedDown = false;
            this.asset2ComboBox.Location = new System.Drawing.Point(540, 78);
            this.asset2ComboBox.MaxDisplayedItems = 10;
            this.asset2ComboBox.MaxDropDownWidth = 400;
            this.asset2ComboBox.MinDropDownWidth = 20;
            this.asset2ComboBox.Name = "asset2ComboBox";
            this.asset2ComboBox.SelectedIndex = -1;
            this.asset2ComboBox.SelectedItem = null;
            this.asset2ComboBox.Size = new System.Drawing.Size(98, 21);
            this.asset2ComboBox.TabIndex = 30;
            this.asset2ComboBox.UseVisualStyleBackColor = true;
            this.asset2ComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.asset2ComboBox.SelectedIndexChanged += new System.EventHandler(this.comboBox_SelectedIndexChanged);
            // 
            // usersLookup
            // 
            this.usersLookup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.usersLookup.DroppedDown = false;
            this.usersLookup.Location = new System.Drawing.Point(130, 8);
            this.usersLookup.MaxDisplayedItems = 10;
            this.usersLookup.MaxDropDownWidth = 400;
            this.usersLookup.MinDropDownWidth = 20;
            this.usersLookup.MinimumSize = new System.Drawing.Size(47, 21);
            this.usersLookup.Name = "usersLookup";
            this.usersLookup.SelectedIndex = -1;
            this.usersLookup.SelectedInstrument = null;
            this.usersLookup.SelectedItem = null;
            this.usersLookup.SelectedItems = "";
            this.usersLookup.Size = new System.Drawing.Size(190, 25);
            this.usersLookup.TabIndex = 14;
            this.usersLookup.SelectedItemsChanged += new Localization.AccountChangedHandler(this.ValidateText);
            // 
            // usersLookup2
            // 
            this.usersLookup2.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.usersLookup2.DroppedDown = false;
            this.usersLookup2.Location = new System.Drawing.Point(130, 41);
            this.usersLookup2.MaxDisplayedItems = 10;
            this.usersLookup2.MaxDropDownWidth = 400;
            this.usersLookup2.MinDropDownWidth = 20;
            this.usersLookup2.MinimumSize = new System.Drawing.Size(47, 21);
            this.usersLookup2.Name = "usersLookup2";
            this.usersLookup2.SelectedIndex = -1;
            this.usersLookup2.SelectedInstrument = null;
            this.usersLookup2.SelectedItem = null;
            this.usersLookup2.SelectedItems = "";
            this.usersLookup2.Size = new System.Drawing.Size(190, 25);
            this.usersLookup2.TabIndex = 15;
            this.usersLookup2.SelectedItemsChanged += new Localization.AccountChangedHandler(this.ValidateText2);
            // 
            // TransferScreen
            // 
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(763, 390);
            this.Controls.Add(this.asset2ComboBox);
            this.Controls.Add(this.asset1ComboBox);
            this.Controls.Add(this.toAccountLabel);
            this.Controls.Add(this.advancedPanel1);
            this.Controls.Add(this.usersLookup);
            this.Controls.Add(this.asset2Label);
            this.Controls.Add(this.asset1Label);
            this.Controls.Add(this.fromAccountLabel);
            this.Controls.Add(this.usersLookup2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "TransferScreen";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "TransferScreen";
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.transferButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.withdrawalNumeric)).EndInit();
            this.advancedPanel1.ResumeLayout(false);
            this.advancedPanel1.PerformLayout();
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        private AdvancedLabel transferAmountLabel;
        private AdvancedLabel fromAccountLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel availableLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel availableValueLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton cancelButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton transferButton;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel toAccountLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel ResultTransferLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel resultTransferValueLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel operationTextLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel transferRateLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel requiredAmountLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel transferFeeLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel transferRateValueLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel requiredAmountValueLabel;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel transferFeeValueLabel;
        private AppSettings.NumericInput withdrawalNumeric;
        private AppSettings.AdvancedPanel advancedPanel1;
        private AppSettings.AdvancedPanel buttonPanel;

        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel asset1Label;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel asset2Label;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox asset1ComboBox;
        private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox asset2ComboBox;
        private AccountLookup.AdvancedAccountLookup usersLookup;
        private AccountLookup.AdvancedAccountLookup usersLookup2;
    }
}
