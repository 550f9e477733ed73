/*
 * Shows fixed-income instruments in a table, with a header of filter buttons, a search box and a
 * context menu. Each filter popup writes its choice into searchParameters. The Search button sends
 * those parameters to the fixed-income cache and replaces the instruments list with the result.
 * FillTable then shows only the instruments whose ISIN or symbol contains the search-box text.
 * searchParameters is saved as JSON through Properties and restored in callBack, and the cache
 * subscription shows or hides the type and subtype buttons as the cache's contents change.
 */
using AccountLookup;
using FixedIncome;
using QuickTableControls;
using OrderEntry2;
using BondData;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using LorbeVik.Cache.Instruments;
using com.TalnoNor.Trading.cache.instruments;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using static com.TalnoNor.Trading.util.Utils;
using com.TalnoNor.Trading.commons.cache.FixedIncome;
using Newtonsoft.Json;

namespace App.Panels
{
    [Controls2.ScreenName("FixedIncomePanel")]
    internal partial class FixedIncomePanel : ApplicationPanelBase
    {
        /// <summary>
        /// True when the session account has either the trading permission or the positions-admin
        /// permission; either one is enough. It is checked again on every read, so a permission
        /// change takes effect the next time the menu opens or a row is double-clicked.
        /// </summary>
        private bool CanTrade
        {
            get
            {
                bool canTrade = Core2.AppContext.AppSession().AccountData.HasPermission("FUNCTION_TRADING", null);
                bool canAdminPositions = Core2.AppContext.AppSession().AccountData.HasPermission("FUNCTION_POSITIONSADMIN", null);
                return canTrade || canAdminPositions;
            }
        }

        public FixedIncomePanel(Core2.AppContext app)
            : base(app)
        {
            // Both collections are created before jbInit runs. The header handlers and FillTable
            // read them without null checks.
            searchParameters = new FixedIncomeSearcherParameters();
            instruments = new List<BondInstrument>();

            // The subscription happens after jbInit, so the buttons exist before the cache can
            // call UpdateFilterButtonsVisibility.
            fixedIncomeCache = app.AccountData.DCache.GetFixedIncomeCache();

            // The panel's name, help topic and flags are set before jbInit builds the controls.
            Name = "FixedIncomePanel";
            HelpTopic = "panel.FixedIncome.helpIndex";

            IsInTemplate = true;
            IsInMenu = true;
            IsSymbolInfoEnabled = true;
            UsingAutoHideTabs = true;
            // The toolbar visibility event only toggles toolBarPanel, which jbInit creates, so
            // this handler must not fire before jbInit.
            ToolBarVisibilityChanged += OnToolBarVisibilityChanged;
            jbInit();
            fixedIncomeCache.Subscribe(UpdateFilterButtonsVisibility);
            // Localize and ThemeChanged are called after jbInit has set initialized; otherwise
            // both return early and the new controls would keep no text and no theme.
            Localize();
            ThemeChanged();
        }

        /// <summary>
        /// The full instrument set is loaded from the cache only while the list is empty. A search
        /// that returned no instruments therefore makes the next populate reload everything the
        /// cache holds.
        /// </summary>
        public override void populate()
        {
            base.populate();

            if (instruments.Count == 0)
            {
                instruments = fixedIncomeCache.GetInstruments().ToList();
                FillTable();
            }
        }

        public override void destroy()
        {
            // The handler is unsubscribed before base teardown, so the cache cannot call
            // UpdateFilterButtonsVisibility on controls that are being disposed.
            fixedIncomeCache.Unsubscribe(UpdateFilterButtonsVisibility);
            base.destroy();
        }

        public override void jbInit()
        {
            // The order matters here: the header must exist before the popup menu, because
            // InitializeHeader assigns PopupMenu to the table. Both must exist before the
            // visibility update touches typeButton and subtypeButton.
            base.jbInit();
            InitializeHeader();
            InitializePopupMenu();
            BuildPopupMenu(true);

            UpdateFilterButtonsVisibility();
            // ThemeChanged and Localize return early until this flag is set, because they touch
            // controls that are created only in this method.
            initialized = true;
        }

        public override string ToString()
        {
            return "NAME_FIXED_INCOME";
        }

        public override string PanelHeader
        {
            get
            {
                return Resources.Localizer.GetString("panel.FixedIncome");
            }
        }

        public override string GetHeaderTooltip()
        {
            return Resources.Localizer.GetString("panel.FixedIncome.Tooltip");
        }

