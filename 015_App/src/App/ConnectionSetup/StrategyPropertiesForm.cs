/*
 * Shows a modal dialog for editing a strategy's properties, sorted into a main-parameters tab and
 * an inputs tab. Show closes any open copy and builds a new form, which the static instance field
 * tracks until the form closes. The constructor lays out the controls, adds the tabs, then
 * InitPanel copies each property into an editor field and builds editors per group. Apply passes
 * the whole field list back to the auto trader, while Cancel only closes.
 */
#define TRACE
#region Using directives

using com.TalnoNor.Trading.controls.AdvancedStyle;
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using TradeLogic;

#endregion

namespace App.ConnectionSetup
{
#pragma warning disable GR0007 // Class must not exceed 2000 lines of code
	public partial class StrategyPropertiesForm : AdvancedForm
	{
		private readonly AdvancedTabItem tiMainParams;
		private readonly AdvancedTabItem tiInputParams;

		/// <summary>
		/// Holds the open dialog so the next Show can close it first; OnFormClosed sets it back to
		/// null.
		/// </summary>
		private static StrategyPropertiesForm instance;

		/// <summary>
		/// One label layout shared by the editors on both tabs, so their labels line up alike.
		/// </summary>
		private readonly ControlLayout.LabelLayoutSettings FormInput2Style;
		/// <summary>
		/// Every field built from the strategy, in property order, including those of groups that
		/// get no tab; Apply sends this whole list.
		/// </summary>
		private ArrayList _parameters;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip tabStrip;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton cancelButton;
		private com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton applyButton;

		private StrategyPropertiesForm(Indicators.CustomColumnFactory strategy) : base()
		{
			this.FormInput2Style = new ControlLayout.LabelLayoutSettings()
			{
				DefaultWidth = 183,
				OffsetX = 183,
				MaxWidth = 8,
				IsRequired = true,
			};
			// The tab items below attach mainParams and inputParams, which exist only once
			// InitializeComponent has run.
			InitializeComponent();

			base.HasCaption = true;

			this.SetPadding(new Padding(8, this.Padding.Top, 8, 8));

			// MainParams tab
			tiMainParams = new AdvancedTabItem(string.Empty)
			{
				AllowClose = false,
				AllowActionButton = false,
				AttachedControl = mainParams,
			};

			// Params tab
			tiInputParams = new AdvancedTabItem(string.Empty)
			{
				AllowClose = false,
				AllowActionButton = false,
				AttachedControl = inputParams,
			};

			tabStrip.TabItems.Add(tiMainParams);
			tabStrip.TabItems.Add(tiInputParams);
			tabStrip.SelectedTabIndex = 0;

			// Must be set before InitPanel, which reads the strategy's properties through this
			// field.
			this.strategy = strategy;
			InitPanel();
			ThemeChanged();
			ApplyLocalization();
		}

		/// <summary>
		/// ShowDialog blocks until the dialog closes, so Dispose runs only after Apply or Cancel
		/// has set a DialogResult.
		/// </summary>
		public static void Show(Indicators.CustomColumnFactory strategy, Point location, System.Windows.Forms.IWin32Window owner)
		{
			instance?.Close();
			StrategyPropertiesForm dialog = new StrategyPropertiesForm(strategy)
			{
				StartPosition = System.Windows.Forms.FormStartPosition.Manual,
				Location = location

			};
			instance = dialog;
			dialog.ShowDialog(owner);
			dialog.Dispose();
		}

		protected override void OnFormClosed(FormClosedEventArgs e)
		{
			base.OnFormClosed(e);
			// Cleared here so a later Show does not try to close a form that is already closed.
			instance = null;
		}

		private void InitPanel()
		{
			// The editors are built over settings fields: each of the strategy's properties is copied into one through
			// its saved form, in the group the auto trader gives it.
			_parameters = new ArrayList();
			foreach (global::Charting.DynProperty property in App.AutoTrading.AutoTradingPanel.GetStrategyProperties(strategy))
				_parameters.Add(new AppPaths.ConnectionField(property.ToXmlNode()) { Group = property.Group });
			ArrayList mainParamsGroup = new ArrayList();
			ArrayList inputsGroup = new ArrayList();

			for (int i = 0; i < _parameters.Count; i++)
			{
				// Entries that are not properties are skipped for display but stay in
				// _parameters, which Apply writes back whole.
				if (!(_parameters[i] is AppPaths.ConnectionField goParam)) continue;

				if (goParam.Group == "6_main_params")
					mainParamsGroup.Add(_parameters[i]);

				else if (goParam.Group == "2_input")
					inputsGroup.Add(_parameters[i]);
			}

			// A tab with no fields is hidden; if neither group has entries, both tabs are hidden
			// and only the buttons remain.
			bool hasMainParams = mainParamsGroup.Count > 0;
			bool hasInputs = inputsGroup.Count > 0;

			tiMainParams.Visible = hasMainParams;
			tiInputParams.Visible = hasInputs;

			if (hasMainParams)
			{
				App.Binding.PropertiesForm.BuildPropertyControls(mainParams, mainParamsGroup, null, null, false, true,
					false, -1, FormInput2Style, 8, 8);
			}

			if (hasInputs)
			{
				App.Binding.PropertiesForm.BuildPropertyControls(inputParams, inputsGroup, null, null, false, true,
					false, -1, FormInput2Style, 8, 8);
			}
		}

