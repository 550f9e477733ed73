/*
 * Lets a user edit the default trading settings kept per instrument type: SL/TP offsets in ticks
 * and percent, a quantity coefficient, a price increment, default lots, and which price side
 * triggers each SL/TP. OpenScreen checks permission and keeps a single window, which hands the
 * lookup the instrument-defaults store from the client settings. Selecting one entry sets
 * currentDefaults, and ShowCurrentDefaults loads it into the controls. Each control's change
 * handler then writes straight back into that entry. On OK, the differences between the stored and
 * edited stores are logged as PropertyItems before the edited store is applied, and closing
 * unhooks the handlers and clears the static instance.
 */
namespace Screens {
    using InstrumentCache = App.DataSource.InstrumentCache;
    using IRowSource = global::InstrumentDefaults.DefaultLot;
    // The table's row item (its AfterEditHandler's GridItem, the project-wide alias), not WinForms' GridItem.
    using GridItem = ITableItem2.ITableItem;
    // The two plain panels (the lookup on the left, the buttons at the bottom) and the theme contract (its
    // public ThemeChanged()), by the project's names.
    using BasicPanel = Controls2.ThemedPanel;
    using ITradeControlThemable = Resources.IThemeable;
    // The defaults of one instrument type (an entry) and their store, as 018 names them (the store keys
    // "instrument_type" + the type name; accounts' InstrumentsDefaultsLookup uses the same two).
    using InstrumentDefaults = global::InstrumentDefaults.InstrumentTypeDefaults;
    using InstrumentDefaultsSettings = global::InstrumentDefaults.InstrumentDefaultsRegistry;
    using PriceCalculator = global::Pricing.PriceCalculator;
    // The session keeps the store in its client settings' instrument-defaults manager (ClientSettings.AlertSettings,
    // an InstrumentDefaults.SettingsManager, as the order types read it): GetSettings() hands a copy to edit,
    // ApplySettings(store) takes the edited one back and tells its listeners.
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;
    using System.Linq;
    using System.Windows.Forms;
    using AccountSelection;
    using AccountLookup;
    using ChartControls;
    using Controls2;
    using Data2;
    using Instruments2;
    using OrderEntry2;
    using QuickTableControls;
    using Resources;
    using com.TalnoNor.Trading;
    using com.TalnoNor.Trading.commons;
    using com.TalnoNor.Trading.controls.AdvancedStyle;
    using com.TalnoNor.Trading.util;
    using LorbeVik.Cache.Instruments;
    using __n0ce51d733b383ae92cadc153;
    using __n4d80dd8dc7a3ceea6b23e7e1;
    using __naa27f2c88c766c94e1d58d31;

    [ScreenName("TypesManagerScreen")]
    public class TypesManagerScreen : AdvancedForm, ILocalizable, ITradeControlThemable {
        /// <summary>
        /// One bit per audited field. GetChangeFlags ORs in a bit for each field that differs, and
        /// BuildSettingItems emits one PropertyItem per set bit. All is -1, so every bit is set and
        /// an added or removed entry reports every field.
        /// </summary>
        [Flags]
        public enum SettingChangeFlags {
            None = 0,
            SLOffset = 1,
            TPOffset = 2,
            QuantityCoefficient = 4,
            PriceIncrement = 8,
            BuyTPTrigger = 16,
            SellTPTrigger = 32,
            BuySLTrigger = 64,
            SellSLTrigger = 128,
            DefaultLots = 256,
            SLPercent = 512,
            TPPercent = 1024,
            All = -1
        }

        // Singleton
        private static TypesManagerScreen instance;

        /// <summary>
        /// The entry the lookup passed with its last single selection. The value handlers change it
        /// in place and return early while it is null, which is the case until the first selection.
        /// </summary>
        private InstrumentDefaults currentDefaults;

        // Properties
        private bool IsSltpAllowed => global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", null);
        /// <summary>
        /// Only takes effect together with IsSltpAllowed, both in UpdateVisibility and
        /// ArrangeControls.
        /// </summary>
        private bool IsPercentOffsetAllowed => PriceCalculator.IsPercentOffsetSupported();
        private bool IsTriggerPriceAllowed => SLTPTriggerParameters.IsAllowedForUser;

        // Constructors
        private TypesManagerScreen() {
            // Must run first: every control touched below is created there, except the lookup.
            this.InitializeComponent();
            this.isDrawCaptionSeparator = true;

            // The lookup is built here rather than in InitializeComponent and sits in the left
            // panel.
            this.instrumentsLookup = new InstrumentsDefaultsLookup();
            this.lookupPanel.Controls.Add(this.instrumentsLookup);
            this.instrumentsLookup.Location = new Point(6, 5);

            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MaximizeBox = false;
            this.MinimizeBox = false;

            // Replaces the 0..100 ranges set in InitializeComponent. ShowCurrentDefaults later
            // resets the SL/TP offset minimum per type (0.1 for FOREX in point mode, otherwise 1).
            this.numSLOffset.Minimum = this.numTPOffset.Minimum = this.numUsrQuantityCoef.Minimum = this.numPriceIncr.Minimum = 1.0m;
            this.numSLOffset.Maximum = this.numTPOffset.Maximum = this.numUsrQuantityCoef.Maximum = this.numPriceIncr.Maximum = decimal.MaxValue;
            // Percent offsets accept two-decimal values from 0.01 upward, matching the
            // MinValue/Increment given to their audit items.
            this.numSLPercent.Minimum = this.numTPPercent.Minimum = 0.01m;
            this.numSLPercent.Increment = this.numTPPercent.Increment = 0.01m;
            this.numSLPercent.Maximum = this.numTPPercent.Maximum = decimal.MaxValue;

            // The table is bound before its columns are configured, because tableColumns[1] (the
            // lot column, index 1 in OnAfterEditItem) is used a few lines below.
            this.tableDefaultLots.BindTable(new QuickTableRow(new IRowSource()), null);
            this.tableDefaultLots.HeaderVisible = false;
            this.tableDefaultLots.AllowSorting = false;
            this.tableDefaultLots.ColoringRowsEnabled = false;
            this.tableDefaultLots.ShowContextMenu = false;
            this.tableDefaultLots.AllowColumnResize = false;
            this.tableDefaultLots.AllowColumnReorder = false;
            this.tableDefaultLots.ShowFilterRow = false;
            this.tableDefaultLots.AfterEditItem += this.OnAfterEditItem;
            this.tableDefaultLots.AutoSizeColumns = true;
            this.tableDefaultLots.tableColumns[1].CellAlignment = DataGridViewContentAlignment.MiddleCenter;

            // Filling runs before SelectionChanged is subscribed, so any selection event raised
            // while the list and filter are set does not reach OnSelectionChanged.
            this.FillInstruments();

            this.instrumentsLookup.SelectionChanged += this.OnSelectionChanged;
            // The value handlers are attached only after the ranges above are set, so clamping
            // there cannot call them.
            this.numSLOffset.ValueChanged += this.OnSLOffsetChanged;
            this.numTPOffset.ValueChanged += this.OnTPOffsetChanged;
            this.numSLPercent.ValueChanged += this.OnSLPercentChanged;
            this.numTPPercent.ValueChanged += this.OnTPPercentChanged;
            this.numPriceIncr.ValueChanged += this.OnPriceIncrementChanged;
            this.numUsrQuantityCoef.ValueChanged += this.OnQuantityCoefChanged;
            this.btnOk.Click += this.OnOkClick;
            this.btnCancel.Click += this.OnCancelClick;
            // Editing stays off until OnSelectionChanged sees exactly one entry.
            this.SetControlsEnabled(false);
            // Visibility comes before layout; ArrangeControls reads the same permission flags, so
            // the rows that are hidden are also skipped when stacking.
            this.UpdateVisibility();
            this.ArrangeControls();

            // Re-evaluates the OK button's permission on every tick. OnClosed detaches this again.
            MainForm.Instance.GuiTick6 += this.OnGuiTick;
            this.Localize();
            this.ThemeChanged();
        }

