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
        /// Two-way bridge between the panel controls and a TimeFrame. The getter builds a new
        /// TimeFrame from the controls for the selected chart type; the setter pushes a saved
        /// TimeFrame back into the controls.
        /// </summary>
        public TimeFrame Series 
        {
            get
            {
                TimeFrame tf = null;
                // Returns null when the selected key matches none of the cases below.
                switch (SelectedAggregationKey)
                {
                    case "tick":
                        // Tick frames store their tick count as a negative range, e.g. a count of
                        // 50 becomes -50.
                        int p = -(int)tickCount.getValue();
                        // A count of 1 is stored as 0 rather than -1, so a saved 0 means one-tick
                        // bars; the setter turns 0 back into 1.
                        p = p == -1 ? 0 : p;
                        tf = new TimeFrame(p, -1, IChartData.Create(ChartDataType.TICK_CHART, p, ""), null, false);
                        // The order flow and volume dots flags are only kept while their check
                        // boxes are visible, so a hidden but checked box never reaches the saved
                        // frame.
                        tf._showLots = chkShowLots.Visible && chkShowLots.Checked;
                        tf._showVolumesDots = chkVolumesDots.Visible && chkVolumesDots.Checked;
                        break;
                    case "time":
                        tf = new TimeFrame(TimeFrame.getModfactor((TimePeriods)((ComboItem)buildFromTimechartTimePeriods.SelectedItem).value, (int)customSecondTimeIntervalForTimeChart_textLbl.getValue()), -1, IChartData.Create(ChartDataType.TICK_CHART, -1, ""), null, false);
                        break;
                    case "priceRange":
                        // Price range frames are marked by the fixed range 2011; the setter checks
                        // for this same value to restore the price range controls, so both sides
                        // must change together.
                        tf = new TimeFrame(2011, -1, new PriceRangeData("") { Interval = (int)priceRange.getValue() }, null, false);
                        break;
                    case "renkoNew":
                        RenkoStyle rstyle = (RenkoStyle)((ComboItem)renko_style.SelectedItem).value;
                        int upBarsColor = (int)renkoBrickSizeInput.getValue();
                        int downBarsColor = (int)renko_downColor.getValue();
                        int noChangesBarsColor = (int)renko_noChangesColor.getValue();
                        bool hideNoChangebars = renkoFirstCheckBox.Checked;
                        bool showPercent = renkoSecondCheckBox.Checked;
                        bool renkoNew_OnlyShow50 = renkoNew_showOnly50Percent.Checked;

                        TimePeriods mod = (TimePeriods)((ComboItem)renkoPeriodCombo.SelectedItem).value;
                        int mod_InMinutesMultiplier = (int)renkoCountInput.getValue();

                        // Without wicks on a one-tick base, the current bar is always built
                        // whatever the check box says.
                        if (!hideNoChangebars && mod == TimePeriods.Tick && mod_InMinutesMultiplier == 1)
                        {
                            showPercent = true;
                        }

                        RenkoData renkoDaataType = new RenkoData(rstyle, upBarsColor, downBarsColor, noChangesBarsColor, hideNoChangebars, showPercent, renkoNew_OnlyShow50);

                        tf = new TimeFrame(TimeFrame.getModfactor(mod, mod_InMinutesMultiplier), -1, renkoDaataType, null, false);
                        break;
                    case "kagi":
                        tf = new TimeFrame(TimeFrame.getModfactor((TimePeriods)((ComboItem)kagiPeriodCombo.SelectedItem).value, (int)k_cb_tlt.getValue()), -1,
                            new KagiData((int)k_cb_Reversal.getValue()), null, false);
                        break;
                    case "pnf":
                        int range = (int)pnfBoxSizeInput.getValue();
                        PNFStyle style = (PNFStyle)((ComboItem)pnf_cb_style.SelectedItem).value;
                        int reversal = (int)pnfReversalInput.getValue();
                        PointAndFigureData pnfType = new PointAndFigureData(range, style, reversal);
                        tf = new TimeFrame(TimeFrame.getModfactor((TimePeriods)((ComboItem)pnfPeriodCombo.SelectedItem).value,
                            (int)pnfCountInput.getValue()), -1, pnfType, null, false);
                        break;
                    case "lineBreak":
                        LineBreakData lineBreakType = new LineBreakData((int)lb_cb_LineBreaks.getValue());
                        tf = new TimeFrame(TimeFrame.getModfactor((TimePeriods)((ComboItem)lineBreakPeriodCombo.SelectedItem).value,
                            (int)lb_cb_tlt.getValue()), -1, lineBreakType, null, false);
                        break;
                    case "volume":
                        // Volume frames carry the volume size directly as the range, not a
                        // modfactor.
                        tf = new TimeFrame((int)volumeRange.getValue(), -1, IChartData.Create(ChartDataType.TICK_CHART, -1, ""), null, false);
                        break;
                    case "cluster":
                        VolumeMode vm = (VolumeMode)((ComboItem)volumeModeCombo.SelectedItem).value;
                        VolumeProfileData clusterTypes = VolumeProfileData.Default;
                        // Without type filtering the default profile data is used and the check
                        // list is ignored.
                        if (filterClusterTypes)
                        {
                            // When every type is checked, the profile data is built with its first
                            // argument false.
                            bool allItemsChecked = clusterGroupsList.Values.Count(item => item.Checked) == clusterGroupsList.Values.Count;
                            // Only checked items count; each item's Tag holds a list of type
                            // codes.
                            IEnumerable<List<int>> items = clusterGroupsList.Values.Where(item => item.Checked).Select(x => (List<int>)x.Tag);
                            List<int> notCheckedItems = new List<int>();
                            foreach (var currentItems in items)
                            {
                                // Union keeps each code once even if it appears in more than one
                                // checked item.
                                notCheckedItems = notCheckedItems.Union(currentItems).ToList();
                            }
                            clusterTypes = new VolumeProfileData(!allItemsChecked, notCheckedItems, vm);
                        }
                        ClusterData volumeChartDataType;
                        switch (vm)
                        {
                            case VolumeMode.CustomPair:
                                // This mode needs two sub-modes, read from the two price type
                                // combos in order; the setter restores them only when exactly two
                                // are stored.
                                volumeChartDataType = new ClusterData(vm, clusterTypes, new List<VolumeMode>() { (VolumeMode)((ComboItem)pairFirstModeCombo.SelectedItem).value, (VolumeMode)((ComboItem)pairSecondModeCombo.SelectedItem).value });
                                break;
                            case VolumeMode.VolumeImbalance:
                                // Imbalance always uses delta and bid/ask as sub-modes, plus the
                                // range and percent values.
                                volumeChartDataType = new ClusterData(vm, clusterTypes, new List<VolumeMode>() { VolumeMode.Delta, VolumeMode.BuySell }, (int)sat_rangeValue.getValue(), (int)sat_percentValue.getValue());
                                break;
                            default:
                                volumeChartDataType = new ClusterData(vm, clusterTypes);
                                break;
                        }
                        tf = new TimeFrame(TimeFrame.getModfactor((TimePeriods)((ComboItem)clusterPeriodCombo.SelectedItem).value,
                            (int)clusterCountInput.getValue()), -1, volumeChartDataType, null, false);
                        break;
                    case "marketProfile":
                        TimePeriods modmp = (TimePeriods)((ComboItem)marketProfilePeriodCombo.SelectedItem).value;
                        int modmpm = (int)marketProfileCountInput.getValue();
                        TimePeriods modvp = (TimePeriods)((ComboItem)marketProfileBarPeriodCombo.SelectedItem).value;
                        int modvpm = (int)marketProfileBarCountInput.getValue();
                        // The volume profile period and multiplier go inside the data; the frame's
                        // own modfactor comes from the market profile controls.
                        MarketProfileData mpType = new MarketProfileData(modvp, modvpm);
                        tf = new TimeFrame(TimeFrame.getModfactor(modmp, modmpm), -1, mpType, null, false);
                        break;
                    case "HeikenAshi":
                        tf = new TimeFrame(TimeFrame.getModfactor((TimePeriods)((ComboItem)comboBoxtimePeriod_HeikenAshi.SelectedItem).value,
                            (int)heiken_mod_multiplier.getValue()), -1, ChartDataType.HEKIN_ASHI, null, null);
                        break;
                    case "VolumeRange":
                        // The bar size is read as an int and then widened to decimal, so
                        // fractional sizes cannot be entered here.
                        tf = new TimeFrame(0, -1, new VolumeRangeData((decimal)(int)volumeRangeBarSize.getValue()), null, false);
                        break;
                    default:
                        break;
                }
                return tf;
            }
            set
            {
                // A null frame leaves the controls unchanged.
                if (TimeFrame.AreEqual(value, null))
                {
                    return;
                }
                // Any failure while restoring, such as a malformed data string or a wrong cast, is
                // swallowed, so controls set before the failure keep their new values and the rest
                // keep their old ones.
                try
                {
                    TimePeriods mod = value.GetTimePeriod();
                    // The visibility rules are reapplied before the flags are restored.
                    UpdateOrderFlowVisibility();
                    chkShowLots.Checked = value._showLots;
                    UpdateVolumeDotsVisibility();
                    chkVolumesDots.Checked = value._showVolumesDots;

                    switch (value.GetChartDataType())
                    {
                        case ChartDataType.TICK_CHART:
                            // Cluster and market profile frames share the tick chart data type and
                            // are told apart by their compare type, so these checks must come
                            // before the range checks.
                            if (value.GetCompareType() == SeriesKind.Cluster)
                            {
                                ComboBoxHelper.setComboBox(clusterPeriodCombo, mod);
                                // The stored range is turned back into a multiplier for the given
                                // period.
                                clusterCountInput.setValue(TimeFrame.getRange(value.GetRange(), mod));

                                ClusterData vc = value.ChartData as ClusterData;
                                if (vc != null)
                                {
                                    ComboBoxHelper.setComboBox(volumeModeCombo, vc.GetVolumeMode());
                                    if (vc.GetVolumeMode() == VolumeMode.CustomPair)
                                    {
                                        if (vc.getSubModes().Count == 2)
                                        {
                                            ComboBoxHelper.setComboBox(pairFirstModeCombo, vc.getSubModes()[0]);
                                            ComboBoxHelper.setComboBox(pairSecondModeCombo, vc.getSubModes()[1]);
                                        }
                                    }
                                    else if (vc.GetVolumeMode() == VolumeMode.VolumeImbalance)
                                    {
                                        // Values missing from older settings fall back to 150 and
                                        // 30.
                                        sat_rangeValue.setValue(vc.Range ?? 150);
                                        sat_percentValue.setValue(vc.Percent ?? 30);
                                    }
                                }

                                // The chart type combo is set last in every branch, after the
                                // controls for that type have been filled.
                                ComboBoxHelper.setComboBox(chartTypeCombo, "cluster");

                            }
                            else if (value.GetCompareType() == SeriesKind.MarketProfile)
                            {
                                ComboBoxHelper.setComboBox(marketProfilePeriodCombo, mod);
                                marketProfileCountInput.setValue(TimeFrame.getRange(value.GetRange(), mod));

                                MarketProfileData md = value.ChartData as MarketProfileData;
                                if (md != null)
                                {
                                    ComboBoxHelper.setComboBox(marketProfileBarPeriodCombo, md.VPModfactor);
                                    marketProfileBarCountInput.setValue(md.VPModfactorMultiplier);
                                }
                                ComboBoxHelper.setComboBox(chartTypeCombo, "marketProfile");
                            }
                            else if (value.GetRange() <= 0)
                            {
                                ComboBoxHelper.setComboBox(chartTypeCombo, "tick");
                                tickCount.setValue(value.GetRange() == 0 ? 1 : -value.GetRange());
                            }
                            else if (value.GetRange() == 2011)
                            {
                                ComboBoxHelper.setComboBox(chartTypeCombo, "priceRange");
                                priceRange.setValue(((PriceRangeData)value.ChartData).Interval);
                            }
                            else
                            {
                                ComboBoxHelper.setComboBox(chartTypeCombo, "time");
                                ComboBoxHelper.setComboBox(buildFromTimechartTimePeriods, mod);
                                customSecondTimeIntervalForTimeChart_textLbl.setValue(TimeFrame.getRange(value.GetRange(), mod));
                            }
                            break;
                        case ChartDataType.HEKIN_ASHI:
                            ComboBoxHelper.setComboBox(chartTypeCombo, "HeikenAshi");
                            ComboBoxHelper.setComboBox(comboBoxtimePeriod_HeikenAshi, mod);
                            heiken_mod_multiplier.setValue(TimeFrame.getRange(value.GetRange(), mod));
                            break;
                        case ChartDataType.RENKO_CHART:
                            ComboBoxHelper.setComboBox(renkoPeriodCombo, mod);
                            renkoCountInput.setValue(TimeFrame.getRange(value.GetRange(), mod));
                            // Renko settings are rebuilt by parsing the frame's stored data
                            // string.
                            RenkoData renkoSettins = new RenkoData(value.GetOrignalData());
                            renkoBrickSizeInput.setValue(renkoSettins.getUpBarsColor());
                            ComboBoxHelper.setComboBox(renko_style, renkoSettins.getStyle());
                            renko_downColor.setValue(renkoSettins.getDownBarsColor());
                            renko_noChangesColor.setValue(renkoSettins.getNoChangesBarsColor());

                            renkoFirstCheckBox.Checked = renkoSettins.getHideNochange();
                            renkoSecondCheckBox.Checked = renkoSettins.getShowPercents();
                            renkoNew_showOnly50Percent.Checked = renkoSettins.getShowOnly50Percent();

                            ComboBoxHelper.setComboBox(chartTypeCombo, "renkoNew");
                            break;
                        case ChartDataType.KAGI_CHART:
                            ComboBoxHelper.setComboBox(kagiPeriodCombo, mod);
                            k_cb_tlt.setValue(TimeFrame.getRange(value.GetRange(), mod));
                            // The stored data is a '$'-separated string whose first field is the
                            // kagi range.
                            k_cb_Reversal.setValue(Convert.ToInt32(value.GetOrignalData().Split('$')[0]));
                            ComboBoxHelper.setComboBox(chartTypeCombo, "kagi");
                            break;
                        case ChartDataType.LINE_BREAK:
                            ComboBoxHelper.setComboBox(lineBreakPeriodCombo, mod);
                            lb_cb_tlt.setValue(TimeFrame.getRange(value.GetRange(), mod));
                            lb_cb_LineBreaks.setValue(((LineBreakData)value.ChartData).getLineBreaks());
                            ComboBoxHelper.setComboBox(chartTypeCombo, "lineBreak");
                            break;
                        case ChartDataType.PNF:
                            ComboBoxHelper.setComboBox(pnfPeriodCombo, mod);
                            pnfCountInput.setValue(TimeFrame.getRange(value.GetRange(), mod));
                            // Point and figure fields are range, style and reversal, at positions
                            // 0, 1 and 2.
                            pnfReversalInput.setValue(Convert.ToInt32(value.GetOrignalData().Split('$')[2]));
                            pnfBoxSizeInput.setValue(Convert.ToInt32(value.GetOrignalData().Split('$')[0]));
                            ComboBoxHelper.setComboBox(pnf_cb_style, (RenkoStyle)Convert.ToInt32(value.GetOrignalData().Split('$')[1]));
                            ComboBoxHelper.setComboBox(chartTypeCombo, "pnf");
                            break;
                        case ChartDataType.VOLUME_RANGE:
                            ComboBoxHelper.setComboBox(chartTypeCombo, "VolumeRange");
                            volumeRangeBarSize.setValue(((VolumeRangeData)value.ChartData).getBarValueDecimal());
                            break;
                        default:
                            // Unknown data types fall back to the time chart type, leaving its
                            // controls as they were.
                            ComboBoxHelper.setComboBox(chartTypeCombo, "time");
                            break;
                    }
                }
                catch { }
            }
        }
        /// <summary>
        /// Recomputes visibility, then clears any box that was hidden so a stale check cannot be
        /// saved.
        /// </summary>
        private void HandleVisibilityChanged(object sender, EventArgs e)
        {
            UpdateOrderFlowVisibility();
            UpdateVolumeDotsVisibility();
            if (!chkShowLots.Visible)
            {
                chkShowLots.Checked = false;
            }
            if (!chkVolumesDots.Visible)
            {
                chkVolumesDots.Checked = false;
            }
        }
        private void UpdateOrderFlowVisibility()
        {
            // Shown only for one-tick charts when the account has the order flow function.
            chkShowLots.Visible = tickCount.getValue() == 1 && Core2.AppContext.AppSession().AccountData.IsFunctionAllowed("FUNCTION_CHART_ORDER_FLOW_SURFACE");
        }

        private void UpdateVolumeDotsVisibility()
        {
            // Shown only for one-tick charts when the account has the volume dots function.
            chkVolumesDots.Visible = tickCount.getValue() == 1 && Core2.AppContext.AppSession().AccountData.IsFunctionAllowed("FUNCTION_CHART_VOLUME_DOTS");
        }

        private void HandleChartTypeChanged(object sender, EventArgs e)
        {
            // The extension and inversion rows only apply to the two advanced renko styles.
            RenkoStyle rstyle = (RenkoStyle)((ComboItem)renko_style.SelectedItem).value;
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

        private void HandleRenkoOptionChanged(object sender, EventArgs e)
        {
            RelayoutPanels();
        }
        private void HandleRenkoStyleChanged(object sender, EventArgs e)
        {
            RelayoutPanels();
        }

        private void HandleRenkoStyleSelected(object sender, EventArgs e)
        {
            RenkoStyle rstyle = (RenkoStyle)((ComboItem)renko_style.SelectedItem).value;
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
            renko_downColor.Visible = show;
            renko_noChangesColor.Visible = show;
            r_lbl6.Visible = show;
            r_lbl5.Visible = show;
        }

        /// <summary>
        /// A tick period needs a multiplier of at least 2; other periods allow 1. Changing the
        /// period also resets the multiplier to that minimum, discarding the user's value.
        /// </summary>
        private void UpdateBrickSize(object sender, EventArgs e)
        {
            if ((TimePeriods)((ComboItem)comboBoxtimePeriod_HeikenAshi.SelectedItem).value == TimePeriods.Tick)
            {
                heiken_mod_multiplier.setMinimum(2);
                heiken_mod_multiplier.setValue(2);
            }
            else
            {
                heiken_mod_multiplier.setMinimum(1);
                heiken_mod_multiplier.setValue(1);
            }
        }
    }
}
