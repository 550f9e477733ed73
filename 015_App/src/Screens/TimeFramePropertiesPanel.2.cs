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
        /// The target height is only measured again once the parent's visibility changes, and only
        /// when the selected key has a registered page.
        /// </summary>
        protected override void OnParentVisibleChanged(EventArgs e)
        {
            base.OnParentVisibleChanged(e);

            if (!String.IsNullOrEmpty(SelectedAggregationKey))
            {
                if (_propPanelList.ContainsKey(SelectedAggregationKey))
                {
                    FitHeightToPanel(_propPanelList[SelectedAggregationKey]);
                }
            }
        }

        /// <summary>
        /// Fits the panel height to the given settings page and reports the new height to whoever
        /// subscribed.
        /// </summary>
        public void FitHeightToPanel(Panel currentPropPanel)
        {
            int newHeight = this.Height;

            if (currentPropPanel == noneValueChangedPanel)
            {
                // The page with no editable values is sized only down to the more-settings button,
                // whatever else it contains.
                newHeight = panel_label.Height + btn_moreSetting.Bottom + 5;
            }
            else
            {
                var list = currentPropPanel.Controls.OfType<Control>();
                // A page with no child controls keeps the current height instead of shrinking to
                // the label.
                if (list.Count() > 0)
                {
                    // The height is the header label plus the lowest child's bottom edge plus a 5
                    // pixel margin. Example: a 20 pixel label and a lowest bottom of 130 give 155.
                    newHeight = panel_label.Height + list.Max(control => control.Bottom) + 5;
                }
            }

            Height = newHeight;

            // Listeners get the new height after Height is set, so they can size the surrounding
            // form to match.
            OnRecalculatePanelHeight?.Invoke(newHeight);
        }

        /// <summary>
        /// Forwards any change in an input as the current validity, so subscribers always get the
        /// freshly computed IsTimeFrameValid.
        /// </summary>
        private void RaiseValidStateChanged(object sender, EventArgs e)
        {
            OnValidStateChanged?.Invoke(IsTimeFrameValid);
        }

        /// <summary>
        /// Only the market-profile page is checked; every other selected aggregation is reported
        /// valid.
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
                        if (marketProfilePeriodCombo.SelectedItem == null || marketProfileBarPeriodCombo.SelectedItem == null)
                        {
                            // With either period list still unselected there is nothing to
                            // compare, so the combination is treated as valid rather than blocking
                            // the panel while it loads.
                            return true;
                        }
                        // The ComboItem value is cast straight to TimePeriods, so these lists must
                        // hold only TimePeriods values or this cast throws.
                        TimePeriods profileBuildFromTimePeriod = (TimePeriods)((ComboItem)marketProfilePeriodCombo.SelectedItem).value;
                        int profileBuildFromInterval     = (int)marketProfileCountInput.GetValue();
                        TimePeriods profileBasedOnTimePeriod = (TimePeriods)((ComboItem)marketProfileBarPeriodCombo.SelectedItem).value;
                        int profileBasedOnInterval = (int)marketProfileBarCountInput.GetValue();
                        // Seconds are turned into minutes here, so 90 seconds becomes 1.5 minutes
                        // and can be compared against minute-based periods. Math.Abs keeps a
                        // negative interval from flipping the comparison below.
                        double buildMinutes = Math.Abs(profileBuildFromTimePeriod == TimePeriods.Second ? profileBuildFromInterval / 60.0 : TimeFrame.GetMinutesForValueType(profileBuildFromTimePeriod, profileBuildFromInterval));
                        double basedMinutes = Math.Abs(profileBasedOnTimePeriod == TimePeriods.Second ? profileBasedOnInterval / 60.0 : TimeFrame.GetMinutesForValueType(profileBasedOnTimePeriod, profileBasedOnInterval));
                        // Market profile is invalid when exactly one of the two periods is Tick,
                        // when the build-from span is shorter than the based-on span, or when it
                        // is not a whole multiple of it. Example: build from 60 minutes on 15
                        // minutes is valid (60 % 15 = 0), but 60 on 25 leaves 10 and is rejected.
                        if (profileBuildFromTimePeriod != profileBasedOnTimePeriod && (profileBuildFromTimePeriod == TimePeriods.Tick || profileBasedOnTimePeriod == TimePeriods.Tick) || buildMinutes < basedMinutes || buildMinutes % basedMinutes != 0.0)
                        {
                            result = false;
                        }
                    }
                }
                else
                {
                    // No aggregation key means no page is chosen, which always counts as invalid.
                    result = false;
                }
                return result;
            }
        }

        public void LocalizeControls()
        {
            // The auto-size flags are set before any text is assigned, so the new translated
            // strings are measured with those wrap-up steps turned off.
            ApplyLabelAutoSizeFlags(this);

            cl_clusterLbl1.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.BuildFrom");
            numericIntType_valueLbl1.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.Value");
            cl_clusterLbl2.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.DataType");
            pairFirstModeLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.Parameter1");
            pairSecondModeLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.Parameter2");
            imbalanceRatioLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.SetPercentage");
            chkMinDifferenceLbl.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.MinDifference");
            clusterGroupsLabel.Text = Charting.Localization2.Translate("chart.timeframeselector.cluster.BuyerSellerFilter");
            clusterGroupsList.AllItemsText = Charting.Localization2.Translate("screen.lookup.scripts.all");
            clusterGroupsList.NoItemsText = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.typeComboBox.No types");
            clusterGroupsList.ItemsCheckedText = Charting.Localization2.Translate("panel.AdvancedSymbolLookupDropDownForm.typeComboBox.types");
            // The lookup texts are assigned first and then its type label is refreshed, so it
            // shows the translated wording.
            clusterGroupsList.RefreshButtonText();

            tl_mplbl1.Text = Charting.Localization2.Translate("chart.timeframeselector.marketProfile.ProfileBasedOn");
            tl_mpcl1.Text = Charting.Localization2.Translate("chart.timeframeselector.marketProfile.ProfileBasedOn.Value");
            tl_mplbl2.Text = Charting.Localization2.Translate("chart.timeframeselector.marketProfile.BuildFrom");
            tl_mpcl2.Text = Charting.Localization2.Translate("chart.timeframeselector.marketProfile.BuildFrom.Value");
            tl_tlbl1.Text = Charting.Localization2.Translate("chart.timeframeselector.tick_value_label");
            tl_tlbl2.Text = Charting.Localization2.Translate("chart.timeframeselector.time_buildFrom_label");
            tl_tlbl3.Text = Charting.Localization2.Translate("chart.timeframeselector.time_value_label");
            haLbl1.Text = Charting.Localization2.Translate("chart.timeframeselector.HeikenAshi_numeric_label");
            haLbl2.Text = Charting.Localization2.Translate("chart.timeframeselector.HeikenAshi_combobox_label");
            tl_rlbl1.Text = Charting.Localization2.Translate("chart.timeframeselector.range_value_label");
            tl_vrlbl1.Text = Charting.Localization2.Translate("chart.timeframeselector.volumeRange_value_label");
            r_lbl1.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_buildFrom_label");
            r_lbl2.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_value_label");
            r_lbl3.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_reversal_label");
            r_lbl4.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_style_label");
            r_lbl5.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_extension_label");
            r_lbl6.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_inversion_label");
            k_lbl1.Text = Charting.Localization2.Translate("chart.timeframeselector.kagi_buildFrom_label");
            k_lbl2.Text = Charting.Localization2.Translate("chart.timeframeselector.kagi_value_label");
            k_lbl3.Text = Charting.Localization2.Translate("chart.timeframeselector.kagi_reversal_label");
            pnf_lbl1.Text = Charting.Localization2.Translate("chart.timeframeselector.pnf_buildFrom_label");
            pnf_lbl2.Text = Charting.Localization2.Translate("chart.timeframeselector.pnf_value_label");
            pnf_lbl5.Text = Charting.Localization2.Translate("chart.timeframeselector.pnf_box_label");
            pnf_lbl3.Text = Charting.Localization2.Translate("chart.timeframeselector.pnf_reversal_label");
            pnf_lbl4.Text = Charting.Localization2.Translate("chart.timeframeselector.pnf_style_label");
            lb_lbl1.Text = Charting.Localization2.Translate("chart.timeframeselector.lineBreak_buildFrom_label");
            lb_lbl2.Text = Charting.Localization2.Translate("chart.timeframeselector.lineBreak_value_label");
            lb_lbl3.Text = Charting.Localization2.Translate("chart.timeframeselector.lineBreak_lineBreaks_label");
            volVbl2.Text = Charting.Localization2.Translate("chart.timeframeselector.volume_value_label");
            chkShowLots.Text = Charting.Localization2.Translate("property.tickLevel2.ShowMarketData");
            chkVolumesDots.Text = Charting.Localization2.Translate("chart.timeframeselector.VolumeDots");
            renkoFirstCheckBox.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_show_wicks");
            renkoSecondCheckBox.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_build_uncompleted_bar");
            renkoNew_showOnly50Percent.Text = Charting.Localization2.Translate("chart.timeframeselector.renko_new_box_on_break");

            tl_applylbl.Text = Charting.Localization2.Translate("ChartObjectTFTableItem.TFName");

            for (int i = 0; i < buildFromTimechartTimePeriods.Items.Count; i++)
            {
                // List items are translated through their enum value, which gives keys of the form
                // "enum.TimePeriods.<value>"; this needs every item to be a ComboItem.
                string value = ((ComboItem)buildFromTimechartTimePeriods.Items[i]).value.ToString();
                ((ComboItem)buildFromTimechartTimePeriods.Items[i]).Text = Charting.Localization2.Translate($"enum.TimePeriods.{value}");
            }

            for (int i = 0; i < comboBoxtimePeriod_HeikenAshi.Items.Count; i++)
            {
                string value = ((ComboItem)comboBoxtimePeriod_HeikenAshi.Items[i]).value.ToString();
                ((ComboItem)comboBoxtimePeriod_HeikenAshi.Items[i]).Text = Charting.Localization2.Translate($"enum.TimePeriods.{value}");
            }

            // One index walks four build-from lists, so k_cb_BuildFrom, pnf_cb_BuildFrom and
            // lb_cb_BuildFrom must hold at least as many items as r_cb_buildfrom and in the same
            // order, otherwise they get the wrong text or the index runs past their end.
            for (int i = 0; i < renkoPeriodCombo.Items.Count; i++)
            {
                string value = ((ComboItem)renkoPeriodCombo.Items[i]).value.ToString();
                ((ComboItem)renkoPeriodCombo.Items[i]).Text = Charting.Localization2.Translate($"enum.TimePeriods.{value}");
                ((ComboItem)kagiPeriodCombo.Items[i]).Text = Charting.Localization2.Translate($"enum.TimePeriods.{value}");
                ((ComboItem)pnfPeriodCombo.Items[i]).Text = Charting.Localization2.Translate($"enum.TimePeriods.{value}");
                ((ComboItem)lineBreakPeriodCombo.Items[i]).Text = Charting.Localization2.Translate($"enum.TimePeriods.{value}");
            }

            for (int i = 0; i < pnf_cb_style.Items.Count; i++)
            {
                string value = ((ComboItem)pnf_cb_style.Items[i]).value.ToString();
                ((ComboItem)pnf_cb_style.Items[i]).Text = Charting.Localization2.Translate($"enum.PNFStyle.{value}");
            }

            ToolTipController.Current().SetToolTip(tickCount, Charting.Localization2.Translate("chart.timeframeselector.tick_value.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(customSecondTimeIntervalForTimeChart_textLbl, Charting.Localization2.Translate("chart.timeframeselector.time_value.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(buildFromTimechartTimePeriods, Charting.Localization2.Translate("chart.timeframeselector.time_buildFrom.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(heiken_mod_multiplier, Charting.Localization2.Translate("chart.timeframeselector.HeikenAshi_numeric.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(comboBoxtimePeriod_HeikenAshi, Charting.Localization2.Translate("chart.timeframeselector.HeikenAshi_combobox.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(priceRange, Charting.Localization2.Translate("chart.timeframeselector.time_value.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(volumeRangeBarSize, Charting.Localization2.Translate("chart.timeframeselector.volumeRange_value_numeric.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(renkoCountInput, Charting.Localization2.Translate("chart.timeframeselector.renko_value.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(renkoPeriodCombo, Charting.Localization2.Translate("chart.timeframeselector.renko_buildFrom.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(renkoBrickSizeInput, Charting.Localization2.Translate("chart.timeframeselector.renko_reversal.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(renko_style, Charting.Localization2.Translate("chart.timeframeselector.renko_style.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(k_cb_tlt, Charting.Localization2.Translate("chart.timeframeselector.kagi_value.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(kagiPeriodCombo, Charting.Localization2.Translate("chart.timeframeselector.kagi_buildFrom.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(k_cb_Reversal, Charting.Localization2.Translate("chart.timeframeselector.kagi_reversal.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(pnfCountInput, Charting.Localization2.Translate("chart.timeframeselector.pnf_value.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(pnfPeriodCombo, Charting.Localization2.Translate("chart.timeframeselector.pnf_buildFrom.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(pnfReversalInput, Charting.Localization2.Translate("chart.timeframeselector.pnf_reversal.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(pnf_cb_style, Charting.Localization2.Translate("chart.timeframeselector.pnf_style.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(pnfBoxSizeInput, Charting.Localization2.Translate("chart.timeframeselector.pnf_box.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(lb_cb_tlt, Charting.Localization2.Translate("chart.timeframeselector.lineBreak_value.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(lineBreakPeriodCombo, Charting.Localization2.Translate("chart.timeframeselector.lineBreak_buildFrom.ToolTip"), false, false);
            ToolTipController.Current().SetToolTip(lb_cb_LineBreaks, Charting.Localization2.Translate("chart.timeframeselector.lineBreak_lineBreaks.ToolTip"), false, false);
        }

        /// <summary>
        /// Walks the whole control tree recursively, so labels nested inside sub-panels get the
        /// same flags as top-level ones.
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
        /// Renko style items use their own "enum.RenkoStyle.&lt;value&gt;" keys, separate from the
        /// period lists.
        /// </summary>
        private void LocalizeRenkoStyleItems()
        {
            for (int i = 0; i < renko_style.Items.Count; i++)
            {
                string value = ((ComboItem)renko_style.Items[i]).value.ToString();
                ((ComboItem)renko_style.Items[i]).Text = Charting.Localization2.Translate($"enum.RenkoStyle.{value}");
            }
        }

        /// <summary>
        /// Theme colours are read again on each call, so calling this after a theme switch repaints
        /// the panel and every settings page.
        /// </summary>
        public void ApplyTheme()
        {
            BackColor = AppContext2.Current2().ThemeColors.Colors.TFInfoPopupForm_BackColor;

            panel_content.BackColor = AppContext2.Current2().ThemeColors.Colors.ContentBackGroundColor;
            // Every registered settings page, visible or not, gets the content colour, so
            // switching pages after a theme change shows no stale background.
            foreach (AdvancedStyledPanel item in _propPanelList.Values)
            {
                item.BackColor = AppContext2.Current2().ThemeColors.Colors.ContentBackGroundColor;
            }

            // The numeric and text inputs are told about the change one by one; an input added to
            // the panel must be added here too, or it keeps the old theme.
            tickCount.ThemeChanged();
            customSecondTimeIntervalForTimeChart_textLbl.ThemeChanged();
            heiken_mod_multiplier.ThemeChanged();
            priceRange.ThemeChanged();
            volumeRangeBarSize.ThemeChanged();
            renkoCountInput.ThemeChanged();
            renkoBrickSizeInput.ThemeChanged();
            renko_noChangesColor.ThemeChanged();
            renko_downColor.ThemeChanged();
            k_cb_tlt.ThemeChanged();
            k_cb_Reversal.ThemeChanged();
            pnfCountInput.ThemeChanged();
            pnfReversalInput.ThemeChanged();
            pnfBoxSizeInput.ThemeChanged();
            lb_cb_tlt.ThemeChanged();
            lb_cb_LineBreaks.ThemeChanged();
            volumeRange.ThemeChanged();
            clusterCountInput.ThemeChanged();
            marketProfileValue_numericInt.ThemeChanged();
            marketProfileCountInput.ThemeChanged();
            marketProfileBarCountInput.ThemeChanged();
        }
    }
}