        public override void ThemeChanged()
        {
            base.ThemeChanged();

            // The guard keeps the calls below from reaching header controls that jbInit has not
            // created yet.
            if (!initialized) { return; }

            headerAutohidePanel.ApplyTheme();
            searchTextBox.ThemeChanged();
            maturityDateButton.ThemeChanged();
            couponRateButton.ThemeChanged();
            typeButton.ThemeChanged();
            subtypeButton.ThemeChanged();
            fractionalButton.ThemeChanged();
            countryButton.ThemeChanged();
        }

        public override void Localize()
        {
            base.Localize();
            // The guard is the same as in ThemeChanged. Before jbInit, every control referenced
            // below is still unassigned.
            if (!initialized) { return; }

            // The Reset text is reused as the image tooltip on most filter buttons.
            // maturityDateButton gets no image tooltip here.
            Table.EmptyText = Resources.Localizer.GetString("panel.FixedIncome.NoSymbols");

            searchTextBox.WatermarkText = Resources.Localizer.GetString("panel.FixedIncome.SearchPlaceHolder");
            maturityDateButton.Text = Resources.Localizer.GetString("panel.FixedIncome.MaturityDate");
            couponRateButton.Text = Resources.Localizer.GetString("panel.FixedIncome.CouponRate");
            couponRateButton.ImageTooltip = Resources.Localizer.GetString("panel.FixedIncome.Reset");
            typeButton.Text = Resources.Localizer.GetString("panel.FixedIncome.Type");
            typeButton.ImageTooltip = Resources.Localizer.GetString("panel.FixedIncome.Reset");
            subtypeButton.Text = Resources.Localizer.GetString("panel.FixedIncome.SubType");
            subtypeButton.ImageTooltip = Resources.Localizer.GetString("panel.FixedIncome.Reset");
            fractionalButton.Text = Resources.Localizer.GetString("panel.FixedIncome.Fractional");
            fractionalButton.Tooltip = Resources.Localizer.GetString("panel.FixedIncome.Fractional.Tooltip");
            fractionalButton.ImageTooltip = Resources.Localizer.GetString("panel.FixedIncome.Reset");
            countryButton.Text = Resources.Localizer.GetString("panel.FixedIncome.Country");
            countryButton.ImageTooltip = Resources.Localizer.GetString("panel.FixedIncome.Reset");
            searchButton.Text = Resources.Localizer.GetString("panel.FixedIncome.Search");
            resetButton.Text = Resources.Localizer.GetString("panel.FixedIncome.Reset");

            viewMenuItem.Text = Resources.Localizer.GetString("panel.FixedIncome.Menu.View");
            showToolbarMenuItem.Text = Resources.Localizer.GetString("panel.FixedIncome.Menu.ShowToolbar");
            newOrderMenuItem.Text = Resources.Localizer.GetString("panel.neworder");
            chartMenuItem.Text = Resources.Localizer.GetString("panel.advancedChart");
            addToWatchlistMenuItem.Text = Resources.Localizer.GetString("panel.FixedIncome.Menu.AddToWL");
        }

        /// <summary>
        /// Runs before the context menu opens. The watchlist submenu is rebuilt and each item's
        /// availability is set again, so permissions are read at open time and not once at startup.
        /// </summary>
        public override void preparePopup()
        {
            base.preparePopup();
            // Fills the watchlist item with one entry per favorites list. Each entry carries its
            // list name in Tag, which addToWatchlistMenuItem_Click reads.
            SymbolBasketOrderList.PopulateFavoritesMenu(addToWatchlistMenuItem, addToWatchlistMenuItem_Click);
            showToolbarMenuItem.Checked = ShowToolBar;
            newOrderMenuItem.Available = CanTrade;
            chartMenuItem.Available = Core2.AppContext.AppSession().AccountData.HasPermission("FUNCTION_CHART", null);
            addToWatchlistMenuItem.Available = Core2.AppContext.AppSession().AccountData.HasPermission("FUNCTION_WATCHLIST", null);
        }

        /// <summary>
        /// A row from a double-click takes priority over the selection. It is returned once and
        /// then cleared, so every later call falls back to the first selected row. The method
        /// returns null when nothing is selected or the first selected item is not a
        /// FixedIncomeRow.
        /// </summary>
        public override Instruments2.InstrumentInfo getInstrument()
        {
            if (pendingOrderRow != null)
            {
                Instruments2.InstrumentInfo instrument = pendingOrderRow.GetCurrentInstrument();
                // Clearing here makes the pending row single-use; a second call would otherwise
                // keep returning the double-clicked instrument after the selection changed.
                pendingOrderRow = null;
                return instrument;
            }

            var selectedRows = Table.SelectedRows;
            if (selectedRows.Count <= 0) { return null; }
            var row = selectedRows[0] as FixedIncomeRow;
            if (row == null) { return null; }

            return row.GetCurrentInstrument();
        }

