using System;
using System.Collections.Generic;
using System.Linq;

namespace Screens

{
    using OffsetMode = com.TalnoNor.Trading.cache;

    [Controls2.ScreenNameAttribute("TimeFramePropertiesPanel")]
    public partial class TimeFramePropertiesPanel
    {
        public event EventHandler AggregationTypeChanged;

        public event Action<bool> ValidStateChanged;

        public event Action<int> RecalculatePanelHeight;

        static TimeFramePropertiesPanel()
        {
            clusterBuyerSellerHidden = Resources.Localizer.IsHidden("chart.timeframeselector.ClusterBuyerSellerVisibility");
        }

        public TimeFramePropertiesPanel()
        {
            InitializeComponent();
            panelsByKey = new Dictionary<string, AdvancedControls.AdvancedPanel>
            {
                { "tick", tickPanel },
                { "HeikenAshi", heikenAshiPanel },
                { "time", timePanel },
                { "kagi", kagiPanel },
                { "pnf", pnfPanel },
                { "lineBreak", lineBreakPanel },
                { "volume", volumePanel },
                { "cluster", clusterPanel },
                { "marketProfile", marketProfilePanel },
                { "renkoNew", renkoPanel },
                { "VolumeRange", volumeRangePanel },
                {
                    "priceRange",
                    priceRangePanel
                }
            };
            foreach (com.TalnoNor.Trading.cash.PNFStyle value in Enum.GetValues(typeof(com.TalnoNor.Trading.cash.PNFStyle)))
            {
                com.TalnoNor.Trading.util.Utils.ComboItem item = new com.TalnoNor.Trading.util.Utils.ComboItem("", value);
                pnf_cb_style.Items.Add(item);
            }
            pnf_cb_style.SelectedIndex = 0;
            foreach (com.TalnoNor.Trading.cash.TimePeriods value2 in Enum.GetValues(typeof(com.TalnoNor.Trading.cash.TimePeriods)))
            {
                // Tick and second periods are offered only when tick history is
                // enabled; every later SelectedIndex assumes the list as filtered here.
                if ((value2 == com.TalnoNor.Trading.cash.TimePeriods.Tick && !com.TalnoNor.Trading.util.Utils.IsTickHistoryEnabled()) || (value2 == com.TalnoNor.Trading.cash.TimePeriods.Second && !com.TalnoNor.Trading.util.Utils.IsTickHistoryEnabled()))
                {
                    continue;
                }
                // The same ComboItem instance goes into every period combo, so its display text is
                // shared by all of them.
                com.TalnoNor.Trading.util.Utils.ComboItem item2 = new com.TalnoNor.Trading.util.Utils.ComboItem("", value2);
                clusterPeriodCombo.Items.Add(item2);
                marketProfilePeriodCombo.Items.Add(item2);
                marketProfileBarPeriodCombo.Items.Add(item2);
                renkoPeriodCombo.Items.Add(item2);
                kagiPeriodCombo.Items.Add(item2);
                pnfPeriodCombo.Items.Add(item2);
                lineBreakPeriodCombo.Items.Add(item2);
                comboBoxtimePeriod_HeikenAshi.Items.Add(item2);
                // The time aggregation never gets Tick, even when tick history is enabled.
                if (value2 != com.TalnoNor.Trading.cash.TimePeriods.Tick)
                {
                    buildFromTimechartTimePeriods.Items.Add(item2);
                }
            }
            clusterPeriodCombo.SelectedIndex = 0;
            // Items 0, 1 and 2 here are positions in the period list, not fixed periods, because
            // Tick and Second are left out when tick history is off. The time combo also never
            // holds Tick, so its index 1 points at a different period than index 1 in the other
            // combos.
            buildFromTimechartTimePeriods.SelectedIndex = renkoPeriodCombo.SelectedIndex = kagiPeriodCombo.SelectedIndex = pnfPeriodCombo.SelectedIndex = lineBreakPeriodCombo.SelectedIndex = 1;
            comboBoxtimePeriod_HeikenAshi.SelectedIndex = 2;
            tickCount.Minimum = 1m;
            customSecondTimeIntervalForTimeChart_textLbl.Minimum = 1m;
            priceRange.Minimum = 1m;
            priceRangeCountInput.Minimum = 1m;
            renkoCountInput.Minimum = 1m;
            renkoBrickSizeInput.Minimum = 1m;
            k_cb_tlt.Minimum = 1m;
            k_cb_Reversal.Minimum = 1m;
            pnfCountInput.Minimum = 1m;
            pnfBoxSizeInput.Minimum = 1m;
            // Point-and-figure reversal starts at 2 while every other count and size starts at 1.
            pnfReversalInput.Minimum = 2m;
            lb_cb_tlt.Minimum = 1m;
            lb_cb_LineBreaks.Minimum = 1m;
            volumeRange.Minimum = 1m;
            clusterCountInput.Minimum = 1m;
            marketProfileCountInput.Minimum = 1m;
            marketProfileBarCountInput.Minimum = 1m;
            heiken_mod_multiplier.Minimum = 1m;
            // Subscribed before the defaults are applied, so later changes to the aggregation
            // combo refresh which parameter panel is shown.
            chartTypeCombo.SelectedIndexChanged += OnAggregationChanged;
            base.Width = 222;
            volumeModeCombo.SelectedValueChanged += OnVolumeModeChanged;
            FillVolumeModeItems();
            // Only the market profile inputs raise ValidStateChanged, so other parameter edits do
            // not re-run the validity check through these handlers.
            marketProfileBarPeriodCombo.SelectedValueChanged += RaiseValidStateChanged;
            marketProfilePeriodCombo.SelectedValueChanged += RaiseValidStateChanged;
            marketProfileBarCountInput.ValueChanged += RaiseValidStateChanged;
            marketProfileCountInput.ValueChanged += RaiseValidStateChanged;
            // These selections need the combos filled, so FillVolumeModeItems must run first.
            Bindings2.ComboBoxHelper.SetSelectedValue(pairFirstModeCombo, com.TalnoNor.Trading.cash.VolumeMode.TotalVolume);
            Bindings2.ComboBoxHelper.SetSelectedValue(pairSecondModeCombo, com.TalnoNor.Trading.cash.VolumeMode.TotalVolume);
            Bindings2.ComboBoxHelper.SetSelectedValue(volumeModeCombo, com.TalnoNor.Trading.cash.VolumeMode.TotalVolume);
            Bindings2.ComboBoxHelper.SetSelectedValue(marketProfilePeriodCombo, com.TalnoNor.Trading.cash.TimePeriods.Minute);
            Bindings2.ComboBoxHelper.SetSelectedValue(marketProfileBarPeriodCombo, com.TalnoNor.Trading.cash.TimePeriods.Minute);
            // Applied last so the defaults override the Minute selections made just above for the
            // market profile combos.
            ApplyDefaultValues();
        }

