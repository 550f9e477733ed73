/*
 * Draws forward curves: each selected instrument gets one price per unexpired contract for a
 * chosen curve date, and all instruments share one x-axis of expiration dates. instrumentSettings
 * and chartSettings share integer keys, with key 0 for the base row, and the colors array holds
 * palette slots handed out to those keys. UI events and the periodic RecalculateTotal mark entries
 * with needToReload and call StartUIUpdaterThread, which runs UpdateUI on a worker thread;
 * UpdateUI fetches quotes and then calls RebuildChart, which rebuilds the dataLines field read by
 * GetValue for hover values. XmlSettings saves the rows, and restoring them goes through FillLegs,
 * which recreates rows one at a time through SetInstrument.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using System.Threading.Tasks;
using System.Linq;
using System.Xml;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using LorbeVik.Cache.Instruments;
using AppSettings;
using Localization;
using Calendar;
using CoreTypes;
using WidgetKit;
using Grid;
using OrderEntry;
using AccountLookup;
using NetTrader;
using CurveData;
using ChartWindows;
using ActionMenu;
using InstrumentFilters;
using PanelActions;
using AppContext = AppContext2.AppContext;

namespace Panels
{
    [ControlName("ForwardCurvePanel")]
    public partial class ForwardCurvePanel : ApplicationPanel, IPanelShowScreenAction, IDisposable, IFairValueAction
    {
        #region UI Updater

        /// <summary>
        /// Update panel by thread
        /// </summary>
        /// <param name="forceReload">Force reload ohlc data</param>
        /// <param name="resetScale">Reset chart scale</param>
        private void StartUIUpdaterThread(bool forceReload = false, bool resetScale = false, int selectedLineId = -1, 
            bool needUpdateChart = true)
        {
            // Any updater still running is aborted before a new one starts, so one UpdateUI pass
            // at a time fills the price lists; exceptions thrown while aborting are swallowed so a
            // new pass can always start.
            try
            {
                if (thread != null)
                {
                    thread.Abort();
                    thread = null;
                }
            }
            catch { }

            // The four arguments are packed in this exact order (forceReload, resetScale,
            // selectedLineId, needUpdateChart), and UpdateUI unpacks them by position, so any
            // change here must be mirrored there.
            thread = ThreadPoolHelper.StartThread(UpdateUI, new object[] { forceReload, resetScale, selectedLineId, needUpdateChart });
        }

        /// <summary>
        /// Data cache updater
        /// </summary>
        private void UpdateUI(object state)
        {
            // Unpacks the state array built by StartUIUpdaterThread; the casts assume its
            // positions and types are unchanged.
            bool forceReload = (bool)((object[])state)[0];
            bool resetScale = (bool)((object[])state)[1];
            int selectedLineId = (int)((object[])state)[2];
            bool needUpdateChart = (bool)((object[])state)[3];

            // Enumerates a copy of the dictionary so the UI thread can add or remove rows during
            // the pass, but the InstrumentSettings objects are the same ones, so price lists
            // written below are seen by RebuildChart and GetValue.
            Dictionary<int, InstrumentSettings> instruments = new Dictionary<int, InstrumentSettings>(instrumentSettings);
            Instrument2 baseInstrument = null;
            // One local time is taken for the whole pass so every instrument compares against the
            // same "today".
            DateTime systemTime = Utils.Time_Local();

            List<int> updatedInstruments = new List<int>();

            foreach (var pair in instruments)
            {
                var instrument = pair.Value.Instrument;
                // Rows with no instrument yet (such as the empty base row) or with no unexpired
                // contracts are skipped and never fetched; their previous price list, if any, is
                // left as it was.
                if (instrument == null || pair.Value.instrumentContracts == null || pair.Value.instrumentContracts.Count == 0)
                {
                    continue;
                }

                // The base instrument is the one with the smallest minimum pip size among rows
                // that have contracts, e.g. 0.01 wins over 0.25; GetValue later rounds deltas with
                // it. It stays null when no row qualifies.
                if (baseInstrument == null || baseInstrument.MinimumPipsSize(true) > instrument.MinimumPipsSize(true))
                {
                    baseInstrument = instrument;
                }

                // The comparison uses dates only, so any curve dated today gets intraday data
                // while earlier dates get daily data.
                bool isToday = pair.Value.selectedDateTime.Date == systemTime.Date;

                var rh = new RequestHistory();
                // The request window depends on the date: for today it is the last hour up to now;
                // for a past date it runs from three days before the selected date to one day
                // after it, so the selected day's bar falls inside the range.
                rh.StartDate = isToday ? systemTime.AddHours(-1).Ticks : pair.Value.selectedDateTime.AddDays(-3).Ticks;
                rh.EndDate = isToday ? systemTime.Ticks : pair.Value.selectedDateTime.AddDays(1).Ticks;
                rh.SetForceUpdate(forceReload);
                // The same request object is reused for every contract of this instrument, so
                // settings made inside the loop carry over to later contracts.
                rh.AccountID = AppContext.CurrentUser().Session.GetVariables().Account.AccountId;

                // Only rows flagged needToReload are fetched; the others keep their existing price
                // lists and still take part in RebuildChart.
                if (pair.Value.needToReload)
                {
                    bool tickDataIsEmpty = true;
                    PictureBox statePicture = null;

                    Control statePictureCtrl = null;
                    // Key 0 is the base row, whose state icon sits in baseControlPanel; other rows
                    // are found by the name "instrumentPanel" and matched on their Tag, which
                    // holds the key.
                    if (pair.Key == 0)
                    {
                        statePictureCtrl = baseControlPanel;
                    }
                    else
                    {
                        var insCtrls = controlPanel.Controls.Find("instrumentPanel", true);
                        // The loop does not stop at the first match, so if two panels carried the
                        // same Tag the last one would be used.
                        for (var i = 0; i < insCtrls.Length; i++)
                        {
                            if ((int)insCtrls[i].Tag == pair.Key)
                            {
                                statePictureCtrl = insCtrls[i];
                            }
                        }
                    }

                    if (statePictureCtrl != null)
                    {
                        // The matched panel is expected to hold a control named "statePicture";
                        // the recursive Find returns it as the first hit.
                        statePicture = (statePictureCtrl.Controls.Find("statePicture", true)[0] as PictureBox);
                    }

                    if (statePicture != null)
                    {
                        // The loading icon is shown while this row's quotes are requested and is
                        // replaced once the contracts loop finishes.
                        statePicture.Image = loadingBitmap;
                        ToolTipHelper.ToolTipService().UpdateToolTip(statePicture);
                    }

                    // Recorded so that a partial rebuild (needUpdateChart false) swaps data only
                    // for the rows actually reloaded.
                    updatedInstruments.Add(pair.Key);
                    // A fresh list keyed by expiration date replaces the old one; every contract
                    // gets a slot that stays null until a price is found, so expirations without
                    // data still occupy an x position.
                    pair.Value.instrumentPriceList = new Dictionary<DateTime, double?>();

                    for (var i = 0; i < pair.Value.instrumentContracts.Count; i++)
                    {
                        var contract = pair.Value.instrumentContracts[i];

                        // Contracts sharing an expiration date share one slot, so a later contract
                        // with a price overwrites an earlier one.
                        if (!pair.Value.instrumentPriceList.ContainsKey(contract.ExpDate))
                        {
                            pair.Value.instrumentPriceList.Add(contract.ExpDate, null);
                        }

                        // The series period is 1 for today and 1440 for other dates, matching the
                        // one-hour versus multi-day request windows set above.
                        rh.SetSeries(new ChartSeries(isToday ? 1 : 1440, 4));
                        if (isToday)
                        {
                            // Trades are requested only for today; since the request object is
                            // reused, the flag stays set for every later contract of this
                            // instrument.
                            rh.SetObtainTrades(true);
                        }

                        // When there is no communication processor the call yields null and this
                        // contract keeps its null price.
                        var quotesList = AppContext.CurrentUser().GetCommunicationProcessor()?.GetQuote(rh);
                        if (quotesList != null && quotesList.Count > 0)
                        {
                            double? price = null;
                            if (isToday)
                            {
                                // For today the last returned bar is taken, and PriceBar[1] is
                                // read as its price.
                                price = quotesList[quotesList.Count - 1].PriceBar[1];
                            }
                            else
                            {
                                // For a past date every bar is scanned and the last one whose date
                                // equals the selected date wins; if no bar falls on that date the
                                // price stays null.
                                for (int j = 0; j < quotesList.Count; j++)
                                {
                                    if (quotesList[j].LeftTime.Date == pair.Value.selectedDateTime.Date)
                                    {
                                        price = quotesList[j].PriceBar[1];
                                    }
                                }
                            }

                            if (price.HasValue)
                            {
                                // One priced contract is enough to clear the empty-data state for
                                // the whole row.
                                tickDataIsEmpty = false;
                                pair.Value.instrumentPriceList[contract.ExpDate] = price.Value;
                            }
                        }
                    }

                    if (statePicture != null)
                    {
                        // The row shows the no-data icon only when none of its contracts got a
                        // price; otherwise the icon is cleared.
                        statePicture.Image = tickDataIsEmpty ? noDataBitmap : null;

                        if (tickDataIsEmpty)
                        {
                            ToolTipHelper.ToolTipService().SetToolTip(statePicture, Localizer.GetLabel("panel.forwardCurve.noData.ToolTip"), false, false);
                        }
                    }

                    // Clearing the flag makes later passes skip this row until a date change,
                    // instrument change, refresh or the periodic today-refresh flags it again.
                    pair.Value.needToReload = false;
                }
            }

            if (needUpdateChart && lineChart != null)
            {
                // The base instrument is only pushed to the chart on full updates; partial updates
                // keep the one set earlier.
                lineChart.BaseInstrument = baseInstrument;
            }

            // The chart is rebuilt even when no row was reloaded, since curve type or row removal
            // may have changed what is shown.
            this.RebuildChart(resetScale, selectedLineId, needUpdateChart, updatedInstruments);

            // Clearing the reference tells RecalculateTotal that no update is running, so its
            // periodic refresh may start a new one.
            thread = null;
        }

        public void RebuildChart(bool resetScale, int selectedLineId, bool needUpdateChart, List<int> instrumentsToUpdate)
        {
            // Builds chart series from each row's price list. Dates from all rows are merged and
            // sorted, each distinct date gets an integer x index, and every row records its prices
            // and dates by index. Then the chart is either fully updated or only the lines of the
            // listed instruments get new data, and the dataLines field is replaced.
            try
            {
                // This local shadows the dataLines field; it collects one CurveRow per shown
                // instrument and is copied into the field at the end.
                Dictionary<int, CurveRow> dataLines = new Dictionary<int, CurveRow>();

                List<ChartDataSource> chartSources = new List<ChartDataSource>();

                // Maps expiration date to (instrument key to plotted value); the outer keys become
                // the shared x-axis.
                Dictionary<DateTime, Dictionary<int, double>> mergedData = new Dictionary<DateTime, Dictionary<int, double>>();

                foreach (var pair in new Dictionary<int, InstrumentSettings>(instrumentSettings))
                {
                    // A row without a price list contributes no dates or points but still gets an
                    // empty CurveRow below, so it keeps a slot in dataLines.
                    if (pair.Value.instrumentPriceList != null)
                    {
                        double? firstValue = null;

                        // In Calendar mode each value is shown relative to the row's front
                        // contract price; a row whose front contract has no price is skipped
                        // entirely, including its CurveRow.
                        if (controlsType == CurveType.Calendar)
                        {
                            firstValue = pair.Value.GetFirstValue();
                            if (!firstValue.HasValue)
                            {
                                continue;
                            }
                        }

                        foreach (var data in pair.Value.instrumentPriceList)
                        {
                            // The date is added before the null and front-contract checks, so
                            // every expiration date of every row gets an x position even where no
                            // value is plotted.
                            if (!mergedData.ContainsKey(data.Key))
                            {
                                mergedData.Add(data.Key, new Dictionary<int, double>());
                            }

                            if (controlsType == CurveType.Calendar)
                            {
                                // In Calendar mode the front contract itself is left out, since
                                // its spread against itself is always zero.
                                if (data.Key == pair.Value.instrumentContracts[0].ExpDate)
                                {
                                    continue;
                                }
                            }

                            if (!data.Value.HasValue)
                            {
                                continue;
                            }

                            var value = data.Value.Value;
                            if (controlsType == CurveType.Calendar)
                            {
                                // Example: front contract 100.0 and a later contract 102.5 give a
                                // plotted value of 2.5.
                                value = value - firstValue.Value;
                            }

                            // Each row's price list has unique dates, so a row contributes at most
                            // one value per date.
                            if (!mergedData[data.Key].ContainsKey(pair.Key))
                            {
                                mergedData[data.Key].Add(pair.Key, value);
                            }
                        }
                    }

                    // Every row that was not skipped gets a CurveRow keyed by its instrument key,
                    // which the point loop below relies on when it indexes dataLines by key.
                    dataLines.Add(pair.Key, new CurveRow() { instrumentId = pair.Key });
                }

                // Sorting by date makes x indexes follow expiration order, e.g. March, June,
                // September become 0, 1, 2.
                mergedData = (from x in mergedData orderby x.Key select x).ToDictionary(x => x.Key, x => x.Value);

                var xValuesStringSource = new XValuesStringSourceData();

                Dictionary<int, LineSeriesData> showPriceByInstrument = new Dictionary<int, LineSeriesData>();

                var dateLine = new LineSeriesData(0);

                int index = 0;
                foreach (var pair in mergedData)
                {
                    foreach (var line in dataLines)
                    {
                        // Every row maps every index to its date, even where it has no price, so
                        // the ExpDate hover value can be shown for any x.
                        line.Value.expDates.Add(index, pair.Key);
                    }

                    xValuesStringSource.GetXValues().Add(index);

                    xValuesStringSource.StringValues.Add(pair.Key.ToShortDateString());

                    // The date line carries the label of each x position with a zero value and is
                    // added to the sources after the instrument series.
                    dateLine.Points.Add(new ChartPoint(index, pair.Key.ToShortDateString(), 0d, null));

                    foreach (var data in pair.Value)
                    {
                        if (!showPriceByInstrument.ContainsKey(data.Key))
                        {
                            // A series is created lazily the first time an instrument has a value,
                            // so rows with no values produce no series at all.
                            showPriceByInstrument.Add(data.Key, new LineSeriesData(data.Key));
                        }

                        showPriceByInstrument[data.Key].Points.Add(new ChartPoint(index, pair.Key.ToShortDateString(), data.Value, null));
                        // showPrices keeps the same value by x index for GetValue, which reads it
                        // back from dataLines.
                        dataLines[data.Key].showPrices.Add(index, data.Value);
                    }

                    index++;
                }

                // Ordering by key makes the series order stable regardless of the order in which
                // dates introduced each instrument.
                showPriceByInstrument = (from x in showPriceByInstrument orderby x.Key select x).ToDictionary(x => x.Key, x => x.Value);
                foreach (var p in showPriceByInstrument.Values)
                {
                    chartSources.Add(p);
                    // The series is attached to its CurveRow so partial updates can hand it to the
                    // matching chart line.
                    dataLines[p.Id].valueInfo = p;
                }

                // The x-axis and date line are only added when at least one instrument has values,
                // so an empty chart gets an empty source list.
                if (chartSources.Count > 0)
                {
                    var xValuesData = new XValuesData();
                    xValuesData.GetSources().Add(xValuesStringSource);
                    chartSources.Add(xValuesData);
                    chartSources.Add(dateLine);
                }

                if (needUpdateChart)
                {
                    // A full update passes each key's line color, a flag that is true except in
                    // Calendar mode, the scale reset request and the line to select.
                    lineChart.UpdateChart(chartSources, chartSettings.ToDictionary(x => x.Key, x => x.Value.lineColor), controlsType != CurveType.Calendar, resetScale, selectedLineId);
                }
                else
                {
                    // A partial update keeps the chart's lines and scale and only swaps the data
                    // of lines whose Id is among the reloaded instruments.
                    for (int i = 0; i < lineChart.ChartLines.Count; i++)
                    {
                        if (instrumentsToUpdate.Contains(lineChart.ChartLines[i].Id))
                        {
                            ((ChartLine)lineChart.ChartLines[i]).cLineInfo = dataLines[lineChart.ChartLines[i].Id].valueInfo;
                        }
                    }
                }

                // The field is refilled from the local rows and then sorted through
                // CurveRow.CompareTo, so dataLines is ordered by instrument key and index 0 holds
                // the lowest key; GetValue's Delta case relies on that.
                this.dataLines.Clear();
                foreach (var dl in dataLines.Values)
                {
                    this.dataLines.Add(dl);
                }
                this.dataLines.Sort();

                // Legend colors are reapplied because dataLines order may have changed.
                UpdateColors();

                if (lineChart != null)
                {
                    lineChart.InvalidateChartListBox();
                }
            }
            catch (Exception ex)
            {
                // Any failure during the rebuild is passed to the application's exception handler
                // instead of escaping to the updater thread.
                Utils.ProcessException(ex);
            }
        }

        #endregion

        #region Panel overrides

        public override string ToString()
        {
            // The same name string is used by CreateCopy to create a panel and by ShowScreen to
            // recognise a clone request for this panel type.
            return "NAME_FORWARD_CURVE_PANEL";
        }

        public override string PanelHeader
        {
            get
            {
                return Localizer.GetLabel("panel.forwardCurve");
            }
        }

        /// <summary>
        /// Apply current theme colors and images
        /// </summary>
        public override void ThemeChanged()
        {
            // The five palette slots take the theme's five forward-curve colors; this assumes
            // colors has at least five entries.
            base.ThemeChanged();

            var palette = ThemeManager.Current2().ThemePalette;

            if (colors != null)
            {
                colors[0].lineColor = new ControlStyle(palette.ForwardCurveLine1Color, 0, 1);
                colors[1].lineColor = new ControlStyle(palette.ForwardCurveLine2Color, 0, 1);
                colors[2].lineColor = new ControlStyle(palette.ForwardCurveLine3Color, 0, 1);
                colors[3].lineColor = new ControlStyle(palette.ForwardCurveLine4Color, 0, 1);
                colors[4].lineColor = new ControlStyle(palette.ForwardCurveLine5Color, 0, 1);
            }

            // Lines still tied to a palette slot follow the new theme color; lines with colorIndex
            // -1 (a custom color chosen through ChangeLineColor) keep their color.
            if (chartSettings != null)
            {
                foreach (var pair in chartSettings)
                {
                    if (pair.Value.colorIndex != -1)
                    {
                        pair.Value.lineColor = colors[pair.Value.colorIndex].lineColor;
                    }
                }
            }

            // Arrow, remove, loading and no-data images are reloaded from the palette; rows
            // created later by CreateInstrumentCtrl take the remove images from these fields.
            collapseArrow = palette.GetBitmap("w_forward_curve.01_down_arrow_default.png", false);
            collapseArrowHover = palette.GetBitmap("w_forward_curve.01_down_arrow_hover.png", false);
            expandArrow = palette.GetBitmap("w_forward_curve.01_up_arrow_default.png", false);
            expandArrowHover = palette.GetBitmap("w_forward_curve.01_up_arrow_hover.png", false);
            removeBitmap = palette.GetBitmap("common_icons.16x16_icon_remove_default.png", false);
            removeHoverBitmap = palette.GetBitmap("common_icons.16x16_icon_remove_hover.png", false);
            loadingBitmap = palette.GetBitmap("w_forward_curve.loading_history.png", false);
            noDataBitmap = palette.GetBitmap("w_forward_curve.14x14_error_yellow.png", false);

            // Called after chartSettings has been updated so the legend picks up the new line
            // colors.
            UpdateColors();

            if (addNewInstrumentBtn != null)
            {
                addNewInstrumentBtn.Image = palette.GetBitmap("common_icons.16x16_icon_add.png", false);
            }

            if (baseControlPanel != null)
            {
                baseControlPanel.Separator.TopColor = palette.Window_SeparatorTopColor;
                baseControlPanel.Separator.SetBottomColor(palette.Window_SeparatorBottomColor);
            }

            if (fairValueCalculator != null)
            {
                fairValueCalculator.ApplyImages(
                    palette.GetBitmap("common_icons.16x16_forvard_curve_fair_value_calculator_default.png", false),
                    palette.GetBitmap("common_icons.16x16_forvard_curve_fair_value_calculator_hover.png", false),
                    null,
                    palette.GetBitmap("common_icons.16x16_forvard_curve_fair_value_calculator_clicked.png", false),
                    palette.GetBitmap("common_icons.16x16_forvard_curve_fair_value_calculator_checked.png", false),
                    null,
                    false);
            }

            if (lineChart != null)
            {
                lineChart.ThemeChanged();
            }

            if (controlPanel != null)
            {
                // Every date slider under the control panel, including the base row's, is
                // re-themed through the recursive name search.
                foreach (Control dateSelector in controlPanel.Controls.Find("dateSelector", true))
                {
                    (dateSelector as DateRangeSlider).ThemeChanged();
                }
            }
        }

        /// <summary>
        /// Update texts and tooltips
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            // The base row's date slider is held in a field, so it is localized directly; added
            // rows are reached by name below.
            exirationDateSelector?.Localize();

            ToolTipHelper.ToolTipService().SetToolTip(addNewInstrumentBtn, Localizer.GetLabel("panel.forwardCurve.addButton.ToolTip"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(curveTypeComboBox, Localizer.GetLabel("panel.forwardCurve.typeComboBox.ToolTip"), false, false);

            if (controlPanel != null)
            {
                // Only comboboxes created by CreateInstrumentCtrl carry the name
                // "SymbolsCombobox", so this loop reaches added rows and not the base row's
                // combobox.
                foreach (Control symbolsCombobox in controlPanel.Controls.Find("SymbolsCombobox", true))
                {
                    ToolTipHelper.ToolTipService().SetToolTip(symbolsCombobox, Localizer.GetLabel("panel.forwardCurve.symbolSelector.ToolTip"), false, false);
                }

                foreach (Control removeBtn in controlPanel.Controls.Find("removeBtn", true))
                {
                    ToolTipHelper.ToolTipService().SetToolTip(removeBtn, Localizer.GetLabel("panel.forwardCurve.removeButton.ToolTip"), false, false);
                }
            }

            if (fairValueCalculator != null)
            {
                ToolTipHelper.ToolTipService().SetToolTip(fairValueCalculator, Localizer.GetLabel("panel.forwardCurve.FairValue.ToolTip"), false, false);
            }
        }

        protected override Rectangle CorrectDefaultDetachSize(Rectangle r)
        {
            // The default detached size is always 1000 by 600; the incoming rectangle only
            // contributes its location.
            r.Width = 1000;
            r.Height = 600;
            return r;
        }

        public override ArrayList Properties
        {
            get
            {
                // The chart's properties are appended to the panel's own list so both are saved
                // and edited together.
                ArrayList properties = base.Properties;
                if (lineChart != null)
                {
                    properties.AddRange(lineChart.GetProperties());
                }

                return properties;
            }
        }

        public override void callBack(ArrayList properties)
        {
            // The chart applies its properties before the base panel handles the same list.
            if (lineChart != null)
            {
                lineChart.ApplyProperties(properties);
            }

            base.callBack(properties);
        }

        /// <summary>
        /// Reload all instruments with current settings
        /// </summary>
        public override void ReInitialize()
        {
            // Rows are rebuilt from copies because FillLegs clears instrumentSettings and
            // chartSettings before it reads its sources.
            base.ReInitialize();
            try
            {
                Dictionary<int, InstrumentSettings> instrumentSource = new Dictionary<int, InstrumentSettings>();
                foreach (var pair in instrumentSettings)
                {
                    // Clone keeps only the instrument and curve date, so contracts and prices are
                    // loaded again for every row.
                    instrumentSource.Add(pair.Key, pair.Value.Clone());
                }

                Dictionary<int, LineSettings> colorSource = new Dictionary<int, LineSettings>();
                foreach (var pair in chartSettings)
                {
                    colorSource.Add(pair.Key, pair.Value.Copy());
                }

                // FillLegs is async void, so this returns once it reaches its first await; the
                // catch covers cancellation thrown before then.
                this.FillLegs(instrumentSource, colorSource);
            }
            catch (OperationCanceledException)
            {
            }
        }

        public override ApplicationPanel CreateCopy()
        {
            try
            {
                // A new panel of this type is created through the window manager; the cast yields
                // null if a different type comes back.
                ForwardCurvePanel copy = PanelFactory.WindowManager.CreatePanel("NAME_FORWARD_CURVE_PANEL", false, true, true) as ForwardCurvePanel;
                if (copy != null)
                {
                    // The curve type is copied first so the copy's rebuild uses the same mode.
                    copy.curveTypeComboBox.SelectedIndex = curveTypeComboBox.SelectedIndex;
                    // The getter serializes this panel's rows and colors, and the copy's setter
                    // rebuilds them through FillLegs.
                    copy.XmlSettings = XmlSettings;
                }

                return copy;
            }
            catch (OperationCanceledException)
            {
            }

            return null;
        }

        /// <summary>
        /// Periodically reload curves of the current day
        /// </summary>
        public override void RecalculateTotal()
        {
            // Nothing runs until the session data cache is loaded.
            if (AppContext.CurrentUser().Session.DCache == null || !AppContext.CurrentUser().Session.DCache.IsLoaded())
            {
                return;
            }

            if (lineChart != null)
            {
                // The chart gets its own recalculation on every call; only the reload below is
                // throttled.
                lineChart.RecalculateTotal();
            }

            try
            {
                // Reloading is throttled by a counter: when it exceeds 45 it resets to 0 and the
                // final increment makes it 1, so a reload is tried on every 46th call.
                if (refreshCounter > 45)
                {
                    refreshCounter = 0;
                    // If an update is still running the reload is skipped and the counter is left
                    // at 1, so the next attempt comes after another 45 calls.
                    if (thread != null)
                    {
                        refreshCounter++;
                        return;
                    }

                    DateTime today = Utils.Time_Local().Date;
                    bool needRefresh = false;
                    bool needUpdateChart = false;
                    foreach (var pair in instrumentSettings)
                    {
                        // Only curves dated today are refreshed, since past curve dates use closed
                        // daily bars.
                        if (pair.Value.selectedDateTime.Date == today)
                        {
                            pair.Value.needToReload = true;
                            needRefresh = true;
                            // A today-dated row that has never been loaded needs a full chart
                            // update because the chart has no line for it yet; otherwise only
                            // existing lines get new data.
                            if (pair.Value.instrumentPriceList == null)
                            {
                                needUpdateChart = true;
                            }
                        }
                    }

                    if (needRefresh)
                    {
                        // forceReload stays false so the quote request is not forced, and the
                        // scale is kept.
                        this.StartUIUpdaterThread(false, false, -1, needUpdateChart);
                    }
                }

                refreshCounter++;
            }
            catch { }
        }

        void IDisposable.Dispose()
        {
            // The explicit interface call goes through the same Dispose(bool) path as the base
            // class.
            Dispose(true);
        }

        protected override void Dispose(bool disposing)
        {
            // The Opening handler is detached before the menu is disposed so the menu no longer
            // refers back to this panel.
            if (menu != null)
            {
                menu.Opening -= new System.ComponentModel.CancelEventHandler(this.Contex_Opening);
                menu.Dispose();
                menu = null;
            }

            if (thread != null)
            {
                // The updater is aborted so it stops before the chart it writes to is disposed
                // just below.
                thread.Abort();
                thread = null;
            }

            if (lineChart != null)
            {
                lineChart.Dispose();
                lineChart = null;
            }

            // Cancelling the token makes pending SetInstrument calls throw at their cancellation
            // checks instead of touching controls of the disposed panel.
            exTaskTokenSource.Cancel();
            base.Dispose(disposing);
        }

        public override XmlElement XmlSettings
        {
            get
            {
                try
                {
                    // One child element per instrument is written in dictionary order; line color,
                    // palette index, style and width are added as attributes only when the key has
                    // line settings.
                    XmlElement curveElement = XmlDocumentFactory.Document.CreateElement("forwardCurveElement");
                    foreach (int index in instrumentSettings.Keys)
                    {
                        XmlElement instrumentElement = instrumentSettings[index].ToXml();
                        if (instrumentElement != null && chartSettings.ContainsKey(index))
                        {
                            instrumentElement.SetAttribute("Color", DynProperty.ColorToString(chartSettings[index].lineColor.LineColor));
                            instrumentElement.SetAttribute("ColorIndex", chartSettings[index].colorIndex.ToString());
                            instrumentElement.SetAttribute("Style", chartSettings[index].lineColor.Style.ToString());
                            instrumentElement.SetAttribute("Width", chartSettings[index].lineColor.Width.ToString());
                        }

                        if (instrumentElement != null)
                        {
                            curveElement.AppendChild(instrumentElement);
                        }
                    }

                    // The curve element is appended to the base panel's settings; if anything
                    // above throws, the base settings are returned without any curve rows.
                    XmlElement settings = base.XmlSettings;
                    settings.AppendChild(curveElement);
                    return settings;
                }
                catch { }

                return base.XmlSettings;
            }
            set
            {
                try
                {
                    // A null value is ignored and leaves the current rows in place.
                    if (value == null)
                    {
                        return;
                    }

                    base.XmlSettings = value;

                    Dictionary<int, InstrumentSettings> instrumentSource = new Dictionary<int, InstrumentSettings>();
                    Dictionary<int, LineSettings> colorSource = new Dictionary<int, LineSettings>();
                    // Keys are reassigned from 0 in document order, so gaps left by removed rows
                    // close up: saved keys 0, 2, 4 come back as 0, 1, 2.
                    int index = 0;
                    foreach (XmlNode node in value.ChildNodes)
                    {
                        if (node.Name != "forwardCurveElement")
                        {
                            continue;
                        }

                        foreach (XmlNode child in node.ChildNodes)
                        {
                            InstrumentSettings settings = new InstrumentSettings();
                            // LoadFromXml only restores the symbol and date; the instrument itself
                            // is resolved later in FillLegs.
                            settings.LoadFromXml((XmlElement)child);
                            instrumentSource.Add(index, settings);

                            LineSettings lineSettings = new LineSettings();
                            // The four line attributes are read directly; a child without them
                            // throws, and the catch below ends the whole restore before FillLegs
                            // runs.
                            string color = child.Attributes["Color"].Value;
                            int colorIndex = -1;
                            // Values are taken as parsed; an attribute that does not parse leaves
                            // 0 in its variable rather than the initial value.
                            int.TryParse(child.Attributes["ColorIndex"].Value, out colorIndex);
                            int style = 0;
                            int.TryParse(child.Attributes["Style"].Value, out style);
                            int width = 1;
                            int.TryParse(child.Attributes["Width"].Value, out width);
                            lineSettings.lineColor = new ControlStyle(DynProperty.StringToColor(color), style, width);
                            lineSettings.colorIndex = colorIndex;
                            colorSource.Add(index, lineSettings);
                            index++;
                        }
                    }

                    // FillLegs replaces all current rows with the parsed ones.
                    this.FillLegs(instrumentSource, colorSource);
                }
                catch { }
            }
        }

        #endregion

        #region Chart values

        /// <summary>
        /// Get values of all lines at chart point
        /// </summary>
        /// <param name="dataX">Chart point</param>
        /// <param name="itemId">Value key</param>
        /// <returns>Value of each line</returns>
        public string[] GetValue(double dataX, string itemId)
        {
            // The chart position is truncated to the integer x index RebuildChart assigned, e.g.
            // 2.7 reads index 2; one value is returned per dataLines entry, in instrument-key
            // order.
            int x = (int)dataX;
            string[] values = new string[dataLines.Count];
            try
            {
                switch (itemId)
                {
                    case "Symbol":
                        for (int i = 0; i < dataLines.Count; i++)
                        {
                            // The symbol is read from the live settings by the row's key; a row
                            // whose key is no longer present throws, and the catch below returns
                            // what has been filled so far.
                            values[i] = instrumentSettings[dataLines[i].instrumentId].Instrument.SourceName;
                        }
                        break;
                    case "ExpDate":
                        for (int i = 0; i < dataLines.Count; i++)
                        {
                            if (!dataLines[i].expDates.ContainsKey(x))
                            {
                                // "N/A" marks rows without that index; since RebuildChart gives
                                // every row every date, this mostly happens for rows built before
                                // the latest rebuild.
                                values[i] = "N/A";
                            }
                            else
                            {
                                values[i] = dataLines[i].expDates[x].ToShortDateString();
                            }
                        }
                        break;
                    case "Price":
                        for (int i = 0; i < dataLines.Count; i++)
                        {
                            if (!dataLines[i].showPrices.ContainsKey(x))
                            {
                                values[i] = "N/A";
                            }
                            else if (dataType == DataType.Absolute)
                            {
                                values[i] = dataLines[i].showPrices[x].ToString();
                            }
                            else
                            {
                                double? basisValue = instrumentSettings[dataLines[i].instrumentId].GetFirstValue();
                                if (basisValue.HasValue)
                                {
                                    scaleOptions.BaseValue = basisValue.Value;
                                    values[i] = instrumentSettings[dataLines[i].instrumentId].Instrument.formatPrice(scaleOptions.ConvertValue(dataLines[i].showPrices[x]), false);
                                }
                                else
                                {
                                    values[i] = "N/A";
                                }
                            }
                        }
                        break;
                    case "Delta":
                        // The first row has no delta; each later row is compared with the first
                        // row in dataLines, which is the lowest key.
                        values[0] = "N/A";
                        for (int i = 1; i < dataLines.Count; i++)
                        {
                            // A delta is only shown when both rows have a price at this x and both
                            // rows refer to the same Instrument object, i.e. the same instrument
                            // plotted for two curve dates.
                            if (dataLines[i].showPrices.ContainsKey(x) && dataLines[0].showPrices.ContainsKey(x)
                                && ReferenceEquals(instrumentSettings[dataLines[i].instrumentId].Instrument, instrumentSettings[dataLines[0].instrumentId].Instrument))
                            {
                                decimal delta;
                                if (dataType == DataType.Absolute)
                                {
                                    // Absolute delta is the price difference rounded with the base
                                    // instrument's minimum pip size, e.g. 102.37 minus 101.12
                                    // gives 1.25 with a 0.01 pip.
                                    delta = AdvancedNumeric.RoundTo((decimal)(dataLines[i].showPrices[x] - dataLines[0].showPrices[x]), lineChart.BaseInstrument.MinimumPipsSize(true));
                                }
                                else
                                {
                                    double? baseValue = instrumentSettings[dataLines[0].instrumentId].GetFirstValue();
                                    double? lineValue = instrumentSettings[dataLines[i].instrumentId].GetFirstValue();
                                    // Both rows need a front contract price, although only the
                                    // compared row's price is used as the conversion base.
                                    if (!baseValue.HasValue || !lineValue.HasValue)
                                    {
                                        values[i] = "N/A";
                                        continue;
                                    }

                                    // Both prices are converted with the same base, the compared
                                    // row's front price, so the delta is measured on one scale.
                                    scaleOptions.BaseValue = lineValue.Value;
                                    delta = (decimal)scaleOptions.ConvertValue(dataLines[i].showPrices[x]);
                                    delta -= (decimal)scaleOptions.ConvertValue(dataLines[0].showPrices[x]);
                                    delta = AdvancedNumeric.RoundTo(delta, lineChart.BaseInstrument.MinimumPipsSize(true));
                                }

                                values[i] = delta.ToString();
                            }
                            else
                            {
                                values[i] = "N/A";
                            }
                        }
                        break;
                }
            }
            catch { }

            return values;
        }

        public List<string> GetItemKeys()
        {
            // These keys must match the cases handled by GetValue.
            return new List<string>() { "Symbol", "ExpDate", "Price", "Delta" };
        }

        /// <summary>
        /// Force reload of all instruments
        /// </summary>
        public void RefreshData()
        {
            // Every row is flagged, and forceReload true is passed on to the quote requests.
            foreach (var pair in instrumentSettings)
            {
                pair.Value.needToReload = true;
            }

            this.StartUIUpdaterThread(true, false, -1, true);
        }

        #endregion

        /// <summary>
        /// Build panel controls
        /// </summary>
        private void InitializeBody()
        {
            // The control panel is docked at the bottom; its height is recalculated from the row
            // count by UpdateControlPanelHeight.
            controlPanel = new AdvancedPanel();

            controlPanel.Dock = DockStyle.Bottom;
            controlPanel.Height = 300;
            Controls.Add(controlPanel);

            addNewInstrumentBtn = new AdvancedButton();
            addNewInstrumentBtn.AccessibleRole = AccessibleRole.PushButton;
            addNewInstrumentBtn.Checked = false;
            addNewInstrumentBtn.Cursor = Cursors.Default;
            addNewInstrumentBtn.DialogResult = DialogResult.Cancel;
            addNewInstrumentBtn.Image = null;
            addNewInstrumentBtn.ImageAlign = ContentAlignment.MiddleCenter;
            addNewInstrumentBtn.Location = new Point(7, 10);
            addNewInstrumentBtn.Name = "addButton";
            addNewInstrumentBtn.Size = new Size(45, 21);
            addNewInstrumentBtn.StandartContextMenuBehaviour = false;
            addNewInstrumentBtn.AdvancedButtonStyle = AdvancedButtonStyle.AlwaysRaised;
            // The add button starts disabled; it is enabled once the base row gets an instrument
            // in SetInstrument.
            this.UpdateCreatingButtonAvailability(false);
            addNewInstrumentBtn.Click += new EventHandler(this.OnClickAdd);

            curveTypeComboBox = new AdvancedComboBox();
            curveTypeComboBox.Location = new Point(67, 10);
            curveTypeComboBox.Size = new Size(200, 21);
            curveTypeComboBox.Items.Add(new Utils.ComboItem(Localizer.GetLabel("panel.forwardCurve.Type.SingleFutures"), (int)CurveType.Single));
            curveTypeComboBox.Items.Add(new Utils.ComboItem(Localizer.GetLabel("panel.forwardCurve.Type.FrontContractCalendarSpread"), (int)CurveType.Calendar));
            // The handler is attached before the first selection is made, so setting SelectedIndex
            // below already sets controlsType and starts an update.
            curveTypeComboBox.SelectedIndexChanged += new EventHandler(this.OnCurveTypeIndexChange);
            curveTypeComboBox.SelectedIndex = 0;

            baseControlPanel = new AdvancedPanel();
            baseControlPanel.Dock = DockStyle.Top;
            baseControlPanel.Height = 80;
            baseControlPanel.Controls.Add(addNewInstrumentBtn);
            baseControlPanel.Controls.Add(curveTypeComboBox);

            controlPanel.Controls.Add(baseControlPanel);

            fairValueCalculator = new AdvancedButton();
            fairValueCalculator.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            // Placed 7 pixels from the right edge and right-anchored so it stays there when the
            // panel is resized.
            fairValueCalculator.Location = new Point(baseControlPanel.Width - 7 - 21, 10);
            fairValueCalculator.ImageAlign = ContentAlignment.MiddleCenter;
            fairValueCalculator.AdvancedButtonStyle = AdvancedButtonStyle.ClickOnly;
            fairValueCalculator.Size = new Size(21, 21);
            fairValueCalculator.Click += OnClickFairValueCalc;
            fairValueCalculator.Name = "fairValueCalculator";
            // The fair value button is hidden when its ribbon label is configured as hidden.
            fairValueCalculator.Visible = !Localizer.IsLabelHidden("ribbon.tools.futuresFairValue");
            baseControlPanel.Controls.Add(fairValueCalculator);

            collapseBtn = new AdvancedPanel();
            collapseBtn.Location = new Point(0, 0);
            collapseBtn.Dock = DockStyle.Top;
            collapseBtn.BackgroundImageLayout = ImageLayout.Center;
            // The 12-pixel strip matches the height the control panel shrinks to when collapsed,
            // so only the strip remains visible.
            collapseBtn.Height = 12;
            collapseBtn.MouseEnter += new EventHandler(this.OnMouseEnterCollapse);
            collapseBtn.MouseLeave += new EventHandler(this.OnMouseLeaveCollapse);
            collapseBtn.Click += new EventHandler(this.OnClickCollapse);
            controlPanel.Controls.Add(collapseBtn);

            AdvancedPanel newPanel = new AdvancedPanel();
            newPanel.Location = new Point(7, 31);
            newPanel.Size = new Size(Width - 36, 46);
            newPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // Tag 0 ties this row to the base entry of instrumentSettings; OnDateChanged and
            // ChangeInstrument read the key from the parent's Tag.
            newPanel.Tag = 0;

            // The base row's combobox and panel are not given the names used by added rows, so
            // name searches for "SymbolsCombobox" and "instrumentPanel" only find added rows.
            instrumentCombobox = new CtrlSymbolsForOptionTicket();
            instrumentCombobox.Location = new Point(0, 21);
            instrumentCombobox.Size = new Size(150, 21);
            instrumentCombobox.ChangeInstrumentEvent = new SymbolEventHandler(ChangeInstrument);

            newPanel.Controls.Add(instrumentCombobox);
            ToolTipHelper.ToolTipService().SetToolTip(instrumentCombobox, Localizer.GetLabel("panel.forwardCurve.symbolSelector.ToolTip"), false, false);

            // Key 0 is created here with the first free palette slot; later code assumes the base
            // entry exists.
            instrumentSettings.Add(0, new InstrumentSettings());
            IncreaseColorIndexCounter(0);

            PictureBox statePic = new PictureBox();
            statePic.Location = new Point(160, 23);
            statePic.Size = new Size(14, 14);
            statePic.Name = "statePicture";
            newPanel.Controls.Add(statePic);

            exirationDateSelector = new DateRangeSlider();
            exirationDateSelector.Location = new Point(181, 0);
            exirationDateSelector.Width = newPanel.Width - 26 - 181;
            exirationDateSelector.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            exirationDateSelector.Name = "dateSelector";
            // The base row's slider gets its date range and change handler only when an instrument
            // is set in SetInstrument.
            exirationDateSelector.scroll = true;

            newPanel.Controls.Add(exirationDateSelector);

            AdvancedLabel loadingLabel = new AdvancedLabel();
            loadingLabel.Dock = DockStyle.Fill;
            loadingLabel.Name = "loadingLabel";
            loadingLabel.Text = "Loading...";
            loadingLabel.TextAlign = ContentAlignment.MiddleLeft;
            // The base row's loading label starts hidden, while added rows show theirs until
            // SetInstrument finishes.
            loadingLabel.Visible = false;
            newPanel.Controls.Add(loadingLabel);
            loadingLabel.BringToFront();

            baseControlPanel.Controls.Add(newPanel);

            this.UpdateControlPanelHeight();
        }

        /// <summary>
        /// Click collapse button event
        /// </summary>
        private void OnClickCollapse(object sender, EventArgs e)
        {
            // Expanding recalculates the height from the current row count, since rows may have
            // changed while collapsed.
            isCollapsed = !isCollapsed;
            if (!isCollapsed)
            {
                this.UpdateControlPanelHeight();
                collapseBtn.BackgroundImage = collapseArrow;
                ToolTipHelper.ToolTipService().UpdateToolTip(collapseBtn);

                ToolTipHelper.ToolTipService().SetToolTip(collapseBtn, Localizer.GetLabel("panel.forwardCurve.collapseBtn.Collapsed.ToolTip"), false, false);

                return;
            }

            // Collapsing leaves only the 12-pixel collapse strip visible.
            controlPanel.Height = 12;
            collapseBtn.BackgroundImage = expandArrow;
            ToolTipHelper.ToolTipService().UpdateToolTip(collapseBtn);

            ToolTipHelper.ToolTipService().SetToolTip(collapseBtn, Localizer.GetLabel("panel.forwardCurve.collapseBtn.Expanded.ToolTip"), false, false);
        }

        /// <summary>
        /// Mouse leave collapse button event
        /// </summary>
        private void OnMouseLeaveCollapse(object sender, EventArgs e)
        {
            // The arrow image follows the collapsed state, with the plain image restored once the
            // mouse leaves.
            this.Cursor = Cursors.Default;
            if (isCollapsed == true)
            {
                collapseBtn.BackgroundImage = expandArrow;
                return;
            }
            collapseBtn.BackgroundImage = collapseArrow;
        }

        /// <summary>
        /// Mouse enter collapse button event
        /// </summary>
        private void OnMouseEnterCollapse(object sender, EventArgs e)
        {
            // The hover image is chosen from the same collapsed state as the click handler.
            this.Cursor = Cursors.Hand;
            if (isCollapsed == true)
            {
                collapseBtn.BackgroundImage = expandArrowHover;
                return;
            }
            collapseBtn.BackgroundImage = collapseArrowHover;
        }

        /// <summary>
        /// Update height of control panel
        /// </summary>
        private void UpdateControlPanelHeight()
        {
            // Height is 92 pixels for the base area plus 46 per added row, e.g. 3 rows give 92 + 2
            // * 46 = 184.
            controlPanel.Height = 92 + (instrumentSettings.Count - 1) * 46;
            // Only re-evaluated while the button is enabled, so it stays disabled until a base
            // instrument is chosen; with five rows it is disabled.
            if (addNewInstrumentBtn.Enabled)
            {
                this.UpdateCreatingButtonAvailability(instrumentSettings.Count < 5);
            }

            this.Refresh();
        }

        #region Instrument Selector

        /// <summary>
        /// Create new control with combobox and remove button
        /// </summary>
        /// <param name="newInstrumentIndex">New instrument index</param>
        /// <returns>Combobox control</returns>
        private CtrlSymbolsForOptionTicket CreateInstrumentCtrl(int newInstrumentIndex)
        {
            AdvancedPanel newPanel = new AdvancedPanel();
            // Called after the new settings were added, so the count includes the new row: the
            // second row goes to y 92, the third to 138, one 46-pixel step each.
            newPanel.Location = new Point(7, 92 + 46 * (instrumentSettings.Count - 2));
            newPanel.Size = new Size(this.Width - 10, 46);
            // The key in Tag is how UpdateUI, ChangeSymbol, OnDateChanged and RemoveSymbol find
            // this row.
            newPanel.Tag = newInstrumentIndex;
            newPanel.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            // Hovering the row or its children shows the remove button; leaving hides it again.
            newPanel.MouseEnter += OnMouseEnterNewPanel;
            newPanel.MouseLeave += OnMouseLeaveNewPanel;
            newPanel.Name = "instrumentPanel";

            CtrlSymbolsForOptionTicket newInstrument = new CtrlSymbolsForOptionTicket();
            newInstrument.Location = new Point(0, 21);
            newInstrument.Size = new Size(150, 21);
            newInstrument.ChangeInstrumentEvent = new SymbolEventHandler(ChangeInstrument);
            newInstrument.Name = "SymbolsCombobox";
            newInstrument.MouseEnter += OnMouseEnterNewPanel;
            newInstrument.MouseLeave += OnMouseLeaveNewPanel;
            ToolTipHelper.ToolTipService().SetToolTip(newInstrument, Localizer.GetLabel("panel.forwardCurve.symbolSelector.ToolTip"), false, false);
            newPanel.Controls.Add(newInstrument);

            PictureBox statePic = new PictureBox();
            statePic.Location = new Point(160, 23);
            statePic.Size = new Size(14, 14);
            statePic.Name = "statePicture";
            newPanel.Controls.Add(statePic);

            DateRangeSlider exirationDateSelector = new DateRangeSlider();
            exirationDateSelector.Location = new Point(181, 0);
            exirationDateSelector.Width = newPanel.Width - 36 - 181;
            exirationDateSelector.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            exirationDateSelector.Name = "dateSelector";
            exirationDateSelector.MouseEnter += OnMouseEnterNewPanel;
            exirationDateSelector.MouseLeave += OnMouseLeaveNewPanel;
            exirationDateSelector.scroll = true;

            newPanel.Controls.Add(exirationDateSelector);

            AdvancedPanel additionalPanel = new AdvancedPanel();
            additionalPanel.Size = new Size(16, 16);
            // The remove button's holder is right-anchored 29 pixels from the row's right edge.
            additionalPanel.Location = new Point(newPanel.Width - 29, 23);
            additionalPanel.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            additionalPanel.MouseEnter += OnMouseEnterNewPanel;
            additionalPanel.Name = "additional panel";
            newPanel.Controls.Add(additionalPanel);

            AdvancedButton removeBtn = new AdvancedButton();
            removeBtn.Size = new Size(16, 16);
            removeBtn.Location = new Point(0, 0);
            removeBtn.ApplyImages(removeBitmap, removeHoverBitmap, null, null, null, null, false);
            // OnRemove reads the instrument key from this Tag.
            removeBtn.Tag = newInstrumentIndex;
            removeBtn.Click += OnRemove;
            removeBtn.Name = "removeBtn";
            removeBtn.Visible = false;
            ToolTipHelper.ToolTipService().SetToolTip(removeBtn, Localizer.GetLabel("panel.forwardCurve.removeButton.ToolTip"), false, false);
            additionalPanel.Controls.Add(removeBtn);

            AdvancedLabel loadingLabel = new AdvancedLabel();
            loadingLabel.Dock = DockStyle.Fill;
            loadingLabel.Name = "loadingLabel";
            loadingLabel.Text = "Loading...";
            loadingLabel.TextAlign = ContentAlignment.MiddleLeft;
            // Visible until SetInstrument finishes loading contracts and hides it.
            loadingLabel.Visible = true;
            newPanel.Controls.Add(loadingLabel);
            loadingLabel.BringToFront();

            this.controlPanel.Controls.Add(newPanel);

            this.UpdateControlPanelHeight();

            return newInstrument;
        }

        private void OnMouseLeaveNewPanel(object sender, EventArgs e)
        {
            // The sender is either the row panel or one of its direct children, whose parent is
            // the row.
            AdvancedPanel parentPanel = null;
            if (sender is AdvancedPanel)
            {
                parentPanel = sender as AdvancedPanel;
            }
            else
            {
                parentPanel = (sender as Control).Parent as AdvancedPanel;
            }

            // The recursive search finds the remove button inside its holder panel.
            var removeBtns = parentPanel.Controls.Find("removeBtn", true);
            if (removeBtns != null && removeBtns.Length > 0)
            {
                removeBtns[0].Visible = false;
            }
        }

        private void OnMouseEnterNewPanel(object sender, EventArgs e)
        {
            // Resolves the row the same way as the mouse-leave handler so both handlers act on the
            // same remove button.
            AdvancedPanel parentPanel = null;
            if (sender is AdvancedPanel)
            {
                parentPanel = sender as AdvancedPanel;
            }
            else
            {
                parentPanel = (sender as Control).Parent as AdvancedPanel;
            }

            var removeBtns = parentPanel.Controls.Find("removeBtn", true);
            if (removeBtns != null && removeBtns.Length > 0)
            {
                removeBtns[0].Visible = true;
            }
        }

        /// <summary>
        /// Instrument changed
        /// </summary>
        /// <param name="sender">Instrument combobox or null for a new instrument</param>
        private async void ChangeInstrument(object sender)
        {
            // A null sender means a new row is to be added; otherwise the combobox's row is
            // re-pointed to the chosen instrument.
            CtrlSymbolsForOptionTicket cb = sender as CtrlSymbolsForOptionTicket;

            // Only these instrument types are offered in the lookup dialog.
            var t = new HashSet<InstrumentTypeEnum>();

            t.Add(InstrumentTypeEnum.FUTURES);
            t.Add(InstrumentTypeEnum.FOREX);
            t.Add(InstrumentTypeEnum.EQUITIES);
            t.Add(InstrumentTypeEnum.Cfd);
            t.Add(InstrumentTypeEnum.SPREADBET);
            t.Add(InstrumentTypeEnum.BOND);
            t.Add(InstrumentTypeEnum.Etf);
            t.Add(InstrumentTypeEnum.INDICES);
            t.Add(InstrumentTypeEnum.CRYPTO_CCY);
            t.Add(InstrumentTypeEnum.SPOT);
            t.Add(InstrumentTypeEnum.Swap);
            t.Add(InstrumentTypeEnum.Commodities);

            try
            {
                // Only the first selected symbol is used.
                List<InstrumentDescription> symbols = AdvancedSymbolLookupDropDownForm.SelectInstruments(InstrumentProvider.Create(InstrumentFilterType.ForwardCurve, null), this, LookupDialogType.PickForForwardCurve, t, false, false);
                if (symbols.Count > 0)
                {
                    await this.SetInstrument(symbols[0], cb, Utils.Time_Local().Date);
                }

                // For a new row the highest key is the one SetInstrument just added; if nothing
                // was picked, the highest existing row is flagged and refreshed instead.
                int id = -1;
                if (cb == null)
                {
                    List<int> sortedList = instrumentSettings.Keys.ToList();
                    sortedList.Sort();
                    id = sortedList.Last();
                }
                else
                {
                    id = (int)cb.Parent.Tag;
                }

                instrumentSettings[id].needToReload = true;
                // resetScale is requested and the changed row's line is passed as the line to
                // select.
                this.StartUIUpdaterThread(false, true, id);
            }
            catch (OperationCanceledException)
            {
                // Cancellation comes from SetInstrument after the panel is disposed, and the
                // update is simply dropped.
                return;
            }
        }

        /// <summary>
        /// Find and set instrument by combobox
        /// </summary>
        /// <param name="symbol">Instrument symbol</param>
        /// <param name="cb">Instrument combobox or null for a new instrument</param>
        /// <param name="selectedDateTime">Curve date</param>
        /// <returns>Instrument index or -1</returns>
        private async Task<int> SetInstrument(InstrumentDescription symbol, CtrlSymbolsForOptionTicket cb, DateTime selectedDateTime)
        {
            // Returns -1 when no symbol is given or the instrument cannot be resolved; the callers
            // skip line settings for -1.
            if (symbol == null)
            {
                return -1;
            }

            var instrument = await AppContext.CurrentUser().Session.GetInstruments().GetInstrumentAsync(symbol);
            if (instrument == null)
            {
                return -1;
            }

            int newInstrumentIndex = -1;

            // When the instrument has several routes, the one on an info route is used for the
            // curve.
            instrument = this.GetInstrumentWithInfoRoute(instrument);
            
            var newInstrummentSettings = new InstrumentSettings(instrument, selectedDateTime);

            // A new row gets the next key, a palette slot and its controls; an existing row keeps
            // its key and color while its settings and chart line are replaced.
            if (cb == null)
            {
                newInstrumentIndex = this.GetNextInstrumentIndex();
                this.instrumentSettings.Add(newInstrumentIndex, newInstrummentSettings);
                this.IncreaseColorIndexCounter(newInstrumentIndex);
                cb = this.CreateInstrumentCtrl(newInstrumentIndex);
            }
            else if (cb.Parent.Tag != null)
            {
                int oldIndex = (int)cb.Parent.Tag;
                this.instrumentSettings[oldIndex] = newInstrummentSettings;
                this.RemoveInstrumentLine(oldIndex);
                // Replacing the base row re-enables the add button while there are fewer than five
                // rows, since the button was disabled until a base instrument existed.
                if (oldIndex == 0 && instrumentSettings.Count < 5)
                {
                    this.UpdateCreatingButtonAvailability(true);
                }

                newInstrumentIndex = oldIndex;
            }
            else if (cb.Parent.Tag == null)
            {
                this.instrumentSettings[0] = newInstrummentSettings;
                this.RemoveInstrumentLine(0);
                if (instrumentSettings.Count < 5)
                {
                    this.UpdateCreatingButtonAvailability(true);
                }

                newInstrumentIndex = 0;
            }

            cb.Text = instrument.SourceName;
            cb.Tag = instrument;

            // The contract list is loaded from the server on a background task when the cache
            // needs it and the option is on; otherwise it is built from the instrument's date
            // settings.
            if (instrument.DataCache.Instruments.NeedLoadContractList() && AppContext.CurrentUser().Session.GetOptionsParameters("FUNCTION_LOAD_INSTRUMENT_CONTRACTS_FROM_SERVER", null))
            {
                Task<List<Instrument2>> loadContractListTask = Task<List<Instrument2>>.Factory.StartNew(() =>
                {
                    return AppContext.CurrentUser().Session.GetInstruments().GetContractList(new FilterParam(instrument, null));
                });

                newInstrummentSettings.instrumentContracts = await loadContractListTask;
            }
            else
            {
                newInstrummentSettings.instrumentContracts = this.GetInstrumentsForDates(instrument);
            }

            // Contracts that expired before now are collected first and removed afterwards, since
            // removing while looping forward by index would skip entries.
            List<Instrument2> matureContracts = new List<Instrument2>();
            for (int i = 0; i < newInstrummentSettings.instrumentContracts.Count; i++)
            {
                if (newInstrummentSettings.instrumentContracts[i].ExpDate < Utils.Time_Local())
                {
                    matureContracts.Add(newInstrummentSettings.instrumentContracts[i]);
                }
            }

            for (int i = 0; i < matureContracts.Count; i++)
            {
                newInstrummentSettings.instrumentContracts.Remove(matureContracts[i]);
            }

            // Checked after the awaits and before touching controls, so a disposed panel stops
            // here.
            exTaskTokenSource.Token.ThrowIfCancellationRequested();

            // The search is limited to the row's direct children, where the loading label and date
            // slider sit.
            cb.Parent.Controls.Find("loadingLabel", false)[0].Visible = false;

            var expDateSelector = (cb.Parent.Controls.Find("dateSelector", false)[0] as DateRangeSlider);
            if (expDateSelector != null)
            {
                // The slider's lower bound is the first trade date when known; otherwise the front
                // expiry minus the gap to the second, e.g. 20 March and 20 June give a 92-day gap
                // and 18 December; with one contract, a month before it; with none, today.
                if (instrument.FirstTradeDate != DateTime.MinValue)
                {
                    expDateSelector.minDate = instrument.FirstTradeDate.Date;   
                }
                else if (newInstrummentSettings.instrumentContracts.Count > 1)
                {
                    expDateSelector.minDate = newInstrummentSettings.instrumentContracts[0].ExpDate - (newInstrummentSettings.instrumentContracts[1].ExpDate - newInstrummentSettings.instrumentContracts[0].ExpDate);
                }
                else if (newInstrummentSettings.instrumentContracts.Count > 0)
                {
                    expDateSelector.minDate = newInstrummentSettings.instrumentContracts[0].ExpDate.AddMonths(-1);
                }
                else
                {
                    expDateSelector.minDate = Utils.Time_Local().Date;
                }

                // The upper bound is always today, so curve dates cannot be in the future.
                expDateSelector.maxDate = Utils.Time_Local().Date;
                expDateSelector.Value = selectedDateTime;
                // The handler is attached after Value is set; calling SetInstrument again on the
                // same row attaches it again.
                expDateSelector.DateValueChanged += OnDateChanged;
            }

            exTaskTokenSource.Token.ThrowIfCancellationRequested();

            return newInstrumentIndex;
        }

        #endregion

        #region Fixed and floating legs

        /// <summary>
        /// Recreate instrument controls from saved settings
        /// </summary>
        /// <param name="instrumentSource">Instruments by id</param>
        /// <param name="colorSource">Color chart lines by id</param>
        private async void FillLegs(Dictionary<int, InstrumentSettings> instrumentSource, Dictionary<int, LineSettings> colorSource)
        {
            // Existing chart lines are removed for every current key before the dictionaries are
            // cleared.
            foreach (var index in instrumentSettings.Keys)
            {
                RemoveInstrumentLine(index);
            }

            instrumentSettings.Clear();
            chartSettings.Clear();

            // All palette slots are freed so the restored rows take them again from the first
            // slot.
            foreach (var color in colors)
            {
                color.isUsed = false;
            }

            // Added rows sit directly in controlPanel, so a non-recursive search finds them; the
            // base row in baseControlPanel is kept and reset below.
            var instrumentCtrl = controlPanel.Controls.Find("instrumentPanel", false);
            if (instrumentCtrl != null)
            {
                for (int i = 0; i < instrumentCtrl.Length; i++)
                {
                    controlPanel.Controls.Remove(instrumentCtrl[i]);
                }
            }

            instrumentSettings.Add(0, new InstrumentSettings());
            IncreaseColorIndexCounter(0);

            instrumentCombobox.Text = string.Empty;
            // The base row's slider is cleared until SetInstrument sets its range again.
            exirationDateSelector.minDate = exirationDateSelector.maxDate = DateTime.MinValue;
            exirationDateSelector.Value = DateTime.MinValue;

            UpdateCreatingButtonAvailability(false);

            this.UpdateControlPanelHeight();

            // With no saved rows, no base entry or no colors, only an empty chart is refreshed.
            if (instrumentSource == null || instrumentSource.Count == 0 || !instrumentSource.ContainsKey(0) || colorSource == null)
            {
                this.StartUIUpdaterThread(false, false, -1, true);
                return;
            }

            // Only the base symbol is resolved here; if it cannot be resolved no row is restored,
            // though the chart is still refreshed.
            InstrumentDescription baseSymbol = instrumentSource[0].symbol;
            Instrument2 baseInstrument = await AppContext.CurrentUser().Session.GetInstruments().GetInstrumentAsync(baseSymbol);

            try
            {
                if (baseInstrument != null)
                {
                    // Rows are restored one after another, so each added row gets the next free
                    // key in order; line settings are applied to the key SetInstrument returns.
                    foreach (var pair in instrumentSource)
                    {
                        int newIndex = -1;
                        if (pair.Value.symbol != null)
                        {
                            if (pair.Key == 0)
                            {
                                newIndex = await this.SetInstrument(pair.Value.symbol, instrumentCombobox, pair.Value.selectedDateTime);
                            }
                            else
                            {
                                newIndex = await this.SetInstrument(pair.Value.symbol, null, pair.Value.selectedDateTime);
                            }
                        }

                        if (newIndex != -1 && colorSource.ContainsKey(pair.Key))
                        {
                            // The saved color, style and width replace the palette slot just
                            // assigned by IncreaseColorIndexCounter.
                            this.ApplyLineSettings(newIndex, colorSource[pair.Key]);
                        }
                    }
                }

                this.UpdateControlPanelHeight();
                this.StartUIUpdaterThread(false, true, -1, true);
            }
            catch (OperationCanceledException)
            {
                // Cancellation after disposal stops the restore without refreshing.
                return;
            }
        }

        /// <summary>
        /// Get contracts listed in instrument date settings
        /// </summary>
        /// <param name="instrument">Instrument</param>
        /// <returns>Instruments list</returns>
        public List<Instrument2> GetInstrumentsForDates(Instrument2 instrument)
        {
            // Each date setting is resolved to a contract on the instrument's route, and entries
            // that cannot be resolved are skipped; list order is kept, and GetFirstValue treats
            // the first entry as the front contract.
            List<Instrument2> instruments = new List<Instrument2>();
            for (int i = 0; i < instrument.InstrDateSettingsList.Count; i++)
            {
                Instrument2 newInstrument = instrument.DataCache.Instruments.GetInstrument(instrument.InstrDateSettingsList[i].TradableID, instrument.RouteId);
                if (newInstrument != null)
                {
                    instruments.Add(newInstrument);
                }
            }

            return instruments;
        }

        /// <summary>
        /// Get instrument info route
        /// </summary>
        /// <param name="instrument">Base instrument</param>
        /// <returns>Instrument with info route</returns>
        private Instrument2 GetInstrumentWithInfoRoute(Instrument2 instrument)
        {
            // With more than one mapped route, the first whose route is marked as info is chosen;
            // with one or none the instrument is returned unchanged.
            var insInts = AppContext.CurrentUser().Session.GetInstruments().GetRoutesMapped(instrument.Id);
            if (insInts != null && insInts.Count > 1)
            {
                for (var i = 0; i < insInts.Count; i++)
                {
                    com.TalnoNor.Trading.cache.Route tempR = AppContext.CurrentUser().Session.GetRoutes().GetRoute(insInts[i].RouteName);
                    if (tempR != null && tempR.IsInfo)
                    {
                        instrument = insInts[i];
                        break;
                    }
                }
            }

            return instrument;
        }

        #endregion

        #region UI elements events

        /// <summary>
        /// Date was changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void OnDateChanged(object sender, DateRangeSlider.DateChangedEventArgs e)
        {
            // The row's key comes from the slider's parent Tag; the old line is removed and a full
            // update reloads the row for the new date.
            var index = (int)(sender as DateRangeSlider).Parent.Tag;
            this.instrumentSettings[index].selectedDateTime = e.Date;
            this.instrumentSettings[index].needToReload = true;
            this.RemoveInstrumentLine(index);
            this.StartUIUpdaterThread(false, false, -1, true);
        }

        /// <summary>
        /// Click delete instrument event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void OnRemove(object sender, EventArgs e)
        {
            // The button's Tag holds the row key set in CreateInstrumentCtrl.
            var index = (int)((sender as AdvancedButton).Tag);
            this.RemoveSymbol(index);
        }

        /// <summary>
        /// Click new instrument button event
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void OnClickAdd(object sender, EventArgs e)
        {
            // Adding goes through ChangeInstrument with no combobox, which creates the row after a
            // symbol is picked.
            this.ChangeInstrument(null);
        }

        /// <summary>
        /// Update instrument colors
        /// </summary>
        private void UpdateColors()
        {
            if (this.instrumentSettings == null || this.lineChart == null)
            {
                return;
            }

            // Colors are listed in dataLines order to match the legend; every row key must have
            // line settings.
            Color[] colors = new Color[this.dataLines.Count];
            for (int i = 0; i < this.dataLines.Count; i++)
            {
                colors[i] = this.chartSettings[this.dataLines[i].instrumentId].lineColor.LineColor;
            }

            lineChart.Legend.UpdateColors(colors);
        }

        /// <summary>
        /// Open futures fair value screen
        /// </summary>
        private void OnClickFairValueCalc(object sender, EventArgs e)
        {
            FuturesFairValueScreen.ShowScreen();
        }

        #endregion

        #region Instrument creating button

        /// <summary>
        /// Update instrument creating button
        /// </summary>
        /// <param name="enabled">Is button enabled</param>
        private void UpdateCreatingButtonAvailability(bool enabled)
        {
            // The chart's isNewInstrumentLocked flag always mirrors the button's enabled state.
            addNewInstrumentBtn.Enabled = enabled;
            if (lineChart != null)
            {
                lineChart.isNewInstrumentLocked = enabled;
            }
        }

        /// <summary>
        /// Get next instrument index
        /// </summary>
        /// <returns>Next instrument index</returns>
        private int GetNextInstrumentIndex()
        {
            // Returns the highest key plus one, so removed keys are not reused: keys 0, 1, 3 give
            // 4. At least one key must exist.
            List<int> sortedList = instrumentSettings.Keys.ToList();
            sortedList.Sort();
            return sortedList.Last() + 1;
        }

        #endregion

        #region Curve type

        /// <summary>
        /// Curve type selection changed
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        private void OnCurveTypeIndexChange(object sender, EventArgs e)
        {
            // Only the view changes, so no row is flagged and the loaded prices are reused by
            // RebuildChart.
            this.controlsType = (CurveType)(int)(curveTypeComboBox.SelectedItem as Utils.ComboItem).value;
            this.StartUIUpdaterThread(false, false, -1, true);
        }

        #endregion

        #region Instrument colors

        /// <summary>
        /// Use color for instrument
        /// </summary>
        /// <param name="index">Instrument index</param>
        private void IncreaseColorIndexCounter(int index)
        {
            // The first free palette slot is marked used and its color recorded with its index;
            // when every slot is taken no line settings are added for the key.
            for (int i = 0; i < this.colors.Length; i++)
            {
                if (!this.colors[i].isUsed)
                {
                    this.colors[i].isUsed = true;
                    this.chartSettings.Add(index, new LineSettings() { lineColor = this.colors[i].lineColor, colorIndex = i });
                    return;
                }
            }
        }

        /// <summary>
        /// Apply saved line settings to instrument
        /// </summary>
        /// <param name="index">Instrument index</param>
        /// <param name="settings">Line settings</param>
        private void ApplyLineSettings(int index, LineSettings settings)
        {
            // The row's current palette slot is released before the saved settings replace it.
            if (this.chartSettings.ContainsKey(index) && this.chartSettings[index].colorIndex != -1)
            {
                this.colors[this.chartSettings[index].colorIndex].isUsed = false;
            }

            this.chartSettings[index] = settings.Copy();
            // The color slot is marked by the saved colorIndex.
            if (settings.colorIndex != -1)
            {
                // The saved colorIndex must lie within the colors array.
                this.colors[settings.colorIndex].isUsed = true;
            }
        }

        /// <summary>
        /// Remove instrument line from chart
        /// </summary>
        /// <param name="index">Instrument index</param>
        private void RemoveInstrumentLine(int index)
        {
            if (lineChart != null)
            {
                // The chart line and the cached CurveRow are removed, while the row's settings
                // stay in instrumentSettings.
                lineChart.DeleteInstrumentLine(index);
            }

            CurveRow row = null;
            for (int i = 0; i < dataLines.Count; i++)
            {
                if (dataLines[i].instrumentId == index)
                {
                    row = dataLines[i];
                    break;
                }
            }

            if (row != null)
            {
                dataLines.Remove(row);
            }
        }

        #endregion

        #region IPanelShowScreenAction Members

        public object ShowScreen(PanelScreenActions type, Hashtable parameters)
        {
            if (type == PanelScreenActions.SHOW_SETTINGS_SCREEN)
            {
                // The settings screen opens only when columns are enabled, on the requested page
                // or on the Sizes page by default.
                if (this.ColumnsEnabled)
                {
                    if (parameters != null && parameters["PanelSettingsDefaultPage"] != null)
                    {
                        PanelSettingsScreen.ShowForPanel(this, (PanelSettingsDefaultPage)(int)parameters["PanelSettingsDefaultPage"]);
                    }
                    else
                    {
                        PanelSettingsScreen.ShowForPanel(this, PanelSettingsDefaultPage.Sizes);
                    }
                }
                return null;
            }
            else if (type == PanelScreenActions.CLONE)
            {
                // A clone request must carry parameters with a panelName; unknown names do
                // nothing.
                switch (parameters["panelName"] as string)
                {
                    case "NAME_FORWARD_CURVE_PANEL":
                        this.CreateCopy();
                        break;
                    case "NAME_ADVANCED_ORDER_ENTRY_PANEL":
                        PanelFactory.WindowManager.ShowProtectPanel(true, true, true, null, null);
                        break;
                    case "LEVEL2PANEL":
                        PanelFactory.WindowManager.Level2PanelPressButton(this, EventArgs.Empty);
                        break;
                    case "MARGININFOPANEL":
                        PanelFactory.WindowManager.MarginInfoPanelPressButton(this, EventArgs.Empty);
                        break;
                }

                return null;
            }

            // Every branch returns null.
            return null;
        }

        #endregion

        #region IFairValueAction Members

        public void AddSymbol()
        {
            // Same path as the add button.
            this.ChangeInstrument(null);
        }

        /// <summary>
        /// Remove instrument from comparison
        /// </summary>
        public void RemoveSymbol(int index)
        {
            // Settings are removed first; the key must have line settings, since its palette slot
            // is released through the indexer.
            instrumentSettings.Remove(index);
            if (chartSettings[index].colorIndex != -1)
            {
                this.colors[chartSettings[index].colorIndex].isUsed = false;
            }

            chartSettings.Remove(index);

            Control deleteControl = null;
            // Only direct children of controlPanel with a Tag are rows, so baseControlPanel and
            // the collapse strip are skipped; rows with a higher key move up 46 pixels, e.g.
            // removing key 1 of 0 to 3 lifts rows 2 and 3, and keys are not renumbered.
            foreach (Control ctrl in controlPanel.Controls)
            {
                if (ctrl.Tag != null)
                {
                    int ctrlIndex = (int)ctrl.Tag;
                    if (ctrlIndex == index)
                    {
                        deleteControl = ctrl;
                    }
                    else if (ctrlIndex > index)
                    {
                        ctrl.Location = new Point(ctrl.Location.X, ctrl.Location.Y - 46);
                    }
                }
            }

            if (deleteControl != null)
            {
                // The date handler is detached before the row's controls are dropped.
                var exirationDateSelector = (deleteControl.Controls.Find("dateSelector", false)[0] as DateRangeSlider);
                if (exirationDateSelector != null)
                {
                    exirationDateSelector.DateValueChanged -= OnDateChanged;
                }

                controlPanel.Controls.Remove(deleteControl);
            }

            // Removing a row re-enables adding whenever fewer than five rows remain.
            UpdateCreatingButtonAvailability(instrumentSettings.Count < 5);

            this.UpdateControlPanelHeight();

            // The full update rebuilds without the removed row and resets the scale.
            this.StartUIUpdaterThread(false, true);
        }

        /// <summary>
        /// Change Instrument
        /// </summary>
        public void ChangeSymbol(int id)
        {
            // Key 0 uses the base combobox; other keys are looked up by row Tag, and an unknown
            // key does nothing.
            CtrlSymbolsForOptionTicket instrumentControl = null;
            if (id == 0)
            {
                instrumentControl = instrumentCombobox;
            }
            else
            {
                Control controlSearch = null;
                var controls = controlPanel.Controls.Find("instrumentPanel", true);
                for (int i = 0; i < controls.Length; i++)
                {
                    if ((int)controls[i].Tag == id)
                    {
                        controlSearch = controls[i];
                    }
                }

                if (controlSearch == null)
                {
                    return;
                }

                // The recursive search returns the row's "SymbolsCombobox"; the lookup dialog then
                // opens for that row.
                instrumentControl = controlSearch.Controls.Find("SymbolsCombobox", true)[0] as CtrlSymbolsForOptionTicket;
            }

            if (instrumentControl == null)
            {
                return;
            }

            this.ChangeInstrument(instrumentControl);
        }

        /// <summary>
        /// Change instrument colors and styles
        /// </summary>
        /// <param name="id">Instrument id</param>
        /// <param name="colorStyleWidth">Current color, style and width</param>
        public void ChangeLineColor(int id, ControlStyle colorStyleWidth)
        {
            if (!this.chartSettings.ContainsKey(id))
            {
                return;
            }

            // A new color releases the palette slot so theme changes no longer override it; a
            // change of style or width alone keeps the slot.
            if (this.chartSettings[id].lineColor.LineColor != colorStyleWidth.LineColor)
            {
                if (this.chartSettings[id].colorIndex != -1)
                {
                    this.colors[this.chartSettings[id].colorIndex].isUsed = false;
                }

                this.chartSettings[id].colorIndex = -1;
            }

            this.chartSettings[id].lineColor = colorStyleWidth;
            this.UpdateColors();
        }

        /// <summary>
        /// Set data type abs or rel
        /// </summary>
        public void SetDataType(bool isAbsolute)
        {
            // Only affects how GetValue formats prices and deltas; nothing is reloaded.
            dataType = isAbsolute ? DataType.Absolute : DataType.Percents;
        }

        /// <summary>
        /// Return price of basis contract
        /// </summary>
        public double? GetBasisValue()
        {
            // The base row's front contract price, or null until that row is loaded.
            return instrumentSettings[0].GetFirstValue();
        }

        #endregion

        #region Context menu

        /// <summary>
        /// Create context menu
        /// </summary>
        /// <param name="cw">Chart window</param>
        /// <returns>Context menu</returns>
        public AccountToolStrip BuildContextMenu(ChartWindow cw)
        {
            // The menu is stored in the field; Contex_Opening reads the chart window back from its
            // Tag and Dispose releases it.
            menu = new PanelContextMenu();

            menu.Tag = cw;
            menu.Renderer = ButtonImages.Current2();

            menu.Opening += new System.ComponentModel.CancelEventHandler(this.Contex_Opening);

            List<ActionItem> chartMenuTemplate = new List<ActionItem>();

            // Instrument
            ActionItem chartInstrumentActionItem = new ActionItem(ChartAction.Create(ChartActionKind.acInstrument, null, true));

            // by Chart Mode
            chartInstrumentActionItem.Items.Add(new ActionItem(ChartAction.Create(ChartActionKind.acInstrumentMode, AdvancedChartActionParameter.QuoteSource.cmByChartMode, true)));
            // The instrument submenu offers three quote sources: by chart mode, quotes only and
            // trades only.
            chartInstrumentActionItem.Items.Add(new ActionItem(ChartAction.Create(ChartActionKind.acInstrumentMode, AdvancedChartActionParameter.QuoteSource.cmByQuotesOnly, true)));
            chartInstrumentActionItem.Items.Add(new ActionItem(ChartAction.Create(ChartActionKind.acInstrumentMode, AdvancedChartActionParameter.QuoteSource.cmByTradesOnly, true)));
            chartMenuTemplate.Add(chartInstrumentActionItem);

            // View
            ActionItem chartViewActionItem = new ActionItem(ChartAction.Create(ChartActionKind.acView, null, false));
            // The view submenu offers line, dots and histogram views.
            chartViewActionItem.Items.Add(new ActionItem(ChartAction.Create(ChartActionKind.acView, ChartViewType.Line, false)));
            chartViewActionItem.Items.Add(new ActionItem(ChartAction.Create(ChartActionKind.acView, ChartViewType.Dots, false)));
            chartViewActionItem.Items.Add(new ActionItem(ChartAction.Create(ChartActionKind.acView, ChartViewType.Histogram, false)));
            chartMenuTemplate.Add(chartViewActionItem);

            chartMenuTemplate.Add(new ActionItem(ChartAction.Create(ChartActionKind.acShowGridLines, null, true)));

            // Personalize Style
            chartMenuTemplate.Add(new ActionItem(ChartAction.Create(ChartActionKind.acPersonalizeStyle, null, true)));

            // Autosave
            chartMenuTemplate.Add(new ActionItem(ChartAction.Create(ChartActionKind.acAutoSave, null, true)));

            // Delete item
            ActionItem remove = new ActionItem(ChartAction.Create(ChartActionKind.acRemove, null, true));
            chartMenuTemplate.Add(remove);

            // The action processor turns the template into menu items for this chart window.
            ActionsProcessor.ShowActions(menu, chartMenuTemplate, cw);

            return menu;
        }

        /// <summary>
        /// Context menu opened handler
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="e">Event arguments</param>
        void Contex_Opening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The menu is cancelled when its chart window is gone or disposed.
            ChartWindow cw = (ChartWindow)menu.Tag;

            if (cw == null || cw.IsDisposed)
            {
                e.Cancel = true;
                return;
            }

            // Item states are refreshed on every opening, and separators are then shown or hidden
            // to match the visible items.
            this.UpdateContexItems(menu.Items, cw);

            AccountToolStrip.UpdateSeparatorVisible(menu.Items);
        }

        private void UpdateContexItems(ToolStripItemCollection toolStripItems, ChartWindow cw)
        {
            try
            {
                // States come from the chart window's action processor, so nothing is updated
                // without one.
                if (cw == null)
                {
                    return;
                }

                foreach (object item in toolStripItems)
                {
                    ToolStripMenuItem tstmi = item as ToolStripMenuItem;
                    if (tstmi != null)
                    {
                        ChartAction action = (tstmi.Tag as ChartAction);
                        if (action != null)
                        {
                            ChartActionState state = cw.ActionProcessor.GetAdvancedChartActionState(action);

                            // The label is localized with the state's value when one is given.
                            tstmi.Text = state.value == null ? Localizer.GetLabel(state.text) : Localizer.GetLabel(state.text, state.value, null);
                            tstmi.Enabled = state.enabled;
                            tstmi.Visible = state.visible;
                            tstmi.Checked = state.check;

                            // An image is set only when the state names one; otherwise the item
                            // keeps its current image.
                            if (!String.IsNullOrEmpty(state.imageName))
                            {
                                tstmi.Image = ThemeManager.Current2().ThemePalette.GetBitmap(state.imageName, false);
                            }

                            if (tstmi.DropDownItems.Count > 0)
                            {
                                // Submenus are refreshed recursively with the same chart window.
                                this.UpdateContexItems(tstmi.DropDownItems, cw);
                            }
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors while refreshing are passed to the application's exception handler so the
                // menu still opens.
                Utils.ProcessException(ex);
            }
        }

        #endregion

        #region Nested types

        /// <summary>
        /// Chart values of one instrument line
        /// </summary>
        private partial class CurveRow
        {
            public int CompareTo(CurveRow other)
            {
                // Orders rows by instrument key; dataLines.Sort in RebuildChart relies on it.
                return instrumentId.CompareTo(other.instrumentId);
            }

            public CurveRow()
            {
                // Both maps are keyed by x index: expDates holds each index's expiration date,
                // showPrices the row's plotted value there.
                expDates = new Dictionary<int, DateTime>();
                showPrices = new Dictionary<int, double>();
            }
        }

        /// <summary>
        /// Selected instrument, curve date and loaded prices
        /// </summary>
        private partial class InstrumentSettings
        {
            public Instrument2 Instrument
            {
                get
                {
                    return instrument;
                }
                set
                {
                    // The symbol is only updated for a non-null instrument, so clearing the
                    // instrument keeps the last symbol for saving and restoring.
                    instrument = value;
                    if (instrument != null)
                    {
                        symbol = instrument?.InstrumentDescription;
                    }
                }
            }

            public InstrumentSettings()
            {
                // New entries start flagged so the first update pass fetches them.
                needToReload = true;
            }

            public InstrumentSettings(Instrument2 instrument, DateTime date)
            {
                needToReload = true;
                // Goes through the property so the symbol is taken from the instrument.
                this.Instrument = instrument;
                selectedDateTime = date;
            }

            public InstrumentSettings Clone()
            {
                // Only the instrument and curve date are copied, and the clone starts flagged for
                // reload.
                return new InstrumentSettings(Instrument, selectedDateTime);
            }

            /// <summary>
            /// Price of the front contract
            /// </summary>
            public double? GetFirstValue()
            {
                // The front contract is the first entry of instrumentContracts; null comes back
                // when the lists are missing or empty, the slot is absent, or no price was found.
                if (instrumentPriceList == null || instrumentContracts == null || instrumentContracts.Count == 0 || !instrumentPriceList.ContainsKey(instrumentContracts[0].ExpDate))
                {
                    return null;
                }

                return instrumentPriceList[instrumentContracts[0].ExpDate];
            }

            public XmlElement ToXml()
            {
                XmlElement element = XmlDocumentFactory.Document.CreateElement("forwardCurveInstrumentSettings");
                // The date is saved as year, month and day, so any time of day is dropped.
                element.SetAttribute("Symbol", NumberFormat.SymbolToString(Instrument));
                element.SetAttribute("Year", selectedDateTime.Year.ToString());
                element.SetAttribute("Month", selectedDateTime.Month.ToString());
                element.SetAttribute("Day", selectedDateTime.Day.ToString());
                return element;
            }

            public void LoadFromXml(XmlElement xml)
            {
                if (xml == null)
                {
                    return;
                }

                // The symbol is parsed when present; the instrument itself is resolved later by
                // FillLegs.
                if (xml.Attributes["Symbol"] != null)
                {
                    symbol = NumberFormat.ParseSymbol(xml.Attributes["Symbol"].Value);
                }

                // The date is read only when all three parts are present; a part that does not
                // parse becomes 0, and the DateTime constructor then throws, which the XmlSettings
                // setter's catch absorbs.
                if (xml.Attributes["Year"] != null && xml.Attributes["Month"] != null && xml.Attributes["Day"] != null)
                {
                    int year = 1;
                    int month = 1;
                    int day = 1;
                    int.TryParse(xml.Attributes["Year"].Value, out year);
                    int.TryParse(xml.Attributes["Month"].Value, out month);
                    int.TryParse(xml.Attributes["Day"].Value, out day);
                    selectedDateTime = new DateTime(year, month, day);
                }
            }
        }

        /// <summary>
        /// Line color, style and width
        /// </summary>
        private partial class LineSettings
        {
            public LineSettings Copy()
            {
                // The new instance carries the same lineColor, isUsed and colorIndex.
                return new LineSettings() { lineColor = lineColor, isUsed = isUsed, colorIndex = colorIndex };
            }

            public LineSettings()
            {
            }
        }

        #endregion
    }
}