        public override ArrayList Properties
        {
            get
            {
                ArrayList properties = base.Properties;
                // The whole filter set is saved as one JSON string in a hidden property item.
                // callBack looks it up by the same key.
                PropertyItem item = new PropertyItem("FixedIncomeSearcherParameters", JsonConvert.SerializeObject(searchParameters), 3, "property.hidden");
                properties.Add(item);
                return properties;
            }
            set
            {
                base.Properties = value;
            }
        }

        /// <summary>
        /// Restores the saved filters. Scalar and list fields are copied as they are. Types and
        /// subtypes are kept only if the cache still reports them, so a value that has gone from
        /// the cache is dropped instead of becoming an invisible active filter.
        /// </summary>
        public override void callBack(ArrayList properties)
        {
            base.callBack(properties);
            var property = PropertyItem.Find(properties, "FixedIncomeSearcherParameters");
            if (property != null)
            {
                string json = property.GetValue() as string;
                if (json != null)
                {
                    try
                    {
                        var parameters = JsonConvert.DeserializeObject<FixedIncomeSearcherParameters>(json);
                        if (parameters != null)
                        {
                            searchParameters.fromCouponRate = parameters.fromCouponRate;
                            searchParameters.toCouponRate = parameters.toCouponRate;
                            // These lists are taken by reference from the deserialized object and
                            // are not copied item by item, unlike types and subtypes below.
                            searchParameters.maturityDates = parameters.maturityDates;
                            searchParameters.fractional = parameters.fractional;
                            searchParameters.countries = parameters.countries;

                            var types = fixedIncomeCache.GetTypes();

                            // Restored types are appended to the existing searchParameters.types;
                            // the list is not cleared first.
                            for (int i = 0; i < parameters.types.Count; i++)
                            {
                                string type = parameters.types[i];
                                if (types.Contains(type))
                                {
                                    searchParameters.types.Add(type);
                                }
                            }

                            var subTypes = fixedIncomeCache.GetSubTypes();
                            for (int i = 0; i < parameters.subTypes.Count; i++)
                            {
                                string subType = parameters.subTypes[i];
                                if (subTypes.Contains(subType))
                                {
                                    searchParameters.subTypes.Add(subType);
                                }
                            }
                        }
                    }
                    catch
                    {
                    }
                }
            }
            // Runs whether or not a saved value was found, so every filter button's active state
            // matches searchParameters after a restore.
            UpdateActiveFilters();
        }
        #region BaseEvents

        private void OnToolBarVisibilityChanged(bool visible)
        {
            toolBarPanel.Visible = visible;
        }
        #endregion

        #region HeaderEvents

        /// <summary>
        /// Each keystroke only re-filters the instruments already loaded. It does not start a new
        /// cache search.
        /// </summary>
        private void searchTextBox_TextChanged(object sender, EventArgs e)
        {
            FillTable();
        }

        /// <summary>
        /// Lists every MaturityPeriod value as a checkbox and ticks those already in the filter.
        /// The enum value goes in Tag, so OnMaturityDatesSelected can cast it back.
        /// </summary>
        private void maturityDateButton_Click(object sender, EventArgs e)
        {
            var maturityDates = Enum.GetValues(typeof(MaturityPeriod)).Cast<MaturityPeriod>().ToList();

            var filters = searchParameters.maturityDates;
            var values = new List<BoolValue>();

            for (int i = 0; i < maturityDates.Count; i++)
            {
                var date = maturityDates[i];
                string name = Resources.Localizer.GetString(EnumHelper.EnumText.GetText(date));
                bool selected = filters.Contains(date);

                values.Add(new BoolValue(name, selected, date));
            }

            // When the button sits hidden in the autohide panel, it has no visible position to
            // anchor the popup, so null is passed instead of the button.
            var targetButton = headerAutohidePanel.IsHidden(maturityDateButton) ? null : maturityDateButton;
            CheckBoxListPopupForm.Show(values, targetButton, OnMaturityDatesSelected, true, false, true, false, null, null);
        }

        /// <summary>
        /// Removing a filter only clears the stored parameter and the button state. The table keeps
        /// its current rows until the next search.
        /// </summary>
        private void maturityDateButton_RemoveClick(object sender, EventArgs e)
        {
            maturityDateButton.IsActiveFilter = false;
            searchParameters.maturityDates.Clear();
        }

