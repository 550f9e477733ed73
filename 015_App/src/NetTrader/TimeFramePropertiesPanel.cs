/*
 * Converts between a ChartSeries and this panel's controls, one group of controls per chart style.
 * The ActiveChartStyle getter builds a series from the controls of the style named by
 * SelectedStyleType. Its setter does the reverse: it decodes the series' type, subtype, bar count
 * and settings object, fills the matching controls and picks the entry in mainPanelComboBox. The
 * event handlers keep several things in step with the inputs: the visibility of the order-flow and
 * volume-dots checkboxes, the extra Renko inputs and the Heiken Ashi lower limit. Several handlers
 * also call RefreshPreview.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using com.TalnoNor.Trading.cash;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.util.Utils;
using AppSettings;
using CoreTypes;
using Ui2;

namespace NetTrader
{
[ControlName("TimeFramePropertiesPanel")]
public partial class TimeFramePropertiesPanel : AdvancedPanel
{

    /// <summary>
    /// The getter and setter use the same encodings, so a series read back from these controls is
    /// described the same way as one written into them. Each branch reads a combo's SelectedItem
    /// through a ComboItem cast, so that combo must have a selection when the getter runs.
    /// </summary>
    public ChartSeries ActiveChartStyle
    {
        get
        {
            // Stays null when SelectedStyleType matches none of the cases, so callers get null for
            // an unknown key.
            ChartSeries res = null;
            switch (SelectedStyleType)
            {

                case "tick":
                    // The tick count is stored negated, and one tick per bar becomes 0. For
                    // example, ticksEveryN = 1 gives -1, which becomes 0, while ticksEveryN = 5
                    // gives -5. The setter reverses this in its "tick" branch.
                    int tick_period = -(Int32)ticksEveryN.intValue();
                    tick_period = tick_period == -1 ? 0 : tick_period;
                    // Both flags count only when their checkbox is visible as well as checked.
                    // Visibility requires ticksEveryN to be 1 and a licence function, so any other
                    // tick count leaves both flags false.
                    res =
                            new ChartSeries(tick_period, -1, ChartDataSource.Create(ChartDataType.Time, tick_period, ""), null, null)
                                    {
                                        _IsManualRange = orderFlowCheckBox.Visible && orderFlowCheckBox.Checked,
                                        _IsShowDots = volumeDotsCheckBox.Visible && volumeDotsCheckBox.Checked
                                    };
                    break;

                case "time":
                    res =
                            new ChartSeries(ChartSeries.GetPeriod((TimePeriods)((ComboItem)timeComboBox.SelectedItem).value, (Int32)timeConstant.intValue()), -1, ChartDataSource.Create(ChartDataType.Time, -1, ""), null, null);
                    break;

                case "priceRange":
                    res =
                            new ChartSeries(2011, -1, new PriceRangeSettings("")
                            {
                                _ticks = (Int32)priceRangeConstant.intValue()
                            }, null, null);
                    break;

                case "renkoNew":
                    RenkoStyle selectedStyle = (RenkoStyle)((ComboItem)renkoStyleComboBox.SelectedItem).value;
                    int size = (int)renkoSizeConstant.intValue();
                    int stat = (int)renkoStatConstant.intValue();
                    int ticks = (int)renkoTicksConstant.intValue();
                    bool reverseUsingBody = reverseBodyCheckBox.Checked;
                    bool reverseUsingWicks = reverseWicksCheckBox.Checked;
                    bool multiplyATR = multiplyAtrCheckBox.Checked;
                    TimePeriods tp = (TimePeriods)((ComboItem)timeRenkoComboBox.SelectedItem).value;
                    int tpc = (int)renkoTimeConstant.intValue();
                    // A one-tick Renko period without body reversal always turns wick reversal on,
                    // whatever reverseWicksCheckBox shows.
                    if (!reverseUsingBody && tp == TimePeriods.Tick && tpc == 1)
                    {
                        reverseUsingWicks = true;
                    }
                    var renkoNewStyle =
                            new RenkoSettings(selectedStyle, size, stat, ticks,
                                    reverseUsingBody, reverseUsingWicks, multiplyATR);
                    res =
                            new ChartSeries(ChartSeries.GetPeriod(tp, tpc), -1, renkoNewStyle, null, null);
                    break;

                case "kagi":
                    res =
                        new ChartSeries(ChartSeries.GetPeriod((TimePeriods)((ComboItem)kagiTimeComboBox.SelectedItem).value, (Int32)kagiTimeConstant.intValue()), -1,
                                new KagiSettings((Int32)kagiAtrConstant.intValue()), null, null);
                    break;

                case "pnf":
                    // The values go to PnfSettings as box, style and reversal. The setter reads
                    // them back from sizeType() as '$'-separated fields 0, 1 and 2.
                    var batman = (Int32)pnfBoxConstant.intValue();
                    var pnfStyle = (PNFStyle)((ComboItem)pnfStyleComboBox.SelectedItem).value;
                    var pnfReversal = (Int32)pnfReversalConstant.intValue();
                    var sex =  new PnfSettings(batman, pnfStyle, pnfReversal);
                    res =
                            new ChartSeries(ChartSeries.GetPeriod((TimePeriods)((ComboItem)pnfTimeComboBox.SelectedItem).value, (Int32)pnfTimeConstant.intValue()), -1,
                                    sex, null, null);
                    break;

                case "lineBreak":
                    var sss = new LineBreakSettings((int) lineBreakComboBoxConstant.intValue());
                    res =
                            new ChartSeries(ChartSeries.GetPeriod((TimePeriods)((ComboItem)lineBreakTimeComboBox.SelectedItem).value, (Int32)lineBreakTimeConstant.intValue()), -1,
                                    sss, null, null);
                    break;

                case "volume":
                    // The constant's value is passed as the period directly, without going through
                    // ChartSeries.GetPeriod.
                    res =
                            new ChartSeries((int)volumeComboBoxConstant.intValue(), -1, ChartDataSource.Create(ChartDataType.Time, -1, ""), null, null);
                    break;


                case "cluster":

                    // The default filter is used unless useCustomBarNum is set.
                    var barsClusterNum = ClusterFilter.CreateDefault();
                    if (useCustomBarNum)
                    {
                        // Only checked items count. Their Tag lists are merged with Union, so
                        // duplicates collapse: checked tags {1,2} and {2,3} give {1,2,3}.
                        var clusterCount = obsorbingClusters.Items.Where(item => item.Checked).Count();
                        var clusterGroup = obsorbingClusters.Items.Where(item => item.Checked).Select(x => (List<int>)x.Tag);
                        var allClusters = new List<int>();
                        foreach (var list in clusterGroup)
                        {
                            allClusters = allClusters.Union(list).ToList();
                        }
                        // The first argument is true only when some items are unchecked. For
                        // example, 2 checked out of 3 gives true, and all 3 checked gives false.
                        barsClusterNum = new ClusterFilter(clusterCount!=obsorbingClusters.Items.Count,allClusters);
                    }

                    // The selected mode decides which VolumeClusterSettings constructor is used
                    // and what extra data it carries.
                    var cluster_mode = (VolumeMode)((ComboItem)clusterModeComboBox.SelectedItem).value;
                    VolumeClusterSettings cluster;
                    switch (cluster_mode)
                    {
                        case VolumeMode.HeatMap:
                            // Bid comes first and ask second. The setter restores index 0 to the
                            // bid combo and index 1 to the ask combo.
                            cluster = new VolumeClusterSettings(cluster_mode, barsClusterNum,
                                new List<VolumeMode>
                                {
                                        (VolumeMode)((ComboItem)heatMapVisualBidComboBox.SelectedItem).value,
                                        (VolumeMode)((ComboItem)heatMapVisualAskComboBox.SelectedItem).value
                                });
                            break;
                        case VolumeMode.Profelo:
                        {
                            // Profelo always carries the fixed pair DeltaProf and DeltaVolume,
                            // plus the peak and low sensitivities from their constants.
                            cluster = new VolumeClusterSettings(cluster_mode, barsClusterNum, new List<VolumeMode>(2) { VolumeMode.DeltaProf, VolumeMode.DeltaVolume }, (int)proPeakSenConstant.intValue(), (int)proLowSenConstant.intValue());
                            break;
                        
                        }
                        default:
                            cluster = new VolumeClusterSettings(cluster_mode, barsClusterNum);
                            break;
                    }

                    res =
                            new ChartSeries(ChartSeries.GetPeriod((TimePeriods)((ComboItem)clusterPanelTimeCmb.SelectedItem).value, (Int32)clusterPanelTimeConstant.intValue()), -1,
                                    cluster, null, null);
                    break;

                case "marketProfile":
                    var mpTp = (TimePeriods)((ComboItem)barsMPTimeComboBox.SelectedItem).value;
                    var mpTpc = (Int32)barsMPTimeConstant.intValue();
                    // Two separate periods are involved. mpTp and mpTpc set the bar period of the
                    // series, while profileTp and profileTpc are stored inside
                    // MarketProfileSettings.
                    var profileTp = (TimePeriods)((ComboItem)profileRangeComboBox.SelectedItem).value;
                    var profileTpc = (Int32)profileRangeConstant.intValue();
                    var marketProfileStyle = new MarketProfileSettings(profileTp, profileTpc);
                    res =
                            new ChartSeries(ChartSeries.GetPeriod(mpTp, mpTpc), -1, marketProfileStyle, null, null);
                    break;

                case "HeikenAshi":
                    res =
                            new ChartSeries(ChartSeries.GetPeriod((TimePeriods)((ComboItem)timeHAComboBox.SelectedItem).value, (Int32)timeHAConstant.intValue()), -1, ChartDataType.HeikenAshi, null, null);
                    break;

                case "VolumeRange":
                    res =
                            new ChartSeries(0, -1, new VolumeRangeSettings((decimal)(int)volumeRangeConstant.intValue()), null, null);
                    break;
            }
            return res;
        }
        set
        {
            // A null-equivalent style leaves every control unchanged.
            if (ChartSeries.EqualsStyles(value, null)) return;

            // Any exception below is caught and discarded. Controls set before the failing step
            // keep their new values, and the rest keep their old ones.
            try
            {
                TimePeriods period = value.getPeriod();
                // Visibility is computed from the current ticksEveryN, before any branch below
                // changes it. Each Checked value is restored from the series whether or not its
                // checkbox ends up visible.
                UpdateOrderFlowVisibility();

                orderFlowCheckBox.Checked = value._IsManualRange;
                UpdateVolumeDotsVisibility();
                volumeDotsCheckBox.Checked = value._IsShowDots;

                switch (value.type())
                {

                    case ChartDataType.Time:
                        // Time-type series are told apart first by subtype (Volume, then
                        // MarketProfile) and then by bar count: counts up to 0 mean tick, 2011
                        // means priceRange, and anything else means time.
                        if (value.getSubType() == ChartSourceKind.Volume)
                        {
                            ComboHelper.SetComboBoxItem(clusterPanelTimeCmb, period);
                            // GetMultiple turns the stored bar count back into a multiple of the
                            // period, which is the inverse of GetPeriod in the getter.
                            clusterPanelTimeConstant.Increase((decimal)ChartSeries.GetMultiple(value.getMaximum_bar_count(), period));
                            var vol = value.Style_Add as VolumeClusterSettings;
                            if (vol != null)
                            {
                                ComboHelper.SetComboBoxItem(clusterModeComboBox, vol.getMode());
                                switch (vol.getMode())
                                {
                                    case VolumeMode.HeatMap:
                                        // The bid and ask combos are restored only when exactly
                                        // two modes are stored. Otherwise they keep their current
                                        // selections.
                                        if (vol.getBarsList().Count == 2)
                                        {
                                            ComboHelper.SetComboBoxItem(heatMapVisualBidComboBox, vol.getBarsList()[0]);
                                            ComboHelper.SetComboBoxItem(heatMapVisualAskComboBox, vol.getBarsList()[1]);
                                        }                                        
                                        break;
                                    case VolumeMode.Profelo:
                                        // Missing sensitivities fall back to 150 for peak and 30
                                        // for low.
                                        proPeakSenConstant.Increase((decimal)vol.proPeakSen.GetValueOrDefault(150));
                                        proLowSenConstant.Increase((decimal)vol.proLowSen.GetValueOrDefault(30));
                                        break;
                                }
                            }
                            ComboHelper.SetComboBoxItem(mainPanelComboBox, "cluster");
                        }

                        else if (value.getSubType() == ChartSourceKind.MarketProfile)
                        {
                            ComboHelper.SetComboBoxItem(barsMPTimeComboBox, period);
                            barsMPTimeConstant.Increase((decimal)ChartSeries.GetMultiple(value.getMaximum_bar_count(), period));
                            var market = value.Style_Add as MarketProfileSettings;
                            if (market != null)
                            {
                                ComboHelper.SetComboBoxItem(profileRangeComboBox, market.profileTp);
                                profileRangeConstant.Increase((decimal)market.profileTpc);
                            }
                            ComboHelper.SetComboBoxItem(mainPanelComboBox, "marketProfile");
                        }

                        else if (value.getMaximum_bar_count() <= 0)
                        {
                            ComboHelper.SetComboBoxItem(mainPanelComboBox, "tick");
                            // This reverses the getter's encoding: a bar count of -5 gives 5, and
                            // 0 gives 1.
                            ticksEveryN.Increase((decimal)(value.getMaximum_bar_count() != 0 ? -value.getMaximum_bar_count() : 1));
                        }
                        else if (value.getMaximum_bar_count() == 2011)
                        {
                            ComboHelper.SetComboBoxItem(mainPanelComboBox, "priceRange");
                            // This cast throws if Style_Add is not a PriceRangeSettings, and the
                            // catch below then ends the restore.
                            priceRangeConstant.Increase((decimal)((PriceRangeSettings)value.Style_Add)._ticks);
                        }
                        else
                        {
                            ComboHelper.SetComboBoxItem(mainPanelComboBox, "time");
                            ComboHelper.SetComboBoxItem(timeComboBox, period);
                            timeConstant.Increase((decimal)ChartSeries.GetMultiple(value.getMaximum_bar_count(), period));
                        }
                        break;
                    case ChartDataType.HeikenAshi:
                        ComboHelper.SetComboBoxItem(mainPanelComboBox, "HeikenAshi");
                        ComboHelper.SetComboBoxItem(timeHAComboBox, period);
                        timeHAConstant.Increase((decimal)ChartSeries.GetMultiple(value.getMaximum_bar_count(), period));
                        break;
                    case ChartDataType.Renko:
                        ComboHelper.SetComboBoxItem(timeRenkoComboBox, period);
                        renkoTimeConstant.Increase((decimal)ChartSeries.GetMultiple(value.getMaximum_bar_count(), period));
                        // The Renko settings are rebuilt by parsing the sizeType() string, not by
                        // reading Style_Add.
                        RenkoSettings s = new RenkoSettings(value.sizeType());
                        renkoSizeConstant.Increase((decimal)s.size());
                        ComboHelper.SetComboBoxItem(renkoStyleComboBox, s.getStyle());
                        renkoStatConstant.Increase((decimal)s.stat());
                        renkoTicksConstant.Increase((decimal)s.ticks());
                        reverseBodyCheckBox.Checked = s.isReverseUsingBody();
                        reverseWicksCheckBox.Checked = s.isReverseUsingWicks();
                        multiplyAtrCheckBox.Checked = s.isMultiplyATR();
                        ComboHelper.SetComboBoxItem(mainPanelComboBox, "renkoNew");
                        break;

                    case ChartDataType.Kagi:
                        ComboHelper.SetComboBoxItem(kagiTimeComboBox, period);
                        kagiTimeConstant.Increase((decimal)ChartSeries.GetMultiple(value.getMaximum_bar_count(), period));
                        // Only the first '$' field is used. A non-numeric field makes
                        // Convert.ToInt32 throw, which the catch swallows.
                        kagiAtrConstant.Increase(Convert.ToInt32(value.sizeType().Split('$')[0]));
                        ComboHelper.SetComboBoxItem(mainPanelComboBox, "kagi");
                        break;
                    case ChartDataType.LineBreak:
                        ComboHelper.SetComboBoxItem(lineBreakTimeComboBox, period);
                        lineBreakTimeConstant.Increase((decimal)ChartSeries.GetMultiple(value.getMaximum_bar_count(), period));
                        var lb = (LineBreakSettings)value.Style_Add;
                        lineBreakComboBoxConstant.Increase((decimal)lb.count());
                        ComboHelper.SetComboBoxItem(mainPanelComboBox, "lineBreak");
                        break;
                    case ChartDataType.PointFigure:
                        ComboHelper.SetComboBoxItem(pnfTimeComboBox, period);
                        pnfTimeConstant.Increase((decimal)ChartSeries.GetMultiple(value.getMaximum_bar_count(), period));
                        pnfBoxConstant.Increase(Convert.ToInt32(value.sizeType().Split('$')[0]));
                        pnfReversalConstant.Increase((Convert.ToInt32(value.sizeType().Split('$')[2])));
                        // The style field is cast to PNFStyle, as the getter reads the combo
                        // value as PNFStyle.
                        ComboHelper.SetComboBoxItem(pnfStyleComboBox, (PNFStyle)Convert.ToInt32(value.sizeType().Split('$')[1]));
                        ComboHelper.SetComboBoxItem(mainPanelComboBox, "pnf");
                        break;
                    case ChartDataType.VolumeRange:
                        ComboHelper.SetComboBoxItem(mainPanelComboBox, "VolumeRange");
                        // Style_Add must be a VolumeRangeSettings here. Any other type throws and
                        // is caught.
                        volumeRangeConstant.Increase(((VolumeRangeSettings)value.Style_Add).getVolumeRange());
                        break;
                    default:
                        // Unknown types select the time panel but leave its period controls as
                        // they were.
                        ComboHelper.SetComboBoxItem(mainPanelComboBox, "time");
                        break;
                }
            }
            catch
            {

            }
        }
    }

    /// <summary>
    /// After visibility is recomputed, a hidden checkbox is also unchecked, so a stale tick cannot
    /// reappear later when the checkbox is shown again.
    /// </summary>
    private void HandleVisibleChanged(object sender, EventArgs e)
    {
        UpdateOrderFlowVisibility();
        UpdateVolumeDotsVisibility();

        if (!orderFlowCheckBox.Visible)
        {
            orderFlowCheckBox.Checked = false;
        }

        if (!volumeDotsCheckBox.Visible)
        {
            volumeDotsCheckBox.Checked = false;
        }
    }

    private void UpdateOrderFlowVisibility()
    {
        // The checkbox is shown only for one-tick charts, and only when the current user's
        // licences include the named function.
        orderFlowCheckBox.Visible = ticksEveryN.intValue() == 1 && AppContext2.AppContext.CurrentUser().LicencesUser.HaveFunction("FUNCTION_CHART_ORDER_FLOW_SURFACE");
    }

    private void UpdateVolumeDotsVisibility()
    {
        volumeDotsCheckBox.Visible = ticksEveryN.intValue() == 1 && AppContext2.AppContext.CurrentUser().LicencesUser.HaveFunction("FUNCTION_CHART_VOLUME_DOTS");
    }

    /// <summary>
    /// Only the two reversal-wick Renko styles show the stat and ticks inputs. Unlike
    /// UpdateRenkoInputsVisibility, this handler also refreshes the preview.
    /// </summary>
    private void OnRenkoStyleSelected(object sender, EventArgs e)
    {
        var style = (RenkoStyle)((ComboItem)renkoStyleComboBox.SelectedItem).value;
        if (style == RenkoStyle.HiLowOpCloseReversalWicks || style == RenkoStyle.HiLowReversalWicks)
        {
            SetRenkoInputsVisible(true);
        }
        else
        {
            SetRenkoInputsVisible(false);
        }
        RefreshPreview();
    }

    /// <summary>
    /// This handler and the next one do nothing but refresh the preview.
    /// </summary>
    private void OnPreviewOptionChanged(object sender, EventArgs e)
    {
        RefreshPreview();
    }

    private void OnPreviewInputChanged(object sender, EventArgs e)
    {
        RefreshPreview();
    }

    /// <summary>
    /// Applies the same rule as OnRenkoStyleSelected but does not refresh the preview.
    /// </summary>
    private void UpdateRenkoInputsVisibility(object sender, EventArgs e)
    {
        var yes = (RenkoStyle)((ComboItem)renkoStyleComboBox.SelectedItem).value;
        if (yes == RenkoStyle.HiLowOpCloseReversalWicks || yes == RenkoStyle.HiLowReversalWicks)
        {
            SetRenkoInputsVisible(true);
            return;
        }
        SetRenkoInputsVisible(false);
    }

    /// <summary>
    /// The two inputs and their labels are always shown or hidden together.
    /// </summary>
    private void SetRenkoInputsVisible(bool show)
    {
        renkoStatConstant.Visible = show;
        renkoTicksConstant.Visible = show;
        renkoTicksLabel.Visible = show;
        renkoStatLabel.Visible = show;
    }

    private void OnHeikenAshiPeriodChanged(object sender, EventArgs e)
    {
            // Tick periods get a lower limit of 2, and every other period gets 1. In both cases
            // Increase is then called with that same number.
            var timeHAss = (TimePeriods)((ComboItem)timeHAComboBox.SelectedItem).value;
            if (timeHAss == TimePeriods.Tick)
            {
                timeHAConstant.setLimitMin(2);
                timeHAConstant.Increase(2);
                return;
        }
            timeHAConstant.setLimitMin(1);
            timeHAConstant.Increase(1);
    }
}
}