        // Procedures
        private void FillInstruments() {
            // Collects instruments sorted by name, leaving out warrants, along with the set of
            // types they cover. An instrument with the CFD flag contributes CFD rather than its
            // own InstrType.
            var instruments = new List<Trading.Orders.IInstrument>();
            var availableInstrTypes = new HashSet<InstrumentTypeEnum>();

            foreach (var instr in global::Charting.UserSession.Current.DCache.Instruments.getSortedInstruments(InstrumentSortType.ByName)) {
                if (instr.InstrType != InstrumentTypeEnum.WARRANT) {
                    instruments.Add(instr);
                    availableInstrTypes.Add(instr.CFD ? InstrumentTypeEnum.CFD : instr.InstrType);
                }
            }

            // Hardware instruments are appended after the name-sorted list. HARDWARE joins the
            // type filter only when at least one exists.
            var hwInstruments = global::Charting.UserSession.Current.GetHardwareInstruments().HwsB();

            if (hwInstruments.Count > 0) {
                availableInstrTypes.Add(InstrumentTypeEnum.HARDWARE);

                foreach (var hwInstrument in hwInstruments) {
                    instruments.Add(hwInstrument);
                }
            }

            // The lookup receives the instrument list and the set of types to filter by.
            this.instrumentsLookup.SelectedInstruments = instruments;
            this.instrumentsLookup.InstrumentTypeFilter = availableInstrTypes;
        }

        /// <summary>
        /// Keeps one window. An open one is only activated, without checking permission again. A
        /// new one is created only after CanEditTypesSettings passes; otherwise an error dialog is
        /// shown and instrumentToAdd is ignored.
        /// </summary>
        public static void OpenScreen(Trading.Orders.IInstrument instrumentToAdd = null) {
            if (instance != null) {
                instance.Activate();
            } else {
                if (!SettingsAudit.CanEditTypesSettings()) {
                    AdvancedMessageBox.ShowErrorDialog(TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.NoPermission).Message, null);
                    return;
                }

                instance = new TypesManagerScreen();
                instance.Show();
                // Set after Show. The lookup edits this store, and OnOkClick passes the same
                // SelectedNode back to ApplySettings.
                instance.instrumentsLookup.SelectedNode = Charting.AppContext.Instance.GetSettings().Client.AlertSettings.GetSettings();
            }

            // Applied to the reused window as well as to a new one.
            if (instrumentToAdd != null) {
                instance.instrumentsLookup.SetDefaultInstrument(instrumentToAdd);
            }
        }

        /// <summary>
        /// Only writes the change log and leaves both stores untouched; it returns at once when the
        /// log is disabled. Entries are matched by key. A key only in the new store is reported as
        /// "added" and a key only in the old one as "removed", each with all fields. A key in both
        /// reports only the differing fields: if only the SL offset changed, GetChangeFlags gives
        /// SLOffset and one PropertyItem is logged.
        /// </summary>
        public static void ApplySettingsChanges(InstrumentDefaultsSettings oldSettings, InstrumentDefaultsSettings newSettings) {
            if (!SettingsAudit.IsChangeLogEnabled()) {
                return;
            }

            var oldItems = oldSettings.GetItems();
            var newItems = newSettings.GetItems();

            var listeners = new List<PropertyItem>();

            foreach (var newItem in newItems) {
                // First pass covers keys absent from the old store; the second loop handles
                // removals and changes.
                if (!oldItems.TryGetValue(newItem.Key, out var oldItem)) {
                    listeners.AddRange(BuildSettingItems(newItem.Key, "added", newItem.Value, SettingChangeFlags.All));
                }
            }

            foreach (var oldItem in oldItems) {
                if (!newItems.TryGetValue(oldItem.Key, out var newItem)) {
                    listeners.AddRange(BuildSettingItems(oldItem.Key, "removed", oldItem.Value, SettingChangeFlags.All));
                } else {
                    var changeType = GetChangeFlags(oldItem.Value, newItem);

                    if (changeType != SettingChangeFlags.None) {
                        listeners.AddRange(BuildSettingItems(oldItem.Key, "changed", newItem, changeType));
                    }
                }
            }

            SettingsAudit.LogChanges(listeners, false);
        }

        /// <summary>
        /// Reports every entry of the current stored settings as "added" with all fields. Unlike
        /// ApplySettingsChanges, it does not check whether the change log is enabled.
        /// </summary>
        public static List<PropertyItem> BuildAddedSettingItems() {
            var listeners = new List<PropertyItem>();

            foreach (var item in Charting.AppContext.Instance.GetSettings().Client.AlertSettings.GetSettings().GetItems()) {
                listeners.AddRange(BuildSettingItems(item.Key, "added", item.Value, SettingChangeFlags.All));
            }

            return listeners;
        }

        private static List<PropertyItem> BuildSettingItems(string key, string action, InstrumentDefaults item, SettingChangeFlags propertyType) {
            var listeners = new List<PropertyItem>();

            var @params = new object[2];
            @params[0] = key.Replace("instrument_type", "");
            @params[1] = action;

            // Entries without an Instrument, or whose instrument the cache cannot find, keep the
            // key-derived name.
            if (item.Instrument != null) {
                var instrument = global::Charting.UserSession.Current.GetInstrumentCache().GetInstrumentByTradableRoute(item.Instrument.TradableId, item.Instrument.RouteId);

                if (instrument != null) {
                    @params[0] = instrument.DisplayName;
                }
            }

            if (propertyType.HasFlag(SettingChangeFlags.SLOffset)) {
                // The property keys match the label keys in Localize, so a logged item names the
                // same setting as the field on screen.
                listeners.Add(new PropertyItem("TypesManagerScreen.NumericLabel.SL default offset, ticks", (double)item.GetSLOffset(), 1, "Types manager") { FormatArgs = @params, IsTracked = true });
            }

            if (propertyType.HasFlag(SettingChangeFlags.TPOffset)) {
                listeners.Add(new PropertyItem("TypesManagerScreen.NumericLabel.TP default offset, ticks", (double)item.GetTPOffset(), 1, "Types manager") { FormatArgs = @params, IsTracked = true });
            }

            if (propertyType.HasFlag(SettingChangeFlags.SLPercent)) {
                listeners.Add(new PropertyItem("TypesManagerScreen.NumericLabel.SL default offset, %", (double)item.GetSLPercent(), 1, "Types manager") { MinValue = 0.01, Increment = 0.01, FormatArgs = @params, IsTracked = true });
            }

            if (propertyType.HasFlag(SettingChangeFlags.TPPercent)) {
                listeners.Add(new PropertyItem("TypesManagerScreen.NumericLabel.TP default offset, %", (double)item.GetTPPercent(), 1, "Types manager") { MinValue = 0.01, Increment = 0.01, FormatArgs = @params, IsTracked = true });
            }

            if (propertyType.HasFlag(SettingChangeFlags.QuantityCoefficient)) {
                listeners.Add(new PropertyItem("TypesManagerScreen.NumericLabel.User quantity coefficient", item.GetQuantityCoefficient(), 0, "Types manager") { FormatArgs = @params, IsTracked = true });
            }

            if (propertyType.HasFlag(SettingChangeFlags.PriceIncrement)) {
                listeners.Add(new PropertyItem("TypesManagerScreen.NumericLabel.Price increment (arrow), ticks", item.GetPriceIncrement(), 0, "Types manager") { FormatArgs = @params, IsTracked = true });
            }

            if (propertyType.HasFlag(SettingChangeFlags.BuyTPTrigger)) {
                listeners.Add(new PropertyItem("property.sltpTriggerNew.BuyTP", item.GetTriggers().BuyTPTriggerNew.ToString(), 3, "Types manager") { FormatArgs = @params, IsTracked = true });
            }

            if (propertyType.HasFlag(SettingChangeFlags.SellTPTrigger)) {
                listeners.Add(new PropertyItem("property.sltpTriggerNew.SellTP", item.GetTriggers().SellTPTriggerNew.ToString(), 3, "Types manager") { FormatArgs = @params, IsTracked = true });
            }

            if (propertyType.HasFlag(SettingChangeFlags.BuySLTrigger)) {
                listeners.Add(new PropertyItem("property.sltpTriggerNew.BuySL", item.GetTriggers().BuySLTriggerNew.ToString(), 3, "Types manager") { FormatArgs = @params, IsTracked = true });
            }

            if (propertyType.HasFlag(SettingChangeFlags.SellSLTrigger)) {
                listeners.Add(new PropertyItem("property.sltpTriggerNew.SellSL", item.GetTriggers().SellSLTriggerNew.ToString(), 3, "Types manager") { FormatArgs = @params, IsTracked = true });
            }

            // Lots are flattened into one string of "index|lot; " pairs: lots 1 and 5 give "0|1;
            // 1|5; ". An empty list gives an empty string.
            if (propertyType.HasFlag(SettingChangeFlags.DefaultLots)) {
                var str = string.Empty;

                // (The index is the lot's place in the entry's list; DefaultLot keeps no index of its own.)
                var defLots = item.GetDefaultLots();
                for (int lotIndex = 0; lotIndex < defLots.Count; lotIndex++) {
                    str += $"{lotIndex}|{defLots[lotIndex].GetLot()}; ";
                }

                listeners.Add(new PropertyItem("TypesManagerScreen.DefaultLotsSetup", str, 3, "Types manager") { FormatArgs = @params, IsTracked = true });
            }

            return listeners;
        }