        /// <summary>
        /// Adds an aggregation choice only when its localization key
        /// "chart.timeframeselector.&lt;name&gt;" is not hidden. The stored value is the raw name,
        /// which must match a key in panelsByKey.
        /// </summary>
        private void AddTimeFrameItem(string itemName)
        {
            string text = "chart.timeframeselector." + itemName;
            if (chartTypeCombo != null && !Resources.Localizer.IsHidden(text))
            {
                chartTypeCombo.Items.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate(text), itemName));
            }
        }

        /// <summary>
        /// The pair combos get the first nine modes. CustomPair and VolumeImbalance are added after
        /// those AddRange calls, so only volumeModeCombo offers them and a pair cannot be built
        /// from another pair.
        /// </summary>
        private void FillVolumeModeItems()
        {
            List<com.TalnoNor.Trading.util.Utils.ComboItem> list = new List<com.TalnoNor.Trading.util.Utils.ComboItem>();
            list.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.VolumeMode.ClusterVolume"), com.TalnoNor.Trading.cash.VolumeMode.TotalVolume));
            list.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.VolumeMode.BuyVolume"), com.TalnoNor.Trading.cash.VolumeMode.BuyVolume));
            list.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.VolumeMode.SellVolume"), com.TalnoNor.Trading.cash.VolumeMode.SellVolume));
            list.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.VolumeMode.Delta"), com.TalnoNor.Trading.cash.VolumeMode.Delta));
            list.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.VolumeMode.VolumePercents"), com.TalnoNor.Trading.cash.VolumeMode.LevelVolumePercent));
            list.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.VolumeMode.DeltaPercents"), com.TalnoNor.Trading.cash.VolumeMode.DeltaPercent));
            list.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.VolumeMode.MaxTickVolume"), com.TalnoNor.Trading.cash.VolumeMode.MaxTickVolume));
            list.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.VolumeMode.DeltaDivVolume"), com.TalnoNor.Trading.cash.VolumeMode.DeltaRatio));
            list.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.VolumeMode.Trades"), com.TalnoNor.Trading.cash.VolumeMode.Trades));
            pairFirstModeCombo.Items.AddRange(list);
            pairSecondModeCombo.Items.AddRange(list);
            list.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.VolumeMode.CustomPair"), com.TalnoNor.Trading.cash.VolumeMode.CustomPair));
            list.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.VolumeMode.VolumeImbalance"), com.TalnoNor.Trading.cash.VolumeMode.VolumeImbalance));
            volumeModeCombo.Items.AddRange(list);
        }

        /// <summary>
        /// Hides the cluster groups block first, so a null instrument or a missing series cache
        /// leaves it hidden with the previous list unchanged.
        /// </summary>
        internal void LoadInstrumentPeriods(GAIB instrument)
        {
            clusterGroupsVisible = false;
            SetVolumeBlockVisible(clusterGroupsVisible);
            if (instrument == null)
            {
                return;
            }
            OffsetMode.SeriesCacheEntry seriesCache = Core2.AppContext.AppSession().AccountData.DCache.GetSeriesEntry(instrument);
            if (seriesCache == null)
            {
                return;
            }
            // Groups are shown only when the static localizer flag allows it and the cache has at
            // least one group.
            clusterGroupsVisible = !clusterBuyerSellerHidden && seriesCache.GetGroupCount() > 0;
            SetVolumeBlockVisible(clusterGroupsVisible);
            List<com.TalnoNor.Trading.util.Utils.BoolValue> list = new List<com.TalnoNor.Trading.util.Utils.BoolValue>();
            // Groups are merged by name, and names come out sorted by the SortedDictionary. For
            // example, ids 3 and 7 both named "A" become one checked item carrying [3, 7].
            SortedDictionary<string, List<int>> sortedDictionary = new SortedDictionary<string, List<int>>();
            foreach (int key in seriesCache.GetGroups().Keys)
            {
                string t_ClusterColor = seriesCache.GetGroup(key).Name;
                if (!sortedDictionary.TryGetValue(t_ClusterColor, out var value))
                {
                    sortedDictionary[t_ClusterColor] = value = new List<int>();
                }
                if (!value.Contains(key))
                {
                    value.Add(key);
                }
            }
            foreach (KeyValuePair<string, List<int>> item in sortedDictionary)
            {
                list.Add(new com.TalnoNor.Trading.util.Utils.BoolValue(item.Key, true, item.Value, null));
            }
            clusterGroupsList.Values = list;
            clusterGroupsList.RefreshList();
        }

        /// <summary>
        /// Rechecks every group when none is left checked, so the list never ends up with an empty
        /// selection.
        /// </summary>
        private void EnsureAnyItemChecked(object sender, EventArgs e)
        {
            if (!clusterGroupsList.IsAnyItemChecked)
            {
                clusterGroupsList.SetAllChecked(true);
            }
        }

        /// <summary>
        /// Unhooks the handlers added in the constructor before the base class disposes the
        /// controls.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (volumeModeCombo != null)
            {
                volumeModeCombo.SelectedValueChanged -= OnVolumeModeChanged;
            }
            if (marketProfileBarPeriodCombo != null)
            {
                marketProfileBarPeriodCombo.SelectedValueChanged -= RaiseValidStateChanged;
            }
            if (marketProfilePeriodCombo != null)
            {
                marketProfilePeriodCombo.SelectedValueChanged -= RaiseValidStateChanged;
            }
            if (marketProfileBarCountInput != null)
            {
                NumericInput numericInput = marketProfileBarCountInput;
                numericInput.ValueChanged -= RaiseValidStateChanged;
            }
            if (marketProfileCountInput != null)
            {
                NumericInput numericInput2 = marketProfileCountInput;
                numericInput2.ValueChanged -= RaiseValidStateChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Must be called before the panel is used: it fills the renko styles and the aggregation
        /// list and selects the first aggregation, which raises OnAggregationChanged.
        /// </summary>
        public void SetMultiInstrumentMode(bool IsMultiInstrumentSelected)
        {
            isMultiInstrumentSelected = IsMultiInstrumentSelected;
            renko_style.Items.Clear();
            foreach (com.TalnoNor.Trading.cash.RenkoStyle value in Enum.GetValues(typeof(com.TalnoNor.Trading.cash.RenkoStyle)))
            {
                com.TalnoNor.Trading.util.Utils.ComboItem item = new com.TalnoNor.Trading.util.Utils.ComboItem("", value);
                renko_style.Items.Add(item);
            }
            renko_style.SelectedIndex = 0;
            // Runs after the items exist, because the ComboItems are created with empty text.
            LocalizeRenkoStyleItems();
            RebuildTimeFrameItems();
            chartTypeCombo.SelectedIndex = 0;
        }

        private void RebuildTimeFrameItems()
        {
            chartTypeCombo.Items.Clear();
            // Tick and price-range aggregations need data capability 0 together with tick history;
            // Lite builds stop after time and tick.
            bool flag = Core2.AppContext.AppSession().AccountData.DCache.GetCapabilities().Supports(0) && com.TalnoNor.Trading.util.Utils.IsTickHistoryEnabled();
            if (flag)
            {
                AddTimeFrameItem("tick");
            }
            AddTimeFrameItem("time");
            if (!com.TalnoNor.Trading.util.Utils.IsLiteVersion & flag)
            {
                AddTimeFrameItem("priceRange");
            }
            if (!com.TalnoNor.Trading.util.Utils.IsLiteVersion)
            {
                AddTimeFrameItem("renkoNew");
            }
            if (com.TalnoNor.Trading.util.Utils.IsLiteVersion)
            {
                return;
            }
            AddTimeFrameItem("kagi");
            AddTimeFrameItem("pnf");
            AddTimeFrameItem("lineBreak");
            // Cluster and market profile also need the account function and a single instrument.
            if (Core2.AppContext.AppSession().AccountData.IsFunctionAllowed("FUNCTION_CHART_CLUSTER") && !isMultiInstrumentSelected)
            {
                AddTimeFrameItem("cluster");
            }
            if (Core2.AppContext.AppSession().AccountData.IsFunctionAllowed("FUNCTION_CHART_MARKET_PROFILE") && !isMultiInstrumentSelected)
            {
                AddTimeFrameItem("marketProfile");
            }
            AddTimeFrameItem("HeikenAshi");
            bool flag2 = Core2.AppContext.AppSession().AccountData.DCache.GetCapabilities().Supports(0);
            int[] array = Core2.AppContext.AppSession().AccountData.DCache.GetHistoryPeriods(0);
            // VolumeRange needs capability 0, data kind 4 among the kinds for 0, and a single
            // instrument; an empty kinds array excludes it.
            bool flag3 = array.Length != 0 && array.Contains(4);
            if (flag2 && flag3 && !isMultiInstrumentSelected)
            {
                AddTimeFrameItem("VolumeRange");
            }
        }

        /// <summary>
        /// Applies the same account, build and instrument rules as RebuildTimeFrameItems, but to a
        /// saved TimeFrame, so both must be changed together.
        /// </summary>
        public bool IsTimeFrameVisible(Parties.TimeFrame tFInfo)
        {
            if (tFInfo.ToString() == "#hidden#")
            {
                return false;
            }
            if (com.TalnoNor.Trading.util.Utils.IsLiteVersion)
            {
                // A period value of 0 is treated like the tick aggregation and needs the same
                // capability and tick history.
                if (tFInfo.GetPeriodValue() == 0)
                {
                    return Core2.AppContext.AppSession().AccountData.DCache.GetCapabilities().Supports(0) && com.TalnoNor.Trading.util.Utils.IsTickHistoryEnabled();
                }
                // In Lite builds only time frames, and tick frames whose period is not 2011, stay
                // visible.
                return tFInfo.GetDataType() == com.TalnoNor.Trading.cash.ChartDataType.Default || (tFInfo.GetDataType() == com.TalnoNor.Trading.cash.ChartDataType.Default && tFInfo.GetPeriodValue() != 2011);
            }
            if (tFInfo.GetKind() == Parties.SeriesKind.Cluster)
            {
                return Core2.AppContext.AppSession().AccountData.IsFunctionAllowed("FUNCTION_CHART_CLUSTER") && !isMultiInstrumentSelected;
            }
            if (tFInfo.GetKind() == Parties.SeriesKind.MarketProfile)
            {
                return Core2.AppContext.AppSession().AccountData.IsFunctionAllowed("FUNCTION_CHART_MARKET_PROFILE") && !isMultiInstrumentSelected;
            }
            bool flag = Core2.AppContext.AppSession().AccountData.DCache.GetCapabilities().Supports(0);
            // Period values 0 and 2011 depend only on capability 0 outside Lite builds.
            if (tFInfo.GetPeriodValue() == 0 || tFInfo.GetPeriodValue() == 2011)
            {
                return flag;
            }
            if (tFInfo.GetDataType() == com.TalnoNor.Trading.cash.ChartDataType.VolumeRange)
            {
                int[] array = Core2.AppContext.AppSession().AccountData.DCache.GetHistoryPeriods(0);
                bool flag2 = array.Length != 0 && array.Contains(4);
                return flag && flag2 && !isMultiInstrumentSelected;
            }
            return true;
        }

        private void RelayoutPanels()
        {
            LayoutControls();
        }

        /// <summary>
        /// Label rows step by 29 and input rows by 30, starting 4 px apart, so the two columns
        /// drift apart by 1 px per row. Changing either step shifts every later control.
        /// </summary>
        private void LayoutControls()
        {
            decimal value = renkoCountInput.Value;
            // The second checkbox is hidden only when the first period is selected with a count of
            // exactly 1.
            bool flag = renkoPeriodCombo.SelectedIndex == 0 && value == 1m;
            renkoSecondCheckBox.Visible = !flag;
            int num = 5;
            int num2 = 1;
            r_lbl1.Location = new System.Drawing.Point(7, num + 5);
            renkoPeriodCombo.Location = new System.Drawing.Point(132, num2 + 5);
            num += 29;
            num2 += 30;
            r_lbl2.Location = new System.Drawing.Point(7, num + 5);
            renkoCountInput.Location = new System.Drawing.Point(132, num2 + 5);
            num += 29;
            num2 += 30;
            r_lbl3.Location = new System.Drawing.Point(7, num + 5);
            renkoBrickSizeInput.Location = new System.Drawing.Point(132, num2 + 5);
            num += 29;
            num2 += 30;
            renkoStyleLabel.Location = new System.Drawing.Point(7, num + 5);
            renko_style.Location = new System.Drawing.Point(132, num2 + 5);
            // The two advanced styles add two input rows (extension, inversion); with those styles the checkboxes move
            // down two rows.
            bool flag2 = true;
            if (renko_style.SelectedItem != null)
            {
                com.TalnoNor.Trading.cash.RenkoStyle renkoStyle = (com.TalnoNor.Trading.cash.RenkoStyle)((com.TalnoNor.Trading.util.Utils.ComboItem)renko_style.SelectedItem).value;
                if (renkoStyle == com.TalnoNor.Trading.cash.RenkoStyle.AdvancedClassic || renkoStyle == com.TalnoNor.Trading.cash.RenkoStyle.AdvancedHighLow)
                {
                    flag2 = false;
                }
            }
            if (!flag2)
            {
                num += 29;
                num2 += 30;
                r_lbl6.Location = new System.Drawing.Point(7, num + 5);
                renko_noChangesColor.Location = new System.Drawing.Point(132, num2 + 5);
                num += 29;
                num2 += 30;
                r_lbl5.Location = new System.Drawing.Point(7, num + 5);
                renko_downColor.Location = new System.Drawing.Point(132, num2 + 5);
            }
            num += 26;
            num2 += 26;
            renkoFirstCheckBox.Location = new System.Drawing.Point(7, num + 5);
            if (!flag)
            {
                num += 21;
                num2 += 21;
                renkoSecondCheckBox.Location = new System.Drawing.Point(7, num + 5);
            }
            num += 21;
            num2 += 21;
            renkoNew_showOnly50Percent.Location = new System.Drawing.Point(7, num + 5);
            // Height is refitted only when the renko panel is showing, so a hidden panel never
            // changes the reported height.
            if (renkoPanel.Visible)
            {
                FitHeightToPanel(renkoPanel);
            }
        }

        private string SelectedAggregationKey
        {
            get
            {
                // Returns an empty string when nothing is selected; no panel is keyed by "", so
                // every panel stays hidden.
                if (chartTypeCombo != null && chartTypeCombo.SelectedItem != null && chartTypeCombo.SelectedItem is com.TalnoNor.Trading.util.Utils.ComboItem)
                {
                    return ((com.TalnoNor.Trading.util.Utils.ComboItem)chartTypeCombo.SelectedItem).value.ToString();
                }
                return string.Empty;
            }
        }

        private void OnVolumeModeChanged(object sender, EventArgs e)
        {
            // Assumes a ComboItem is selected. This holds once the constructor has set TotalVolume, but
            // would fail if the selection were ever cleared.
            com.TalnoNor.Trading.util.Utils.ComboItem comboItem = (com.TalnoNor.Trading.util.Utils.ComboItem)volumeModeCombo.SelectedItem;
            com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox advancedComboBox = pairFirstModeCombo;
            com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox advancedComboBox2 = pairSecondModeCombo;
            bool flag2 = pairFirstModeLabel.Visible = pairSecondModeLabel.Visible = (com.TalnoNor.Trading.cash.VolumeMode)comboItem.value == com.TalnoNor.Trading.cash.VolumeMode.CustomPair;
            advancedComboBox2.Visible = flag2;
            advancedComboBox.Visible = flag2;
            NumericInput numericInput = sat_rangeValue;
            NumericInput numericInput2 = sat_percentValue;
            flag2 = imbalanceRatioLabel.Visible = chkMinDifferenceLbl.Visible = (com.TalnoNor.Trading.cash.VolumeMode)comboItem.value == com.TalnoNor.Trading.cash.VolumeMode.VolumeImbalance;
            numericInput2.Visible = flag2;
            numericInput.Visible = flag2;
            LayoutVolumeSetting((com.TalnoNor.Trading.cash.VolumeMode)comboItem.value);
        }

        private void LayoutVolumeSetting(com.TalnoNor.Trading.cash.VolumeMode volumeMode)
        {
            // The pair and imbalance modes each show two extra rows, so the groups block moves
            // from y 92 to 150.
            int num = ((volumeMode != com.TalnoNor.Trading.cash.VolumeMode.CustomPair && volumeMode != com.TalnoNor.Trading.cash.VolumeMode.VolumeImbalance) ? 92 : 150);
            clusterGroupsLabel.Location = new System.Drawing.Point(7, num + 5);
            clusterGroupsList.Location = new System.Drawing.Point(132, num + 5);
        }

        private void SetVolumeBlockVisible(bool isVisible)
        {
            clusterGroupsLabel.Visible = clusterGroupsList.Visible = isVisible;
        }

        private void ApplyDefaultValues()
        {
            bool flag = Core2.AppContext.AppSession().AccountData.DCache.GetCapabilities().Supports(0);
            // Without capability 0, index 2 is used. Because the period list is filtered, the
            // period that index 2 stands for depends on tick history.
            renkoPeriodCombo.SelectedIndex = ((!flag) ? 2 : 0);
            // Both branches give 1, so the renko count default is always 1.
            renkoCountInput.Value = ((!flag) ? 1 : 1);
            renkoBrickSizeInput.Value = 10m;
            Bindings2.ComboBoxHelper.SetSelectedValue(renko_style, com.TalnoNor.Trading.cash.RenkoStyle.Classic);
            renko_downColor.Value = 50m;
            renko_noChangesColor.Value = 50m;
            renkoFirstCheckBox.Checked = false;
            renkoSecondCheckBox.Checked = true;
            renkoNew_showOnly50Percent.Checked = false;
            kagiPeriodCombo.SelectedIndex = ((!flag) ? 2 : 0);
            k_cb_tlt.Value = 1m;
            k_cb_Reversal.Value = 10m;
            pnfPeriodCombo.SelectedIndex = ((!flag) ? 2 : 0);
            pnfCountInput.Value = 1m;
            pnfReversalInput.Value = 3m;
            pnfBoxSizeInput.Value = 5m;
            // The point-and-figure style combo holds PNFStyle items but is given a RenkoStyle
            // value, so the match relies on how SetSelectedValue compares them.
            Bindings2.ComboBoxHelper.SetSelectedValue(pnf_cb_style, com.TalnoNor.Trading.cash.RenkoStyle.Classic);
            lineBreakPeriodCombo.SelectedIndex = 2;
            lb_cb_tlt.Value = 1m;
            lb_cb_LineBreaks.Value = 3m;
            clusterPeriodCombo.SelectedIndex = 2;
            clusterCountInput.Value = 15m;
            marketProfilePeriodCombo.SelectedIndex = 3;
            marketProfileCountInput.Value = 1m;
            marketProfileBarPeriodCombo.SelectedIndex = 2;
            marketProfileBarCountInput.Value = 1m;
        }

        private void OnAggregationChanged(object sender, EventArgs e)
        {
            // Subscribers are told before the panels switch, so they see the old panel still
            // visible.
            if (this.AggregationTypeChanged != null)
            {
                this.AggregationTypeChanged(sender, e);
            }
            // Every panel is hidden first so that exactly one, or none for an unknown key, is left
            // visible.
            foreach (AdvancedControls.AdvancedPanel value in panelsByKey.Values)
            {
                value.Visible = false;
            }
            string selectedKey = this.SelectedAggregationKey;
            if (selectedKey != null && panelsByKey.ContainsKey(selectedKey))
            {
                AdvancedControls.AdvancedPanel panel = panelsByKey[selectedKey];
                if (panel != null)
                {
                    // The height is fitted before the panel is shown, so the new layout is applied
                    // together with the panel appearing.
                    FitHeightToPanel(panel);
                    panel.Visible = true;
                }
            }
            // Sent even when no panel matched, so listeners re-check validity on every aggregation
            // change.
            RaiseValidStateChanged(null, EventArgs.Empty);
        }
    }
}
