using System;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using Controls2;
using AccountLookup;
using QuickTableControls;

namespace Screens
{
    [ScreenName("TimeFramePropertiesPanel")]
    public partial class TimeFramePropertiesPanel : AdvancedPanel
    {
        /// <summary>
        /// Builds every bar-type panel docked Fill on one form; only one is meant to be visible at
        /// a time.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            new ColumnMonitor();
            aggregationTypePanel = new AdvancedPanel();
            aggregationTypeLabel = new AdvancedLabel();
            tickPanel = new AdvancedPanel();
            heikenAshiPanel = new AdvancedPanel();
            timeHeikenAshiComboBox = new AdvancedComboBox();
            timeHeikenAshiNumeric = new AdvancedControls.NumericControl();
            timeHeikenAshiNumericLabel = new AdvancedLabel();
            timeHeikenAshiComboLabel = new AdvancedLabel();
            tickValueNumeric = new AdvancedControls.NumericControl();
            tickValueLabel = new AdvancedLabel();
            timePanel = new AdvancedPanel();
            timeBuildFromComboBox = new AdvancedComboBox();
            timeValueNumeric = new AdvancedControls.NumericControl();
            timeValueLabel = new AdvancedLabel();
            timeBuildFromLabel = new AdvancedLabel();
            rangePanel = new AdvancedPanel();
            volumeRangePanel = new AdvancedPanel();
            rangeValueNumeric = new AdvancedControls.NumericControl();
            rangeValueLabel = new AdvancedLabel();
            volumeRangeValueNumeric = new AdvancedControls.NumericControl();
            volumeRangeValueLabel = new AdvancedLabel();
            renkoNewPanel = new AdvancedPanel();
            renkoStyleComboBox = new AdvancedComboBox();
            renkoBuildFromComboBox = new AdvancedComboBox();
            renkoReversalNumeric = new AdvancedControls.NumericControl();
            renkoValueNumeric = new AdvancedControls.NumericControl();
            renkoNewExtensionNumeric = new AdvancedControls.NumericControl();
            renkoExtensionNumeric = new AdvancedControls.NumericControl();
            renkoStyleLabel = new AdvancedLabel();
            renkoExtensionLabel = new AdvancedLabel();
            renkoNewExtensionLabel = new AdvancedLabel();
            renkoReversalLabel = new AdvancedLabel();
            renkoValueLabel = new AdvancedLabel();
            renkoBuildFromLabel = new AdvancedLabel();
            kagiPanel = new AdvancedPanel();
            kagiBuildFromComboBox = new AdvancedComboBox();
            kagiReversalNumeric = new AdvancedControls.NumericControl();
            kagiValueNumeric = new AdvancedControls.NumericControl();
            kagiReversalLabel = new AdvancedLabel();
            kagiValueLabel = new AdvancedLabel();
            kagiBuildFromLabel = new AdvancedLabel();
            pnfPanel = new AdvancedPanel();
            pnfStyleComboBox = new AdvancedComboBox();
            pnfBuildFromComboBox = new AdvancedComboBox();
            pnfReversalNumeric = new AdvancedControls.NumericControl();
            pnfValueNumeric = new AdvancedControls.NumericControl();
            pnfStyleLabel = new AdvancedLabel();
            pnfReversalLabel = new AdvancedLabel();
            pnfValueLabel = new AdvancedLabel();
            pnfBuildFromLabel = new AdvancedLabel();
            pnfBoxNumeric = new AdvancedControls.NumericControl();
            pnfBoxLabel = new AdvancedLabel();
            lineBreakPanel = new AdvancedPanel();
            lineBreakBuildFromComboBox = new AdvancedComboBox();
            lineBreakLinesNumeric = new AdvancedControls.NumericControl();
            lineBreakValueNumeric = new AdvancedControls.NumericControl();
            lineBreakLinesLabel = new AdvancedLabel();
            lineBreakValueLabel = new AdvancedLabel();
            lineBreakBuildFromLabel = new AdvancedLabel();
            volumePanel = new AdvancedPanel();
            volumeValueNumeric = new AdvancedControls.NumericControl();
            volumeValueLabel = new AdvancedLabel();
            clusterPanel = new AdvancedPanel();
            clusterPar2ComboBox = new AdvancedComboBox();
            clusterPar2Label = new AdvancedLabel();
            clusterPar1ComboBox = new AdvancedComboBox();
            clusterPar1Label = new AdvancedLabel();
            clusterBuyerSellerLabel = new AdvancedLabel();
            clusterBuyerSellerSelector = new MultiCheckBoxSelector(null, null, null);
            setPercentageLabel = new AdvancedLabel();
            setPercentageNumeric = new AdvancedControls.NumericControl();
            minDifferenceLabel = new AdvancedLabel();
            minDifferenceNumeric = new AdvancedControls.NumericControl();
            clusterDataTypeComboBox = new AdvancedComboBox();
            clusterValueNumeric = new AdvancedControls.NumericControl();
            clusterBuildFromComboBox = new AdvancedComboBox();
            clusterDataTypeLabel = new AdvancedLabel();
            clusterValueLabel = new AdvancedLabel();
            clusterBuildFromLabel = new AdvancedLabel();
            aggregationStyleComboBox = new AdvancedComboBox();
            marketProfilePanel = new AdvancedPanel();
            mpBuildFromValueNumeric = new AdvancedControls.NumericControl();
            mpBuildFromValueLabel = new AdvancedLabel();
            mpBuildFromComboBox = new AdvancedComboBox();
            mpBasedOnValueNumeric = new AdvancedControls.NumericControl();
            mpBasedOnComboBox = new AdvancedComboBox();
            mpBuildFromLabel = new AdvancedLabel();
            mpBasedOnValueLabel = new AdvancedLabel();
            mpBasedOnLabel = new AdvancedLabel();
            level2SurfaceCheckBox = new AdvancedCheckBox();
            volumeDotsCheckBox = new AdvancedCheckBox();
            showWicksCheckBox = new AdvancedCheckBox();
            buildCurrentBarCheckBox = new AdvancedCheckBox();
            newBoxOnBreakCheckBox = new AdvancedCheckBox();
            tickPanel.SuspendLayout();
            heikenAshiPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)timeHeikenAshiNumeric).BeginInit();
            ((System.ComponentModel.ISupportInitialize)tickValueNumeric).BeginInit();
            timePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)timeValueNumeric).BeginInit();
            rangePanel.SuspendLayout();
            volumeRangePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)rangeValueNumeric).BeginInit();
            renkoNewPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)renkoReversalNumeric).BeginInit();
            ((System.ComponentModel.ISupportInitialize)renkoValueNumeric).BeginInit();
            kagiPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)kagiReversalNumeric).BeginInit();
            ((System.ComponentModel.ISupportInitialize)kagiValueNumeric).BeginInit();
            pnfPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)pnfReversalNumeric).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pnfValueNumeric).BeginInit();
            ((System.ComponentModel.ISupportInitialize)pnfBoxNumeric).BeginInit();
            lineBreakPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)lineBreakLinesNumeric).BeginInit();
            ((System.ComponentModel.ISupportInitialize)lineBreakValueNumeric).BeginInit();
            volumePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)volumeValueNumeric).BeginInit();
            clusterPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)clusterValueNumeric).BeginInit();
            marketProfilePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)mpBuildFromValueNumeric).BeginInit();
            ((System.ComponentModel.ISupportInitialize)mpBasedOnValueNumeric).BeginInit();
            aggregationTypePanel.SuspendLayout();
            SuspendLayout();
            // 
            // aggregationTypeLabel
            // 
            aggregationTypeLabel.AutoSize = true;
            aggregationTypeLabel.CustomBackColor = Color.Empty;
            aggregationTypeLabel.CustomForeColor = Color.Empty;
            aggregationTypeLabel.CustomShadowColor = Color.Empty;
            aggregationTypeLabel.Location = new System.Drawing.Point(7, 9);
            aggregationTypeLabel.ShowToolTip = false;
            aggregationTypeLabel.Size = new System.Drawing.Size(93, 14);
            aggregationTypeLabel.TabIndex = 0;
            aggregationTypeLabel.Text = "aggregation type label";
            aggregationTypeLabel.TextAlign = ContentAlignment.MiddleLeft;
            aggregationTypeLabel.TextAlignment = StringAlignment.Near;
            aggregationTypeLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // aggregationStyleComboBox
            // 
            aggregationStyleComboBox.Location = new System.Drawing.Point(132, 6);
            aggregationStyleComboBox.Size = new System.Drawing.Size(98, 25);
            // 
            // aggregationTypePanel
            // 
            aggregationTypePanel.Dock = DockStyle.Top;
            aggregationTypePanel.Height = 31;
            aggregationTypePanel.Controls.Add(aggregationStyleComboBox);
            aggregationTypePanel.Controls.Add(aggregationTypeLabel);
            // 
            // showWicksCheckBox
            // 
            showWicksCheckBox.Location = new System.Drawing.Point(7, 31);
            showWicksCheckBox.Name = "renkoNew_show_wicks_checkBox";
            showWicksCheckBox.Size = new System.Drawing.Size(180, 21);
            showWicksCheckBox.Text = "Show wicks";
            showWicksCheckBox.Checked = false;
            // 
            // buildCurrentBarCheckBox
            // 
            buildCurrentBarCheckBox.Location = new System.Drawing.Point(7, 31);
            buildCurrentBarCheckBox.Name = "renkoNew_show_uncompleted_bar_checkBox";
            buildCurrentBarCheckBox.Size = new System.Drawing.Size(180, 21);
            buildCurrentBarCheckBox.Text = "Build Current Bar";
            buildCurrentBarCheckBox.Checked = false;
            // 
            // newBoxOnBreakCheckBox
            // 
            newBoxOnBreakCheckBox.Location = new System.Drawing.Point(7, 31);
            newBoxOnBreakCheckBox.Name = "renko_new_box_on_break";
            newBoxOnBreakCheckBox.Size = new System.Drawing.Size(180, 21);
            newBoxOnBreakCheckBox.Text = "New box on break";
            newBoxOnBreakCheckBox.Checked = false;
            // 
            // level2SurfaceCheckBox
            // 
            level2SurfaceCheckBox.Location = new System.Drawing.Point(7, 31);
            level2SurfaceCheckBox.Name = "mdOnChartCheckBox";
            level2SurfaceCheckBox.Size = new System.Drawing.Size(180, 21);
            level2SurfaceCheckBox.Text = "Level 2 surface";
            level2SurfaceCheckBox.Checked = false;
            // 
            // volumeDotsCheckBox
            // 
            volumeDotsCheckBox.Location = new System.Drawing.Point(7, 56);
            volumeDotsCheckBox.Name = "volumeDotsOnChartCheckBox";
            volumeDotsCheckBox.Size = new System.Drawing.Size(180, 21);
            volumeDotsCheckBox.Text = "Volume dots";
            volumeDotsCheckBox.Checked = false;
            // 
            // tickPanel
            // 
            tickPanel.Controls.Add(tickValueNumeric);
            tickPanel.Controls.Add(tickValueLabel);
            tickPanel.Controls.Add(level2SurfaceCheckBox);
            tickPanel.Controls.Add(volumeDotsCheckBox);
            tickPanel.Location = new System.Drawing.Point(1017, 8);
            tickPanel.Dock = DockStyle.Fill;
            tickPanel.AutoSize = true;
            tickPanel.Name = "tickPanel";
            tickPanel.Size = new System.Drawing.Size(190, 192);
            tickPanel.TabIndex = 3;
            // 
            // heikenAshiPanel
            // 
            heikenAshiPanel.Dock = DockStyle.Fill;
            heikenAshiPanel.Controls.Add(timeHeikenAshiComboBox);
            heikenAshiPanel.Controls.Add(timeHeikenAshiNumeric);
            heikenAshiPanel.Controls.Add(timeHeikenAshiNumericLabel);
            heikenAshiPanel.Controls.Add(timeHeikenAshiComboLabel);
            heikenAshiPanel.Location = new System.Drawing.Point(20, 41);
            heikenAshiPanel.Name = "heikenAshiPanel";
            heikenAshiPanel.Size = new System.Drawing.Size(190, 192);
            heikenAshiPanel.TabIndex = 7;
            // 
            // timeHeikenAshiComboBox
            // 
            timeHeikenAshiComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            timeHeikenAshiComboBox.DroppedDown = false;
            timeHeikenAshiComboBox.Location = new System.Drawing.Point(132, 6);
            timeHeikenAshiComboBox.MaxDisplayedItems = 10;
            timeHeikenAshiComboBox.MaxDropDownWidth = 400;
            timeHeikenAshiComboBox.MinDropDownWidth = 20;
            timeHeikenAshiComboBox.Name = "timeHeikenAshiComboBox";
            timeHeikenAshiComboBox.SelectedIndex = -1;
            timeHeikenAshiComboBox.SelectedItem = null;
            timeHeikenAshiComboBox.Size = new System.Drawing.Size(98, 25);
            timeHeikenAshiComboBox.TabIndex = 2;
            timeHeikenAshiComboBox.UseVisualStyleBackColor = true;
            timeHeikenAshiComboBox.SelectedIndexChanged += new EventHandler(UpdateBrickSize);
            // 
            // timeHeikenAshiNumeric
            // 
            timeHeikenAshiNumeric.Increment = 1M;
            timeHeikenAshiNumeric.ShowControlButtons = true;
            timeHeikenAshiNumeric.WheelIncrement = 1M;
            timeHeikenAshiNumeric.CustomBorderColor = Color.Empty;
            timeHeikenAshiNumeric.EvenOddMode = EvenOddMode.OddMode;
            timeHeikenAshiNumeric.Increment = 1M;
            timeHeikenAshiNumeric.Location = new System.Drawing.Point(132, 36);
            timeHeikenAshiNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            timeHeikenAshiNumeric.Maximum = 10000M;
            timeHeikenAshiNumeric.Minimum = 0M;
            timeHeikenAshiNumeric.Name = "timeHeikenAshiNumeric";
            timeHeikenAshiNumeric.Size = new System.Drawing.Size(98, 25);
            timeHeikenAshiNumeric.TabIndex = 1;
            // 
            // timeHeikenAshiNumericLabel
            // 
            timeHeikenAshiNumericLabel.AutoSize = true;
            timeHeikenAshiNumericLabel.CustomBackColor = Color.Empty;
            timeHeikenAshiNumericLabel.CustomForeColor = Color.Empty;
            timeHeikenAshiNumericLabel.CustomShadowColor = Color.Empty;
            timeHeikenAshiNumericLabel.Location = new System.Drawing.Point(7, 39);
            timeHeikenAshiNumericLabel.Name = "timeHeikenAshiNumericLabel";
            timeHeikenAshiNumericLabel.ShowToolTip = false;
            timeHeikenAshiNumericLabel.Size = new System.Drawing.Size(100, 14);
            timeHeikenAshiNumericLabel.TabIndex = 0;
            timeHeikenAshiNumericLabel.Text = "value heiken ashi";
            timeHeikenAshiNumericLabel.TextAlign = ContentAlignment.MiddleLeft;
            timeHeikenAshiNumericLabel.TextAlignment = StringAlignment.Near;
            timeHeikenAshiNumericLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // timeHeikenAshiComboLabel
            // 
            timeHeikenAshiComboLabel.AutoSize = true;
            timeHeikenAshiComboLabel.CustomBackColor = Color.Empty;
            timeHeikenAshiComboLabel.CustomForeColor = Color.Empty;
            timeHeikenAshiComboLabel.CustomShadowColor = Color.Empty;
            timeHeikenAshiComboLabel.Location = new System.Drawing.Point(7, 10);
            timeHeikenAshiComboLabel.Name = "timeHeikenAshiComboLabel";
            timeHeikenAshiComboLabel.ShowToolTip = false;
            timeHeikenAshiComboLabel.Size = new System.Drawing.Size(96, 14);
            timeHeikenAshiComboLabel.TabIndex = 0;
            timeHeikenAshiComboLabel.Text = "time heiken ashi";
            timeHeikenAshiComboLabel.TextAlign = ContentAlignment.MiddleLeft;
            timeHeikenAshiComboLabel.TextAlignment = StringAlignment.Near;
            timeHeikenAshiComboLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // tickValueNumeric
            // 
            tickValueNumeric.Increment = 1M;
            tickValueNumeric.ShowControlButtons = true;
            tickValueNumeric.WheelIncrement = 1M;
            tickValueNumeric.CustomBorderColor = Color.Empty;
            tickValueNumeric.EvenOddMode = EvenOddMode.OddMode;
            tickValueNumeric.Increment = 1M;
            tickValueNumeric.Location = new System.Drawing.Point(132, 6);
            tickValueNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            tickValueNumeric.Maximum = 10000M;
            tickValueNumeric.Minimum = 0M;
            tickValueNumeric.Name = "tick_value_numeric";
            tickValueNumeric.Size = new System.Drawing.Size(98, 25);
            tickValueNumeric.TabIndex = 1;
            tickValueNumeric.InnerNumeric.ValueChanged += new EventHandler(HandleVisibilityChanged);
            // 
            // tickValueLabel
            // 
            tickValueLabel.AutoSize = true;
            tickValueLabel.CustomBackColor = Color.Empty;
            tickValueLabel.CustomForeColor = Color.Empty;
            tickValueLabel.CustomShadowColor = Color.Empty;
            tickValueLabel.Location = new System.Drawing.Point(7, 9);
            tickValueLabel.Name = "tick_value_label";
            tickValueLabel.ShowToolTip = false;
            tickValueLabel.Size = new System.Drawing.Size(93, 14);
            tickValueLabel.TabIndex = 0;
            tickValueLabel.Text = "tick_value_label";
            tickValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            tickValueLabel.TextAlignment = StringAlignment.Near;
            tickValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // timePanel
            // 
            timePanel.Controls.Add(timeBuildFromComboBox);
            timePanel.Controls.Add(timeValueNumeric);
            timePanel.Controls.Add(timeValueLabel);
            timePanel.Controls.Add(timeBuildFromLabel);
            timePanel.Location = new System.Drawing.Point(890, 8);
            timePanel.Dock = DockStyle.Fill;
            timePanel.Name = "timePanel";
            timePanel.Size = new System.Drawing.Size(190, 192);
            timePanel.TabIndex = 3;
            // 
            // timeBuildFromComboBox
            // 
            timeBuildFromComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            timeBuildFromComboBox.DroppedDown = false;
            timeBuildFromComboBox.Location = new System.Drawing.Point(132, 6);
            timeBuildFromComboBox.MaxDisplayedItems = 10;
            timeBuildFromComboBox.MaxDropDownWidth = 400;
            timeBuildFromComboBox.MinDropDownWidth = 20;
            timeBuildFromComboBox.Name = "time_buildFrom_comboBox";
            timeBuildFromComboBox.SelectedIndex = -1;
            timeBuildFromComboBox.SelectedItem = null;
            timeBuildFromComboBox.Size = new System.Drawing.Size(98, 25);
            timeBuildFromComboBox.TabIndex = 2;
            timeBuildFromComboBox.UseVisualStyleBackColor = true;
            // 
            // timeValueNumeric
            // 
            timeValueNumeric.Increment = 1M;
            timeValueNumeric.ShowControlButtons = true;
            timeValueNumeric.WheelIncrement = 1M;
            timeValueNumeric.CustomBorderColor = Color.Empty;
            timeValueNumeric.EvenOddMode = EvenOddMode.OddMode;
            timeValueNumeric.Increment = 1M;
            timeValueNumeric.Location = new System.Drawing.Point(132, 36);
            timeValueNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            timeValueNumeric.Maximum = 10000M;
            timeValueNumeric.Minimum = 0M;
            timeValueNumeric.Name = "time_value_numeric";
            timeValueNumeric.Size = new System.Drawing.Size(98, 25);
            timeValueNumeric.TabIndex = 1;
            // 
            // timeValueLabel
            // 
            timeValueLabel.AutoSize = true;
            timeValueLabel.CustomBackColor = Color.Empty;
            timeValueLabel.CustomForeColor = Color.Empty;
            timeValueLabel.CustomShadowColor = Color.Empty;
            timeValueLabel.Location = new System.Drawing.Point(7, 39);
            timeValueLabel.Name = "time_value_label";
            timeValueLabel.ShowToolTip = false;
            timeValueLabel.Size = new System.Drawing.Size(98, 14);
            timeValueLabel.TabIndex = 0;
            timeValueLabel.Text = "time_value_label";
            timeValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            timeValueLabel.TextAlignment = StringAlignment.Near;
            timeValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // timeBuildFromLabel
            // 
            timeBuildFromLabel.AutoSize = true;
            timeBuildFromLabel.CustomBackColor = Color.Empty;
            timeBuildFromLabel.CustomForeColor = Color.Empty;
            timeBuildFromLabel.CustomShadowColor = Color.Empty;
            timeBuildFromLabel.Location = new System.Drawing.Point(7, 10);
            timeBuildFromLabel.Name = "time_buildFrom_label";
            timeBuildFromLabel.ShowToolTip = false;
            timeBuildFromLabel.Size = new System.Drawing.Size(122, 14);
            timeBuildFromLabel.TabIndex = 0;
            timeBuildFromLabel.Text = "time_buildFrom_label";
            timeBuildFromLabel.TextAlign = ContentAlignment.MiddleLeft;
            timeBuildFromLabel.TextAlignment = StringAlignment.Near;
            timeBuildFromLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // rangePanel
            // 
            rangePanel.Controls.Add(rangeValueNumeric);
            rangePanel.Controls.Add(rangeValueLabel);
            rangePanel.Location = new System.Drawing.Point(765, 8);
            rangePanel.Dock = DockStyle.Fill;
            rangePanel.Name = "rangePanel";
            rangePanel.Size = new System.Drawing.Size(190, 192);
            rangePanel.TabIndex = 3;
            // 
            // volumeRangePanel
            // 
            volumeRangePanel.Controls.Add(volumeRangeValueNumeric);
            volumeRangePanel.Controls.Add(volumeRangeValueLabel);
            volumeRangePanel.Location = new System.Drawing.Point(765, 8);
            volumeRangePanel.Dock = DockStyle.Fill;
            volumeRangePanel.Name = "volumeRangePanel";
            volumeRangePanel.Size = new System.Drawing.Size(190, 192);
            volumeRangePanel.TabIndex = 10;
            // 
            // volumeRangeValueNumeric
            // 
            volumeRangeValueNumeric.Increment = 1M;
            volumeRangeValueNumeric.ShowControlButtons = true;
            volumeRangeValueNumeric.WheelIncrement = 1M;
            volumeRangeValueNumeric.CustomBorderColor = Color.Empty;
            volumeRangeValueNumeric.EvenOddMode = EvenOddMode.OddMode;
            volumeRangeValueNumeric.Increment = 1M;
            volumeRangeValueNumeric.Location = new System.Drawing.Point(132, 6);
            volumeRangeValueNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            volumeRangeValueNumeric.Maximum = 1000000M;
            volumeRangeValueNumeric.Minimum = 0M;
            volumeRangeValueNumeric.Name = "range_value_numeric";
            volumeRangeValueNumeric.Size = new System.Drawing.Size(98, 25);
            volumeRangeValueNumeric.TabIndex = 1;
            // 
            // rangeValueNumeric
            // 
            rangeValueNumeric.Increment = 1M;
            rangeValueNumeric.ShowControlButtons = true;
            rangeValueNumeric.WheelIncrement = 1M;
            rangeValueNumeric.CustomBorderColor = Color.Empty;
            rangeValueNumeric.EvenOddMode = EvenOddMode.OddMode;
            rangeValueNumeric.Increment = 1M;
            rangeValueNumeric.Location = new System.Drawing.Point(132, 6);
            rangeValueNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            rangeValueNumeric.Maximum = 1000M;
            rangeValueNumeric.Minimum = 0M;
            rangeValueNumeric.Name = "range_value_numeric";
            rangeValueNumeric.Size = new System.Drawing.Size(98, 25);
            rangeValueNumeric.TabIndex = 1;
            // 
            // rangeValueLabel
            // 
            rangeValueLabel.AutoSize = true;
            rangeValueLabel.CustomBackColor = Color.Empty;
            rangeValueLabel.CustomForeColor = Color.Empty;
            rangeValueLabel.CustomShadowColor = Color.Empty;
            rangeValueLabel.Location = new System.Drawing.Point(7, 9);
            rangeValueLabel.Name = "range_value_label";
            rangeValueLabel.ShowToolTip = false;
            rangeValueLabel.Size = new System.Drawing.Size(105, 14);
            rangeValueLabel.TabIndex = 0;
            rangeValueLabel.Text = "range_value_label";
            rangeValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            rangeValueLabel.TextAlignment = StringAlignment.Near;
            rangeValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // volumeRangeValueLabel
            // 
            volumeRangeValueLabel.AutoSize = true;
            volumeRangeValueLabel.CustomBackColor = Color.Empty;
            volumeRangeValueLabel.CustomForeColor = Color.Empty;
            volumeRangeValueLabel.CustomShadowColor = Color.Empty;
            volumeRangeValueLabel.Location = new System.Drawing.Point(7, 9);
            volumeRangeValueLabel.Name = "volumeRange_value_label";
            volumeRangeValueLabel.ShowToolTip = false;
            volumeRangeValueLabel.Size = new System.Drawing.Size(105, 14);
            volumeRangeValueLabel.TabIndex = 0;
            volumeRangeValueLabel.Text = "volumeRange_value_label";
            volumeRangeValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            volumeRangeValueLabel.TextAlignment = StringAlignment.Near;
            volumeRangeValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // renkoNewPanel
            // 
            renkoNewPanel.Controls.Add(newBoxOnBreakCheckBox);
            renkoNewPanel.Controls.Add(buildCurrentBarCheckBox);
            renkoNewPanel.Controls.Add(showWicksCheckBox);
            renkoNewPanel.Controls.Add(renkoNewExtensionNumeric);
            renkoNewPanel.Controls.Add(renkoExtensionNumeric);
            renkoNewPanel.Controls.Add(renkoExtensionLabel);
            renkoNewPanel.Controls.Add(renkoNewExtensionLabel);
            renkoNewPanel.Controls.Add(renkoStyleComboBox);
            renkoNewPanel.Controls.Add(renkoBuildFromComboBox);
            renkoNewPanel.Controls.Add(renkoReversalNumeric);
            renkoNewPanel.Controls.Add(renkoValueNumeric);
            renkoNewPanel.Controls.Add(renkoStyleLabel);
            renkoNewPanel.Controls.Add(renkoReversalLabel);
            renkoNewPanel.Controls.Add(renkoValueLabel);
            renkoNewPanel.Controls.Add(renkoBuildFromLabel);
            renkoNewPanel.Location = new System.Drawing.Point(637, 8);
            renkoNewPanel.Dock = DockStyle.Fill;
            renkoNewPanel.Name = "renkoNewPanel";
            renkoNewPanel.Size = new System.Drawing.Size(190, 218);
            renkoNewPanel.TabIndex = 3;
            // 
            // renkoStyleComboBox
            // 
            renkoStyleComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            renkoStyleComboBox.DroppedDown = false;
            renkoStyleComboBox.Location = new System.Drawing.Point(132, 96);
            renkoStyleComboBox.MaxDisplayedItems = 10;
            renkoStyleComboBox.MaxDropDownWidth = 400;
            renkoStyleComboBox.MinDropDownWidth = 20;
            renkoStyleComboBox.Name = "renko_style_comboBox";
            renkoStyleComboBox.SelectedIndex = -1;
            renkoStyleComboBox.SelectedItem = null;
            renkoStyleComboBox.Size = new System.Drawing.Size(98, 25);
            renkoStyleComboBox.TabIndex = 2;
            renkoStyleComboBox.UseVisualStyleBackColor = true;
            renkoStyleComboBox.SelectedIndexChanged += new EventHandler(HandleChartTypeChanged);
            // 
            // renkoBuildFromComboBox
            // 
            renkoBuildFromComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            renkoBuildFromComboBox.DroppedDown = false;
            renkoBuildFromComboBox.Location = new System.Drawing.Point(132, 6);
            renkoBuildFromComboBox.MaxDisplayedItems = 10;
            renkoBuildFromComboBox.MaxDropDownWidth = 400;
            renkoBuildFromComboBox.MinDropDownWidth = 20;
            renkoBuildFromComboBox.Name = "renkoNew_buildFrom_comboBox";
            renkoBuildFromComboBox.SelectedIndex = -1;
            renkoBuildFromComboBox.SelectedItem = null;
            renkoBuildFromComboBox.Size = new System.Drawing.Size(98, 25);
            renkoBuildFromComboBox.TabIndex = 2;
            renkoBuildFromComboBox.UseVisualStyleBackColor = true;
            renkoBuildFromComboBox.SelectedIndexChanged += new EventHandler(HandleRenkoOptionChanged);
            // 
            // renkoReversalNumeric
            // 
            renkoReversalNumeric.Increment = 1M;
            renkoReversalNumeric.ShowControlButtons = true;
            renkoReversalNumeric.WheelIncrement = 1M;
            renkoReversalNumeric.CustomBorderColor = Color.Empty;
            renkoReversalNumeric.EvenOddMode = EvenOddMode.OddMode;
            renkoReversalNumeric.Increment = 1M;
            renkoReversalNumeric.Location = new System.Drawing.Point(132, 66);
            renkoReversalNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            renkoReversalNumeric.Maximum = 10000M;
            renkoReversalNumeric.Minimum = 0M;
            renkoReversalNumeric.Name = "renko_reversal_numeric";
            renkoReversalNumeric.Size = new System.Drawing.Size(98, 25);
            renkoReversalNumeric.TabIndex = 1;
            // 
            // renkoValueNumeric
            // 
            renkoValueNumeric.Increment = 1M;
            renkoValueNumeric.ShowControlButtons = true;
            renkoValueNumeric.WheelIncrement = 1M;
            renkoValueNumeric.CustomBorderColor = Color.Empty;
            renkoValueNumeric.EvenOddMode = EvenOddMode.OddMode;
            renkoValueNumeric.Increment = 1M;
            renkoValueNumeric.Location = new System.Drawing.Point(132, 36);
            renkoValueNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            renkoValueNumeric.Maximum = 1000M;
            renkoValueNumeric.Minimum = 0M;
            renkoValueNumeric.Name = "renkoNew_value_numeric";
            renkoValueNumeric.Size = new System.Drawing.Size(98, 25);
            renkoValueNumeric.TabIndex = 1;
            renkoValueNumeric.ValueChangedHandler += new EventHandler(HandleRenkoStyleChanged);
            // 
            // renkoNewExtensionNumeric
            // 
            renkoNewExtensionNumeric.Increment = 1M;
            renkoNewExtensionNumeric.ShowControlButtons = true;
            renkoNewExtensionNumeric.WheelIncrement = 1M;
            renkoNewExtensionNumeric.CustomBorderColor = Color.Empty;
            renkoNewExtensionNumeric.EvenOddMode = EvenOddMode.OddMode;
            renkoNewExtensionNumeric.Increment = 1M;
            renkoNewExtensionNumeric.Location = new System.Drawing.Point(132, 126);
            renkoNewExtensionNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            renkoNewExtensionNumeric.Maximum = 100M;
            renkoNewExtensionNumeric.Minimum = 1M;
            renkoNewExtensionNumeric.Name = "renkoNew_extension_numeric";
            renkoNewExtensionNumeric.Size = new System.Drawing.Size(98, 25);
            renkoNewExtensionNumeric.TabIndex = 1;
            // 
            // renkoExtensionNumeric
            // 
            renkoExtensionNumeric.Increment = 1M;
            renkoExtensionNumeric.ShowControlButtons = true;
            renkoExtensionNumeric.WheelIncrement = 1M;
            renkoExtensionNumeric.CustomBorderColor = Color.Empty;
            renkoExtensionNumeric.EvenOddMode = EvenOddMode.OddMode;
            renkoExtensionNumeric.Increment = 1M;
            renkoExtensionNumeric.Location = new System.Drawing.Point(132, 135);
            renkoExtensionNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            renkoExtensionNumeric.Maximum = 100M;
            renkoExtensionNumeric.Minimum = 1M;
            renkoExtensionNumeric.Name = "renko_extension_numeric";
            renkoExtensionNumeric.Size = new System.Drawing.Size(98, 25);
            renkoExtensionNumeric.TabIndex = 1;
            // 
            // renkoStyleLabel
            // 
            renkoStyleLabel.AutoSize = true;
            renkoStyleLabel.CustomBackColor = Color.Empty;
            renkoStyleLabel.CustomForeColor = Color.Empty;
            renkoStyleLabel.CustomShadowColor = Color.Empty;
            renkoStyleLabel.Location = new System.Drawing.Point(7, 99);
            renkoStyleLabel.Name = "renko_style_label";
            renkoStyleLabel.ShowToolTip = false;
            renkoStyleLabel.Size = new System.Drawing.Size(102, 14);
            renkoStyleLabel.TabIndex = 0;
            renkoStyleLabel.Text = "renko_style_label";
            renkoStyleLabel.TextAlign = ContentAlignment.MiddleLeft;
            renkoStyleLabel.TextAlignment = StringAlignment.Near;
            renkoStyleLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // renkoNewExtensionLabel
            // 
            renkoNewExtensionLabel.AutoSize = true;
            renkoNewExtensionLabel.CustomBackColor = Color.Empty;
            renkoNewExtensionLabel.CustomForeColor = Color.Empty;
            renkoNewExtensionLabel.CustomShadowColor = Color.Empty;
            renkoNewExtensionLabel.Location = new System.Drawing.Point(7, 130);
            renkoNewExtensionLabel.Name = "renko_extension_label";
            renkoNewExtensionLabel.ShowToolTip = false;
            renkoNewExtensionLabel.Size = new System.Drawing.Size(102, 14);
            renkoNewExtensionLabel.TabIndex = 0;
            renkoNewExtensionLabel.Text = "renko_extension_label";
            renkoNewExtensionLabel.TextAlign = ContentAlignment.MiddleLeft;
            renkoNewExtensionLabel.TextAlignment = StringAlignment.Near;
            renkoNewExtensionLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // renkoExtensionLabel
            // 
            renkoExtensionLabel.AutoSize = true;
            renkoExtensionLabel.CustomBackColor = Color.Empty;
            renkoExtensionLabel.CustomForeColor = Color.Empty;
            renkoExtensionLabel.CustomShadowColor = Color.Empty;
            renkoExtensionLabel.Location = new System.Drawing.Point(7, 139);
            renkoExtensionLabel.Name = "renko_extension_label";
            renkoExtensionLabel.ShowToolTip = false;
            renkoExtensionLabel.Size = new System.Drawing.Size(102, 14);
            renkoExtensionLabel.TabIndex = 0;
            renkoExtensionLabel.Text = "renko_extension_label";
            renkoExtensionLabel.TextAlign = ContentAlignment.MiddleLeft;
            renkoExtensionLabel.TextAlignment = StringAlignment.Near;
            renkoExtensionLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // renkoReversalLabel
            // 
            renkoReversalLabel.AutoSize = true;
            renkoReversalLabel.CustomBackColor = Color.Empty;
            renkoReversalLabel.CustomForeColor = Color.Empty;
            renkoReversalLabel.CustomShadowColor = Color.Empty;
            renkoReversalLabel.Location = new System.Drawing.Point(7, 69);
            renkoReversalLabel.Name = "renkoNew_reversal_label";
            renkoReversalLabel.ShowToolTip = false;
            renkoReversalLabel.Size = new System.Drawing.Size(118, 14);
            renkoReversalLabel.TabIndex = 0;
            renkoReversalLabel.Text = "renko_reversal_label";
            renkoReversalLabel.TextAlign = ContentAlignment.MiddleLeft;
            renkoReversalLabel.TextAlignment = StringAlignment.Near;
            renkoReversalLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // renkoValueLabel
            // 
            renkoValueLabel.AutoSize = true;
            renkoValueLabel.CustomBackColor = Color.Empty;
            renkoValueLabel.CustomForeColor = Color.Empty;
            renkoValueLabel.CustomShadowColor = Color.Empty;
            renkoValueLabel.Location = new System.Drawing.Point(7, 39);
            renkoValueLabel.Name = "renko_value_label";
            renkoValueLabel.ShowToolTip = false;
            renkoValueLabel.Size = new System.Drawing.Size(105, 14);
            renkoValueLabel.TabIndex = 0;
            renkoValueLabel.Text = "renko_value_label";
            renkoValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            renkoValueLabel.TextAlignment = StringAlignment.Near;
            renkoValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // renkoBuildFromLabel
            // 
            renkoBuildFromLabel.AutoSize = true;
            renkoBuildFromLabel.CustomBackColor = Color.Empty;
            renkoBuildFromLabel.CustomForeColor = Color.Empty;
            renkoBuildFromLabel.CustomShadowColor = Color.Empty;
            renkoBuildFromLabel.Location = new System.Drawing.Point(7, 10);
            renkoBuildFromLabel.Name = "renko_buildFrom_label";
            renkoBuildFromLabel.ShowToolTip = false;
            renkoBuildFromLabel.Size = new System.Drawing.Size(129, 14);
            renkoBuildFromLabel.TabIndex = 0;
            renkoBuildFromLabel.Text = "renko_buildFrom_label";
            renkoBuildFromLabel.TextAlign = ContentAlignment.MiddleLeft;
            renkoBuildFromLabel.TextAlignment = StringAlignment.Near;
            renkoBuildFromLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // kagiPanel
            // 
            kagiPanel.Controls.Add(kagiBuildFromComboBox);
            kagiPanel.Controls.Add(kagiReversalNumeric);
            kagiPanel.Controls.Add(kagiValueNumeric);
            kagiPanel.Controls.Add(kagiReversalLabel);
            kagiPanel.Controls.Add(kagiValueLabel);
            kagiPanel.Controls.Add(kagiBuildFromLabel);
            kagiPanel.Location = new System.Drawing.Point(510, 8);
            kagiPanel.Dock = DockStyle.Fill;
            kagiPanel.Name = "kagiPanel";
            kagiPanel.Size = new System.Drawing.Size(190, 192);
            kagiPanel.TabIndex = 3;
            // 
            // kagiBuildFromComboBox
            // 
            kagiBuildFromComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            kagiBuildFromComboBox.DroppedDown = false;
            kagiBuildFromComboBox.Location = new System.Drawing.Point(132, 6);
            kagiBuildFromComboBox.MaxDisplayedItems = 10;
            kagiBuildFromComboBox.MaxDropDownWidth = 400;
            kagiBuildFromComboBox.MinDropDownWidth = 20;
            kagiBuildFromComboBox.Name = "kagi_buildFrom_comboBox";
            kagiBuildFromComboBox.SelectedIndex = -1;
            kagiBuildFromComboBox.SelectedItem = null;
            kagiBuildFromComboBox.Size = new System.Drawing.Size(98, 25);
            kagiBuildFromComboBox.TabIndex = 2;
            kagiBuildFromComboBox.UseVisualStyleBackColor = true;
            // 
            // kagiReversalNumeric
            // 
            kagiReversalNumeric.Increment = 1M;
            kagiReversalNumeric.ShowControlButtons = true;
            kagiReversalNumeric.WheelIncrement = 1M;
            kagiReversalNumeric.CustomBorderColor = Color.Empty;
            kagiReversalNumeric.EvenOddMode = EvenOddMode.OddMode;
            kagiReversalNumeric.Increment = 1M;
            kagiReversalNumeric.Location = new System.Drawing.Point(132, 66);
            kagiReversalNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            kagiReversalNumeric.Maximum = 1000M;
            kagiReversalNumeric.Minimum = 0M;
            kagiReversalNumeric.Name = "kagi_reversal_numeric";
            kagiReversalNumeric.Size = new System.Drawing.Size(98, 25);
            kagiReversalNumeric.TabIndex = 1;
            // 
            // kagiValueNumeric
            // 
            kagiValueNumeric.Increment = 1M;
            kagiValueNumeric.ShowControlButtons = true;
            kagiValueNumeric.WheelIncrement = 1M;
            kagiValueNumeric.CustomBorderColor = Color.Empty;
            kagiValueNumeric.EvenOddMode = EvenOddMode.OddMode;
            kagiValueNumeric.Increment = 1M;
            kagiValueNumeric.Location = new System.Drawing.Point(132, 36);
            kagiValueNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            kagiValueNumeric.Maximum = 1000M;
            kagiValueNumeric.Minimum = 0M;
            kagiValueNumeric.Name = "kagi_value_numeric";
            kagiValueNumeric.Size = new System.Drawing.Size(98, 25);
            kagiValueNumeric.TabIndex = 1;
            // 
            // kagiReversalLabel
            // 
            kagiReversalLabel.AutoSize = true;
            kagiReversalLabel.CustomBackColor = Color.Empty;
            kagiReversalLabel.CustomForeColor = Color.Empty;
            kagiReversalLabel.CustomShadowColor = Color.Empty;
            kagiReversalLabel.Location = new System.Drawing.Point(7, 69);
            kagiReversalLabel.Name = "kagi_reversal_label";
            kagiReversalLabel.ShowToolTip = false;
            kagiReversalLabel.Size = new System.Drawing.Size(108, 14);
            kagiReversalLabel.TabIndex = 0;
            kagiReversalLabel.Text = "kagi_reversal_label";
            kagiReversalLabel.TextAlign = ContentAlignment.MiddleLeft;
            kagiReversalLabel.TextAlignment = StringAlignment.Near;
            kagiReversalLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // kagiValueLabel
            // 
            kagiValueLabel.AutoSize = true;
            kagiValueLabel.CustomBackColor = Color.Empty;
            kagiValueLabel.CustomForeColor = Color.Empty;
            kagiValueLabel.CustomShadowColor = Color.Empty;
            kagiValueLabel.Location = new System.Drawing.Point(7, 39);
            kagiValueLabel.Name = "kagi_value_label";
            kagiValueLabel.ShowToolTip = false;
            kagiValueLabel.Size = new System.Drawing.Size(95, 14);
            kagiValueLabel.TabIndex = 0;
            kagiValueLabel.Text = "kagi_value_label";
            kagiValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            kagiValueLabel.TextAlignment = StringAlignment.Near;
            kagiValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // kagiBuildFromLabel
            // 
            kagiBuildFromLabel.AutoSize = true;
            kagiBuildFromLabel.CustomBackColor = Color.Empty;
            kagiBuildFromLabel.CustomForeColor = Color.Empty;
            kagiBuildFromLabel.CustomShadowColor = Color.Empty;
            kagiBuildFromLabel.Location = new System.Drawing.Point(7, 10);
            kagiBuildFromLabel.Name = "kagi_buildFrom_label";
            kagiBuildFromLabel.ShowToolTip = false;
            kagiBuildFromLabel.Size = new System.Drawing.Size(119, 14);
            kagiBuildFromLabel.TabIndex = 0;
            kagiBuildFromLabel.Text = "kagi_buildFrom_label";
            kagiBuildFromLabel.TextAlign = ContentAlignment.MiddleLeft;
            kagiBuildFromLabel.TextAlignment = StringAlignment.Near;
            kagiBuildFromLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // pnfPanel
            // 
            pnfPanel.Controls.Add(pnfStyleComboBox);
            pnfPanel.Controls.Add(pnfBuildFromComboBox);
            pnfPanel.Controls.Add(pnfReversalNumeric);
            pnfPanel.Controls.Add(pnfValueNumeric);
            pnfPanel.Controls.Add(pnfStyleLabel);
            pnfPanel.Controls.Add(pnfReversalLabel);
            pnfPanel.Controls.Add(pnfValueLabel);
            pnfPanel.Controls.Add(pnfBuildFromLabel);
            pnfPanel.Controls.Add(pnfBoxNumeric);
            pnfPanel.Controls.Add(pnfBoxLabel);
            pnfPanel.Dock = DockStyle.Fill;
            pnfPanel.Location = new System.Drawing.Point(372, 8);
            pnfPanel.Name = "pnfPanel";
            pnfPanel.Size = new System.Drawing.Size(190, 192);
            pnfPanel.TabIndex = 3;
            // 
            // pnfStyleComboBox
            // 
            pnfStyleComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            pnfStyleComboBox.DroppedDown = false;
            pnfStyleComboBox.Location = new System.Drawing.Point(132, 126);
            pnfStyleComboBox.MaxDisplayedItems = 10;
            pnfStyleComboBox.MaxDropDownWidth = 400;
            pnfStyleComboBox.MinDropDownWidth = 20;
            pnfStyleComboBox.Name = "pnf_style_comboBox";
            pnfStyleComboBox.SelectedIndex = -1;
            pnfStyleComboBox.SelectedItem = null;
            pnfStyleComboBox.Size = new System.Drawing.Size(98, 25);
            pnfStyleComboBox.TabIndex = 2;
            pnfStyleComboBox.UseVisualStyleBackColor = true;
            // 
            // pnfBuildFromComboBox
            // 
            pnfBuildFromComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            pnfBuildFromComboBox.DroppedDown = false;
            pnfBuildFromComboBox.Location = new System.Drawing.Point(132, 6);
            pnfBuildFromComboBox.MaxDisplayedItems = 10;
            pnfBuildFromComboBox.MaxDropDownWidth = 400;
            pnfBuildFromComboBox.MinDropDownWidth = 20;
            pnfBuildFromComboBox.Name = "pnf_buildFrom_comboBox";
            pnfBuildFromComboBox.SelectedIndex = -1;
            pnfBuildFromComboBox.SelectedItem = null;
            pnfBuildFromComboBox.Size = new System.Drawing.Size(98, 25);
            pnfBuildFromComboBox.TabIndex = 2;
            pnfBuildFromComboBox.UseVisualStyleBackColor = true;
            // 
            // pnfReversalNumeric
            // 
            pnfReversalNumeric.Increment = 1M;
            pnfReversalNumeric.ShowControlButtons = true;
            pnfReversalNumeric.WheelIncrement = 1M;
            pnfReversalNumeric.CustomBorderColor = Color.Empty;
            pnfReversalNumeric.EvenOddMode = EvenOddMode.OddMode;
            pnfReversalNumeric.Increment = 1M;
            pnfReversalNumeric.Location = new System.Drawing.Point(132, 96);
            pnfReversalNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            pnfReversalNumeric.Maximum = 1000M;
            pnfReversalNumeric.Minimum = 0M;
            pnfReversalNumeric.Name = "pnf_reversal_numeric";
            pnfReversalNumeric.Size = new System.Drawing.Size(98, 25);
            pnfReversalNumeric.TabIndex = 1;
            // 
            // pnfValueNumeric
            // 
            pnfValueNumeric.Increment = 1M;
            pnfValueNumeric.ShowControlButtons = true;
            pnfValueNumeric.WheelIncrement = 1M;
            pnfValueNumeric.CustomBorderColor = Color.Empty;
            pnfValueNumeric.EvenOddMode = EvenOddMode.OddMode;
            pnfValueNumeric.Increment = 1M;
            pnfValueNumeric.Location = new System.Drawing.Point(132, 36);
            pnfValueNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            pnfValueNumeric.Maximum = 1000M;
            pnfValueNumeric.Minimum = 0M;
            pnfValueNumeric.Name = "pnf_value_numeric";
            pnfValueNumeric.Size = new System.Drawing.Size(98, 25);
            pnfValueNumeric.TabIndex = 1;
            // 
            // pnfStyleLabel
            // 
            pnfStyleLabel.AutoSize = true;
            pnfStyleLabel.CustomBackColor = Color.Empty;
            pnfStyleLabel.CustomForeColor = Color.Empty;
            pnfStyleLabel.CustomShadowColor = Color.Empty;
            pnfStyleLabel.Location = new System.Drawing.Point(7, 130);
            pnfStyleLabel.Name = "pnf_style_label";
            pnfStyleLabel.ShowToolTip = false;
            pnfStyleLabel.Size = new System.Drawing.Size(89, 14);
            pnfStyleLabel.TabIndex = 0;
            pnfStyleLabel.Text = "pnf_style_label";
            pnfStyleLabel.TextAlign = ContentAlignment.MiddleLeft;
            pnfStyleLabel.TextAlignment = StringAlignment.Near;
            pnfStyleLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // pnfReversalLabel
            // 
            pnfReversalLabel.AutoSize = true;
            pnfReversalLabel.CustomBackColor = Color.Empty;
            pnfReversalLabel.CustomForeColor = Color.Empty;
            pnfReversalLabel.CustomShadowColor = Color.Empty;
            pnfReversalLabel.Location = new System.Drawing.Point(7, 99);
            pnfReversalLabel.Name = "pnf_reversal_label";
            pnfReversalLabel.ShowToolTip = false;
            pnfReversalLabel.Size = new System.Drawing.Size(105, 14);
            pnfReversalLabel.TabIndex = 0;
            pnfReversalLabel.Text = "pnf_reversal_label";
            pnfReversalLabel.TextAlign = ContentAlignment.MiddleLeft;
            pnfReversalLabel.TextAlignment = StringAlignment.Near;
            pnfReversalLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // pnfValueLabel
            // 
            pnfValueLabel.AutoSize = true;
            pnfValueLabel.CustomBackColor = Color.Empty;
            pnfValueLabel.CustomForeColor = Color.Empty;
            pnfValueLabel.CustomShadowColor = Color.Empty;
            pnfValueLabel.Location = new System.Drawing.Point(7, 39);
            pnfValueLabel.Name = "pnf_value_label";
            pnfValueLabel.ShowToolTip = false;
            pnfValueLabel.Size = new System.Drawing.Size(92, 14);
            pnfValueLabel.TabIndex = 0;
            pnfValueLabel.Text = "pnf_value_label";
            pnfValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            pnfValueLabel.TextAlignment = StringAlignment.Near;
            pnfValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // pnfBuildFromLabel
            // 
            pnfBuildFromLabel.AutoSize = true;
            pnfBuildFromLabel.CustomBackColor = Color.Empty;
            pnfBuildFromLabel.CustomForeColor = Color.Empty;
            pnfBuildFromLabel.CustomShadowColor = Color.Empty;
            pnfBuildFromLabel.Location = new System.Drawing.Point(7, 10);
            pnfBuildFromLabel.Name = "pnf_buildFrom_label";
            pnfBuildFromLabel.ShowToolTip = false;
            pnfBuildFromLabel.Size = new System.Drawing.Size(116, 14);
            pnfBuildFromLabel.TabIndex = 0;
            pnfBuildFromLabel.Text = "pnf_buildFrom_label";
            pnfBuildFromLabel.TextAlign = ContentAlignment.MiddleLeft;
            pnfBuildFromLabel.TextAlignment = StringAlignment.Near;
            pnfBuildFromLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // pnfBoxNumeric
            // 
            pnfBoxNumeric.Increment = 1M;
            pnfBoxNumeric.ShowControlButtons = true;
            pnfBoxNumeric.WheelIncrement = 1M;
            pnfBoxNumeric.CustomBorderColor = Color.Empty;
            pnfBoxNumeric.EvenOddMode = EvenOddMode.OddMode;
            pnfBoxNumeric.Increment = 1M;
            pnfBoxNumeric.Location = new System.Drawing.Point(132, 66);
            pnfBoxNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            pnfBoxNumeric.Maximum = 1000M;
            pnfBoxNumeric.Minimum = 0M;
            pnfBoxNumeric.Name = "pnf_box_numeric";
            pnfBoxNumeric.Size = new System.Drawing.Size(98, 25);
            pnfBoxNumeric.TabIndex = 2;
            // 
            // pnfBoxLabel
            // 
            pnfBoxLabel.AutoSize = true;
            pnfBoxLabel.CustomBackColor = Color.Empty;
            pnfBoxLabel.CustomForeColor = Color.Empty;
            pnfBoxLabel.CustomShadowColor = Color.Empty;
            pnfBoxLabel.Location = new System.Drawing.Point(7, 69);
            pnfBoxLabel.Name = "pnf_box_label";
            pnfBoxLabel.ShowToolTip = false;
            pnfBoxLabel.Size = new System.Drawing.Size(84, 14);
            pnfBoxLabel.TabIndex = 0;
            pnfBoxLabel.Text = "pnf_box_label";
            pnfBoxLabel.TextAlign = ContentAlignment.MiddleLeft;
            pnfBoxLabel.TextAlignment = StringAlignment.Near;
            pnfBoxLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // lineBreakPanel
            // 
            lineBreakPanel.Controls.Add(lineBreakBuildFromComboBox);
            lineBreakPanel.Controls.Add(lineBreakLinesNumeric);
            lineBreakPanel.Controls.Add(lineBreakValueNumeric);
            lineBreakPanel.Controls.Add(lineBreakLinesLabel);
            lineBreakPanel.Controls.Add(lineBreakValueLabel);
            lineBreakPanel.Controls.Add(lineBreakBuildFromLabel);
            lineBreakPanel.Location = new System.Drawing.Point(241, 8);
            lineBreakPanel.Dock = DockStyle.Fill;
            lineBreakPanel.Name = "lineBreakPanel";
            lineBreakPanel.Size = new System.Drawing.Size(190, 192);
            lineBreakPanel.TabIndex = 3;
            // 
            // lineBreakBuildFromComboBox
            // 
            lineBreakBuildFromComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            lineBreakBuildFromComboBox.DroppedDown = false;
            lineBreakBuildFromComboBox.Location = new System.Drawing.Point(132, 6);
            lineBreakBuildFromComboBox.MaxDisplayedItems = 10;
            lineBreakBuildFromComboBox.MaxDropDownWidth = 400;
            lineBreakBuildFromComboBox.MinDropDownWidth = 20;
            lineBreakBuildFromComboBox.Name = "lineBreak_buildFrom_comboBox";
            lineBreakBuildFromComboBox.SelectedIndex = -1;
            lineBreakBuildFromComboBox.SelectedItem = null;
            lineBreakBuildFromComboBox.Size = new System.Drawing.Size(98, 25);
            lineBreakBuildFromComboBox.TabIndex = 2;
            lineBreakBuildFromComboBox.UseVisualStyleBackColor = true;
            // 
            // lineBreakLinesNumeric
            // 
            lineBreakLinesNumeric.Increment = 1M;
            lineBreakLinesNumeric.ShowControlButtons = true;
            lineBreakLinesNumeric.WheelIncrement = 1M;
            lineBreakLinesNumeric.CustomBorderColor = Color.Empty;
            lineBreakLinesNumeric.EvenOddMode = EvenOddMode.OddMode;
            lineBreakLinesNumeric.Increment = 1M;
            lineBreakLinesNumeric.Location = new System.Drawing.Point(132, 66);
            lineBreakLinesNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            lineBreakLinesNumeric.Maximum = 1000M;
            lineBreakLinesNumeric.Minimum = 0M;
            lineBreakLinesNumeric.Name = "lineBreak_lineBreaks_numeric";
            lineBreakLinesNumeric.Size = new System.Drawing.Size(98, 25);
            lineBreakLinesNumeric.TabIndex = 1;
            // 
            // lineBreakValueNumeric
            // 
            lineBreakValueNumeric.Increment = 1M;
            lineBreakValueNumeric.ShowControlButtons = true;
            lineBreakValueNumeric.WheelIncrement = 1M;
            lineBreakValueNumeric.CustomBorderColor = Color.Empty;
            lineBreakValueNumeric.EvenOddMode = EvenOddMode.OddMode;
            lineBreakValueNumeric.Increment = 1M;
            lineBreakValueNumeric.Location = new System.Drawing.Point(132, 36);
            lineBreakValueNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            lineBreakValueNumeric.Maximum = 1000M;
            lineBreakValueNumeric.Minimum = 0M;
            lineBreakValueNumeric.Name = "lineBreak_value_numeric";
            lineBreakValueNumeric.Size = new System.Drawing.Size(98, 25);
            lineBreakValueNumeric.TabIndex = 1;
            // 
            // lineBreakLinesLabel
            // 
            lineBreakLinesLabel.AutoSize = true;
            lineBreakLinesLabel.CustomBackColor = Color.Empty;
            lineBreakLinesLabel.CustomForeColor = Color.Empty;
            lineBreakLinesLabel.CustomShadowColor = Color.Empty;
            lineBreakLinesLabel.Location = new System.Drawing.Point(7, 69);
            lineBreakLinesLabel.Name = "lineBreak_lineBreaks_label";
            lineBreakLinesLabel.ShowToolTip = false;
            lineBreakLinesLabel.Size = new System.Drawing.Size(147, 14);
            lineBreakLinesLabel.TabIndex = 0;
            lineBreakLinesLabel.Text = "lineBreak_lineBreaks_label";
            lineBreakLinesLabel.TextAlign = ContentAlignment.MiddleLeft;
            lineBreakLinesLabel.TextAlignment = StringAlignment.Near;
            lineBreakLinesLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // lineBreakValueLabel
            // 
            lineBreakValueLabel.AutoSize = true;
            lineBreakValueLabel.CustomBackColor = Color.Empty;
            lineBreakValueLabel.CustomForeColor = Color.Empty;
            lineBreakValueLabel.CustomShadowColor = Color.Empty;
            lineBreakValueLabel.Location = new System.Drawing.Point(7, 39);
            lineBreakValueLabel.Name = "lineBreak_value_label";
            lineBreakValueLabel.ShowToolTip = false;
            lineBreakValueLabel.Size = new System.Drawing.Size(122, 14);
            lineBreakValueLabel.TabIndex = 0;
            lineBreakValueLabel.Text = "lineBreak_value_label";
            lineBreakValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            lineBreakValueLabel.TextAlignment = StringAlignment.Near;
            lineBreakValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // lineBreakBuildFromLabel
            // 
            lineBreakBuildFromLabel.AutoSize = true;
            lineBreakBuildFromLabel.CustomBackColor = Color.Empty;
            lineBreakBuildFromLabel.CustomForeColor = Color.Empty;
            lineBreakBuildFromLabel.CustomShadowColor = Color.Empty;
            lineBreakBuildFromLabel.Location = new System.Drawing.Point(7, 10);
            lineBreakBuildFromLabel.Name = "lineBreak_buildFrom_label";
            lineBreakBuildFromLabel.ShowToolTip = false;
            lineBreakBuildFromLabel.Size = new System.Drawing.Size(146, 14);
            lineBreakBuildFromLabel.TabIndex = 0;
            lineBreakBuildFromLabel.Text = "lineBreak_buildFrom_label";
            lineBreakBuildFromLabel.TextAlign = ContentAlignment.MiddleLeft;
            lineBreakBuildFromLabel.TextAlignment = StringAlignment.Near;
            lineBreakBuildFromLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // volumePanel
            // 
            volumePanel.Controls.Add(volumeValueNumeric);
            volumePanel.Controls.Add(volumeValueLabel);
            volumePanel.Location = new System.Drawing.Point(109, 8);
            volumePanel.Dock = DockStyle.Fill;
            volumePanel.Name = "volumePanel";
            volumePanel.Size = new System.Drawing.Size(190, 192);
            volumePanel.TabIndex = 3;
            // 
            // volumeValueNumeric
            // 
            volumeValueNumeric.Increment = 1M;
            volumeValueNumeric.ShowControlButtons = true;
            volumeValueNumeric.WheelIncrement = 1M;
            volumeValueNumeric.CustomBorderColor = Color.Empty;
            volumeValueNumeric.EvenOddMode = EvenOddMode.OddMode;
            volumeValueNumeric.Increment = 1M;
            volumeValueNumeric.Location = new System.Drawing.Point(132, 9);
            volumeValueNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            volumeValueNumeric.Maximum = 100M;
            volumeValueNumeric.Minimum = 0M;
            volumeValueNumeric.Name = "volume_value_numeric";
            volumeValueNumeric.Size = new System.Drawing.Size(98, 25);
            volumeValueNumeric.TabIndex = 1;
            // 
            // volumeValueLabel
            // 
            volumeValueLabel.AutoSize = true;
            volumeValueLabel.CustomBackColor = Color.Empty;
            volumeValueLabel.CustomForeColor = Color.Empty;
            volumeValueLabel.CustomShadowColor = Color.Empty;
            volumeValueLabel.Location = new System.Drawing.Point(7, 10);
            volumeValueLabel.Name = "volume_value_label";
            volumeValueLabel.ShowToolTip = false;
            volumeValueLabel.Size = new System.Drawing.Size(113, 14);
            volumeValueLabel.TabIndex = 0;
            volumeValueLabel.Text = "volume_value_label";
            volumeValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            volumeValueLabel.TextAlignment = StringAlignment.Near;
            volumeValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // clusterPanel
            // 
            clusterPanel.Controls.Add(setPercentageNumeric);
            clusterPanel.Controls.Add(setPercentageLabel);
            clusterPanel.Controls.Add(minDifferenceNumeric);
            clusterPanel.Controls.Add(minDifferenceLabel);
            clusterPanel.Controls.Add(clusterPar2ComboBox);
            clusterPanel.Controls.Add(clusterPar2Label);
            clusterPanel.Controls.Add(clusterPar1ComboBox);
            clusterPanel.Controls.Add(clusterPar1Label);
            clusterPanel.Controls.Add(clusterDataTypeComboBox);
            clusterPanel.Controls.Add(clusterValueNumeric);
            clusterPanel.Controls.Add(clusterBuildFromComboBox);
            clusterPanel.Controls.Add(clusterDataTypeLabel);
            clusterPanel.Controls.Add(clusterValueLabel);
            clusterPanel.Controls.Add(clusterBuildFromLabel);
            clusterPanel.Controls.Add(clusterBuyerSellerLabel);
            clusterPanel.Controls.Add(clusterBuyerSellerSelector);
            clusterPanel.Location = new System.Drawing.Point(124, 8);
            clusterPanel.Name = "clusterPanel";
            clusterPanel.Dock = DockStyle.Fill;
            clusterPanel.Size = new System.Drawing.Size(190, 192);
            clusterPanel.TabIndex = 5;
            // 
            // clusterPar2ComboBox
            // 
            clusterPar2ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            clusterPar2ComboBox.DroppedDown = false;
            clusterPar2ComboBox.Location = new System.Drawing.Point(132, 126);
            clusterPar2ComboBox.MaxDisplayedItems = 10;
            clusterPar2ComboBox.MaxDropDownWidth = 400;
            clusterPar2ComboBox.MinDropDownWidth = 20;
            clusterPar2ComboBox.Name = "cbClusterPar2";
            clusterPar2ComboBox.SelectedIndex = -1;
            clusterPar2ComboBox.SelectedItem = null;
            clusterPar2ComboBox.Size = new System.Drawing.Size(98, 25);
            clusterPar2ComboBox.TabIndex = 8;
            clusterPar2ComboBox.UseVisualStyleBackColor = true;
            // 
            // clusterPar2Label
            // 
            clusterPar2Label.AutoSize = true;
            clusterPar2Label.CustomBackColor = Color.Empty;
            clusterPar2Label.CustomForeColor = Color.Empty;
            clusterPar2Label.CustomShadowColor = Color.Empty;
            clusterPar2Label.Location = new System.Drawing.Point(7, 130);
            clusterPar2Label.Name = "lbClusterPar2";
            clusterPar2Label.ShowToolTip = false;
            clusterPar2Label.Size = new System.Drawing.Size(82, 14);
            clusterPar2Label.TabIndex = 7;
            clusterPar2Label.Text = "advancedLabel1";
            clusterPar2Label.TextAlign = ContentAlignment.MiddleLeft;
            clusterPar2Label.TextAlignment = StringAlignment.Near;
            clusterPar2Label.TextLineAlignment = StringAlignment.Center;
            // 
            // clusterPar1ComboBox
            // 
            clusterPar1ComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            clusterPar1ComboBox.DroppedDown = false;
            clusterPar1ComboBox.Location = new System.Drawing.Point(132, 96);
            clusterPar1ComboBox.MaxDisplayedItems = 10;
            clusterPar1ComboBox.MaxDropDownWidth = 400;
            clusterPar1ComboBox.MinDropDownWidth = 20;
            clusterPar1ComboBox.Name = "cbClusterPar1";
            clusterPar1ComboBox.SelectedIndex = -1;
            clusterPar1ComboBox.SelectedItem = null;
            clusterPar1ComboBox.Size = new System.Drawing.Size(98, 25);
            clusterPar1ComboBox.TabIndex = 6;
            clusterPar1ComboBox.UseVisualStyleBackColor = true;
            // 
            // clusterPar1Label
            // 
            clusterPar1Label.AutoSize = true;
            clusterPar1Label.CustomBackColor = Color.Empty;
            clusterPar1Label.CustomForeColor = Color.Empty;
            clusterPar1Label.CustomShadowColor = Color.Empty;
            clusterPar1Label.Location = new System.Drawing.Point(7, 99);
            clusterPar1Label.Name = "lbClusterPar1";
            clusterPar1Label.ShowToolTip = false;
            clusterPar1Label.Size = new System.Drawing.Size(82, 14);
            clusterPar1Label.TabIndex = 5;
            clusterPar1Label.Text = "advancedLabel1";
            clusterPar1Label.TextAlign = ContentAlignment.MiddleLeft;
            clusterPar1Label.TextAlignment = StringAlignment.Near;
            clusterPar1Label.TextLineAlignment = StringAlignment.Center;
            // 
            // clusterBuyerSellerLabel
            // 
            clusterBuyerSellerLabel.AutoSize = true;
            clusterBuyerSellerLabel.CustomBackColor = Color.Empty;
            clusterBuyerSellerLabel.CustomForeColor = Color.Empty;
            clusterBuyerSellerLabel.CustomShadowColor = Color.Empty;
            clusterBuyerSellerLabel.Location = new System.Drawing.Point(7, 129);
            clusterBuyerSellerLabel.Name = "clusterBuyerSellerLablel";
            clusterBuyerSellerLabel.ShowToolTip = false;
            clusterBuyerSellerLabel.Size = new System.Drawing.Size(82, 14);
            clusterBuyerSellerLabel.TabIndex = 9;
            clusterBuyerSellerLabel.Text = "clusterBuyerSellerLablel";
            clusterBuyerSellerLabel.TextAlign = ContentAlignment.MiddleLeft;
            clusterBuyerSellerLabel.TextAlignment = StringAlignment.Near;
            clusterBuyerSellerLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // clusterBuyerSellerSelector
            // 
            clusterBuyerSellerSelector.AllItemsText = "All";
            clusterBuyerSellerSelector.AllowMultiSelect = true;
            clusterBuyerSellerSelector.BackColor = Color.Gray;
            clusterBuyerSellerSelector.Values = null;
            clusterBuyerSellerSelector.ItemsCheckedText = "Items Checked";
            clusterBuyerSellerSelector.Location = new System.Drawing.Point(132, 129);
            clusterBuyerSellerSelector.Name = "clusterBuyerSellerSelector";
            clusterBuyerSellerSelector.NoItemsText = "None";
            clusterBuyerSellerSelector.Size = new System.Drawing.Size(98, 25);
            clusterBuyerSellerSelector.TabIndex = 10;
            clusterBuyerSellerSelector.ValueSelectionChanged += new EventHandler(EnsureAnyItemChecked);
            // 
            // setPercentageNumeric
            // 
            setPercentageNumeric.Minimum = new decimal(10);
            setPercentageNumeric.Maximum = new decimal(-1, -1, -1, false, 0);
            setPercentageNumeric.Value = new decimal(150);
            setPercentageNumeric.Increment = new decimal(10);
            setPercentageNumeric.DecimalPlaces = 0;
            setPercentageNumeric.Name = "setPercentageNumeric";
            setPercentageNumeric.Size = new System.Drawing.Size(98, 25);
            setPercentageNumeric.TabIndex = 6;
            setPercentageNumeric.Location = new System.Drawing.Point(132, 96);
            // 
            // setPercentageLabel
            // 
            setPercentageLabel.AutoSize = true;
            setPercentageLabel.CustomBackColor = Color.Empty;
            setPercentageLabel.CustomForeColor = Color.Empty;
            setPercentageLabel.CustomShadowColor = Color.Empty;
            setPercentageLabel.Location = new System.Drawing.Point(7, 99);
            setPercentageLabel.Name = "lbClusterPar1";
            setPercentageLabel.ShowToolTip = false;
            setPercentageLabel.Size = new System.Drawing.Size(82, 14);
            setPercentageLabel.TabIndex = 5;
            setPercentageLabel.Text = "advancedLabel1";
            setPercentageLabel.TextAlign = ContentAlignment.MiddleLeft;
            setPercentageLabel.TextAlignment = StringAlignment.Near;
            setPercentageLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // minDifferenceNumeric
            // 
            minDifferenceNumeric.Minimum = decimal.One;
            minDifferenceNumeric.Maximum = new decimal(-1, -1, -1, false, 0);
            minDifferenceNumeric.Value = new decimal(30);
            minDifferenceNumeric.Increment = decimal.One;
            minDifferenceNumeric.DecimalPlaces = 0;
            minDifferenceNumeric.Name = "minDifferenceNumeric";
            minDifferenceNumeric.Size = new System.Drawing.Size(98, 25);
            minDifferenceNumeric.TabIndex = 8;
            minDifferenceNumeric.Location = new System.Drawing.Point(132, 126);
            // 
            // minDifferenceLabel
            // 
            minDifferenceLabel.AutoSize = true;
            minDifferenceLabel.CustomBackColor = Color.Empty;
            minDifferenceLabel.CustomForeColor = Color.Empty;
            minDifferenceLabel.CustomShadowColor = Color.Empty;
            minDifferenceLabel.Location = new System.Drawing.Point(7, 130);
            minDifferenceLabel.Name = "setPercentageLbl";
            minDifferenceLabel.ShowToolTip = false;
            minDifferenceLabel.Size = new System.Drawing.Size(82, 14);
            minDifferenceLabel.TabIndex = 7;
            minDifferenceLabel.Text = "advancedLabel1";
            minDifferenceLabel.TextAlign = ContentAlignment.MiddleLeft;
            minDifferenceLabel.TextAlignment = StringAlignment.Near;
            minDifferenceLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // clusterDataTypeComboBox
            // 
            clusterDataTypeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            clusterDataTypeComboBox.DroppedDown = false;
            clusterDataTypeComboBox.Location = new System.Drawing.Point(132, 66);
            clusterDataTypeComboBox.MaxDisplayedItems = 10;
            clusterDataTypeComboBox.MaxDropDownWidth = 400;
            clusterDataTypeComboBox.MinDropDownWidth = 20;
            clusterDataTypeComboBox.Name = "cbClusterDataType";
            clusterDataTypeComboBox.SelectedIndex = -1;
            clusterDataTypeComboBox.SelectedItem = null;
            clusterDataTypeComboBox.Size = new System.Drawing.Size(98, 25);
            clusterDataTypeComboBox.TabIndex = 4;
            clusterDataTypeComboBox.UseVisualStyleBackColor = true;
            // 
            // clusterValueNumeric
            // 
            clusterValueNumeric.Increment = 1M;
            clusterValueNumeric.ShowControlButtons = true;
            clusterValueNumeric.WheelIncrement = 1M;
            clusterValueNumeric.CustomBorderColor = Color.Empty;
            clusterValueNumeric.EvenOddMode = EvenOddMode.OddMode;
            clusterValueNumeric.Increment = 1M;
            clusterValueNumeric.Location = new System.Drawing.Point(132, 36);
            clusterValueNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            clusterValueNumeric.Maximum = 1000M;
            clusterValueNumeric.Minimum = 0M;
            clusterValueNumeric.Name = "numericClusterValue";
            clusterValueNumeric.Size = new System.Drawing.Size(98, 25);
            clusterValueNumeric.TabIndex = 3;
            // 
            // clusterBuildFromComboBox
            // 
            clusterBuildFromComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            clusterBuildFromComboBox.DroppedDown = false;
            clusterBuildFromComboBox.Location = new System.Drawing.Point(132, 6);
            clusterBuildFromComboBox.MaxDisplayedItems = 10;
            clusterBuildFromComboBox.MaxDropDownWidth = 400;
            clusterBuildFromComboBox.MinDropDownWidth = 20;
            clusterBuildFromComboBox.Name = "cbClusterBuildFrom";
            clusterBuildFromComboBox.SelectedIndex = -1;
            clusterBuildFromComboBox.SelectedItem = null;
            clusterBuildFromComboBox.Size = new System.Drawing.Size(98, 25);
            clusterBuildFromComboBox.TabIndex = 2;
            clusterBuildFromComboBox.UseVisualStyleBackColor = true;
            // 
            // clusterDataTypeLabel
            // 
            clusterDataTypeLabel.AutoSize = true;
            clusterDataTypeLabel.CustomBackColor = Color.Empty;
            clusterDataTypeLabel.CustomForeColor = Color.Empty;
            clusterDataTypeLabel.CustomShadowColor = Color.Empty;
            clusterDataTypeLabel.Location = new System.Drawing.Point(7, 69);
            clusterDataTypeLabel.Name = "lbClusterDataType";
            clusterDataTypeLabel.ShowToolTip = false;
            clusterDataTypeLabel.Size = new System.Drawing.Size(82, 14);
            clusterDataTypeLabel.TabIndex = 0;
            clusterDataTypeLabel.Text = "advancedLabel1";
            clusterDataTypeLabel.TextAlign = ContentAlignment.MiddleLeft;
            clusterDataTypeLabel.TextAlignment = StringAlignment.Near;
            clusterDataTypeLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // clusterValueLabel
            // 
            clusterValueLabel.AutoSize = true;
            clusterValueLabel.CustomBackColor = Color.Empty;
            clusterValueLabel.CustomForeColor = Color.Empty;
            clusterValueLabel.CustomShadowColor = Color.Empty;
            clusterValueLabel.Location = new System.Drawing.Point(7, 39);
            clusterValueLabel.Name = "lbClusterValue";
            clusterValueLabel.ShowToolTip = false;
            clusterValueLabel.Size = new System.Drawing.Size(82, 14);
            clusterValueLabel.TabIndex = 0;
            clusterValueLabel.Text = "advancedLabel2";
            clusterValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            clusterValueLabel.TextAlignment = StringAlignment.Near;
            clusterValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // clusterBuildFromLabel
            // 
            clusterBuildFromLabel.AutoSize = true;
            clusterBuildFromLabel.CustomBackColor = Color.Empty;
            clusterBuildFromLabel.CustomForeColor = Color.Empty;
            clusterBuildFromLabel.CustomShadowColor = Color.Empty;
            clusterBuildFromLabel.Location = new System.Drawing.Point(7, 10);
            clusterBuildFromLabel.Name = "lbClusterBuildFrom";
            clusterBuildFromLabel.ShowToolTip = false;
            clusterBuildFromLabel.Size = new System.Drawing.Size(82, 14);
            clusterBuildFromLabel.TabIndex = 0;
            clusterBuildFromLabel.Text = "advancedLabel3";
            clusterBuildFromLabel.TextAlign = ContentAlignment.MiddleLeft;
            clusterBuildFromLabel.TextAlignment = StringAlignment.Near;
            clusterBuildFromLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // marketProfilePanel
            // 
            marketProfilePanel.Controls.Add(mpBuildFromValueNumeric);
            marketProfilePanel.Controls.Add(mpBuildFromValueLabel);
            marketProfilePanel.Controls.Add(mpBuildFromComboBox);
            marketProfilePanel.Controls.Add(mpBasedOnValueNumeric);
            marketProfilePanel.Controls.Add(mpBasedOnComboBox);
            marketProfilePanel.Controls.Add(mpBuildFromLabel);
            marketProfilePanel.Controls.Add(mpBasedOnValueLabel);
            marketProfilePanel.Controls.Add(mpBasedOnLabel);
            marketProfilePanel.Location = new System.Drawing.Point(511, 29);
            marketProfilePanel.Dock = DockStyle.Fill;
            marketProfilePanel.Name = "marketProfilePanel";
            marketProfilePanel.Size = new System.Drawing.Size(190, 192);
            marketProfilePanel.TabIndex = 6;
            // 
            // mpBuildFromValueNumeric
            // 
            mpBuildFromValueNumeric.Increment = 1M;
            mpBuildFromValueNumeric.ShowControlButtons = true;
            mpBuildFromValueNumeric.WheelIncrement = 1M;
            mpBuildFromValueNumeric.CustomBorderColor = Color.Empty;
            mpBuildFromValueNumeric.EvenOddMode = EvenOddMode.OddMode;
            mpBuildFromValueNumeric.Increment = 1M;
            mpBuildFromValueNumeric.Location = new System.Drawing.Point(132, 96);
            mpBuildFromValueNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            mpBuildFromValueNumeric.Maximum = 1000M;
            mpBuildFromValueNumeric.Minimum = 0M;
            mpBuildFromValueNumeric.Name = "numMPBuildFromValue";
            mpBuildFromValueNumeric.Size = new System.Drawing.Size(98, 25);
            mpBuildFromValueNumeric.TabIndex = 7;
            // 
            // mpBuildFromValueLabel
            // 
            mpBuildFromValueLabel.AutoSize = true;
            mpBuildFromValueLabel.CustomBackColor = Color.Empty;
            mpBuildFromValueLabel.CustomForeColor = Color.Empty;
            mpBuildFromValueLabel.CustomShadowColor = Color.Empty;
            mpBuildFromValueLabel.Location = new System.Drawing.Point(7, 99);
            mpBuildFromValueLabel.Name = "lbMPBuildFromValue";
            mpBuildFromValueLabel.ShowToolTip = false;
            mpBuildFromValueLabel.Size = new System.Drawing.Size(82, 14);
            mpBuildFromValueLabel.TabIndex = 5;
            mpBuildFromValueLabel.Text = "advancedLabel1";
            mpBuildFromValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            mpBuildFromValueLabel.TextAlignment = StringAlignment.Near;
            mpBuildFromValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // mpBuildFromComboBox
            // 
            mpBuildFromComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            mpBuildFromComboBox.DroppedDown = false;
            mpBuildFromComboBox.Location = new System.Drawing.Point(132, 66);
            mpBuildFromComboBox.MaxDisplayedItems = 10;
            mpBuildFromComboBox.MaxDropDownWidth = 400;
            mpBuildFromComboBox.MinDropDownWidth = 20;
            mpBuildFromComboBox.Name = "cbMPBuildFrom";
            mpBuildFromComboBox.SelectedIndex = -1;
            mpBuildFromComboBox.SelectedItem = null;
            mpBuildFromComboBox.Size = new System.Drawing.Size(98, 25);
            mpBuildFromComboBox.TabIndex = 4;
            mpBuildFromComboBox.UseVisualStyleBackColor = true;
            // 
            // mpBasedOnValueNumeric
            // 
            mpBasedOnValueNumeric.Increment = 1M;
            mpBasedOnValueNumeric.ShowControlButtons = true;
            mpBasedOnValueNumeric.WheelIncrement = 1M;
            mpBasedOnValueNumeric.CustomBorderColor = Color.Empty;
            mpBasedOnValueNumeric.EvenOddMode = EvenOddMode.OddMode;
            mpBasedOnValueNumeric.Increment = 1M;
            mpBasedOnValueNumeric.Location = new System.Drawing.Point(132, 36);
            mpBasedOnValueNumeric.NextConditionalValueLocation = AdvancedButtonGroupLocation.AtTop;
            mpBasedOnValueNumeric.Maximum = 1000M;
            mpBasedOnValueNumeric.Minimum = 0M;
            mpBasedOnValueNumeric.Name = "numMProfileBasedOnValue";
            mpBasedOnValueNumeric.Size = new System.Drawing.Size(98, 25);
            mpBasedOnValueNumeric.TabIndex = 3;
            // 
            // mpBasedOnComboBox
            // 
            mpBasedOnComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            mpBasedOnComboBox.DroppedDown = false;
            mpBasedOnComboBox.Location = new System.Drawing.Point(132, 6);
            mpBasedOnComboBox.MaxDisplayedItems = 10;
            mpBasedOnComboBox.MaxDropDownWidth = 400;
            mpBasedOnComboBox.MinDropDownWidth = 20;
            mpBasedOnComboBox.Name = "cbMProfileBasedOn";
            mpBasedOnComboBox.SelectedIndex = -1;
            mpBasedOnComboBox.SelectedItem = null;
            mpBasedOnComboBox.Size = new System.Drawing.Size(98, 25);
            mpBasedOnComboBox.TabIndex = 2;
            mpBasedOnComboBox.UseVisualStyleBackColor = true;
            // 
            // mpBuildFromLabel
            // 
            mpBuildFromLabel.AutoSize = true;
            mpBuildFromLabel.CustomBackColor = Color.Empty;
            mpBuildFromLabel.CustomForeColor = Color.Empty;
            mpBuildFromLabel.CustomShadowColor = Color.Empty;
            mpBuildFromLabel.Location = new System.Drawing.Point(7, 69);
            mpBuildFromLabel.Name = "lbMPBuildFrom";
            mpBuildFromLabel.ShowToolTip = false;
            mpBuildFromLabel.Size = new System.Drawing.Size(82, 14);
            mpBuildFromLabel.TabIndex = 0;
            mpBuildFromLabel.Text = "advancedLabel1";
            mpBuildFromLabel.TextAlign = ContentAlignment.MiddleLeft;
            mpBuildFromLabel.TextAlignment = StringAlignment.Near;
            mpBuildFromLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // mpBasedOnValueLabel
            // 
            mpBasedOnValueLabel.AutoSize = true;
            mpBasedOnValueLabel.CustomBackColor = Color.Empty;
            mpBasedOnValueLabel.CustomForeColor = Color.Empty;
            mpBasedOnValueLabel.CustomShadowColor = Color.Empty;
            mpBasedOnValueLabel.Location = new System.Drawing.Point(7, 39);
            mpBasedOnValueLabel.Name = "lbMProfileBasedOnValue";
            mpBasedOnValueLabel.ShowToolTip = false;
            mpBasedOnValueLabel.Size = new System.Drawing.Size(82, 14);
            mpBasedOnValueLabel.TabIndex = 0;
            mpBasedOnValueLabel.Text = "advancedLabel2";
            mpBasedOnValueLabel.TextAlign = ContentAlignment.MiddleLeft;
            mpBasedOnValueLabel.TextAlignment = StringAlignment.Near;
            mpBasedOnValueLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // mpBasedOnLabel
            // 
            mpBasedOnLabel.AutoSize = true;
            mpBasedOnLabel.CustomBackColor = Color.Empty;
            mpBasedOnLabel.CustomForeColor = Color.Empty;
            mpBasedOnLabel.CustomShadowColor = Color.Empty;
            mpBasedOnLabel.Location = new System.Drawing.Point(7, 10);
            mpBasedOnLabel.Name = "lbMProfileBasedOn";
            mpBasedOnLabel.ShowToolTip = false;
            mpBasedOnLabel.Size = new System.Drawing.Size(82, 14);
            mpBasedOnLabel.TabIndex = 0;
            mpBasedOnLabel.Text = "advancedLabel3";
            mpBasedOnLabel.TextAlign = ContentAlignment.MiddleLeft;
            mpBasedOnLabel.TextAlignment = StringAlignment.Near;
            mpBasedOnLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // TimeFramePropertiesPanel
            // 
            ClientSize = new System.Drawing.Size(1213, 270);
            Controls.Add(marketProfilePanel);
            Controls.Add(clusterPanel);
            Controls.Add(tickPanel);
            Controls.Add(timePanel);
            Controls.Add(rangePanel);
            Controls.Add(volumeRangePanel);
            Controls.Add(renkoNewPanel);
            Controls.Add(kagiPanel);
            Controls.Add(pnfPanel);
            Controls.Add(lineBreakPanel);
            Controls.Add(heikenAshiPanel);
            Controls.Add(volumePanel);
            Controls.Add(aggregationTypePanel);
            Name = "TFInfoPopupForm";
            Text = "TimeFramePopupForm";
            tickPanel.ResumeLayout(false);
            tickPanel.PerformLayout();
            heikenAshiPanel.ResumeLayout(false);
            heikenAshiPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)timeHeikenAshiNumeric).EndInit();
            ((System.ComponentModel.ISupportInitialize)tickValueNumeric).EndInit();
            timePanel.ResumeLayout(false);
            timePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)timeValueNumeric).EndInit();
            rangePanel.ResumeLayout(false);
            rangePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)rangeValueNumeric).EndInit();
            ((System.ComponentModel.ISupportInitialize)volumeRangeValueNumeric).EndInit();
            volumeRangePanel.ResumeLayout(false);
            volumeRangePanel.PerformLayout();
            renkoNewPanel.ResumeLayout(false);
            renkoNewPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)renkoReversalNumeric).EndInit();
            ((System.ComponentModel.ISupportInitialize)renkoValueNumeric).EndInit();
            kagiPanel.ResumeLayout(false);
            kagiPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)kagiReversalNumeric).EndInit();
            ((System.ComponentModel.ISupportInitialize)kagiValueNumeric).EndInit();
            pnfPanel.ResumeLayout(false);
            pnfPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)pnfReversalNumeric).EndInit();
            ((System.ComponentModel.ISupportInitialize)pnfValueNumeric).EndInit();
            ((System.ComponentModel.ISupportInitialize)pnfBoxNumeric).EndInit();
            lineBreakPanel.ResumeLayout(false);
            lineBreakPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)lineBreakLinesNumeric).EndInit();
            ((System.ComponentModel.ISupportInitialize)lineBreakValueNumeric).EndInit();
            volumePanel.ResumeLayout(false);
            volumePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)volumeValueNumeric).EndInit();
            clusterPanel.ResumeLayout(false);
            clusterPanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)clusterValueNumeric).EndInit();
            marketProfilePanel.ResumeLayout(false);
            marketProfilePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)mpBuildFromValueNumeric).EndInit();
            ((System.ComponentModel.ISupportInitialize)mpBasedOnValueNumeric).EndInit();
            aggregationTypePanel.ResumeLayout();
            ResumeLayout(false);
        }
    }
}