        /// <summary>
        /// Compares every audited field and ORs in its bit when old and new differ. Unchanged
        /// entries yield None, which ApplySettingsChanges skips.
        /// </summary>
        private static SettingChangeFlags GetChangeFlags(InstrumentDefaults oldItem, InstrumentDefaults newItem) {
            var result = SettingChangeFlags.None;

            if (oldItem.GetSLOffset() != newItem.GetSLOffset()) {
                result |= SettingChangeFlags.SLOffset;
            }

            if (oldItem.GetTPOffset() != newItem.GetTPOffset()) {
                result |= SettingChangeFlags.TPOffset;
            }

            if (oldItem.GetSLPercent() != newItem.GetSLPercent()) {
                result |= SettingChangeFlags.SLPercent;
            }

            if (oldItem.GetTPPercent() != newItem.GetTPPercent()) {
                result |= SettingChangeFlags.TPPercent;
            }

            if (oldItem.GetQuantityCoefficient() != newItem.GetQuantityCoefficient()) {
                result |= SettingChangeFlags.QuantityCoefficient;
            }

            if (oldItem.GetPriceIncrement() != newItem.GetPriceIncrement()) {
                result |= SettingChangeFlags.PriceIncrement;
            }

            // SequenceEqual compares the lots in order with the default equality comparer for
            // DefaultLot. A different count or a different order therefore counts as a change.
            if (!oldItem.GetDefaultLots().SequenceEqual(newItem.GetDefaultLots())) {
                result |= SettingChangeFlags.DefaultLots;
            }

            // The four trigger sides are compared one by one, so changing only one side sets only
            // its own bit.
            if (oldItem.GetTriggers().BuyTPTriggerNew != newItem.GetTriggers().BuyTPTriggerNew) {
                result |= SettingChangeFlags.BuyTPTrigger;
            }

            if (oldItem.GetTriggers().SellTPTriggerNew != newItem.GetTriggers().SellTPTriggerNew) {
                result |= SettingChangeFlags.SellTPTrigger;
            }

            if (oldItem.GetTriggers().BuySLTriggerNew != newItem.GetTriggers().BuySLTriggerNew) {
                result |= SettingChangeFlags.BuySLTrigger;
            }

            if (oldItem.GetTriggers().SellSLTriggerNew != newItem.GetTriggers().SellSLTriggerNew) {
                result |= SettingChangeFlags.SellSLTrigger;
            }

            return result;
        }

        /// <summary>
        /// Sets the OK state as soon as the window appears instead of waiting for the first GUI
        /// tick.
        /// </summary>
        protected override void OnShown(EventArgs e) {
            base.OnShown(e);

            this.UpdateOkButton();
        }

        /// <summary>
        /// Detaches the handlers attached in the constructor. The GuiTick6 detach matters most,
        /// since MainForm.Instance would otherwise keep calling into this form after it closes.
        /// </summary>
        protected override void OnClosed(EventArgs e) {
            if (this.instrumentsLookup != null) {
                this.instrumentsLookup.SelectionChanged -= this.OnSelectionChanged;
                this.instrumentsLookup.ReleaseResources();
            }

            if (this.numSLOffset != null) {
                this.numSLOffset.ValueChanged -= this.OnSLOffsetChanged;
            }

            if (this.numTPOffset != null) {
                this.numTPOffset.ValueChanged -= this.OnTPOffsetChanged;
            }

            if (this.numSLPercent != null) {
                this.numSLPercent.ValueChanged -= this.OnSLPercentChanged;
            }

            if (this.numTPPercent != null) {
                this.numTPPercent.ValueChanged -= this.OnTPPercentChanged;
            }

            if (this.numPriceIncr != null) {
                this.numPriceIncr.ValueChanged -= this.OnPriceIncrementChanged;
            }

            if (this.numUsrQuantityCoef != null) {
                this.numUsrQuantityCoef.ValueChanged -= this.OnQuantityCoefChanged;
            }

            if (this.tableDefaultLots != null) {
                this.tableDefaultLots.AfterEditItem -= this.OnAfterEditItem;
            }

            if (this.btnOk != null) {
                this.btnOk.Click -= this.OnOkClick;
            }

            if (this.btnCancel != null) {
                this.btnCancel.Click -= this.OnCancelClick;
            }

            MainForm.Instance.GuiTick6 -= this.OnGuiTick;

            // The static reference is disposed and cleared, so the next OpenScreen builds a fresh
            // window.
            if (instance != null && !instance.IsDisposed) {
                instance.Dispose();
            }
            instance = null;

            base.OnClosed(e);
        }