		private void applyButton_Click(object sender, EventArgs e)
		{
			// Edits made in the editors reach the strategy only through this call; setting
			// DialogResult afterwards closes the modal dialog.
			App.AutoTrading.AutoTradingPanel.ApplyStrategyProperties(strategy, _parameters);
			this.DialogResult = System.Windows.Forms.DialogResult.OK;
		}

		private void cancelButton_Click(object sender, EventArgs e)
		{
			// Closes without calling ApplyStrategyProperties, so the strategy is left unchanged.
			this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
		}

		public override void ThemeChanged()
		{
			base.ThemeChanged();

			this.Font = ThemeManager.GetCurrent().GetFonts().GetControlFont();

            tabStrip?.ThemeChanged();

			// ThemeChanged runs from the constructor after InitializeComponent, so both parameter
			// panels already exist.
			if (mainPanel != null)
			{
				Color backColor = ThemeManager.GetCurrent().ActiveTheme.Colors.Window_BackgroundColor;
				inputParams.SetBackColor(backColor);
				mainParams.SetBackColor(backColor);
			}
		}

		public void ApplyLocalization()
		{
			this.Text = global::Charting.Localization2.Translate("screens.StrategyPropertiesScreen.Title");

			if (tiMainParams != null)
				tiMainParams.Text = global::Charting.Localization2.Translate("builder.panel.properties.Main parameters");

			if (tiInputParams != null)
				tiInputParams.Text = global::Charting.Localization2.Translate("builder.panel.properties.Strategy inputs");

			if (applyButton != null)
				applyButton.Text = global::Charting.Localization2.Translate("panels.AutoTradingPanel.Apply");

			if (cancelButton != null)
				cancelButton.Text = global::Charting.Localization2.Translate("panels.AutoTradingPanel.Cancel");
		}

        #region designer code