        /// <summary>
        /// The selection replaces the previous list rather than merging with it. The button shows
        /// as active only if at least one period stays checked.
        /// </summary>
        private void OnMaturityDatesSelected(List<BoolValue> values)
        {
            searchParameters.maturityDates.Clear();
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i].Checked) { searchParameters.maturityDates.Add((MaturityPeriod)values[i].Tag); }
            }
            maturityDateButton.IsActiveFilter = searchParameters.maturityDates.Count > 0;
        }

        /// <summary>
        /// The popup opens under the button when the button is visible, and at the mouse cursor
        /// when it is hidden in the autohide panel.
        /// </summary>
        private void couponRateButton_Click(object sender, EventArgs e)
        {
            Point position = Cursor.Position;

            if (!headerAutohidePanel.IsHidden(couponRateButton))
            {
                var rect = RectangleToScreen(couponRateButton.Bounds);
                position = new Point(rect.Left, rect.Bottom);
            }

            // NaN marks an open bound. It must become null before the decimal cast, because
            // converting NaN from float to decimal throws an OverflowException.
            decimal? fromCouponRate = float.IsNaN(searchParameters.fromCouponRate) ? (decimal?)null : (decimal)searchParameters.fromCouponRate;
            decimal? toCouponRate = float.IsNaN(searchParameters.toCouponRate) ? (decimal?)null : (decimal)searchParameters.toCouponRate;

            var panel = new InputRangeEditPanel(fromCouponRate, toCouponRate, 0, 100, 0.01m, 2, OnCouponRateSelected);
            PopupHost.Show(position, panel);
        }

        private void couponRateButton_RemoveClick(object sender, EventArgs e)
        {
            couponRateButton.IsActiveFilter = false;
            searchParameters.fromCouponRate = float.NaN;
            searchParameters.toCouponRate = float.NaN;
        }

        /// <summary>
        /// A null bound is stored back as NaN. For example, from = 2.5 and to = null stores 2.5f
        /// and NaN and marks the button active; two nulls store NaN twice and clear it.
        /// </summary>
        private void OnCouponRateSelected(decimal? from, decimal? to)
        {
            couponRateButton.IsActiveFilter = from.HasValue || to.HasValue;
            searchParameters.fromCouponRate = from.HasValue ? (float)from.Value : float.NaN;
            searchParameters.toCouponRate = to.HasValue ? (float)to.Value : float.NaN;
        }

        /// <summary>
        /// The choices come from whatever types the cache holds at this moment. Each raw type
        /// string is kept in Tag, and only its display form is shown.
        /// </summary>
        private void typeButton_Click(object sender, EventArgs e)
        {
            var types = fixedIncomeCache.GetTypes();
            var filters = searchParameters.types;
            var values = new List<BoolValue>();

            for (int i = 0; i < types.Count; i++)
            {
                var type = types[i];
                string name = InstrumentFormatter.GetDisplayName(type);
                bool selected = filters.Contains(type);

                values.Add(new BoolValue(name, selected, type));
            }

            var targetButton = headerAutohidePanel.IsHidden(typeButton) ? null : typeButton;
            CheckBoxListPopupForm.Show(values, targetButton, OnTypesSelected, true, false, true, false, null, null);
        }

        private void typeButton_RemoveClick(object sender, EventArgs e)
        {
            typeButton.IsActiveFilter = false;
            searchParameters.types.Clear();
        }

        /// <summary>
        /// The raw type strings go back from Tag into the filter, replacing the previous selection.
        /// </summary>
        private void OnTypesSelected(List<BoolValue> values)
        {
            searchParameters.types.Clear();
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i].Checked) { searchParameters.types.Add((string)values[i].Tag); }
            }
            typeButton.IsActiveFilter = searchParameters.types.Count > 0;
        }

        /// <summary>
        /// Built the same way as the type list, but from the cache's subtypes.
        /// </summary>
        private void subtypeButton_Click(object sender, EventArgs e)
        {
            var subTypes = fixedIncomeCache.GetSubTypes();
            var filters = searchParameters.subTypes;
            var values = new List<BoolValue>();

            for (int i = 0; i < subTypes.Count; i++)
            {
                var subType = subTypes[i];
                string name = InstrumentFormatter.GetDisplayName(subType);
                bool selected = filters.Contains(subType);

                values.Add(new BoolValue(name, selected, subType));
            }

            var targetButton = headerAutohidePanel.IsHidden(subtypeButton) ? null : subtypeButton;
            CheckBoxListPopupForm.Show(values, targetButton, OnSubTypesSelected, true, false, true, false, null, null);
        }

        private void subtypeButton_RemoveClick(object sender, EventArgs e)
        {
            subtypeButton.IsActiveFilter = false;
            searchParameters.subTypes.Clear();
        }

        private void OnSubTypesSelected(List<BoolValue> values)
        {
            searchParameters.subTypes.Clear();
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i].Checked) { searchParameters.subTypes.Add((string)values[i].Tag); }
            }
            subtypeButton.IsActiveFilter = searchParameters.subTypes.Count > 0;
        }

        /// <summary>
        /// The fractional values come from the cache. Each value is passed as both label and Tag,
        /// with its enum text as an extra argument.
        /// </summary>
        private void fractionalButton_Click(object sender, EventArgs e)
        {
            var allFractionals = fixedIncomeCache.GetFractionals();

            var filters = searchParameters.fractional;
            var values = new List<BoolValue>();

            for (int i = 0; i < allFractionals.Count; i++)
            {
                var value = allFractionals[i];
                bool selected = filters.Contains(value);

                values.Add(new BoolValue(value, selected, value, EnumHelper.EnumText.GetText(value)));
            }

            var targetButton = headerAutohidePanel.IsHidden(fractionalButton) ? null : fractionalButton;
            CheckBoxListPopupForm.Show(values, targetButton, OnFractionalSelected, true, false, true, false, null, null);
        }

        private void fractionalButton_RemoveClick(object sender, EventArgs e)
        {
            fractionalButton.IsActiveFilter = false;
            searchParameters.fractional.Clear();
        }

        private void OnFractionalSelected(List<BoolValue> values)
        {
            searchParameters.fractional.Clear();
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i].Checked) { searchParameters.fractional.Add((FractionalType)values[i].Tag); }
            }
            fractionalButton.IsActiveFilter = searchParameters.fractional.Count > 0;
        }

        /// <summary>
        /// Countries are keyed by an integer code. The code goes into the filter and Tag, and the
        /// name is shown.
        /// </summary>
        private void countryButton_Click(object sender, EventArgs e)
        {
            var allCountries = Geography.CountryCodes.GetCountries();

            var filters = searchParameters.countries;
            var values = new List<BoolValue>();

            foreach (var kvp in allCountries)
            {
                int value = kvp.Key;
                string name = kvp.Value;
                bool selected = filters.Contains(value);

                values.Add(new BoolValue(name, selected, value));
            }

            var targetButton = headerAutohidePanel.IsHidden(countryButton) ? null : countryButton;
            CheckBoxListPopupForm.Show(values, targetButton, OnCountriesSelected, true, false, true, false, null, null);
        }

        private void countryButton_RemoveClick(object sender, EventArgs e)
        {
            countryButton.IsActiveFilter = false;
            searchParameters.countries.Clear();
        }

        private void OnCountriesSelected(List<BoolValue> values)
        {
            searchParameters.countries.Clear();
            for (int i = 0; i < values.Count; i++)
            {
                if (values[i].Checked) { searchParameters.countries.Add((int)values[i].Tag); }
            }
            countryButton.IsActiveFilter = searchParameters.countries.Count > 0;
        }

        /// <summary>
        /// The two buttons are disabled while the search runs, so a reset or a second search cannot
        /// overlap it. They are enabled again when the search ends, whether or not it succeeds.
        /// </summary>
        private async void searchButton_MouseUp(object sender, EventArgs e)
        {
            // Both buttons are turned off together in one chained assignment.
            searchButton.Enabled = resetButton.Enabled = false;
            try
            {
                // The cache result replaces the whole instrument list. FillTable then applies the
                // current search text to it.
                instruments = await fixedIncomeCache.SearchAsync(searchParameters);
                FillTable();
            }
            catch (Exception)
            {
                // The previous results stay in the table.
            }
            finally
            {
                searchButton.Enabled = resetButton.Enabled = true;
            }
        }

        private void resetButton_Click(object sender, EventArgs e)
        {
            // A fresh parameters object replaces the old one rather than clearing its lists. The
            // buttons are reset by hand to match, and the loaded instruments are kept.
            searchParameters = new FixedIncomeSearcherParameters();
            maturityDateButton.IsActiveFilter = false;
            couponRateButton.IsActiveFilter = false;
            typeButton.IsActiveFilter = false;
            subtypeButton.IsActiveFilter = false;
            fractionalButton.IsActiveFilter = false;
            countryButton.IsActiveFilter = false;
            // Clearing the search box can trigger searchTextBox_TextChanged, which redraws the
            // table without the text filter.
            searchTextBox.Text = string.Empty;
        }

        #endregion

        #region TableEvents

        private void table_SelectionChanged(object sender, EventArgs e)
        {
            // Outgoing symbol links are sent only when the panel is linked. Only the first
            // selected row counts.
            if (LinkingMode == SymbolLinkMode.None) { return; }

            var selectedRows = Table.SelectedTableRows;
            if (selectedRows.Count <= 0) { return; }
            var row = selectedRows[0].Item as FixedIncomeRow;
            if (row == null) { return; }

            var instrument = row.GetCurrentInstrument()?.InstrumentDescription;
            if (instrument == null) { return; }

            // The same instrument is not sent out again when the selection event repeats for it.
            // lastLinkedInstrument is still refreshed after the check.
            if (lastLinkedInstrument == null || !lastLinkedInstrument.Equals(instrument))
            {
                SymbolLinking_Out(instrument);
            }
            lastLinkedInstrument = instrument;
        }

        /// <summary>
        /// Does nothing without trading or positions-admin rights. Otherwise it stores the row for
        /// getInstrument and then opens the order entry panel.
        /// </summary>
        private void table_RowDoubleClicked(QuickTable table, TableRow row)
        {
            if (!CanTrade) { return; }

            var r = row?.Item as FixedIncomeRow;
            if (r == null) { return; }

            pendingOrderRow = r;
            AccessControl.Instance?.OpenPanel("NAME_ADVANCED_ORDER_ENTRY_PANEL");
        }
        #endregion

        #region PopupEvents

        private void showToolbarMenuItem_Click(object sender, EventArgs e)
        {
            ShowToolBar = !ShowToolBar;
        }

        /// <summary>
        /// Shared by the order and chart menu items. The panel to open is the name stored in the
        /// item's Tag, which InitializePopupMenu sets for both.
        /// </summary>
        private void openPanelMenuItem_Click(object sender, EventArgs e)
        {
            var mi = sender as ToolStripMenuItem;
            if (mi != null)
            {
                AccessControl.Instance?.OpenPanel(mi.Tag.ToString());
            }
        }

        /// <summary>
        /// The sender is a submenu entry whose Tag holds the watchlist name. The parent item is
        /// also wired here, but it has no string Tag, so clicks on it return early. Every selected
        /// row is added, not just the first.
        /// </summary>
        private void addToWatchlistMenuItem_Click(object sender, EventArgs e)
        {
            var mi = sender as ToolStripMenuItem;
            if (mi == null) { return; }

            string name = mi.Tag as string;
            if (name == null) { return; }

            var selectedRows = Table.SelectedRows;
            foreach (var o in selectedRows)
            {
                var row = o as FixedIncomeRow;
                if (row != null)
                {
                    var instrument = row.GetCurrentInstrument();
                    if (instrument != null)
                    {
                        AddToFavorites(name, instrument.InstrumentDescription);
                    }
                }
            }
        }
        #endregion

        private void UpdateFilterButtonsVisibility()
        {
            // The cache can call this from another thread. When it does, the call is posted back
            // to the UI thread and this pass returns.
            if (this.InvokeRequired) { this.BeginInvoke(new Action(UpdateFilterButtonsVisibility)); return; }

            // A button is hidden when the cache reports no values of that kind, since its popup
            // would be empty.
            typeButton.Visible = fixedIncomeCache.GetTypes().Any();
            subtypeButton.Visible = fixedIncomeCache.GetSubTypes().Any();
        }

        /// <summary>
        /// Rebuilds the table from scratch out of the instruments list. An empty search box shows
        /// every instrument; otherwise a row is added when the ISIN or symbol contains the text.
        /// For example, "abc" matches the symbol "XABCY" once it is lowered to "xabcy".
        /// </summary>
        private void FillTable()
        {
            // Clearing the rows first keeps rows from an earlier filter or an earlier search from
            // staying in the table.
            Table.ResetRows();

            var chain = Core2.AppContext.AppSession().GetSettings();

            // The search text, ISIN and symbol are all lowered with the invariant culture.
            string text = searchTextBox.Text.ToLowerInvariant();
            bool textIsEmpty = string.IsNullOrEmpty(text);

            for (int i = 0; i < instruments.Count; i++)
            {
                var instrument = instruments[i];
                string isin = instrument.GetIsin().ToLowerInvariant();
                string symbol = instrument.GetSymbol().ToLowerInvariant();

                if (textIsEmpty || isin.Contains(text) || symbol.Contains(text))
                {
                    // Each row gets the session settings and its instrument.
                    Table.GetOrCreateRow(new FixedIncomeRow(chain, instrument));
                }
            }

            Table.RequestRepaint();
        }

        /// <summary>
        /// Does nothing if the named favorites list does not exist or already holds this
        /// instrument.
        /// </summary>
        private void AddToFavorites(string listName, InstrumentDescription instrumentDescription)
        {
            var favorite = Core2.AppContext.AppSession().GetSettings().GetFavorites()[listName];
            if (favorite == null) { return; }

            // The duplicate check uses the == operator on InstrumentDescription, not Equals.
            if (favorite.Instruments.Exists(instument => instument.InstrumentDescription == instrumentDescription))
            {
                return;
            }

            // The new item is added to the list obtained from the favorite, and that list is then
            // handed to UpdateFavorite to store the change.
            var instrumentItems = favorite.Instruments;
            instrumentItems.Add(new InstrumentItem(instrumentDescription));
            Core2.AppContext.AppSession().GetSettings().UpdateFavorite(listName, instrumentItems);
        }

        /// <summary>
        /// Sets each button's active state from the current parameters. A coupon range counts as
        /// active when at least one of its bounds is not NaN.
        /// </summary>
        private void UpdateActiveFilters()
        {
            var filters = searchParameters;
            maturityDateButton.IsActiveFilter = filters.maturityDates.Any();
            couponRateButton.IsActiveFilter = !float.IsNaN(filters.fromCouponRate) || !float.IsNaN(filters.toCouponRate);
            typeButton.IsActiveFilter = filters.types.Any();
            subtypeButton.IsActiveFilter = filters.subTypes.Any();
            fractionalButton.IsActiveFilter = filters.fractional.Any();
            countryButton.IsActiveFilter = filters.countries.Any();
        }
        #region Init
        /// <summary>
        /// Layout is suspended while the header and table are built, so the panel lays out once
        /// when ResumeLayout runs.
        /// </summary>
        private void InitializeHeader()
        {
            SuspendLayout();

            toolBarPanel = new Panel();
            toolBarPanel.Name = "toolBarPanel";
            toolBarPanel.Dock = DockStyle.Top;
            toolBarPanel.Height = 32;

            headerAutohidePanel = new ButtonPanel();
            headerAutohidePanel.Name = "headerAutohidePanel";
            headerAutohidePanel.Dock = DockStyle.Fill;
            headerAutohidePanel.Spacing = 8;

            headerButtonsPanel = new Panel();
            headerButtonsPanel.Name = "headerButtonsPanel";
            headerButtonsPanel.Dock = DockStyle.Right;
            // 216 equals the right edge of resetButton: 8 + 100 for searchButton, then 8 + 100 for
            // resetButton.
            headerButtonsPanel.Width = 216;

            searchTextBox = new AdvancedTextBox();
            searchTextBox.Name = "searchTextBox";
            searchTextBox.Size = new Size(200, 25);
            searchTextBox.TextChanged += searchTextBox_TextChanged;

            maturityDateButton = new AdvancedFilterButton();
            maturityDateButton.Name = "maturityDateButton";
            maturityDateButton.Size = new Size(150, 25);
            maturityDateButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
            maturityDateButton.AutoExpandOnClick = true;
            maturityDateButton.ShowSubItems = true;
            maturityDateButton.Click += maturityDateButton_Click;
            maturityDateButton.RemoveClick += maturityDateButton_RemoveClick;

            couponRateButton = new AdvancedFilterButton();
            couponRateButton.Name = "couponRateButton";
            couponRateButton.Size = new Size(150, 25);
            couponRateButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
            couponRateButton.AutoExpandOnClick = true;
            couponRateButton.ShowSubItems = true;
            couponRateButton.Click += couponRateButton_Click;
            couponRateButton.RemoveClick += couponRateButton_RemoveClick;

            typeButton = new AdvancedFilterButton();
            typeButton.Name = "typeButton";
            typeButton.Size = new Size(150, 25);
            typeButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
            typeButton.AutoExpandOnClick = true;
            typeButton.ShowSubItems = true;
            typeButton.Click += typeButton_Click;
            typeButton.RemoveClick += typeButton_RemoveClick;

            subtypeButton = new AdvancedFilterButton();
            subtypeButton.Name = "subtypeButton";
            subtypeButton.Size = new Size(150, 25);
            subtypeButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
            subtypeButton.AutoExpandOnClick = true;
            subtypeButton.ShowSubItems = true;
            subtypeButton.Click += subtypeButton_Click;
            subtypeButton.RemoveClick += subtypeButton_RemoveClick;

            fractionalButton = new AdvancedFilterButton();
            fractionalButton.Name = "fractionalButton";
            fractionalButton.Size = new Size(150, 25);
            fractionalButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
            fractionalButton.AutoExpandOnClick = true;
            fractionalButton.ShowSubItems = true;
            fractionalButton.Click += fractionalButton_Click;
            fractionalButton.RemoveClick += fractionalButton_RemoveClick;

            countryButton = new AdvancedFilterButton();
            countryButton.Name = "countryButton";
            countryButton.Size = new Size(150, 25);
            countryButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.Right;
            countryButton.AutoExpandOnClick = true;
            countryButton.ShowSubItems = true;
            countryButton.Click += countryButton_Click;
            countryButton.RemoveClick += countryButton_RemoveClick;

            searchButton = new AdvancedButton();
            searchButton.Name = "searchButton";
            searchButton.Location = new Point(8, 0);
            searchButton.Size = new Size(100, 25);
            searchButton.Style = AdvancedButtonStyle.Dark;
            searchButton.MouseUp += searchButton_MouseUp;

            resetButton = new AdvancedButton();
            resetButton.Name = "resetButton";
            // The reset button sits 8 pixels to the right of the search button, at x = 116.
            resetButton.Location = new Point(searchButton.Right + 8, 0);
            resetButton.Size = new Size(100, 25);
            resetButton.Style = AdvancedButtonStyle.Green;
            resetButton.Click += resetButton_Click;

            Table = new QuickTable();
            // A row with no instrument is passed here to bind the table to the FixedIncomeRow type
            // before any data is loaded.
            Table.BindTable(new FixedIncomeRow(Core2.AppContext.AppSession().GetSettings(), null), this);
            Table.ShowGroupPanel = false;
            Table.AllowTotal = false;
            Table.Dock = DockStyle.Fill;

            // Row right-clicks open the panel's PopupMenu, which InitializePopupMenu fills after
            // this method returns.
            Table.RowContextMenu = PopupMenu;

            Table.SelectionChanged += table_SelectionChanged;
            Table.RowDoubleClicked += table_RowDoubleClicked;

            Table.AmountText = SetAmountText;
            // An empty group value is shown as the localized empty-group label instead of a blank
            // header.
            Table.GroupValueFormatter = groupValue
                => string.IsNullOrEmpty(groupValue) ? Resources.Localizer.GetString("general.emptyGroupRow") : groupValue;

            // The Fill table is added before the Top toolbar. WinForms docks the last-added
            // control first, so the toolbar takes its 32 pixels and the table fills the rest.
            Controls.Add(Table);
            Controls.Add(toolBarPanel);

            // The same docking order applies here: the Fill autohide panel is added before the
            // Right buttons panel, so the buttons keep their 216 pixels.
            toolBarPanel.Controls.Add(headerAutohidePanel);
            toolBarPanel.Controls.Add(headerButtonsPanel);

            // The header controls keep this order in the autohide panel, with the search box
            // first.
            headerAutohidePanel.HeaderControls.Add(searchTextBox);
            headerAutohidePanel.HeaderControls.Add(maturityDateButton);
            headerAutohidePanel.HeaderControls.Add(couponRateButton);
            headerAutohidePanel.HeaderControls.Add(typeButton);
            headerAutohidePanel.HeaderControls.Add(subtypeButton);
            headerAutohidePanel.HeaderControls.Add(fractionalButton);
            headerAutohidePanel.HeaderControls.Add(countryButton);

            headerButtonsPanel.Controls.Add(searchButton);
            headerButtonsPanel.Controls.Add(resetButton);

            ResumeLayout(true);
        }

        /// <summary>
        /// Builds the context menu items without text. Localize sets their labels, and preparePopup
        /// sets their availability each time the menu opens.
        /// </summary>
        private void InitializePopupMenu()
        {
            viewMenuItem = new ToolStripMenuItem();
            PopupMenu.Items.Add(viewMenuItem);

            showToolbarMenuItem = new ToolStripMenuItem();
            showToolbarMenuItem.Click += showToolbarMenuItem_Click;
            viewMenuItem.DropDownItems.Add(showToolbarMenuItem);

            newOrderMenuItem = new ToolStripMenuItem();
            // The Tag is the name of the panel that openPanelMenuItem_Click opens. It is the same
            // panel a row double-click opens.
            newOrderMenuItem.Tag = "NAME_ADVANCED_ORDER_ENTRY_PANEL";
            newOrderMenuItem.Click += openPanelMenuItem_Click;
            PopupMenu.Items.Add(newOrderMenuItem);

            chartMenuItem = new ToolStripMenuItem();
            chartMenuItem.Tag = "CHARTPANEL";
            chartMenuItem.Click += openPanelMenuItem_Click;
            PopupMenu.Items.Add(chartMenuItem);

            addToWatchlistMenuItem = new ToolStripMenuItem();
            addToWatchlistMenuItem.Click += addToWatchlistMenuItem_Click;
            PopupMenu.Items.Add(addToWatchlistMenuItem);

            // The symbol-info items are added after the panel's own items, at the end of the same
            // menu.
            AddSymbolInfoMenu(PopupMenu.Items);
        }

        #endregion
    }
}