        /// <summary>
        /// Rows are cleared even when nothing is selected, so a stale entry's lots never stay on
        /// screen.
        /// </summary>
        private void ShowCurrentDefaults() {
            this.tableDefaultLots.ResetRows();

            if (this.currentDefaults == null) {
                return;
            }

            // For FOREX in point mode, the stored tick offset is shown divided by 10 with one
            // decimal: 25 shows as 2.5. OnSLOffsetChanged and OnTPOffsetChanged multiply by 10
            // again on the way back.
            if (this.currentDefaults.InstrumentType == InstrumentTypeEnum.FOREX && Utils.OffsetMode == OffsetModeView.Point) {
                this.numSLOffset.Minimum = this.numTPOffset.Minimum = 0.1m;
                this.numSLOffset.Increment = this.numTPOffset.Increment = 0.1m;
                this.numSLOffset.DecimalPlaces = this.numTPOffset.DecimalPlaces = 1;
                AdvancedNumeric.SetNumericValue(this.numSLOffset.InnerNumeric, this.currentDefaults.GetSLOffset() / 10);
                AdvancedNumeric.SetNumericValue(this.numTPOffset.InnerNumeric, this.currentDefaults.GetTPOffset() / 10);
            } else {
                // Raising the minimum clamps a shown tenth such as 0.5; the handlers are off so the
                // clamped value is not written into the item before its own offset is shown.
                this.numSLOffset.ValueChanged -= this.OnSLOffsetChanged;
                this.numTPOffset.ValueChanged -= this.OnTPOffsetChanged;
                this.numSLOffset.Minimum = this.numTPOffset.Minimum = 1m;
                this.numSLOffset.ValueChanged += this.OnSLOffsetChanged;
                this.numTPOffset.ValueChanged += this.OnTPOffsetChanged;
                this.numSLOffset.Increment = this.numTPOffset.Increment = 1m;
                this.numSLOffset.DecimalPlaces = this.numTPOffset.DecimalPlaces = 0;
                // Every other type shows whole ticks with a minimum of 1.
                AdvancedNumeric.SetNumericValue(this.numSLOffset.InnerNumeric, this.currentDefaults.GetSLOffset());
                AdvancedNumeric.SetNumericValue(this.numTPOffset.InnerNumeric, this.currentDefaults.GetTPOffset());
            }

            this.numSLPercent.Minimum = this.numTPPercent.Minimum = 0.01m;
            this.numSLPercent.Increment = this.numTPPercent.Increment = 0.01m;
            this.numSLPercent.DecimalPlaces = this.numTPPercent.DecimalPlaces = 2;
            AdvancedNumeric.SetNumericValue(this.numSLPercent.InnerNumeric, this.currentDefaults.GetSLPercent());
            AdvancedNumeric.SetNumericValue(this.numTPPercent.InnerNumeric, this.currentDefaults.GetTPPercent());

            // Both values are read back in their handlers through an int cast, so a fraction typed
            // here is truncated when stored.
            AdvancedNumeric.SetNumericValue(this.numPriceIncr.InnerNumeric, (decimal)this.currentDefaults.GetPriceIncrement());
            AdvancedNumeric.SetNumericValue(this.numUsrQuantityCoef.InnerNumeric, (decimal)this.currentDefaults.GetQuantityCoefficient());

            // One table row per lot, in list order, each set up with its checkbox and lot editor.
            foreach (var lot in this.currentDefaults.GetDefaultLots()) {
                var row = this.tableDefaultLots.GetOrCreateRow(new QuickTableRow(lot));
                this.SetupLotRow(row);
            }

            // Picker numbering: 1 is sell TP, 2 buy TP, 3 sell SL, 4 buy SL. The int values match
            // the ComboItem values from GetTriggerItems (2 and 1).
            this.tradeTriggerPicker1.SelectByValue((int)this.currentDefaults.GetTriggers().SellTPTriggerNew);
            this.tradeTriggerPicker2.SelectByValue((int)this.currentDefaults.GetTriggers().BuyTPTriggerNew);
            this.tradeTriggerPicker3.SelectByValue((int)this.currentDefaults.GetTriggers().SellSLTriggerNew);
            this.tradeTriggerPicker4.SelectByValue((int)this.currentDefaults.GetTriggers().BuySLTriggerNew);
        }

        /// <summary>
        /// Disabling also clears the lot rows. The lookup and the OK/Cancel buttons are not
        /// affected.
        /// </summary>
        private void SetControlsEnabled(bool enabled) {
            if (!enabled) {
                this.tableDefaultLots.ResetRows();
            }

            this.numPriceIncr.Enabled = this.numSLOffset.Enabled = this.numTPOffset.Enabled = this.numSLPercent.Enabled = this.numTPPercent.Enabled = this.numUsrQuantityCoef.Enabled = enabled;

            this.tradeTriggerPicker1.Enabled = this.tradeTriggerPicker2.Enabled = this.tradeTriggerPicker3.Enabled = this.tradeTriggerPicker4.Enabled = enabled;
        }

        private void UpdateVisibility() {
            this.labSLDefOffset.Visible = this.numSLOffset.Visible = this.labTPDefOffset.Visible = this.numTPOffset.Visible = this.IsSltpAllowed;
            // The percent rows need both SL/TP and percent offsets to be allowed. The trigger rows
            // depend only on IsTriggerPriceAllowed.
            this.labSLDefPercent.Visible = this.numSLPercent.Visible = this.labTPDefPercent.Visible = this.numTPPercent.Visible = this.IsSltpAllowed && this.IsPercentOffsetAllowed;
            this.labelSellTPTriggerPrice.Visible = this.tradeTriggerPicker1.Visible = this.labelBuyPTriggerPrice.Visible = this.tradeTriggerPicker2.Visible = this.IsTriggerPriceAllowed;
            this.labelSellSLTriggerPrice.Visible = this.tradeTriggerPicker3.Visible = this.labelBuySLTriggerPrice.Visible = this.tradeTriggerPicker4.Visible = this.IsTriggerPriceAllowed;
        }

        /// <summary>
        /// Stacks the visible rows from y = 12 in 33 px steps, with each input 3 px above its
        /// label. With every permission on: SL 12, TP 45, SL% 78, TP% 111, coefficient 144, price
        /// increment 177, lots label 210. The table then adds 199 + 8, putting the triggers at 417,
        /// 450, 483 and 516. With SL/TP off, the coefficient moves up to 12.
        /// </summary>
        private void ArrangeControls() {
            const int leftSpace = 8;
            const int rightSpace = 238;
            var topSpace = 12;
            const int rowHeight = 33;

            if (this.IsSltpAllowed) {
                this.labSLDefOffset.Location = new Point(leftSpace, topSpace);
                this.numSLOffset.Location = new Point(rightSpace, topSpace - 3);
                topSpace += rowHeight;

                this.labTPDefOffset.Location = new Point(leftSpace, topSpace);
                this.numTPOffset.Location = new Point(rightSpace, topSpace - 3);
                topSpace += rowHeight;

                if (this.IsPercentOffsetAllowed) {
                    this.labSLDefPercent.Location = new Point(leftSpace, topSpace);
                    this.numSLPercent.Location = new Point(rightSpace, topSpace - 3);
                    topSpace += rowHeight;

                    this.labTPDefPercent.Location = new Point(leftSpace, topSpace);
                    this.numTPPercent.Location = new Point(rightSpace, topSpace - 3);
                    topSpace += rowHeight;
                }
            }

            this.labUsrQuantityCoef.Location = new Point(leftSpace, topSpace);
            this.numUsrQuantityCoef.Location = new Point(rightSpace, topSpace - 3);
            topSpace += rowHeight;

            this.labPriceIncr.Location = new Point(leftSpace, topSpace);
            this.numPriceIncr.Location = new Point(rightSpace, topSpace - 3);
            topSpace += rowHeight;

            this.labDefLots.Location = new Point(leftSpace, topSpace);

            this.tableDefaultLots.Location = new Point(rightSpace, topSpace - 3);
            topSpace += this.tableDefaultLots.Height + 8;

            // The triggers are laid out as buy TP, buy SL, sell TP, sell SL, which is not the
            // numeric order of the pickers.
            if (this.IsTriggerPriceAllowed) {
                this.labelBuyPTriggerPrice.Location = new Point(leftSpace, topSpace);
                this.tradeTriggerPicker2.Location = new Point(rightSpace, topSpace - 3);
                topSpace += rowHeight;

                this.labelBuySLTriggerPrice.Location = new Point(leftSpace, topSpace);
                this.tradeTriggerPicker4.Location = new Point(rightSpace, topSpace - 3);
                topSpace += rowHeight;

                this.labelSellTPTriggerPrice.Location = new Point(leftSpace, topSpace);
                this.tradeTriggerPicker1.Location = new Point(rightSpace, topSpace - 3);
                topSpace += rowHeight;

                this.labelSellSLTriggerPrice.Location = new Point(leftSpace, topSpace);
                this.tradeTriggerPicker3.Location = new Point(rightSpace, topSpace - 3);
            }
        }