        /// <summary>
        /// The tab strip is added after the two Fill panels, so WinForms docks it to the top edge
        /// first and the panels fill the rest. Both buttons keep DialogResult None, so the Click
        /// handlers alone decide the result.
        /// </summary>
        private void InitializeComponent()
        {
            this.mainPanel = new AdvancedControls.AdvancedPanel();
            this.mainParams = new Forms2.ScrollablePanel();
            this.inputParams = new Forms2.ScrollablePanel();
            this.tabStrip = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStrip();
            this.buttonsPanel = new AdvancedControls.AdvancedPanel();
            this.cancelButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.applyButton = new com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButton();
            this.mainPanel.SuspendLayout();
            this.buttonsPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.applyButton)).BeginInit();
            this.SuspendLayout();
            // 
            // mainPanel
            // 
            this.mainPanel.Controls.Add(this.mainParams);
            this.mainPanel.Controls.Add(this.inputParams);
            this.mainPanel.Controls.Add(this.tabStrip);
            this.mainPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainPanel.Padding = new System.Windows.Forms.Padding(1, 0, 1, 1);
            this.mainPanel.Location = new System.Drawing.Point(2, 2);
            this.mainPanel.Name = "mainPanel";
            this.mainPanel.Size = new System.Drawing.Size(408, 207);
            this.mainPanel.TabIndex = 0;
            // 
            // mainParams
            // 
            this.mainParams.AutoScroll = true;
            this.mainParams.Dock = System.Windows.Forms.DockStyle.Fill;
            this.mainParams.Location = new System.Drawing.Point(0, 25);
            this.mainParams.Margin = new System.Windows.Forms.Padding(0);
            this.mainParams.Name = "mainParams";
            this.mainParams.Size = new System.Drawing.Size(408, 182);
            this.mainParams.TabIndex = 1;
            // 
            // inputParams
            // 
            this.inputParams.AutoScroll = true;
            this.inputParams.Dock = System.Windows.Forms.DockStyle.Fill;
            this.inputParams.Location = new System.Drawing.Point(0, 25);
            this.inputParams.Margin = new System.Windows.Forms.Padding(0);
            this.inputParams.Padding = new System.Windows.Forms.Padding(0, 0, 0, 1);
            this.inputParams.Name = "inputParams";
            this.inputParams.Size = new System.Drawing.Size(408, 182);
            this.inputParams.TabIndex = 3;
            // 
            // tabStrip
            // 
            this.tabStrip.Dock = System.Windows.Forms.DockStyle.Top;
            this.tabStrip.ForeColor = System.Drawing.Color.FromArgb(119, 119, 119);
            this.tabStrip.Location = new System.Drawing.Point(0, 0);
            this.tabStrip.Margin = new System.Windows.Forms.Padding(0);
            this.tabStrip.Name = "tabStrip";
            this.tabStrip.SelectedTabIndex = -1;
            this.tabStrip.SelectedTabItem = null;
            this.tabStrip.ShowTooltips = false;
            this.tabStrip.Size = new System.Drawing.Size(408, 25);
            this.tabStrip.addButton.Visible = false;
            this.tabStrip.DrawBottomLine = true;
            this.tabStrip.TabIndex = 0;
            this.tabStrip.AdvancedTabStripStyle = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedTabStripStyle.Standard;
            this.tabStrip.Text = "advancedTabStrip1";
            this.tabStrip.TooltipDirection = AdvancedControls.TooltipPlacement.Right;
            // 
            // buttonsPanel
            // 
            this.buttonsPanel.Controls.Add(this.cancelButton);
            this.buttonsPanel.Controls.Add(this.applyButton);
            this.buttonsPanel.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.buttonsPanel.Location = new System.Drawing.Point(2, 209);
            this.buttonsPanel.Name = "buttonsPanel";
            this.buttonsPanel.Size = new System.Drawing.Size(408, 36);
            this.buttonsPanel.TabIndex = 1;
            // 
            // cancelButton
            // 
            this.cancelButton.Checked = false;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.cancelButton.Group = null;
            this.cancelButton.Image = null;
            this.cancelButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.cancelButton.ImageCheked = null;
            this.cancelButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.cancelButton.Location = new System.Drawing.Point(201, 9);
            this.cancelButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.NotAllowedReasonMainButtons = null;
            this.cancelButton.Size = new System.Drawing.Size(115, 27);
            this.cancelButton.TabIndex = 1;
            this.cancelButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.ToolStripItemGroupIndex = -1;
            this.cancelButton.ToolStripItemText = "cancelButton";
            this.cancelButton.Tooltip = null;
            this.cancelButton.TooltipDirection = AdvancedControls.TooltipPlacement.Right;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // applyButton
            // 
            this.applyButton.Checked = false;
            this.applyButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.applyButton.Group = null;
            this.applyButton.Image = null;
            this.applyButton.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.applyButton.ImageCheked = null;
            this.applyButton.LinkArea = new System.Windows.Forms.LinkArea(0, 0);
            this.applyButton.Location = new System.Drawing.Point(79, 9);
            this.applyButton.MinimumDropDownSize = new System.Drawing.Size(0, 0);
            this.applyButton.Name = "applyButton";
            this.applyButton.NotAllowedReasonMainButtons = null;
            this.applyButton.Size = new System.Drawing.Size(115, 27);
            this.applyButton.TabIndex = 0;
            this.applyButton.Style = com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedButtonStyle.Standard;
            this.applyButton.Text = "Apply";
            this.applyButton.ToolStripItemGroupIndex = -1;
            this.applyButton.ToolStripItemText = "applyButton";
            this.applyButton.Tooltip = null;
            this.applyButton.TooltipDirection = AdvancedControls.TooltipPlacement.Right;
            this.applyButton.Click += new System.EventHandler(this.applyButton_Click);
            // 
            // StrategyPropertiesScreen
            // 
            this.ClientSize = new System.Drawing.Size(412, 205);
            this.Controls.Add(this.mainPanel);
            this.Controls.Add(this.buttonsPanel);
            this.Name = "StrategyPropertiesScreen";
            this.mainPanel.ResumeLayout(false);
            this.buttonsPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.cancelButton)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.applyButton)).EndInit();
            this.ResumeLayout(false);

        }

        #endregion
    }
#pragma warning restore GR0007 // Class must not exceed 2000 lines of code
}
