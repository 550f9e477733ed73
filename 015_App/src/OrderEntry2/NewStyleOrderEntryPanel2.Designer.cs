using System.Drawing;
using System.Windows.Forms;
using System;
using System.ComponentModel;

namespace OrderEntry2
{
	[ControlNameAttribute("AdvancedOE")]
	public partial class NewStyleOrderEntryPanel2 : global::Panels.OrderEntryBase, global::IQuoteListener
	{
		/// <summary>
		/// Builds the panel's controls; InitializeComponent2 must run before layout is suspended,
		/// since controls created there are configured and added below.
		/// </summary>
		private void InitializeComponent()
		{
			components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(NewStyleOrderEntryPanel2));
			contextMenuStrip = new global::Grid.AccountToolStrip(components);
			orderTypeList = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox();
			sellSideCheckBox = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton();
			buySideCheckBox = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedRadioButton();
			amountPanel = new AdvancedPanel();
			labAmount = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			butSizeSettings = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
			risksPanel = new AdvancedPanel();
			panelRiskTP = new AdvancedPanel();
			labTPRisk = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			labTPApprox = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			labTPRiskValue = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			labTPApproxValue = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			panelRiskSL = new AdvancedPanel();
			labSLRisk = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			labSLApprox = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			labSLApproxValue = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			labSLRiskValue = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			riskDetailsPanel = new AdvancedPanel();
			imageRiskDetailsPanel = new global::AppSettings.ClickableImageBox();
			placeOrderButton = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton() { IsTradingButton = true };
			usersLookup = new global::AccountLookup.UserLookup();
			accountLabel = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			cancelButton = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton() { IsTradingButton = true };
			separatorPanelSymbol = new AdvancedPanel();
			toAccountPanel = new AdvancedPanel();
			toUsersLookup = new global::AccountLookup.UserLookup();
			toAccountLabel = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			cancelPanel = new AdvancedPanel();
			labCancelInfo = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			buttonsPanel = new System.Windows.Forms.Panel();
			panel1 = new System.Windows.Forms.Panel();
			sideLabel = new global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedLabel();
			InitializeComponent2();
			((System.Windows.Forms.Control)(contextMenuStrip)).SuspendLayout();
			((System.Windows.Forms.Control)(amountPanel)).SuspendLayout();
			((global::System.ComponentModel.ISupportInitialize)(butSizeSettings)).BeginInit();
			((System.Windows.Forms.Control)(risksPanel)).SuspendLayout();
			((System.Windows.Forms.Control)(panelRiskTP)).SuspendLayout();
			((System.Windows.Forms.Control)(panelRiskSL)).SuspendLayout();
			((System.Windows.Forms.Control)(riskDetailsPanel)).SuspendLayout();
			((global::System.ComponentModel.ISupportInitialize)(placeOrderButton)).BeginInit();
			((global::System.ComponentModel.ISupportInitialize)(cancelButton)).BeginInit();
			((System.Windows.Forms.Control)(toAccountPanel)).SuspendLayout();
			((System.Windows.Forms.Control)(cancelPanel)).SuspendLayout();
			buttonsPanel.SuspendLayout();
			panel1.SuspendLayout();
			((global::System.ComponentModel.ISupportInitialize)(statusPictureBox)).BeginInit();
			this.SuspendLayout();
			// 
			// contextMenuStrip
			// 
			((System.Windows.Forms.Control)(contextMenuStrip)).Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Pixel);
			((System.Windows.Forms.Control)(contextMenuStrip)).Name = "contextMenuStrip";
			((System.Windows.Forms.Control)(contextMenuStrip)).Size = new System.Drawing.Size(229, 48);
			((System.Windows.Forms.ToolStripDropDown)(contextMenuStrip)).Opening += new System.ComponentModel.CancelEventHandler(OnMenuOpening);
			// 
			// orderTypeList
			// 
			((global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox)(orderTypeList)).DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			((global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox)(orderTypeList)).DroppedDown = false;
			((System.Windows.Forms.Control)(orderTypeList)).Location = new System.Drawing.Point(73, 70);
			((global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox)(orderTypeList)).MaxDisplayedItems = 10;
			((global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox)(orderTypeList)).MaxDropDownWidth = 400;
			((global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox)(orderTypeList)).MinDropDownWidth = 20;
			((System.Windows.Forms.Control)(orderTypeList)).Name = "ADVANCED_OE_ORDER_TYPE_NAME";
			((global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox)(orderTypeList)).SelectedIndex = -1;
			((global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox)(orderTypeList)).SelectedItem = null;
			((System.Windows.Forms.Control)(orderTypeList)).Size = new System.Drawing.Size(196, 21);
			((System.Windows.Forms.Control)(orderTypeList)).TabIndex = 8;
			((global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox)(orderTypeList)).SelectedIndexChanged += new System.EventHandler(HandleOrderTypeChanged);
			// 
			// powerOfAttorneyList
			// 
			powerOfAttorneyList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			powerOfAttorneyList.DroppedDown = false;
			((System.Windows.Forms.Control)(powerOfAttorneyList)).Location = new System.Drawing.Point(73, 70);
			powerOfAttorneyList.MaxDisplayedItems = 10;
			powerOfAttorneyList.MaxDropDownWidth = 400;
			powerOfAttorneyList.MinDropDownWidth = 20;
			((System.Windows.Forms.Control)(powerOfAttorneyList)).Name = "powerOfAttorneyList";
			powerOfAttorneyList.SelectedIndex = -1;
			powerOfAttorneyList.SelectedItem = null;
			((System.Windows.Forms.Control)(powerOfAttorneyList)).Size = new System.Drawing.Size(196, 21);
			((System.Windows.Forms.Control)(powerOfAttorneyList)).TabIndex = 2;
			((System.Windows.Forms.Control)(powerOfAttorneyList)).Visible = false;
			powerOfAttorneyList.SelectedIndexChanged += new System.EventHandler(HandleSecondaryComboChanged);
			// 
			// receivedByList
			// 
			receivedByList.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			receivedByList.DroppedDown = false;
			((System.Windows.Forms.Control)(receivedByList)).Location = new System.Drawing.Point(73, 70);
			receivedByList.MaxDisplayedItems = 10;
			receivedByList.MaxDropDownWidth = 400;
			receivedByList.MinDropDownWidth = 20;
			((System.Windows.Forms.Control)(receivedByList)).Name = "receivedByList";
			receivedByList.SelectedIndex = -1;
			receivedByList.SelectedItem = null;
			((System.Windows.Forms.Control)(receivedByList)).Size = new System.Drawing.Size(196, 21);
			((System.Windows.Forms.Control)(receivedByList)).TabIndex = 2;
			((System.Windows.Forms.Control)(receivedByList)).Visible = false;
			receivedByList.SelectedIndexChanged += new System.EventHandler(HandleTickCountChanged);
			// 
			// sellSideCheckBox
			// 
			((System.Windows.Forms.Control)(sellSideCheckBox)).BackColor = System.Drawing.Color.Maroon;
			sellSideCheckBox.CustomForeColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(sellSideCheckBox)).Location = new System.Drawing.Point(7, 59);
			((System.Windows.Forms.Control)(sellSideCheckBox)).Name = "sellSideCheckBox";
			((System.Windows.Forms.Control)(sellSideCheckBox)).Size = new System.Drawing.Size(52, 18);
			((System.Windows.Forms.Control)(sellSideCheckBox)).TabIndex = 6;
			((System.Windows.Forms.RadioButton)(sellSideCheckBox)).TabStop = true;
			((System.Windows.Forms.Control)(sellSideCheckBox)).Text = "Sell";
			((System.Windows.Forms.ButtonBase)(sellSideCheckBox)).UseVisualStyleBackColor = false;
			((System.Windows.Forms.RadioButton)(sellSideCheckBox)).CheckedChanged += new System.EventHandler(OnSellSideChanged);
			// 
			// buySideCheckBox
			// 
			((System.Windows.Forms.Control)(buySideCheckBox)).BackColor = System.Drawing.Color.Maroon;
			((System.Windows.Forms.RadioButton)(buySideCheckBox)).Checked = true;
			buySideCheckBox.CustomForeColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(buySideCheckBox)).Location = new System.Drawing.Point(67, 59);
			((System.Windows.Forms.Control)(buySideCheckBox)).Name = "buySideCheckBox";
			((System.Windows.Forms.Control)(buySideCheckBox)).Size = new System.Drawing.Size(46, 18);
			((System.Windows.Forms.Control)(buySideCheckBox)).TabIndex = 5;
			((System.Windows.Forms.RadioButton)(buySideCheckBox)).TabStop = true;
			((System.Windows.Forms.Control)(buySideCheckBox)).Text = "Buy";
			((System.Windows.Forms.ButtonBase)(buySideCheckBox)).UseVisualStyleBackColor = false;
			((System.Windows.Forms.RadioButton)(buySideCheckBox)).CheckedChanged += new System.EventHandler(OnBuySideChanged);
			// 
			// tabAmountPanel
			// 
			((System.Windows.Forms.Control)(amountPanel)).BackColor = System.Drawing.Color.Transparent;
			((System.Windows.Forms.Control)(amountPanel)).ContextMenuStrip = (System.Windows.Forms.ContextMenuStrip)contextMenuStrip;
			((System.Windows.Forms.Control)(amountPanel)).Controls.Add((System.Windows.Forms.Control)(labAmount));
			((System.Windows.Forms.Control)(amountPanel)).Controls.Add((System.Windows.Forms.Control)(butSizeSettings));
			((System.Windows.Forms.Control)(amountPanel)).Location = new System.Drawing.Point(189, 200);
			((System.Windows.Forms.Control)(amountPanel)).Name = "amountPanel";
			((System.Windows.Forms.Control)(amountPanel)).Size = new System.Drawing.Size(277, 57);
			((System.Windows.Forms.Control)(amountPanel)).TabIndex = 100;
			((System.Windows.Forms.Control)(amountPanel)).Text = "Amount";
			((System.Windows.Forms.Control)(amountPanel)).Visible = false;
			// 
			// labAmount
			// 
			labAmount.CustomBackColor = System.Drawing.Color.Empty;
			labAmount.CustomForeColor = System.Drawing.Color.Empty;
			labAmount.CustomShadowColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(labAmount)).Location = new System.Drawing.Point(49, 13);
			((System.Windows.Forms.Control)(labAmount)).Name = "labAmount";
			labAmount.ShowToolTip = false;
			((System.Windows.Forms.Control)(labAmount)).Size = new System.Drawing.Size(41, 17);
			((System.Windows.Forms.Control)(labAmount)).TabIndex = 100;
			((System.Windows.Forms.Control)(labAmount)).Text = "1000";
			((System.Windows.Forms.Label)(labAmount)).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labAmount.TextAlignment = System.Drawing.StringAlignment.Near;
			labAmount.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// butSizeSettings
			// 
			((System.Windows.Forms.Control)(butSizeSettings)).AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
			butSizeSettings.Checked = false;
			((System.Windows.Forms.Control)(butSizeSettings)).Cursor = System.Windows.Forms.Cursors.Default;
			butSizeSettings.DialogResult = System.Windows.Forms.DialogResult.None;
			butSizeSettings.Group = null;
			butSizeSettings.Image = null;
			((System.Windows.Forms.Label)(butSizeSettings)).ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			butSizeSettings.ImageCheked = null;
			((System.Windows.Forms.LinkLabel)(butSizeSettings)).LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			((System.Windows.Forms.Control)(butSizeSettings)).Location = new System.Drawing.Point(215, 8);
			butSizeSettings.MinimumDropDownSize = new System.Drawing.Size(0, 0);
			((System.Windows.Forms.Control)(butSizeSettings)).Name = "butSizeSettings";
			((System.Windows.Forms.Control)(butSizeSettings)).Size = new System.Drawing.Size(55, 19);
			((System.Windows.Forms.Control)(butSizeSettings)).TabIndex = 100;
			butSizeSettings.AdvancedButtonStyle = global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Medium;
			((System.Windows.Forms.Control)(butSizeSettings)).Text = "Set";
			butSizeSettings.Tooltip = null;
			butSizeSettings.TooltipSubButton = null;
			// 
			// tabRisksPanel
			// 
			((System.Windows.Forms.Control)(risksPanel)).BackColor = System.Drawing.Color.Transparent;
			((System.Windows.Forms.Control)(risksPanel)).ContextMenuStrip = (System.Windows.Forms.ContextMenuStrip)contextMenuStrip;
			((System.Windows.Forms.Control)(risksPanel)).Controls.Add((System.Windows.Forms.Control)(panelRiskTP));
			((System.Windows.Forms.Control)(risksPanel)).Controls.Add((System.Windows.Forms.Control)(panelRiskSL));
			((System.Windows.Forms.Control)(risksPanel)).Location = new System.Drawing.Point(177, 272);
			((System.Windows.Forms.Control)(risksPanel)).Name = "risksPanel";
			((System.Windows.Forms.Control)(risksPanel)).Size = new System.Drawing.Size(523, 274);
			((System.Windows.Forms.Control)(risksPanel)).TabIndex = 100;
			((System.Windows.Forms.Control)(risksPanel)).Text = "Risks";
			((System.Windows.Forms.Control)(risksPanel)).Visible = false;
			// 
			// panelRiskTP
			// 
			((System.Windows.Forms.Control)(panelRiskTP)).BackColor = System.Drawing.Color.Transparent;
			((System.Windows.Forms.Control)(panelRiskTP)).ContextMenuStrip = (System.Windows.Forms.ContextMenuStrip)contextMenuStrip;
			((System.Windows.Forms.Control)(panelRiskTP)).Controls.Add((System.Windows.Forms.Control)(labTPRisk));
			((System.Windows.Forms.Control)(panelRiskTP)).Controls.Add((System.Windows.Forms.Control)(labTPApprox));
			((System.Windows.Forms.Control)(panelRiskTP)).Controls.Add((System.Windows.Forms.Control)(labTPRiskValue));
			((System.Windows.Forms.Control)(panelRiskTP)).Controls.Add((System.Windows.Forms.Control)(labTPApproxValue));
			((System.Windows.Forms.Control)(panelRiskTP)).Location = new System.Drawing.Point(193, 24);
			((System.Windows.Forms.Control)(panelRiskTP)).Name = "panelRiskTP";
			((System.Windows.Forms.Control)(panelRiskTP)).Size = new System.Drawing.Size(234, 159);
			((System.Windows.Forms.Control)(panelRiskTP)).TabIndex = 100;
			// 
			// labTPRisk
			// 
			((System.Windows.Forms.Control)(labTPRisk)).BackColor = System.Drawing.Color.Transparent;
			labTPRisk.CustomBackColor = System.Drawing.Color.Empty;
			labTPRisk.CustomForeColor = System.Drawing.Color.Empty;
			labTPRisk.CustomShadowColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(labTPRisk)).Location = new System.Drawing.Point(0, 0);
			((System.Windows.Forms.Control)(labTPRisk)).Name = "labTPRisk";
			labTPRisk.ShowToolTip = false;
			((System.Windows.Forms.Control)(labTPRisk)).Size = new System.Drawing.Size(70, 19);
			((System.Windows.Forms.Control)(labTPRisk)).TabIndex = 100;
			((System.Windows.Forms.Control)(labTPRisk)).Text = "Risk/Rew.:";
			((System.Windows.Forms.Label)(labTPRisk)).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labTPRisk.TextAlignment = System.Drawing.StringAlignment.Near;
			labTPRisk.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// labTPApprox
			// 
			((System.Windows.Forms.Control)(labTPApprox)).BackColor = System.Drawing.Color.Transparent;
			labTPApprox.CustomBackColor = System.Drawing.Color.Empty;
			labTPApprox.CustomForeColor = System.Drawing.Color.Empty;
			labTPApprox.CustomShadowColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(labTPApprox)).Location = new System.Drawing.Point(0, 32);
			((System.Windows.Forms.Control)(labTPApprox)).Name = "labTPApprox";
			labTPApprox.ShowToolTip = false;
			((System.Windows.Forms.Control)(labTPApprox)).Size = new System.Drawing.Size(101, 19);
			((System.Windows.Forms.Control)(labTPApprox)).TabIndex = 100;
			((System.Windows.Forms.Control)(labTPApprox)).Text = "Approx profit:";
			((System.Windows.Forms.Label)(labTPApprox)).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labTPApprox.TextAlignment = System.Drawing.StringAlignment.Near;
			labTPApprox.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// labTPRiskValue
			// 
			((System.Windows.Forms.Control)(labTPRiskValue)).BackColor = System.Drawing.Color.Transparent;
			labTPRiskValue.CustomBackColor = System.Drawing.Color.Empty;
			labTPRiskValue.CustomForeColor = System.Drawing.Color.Empty;
			labTPRiskValue.CustomShadowColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(labTPRiskValue)).Location = new System.Drawing.Point(0, 16);
			((System.Windows.Forms.Control)(labTPRiskValue)).Name = "labTPRiskValue";
			labTPRiskValue.ShowToolTip = false;
			((System.Windows.Forms.Control)(labTPRiskValue)).Size = new System.Drawing.Size(120, 19);
			((System.Windows.Forms.Control)(labTPRiskValue)).TabIndex = 100;
			((System.Windows.Forms.Control)(labTPRiskValue)).Text = "2";
			((System.Windows.Forms.Label)(labTPRiskValue)).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labTPRiskValue.TextAlignment = System.Drawing.StringAlignment.Near;
			labTPRiskValue.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// labTPApproxValue
			// 
			((System.Windows.Forms.Control)(labTPApproxValue)).BackColor = System.Drawing.Color.Transparent;
			labTPApproxValue.CustomBackColor = System.Drawing.Color.Empty;
			labTPApproxValue.CustomForeColor = System.Drawing.Color.Empty;
			labTPApproxValue.CustomShadowColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(labTPApproxValue)).Location = new System.Drawing.Point(0, 49);
			((System.Windows.Forms.Control)(labTPApproxValue)).Name = "labTPApproxValue";
			labTPApproxValue.ShowToolTip = false;
			((System.Windows.Forms.Control)(labTPApproxValue)).Size = new System.Drawing.Size(120, 19);
			((System.Windows.Forms.Control)(labTPApproxValue)).TabIndex = 100;
			((System.Windows.Forms.Control)(labTPApproxValue)).Text = "200 USD";
			((System.Windows.Forms.Label)(labTPApproxValue)).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labTPApproxValue.TextAlignment = System.Drawing.StringAlignment.Near;
			labTPApproxValue.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// panelRiskSL
			// 
			((System.Windows.Forms.Control)(panelRiskSL)).BackColor = System.Drawing.Color.Transparent;
			((System.Windows.Forms.Control)(panelRiskSL)).ContextMenuStrip = (System.Windows.Forms.ContextMenuStrip)contextMenuStrip;
			((System.Windows.Forms.Control)(panelRiskSL)).Controls.Add((System.Windows.Forms.Control)(labSLRisk));
			((System.Windows.Forms.Control)(panelRiskSL)).Controls.Add((System.Windows.Forms.Control)(labSLApprox));
			((System.Windows.Forms.Control)(panelRiskSL)).Controls.Add((System.Windows.Forms.Control)(labSLApproxValue));
			((System.Windows.Forms.Control)(panelRiskSL)).Controls.Add((System.Windows.Forms.Control)(labSLRiskValue));
			((System.Windows.Forms.Control)(panelRiskSL)).Location = new System.Drawing.Point(8, 53);
			((System.Windows.Forms.Control)(panelRiskSL)).Name = "panelRiskSL";
			((System.Windows.Forms.Control)(panelRiskSL)).Size = new System.Drawing.Size(170, 119);
			((System.Windows.Forms.Control)(panelRiskSL)).TabIndex = 100;
			// 
			// labSLRisk
			// 
			((System.Windows.Forms.Control)(labSLRisk)).BackColor = System.Drawing.Color.Transparent;
			labSLRisk.CustomBackColor = System.Drawing.Color.Empty;
			labSLRisk.CustomForeColor = System.Drawing.Color.Empty;
			labSLRisk.CustomShadowColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(labSLRisk)).Location = new System.Drawing.Point(0, 0);
			((System.Windows.Forms.Control)(labSLRisk)).Name = "labSLRisk";
			labSLRisk.ShowToolTip = false;
			((System.Windows.Forms.Control)(labSLRisk)).Size = new System.Drawing.Size(37, 19);
			((System.Windows.Forms.Control)(labSLRisk)).TabIndex = 100;
			((System.Windows.Forms.Control)(labSLRisk)).Text = "Risk:";
			((System.Windows.Forms.Label)(labSLRisk)).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labSLRisk.TextAlignment = System.Drawing.StringAlignment.Near;
			labSLRisk.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// labSLApprox
			// 
			((System.Windows.Forms.Control)(labSLApprox)).BackColor = System.Drawing.Color.Transparent;
			labSLApprox.CustomBackColor = System.Drawing.Color.Empty;
			labSLApprox.CustomForeColor = System.Drawing.Color.Empty;
			labSLApprox.CustomShadowColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(labSLApprox)).Location = new System.Drawing.Point(0, 32);
			((System.Windows.Forms.Control)(labSLApprox)).Name = "labSLApprox";
			labSLApprox.ShowToolTip = false;
			((System.Windows.Forms.Control)(labSLApprox)).Size = new System.Drawing.Size(98, 19);
			((System.Windows.Forms.Control)(labSLApprox)).TabIndex = 100;
			((System.Windows.Forms.Control)(labSLApprox)).Text = "Approx loss:";
			((System.Windows.Forms.Label)(labSLApprox)).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labSLApprox.TextAlignment = System.Drawing.StringAlignment.Near;
			labSLApprox.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// labSLApproxValue
			// 
			((System.Windows.Forms.Control)(labSLApproxValue)).BackColor = System.Drawing.Color.Transparent;
			labSLApproxValue.CustomBackColor = System.Drawing.Color.Empty;
			labSLApproxValue.CustomForeColor = System.Drawing.Color.Empty;
			labSLApproxValue.CustomShadowColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(labSLApproxValue)).Location = new System.Drawing.Point(0, 50);
			((System.Windows.Forms.Control)(labSLApproxValue)).Name = "labSLApproxValue";
			labSLApproxValue.ShowToolTip = false;
			((System.Windows.Forms.Control)(labSLApproxValue)).Size = new System.Drawing.Size(125, 19);
			((System.Windows.Forms.Control)(labSLApproxValue)).TabIndex = 100;
			((System.Windows.Forms.Control)(labSLApproxValue)).Text = "-200 USD";
			((System.Windows.Forms.Label)(labSLApproxValue)).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labSLApproxValue.TextAlignment = System.Drawing.StringAlignment.Near;
			labSLApproxValue.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// labSLRiskValue
			// 
			((System.Windows.Forms.Control)(labSLRiskValue)).BackColor = System.Drawing.Color.Transparent;
			labSLRiskValue.CustomBackColor = System.Drawing.Color.Empty;
			labSLRiskValue.CustomForeColor = System.Drawing.Color.Empty;
			labSLRiskValue.CustomShadowColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(labSLRiskValue)).Location = new System.Drawing.Point(0, 16);
			((System.Windows.Forms.Control)(labSLRiskValue)).Name = "labSLRiskValue";
			labSLRiskValue.ShowToolTip = false;
			((System.Windows.Forms.Control)(labSLRiskValue)).Size = new System.Drawing.Size(123, 19);
			((System.Windows.Forms.Control)(labSLRiskValue)).TabIndex = 100;
			((System.Windows.Forms.Control)(labSLRiskValue)).Text = "-2%";
			((System.Windows.Forms.Label)(labSLRiskValue)).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labSLRiskValue.TextAlignment = System.Drawing.StringAlignment.Near;
			labSLRiskValue.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// riskDetailsPanel
			// 
			((System.Windows.Forms.Control)(riskDetailsPanel)).Controls.Add((System.Windows.Forms.Control)(imageRiskDetailsPanel));
			((System.Windows.Forms.Control)(riskDetailsPanel)).Location = new System.Drawing.Point(18, 0);
			((System.Windows.Forms.Control)(riskDetailsPanel)).Name = "riskDetailsPanel";
			((System.Windows.Forms.Control)(riskDetailsPanel)).Size = new System.Drawing.Size(298, 19);
			((System.Windows.Forms.Control)(riskDetailsPanel)).TabIndex = 100;
			// 
			// ImageRiskDetailsPanel
			// 
			((System.Windows.Forms.Control)(imageRiskDetailsPanel)).BackColor = System.Drawing.Color.Transparent;
			((System.Windows.Forms.Control)(imageRiskDetailsPanel)).BackgroundImageLayout = System.Windows.Forms.ImageLayout.Center;
			((System.Windows.Forms.Control)(imageRiskDetailsPanel)).Dock = System.Windows.Forms.DockStyle.Right;
			((System.Windows.Forms.Control)(imageRiskDetailsPanel)).Location = new System.Drawing.Point(288, 0);
			((System.Windows.Forms.Control)(imageRiskDetailsPanel)).Name = "ImageRiskDetailsPanel";
			((System.Windows.Forms.Control)(imageRiskDetailsPanel)).Size = new System.Drawing.Size(10, 19);
			((System.Windows.Forms.Control)(imageRiskDetailsPanel)).TabIndex = 100;
			((System.Windows.Forms.Control)(imageRiskDetailsPanel)).Click += new System.EventHandler(ToggleAdvancedPanel);
			((System.Windows.Forms.Control)(imageRiskDetailsPanel)).MouseEnter += new System.EventHandler(ExpandRiskDetails);
			((System.Windows.Forms.Control)(imageRiskDetailsPanel)).MouseLeave += new System.EventHandler(CollapseRiskDetails);
			// 
			// placeOrderButton
			// 
			placeOrderButton.Checked = false;
			((System.Windows.Forms.Control)(placeOrderButton)).Cursor = System.Windows.Forms.Cursors.Default;
			placeOrderButton.DialogResult = System.Windows.Forms.DialogResult.None;
			placeOrderButton.Group = null;
			placeOrderButton.Image = null;
			((System.Windows.Forms.Label)(placeOrderButton)).ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			placeOrderButton.ImageCheked = null;
			((System.Windows.Forms.LinkLabel)(placeOrderButton)).LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			((System.Windows.Forms.Control)(placeOrderButton)).Location = new System.Drawing.Point(128, 61);
			placeOrderButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
			((System.Windows.Forms.Control)(placeOrderButton)).Name = "placeOrderButton";
			((System.Windows.Forms.Control)(placeOrderButton)).Size = new System.Drawing.Size(163, 26);
			((System.Windows.Forms.Control)(placeOrderButton)).TabIndex = 100;
			placeOrderButton.AdvancedButtonStyle = global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Medium;
			((System.Windows.Forms.Control)(placeOrderButton)).Text = "Place Order";
			placeOrderButton.Tooltip = null;
			placeOrderButton.TooltipSubButton = null;
			((System.Windows.Forms.Control)(placeOrderButton)).Click += new System.EventHandler(placeOrderButton_Click);
			// 
			// usersLookup
			// 
			usersLookup.HasCorrectValue = false;
			usersLookup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			usersLookup.DroppedDown = false;
			((System.Windows.Forms.Control)(usersLookup)).Location = new System.Drawing.Point(74, 0);
			((System.Windows.Forms.Control)(usersLookup)).Margin = new System.Windows.Forms.Padding(2);
			usersLookup.MaxDisplayedItems = 10;
			usersLookup.MaxDropDownWidth = 400;
			usersLookup.MinDropDownWidth = 20;
			((System.Windows.Forms.Control)(usersLookup)).MinimumSize = new System.Drawing.Size(47, 21);
			((System.Windows.Forms.Control)(usersLookup)).Name = "usersLookup";
			usersLookup.SelectedIndex = -1;
			usersLookup.SelectedInstrument = null;
			usersLookup.SelectedItem = null;
			usersLookup.SelectedItems = "";
			((System.Windows.Forms.Control)(usersLookup)).Size = new System.Drawing.Size(196, 21);
			((System.Windows.Forms.Control)(usersLookup)).TabIndex = 0;
			usersLookup.SelectedItemsChanged += new global::Localization.AccountChangedHandler(ApplyAccountChange);
			// 
			// accountLabel
			// 
			((System.Windows.Forms.Control)(accountLabel)).BackColor = System.Drawing.Color.Transparent;
			accountLabel.CustomBackColor = System.Drawing.Color.Empty;
			accountLabel.CustomForeColor = System.Drawing.Color.Empty;
			accountLabel.CustomShadowColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(accountLabel)).Location = new System.Drawing.Point(6, 2);
			((System.Windows.Forms.Control)(accountLabel)).Name = "accountLabel";
			accountLabel.ShowToolTip = false;
			((System.Windows.Forms.Control)(accountLabel)).Size = new System.Drawing.Size(83, 16);
			((System.Windows.Forms.Control)(accountLabel)).TabIndex = 100;
			((System.Windows.Forms.Control)(accountLabel)).Text = "Account:";
			((System.Windows.Forms.Label)(accountLabel)).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			accountLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			accountLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// cancelButton
			// 
			cancelButton.Checked = false;
			((System.Windows.Forms.Control)(cancelButton)).Cursor = System.Windows.Forms.Cursors.Default;
			cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			cancelButton.Group = null;
			cancelButton.Image = null;
			((System.Windows.Forms.Label)(cancelButton)).ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			cancelButton.ImageCheked = null;
			((System.Windows.Forms.LinkLabel)(cancelButton)).LinkArea = new System.Windows.Forms.LinkArea(0, 0);
			((System.Windows.Forms.Control)(cancelButton)).Location = new System.Drawing.Point(167, 5);
			cancelButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
			((System.Windows.Forms.Control)(cancelButton)).Name = "cancelButton";
			((System.Windows.Forms.Control)(cancelButton)).Size = new System.Drawing.Size(102, 26);
			((System.Windows.Forms.Control)(cancelButton)).TabIndex = 100;
			cancelButton.AdvancedButtonStyle = global::com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Medium;
			((System.Windows.Forms.Control)(cancelButton)).Text = "Cancel";
			cancelButton.Tooltip = null;
			cancelButton.TooltipSubButton = null;
			((System.Windows.Forms.Control)(cancelButton)).Click += new System.EventHandler(CancelDialog);
			// 
			// separatorPanelSymbol
			// 
			((System.Windows.Forms.Control)(separatorPanelSymbol)).BackColor = System.Drawing.Color.Red;
			((System.Windows.Forms.Control)(separatorPanelSymbol)).Location = new System.Drawing.Point(9, 55);
			((System.Windows.Forms.Control)(separatorPanelSymbol)).Name = "separatorPanelSymbol";
			((System.Windows.Forms.Control)(separatorPanelSymbol)).Size = new System.Drawing.Size(273, 2);
			((System.Windows.Forms.Control)(separatorPanelSymbol)).TabIndex = 100;
			// 
			// toAccountPanel
			// 
			((System.Windows.Forms.Control)(toAccountPanel)).Controls.Add((System.Windows.Forms.Control)(toUsersLookup));
			((System.Windows.Forms.Control)(toAccountPanel)).Controls.Add((System.Windows.Forms.Control)(toAccountLabel));
			((System.Windows.Forms.Control)(toAccountPanel)).Location = new System.Drawing.Point(32, 14);
			((System.Windows.Forms.Control)(toAccountPanel)).Name = "toAccountPanel";
			((System.Windows.Forms.Control)(toAccountPanel)).Size = new System.Drawing.Size(459, 32);
			((System.Windows.Forms.Control)(toAccountPanel)).TabIndex = 100;
			((System.Windows.Forms.Control)(toAccountPanel)).Visible = false;
			// 
			// toUsersLookup
			// 
			toUsersLookup.HasCorrectValue = false;
			toUsersLookup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			toUsersLookup.DroppedDown = false;
			((System.Windows.Forms.Control)(toUsersLookup)).Location = new System.Drawing.Point(76, 3);
			((System.Windows.Forms.Control)(toUsersLookup)).Margin = new System.Windows.Forms.Padding(2);
			toUsersLookup.MaxDisplayedItems = 10;
			toUsersLookup.MaxDropDownWidth = 400;
			toUsersLookup.MinDropDownWidth = 20;
			((System.Windows.Forms.Control)(toUsersLookup)).MinimumSize = new System.Drawing.Size(47, 21);
			((System.Windows.Forms.Control)(toUsersLookup)).Name = "toUsersLookup";
			toUsersLookup.SelectedIndex = -1;
			toUsersLookup.SelectedInstrument = null;
			toUsersLookup.SelectedItem = null;
			toUsersLookup.SelectedItems = "";
			((System.Windows.Forms.Control)(toUsersLookup)).Size = new System.Drawing.Size(199, 21);
			((System.Windows.Forms.Control)(toUsersLookup)).TabIndex = 100;
			// 
			// toAccountLabel
			// 
			((System.Windows.Forms.Control)(toAccountLabel)).BackColor = System.Drawing.Color.Transparent;
			toAccountLabel.CustomBackColor = System.Drawing.Color.Empty;
			toAccountLabel.CustomForeColor = System.Drawing.Color.Empty;
			toAccountLabel.CustomShadowColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(toAccountLabel)).Location = new System.Drawing.Point(7, 8);
			((System.Windows.Forms.Control)(toAccountLabel)).Name = "toAccountLabel";
			toAccountLabel.ShowToolTip = false;
			((System.Windows.Forms.Control)(toAccountLabel)).Size = new System.Drawing.Size(83, 16);
			((System.Windows.Forms.Control)(toAccountLabel)).TabIndex = 100;
			((System.Windows.Forms.Control)(toAccountLabel)).Text = "To Account:";
			((System.Windows.Forms.Label)(toAccountLabel)).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			toAccountLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			toAccountLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// cancelPanel
			// 
			((System.Windows.Forms.Control)(cancelPanel)).BackColor = System.Drawing.Color.Transparent;
			((System.Windows.Forms.Control)(cancelPanel)).ContextMenuStrip = (System.Windows.Forms.ContextMenuStrip)contextMenuStrip;
			((System.Windows.Forms.Control)(cancelPanel)).Controls.Add((System.Windows.Forms.Control)(labCancelInfo));
			((System.Windows.Forms.Control)(cancelPanel)).Location = new System.Drawing.Point(3, 654);
			((System.Windows.Forms.Control)(cancelPanel)).Name = "cancelPanel";
			((System.Windows.Forms.Control)(cancelPanel)).Size = new System.Drawing.Size(275, 36);
			((System.Windows.Forms.Control)(cancelPanel)).TabIndex = 100;
			((System.Windows.Forms.Control)(cancelPanel)).Visible = false;
			// 
			// labCancelInfo
			// 
			labCancelInfo.CustomBackColor = System.Drawing.Color.Empty;
			labCancelInfo.CustomForeColor = System.Drawing.Color.Empty;
			labCancelInfo.CustomShadowColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(labCancelInfo)).Location = new System.Drawing.Point(4, 7);
			((System.Windows.Forms.Control)(labCancelInfo)).Name = "labCancelInfo";
			labCancelInfo.ShowToolTip = false;
			((System.Windows.Forms.Control)(labCancelInfo)).Size = new System.Drawing.Size(157, 23);
			((System.Windows.Forms.Control)(labCancelInfo)).TabIndex = 100;
			((System.Windows.Forms.Control)(labCancelInfo)).Text = "You can define order\'s params";
			((System.Windows.Forms.Label)(labCancelInfo)).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			labCancelInfo.TextAlignment = System.Drawing.StringAlignment.Near;
			labCancelInfo.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// buttonsPanel
			// 
			buttonsPanel.Controls.Add((System.Windows.Forms.Control)(placeOrderButton));
			buttonsPanel.Controls.Add((System.Windows.Forms.Control)(cancelButton));
			buttonsPanel.Location = new System.Drawing.Point(0, 516);
			buttonsPanel.Name = "buttonsPanel";
			buttonsPanel.Size = new System.Drawing.Size(401, 111);
			buttonsPanel.TabIndex = 100;
			// 
			// panel1
			// 
			panel1.Controls.Add((System.Windows.Forms.Control)(toAccountPanel));
			panel1.Controls.Add((System.Windows.Forms.Control)(amountPanel));
			panel1.Controls.Add((System.Windows.Forms.Control)(risksPanel));
			panel1.Location = new System.Drawing.Point(334, 123);
			panel1.Name = "panel1";
			panel1.Size = new System.Drawing.Size(120, 77);
			panel1.TabIndex = 100;
			panel1.Visible = false;
			// 
			// sideLabel
			// 
			((System.Windows.Forms.Control)(sideLabel)).BackColor = System.Drawing.Color.Transparent;
			sideLabel.CustomBackColor = System.Drawing.Color.Empty;
			sideLabel.CustomForeColor = System.Drawing.Color.Empty;
			sideLabel.CustomShadowColor = System.Drawing.Color.Empty;
			((System.Windows.Forms.Control)(sideLabel)).Location = new System.Drawing.Point(-2, 133);
			((System.Windows.Forms.Control)(sideLabel)).Name = "sideLabel";
			sideLabel.ShowToolTip = false;
			((System.Windows.Forms.Control)(sideLabel)).Size = new System.Drawing.Size(83, 16);
			((System.Windows.Forms.Control)(sideLabel)).TabIndex = 100;
			((System.Windows.Forms.Control)(sideLabel)).Text = "Side:";
			((System.Windows.Forms.Label)(sideLabel)).TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			sideLabel.TextAlignment = System.Drawing.StringAlignment.Near;
			sideLabel.TextLineAlignment = System.Drawing.StringAlignment.Center;
			// 
			// NewStyleOE
			// 
			AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
			this.BackColor = System.Drawing.Color.White;
			this.ContextMenuStrip = (System.Windows.Forms.ContextMenuStrip)contextMenuStrip;
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(panel1));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(sideLabel));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(cancelPanel));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(buttonsPanel));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(separatorPanelSymbol));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(instrumentLookup));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(orderTypeList));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(usersLookup));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(symbolLabel));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(strategyLabel));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(orderTypeLabel));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(accountLabel));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(quantityBox));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(priceBox));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(tifLabel));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(tifList));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(powerOfAttorneyLabel));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(separatorPanel2));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(containerPanel));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(buySideCheckBox));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(sellSideCheckBox));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(riskDetailsPanel));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(statusPictureBox));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(optionsPanel));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(powerOfAttorneyList));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(receivedByList));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(stopLossBox));
			((System.Windows.Forms.Control)(this)).Controls.Add((System.Windows.Forms.Control)(takeProfitBox));
			((System.Windows.Forms.Control)(this)).MinimumSize = new System.Drawing.Size(235, 200);
			((System.Windows.Forms.Control)(this)).Name = "NewStyleOE";
			((System.Windows.Forms.Control)(this)).Size = new System.Drawing.Size(474, 705);
			((System.Windows.Forms.Control)(contextMenuStrip)).ResumeLayout(false);
			((System.Windows.Forms.Control)(amountPanel)).ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(butSizeSettings)).EndInit();
			((System.Windows.Forms.Control)(risksPanel)).ResumeLayout(false);
			((System.Windows.Forms.Control)(panelRiskTP)).ResumeLayout(false);
			((System.Windows.Forms.Control)(panelRiskSL)).ResumeLayout(false);
			((System.Windows.Forms.Control)(riskDetailsPanel)).ResumeLayout(false);
			((System.Windows.Forms.Control)(riskDetailsPanel)).PerformLayout();
			((System.ComponentModel.ISupportInitialize)(placeOrderButton)).EndInit();
			((System.ComponentModel.ISupportInitialize)(cancelButton)).EndInit();
			((System.Windows.Forms.Control)(toAccountPanel)).ResumeLayout(false);
			((System.Windows.Forms.Control)(cancelPanel)).ResumeLayout(false);
			buttonsPanel.ResumeLayout(false);
			panel1.ResumeLayout(false);
			((System.ComponentModel.ISupportInitialize)(statusPictureBox)).EndInit();
			this.ResumeLayout(false);
		}
	}
}
