/*
 * Sizes this panel to fit the property sub-panel of the selected aggregation type, checks market
 * profile settings for consistency, fills labels, combo item texts and tooltips with translated
 * strings, and re-applies theme colors. Showing or hiding the parent re-runs FitHeightToPanel,
 * which reports the new height through OnRecalculatePanelHeight. RaiseValidStateChanged forwards
 * the result of IsTimeFrameValid through OnValidStateChanged. The code relies on state kept
 * elsewhere in the class: SelectedAggregationKey, the panelsByKey map from aggregation key to its
 * property panel, and the designer-created controls. LocalizeControls requires the kagi, pnf and
 * line-break build-from combo boxes to hold at least as many items as the renko one.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using static com.TalnoNor.Trading.util.Utils;
using Controls2;
using Core2;
using Parties;
using Resources;
using AdvancedStyledPanel = AdvancedControls.AdvancedPanel;

namespace Screens
{
    [ScreenName("TimeFramePropertiesPanel")]
    public partial class TimeFramePropertiesPanel : AdvancedStyledPanel
    {
        /// <summary>
        /// Runs on both show and hide of the parent and re-fits the height to the panel of the
        /// current aggregation. Nothing is resized when no key is selected or the key has no panel
        /// in panelsByKey.
        /// </summary>
        protected override void OnParentVisibleChanged(EventArgs e)
        {
            base.OnParentVisibleChanged(e);

            // A null or empty key skips the dictionary lookup entirely, so the height stays as it
            // was.
            if (!String.IsNullOrEmpty(SelectedAggregationKey))
            {
                if (panelsByKey.ContainsKey(SelectedAggregationKey))
                {
                    FitHeightToPanel(panelsByKey[SelectedAggregationKey]);
                }
            }
        }

        /// <summary>
        /// The new height is the aggregation-type panel's height, plus the lowest Bottom inside the
        /// property area, plus a 5 px margin. For example, a header height of 30 and a lowest child
        /// Bottom of 120 give 155.
        /// </summary>
        public void FitHeightToPanel(Panel currentPropPanel)
        {
            int newHeight = this.Height;

            // For the "none" panel the extent comes from btn_moreSetting's Bottom instead of a
            // scan of the panel's children.
            if (currentPropPanel == noneValueChangedPanel)
            {
                newHeight = aggregationTypePanel.Height + btn_moreSetting.Bottom + 5;
            }
            else
            {
                var list = currentPropPanel.Controls.OfType<Control>();
                // Max throws on an empty sequence, so a panel with no child controls keeps the
                // current Height. That value is still reassigned and still reported below.
                if (list.Count() > 0)
                {
                    newHeight = aggregationTypePanel.Height + list.Max(control => control.Bottom) + 5;
                }
            }

            Height = newHeight;

            // Subscribers are notified on every call, even when the height did not change.
            OnRecalculatePanelHeight?.Invoke(newHeight);
        }

        /// <summary>
        /// Has the EventHandler signature so it can be attached to control change events, and it
        /// passes on the validity computed at the moment of the event.
        /// </summary>
        private void RaiseValidStateChanged(object sender, EventArgs e)
        {
            OnValidStateChanged?.Invoke(IsTimeFrameValid);
        }

        /// <summary>
        /// Returns false when no aggregation is selected and true for any key other than
        /// "marketProfile". For market profile it returns true while either combo box has no
        /// selection. Otherwise it compares the build-from period with the based-on period.
        /// </summary>
        public bool IsTimeFrameValid
        {
            get
            {
                bool result = true;
                if (SelectedAggregationKey != null)
                {
                    if (SelectedAggregationKey == "marketProfile")
                    {
                        if (mpBuildFromComboBox.SelectedItem == null || mpBasedOnComboBox.SelectedItem == null)
                        {
                            return true;
                        }
                        // Assumes both market profile combo boxes hold ComboItems whose value is a
                        // TimePeriods member; any other value type would fail the cast.
                        TimePeriods profileBuildFromTimePeriod = (TimePeriods)((ComboItem)mpBuildFromComboBox.SelectedItem).value;
                        int profileBuildFromInterval     = (int)mpBuildFromValueNumeric.GetValue();
                        TimePeriods profileBasedOnTimePeriod = (TimePeriods)((ComboItem)mpBasedOnComboBox.SelectedItem).value;
                        int profileBasedOnInterval = (int)mpBasedOnValueNumeric.GetValue();
                        // Both periods are reduced to minutes so they can be compared. Seconds are
                        // divided by 60, so 30 seconds become 0.5, and other periods go through
                        // TimeFrame.GetPeriodMinutes. Math.Abs removes any sign.
                        double buildMinutes = Math.Abs(profileBuildFromTimePeriod == TimePeriods.Second ? profileBuildFromInterval / 60.0 : TimeFrame.GetPeriodMinutes(profileBuildFromTimePeriod, profileBuildFromInterval));
                        double basedMinutes = Math.Abs(profileBasedOnTimePeriod == TimePeriods.Second ? profileBasedOnInterval / 60.0 : TimeFrame.GetPeriodMinutes(profileBasedOnTimePeriod, profileBasedOnInterval));
                        // Because && binds tighter than ||, the first clause makes the setup
                        // invalid when exactly one side uses Tick. It is also invalid when
                        // build-from is shorter than based-on, or not a whole multiple of it. For
                        // example, 60 min on 15 min passes (60 % 15 = 0), while 45 min on 30 min
                        // fails (remainder 15). A based-on value of zero makes % yield NaN, which
                        // differs from 0.0, so that case is also invalid.
                        if (profileBuildFromTimePeriod != profileBasedOnTimePeriod && (profileBuildFromTimePeriod == TimePeriods.Tick || profileBasedOnTimePeriod == TimePeriods.Tick) || buildMinutes < basedMinutes || buildMinutes % basedMinutes != 0.0)
                        {
                            result = false;
                        }
                    }
                }
                else
                {
                    result = false;
                }
                return result;
            }
        }

        /// <summary>
        /// Sets the flags on every label in the tree before any text is assigned, then applies
        /// translated text to labels and check boxes, combo item captions and tooltips.
        /// </summary>
        public void LocalizeControls()
        {
            ApplyLabelAutoSizeFlags(this);

            clusterBuildFromLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.BuildFrom");
            clusterValueLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.Value");
            clusterDataTypeLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.DataType");
            clusterPar1Label.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.Parameter1");
            clusterPar2Label.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.Parameter2");
            setPercentageLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.SetPercentage");
            minDifferenceLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.MinDifference");
            clusterBuyerSellerLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.BuyerSellerFilter");
            // Gives the multi-select buyer/seller selector its summary strings for all, none and
            // some checked. RefreshButtonText then redraws the button caption with the new
            // strings.
            clusterBuyerSellerSelector.AllItemsText = Charting.Localization2.Translate("screen.lookup.scripts.all");
            clusterBuyerSellerSelector.NoItemsText = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.typeComboBox.No types");
            clusterBuyerSellerSelector.ItemsCheckedText = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.typeComboBox.types");
            clusterBuyerSellerSelector.RefreshButtonText();

            mpBasedOnLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.marketProfile.ProfileBasedOn");
            mpBasedOnValueLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.marketProfile.ProfileBasedOn.Value");
            mpBuildFromLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.marketProfile.BuildFrom");
            mpBuildFromValueLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.marketProfile.BuildFrom.Value");
            tickValueLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.tick_value_label");
            timeBuildFromLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.time_buildFrom_label");
            timeValueLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.time_value_label");
            timeHeikenAshiNumericLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.HeikenAshi_numeric_label");
            timeHeikenAshiComboLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.HeikenAshi_combobox_label");
            rangeValueLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.range_value_label");
            volumeRangeValueLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.volumeRange_value_label");
            renkoBuildFromLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_buildFrom_label");
            renkoValueLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_value_label");
            renkoReversalLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_reversal_label");
            renkoStyleLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_style_label");
            renkoExtensionLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_extension_label");
            renkoNewExtensionLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_inversion_label");
            kagiBuildFromLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.kagi_buildFrom_label");
            kagiValueLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.kagi_value_label");
            kagiReversalLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.kagi_reversal_label");
            pnfBuildFromLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.pnf_buildFrom_label");
            pnfValueLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.pnf_value_label");
            pnfBoxLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.pnf_box_label");
            pnfReversalLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.pnf_reversal_label");
            pnfStyleLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.pnf_style_label");
            lineBreakBuildFromLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.lineBreak_buildFrom_label");
            lineBreakValueLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.lineBreak_value_label");
            lineBreakLinesLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.lineBreak_lineBreaks_label");
            volumeValueLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.volume_value_label");
            level2SurfaceCheckBox.Text = Charting.Localization2.Translate("property.tickLevel2.ShowMarketData");
            volumeDotsCheckBox.Text = Charting.Localization2.Translate("chart.timeframeselector.VolumeDots");
            showWicksCheckBox.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_show_wicks");
            buildCurrentBarCheckBox.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_build_uncompleted_bar");
            newBoxOnBreakCheckBox.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_new_box_on_break");

            aggregationTypeLabel.Text = Charting.Localization2.Translate("ChartObjectTFTableItem.TFName");

            // Each item caption is looked up by its value's ToString under "enum.TimePeriods.".
            // For example, a value printing "Minute" uses the key "enum.TimePeriods.Minute".
            for (int i = 0; i < timeBuildFromComboBox.Items.Count; i++)
            {
                string value = ((ComboItem)timeBuildFromComboBox.Items[i]).value.ToString();
                ((ComboItem)timeBuildFromComboBox.Items[i]).Text = Charting.Localization2.Translate($"enum.TimePeriods.{value}");
            }

            for (int i = 0; i < timeHeikenAshiComboBox.Items.Count; i++)
            {
                string value = ((ComboItem)timeHeikenAshiComboBox.Items[i]).value.ToString();
                ((ComboItem)timeHeikenAshiComboBox.Items[i]).Text = Charting.Localization2.Translate($"enum.TimePeriods.{value}");
            }

            // One loop, bounded by the renko item count, drives four combo boxes. The kagi, pnf
            // and line-break boxes must hold at least as many items, or the index throws
            // ArgumentOutOfRangeException. Their captions are taken from the renko item's value at
            // the same index, so the four lists must keep the same order.
            for (int i = 0; i < renkoBuildFromComboBox.Items.Count; i++)
            {
                string value = ((ComboItem)renkoBuildFromComboBox.Items[i]).value.ToString();
                ((ComboItem)renkoBuildFromComboBox.Items[i]).Text = Charting.Localization2.Translate($"enum.TimePeriods.{value}");
                ((ComboItem)kagiBuildFromComboBox.Items[i]).Text = Charting.Localization2.Translate($"enum.TimePeriods.{value}");
                ((ComboItem)pnfBuildFromComboBox.Items[i]).Text = Charting.Localization2.Translate($"enum.TimePeriods.{value}");
                ((ComboItem)lineBreakBuildFromComboBox.Items[i]).Text = Charting.Localization2.Translate($"enum.TimePeriods.{value}");
            }

            // Point-and-figure style captions use the "enum.PNFStyle." key prefix instead of the
            // time-period one.
            for (int i = 0; i < pnfStyleComboBox.Items.Count; i++)
            {
                string value = ((ComboItem)pnfStyleComboBox.Items[i]).value.ToString();
                ((ComboItem)pnfStyleComboBox.Items[i]).Text = Charting.Localization2.Translate($"enum.PNFStyle.{value}");
            }

            // Tooltips are registered on the shared ToolTipR instance, one control per call, using
            // the same two boolean arguments every time.
            TooltipTypes.ToolTipR.Instance().SetToolTip(tickValueNumeric, Charting.Localization2.Translate("chart.timeframeselector.tick_value.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(timeValueNumeric, Charting.Localization2.Translate("chart.timeframeselector.time_value.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(timeBuildFromComboBox, Charting.Localization2.Translate("chart.timeframeselector.time_buildFrom.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(timeHeikenAshiNumeric, Charting.Localization2.Translate("chart.timeframeselector.HeikenAshi_numeric.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(timeHeikenAshiComboBox, Charting.Localization2.Translate("chart.timeframeselector.HeikenAshi_combobox.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(rangeValueNumeric, Charting.Localization2.Translate("chart.timeframeselector.time_value.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(volumeRangeValueNumeric, Charting.Localization2.Translate("chart.timeframeselector.volumeRange_value_numeric.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(renkoValueNumeric, Charting.Localization2.Translate("chart.timeframeselector.renko_value.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(renkoBuildFromComboBox, Charting.Localization2.Translate("chart.timeframeselector.renko_buildFrom.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(renkoReversalNumeric, Charting.Localization2.Translate("chart.timeframeselector.renko_reversal.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(renkoStyleComboBox, Charting.Localization2.Translate("chart.timeframeselector.renko_style.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(kagiValueNumeric, Charting.Localization2.Translate("chart.timeframeselector.kagi_value.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(kagiBuildFromComboBox, Charting.Localization2.Translate("chart.timeframeselector.kagi_buildFrom.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(kagiReversalNumeric, Charting.Localization2.Translate("chart.timeframeselector.kagi_reversal.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(pnfValueNumeric, Charting.Localization2.Translate("chart.timeframeselector.pnf_value.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(pnfBuildFromComboBox, Charting.Localization2.Translate("chart.timeframeselector.pnf_buildFrom.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(pnfReversalNumeric, Charting.Localization2.Translate("chart.timeframeselector.pnf_reversal.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(pnfStyleComboBox, Charting.Localization2.Translate("chart.timeframeselector.pnf_style.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(pnfBoxNumeric, Charting.Localization2.Translate("chart.timeframeselector.pnf_box.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(lineBreakValueNumeric, Charting.Localization2.Translate("chart.timeframeselector.lineBreak_value.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(lineBreakBuildFromComboBox, Charting.Localization2.Translate("chart.timeframeselector.lineBreak_buildFrom.ToolTip"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(lineBreakLinesNumeric, Charting.Localization2.Translate("chart.timeframeselector.lineBreak_lineBreaks.ToolTip"), false, false);
        }

        /// <summary>
        /// Walks the whole control tree depth-first and sets both suppress flags on every
        /// AdvancedLabel, nested ones included. A control is recursed into whenever it has
        /// children, whether or not it is a label.
        /// </summary>
        private void ApplyLabelAutoSizeFlags(Control parent)
        {
            foreach (Control control in parent.Controls)
            {
                AdvancedLabel newLabel = (control as AdvancedLabel);
                if (newLabel != null)
                {
                    newLabel.CorrectAutoSizeInfo.SuppressParametrizedOverrideWrapupStep = true;
                    newLabel.CorrectAutoSizeInfo.SuppressColonControlForAutosizingWrapupStep = true;
                }
                if (control.HasChildren)
                {
                    ApplyLabelAutoSizeFlags(control);
                }
            }
        }

        /// <summary>
        /// Renames renko style items from their values under the "enum.RenkoStyle." prefix. It is
        /// kept separate from LocalizeControls and can be called again whenever that combo box's
        /// items are rebuilt.
        /// </summary>
        private void LocalizeRenkoStyleItems()
        {
            for (int i = 0; i < renkoStyleComboBox.Items.Count; i++)
            {
                string value = ((ComboItem)renkoStyleComboBox.Items[i]).value.ToString();
                ((ComboItem)renkoStyleComboBox.Items[i]).Text = Charting.Localization2.Translate($"enum.RenkoStyle.{value}");
            }
        }

        /// <summary>
        /// Colors are read from AppContext2.Instance.ThemeColors when this runs, so the method must
        /// be called again after a theme switch to pick up the new palette.
        /// </summary>
        public void ApplyTheme()
        {
            BackColor = AppContext2.Instance.ThemeColors.Colors.TFInfoPopupForm_BackColor;

            panel_content.BackColor = AppContext2.Instance.ThemeColors.Colors.ContentBackGroundColor;
            // Every registered property panel gets the content background. The foreach casts each
            // value to AdvancedStyledPanel, so a value of another type would throw
            // InvalidCastException.
            foreach (AdvancedStyledPanel item in panelsByKey.Values)
            {
                item.BackColor = AppContext2.Instance.ThemeColors.Colors.ContentBackGroundColor;
            }

            // Each numeric input is told about the theme change one by one. A numeric control
            // added to the designer needs its own ThemeChanged call here.
            tickValueNumeric.ThemeChanged();
            timeValueNumeric.ThemeChanged();
            timeHeikenAshiNumeric.ThemeChanged();
            rangeValueNumeric.ThemeChanged();
            volumeRangeValueNumeric.ThemeChanged();
            renkoValueNumeric.ThemeChanged();
            renkoReversalNumeric.ThemeChanged();
            renkoNewExtensionNumeric.ThemeChanged();
            renkoExtensionNumeric.ThemeChanged();
            kagiValueNumeric.ThemeChanged();
            kagiReversalNumeric.ThemeChanged();
            pnfValueNumeric.ThemeChanged();
            pnfReversalNumeric.ThemeChanged();
            pnfBoxNumeric.ThemeChanged();
            lineBreakValueNumeric.ThemeChanged();
            lineBreakLinesNumeric.ThemeChanged();
            volumeValueNumeric.ThemeChanged();
            clusterValueNumeric.ThemeChanged();
            marketProfileValue_numericInt.ThemeChanged();
            mpBuildFromValueNumeric.ThemeChanged();
            mpBasedOnValueNumeric.ThemeChanged();
        }
    }
}