        /// <summary>
        /// Column 0 gets a checkbox editor and column 1 a decimal editor. The decimal editor starts
        /// at the lot's value, steps by the lot's minimum lot and is capped at 9999999.
        /// </summary>
        private void SetupLotRow(TableRow row) {
            var defLot = (row.Item as QuickTableRow).Item;

            var checkWidget = new CellStyle();
            checkWidget.Kind = 4;
            row.Cells[0, true].Style = checkWidget;

            // (The cell's ReadOnly: cleared after its editor is set, so the table edits it.)
            row.Cells[0, true].IsEnabled = false;

            var decWidget = new CellStyle();
            decWidget.Kind = 1;
            // OriginalValue and Value both start from the stored lot.
            decWidget.OriginalValue = decWidget.Value = Convert.ToDecimal((row.Item as QuickTableRow).Item.GetLot());
            decWidget.Increment = defLot.GetMinLot();
            decWidget.Maximum = 9999999.0m;
            row.Cells[1, true].Style = decWidget;

            row.Cells[1, true].IsEnabled = false;
        }

        /// <summary>
        /// A new array on each call, so each picker owns its items. The texts are translated once
        /// here; Localize does not rebuild them.
        /// </summary>
        private object[] GetTriggerItems() => new object[]
            {
                new Utils.ComboItem(Charting.Localization2.Translate("property.Bid"), 2),
                new Utils.ComboItem(Charting.Localization2.Translate("property.Ask"), 1)
            };

        /// <summary>
        /// Permission is checked again on every GUI tick, so OK disables with the NoPermission
        /// message as soon as editing is no longer allowed.
        /// </summary>
        private void UpdateOkButton() {
            var accessResult = TradeHistory.TradeAccessResult.CreateAllowed();

            if (!SettingsAudit.CanEditTypesSettings()) {
                accessResult = TradeHistory.TradeAccessResult.Create(IsAllowedResponceReason.NoPermission);
            }

            this.btnOk.SetEnabilityByIsAllowed(accessResult.IsAllowed, accessResult.Message);
        }

        private void OnCancelClick(object sender, EventArgs e) {
            this.Close();
        }

        /// <summary>
        /// Logging runs before ApplySettings, while GetSettings still returns the stored values to
        /// compare against the edited SelectedNode.
        /// </summary>
        private void OnOkClick(object sender, EventArgs e) {
            ApplySettingsChanges(Charting.AppContext.Instance.GetSettings().Client.AlertSettings.GetSettings(), this.instrumentsLookup.SelectedNode);
            Charting.AppContext.Instance.GetSettings().Client.AlertSettings.ApplySettings(this.instrumentsLookup.SelectedNode);
            this.Close();
        }

        /// <summary>
        /// Column 0 carries the checkbox state as a bool and column 1 the lot as a double. The
        /// edited lot object is changed in place and its row then redrawn.
        /// </summary>
        private void OnAfterEditItem(object sender, GridItem item, int index, object value, int comboIndex) {
            var rowItem = (QuickTableRow)item;

            switch (index) {
                case 0:
                    rowItem.Item.SetChecked((bool)value);
                    break;
                case 1:
                    rowItem.Item.SetLot((double)value);
                    break;
            }

            this.tableDefaultLots.FindRow(item.ItemId).RefreshColumns(item);
        }

        private void OnQuantityCoefChanged(object sender, EventArgs e) {
            if (this.currentDefaults == null) {
                return;
            }

            // The int cast truncates: 2.7 is stored as 2.
            this.currentDefaults.SetQuantityCoefficient((int)this.numUsrQuantityCoef.Value);
        }

        private void OnPriceIncrementChanged(object sender, EventArgs e) {
            if (this.currentDefaults == null) {
                return;
            }

            this.currentDefaults.SetPriceIncrement((int)this.numPriceIncr.Value);
        }

        private void OnTPOffsetChanged(object sender, EventArgs e) {
            if (this.currentDefaults == null) {
                return;
            }

            // In FOREX point mode a shown 2.5 is stored as 25 ticks; otherwise the shown value is
            // stored as is.
            this.currentDefaults.SetTPOffset(this.currentDefaults.InstrumentType == InstrumentTypeEnum.FOREX && Utils.OffsetMode == OffsetModeView.Point ? this.numTPOffset.Value * 10 : this.numTPOffset.Value);
        }

        private void OnSLOffsetChanged(object sender, EventArgs e) {
            if (this.currentDefaults == null) {
                return;
            }

            this.currentDefaults.SetSLOffset(this.currentDefaults.InstrumentType == InstrumentTypeEnum.FOREX && Utils.OffsetMode == OffsetModeView.Point ? this.numSLOffset.Value * 10 : this.numSLOffset.Value);
        }

        private void OnTPPercentChanged(object sender, EventArgs e) {
            if (this.currentDefaults == null) {
                return;
            }

            this.currentDefaults.SetTPPercent(this.numTPPercent.Value);
        }

        private void OnSLPercentChanged(object sender, EventArgs e) {
            if (this.currentDefaults == null) {
                return;
            }

            this.currentDefaults.SetSLPercent(this.numSLPercent.Value);
        }

        /// <summary>
        /// Editing is disabled when there is no entry or the lookup holds more than one node;
        /// currentDefaults keeps the previous entry on that path. Otherwise the order is: enable,
        /// set the entry, refresh visibility, then load the values.
        /// </summary>
        private void OnSelectionChanged(InstrumentDefaults insDefItem) {
            if (insDefItem == null || this.instrumentsLookup.NodeCount > 1) {
                this.SetControlsEnabled(false);
                return;
            }

            this.SetControlsEnabled(true);
            this.currentDefaults = insDefItem;

            this.UpdateVisibility();

            this.ShowCurrentDefaults();
        }

        /// <summary>
        /// The sender tells which picker changed; each one writes only its own side of the entry's
        /// triggers.
        /// </summary>
        private void OnTriggerChanged(object sender, EventArgs e) {
            if (this.currentDefaults == null) {
                return;
            }

            if (sender == this.tradeTriggerPicker2) {
                this.currentDefaults.GetTriggers().BuyTPTriggerNew = (TriggerPrice)this.tradeTriggerPicker2.SelectedValue;
                return;
            }

            if (sender == this.tradeTriggerPicker1) {
                this.currentDefaults.GetTriggers().SellTPTriggerNew = (TriggerPrice)this.tradeTriggerPicker1.SelectedValue;
                return;
            }

            if (sender == this.tradeTriggerPicker4) {
                this.currentDefaults.GetTriggers().BuySLTriggerNew = (TriggerPrice)this.tradeTriggerPicker4.SelectedValue;
                return;
            }

            if (sender == this.tradeTriggerPicker3) {
                this.currentDefaults.GetTriggers().SellSLTriggerNew = (TriggerPrice)this.tradeTriggerPicker3.SelectedValue;
            }
        }

        private void OnGuiTick() {
            this.UpdateOkButton();
        }

        /// <summary>
        /// The base theme is applied first, then the window and scroll panel backgrounds. Labels,
        /// pickers and buttons get no per-control call here.
        /// </summary>
        public override void ThemeChanged() {
            base.ThemeChanged();

            this.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            this.scrollablePanel.SetBackColor(AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor);

            this.instrumentsLookup.ThemeChanged();
            this.numUsrQuantityCoef.ThemeChanged();
            this.numTPPercent.ThemeChanged();
            this.numTPOffset.ThemeChanged();
            this.numSLOffset.ThemeChanged();
            this.numSLPercent.ThemeChanged();
            this.numPriceIncr.ThemeChanged();
            this.tableDefaultLots.ThemeChanged();
        }

