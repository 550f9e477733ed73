/*
 * Lets the user pick a chart aggregation type and edit its parameters, showing one parameter panel
 * at a time. The constructor fills the period, style and volume-mode combos, maps aggregation keys
 * to panels, sets input minima and applies defaults, but does not fill chartTypeCombo.
 * SetMultiInstrumentMode stores the multi-instrument flag, rebuilds the chart type list from
 * session capabilities, function permissions and localization hiding, and selects the first entry.
 * A selection change runs OnAggregationChanged, which hides every panel, shows the one whose key
 * matches the selected item's value and raises the panel's events. IsTimeFrameVisible applies
 * similar gating to an existing TimeFrame, and LoadInstrumentPeriods fills the buyer/seller
 * selector from the instrument's series cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Screens

{
    using OffsetMode = com.TalnoNor.Trading.cache;

    [Controls2.ScreenNameAttribute("TimeFramePropertiesPanel")]
    public partial class TimeFramePropertiesPanel
    {
        /// <summary>
        /// Raised first in OnAggregationChanged, with the chart type combo as sender, so handlers
        /// see the new selection while the previous panel is still visible.
        /// </summary>
        public event EventHandler AggregationTypeChanged;

        /// <summary>
        /// Raised through RaiseValidStateChanged, which is wired to the market profile combos and
        /// numerics and also called after every aggregation change.
        /// </summary>
        public event Action<bool> ValidStateChanged;

        public event Action<int> RecalculatePanelHeight;

        /// <summary>
        /// A type initializer runs once, so the buyer/seller visibility flag is read from the
        /// localizer a single time and shared by every instance.
        /// </summary>
        static TimeFramePropertiesPanel()
        {
            clusterBuyerSellerHidden = Localization.Localizer.IsHidden("chart.timeframeselector.ClusterBuyerSellerVisibility");
        }

        public TimeFramePropertiesPanel()
        {
            InitializeComponent();
            // Keys must equal the item values passed to AddTimeFrameItem, because
            // SelectedAggregationKey returns that value's string and the lookup is case-sensitive.
            // A selected key with no entry here leaves every panel hidden.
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
                { "renkoNew", renkoNewPanel },
                { "VolumeRange", volumeRangePanel },
                {
                    "priceRange",
                    rangePanel
                }
            };
            // PNF style items get an empty caption; only the enum value is stored.
            foreach (com.TalnoNor.Trading.cash.PNFStyle value in Enum.GetValues(typeof(com.TalnoNor.Trading.cash.PNFStyle)))
            {
                com.TalnoNor.Trading.util.Utils.ComboItem item = new com.TalnoNor.Trading.util.Utils.ComboItem("", value);
                pnfStyleComboBox.Items.Add(item);
            }
            pnfStyleComboBox.SelectedIndex = 0;
            foreach (com.TalnoNor.Trading.cash.TimePeriods value2 in Enum.GetValues(typeof(com.TalnoNor.Trading.cash.TimePeriods)))
            {
                // Tick and second periods are offered only when tick history is
                // enabled; every later SelectedIndex assumes the list as filtered here.
                if ((value2 == com.TalnoNor.Trading.cash.TimePeriods.Tick && !com.TalnoNor.Trading.util.Utils.IsTickHistoryEnabled()) || (value2 == com.TalnoNor.Trading.cash.TimePeriods.Second && !com.TalnoNor.Trading.util.Utils.IsTickHistoryEnabled()))
                {
                    continue;
                }
                // One ComboItem instance is added to all eight build-from combos, plus the time
                // combo when the period is not Tick.
                com.TalnoNor.Trading.util.Utils.ComboItem item2 = new com.TalnoNor.Trading.util.Utils.ComboItem("", value2);
                clusterBuildFromComboBox.Items.Add(item2);
                mpBuildFromComboBox.Items.Add(item2);
                mpBasedOnComboBox.Items.Add(item2);
                renkoBuildFromComboBox.Items.Add(item2);
                kagiBuildFromComboBox.Items.Add(item2);
                pnfBuildFromComboBox.Items.Add(item2);
                lineBreakBuildFromComboBox.Items.Add(item2);
                timeHeikenAshiComboBox.Items.Add(item2);
                // The time aggregation never gets Tick, even when tick history is enabled.
                if (value2 != com.TalnoNor.Trading.cash.TimePeriods.Tick)
                {
                    timeBuildFromComboBox.Items.Add(item2);
                }
            }
            clusterBuildFromComboBox.SelectedIndex = 0;
            // Items 0, 1 and 2 here are positions in the period list, not fixed periods, because
            // Tick and Second are left out when tick history is off. The time combo also never
            // holds Tick, so its index 1 points at a different period than index 1 in the other
            // combos.
            timeBuildFromComboBox.SelectedIndex = renkoBuildFromComboBox.SelectedIndex = kagiBuildFromComboBox.SelectedIndex = pnfBuildFromComboBox.SelectedIndex = lineBreakBuildFromComboBox.SelectedIndex = 1;
            // Index 2 is a position in the filtered period list, like the indices set just above.
            timeHeikenAshiComboBox.SelectedIndex = 2;
            // The minima are set before ApplyDefaultValues, so every default value (PNF reversal
            // 3, renko reversal 10, cluster value 15 and so on) lies inside its range. PNF
            // reversal alone has a minimum of 2.
            tickValueNumeric.Minimum = 1m;
            timeValueNumeric.Minimum = 1m;
            rangeValueNumeric.Minimum = 1m;
            priceRangeCountInput.Minimum = 1m;
            renkoValueNumeric.Minimum = 1m;
            renkoReversalNumeric.Minimum = 1m;
            kagiValueNumeric.Minimum = 1m;
            kagiReversalNumeric.Minimum = 1m;
            pnfValueNumeric.Minimum = 1m;
            pnfBoxNumeric.Minimum = 1m;
            pnfReversalNumeric.Minimum = 2m;
            lineBreakValueNumeric.Minimum = 1m;
            lineBreakLinesNumeric.Minimum = 1m;
            volumeValueNumeric.Minimum = 1m;
            clusterValueNumeric.Minimum = 1m;
            mpBuildFromValueNumeric.Minimum = 1m;
            mpBasedOnValueNumeric.Minimum = 1m;
            timeHeikenAshiNumeric.Minimum = 1m;
            // Subscribed before any chart type selection is made, so the SelectedIndex = 0 in
            // SetMultiInstrumentMode runs OnAggregationChanged and shows the first panel.
            chartTypeCombo.SelectedIndexChanged += OnAggregationChanged;
            base.Width = 222;
            // Subscribed before the items exist and before TotalVolume is selected at the end of
            // the constructor. That selection therefore runs OnVolumeModeChanged, which sets the
            // visibility of the custom-pair and imbalance inputs and places the buyer/seller row.
            clusterDataTypeComboBox.SelectedValueChanged += OnVolumeModeChanged;
            FillVolumeModeItems();
            // Any change to the market profile period or value re-raises the valid-state event.
            mpBasedOnComboBox.SelectedValueChanged += RaiseValidStateChanged;
            mpBuildFromComboBox.SelectedValueChanged += RaiseValidStateChanged;
            mpBasedOnValueNumeric.ValueChanged += RaiseValidStateChanged;
            mpBuildFromValueNumeric.ValueChanged += RaiseValidStateChanged;
            // The two parameter combos contain only the first nine volume modes, so TotalVolume is
            // selectable in them as well.
            Bindings2.ComboBoxHelper.SelectValue(clusterPar1ComboBox, com.TalnoNor.Trading.cash.VolumeMode.TotalVolume);
            Bindings2.ComboBoxHelper.SelectValue(clusterPar2ComboBox, com.TalnoNor.Trading.cash.VolumeMode.TotalVolume);
            Bindings2.ComboBoxHelper.SelectValue(clusterDataTypeComboBox, com.TalnoNor.Trading.cash.VolumeMode.TotalVolume);
            Bindings2.ComboBoxHelper.SelectValue(mpBuildFromComboBox, com.TalnoNor.Trading.cash.TimePeriods.Minute);
            Bindings2.ComboBoxHelper.SelectValue(mpBasedOnComboBox, com.TalnoNor.Trading.cash.TimePeriods.Minute);
            // Applied last so the defaults override the Minute selections made just above for the
            // market profile combos.
            ApplyDefaultValues();
        }

        /// <summary>
        /// Builds the localization key from the item name and uses it both to test whether the
        /// entry is hidden and to get its caption. The stored value is the bare name. For example,
        /// "pnf" becomes key "chart.timeframeselector.pnf", shows the translated caption and, when
        /// selected, maps to pnfPanel through panelsByKey. Hidden names add nothing, so combo
        /// positions shift.
        /// </summary>
        private void AddTimeFrameItem(string itemName)
        {
            string text = "chart.timeframeselector." + itemName;
            if (chartTypeCombo != null && !Localization.Localizer.IsHidden(text))
            {
                chartTypeCombo.Items.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate(text), itemName));
            }
        }

        /// <summary>
        /// A single list feeds all three combos. The two parameter combos get the first nine modes.
        /// CustomPair and VolumeImbalance are appended afterwards, so only the data-type combo
        /// holds all eleven, and a custom pair cannot itself contain either of those two modes.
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
            clusterPar1ComboBox.Items.AddRange(list);
            clusterPar2ComboBox.Items.AddRange(list);
            list.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.VolumeMode.CustomPair"), com.TalnoNor.Trading.cash.VolumeMode.CustomPair));
            list.Add(new com.TalnoNor.Trading.util.Utils.ComboItem(Charting.Localization2.Translate("property.VolumeMode.VolumeImbalance"), com.TalnoNor.Trading.cash.VolumeMode.VolumeImbalance));
            clusterDataTypeComboBox.Items.AddRange(list);
        }

        /// <summary>
        /// Hides the buyer/seller block before any early return, so a null instrument or a missing
        /// cache entry leaves it hidden.
        /// </summary>
        internal void LoadInstrumentPeriods(Trading.Orders.IInstrument instrument)
        {
            clusterGroupsVisible = false;
            SetVolumeBlockVisible(clusterGroupsVisible);
            if (instrument == null)
            {
                return;
            }
            OffsetMode.SeriesCacheEntry seriesCache = global::Charting.UserSession.Current.DCache.GetSeriesEntry(instrument);
            if (seriesCache == null)
            {
                return;
            }
            // The block is shown only when localization does not hide it and the cache entry has a
            // positive Count.
            clusterGroupsVisible = !clusterBuyerSellerHidden && seriesCache.Count > 0;
            SetVolumeBlockVisible(clusterGroupsVisible);
            List<com.TalnoNor.Trading.util.Utils.BoolValue> list = new List<com.TalnoNor.Trading.util.Utils.BoolValue>();
            // Instrument ids are grouped by group name. Because SortedDictionary orders its keys,
            // selector entries come out sorted by name. For example, ids 3 and 7 in group "A" and
            // id 5 in group "B" give two entries, A with [3, 7] and B with [5]. The Contains check
            // drops repeated ids within a group.
            SortedDictionary<string, List<int>> sortedDictionary = new SortedDictionary<string, List<int>>();
            foreach (int key in seriesCache.InstrumentsById.Keys)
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
            // Setting Values replaces the whole previous list; the button text is then refreshed
            // to match it.
            clusterBuyerSellerSelector.Values = list;
            clusterBuyerSellerSelector.RefreshButtonText();
        }

        /// <summary>
        /// If the user clears every entry, all entries are checked again, so the selector never
        /// ends with an empty selection.
        /// </summary>
        private void EnsureAnyItemChecked(object sender, EventArgs e)
        {
            if (!clusterBuyerSellerSelector.IsAnyItemChecked)
            {
                clusterBuyerSellerSelector.SetAllChecked(true);
            }
        }

        /// <summary>
        /// The handlers attached in the constructor are detached here. Each is guarded by a null
        /// check on its control.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            if (clusterDataTypeComboBox != null)
            {
                clusterDataTypeComboBox.SelectedValueChanged -= OnVolumeModeChanged;
            }
            if (mpBasedOnComboBox != null)
            {
                mpBasedOnComboBox.SelectedValueChanged -= RaiseValidStateChanged;
            }
            if (mpBuildFromComboBox != null)
            {
                mpBuildFromComboBox.SelectedValueChanged -= RaiseValidStateChanged;
            }
            if (mpBasedOnValueNumeric != null)
            {
                AdvancedControls.NumericControl numericInput = mpBasedOnValueNumeric;
                numericInput.ValueChanged -= RaiseValidStateChanged;
            }
            if (mpBuildFromValueNumeric != null)
            {
                AdvancedControls.NumericControl numericInput2 = mpBuildFromValueNumeric;
                numericInput2.ValueChanged -= RaiseValidStateChanged;
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Stores the flag that RebuildTimeFrameItems and IsTimeFrameVisible read. The renko styles
        /// are cleared and re-added, so repeated calls do not duplicate them, and are then
        /// localized. Rebuilding the chart type list and selecting index 0 discards the user's
        /// previous choice and, through OnAggregationChanged, shows the first entry's panel.
        /// </summary>
        public void SetMultiInstrumentMode(bool IsMultiInstrumentSelected)
        {
            isMultiInstrumentSelected = IsMultiInstrumentSelected;
            renkoStyleComboBox.Items.Clear();
            foreach (com.TalnoNor.Trading.cash.RenkoStyle value in Enum.GetValues(typeof(com.TalnoNor.Trading.cash.RenkoStyle)))
            {
                com.TalnoNor.Trading.util.Utils.ComboItem item = new com.TalnoNor.Trading.util.Utils.ComboItem("", value);
                renkoStyleComboBox.Items.Add(item);
            }
            renkoStyleComboBox.SelectedIndex = 0;
            LocalizeRenkoStyleItems();
            RebuildTimeFrameItems();
            chartTypeCombo.SelectedIndex = 0;
        }

        /// <summary>
        /// Item order sets combo positions: tick, time, priceRange, renkoNew, kagi, pnf, lineBreak,
        /// cluster, marketProfile, HeikenAshi, VolumeRange, each subject to its condition and to
        /// localization hiding. With IsLiteVersion set, only tick and time can be added before the
        /// early return. Index 0 is therefore tick when flag holds, and otherwise time unless that
        /// entry is hidden.
        /// </summary>
        private void RebuildTimeFrameItems()
        {
            chartTypeCombo.Items.Clear();
            // Tick and price range both need the capability check and enabled tick history.
            bool flag = global::Charting.UserSession.Current.DCache.GetCapabilities().Supports(0) && com.TalnoNor.Trading.util.Utils.IsTickHistoryEnabled();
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
            // Cluster and market profile need the session function permission and a single
            // instrument.
            if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_CLUSTER") && !isMultiInstrumentSelected)
            {
                AddTimeFrameItem("cluster");
            }
            if (global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_MARKET_PROFILE") && !isMultiInstrumentSelected)
            {
                AddTimeFrameItem("marketProfile");
            }
            AddTimeFrameItem("HeikenAshi");
            // VolumeRange needs the same capability, a non-empty history period list containing 4,
            // and a single instrument.
            bool flag2 = global::Charting.UserSession.Current.DCache.GetCapabilities().Supports(0);
            int[] array = global::Charting.UserSession.Current.DCache.GetHistoryPeriods(0);
            bool flag3 = array.Length != 0 && array.Contains(4);
            if (flag2 && flag3 && !isMultiInstrumentSelected)
            {
                AddTimeFrameItem("VolumeRange");
            }
        }

        /// <summary>
        /// Mirrors the gating in RebuildTimeFrameItems for an existing TimeFrame. Checks run in
        /// order: the "#hidden#" text first, then the IsLiteVersion branch, then cluster and market
        /// profile by compare type before any period check, so those two kinds depend only on
        /// permission and instrument mode.
        /// </summary>
        public bool IsTimeFrameVisible(Parties.TimeFrame tFInfo)
        {
            if (tFInfo.ToString() == "#hidden#")
            {
                return false;
            }
            if (com.TalnoNor.Trading.util.Utils.IsLiteVersion)
            {
                if (tFInfo.Period == 0)
                {
                    return global::Charting.UserSession.Current.DCache.GetCapabilities().Supports(0) && com.TalnoNor.Trading.util.Utils.IsTickHistoryEnabled();
                }
                // In this branch only the Default data type passes.
                return tFInfo.ChartDataType == com.TalnoNor.Trading.cash.ChartDataType.Default || (tFInfo.ChartDataType == com.TalnoNor.Trading.cash.ChartDataType.Default && tFInfo.Period != 2011);
            }
            if (tFInfo.GetCompareType() == Parties.SeriesKind.Cluster)
            {
                return global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_CLUSTER") && !isMultiInstrumentSelected;
            }
            if (tFInfo.GetCompareType() == Parties.SeriesKind.MarketProfile)
            {
                return global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_CHART_MARKET_PROFILE") && !isMultiInstrumentSelected;
            }
            bool flag = global::Charting.UserSession.Current.DCache.GetCapabilities().Supports(0);
            // Periods 0 and 2011 depend only on the capability here, not on tick history.
            if (tFInfo.Period == 0 || tFInfo.Period == 2011)
            {
                return flag;
            }
            if (tFInfo.ChartDataType == com.TalnoNor.Trading.cash.ChartDataType.VolumeRange)
            {
                int[] array = global::Charting.UserSession.Current.DCache.GetHistoryPeriods(0);
                bool flag2 = array.Length != 0 && array.Contains(4);
                return flag && flag2 && !isMultiInstrumentSelected;
            }
            // Any other time frame not matched above is visible.
            return true;
        }

        private void RelayoutPanels()
        {
            LayoutControls();
        }

        /// <summary>
        /// Positions renko panel rows in code. Labels start at y = 10 and step 29, while inputs
        /// start at y = 6 and step 30: labels sit at 10, 39, 68 and 97, inputs at 6, 36, 66 and 96.
        /// Each later row therefore moves the input one pixel further down relative to its label.
        /// </summary>
        private void LayoutControls()
        {
            decimal value = renkoValueNumeric.Value;
            // With build-from index 0 and value 1, the build-current-bar checkbox is hidden and
            // its row is skipped. The index is a position in the filtered period list.
            bool flag = renkoBuildFromComboBox.SelectedIndex == 0 && value == 1m;
            buildCurrentBarCheckBox.Visible = !flag;
            int num = 5;
            int num2 = 1;
            renkoBuildFromLabel.Location = new System.Drawing.Point(7, num + 5);
            renkoBuildFromComboBox.Location = new System.Drawing.Point(132, num2 + 5);
            num += 29;
            num2 += 30;
            renkoValueLabel.Location = new System.Drawing.Point(7, num + 5);
            renkoValueNumeric.Location = new System.Drawing.Point(132, num2 + 5);
            num += 29;
            num2 += 30;
            renkoReversalLabel.Location = new System.Drawing.Point(7, num + 5);
            renkoReversalNumeric.Location = new System.Drawing.Point(132, num2 + 5);
            num += 29;
            num2 += 30;
            renkoStyleLabel.Location = new System.Drawing.Point(7, num + 5);
            renkoStyleComboBox.Location = new System.Drawing.Point(132, num2 + 5);
            // The two advanced styles add two input rows (extension, inversion); with those styles the checkboxes move
            // down two rows.
            bool flag2 = true;
            if (renkoStyleComboBox.SelectedItem != null)
            {
                com.TalnoNor.Trading.cash.RenkoStyle renkoStyle = (com.TalnoNor.Trading.cash.RenkoStyle)((com.TalnoNor.Trading.util.Utils.ComboItem)renkoStyleComboBox.SelectedItem).value;
                if (renkoStyle == com.TalnoNor.Trading.cash.RenkoStyle.AdvancedClassic || renkoStyle == com.TalnoNor.Trading.cash.RenkoStyle.AdvancedHighLow)
                {
                    flag2 = false;
                }
            }
            // For the two advanced styles, two extra rows go at labels y = 126 and 155, inputs y =
            // 126 and 156. Their visibility is not changed here.
            if (!flag2)
            {
                num += 29;
                num2 += 30;
                renkoNewExtensionLabel.Location = new System.Drawing.Point(7, num + 5);
                renkoNewExtensionNumeric.Location = new System.Drawing.Point(132, num2 + 5);
                num += 29;
                num2 += 30;
                renkoExtensionLabel.Location = new System.Drawing.Point(7, num + 5);
                renkoExtensionNumeric.Location = new System.Drawing.Point(132, num2 + 5);
            }
            // With Classic style, the show-wicks checkbox lands at y = 123, build-current-bar at
            // 144 and new-box-on-break at 165. When build-current-bar is hidden, new-box-on-break
            // moves up to 144.
            num += 26;
            num2 += 26;
            showWicksCheckBox.Location = new System.Drawing.Point(7, num + 5);
            if (!flag)
            {
                num += 21;
                num2 += 21;
                buildCurrentBarCheckBox.Location = new System.Drawing.Point(7, num + 5);
            }
            num += 21;
            num2 += 21;
            newBoxOnBreakCheckBox.Location = new System.Drawing.Point(7, num + 5);
            // The height is refit only while the renko panel is the one shown.
            if (renkoNewPanel.Visible)
            {
                FitHeightToPanel(renkoNewPanel);
            }
        }

        /// <summary>
        /// Returns the selected item's value as a string, or string.Empty when nothing or a
        /// non-ComboItem is selected. An empty key matches no panel.
        /// </summary>
        private string SelectedAggregationKey
        {
            get
            {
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
            com.TalnoNor.Trading.util.Utils.ComboItem comboItem = (com.TalnoNor.Trading.util.Utils.ComboItem)clusterDataTypeComboBox.SelectedItem;
            com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox advancedComboBox = clusterPar1ComboBox;
            com.TalnoNor.Trading.controls.AdvancedStyle.AdvancedComboBox advancedComboBox2 = clusterPar2ComboBox;
            // The chained assignment sets both labels and the flag; the combos then follow the
            // flag, so all four show only for CustomPair.
            bool flag2 = clusterPar1Label.Visible = clusterPar2Label.Visible = (com.TalnoNor.Trading.cash.VolumeMode)comboItem.value == com.TalnoNor.Trading.cash.VolumeMode.CustomPair;
            advancedComboBox2.Visible = flag2;
            advancedComboBox.Visible = flag2;
            AdvancedControls.NumericControl numericInput = setPercentageNumeric;
            AdvancedControls.NumericControl numericInput2 = minDifferenceNumeric;
            // In the same way, the percentage and minimum-difference inputs and labels show only
            // for VolumeImbalance.
            flag2 = setPercentageLabel.Visible = minDifferenceLabel.Visible = (com.TalnoNor.Trading.cash.VolumeMode)comboItem.value == com.TalnoNor.Trading.cash.VolumeMode.VolumeImbalance;
            numericInput2.Visible = flag2;
            numericInput.Visible = flag2;
            LayoutVolumeSetting((com.TalnoNor.Trading.cash.VolumeMode)comboItem.value);
        }

        /// <summary>
        /// Moves the buyer/seller row below any extra inputs: y = 97 normally, and y = 155 for
        /// CustomPair or VolumeImbalance, which show two extra rows.
        /// </summary>
        private void LayoutVolumeSetting(com.TalnoNor.Trading.cash.VolumeMode volumeMode)
        {
            int num = ((volumeMode != com.TalnoNor.Trading.cash.VolumeMode.CustomPair && volumeMode != com.TalnoNor.Trading.cash.VolumeMode.VolumeImbalance) ? 92 : 150);
            clusterBuyerSellerLabel.Location = new System.Drawing.Point(7, num + 5);
            clusterBuyerSellerSelector.Location = new System.Drawing.Point(132, num + 5);
        }

        /// <summary>
        /// Only the label and selector visibility change; the selector's values stay as they are.
        /// </summary>
        private void SetVolumeBlockVisible(bool isVisible)
        {
            clusterBuyerSellerLabel.Visible = clusterBuyerSellerSelector.Visible = isVisible;
        }

        /// <summary>
        /// The SelectedIndex values are positions in the filtered period list, so they select
        /// different periods depending on whether tick history is enabled. Renko, kagi and PNF
        /// start at index 0 when the capability is supported and at index 2 otherwise.
        /// </summary>
        private void ApplyDefaultValues()
        {
            bool flag = global::Charting.UserSession.Current.DCache.GetCapabilities().Supports(0);
            renkoBuildFromComboBox.SelectedIndex = ((!flag) ? 2 : 0);
            renkoValueNumeric.Value = ((!flag) ? 1 : 1);
            renkoReversalNumeric.Value = 10m;
            Bindings2.ComboBoxHelper.SelectValue(renkoStyleComboBox, com.TalnoNor.Trading.cash.RenkoStyle.Classic);
            renkoExtensionNumeric.Value = 50m;
            renkoNewExtensionNumeric.Value = 50m;
            showWicksCheckBox.Checked = false;
            // Together with renko index 0 and value 1 when the capability is supported, this
            // default hides the checkbox it sets in LayoutControls.
            buildCurrentBarCheckBox.Checked = true;
            newBoxOnBreakCheckBox.Checked = false;
            kagiBuildFromComboBox.SelectedIndex = ((!flag) ? 2 : 0);
            kagiValueNumeric.Value = 1m;
            kagiReversalNumeric.Value = 10m;
            pnfBuildFromComboBox.SelectedIndex = ((!flag) ? 2 : 0);
            pnfValueNumeric.Value = 1m;
            pnfReversalNumeric.Value = 3m;
            pnfBoxNumeric.Value = 5m;
            Bindings2.ComboBoxHelper.SelectValue(pnfStyleComboBox, com.TalnoNor.Trading.cash.RenkoStyle.Classic);
            lineBreakBuildFromComboBox.SelectedIndex = 2;
            lineBreakValueNumeric.Value = 1m;
            lineBreakLinesNumeric.Value = 3m;
            clusterBuildFromComboBox.SelectedIndex = 2;
            clusterValueNumeric.Value = 15m;
            // Indices 3 and 2 replace the Minute selections the constructor made for the market
            // profile combos.
            mpBuildFromComboBox.SelectedIndex = 3;
            mpBuildFromValueNumeric.Value = 1m;
            mpBasedOnComboBox.SelectedIndex = 2;
            mpBasedOnValueNumeric.Value = 1m;
        }

        /// <summary>
        /// Hides every panel before showing the matching one, so at most one panel is visible
        /// afterwards. The height is fitted before the panel becomes visible.
        /// </summary>
        private void OnAggregationChanged(object sender, EventArgs e)
        {
            if (this.AggregationTypeChanged != null)
            {
                this.AggregationTypeChanged(sender, e);
            }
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
                    FitHeightToPanel(panel);
                    panel.Visible = true;
                }
            }
            // Raised after every aggregation change, with a null sender, so listeners recheck
            // validity for the newly shown panel.
            RaiseValidStateChanged(null, EventArgs.Empty);
        }
    }
}
