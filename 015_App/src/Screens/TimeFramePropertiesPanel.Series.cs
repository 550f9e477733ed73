/*
 * Converts the panel's controls into a TimeFrame and back again. The Series getter picks a branch
 * from SelectedAggregationKey, reads that chart kind's combo boxes, numerics and check boxes, and
 * builds one TimeFrame. The setter does the reverse: it branches on ChartDataType and, for tick
 * data, on compare type and period, then fills the matching controls and selects the kind in
 * chartTypeCombo. The event handlers show the order-flow and volume-dot check boxes only at a tick
 * value of 1 when the user session allows those functions. They also show the renko extension and
 * inversion rows only for the two advanced styles, relaying out the panels where needed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Bindings2;
using com.TalnoNor.Trading.cash;
using static com.TalnoNor.Trading.util.Utils;
using Controls2;
using Parties;
using PropertiesPanelBase = AdvancedControls.AdvancedPanel;
using VolumeProfileData = Charting3.CashFilter;

namespace Screens
{
    [ScreenName("TimeFramePropertiesPanel")]
    public partial class TimeFramePropertiesPanel : PropertiesPanelBase
    {
        /// <summary>
        /// The getter returns null when SelectedAggregationKey matches none of the cases. The
        /// setter ignores null. Feeding a getter result back through the setter restores most
        /// kinds, because both sides read and write the same controls.
        /// </summary>
        public TimeFrame Series 
        {
            get
            {
                // This stays null for an unknown key because the default case leaves it untouched.
                TimeFrame tf = null;
                switch (SelectedAggregationKey)
                {
                    case "tick":
                        // Tick periods are stored as negative numbers, and one tick is stored as
                        // zero. For example, a value of 5 gives p = -5, and a value of 1 gives -1,
                        // which then becomes 0. The setter reverses this: Period 0 shows 1, and
                        // Period -5 shows 5.
                        int p = -(int)tickValueNumeric.GetValue();
                        p = p == -1 ? 0 : p;
                        tf = new TimeFrame(p, -1, Charting3.ChartMode.CreateMode(ChartDataType.TICK_CHART, p, ""), null, false);
                        // Each flag needs its box both visible and checked, so a box that is
                        // hidden but still checked never turns the feature on.
                        tf.IsLevel2Visible = level2SurfaceCheckBox.Visible && level2SurfaceCheckBox.Checked;
                        tf.IsVolumeDotsVisible = volumeDotsCheckBox.Visible && volumeDotsCheckBox.Checked;
                        break;
                    case "time":
                        // The period in minutes comes from the chosen unit combined with the count
                        // in timeValueNumeric.
                        tf = new TimeFrame(TimeFrame.GetPeriodMinutes((TimePeriods)((ComboItem)timeBuildFromComboBox.SelectedItem).value, (int)timeValueNumeric.GetValue()), -1, Charting3.ChartMode.CreateMode(ChartDataType.TICK_CHART, -1, ""), null, false);
                        break;
                    case "priceRange":
                        // The period is fixed at 2011. The setter tests Period == 2011 to tell a
                        // price-range frame apart from a time frame, so this constant must match
                        // the one in the setter.
                        tf = new TimeFrame(2011, -1, new Charting3.RangeSettings("") { RangeSize = (int)rangeValueNumeric.GetValue() }, null, false);
                        break;
                    case "renkoNew":
                        RenkoStyle rstyle = (RenkoStyle)((ComboItem)renkoStyleComboBox.SelectedItem).value;
                        // These three numerics go to the RenkoSettings constructor in this order.
                        // The setter fills the same controls from BrickSize, Extension and
                        // Inversion, so both sides must keep the same mapping.
                        int upBarsColor = (int)renkoReversalNumeric.GetValue();
                        int downBarsColor = (int)renkoExtensionNumeric.GetValue();
                        int noChangesBarsColor = (int)renkoNewExtensionNumeric.GetValue();
                        // The setter fills these three check boxes from ShowWicks, BuildCurrentBar
                        // and NewBoxOnBreak, in the same order as they are read here.
                        bool hideNoChangebars = showWicksCheckBox.Checked;
                        bool showPercent = buildCurrentBarCheckBox.Checked;
                        bool renkoNew_OnlyShow50 = newBoxOnBreakCheckBox.Checked;

                        TimePeriods mod = (TimePeriods)((ComboItem)renkoBuildFromComboBox.SelectedItem).value;
                        int mod_InMinutesMultiplier = (int)renkoValueNumeric.GetValue();

                        // Without wicks on a one-tick base, the current bar is always built
                        // whatever the check box says.
                        if (!hideNoChangebars && mod == TimePeriods.Tick && mod_InMinutesMultiplier == 1)
                        {
                            showPercent = true;
                        }

                        Charting3.RenkoSettings renkoDaataType = new Charting3.RenkoSettings(rstyle, upBarsColor, downBarsColor, noChangesBarsColor, hideNoChangebars, showPercent, renkoNew_OnlyShow50);

                        // The renko period comes from the build-from unit and its count. The brick
                        // options travel in the RenkoSettings object.
                        tf = new TimeFrame(TimeFrame.GetPeriodMinutes(mod, mod_InMinutesMultiplier), -1, renkoDaataType, null, false);
                        break;
                    case "kagi":
                        // The kagi reversal is passed to KagiSettings. The setter reads it back
                        // from the first '$'-separated field of AdditionalKey.
                        tf = new TimeFrame(TimeFrame.GetPeriodMinutes((TimePeriods)((ComboItem)kagiBuildFromComboBox.SelectedItem).value, (int)kagiValueNumeric.GetValue()), -1,
                            new Charting3.KagiSettings((int)kagiReversalNumeric.GetValue()), null, false);
                        break;
                    case "pnf":
                        int range = (int)pnfBoxNumeric.GetValue();
                        PNFStyle style = (PNFStyle)((ComboItem)pnfStyleComboBox.SelectedItem).value;
                        int reversal = (int)pnfReversalNumeric.GetValue();
                        // The setter reads these values back from AdditionalKey: the box size from
                        // field 0, the style from field 1 and the reversal from field 2.
                        Charting3.PointAndFigureSettings pnfType = new Charting3.PointAndFigureSettings(range, style, reversal);
                        tf = new TimeFrame(TimeFrame.GetPeriodMinutes((TimePeriods)((ComboItem)pnfBuildFromComboBox.SelectedItem).value,
                            (int)pnfValueNumeric.GetValue()), -1, pnfType, null, false);
                        break;
                    case "lineBreak":
                        Charting3.ThreeLineBreakSettings lineBreakType = new Charting3.ThreeLineBreakSettings((int)lineBreakLinesNumeric.GetValue());
                        tf = new TimeFrame(TimeFrame.GetPeriodMinutes((TimePeriods)((ComboItem)lineBreakBuildFromComboBox.SelectedItem).value,
                            (int)lineBreakValueNumeric.GetValue()), -1, lineBreakType, null, false);
                        break;
                    case "volume":
                        // The volume value is used directly as the period, with a plain tick chart
                        // mode.
                        tf = new TimeFrame((int)volumeValueNumeric.GetValue(), -1, Charting3.ChartMode.CreateMode(ChartDataType.TICK_CHART, -1, ""), null, false);
                        break;
                    case "cluster":
                        VolumeMode vm = (VolumeMode)((ComboItem)clusterDataTypeComboBox.SelectedItem).value;
                        VolumeProfileData clusterTypes = VolumeProfileData.Default;
                        // The buyer/seller filter is built only while the cluster groups are
                        // shown. Otherwise the filter stays at VolumeProfileData.Default.
                        if (clusterGroupsVisible)
                        {
                            bool allItemsChecked = clusterBuyerSellerSelector.Values.Count(item => item.Checked) == clusterBuyerSellerSelector.Values.Count;
                            // This query is lazy. It is only run by the foreach below, which casts
                            // each checked entry's Tag to List<int>.
                            IEnumerable<List<int>> items = clusterBuyerSellerSelector.Values.Where(item => item.Checked).Select(x => (List<int>)x.Tag);
                            List<int> notCheckedItems = new List<int>();
                            foreach (var currentItems in items)
                            {
                                // Union merges the tag lists of all checked entries and drops
                                // duplicates. For example, tags {1,2} and {2,3} give {1,2,3}.
                                notCheckedItems = notCheckedItems.Union(currentItems).ToList();
                            }
                            clusterTypes = new VolumeProfileData(!allItemsChecked, notCheckedItems, vm);
                        }
                        ClusterData volumeChartDataType;
                        switch (vm)
                        {
                            case VolumeMode.CustomPair:
                                // A custom pair takes its two sub-modes from the two pair combo
                                // boxes. The setter restores them only when exactly two sub-modes
                                // are stored.
                                volumeChartDataType = new ClusterData(vm, clusterTypes, new List<VolumeMode>() { (VolumeMode)((ComboItem)clusterPar1ComboBox.SelectedItem).value, (VolumeMode)((ComboItem)clusterPar2ComboBox.SelectedItem).value });
                                break;
                            case VolumeMode.VolumeImbalance:
                                // Imbalance always uses delta and bid/ask as sub-modes, plus the
                                // range and percent values.
                                volumeChartDataType = new ClusterData(vm, clusterTypes, new List<VolumeMode>() { VolumeMode.Delta, VolumeMode.BuySell }, (int)setPercentageNumeric.GetValue(), (int)minDifferenceNumeric.GetValue());
                                break;
                            default:
                                volumeChartDataType = new ClusterData(vm, clusterTypes);
                                break;
                        }
                        // The cluster period uses the cluster build-from unit and count. The
                        // filter and modes travel in the ClusterData object.
                        tf = new TimeFrame(TimeFrame.GetPeriodMinutes((TimePeriods)((ComboItem)clusterBuildFromComboBox.SelectedItem).value,
                            (int)clusterValueNumeric.GetValue()), -1, volumeChartDataType, null, false);
                        break;
                    case "marketProfile":
                        TimePeriods modmp = (TimePeriods)((ComboItem)mpBuildFromComboBox.SelectedItem).value;
                        int modmpm = (int)mpBuildFromValueNumeric.GetValue();
                        TimePeriods modvp = (TimePeriods)((ComboItem)mpBasedOnComboBox.SelectedItem).value;
                        int modvpm = (int)mpBasedOnValueNumeric.GetValue();
                        // The profile is built from the "based on" unit and count, while the
                        // TimeFrame period comes from the separate build-from controls.
                        Charting3.ProfileAnalysis mpType = new Charting3.ProfileAnalysis(modvp, modvpm);
                        tf = new TimeFrame(TimeFrame.GetPeriodMinutes(modmp, modmpm), -1, mpType, null, false);
                        break;
                    case "HeikenAshi":
                        tf = new TimeFrame(TimeFrame.GetPeriodMinutes((TimePeriods)((ComboItem)timeHeikenAshiComboBox.SelectedItem).value,
                            (int)timeHeikenAshiNumeric.GetValue()), -1, ChartDataType.HEKIN_ASHI, null, null);
                        break;
                    case "VolumeRange":
                        // Casting to int before decimal drops any fractional part of the numeric's
                        // value.
                        tf = new TimeFrame(0, -1, new Charting3.VolumeRangeSettings((decimal)(int)volumeRangeValueNumeric.GetValue()), null, false);
                        break;
                    default:
                        break;
                }
                return tf;
            }
            set
            {
                // A null value leaves every control as it is.
                if (TimeFrame.AreEqual(value, null))
                {
                    return;
                }
                // An exception anywhere in this block stops filling at that point. Controls
                // already written keep their new values, and no error reaches the caller.
                try
                {
                    // The unit is worked out once here and used by every branch that turns Period
                    // back into a count.
                    TimePeriods mod = value.GetTimePeriod();
                    // Visibility is computed from tickValueNumeric as it stands when the setter
                    // starts. The tick value itself is only written later, in the tick branch.
                    UpdateOrderFlowVisibility();
                    level2SurfaceCheckBox.Checked = value.IsLevel2Visible;
                    UpdateVolumeDotsVisibility();
                    volumeDotsCheckBox.Checked = value.IsVolumeDotsVisible;

                    // Inside TICK_CHART the checks run in order. The cluster and market-profile
                    // compare types win whatever the period is. After that, Period <= 0 means
                    // tick, 2011 means price range, and anything else means time. For example,
                    // Period -5 gives tick 5, and Period 60 gives time.
                    switch (value.ChartDataType)
                    {
                        case ChartDataType.TICK_CHART:
                            if (value.GetCompareType() == SeriesKind.Cluster)
                            {
                                ComboBoxHelper.setComboBox(clusterBuildFromComboBox, mod);
                                // GetPeriodCount turns the stored period back into a count for the
                                // unit that was just selected.
                                clusterValueNumeric.SetValue(TimeFrame.GetPeriodCount(value.Period, mod));

                                ClusterData vc = value.ChartData as ClusterData;
                                if (vc != null)
                                {
                                    ComboBoxHelper.setComboBox(clusterDataTypeComboBox, vc.MainDataType);
                                    if (vc.MainDataType == VolumeMode.CustomPair)
                                    {
                                        // Checking the count first guards the indexing into the
                                        // sub-mode list.
                                        if (vc.getSubModes().Count == 2)
                                        {
                                            ComboBoxHelper.setComboBox(clusterPar1ComboBox, vc.getSubModes()[0]);
                                            ComboBoxHelper.setComboBox(clusterPar2ComboBox, vc.getSubModes()[1]);
                                        }
                                    }
                                    else if (vc.MainDataType == VolumeMode.VolumeImbalance)
                                    {
                                        // These defaults apply when the stored imbalance values
                                        // are null.
                                        setPercentageNumeric.SetValue(vc.Percentage ?? 150);
                                        minDifferenceNumeric.SetValue(vc.MinDifference ?? 30);
                                    }
                                }

                                ComboBoxHelper.setComboBox(chartTypeCombo, "cluster");

                            }
                            else if (value.GetCompareType() == SeriesKind.MarketProfile)
                            {
                                ComboBoxHelper.setComboBox(mpBuildFromComboBox, mod);
                                mpBuildFromValueNumeric.SetValue(TimeFrame.GetPeriodCount(value.Period, mod));

                                Charting3.ProfileAnalysis md = value.ChartData as Charting3.ProfileAnalysis;
                                if (md != null)
                                {
                                    ComboBoxHelper.setComboBox(mpBasedOnComboBox, md.BuildFromPeriod);
                                    mpBasedOnValueNumeric.SetValue(md.BuildFromPeriodValue);
                                }
                                ComboBoxHelper.setComboBox(chartTypeCombo, "marketProfile");
                            }
                            else if (value.Period <= 0)
                            {
                                ComboBoxHelper.setComboBox(chartTypeCombo, "tick");
                                tickValueNumeric.SetValue(value.Period == 0 ? 1 : -value.Period);
                            }
                            else if (value.Period == 2011)
                            {
                                ComboBoxHelper.setComboBox(chartTypeCombo, "priceRange");
                                // If ChartData is not a RangeSettings, this cast throws. The catch
                                // swallows it, and chartTypeCombo has already been set to
                                // priceRange by then.
                                rangeValueNumeric.SetValue(((Charting3.RangeSettings)value.ChartData).RangeSize);
                            }
                            else
                            {
                                ComboBoxHelper.setComboBox(chartTypeCombo, "time");
                                ComboBoxHelper.setComboBox(timeBuildFromComboBox, mod);
                                timeValueNumeric.SetValue(TimeFrame.GetPeriodCount(value.Period, mod));
                            }
                            break;
                        case ChartDataType.HEKIN_ASHI:
                            ComboBoxHelper.setComboBox(chartTypeCombo, "HeikenAshi");
                            ComboBoxHelper.setComboBox(timeHeikenAshiComboBox, mod);
                            timeHeikenAshiNumeric.SetValue(TimeFrame.GetPeriodCount(value.Period, mod));
                            break;
                        case ChartDataType.RENKO_CHART:
                            ComboBoxHelper.setComboBox(renkoBuildFromComboBox, mod);
                            renkoValueNumeric.SetValue(TimeFrame.GetPeriodCount(value.Period, mod));
                            // The renko options are parsed back out of the AdditionalKey string,
                            // not read from ChartData.
                            Charting3.RenkoSettings renkoSettins = new Charting3.RenkoSettings(value.AdditionalKey);
                            renkoReversalNumeric.SetValue(renkoSettins.BrickSize);
                            ComboBoxHelper.setComboBox(renkoStyleComboBox, renkoSettins.Style);
                            renkoExtensionNumeric.SetValue(renkoSettins.Extension);
                            renkoNewExtensionNumeric.SetValue(renkoSettins.Inversion);

                            showWicksCheckBox.Checked = renkoSettins.ShowWicks;
                            buildCurrentBarCheckBox.Checked = renkoSettins.BuildCurrentBar;
                            newBoxOnBreakCheckBox.Checked = renkoSettins.NewBoxOnBreak;

                            ComboBoxHelper.setComboBox(chartTypeCombo, "renkoNew");
                            break;
                        case ChartDataType.KAGI_CHART:
                            ComboBoxHelper.setComboBox(kagiBuildFromComboBox, mod);
                            kagiValueNumeric.SetValue(TimeFrame.GetPeriodCount(value.Period, mod));
                            // A missing or non-numeric first field throws. The catch swallows it,
                            // so chartTypeCombo is not switched to kagi.
                            kagiReversalNumeric.SetValue(Convert.ToInt32(value.AdditionalKey.Split('$')[0]));
                            ComboBoxHelper.setComboBox(chartTypeCombo, "kagi");
                            break;
                        case ChartDataType.LINE_BREAK:
                            ComboBoxHelper.setComboBox(lineBreakBuildFromComboBox, mod);
                            lineBreakValueNumeric.SetValue(TimeFrame.GetPeriodCount(value.Period, mod));
                            lineBreakLinesNumeric.SetValue(((Charting3.ThreeLineBreakSettings)value.ChartData).LineCount);
                            ComboBoxHelper.setComboBox(chartTypeCombo, "lineBreak");
                            break;
                        case ChartDataType.PNF:
                            ComboBoxHelper.setComboBox(pnfBuildFromComboBox, mod);
                            pnfValueNumeric.SetValue(TimeFrame.GetPeriodCount(value.Period, mod));
                            // AdditionalKey fields are read by position: 0 is the box size, 1 is
                            // the style and 2 is the reversal.
                            pnfReversalNumeric.SetValue(Convert.ToInt32(value.AdditionalKey.Split('$')[2]));
                            pnfBoxNumeric.SetValue(Convert.ToInt32(value.AdditionalKey.Split('$')[0]));
                            ComboBoxHelper.setComboBox(pnfStyleComboBox, (RenkoStyle)Convert.ToInt32(value.AdditionalKey.Split('$')[1]));
                            ComboBoxHelper.setComboBox(chartTypeCombo, "pnf");
                            break;
                        case ChartDataType.VOLUME_RANGE:
                            ComboBoxHelper.setComboBox(chartTypeCombo, "VolumeRange");
                            volumeRangeValueNumeric.SetValue(((Charting3.VolumeRangeSettings)value.ChartData).Volume);
                            break;
                        default:
                            // Any other data type selects the time kind without filling the time
                            // controls.
                            ComboBoxHelper.setComboBox(chartTypeCombo, "time");
                            break;
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Both visibilities are recomputed first, then any box that ended up hidden is unchecked,
        /// so a hidden option does not stay switched on.
        /// </summary>
        private void HandleVisibilityChanged(object sender, EventArgs e)
        {
            UpdateOrderFlowVisibility();
            UpdateVolumeDotsVisibility();
            if (!level2SurfaceCheckBox.Visible)
            {
                level2SurfaceCheckBox.Checked = false;
            }
            if (!volumeDotsCheckBox.Visible)
            {
                volumeDotsCheckBox.Checked = false;
            }
        }
        private void UpdateOrderFlowVisibility()
        {
            // The box is visible only when the tick value is 1 (stored as period 0 by the getter)
            // and the current session allows the order-flow surface function.
            level2SurfaceCheckBox.Visible = tickValueNumeric.GetValue() == 1 && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_ORDER_FLOW_SURFACE");
        }

        private void UpdateVolumeDotsVisibility()
        {
            // This uses the same tick-value test as the order-flow box, but with its own session
            // permission.
            volumeDotsCheckBox.Visible = tickValueNumeric.GetValue() == 1 && global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_VOLUME_DOTS");
        }

        /// <summary>
        /// This reads the renko style whatever chart kind is selected. It does the same show/hide
        /// as HandleRenkoStyleSelected, then relays out the panels.
        /// </summary>
        private void HandleChartTypeChanged(object sender, EventArgs e)
        {
            // The extension and inversion rows only apply to the two advanced renko styles.
            RenkoStyle rstyle = (RenkoStyle)((ComboItem)renkoStyleComboBox.SelectedItem).value;
            if (rstyle == RenkoStyle.AdvancedClassic || rstyle == RenkoStyle.AdvancedHighLow)
            {
                SetRenkoOptionsVisible(true);
            }
            else
            {
                SetRenkoOptionsVisible(false);
            }
            RelayoutPanels();
        }

        /// <summary>
        /// This only relays out the panels, leaving visibility unchanged.
        /// </summary>
        private void HandleRenkoOptionChanged(object sender, EventArgs e)
        {
            RelayoutPanels();
        }
        /// <summary>
        /// This only relays out; the show/hide for a style change is done by
        /// HandleRenkoStyleSelected.
        /// </summary>
        private void HandleRenkoStyleChanged(object sender, EventArgs e)
        {
            RelayoutPanels();
        }

        /// <summary>
        /// This sets the extension and inversion rows' visibility without a relayout.
        /// </summary>
        private void HandleRenkoStyleSelected(object sender, EventArgs e)
        {
            RenkoStyle rstyle = (RenkoStyle)((ComboItem)renkoStyleComboBox.SelectedItem).value;
            if (rstyle == RenkoStyle.AdvancedClassic || rstyle == RenkoStyle.AdvancedHighLow)
            {
                SetRenkoOptionsVisible(true);
            }
            else
            {
                SetRenkoOptionsVisible(false);
            }
        }
        /// <summary>
        /// Shows or hides the extension and inversion rows together with their labels.
        /// </summary>
        private void SetRenkoOptionsVisible(bool show)
        {
            renkoExtensionNumeric.Visible = show;
            renkoNewExtensionNumeric.Visible = show;
            renkoNewExtensionLabel.Visible = show;
            renkoExtensionLabel.Visible = show;
        }

        /// <summary>
        /// A tick period needs a multiplier of at least 2; other periods allow 1. Changing the
        /// period also resets the multiplier to that minimum, discarding the user's value.
        /// </summary>
        private void UpdateBrickSize(object sender, EventArgs e)
        {
            if ((TimePeriods)((ComboItem)timeHeikenAshiComboBox.SelectedItem).value == TimePeriods.Tick)
            {
                timeHeikenAshiNumeric.SetMinimum(2);
                timeHeikenAshiNumeric.SetValue(2);
            }
            else
            {
                timeHeikenAshiNumeric.SetMinimum(1);
                timeHeikenAshiNumeric.SetValue(1);
            }
        }
    }
}