        /// <summary>
        /// The label keys match the property keys used in BuildSettingItems, so the window and the
        /// change log name each setting the same way.
        /// </summary>
        public void Localize() {
            // Form
            this.Text = Charting.Localization2.Translate("TypesManagerScreen.Types Manager");

            // Labels
            this.labDefLots.Text = Charting.Localization2.Translate("TypesManagerScreen.DefaultLotsSetup");
            this.labSLDefOffset.Text = Charting.Localization2.Translate("TypesManagerScreen.NumericLabel.SL default offset, ticks");
            this.labTPDefOffset.Text = Charting.Localization2.Translate("TypesManagerScreen.NumericLabel.TP default offset, ticks");
            this.labSLDefPercent.Text = Charting.Localization2.Translate("TypesManagerScreen.NumericLabel.SL default offset, %");
            this.labTPDefPercent.Text = Charting.Localization2.Translate("TypesManagerScreen.NumericLabel.TP default offset, %");
            this.labUsrQuantityCoef.Text = Charting.Localization2.Translate("TypesManagerScreen.NumericLabel.User quantity coefficient");
            this.labPriceIncr.Text = Charting.Localization2.Translate("TypesManagerScreen.NumericLabel.Price increment (arrow), ticks");

            // Buttons
            this.btnOk.Text = Charting.Localization2.Translate("general.messageBox.ok");
            this.btnCancel.Text = Charting.Localization2.Translate("general.messageBox.cancel");
            this.labelSellTPTriggerPrice.Text = Charting.Localization2.Translate("property.sltpTriggerNew.SellTP");
            this.labelBuyPTriggerPrice.Text = Charting.Localization2.Translate("property.sltpTriggerNew.BuyTP");
            this.labelSellSLTriggerPrice.Text = Charting.Localization2.Translate("property.sltpTriggerNew.SellSL");
            this.labelBuySLTriggerPrice.Text = Charting.Localization2.Translate("property.sltpTriggerNew.BuySL");
        }

        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the controls with starting ranges and positions. The constructor later replaces
        /// the numeric ranges, and ArrangeControls replaces the label and input positions. The
        /// picker SelectionChanged handlers are attached here rather than in the constructor.
        /// </summary>
        private void InitializeComponent() {
            this.components = new Container();

            this.scrollablePanel = new AdvancedControls.AdvancedScrollablePanel();

            this.lookupPanel = new BasicPanel();
            this.bottomPanel = new BasicPanel();

            this.numSLOffset = new AdvancedControls.NumericControl();
            this.numTPOffset = new AdvancedControls.NumericControl();
            this.numSLPercent = new AdvancedControls.NumericControl();
            this.numTPPercent = new AdvancedControls.NumericControl();
            this.numUsrQuantityCoef = new AdvancedControls.NumericControl();
            this.numPriceIncr = new AdvancedControls.NumericControl();

            this.tradeTriggerPicker1 = new RadioButtonSelector(this.GetTriggerItems(), 1);
            this.tradeTriggerPicker2 = new RadioButtonSelector(this.GetTriggerItems(), 2);
            this.tradeTriggerPicker3 = new RadioButtonSelector(this.GetTriggerItems(), 1);
            this.tradeTriggerPicker4 = new RadioButtonSelector(this.GetTriggerItems(), 2);

            this.labSLDefOffset = new AdvancedLabel();
            this.labTPDefOffset = new AdvancedLabel();
            this.labSLDefPercent = new AdvancedLabel();
            this.labTPDefPercent = new AdvancedLabel();
            this.labUsrQuantityCoef = new AdvancedLabel();
            this.labPriceIncr = new AdvancedLabel();
            this.labDefLots = new AdvancedLabel();
            this.labelSellTPTriggerPrice = new AdvancedLabel();
            this.labelBuyPTriggerPrice = new AdvancedLabel();
            this.labelSellSLTriggerPrice = new AdvancedLabel();
            this.labelBuySLTriggerPrice = new AdvancedLabel();

            this.btnCancel = new AdvancedButton();
            this.btnOk = new AdvancedButton();

            this.tableDefaultLots = new QuickTable();

            this.scrollablePanel.SuspendLayout();
            this.SuspendLayout();

            // 
            // scrollablePanel
            // 
            this.scrollablePanel.GetContentControls().Add(this.labPriceIncr);
            this.scrollablePanel.GetContentControls().Add(this.labDefLots);
            this.scrollablePanel.GetContentControls().Add(this.labUsrQuantityCoef);
            this.scrollablePanel.GetContentControls().Add(this.labTPDefOffset);
            this.scrollablePanel.GetContentControls().Add(this.labSLDefOffset);
            this.scrollablePanel.GetContentControls().Add(this.labTPDefPercent);
            this.scrollablePanel.GetContentControls().Add(this.labSLDefPercent);
            this.scrollablePanel.GetContentControls().Add(this.labelSellTPTriggerPrice);
            this.scrollablePanel.GetContentControls().Add(this.labelBuyPTriggerPrice);
            this.scrollablePanel.GetContentControls().Add(this.labelSellSLTriggerPrice);
            this.scrollablePanel.GetContentControls().Add(this.labelBuySLTriggerPrice);
            this.scrollablePanel.GetContentControls().Add(this.numPriceIncr);
            this.scrollablePanel.GetContentControls().Add(this.numUsrQuantityCoef);
            this.scrollablePanel.GetContentControls().Add(this.numTPOffset);
            this.scrollablePanel.GetContentControls().Add(this.numSLOffset);
            this.scrollablePanel.GetContentControls().Add(this.numTPPercent);
            this.scrollablePanel.GetContentControls().Add(this.numSLPercent);
            this.scrollablePanel.GetContentControls().Add(this.tableDefaultLots);
            this.scrollablePanel.GetContentControls().Add(this.tradeTriggerPicker1);
            this.scrollablePanel.GetContentControls().Add(this.tradeTriggerPicker2);
            this.scrollablePanel.GetContentControls().Add(this.tradeTriggerPicker3);
            this.scrollablePanel.GetContentControls().Add(this.tradeTriggerPicker4);
            this.scrollablePanel.Name = "scrollablePanel";
            this.scrollablePanel.Dock = DockStyle.Fill;
            // 
            // lookupPanel
            // 
            this.lookupPanel.Dock = DockStyle.Left;
            this.lookupPanel.Width = 215;
            this.lookupPanel.Name = "lookupPanel";
            // 
            // bottomPanel
            // 
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Controls.Add(this.btnCancel);
            this.bottomPanel.Controls.Add(this.btnOk);
            this.bottomPanel.Dock = DockStyle.Bottom;
            this.bottomPanel.Height = 40;
            // 
            // numSLOffset
            // 
            this.numSLOffset.Increment = 1;
            this.numSLOffset.IsPlusMinusIncrementEnabled = true;
            this.numSLOffset.CtrlIncrement = 1;
            this.numSLOffset.Location = new Point(238, 9);
            this.numSLOffset.Maximum = 100;
            this.numSLOffset.Minimum = 0;
            this.numSLOffset.Name = "numSLOffset";
            this.numSLOffset.InnerNumeric.Name = "numSLOffsetNumeric";
            this.numSLOffset.Size = new Size(200, 25);
            this.numSLOffset.TabIndex = 5;
            // 
            // numTPOffset
            // 
            this.numTPOffset.Increment = 1;
            this.numTPOffset.IsPlusMinusIncrementEnabled = true;
            this.numTPOffset.CtrlIncrement = 1;
            this.numTPOffset.Location = new Point(238, 36);
            this.numTPOffset.Maximum = 100;
            this.numTPOffset.Minimum = 0;
            this.numTPOffset.Name = "numTPOffset";
            this.numTPOffset.InnerNumeric.Name = "numTPOffsetNumeric";
            this.numTPOffset.Size = new Size(200, 25);
            this.numTPOffset.TabIndex = 6;
            // 
            // numSLPercent
            // 
            this.numSLPercent.Increment = 1;
            this.numSLPercent.IsPlusMinusIncrementEnabled = true;
            this.numSLPercent.CtrlIncrement = 1;
            this.numSLPercent.Location = new Point(238, 9);
            this.numSLPercent.Maximum = 100;
            this.numSLPercent.Minimum = 0;
            this.numSLPercent.Name = "numSLPercent";
            this.numSLPercent.InnerNumeric.Name = "numSLPercentNumeric";
            this.numSLPercent.Size = new Size(200, 25);
            this.numSLPercent.TabIndex = 7;
            // 
            // numTPPercent
            // 
            this.numTPPercent.Increment = 1;
            this.numTPPercent.IsPlusMinusIncrementEnabled = true;
            this.numTPPercent.CtrlIncrement = 1;
            this.numTPPercent.Location = new Point(238, 36);
            this.numTPPercent.Maximum = 100;
            this.numTPPercent.Minimum = 0;
            this.numTPPercent.Name = "numTPPercent";
            this.numTPPercent.InnerNumeric.Name = "numTPPercentNumeric";
            this.numTPPercent.Size = new Size(200, 25);
            this.numTPPercent.TabIndex = 8;
            // 
            // numUsrQuantityCoef
            // 
            this.numUsrQuantityCoef.Increment = 1;
            this.numUsrQuantityCoef.IsPlusMinusIncrementEnabled = true;
            this.numUsrQuantityCoef.CtrlIncrement = 1;
            this.numUsrQuantityCoef.Location = new Point(238, 63);
            this.numUsrQuantityCoef.Maximum = 100;
            this.numUsrQuantityCoef.Minimum = 0;
            this.numUsrQuantityCoef.Name = "numUsrQuantityCoef";
            this.numUsrQuantityCoef.InnerNumeric.Name = "numUsrQuantityCoefNumeric";
            this.numUsrQuantityCoef.Size = new Size(200, 25);
            this.numUsrQuantityCoef.TabIndex = 9;
            // 
            // numPriceIncr
            // 
            this.numPriceIncr.Increment = 1;
            this.numPriceIncr.IsPlusMinusIncrementEnabled = true;
            this.numPriceIncr.CtrlIncrement = 1;
            this.numPriceIncr.Location = new Point(238, 90);
            this.numPriceIncr.Maximum = 100;
            this.numPriceIncr.Minimum = 0;
            this.numPriceIncr.Name = "numPriceIncr";
            this.numPriceIncr.InnerNumeric.Name = "numPriceIncrNumeric";
            this.numPriceIncr.Size = new Size(200, 25);
            this.numPriceIncr.TabIndex = 10;
            // 
            // labSLDefOffset
            // 
            this.labSLDefOffset.AutoSize = true;
            this.labSLDefOffset.Location = new Point(8, 12);
            this.labSLDefOffset.Name = "labSLDefOffset";
            this.labSLDefOffset.Size = new Size(82, 14);
            this.labSLDefOffset.TextAlign = ContentAlignment.MiddleLeft;
            this.labSLDefOffset.TextAlignment = StringAlignment.Near;
            this.labSLDefOffset.TextLineAlignment = StringAlignment.Center;
            this.labSLDefOffset.UseCompatibleTextRendering = true;
            // 
            // labTPDefOffset
            // 
            this.labTPDefOffset.AutoSize = true;
            this.labTPDefOffset.Location = new Point(8, 39);
            this.labTPDefOffset.Name = "labTPDefOffset";
            this.labTPDefOffset.Size = new Size(82, 14);
            this.labTPDefOffset.TextAlign = ContentAlignment.MiddleLeft;
            this.labTPDefOffset.TextAlignment = StringAlignment.Near;
            this.labTPDefOffset.TextLineAlignment = StringAlignment.Center;
            this.labTPDefOffset.UseCompatibleTextRendering = true;
            // 
            // labSLDefPercent
            // 
            this.labSLDefPercent.AutoSize = true;
            this.labSLDefPercent.Location = new Point(8, 12);
            this.labSLDefPercent.Name = "labSLDefPercent";
            this.labSLDefPercent.Size = new Size(82, 14);
            this.labSLDefPercent.TextAlign = ContentAlignment.MiddleLeft;
            this.labSLDefPercent.TextAlignment = StringAlignment.Near;
            this.labSLDefPercent.TextLineAlignment = StringAlignment.Center;
            this.labSLDefPercent.UseCompatibleTextRendering = true;
            // 
            // labTPDefPercent
            // 
            this.labTPDefPercent.AutoSize = true;
            this.labTPDefPercent.Location = new Point(8, 39);
            this.labTPDefPercent.Name = "labTPDefPercent";
            this.labTPDefPercent.Size = new Size(82, 14);
            this.labTPDefPercent.TextAlign = ContentAlignment.MiddleLeft;
            this.labTPDefPercent.TextAlignment = StringAlignment.Near;
            this.labTPDefPercent.TextLineAlignment = StringAlignment.Center;
            this.labTPDefPercent.UseCompatibleTextRendering = true;
            // 
            // labUsrQuantityCoef
            // 
            this.labUsrQuantityCoef.AutoSize = true;
            this.labUsrQuantityCoef.Location = new Point(8, 66);
            this.labUsrQuantityCoef.Name = "labUsrQuantityCoef";
            this.labUsrQuantityCoef.Size = new Size(82, 14);
            this.labUsrQuantityCoef.TabIndex = 13;
            this.labUsrQuantityCoef.TextAlign = ContentAlignment.MiddleLeft;
            this.labUsrQuantityCoef.TextAlignment = StringAlignment.Near;
            this.labUsrQuantityCoef.TextLineAlignment = StringAlignment.Center;
            this.labUsrQuantityCoef.UseCompatibleTextRendering = true;
            // 
            // labPriceIncr
            // 
            this.labPriceIncr.AutoSize = true;
            this.labPriceIncr.Location = new Point(8, 93);
            this.labPriceIncr.Name = "labPriceIncr";
            this.labPriceIncr.Size = new Size(82, 14);
            this.labPriceIncr.TabIndex = 14;
            this.labPriceIncr.TextAlign = ContentAlignment.MiddleLeft;
            this.labPriceIncr.TextAlignment = StringAlignment.Near;
            this.labPriceIncr.TextLineAlignment = StringAlignment.Center;
            this.labPriceIncr.UseCompatibleTextRendering = true;
            // 
            // labDefLots
            // 
            this.labDefLots.AutoSize = true;
            this.labDefLots.Location = new Point(8, 120);
            this.labDefLots.Name = "labDefLots";
            this.labDefLots.Size = new Size(82, 14);
            this.labDefLots.TextAlign = ContentAlignment.MiddleLeft;
            this.labDefLots.TextAlignment = StringAlignment.Near;
            this.labDefLots.TextLineAlignment = StringAlignment.Center;
            this.labDefLots.UseCompatibleTextRendering = true;
            // 
            // labelSellTPTriggerPrice
            // 
            this.labelSellTPTriggerPrice.AutoSize = true;
            this.labelSellTPTriggerPrice.Location = new Point(8, 147);
            this.labelSellTPTriggerPrice.Name = "labelSellTPTriggerPrice";
            this.labelSellTPTriggerPrice.Size = new Size(82, 14);
            this.labelSellTPTriggerPrice.TextAlign = ContentAlignment.MiddleLeft;
            this.labelSellTPTriggerPrice.TextAlignment = StringAlignment.Near;
            this.labelSellTPTriggerPrice.TextLineAlignment = StringAlignment.Center;
            this.labelSellTPTriggerPrice.UseCompatibleTextRendering = true;
            // 
            // labelBuyPTriggerPrice
            // 
            this.labelBuyPTriggerPrice.AutoSize = true;
            this.labelBuyPTriggerPrice.Location = new Point(8, 174);
            this.labelBuyPTriggerPrice.Name = "labelBuyPTriggerPrice";
            this.labelBuyPTriggerPrice.Size = new Size(82, 14);
            this.labelBuyPTriggerPrice.TextAlign = ContentAlignment.MiddleLeft;
            this.labelBuyPTriggerPrice.TextAlignment = StringAlignment.Near;
            this.labelBuyPTriggerPrice.TextLineAlignment = StringAlignment.Center;
            this.labelBuyPTriggerPrice.UseCompatibleTextRendering = true;
            // 
            // labelSellSLTriggerPrice
            // 
            this.labelSellSLTriggerPrice.AutoSize = true;
            this.labelSellSLTriggerPrice.Location = new Point(8, 201);
            this.labelSellSLTriggerPrice.Name = "labelSellSLTriggerPrice";
            this.labelSellSLTriggerPrice.Size = new Size(82, 14);
            this.labelSellSLTriggerPrice.TextAlign = ContentAlignment.MiddleLeft;
            this.labelSellSLTriggerPrice.TextAlignment = StringAlignment.Near;
            this.labelSellSLTriggerPrice.TextLineAlignment = StringAlignment.Center;
            this.labelSellSLTriggerPrice.UseCompatibleTextRendering = true;
            // 
            // labelBuySLTriggerPrice
            // 
            this.labelBuySLTriggerPrice.AutoSize = true;
            this.labelBuySLTriggerPrice.Location = new Point(8, 228);
            this.labelBuySLTriggerPrice.Name = "labelBuySLTriggerPrice";
            this.labelBuySLTriggerPrice.Size = new Size(82, 14);
            this.labelBuySLTriggerPrice.TextAlign = ContentAlignment.MiddleLeft;
            this.labelBuySLTriggerPrice.TextAlignment = StringAlignment.Near;
            this.labelBuySLTriggerPrice.TextLineAlignment = StringAlignment.Center;
            this.labelBuySLTriggerPrice.UseCompatibleTextRendering = true;
            // 
            // btnCancel
            // 
            this.btnCancel.AccessibleRole = AccessibleRole.PushButton;
            this.btnCancel.Location = new Point(553, 8);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new Size(100, 25);
            this.btnCancel.TabIndex = 16;
            this.btnCancel.Style = AdvancedButtonStyle.Standard;
            // 
            // btnOk
            // 
            this.btnOk.AccessibleRole = AccessibleRole.PushButton;
            this.btnOk.Location = new Point(448, 8);
            this.btnOk.Name = "btnOk";
            this.btnOk.Size = new Size(100, 25);
            this.btnOk.TabIndex = 17;
            this.btnOk.Style = AdvancedButtonStyle.Blue;
            // 
            // tableDefaultLots
            // 
            this.tableDefaultLots.AllowDrop = true;
            this.tableDefaultLots.RowHeight = 18;
            this.tableDefaultLots.ShowGridLines = false;
            this.tableDefaultLots.SortColumnIndex2 = -1;
            this.tableDefaultLots.Location = new Point(453, 121);
            this.tableDefaultLots.Name = "qtableDefLots";
            this.tableDefaultLots.MaxRowCount = 0;
            this.tableDefaultLots.IsSelectable = true;
            this.tableDefaultLots.AllowReorder = false;
            this.tableDefaultLots.Size = new Size(200, 199);
            this.tableDefaultLots.SortColumnIndex = -1;
            this.tableDefaultLots.IsLiveUpdating = false;
            this.tableDefaultLots.TabIndex = 0;
            // 
            // tradeTriggerPicker1
            // 
            this.tradeTriggerPicker1.Name = "sellTPTriggerSelector";
            this.tradeTriggerPicker1.Dock = DockStyle.None;
            this.tradeTriggerPicker1.Location = new Point(453, 348);
            this.tradeTriggerPicker1.Size = new Size(200, 25);
            this.tradeTriggerPicker1.SelectionChanged += this.OnTriggerChanged;
            // 
            // tradeTriggerPicker2
            // 
            this.tradeTriggerPicker2.Name = "buyTPTriggerSelector";
            this.tradeTriggerPicker2.Dock = DockStyle.None;
            this.tradeTriggerPicker2.Location = new Point(453, 375);
            this.tradeTriggerPicker2.Size = new Size(200, 25);
            this.tradeTriggerPicker2.SelectionChanged += this.OnTriggerChanged;
            // 
            // tradeTriggerPicker3
            // 
            this.tradeTriggerPicker3.Name = "sellSLTriggerSelector";
            this.tradeTriggerPicker3.Dock = DockStyle.None;
            this.tradeTriggerPicker3.Location = new Point(453, 402);
            this.tradeTriggerPicker3.Size = new Size(200, 25);
            this.tradeTriggerPicker3.SelectionChanged += this.OnTriggerChanged;
            // 
            // tradeTriggerPicker4
            // 
            this.tradeTriggerPicker4.Name = "buySLTriggerSelector";
            this.tradeTriggerPicker4.Dock = DockStyle.None;
            this.tradeTriggerPicker4.Location = new Point(453, 429);
            this.tradeTriggerPicker4.Size = new Size(200, 25);
            this.tradeTriggerPicker4.SelectionChanged += this.OnTriggerChanged;
            // 
            // TypesManagerScreen
            // 
            this.ClientSize = new Size(665, 473);
            this.Controls.Add(this.scrollablePanel);
            this.Controls.Add(this.lookupPanel);
            this.Controls.Add(this.bottomPanel);
            this.Name = "TypesManagerScreen";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.scrollablePanel.ResumeLayout(true);
            this.ResumeLayout(true);
        }

        private Container components;
        private AdvancedControls.AdvancedScrollablePanel scrollablePanel;
        private BasicPanel lookupPanel;
        private BasicPanel bottomPanel;
        private AdvancedLabel labSLDefOffset;
        private AdvancedLabel labTPDefOffset;
        private AdvancedLabel labSLDefPercent;
        private AdvancedLabel labTPDefPercent;
        private AdvancedLabel labUsrQuantityCoef;
        private AdvancedLabel labPriceIncr;
        private AdvancedLabel labDefLots;
        private AdvancedLabel labelSellTPTriggerPrice;
        private AdvancedLabel labelBuyPTriggerPrice;
        private AdvancedLabel labelSellSLTriggerPrice;
        private AdvancedLabel labelBuySLTriggerPrice;
        private AdvancedButton btnOk;
        private AdvancedButton btnCancel;
        /// <summary>
        /// Created and placed by the constructor, not by InitializeComponent.
        /// </summary>
        private InstrumentsDefaultsLookup instrumentsLookup;
        private QuickTable tableDefaultLots;
        private AdvancedControls.NumericControl numSLOffset;
        private AdvancedControls.NumericControl numTPOffset;
        private AdvancedControls.NumericControl numSLPercent;
        private AdvancedControls.NumericControl numTPPercent;
        private AdvancedControls.NumericControl numUsrQuantityCoef;
        private AdvancedControls.NumericControl numPriceIncr;
        /// <summary>
        /// 1 is sell TP, 2 buy TP, 3 sell SL, 4 buy SL, matching the names given in
        /// InitializeComponent.
        /// </summary>
        private RadioButtonSelector tradeTriggerPicker1;
        private RadioButtonSelector tradeTriggerPicker2;
        private RadioButtonSelector tradeTriggerPicker3;
        private RadioButtonSelector tradeTriggerPicker4;
    }
}
