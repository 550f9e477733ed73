/*
 * Edits the stop-loss, stop-loss limit and take-profit of one order, either as absolute prices or,
 * in offset and trailing modes, as distances from the order price. The host sets Instrument,
 * Account, Direction, OrderType, BasePrice, OffsetPrice and ExtraLevels, and most setters rerun
 * the Update* methods. These turn the inputs' values (slValue, slLimitValue, tpValue) into
 * slPrice, slLimitPrice and tpPrice and recompute the allowed ranges. UpdateAndNotify sets
 * quoteChanged and raises valuesChanged, so the next OnQuoteRefresh redraws breakeven and risk
 * labels once. LoadParams and ApplyControlsParams fill the inputs, SaveToHashtable stores them,
 * and CalculateResult, CreateValueHolder, BuildSltpString and GetSummaryText read them for
 * placement and display. UpdateControls stacks the rows and sets the panel height.
 */
using System;
using System.Drawing;
using System.Collections;
using System.Windows.Forms;
using System.Collections.Generic;
using System.ComponentModel;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using AccountLookup;
using AppSettings;
using Calendar;
using Localization;
using NewOrderAdapter;
using OrderEntry2;
using OrderTracking;
using Panels;

namespace OrderEntry {
    public partial class SltpPanel : UserControl, ILocalizable, IPropertyHolder, IThemeable {
        /// <summary>
        /// A new instrument reconfigures decimal places, increments and minimums, then recomputes
        /// all three derived prices. Assigning the same instance returns early, so settings are not
        /// reapplied. With InterfaceUpdateKind.All, UpdateNumericSettings can also reset new orders
        /// of type 10076 or 10034 to the minimum step.
        /// </summary>
        public Instrument2 Instrument {
            get {
                return this.instrument;
            }
            set {
                if (this.instrument == value) {
                    return;
                }
                this.instrument = value;
                this.UpdateNumericSettings(InterfaceUpdateKind.All);
                this.UpdateSlPrice();
                this.UpdateSlLimitPrice();
                this.UpdateTpPrice();
            }
        }

        /// <summary>
        /// There is no equality check, so every assignment, even of the same account, goes through
        /// UpdateAndNotify and raises valuesChanged.
        /// </summary>
        public Account Account {
            get {
                return this.account;
            }
            set {
                this.account = value;
                this.UpdateAndNotify();
            }
        }

        /// <summary>
        /// Only the allowed ranges are recomputed here. slPrice, slLimitPrice and tpPrice, whose
        /// sign depends on side, keep their values until another update path runs.
        /// </summary>
        public int Direction {
            get {
                return this.side;
            }
            set {
                if (this.side == value) {
                    return;
                }
                this.side = value;
                this.UpdateLimits();
            }
        }

        /// <summary>
        /// The order type feeds IsOffsetMode (types 10076 and 10034 force it), so risk labels and
        /// label wording are refreshed whenever it changes.
        /// </summary>
        public int OrderType {
            get {
                return this.orderType;
            }
            set {
                if (this.orderType == value) {
                    return;
                }
                this.orderType = value;
                this.UpdateRiskLabels();
                this.Localize();
            }
        }

        /// <summary>
        /// Offsets in offset and trailing modes are measured from this price, so the ranges and all
        /// three derived prices are rebuilt after a real change.
        /// </summary>
        public decimal BasePrice {
            get {
                return this.basePrice;
            }
            set {
                if (this.basePrice == value) {
                    return;
                }
                this.basePrice = value;
                this.UpdateLimits();
                this.UpdateSlPrice();
                this.UpdateSlLimitPrice();
                this.UpdateTpPrice();
            }
        }

        /// <summary>
        /// Passed on as the stop price in every tick-offset and order-price calculation, so it
        /// triggers the same rebuild as BasePrice.
        /// </summary>
        public decimal OffsetPrice {
            get {
                return this.offsetPrice;
            }
            set {
                if (this.offsetPrice == value) {
                    return;
                }
                this.offsetPrice = value;
                this.UpdateLimits();
                this.UpdateSlPrice();
                this.UpdateSlLimitPrice();
                this.UpdateTpPrice();
            }
        }

        /// <summary>
        /// The product type only affects the risk calculation, so only the labels are redrawn.
        /// </summary>
        public ProductType ProductType {
            get {
                return this.productType;
            }
            set {
                if (this.productType == value) {
                    return;
                }
                this.productType = value;
                this.UpdateRiskLabels();
            }
        }

        /// <summary>
        /// An existing order is never shown in offset mode. Otherwise any one of the force flag,
        /// the global setting, or order type 10076 or 10034 switches SL and TP to offset entry.
        /// </summary>
        public bool IsOffsetMode {
            get {
                return !this.isExistingOrder && (this.forceOffsetMode || Utils.IsOffsetModeEnabled() || this.OrderType == 10076 || this.OrderType == 10034);
            }
        }

        /// <summary>
        /// Persisted through Properties and callBack, and passed to the risk calculation, so
        /// toggling it only redraws the risk labels.
        /// </summary>
        public bool ViewRelativeSlTp {
            get {
                return this.viewRelativeSlTp;
            }
            set {
                if (this.viewRelativeSlTp == value) {
                    return;
                }
                this.viewRelativeSlTp = value;
                this.UpdateRiskLabels();
            }
        }

        /// <summary>
        /// Reads the validity state of the inner SL numeric. UpdateSlBorder uses it to choose the
        /// error border.
        /// </summary>
        public bool IsSlValueValid {
            get {
                return this.slNumeric.GetNumeric().CorrectValue;
            }
        }

        /// <summary>
        /// Backed by the activation button's Checked state. The constructor routes its
        /// CheckedChanged event to OnSlEnabledChanged, which does the recalculation.
        /// </summary>
        public bool SlEnabled {
            get {
                return this.slEnabilityControl.ActivationButton.Checked;
            }
            set {
                this.slEnabilityControl.ActivationButton.Checked = value;
            }
        }

        public bool IsTpValueValid {
            get {
                return this.tpNumeric.CorrectValue;
            }
        }

        public bool TpEnabled {
            get {
                return this.tpEnabilityControl.ActivationButton.Checked;
            }
            set {
                this.tpEnabilityControl.ActivationButton.Checked = value;
            }
        }

        /// <summary>
        /// The trailing toggle lives on the SL input. Its CheckedChanged event goes to
        /// OnTrailingStopCheckedChanged, which converts the SL value between price and distance.
        /// </summary>
        public bool TrailingStopEnabled {
            get {
                return this.slNumeric.GetTrailingButton().Checked;
            }
            set {
                this.slNumeric.GetTrailingButton().Checked = value;
            }
        }

        /// <summary>
        /// Maps to the trailing button's Enabled flag. CalculateResult reports a trailing stop only
        /// when this and TrailingStopEnabled are both true.
        /// </summary>
        public bool TrailingStopAllowed {
            get {
                return this.slNumeric.GetTrailingButton().Enabled;
            }
            set {
                this.slNumeric.GetTrailingButton().Enabled = value;
            }
        }

        /// <summary>
        /// Read only by UpdateControls, which decides from it whether the breakeven row is laid out
        /// and shown.
        /// </summary>
        public bool AllowBreakeven {
            get {
                return this.allowBreakeven;
            }
            set {
                this.allowBreakeven = value;
            }
        }

        /// <summary>
        /// The setter formats the value through the instrument, so Instrument must be assigned
        /// before a breakeven price is set.
        /// </summary>
        public double BreakevenPrice {
            get {
                return this.breakevenPrice;
            }
            set {
                this.breakevenPrice = value;
                this.breakevenCurrentPrice.Text = this.instrument.formatPrice(value, true);
            }
        }

        public bool IsBreakevenChecked {
            get {
                return this.breakevenButton.Checked;
            }
        }

        /// <summary>
        /// Extra price levels reach order-price and tick-offset calculations. Like BasePrice, the
        /// setter rebuilds ranges and derived prices, but without an equality check.
        /// </summary>
        public ArrayList ExtraLevels {
            get {
                return this.extraLevels;
            }
            set {
                this.extraLevels = value;
                this.UpdateLimits();
                this.UpdateSlPrice();
                this.UpdateSlLimitPrice();
                this.UpdateTpPrice();
            }
        }

        /// <summary>
        /// Decides whether the SL limit row is shown and limit values are computed. A trailing stop
        /// hides it. Without a source order, the global AllowStopLossLimit decides. With a source
        /// order, an existing SL limit shows it. A stop-loss order of type 10034, or one with a
        /// limit price in Trailing offset mode, defers to the global flag. Any other limit price,
        /// or a separate stop-loss order, hides it. Otherwise the global flag decides.
        /// </summary>
        private bool IsSlLimitVisible {
            get {
                if (this.TrailingStopEnabled) {
                    return false;
                }
                if (this.sourceOrder != null) {
                    Order stopLossOrder = this.sourceOrder.GetStopLossOrder() ?? this.sourceOrder;
                    if (this.sourceOrder.HasStopLossLimit) {
                        return true;
                    }
                    if (!this.TrailingStopEnabled && (stopLossOrder.GetOrderType() == 10034 || (!double.IsNaN(stopLossOrder.GetStopLimitPrice()) && stopLossOrder.GetOffsetMode() == IOrderEntryView.OffsetMode.Trailing))) {
                        return Utils.AllowStopLossLimit;
                    }
                    if (!double.IsNaN(stopLossOrder.GetStopLimitPrice()) || this.sourceOrder.GetStopLossOrder() != null) {
                        return false;
                    }
                    return Utils.AllowStopLossLimit;
                }
                return Utils.AllowStopLossLimit;
            }
        }

        /// <summary>
        /// Loads the theme bitmaps and pens into static fields once per type. It also registers
        /// InitializeResources as a theme-change handler, so the statics follow the active theme,
        /// and instances pick them up in ThemeChanged.
        /// </summary>
        static SltpPanel() {
            InitializeResources();
            AppContext2.ThemeManager.Current2().AddThemeChangedHandler(new AppContext2.ThemeChangedHandler(InitializeResources), true);
        }

        /// <summary>
        /// Write-only. The same flag is pushed to both activation panels, so SL and TP always share
        /// it.
        /// </summary>
        public bool IsPuoEnabled {
            set {
                this.slEnabilityControl.puo = value;
                this.tpEnabilityControl.puo = value;
            }
        }

        /// <summary>
        /// Delegates to the SL input. OnTrailingStopCheckedChanged reads it to decide whether an
        /// existing order's stop-loss order supplies the restored prices.
        /// </summary>
        public bool IsTrailingStopOffset {
            get {
                return this.slNumeric.GetIsTrailingOffset();
            }
            set {
                this.slNumeric.SetIsTrailingOffset(value);
            }
        }

        /// <summary>
        /// Flags are set before InitializeComponent, and the child controls exist only after it.
        /// Each SL and TP input is placed into its activation panel before its handlers are wired.
        /// ThemeChanged runs last, once every control it styles exists.
        /// </summary>
        public SltpPanel() {
            this.showRisk = true;
            this.trailingStopVisible = true;
            InitializeComponent();
            // Both ranges start at zero until UpdateNumericSettings or UpdateLimits computes them
            // from an instrument.
            this.slMaximum = (this.tpMaximum = decimal.Zero);
            this.slMinimum = (this.tpMinimum = 0m);
            this.viewRelativeSlTp = true;
            // The SL input becomes the content of its activation panel, which is how it is shown
            // and enabled. InitializeComponent adds the panel, not the input, to Controls.
            this.slEnabilityControl.Content = this.slNumeric;
            this.slEnabilityControl.ContentWidth = 0;
            this.slEnabilityControl.ActivationButton.CheckedChanged += this.OnSlEnabledChanged;
            // 9999999999 is the same ceiling used by ConfigureNumeric and UpdateLimits, so all
            // three inputs share one upper bound.
            this.slNumeric.SetMaximum(9999999999L);
            this.slNumeric.AddGotFocus(this.OnSlGotFocus);
            this.slNumeric.AddLostFocus(this.OnSlLostFocus);
            this.slNumeric.GetTrailingButton().AutoCheckOnClick = true;
            this.slNumeric.GetTrailingButton().ImageAlign = ContentAlignment.MiddleCenter;
            this.slNumeric.GetTrailingButton().CheckedChanged += this.OnTrailingStopCheckedChanged;
            this.slNumeric.GetNumeric().TradingNumeric = true;
            this.slNumeric.GetNumeric().LocationStyle = AdvancedButtonGroupLocation.Middle;
            this.slNumeric.GetNumeric().ValueChanged += this.OnSlValueChanged;
            this.slNumeric.GetNumeric().CorrectValueStateChanged += this.OnSlCorrectValueChanged;
            this.slLimitNumeric.SetMaximum(9999999999L);
            this.slLimitNumeric.SetTradingNumeric(true);
            NumericInput h = this.slLimitNumeric;
            // The limit input exposes its ValueChanged delegate through a getter and setter.
            // Delegate.Combine appends OnSlLimitValueChanged instead of replacing a handler
            // already there.
            h.SetValueChangedHandler((EventHandler)Delegate.Combine(h.GetValueChangedHandler(), new EventHandler(this.OnSlLimitValueChanged)));
            // TP is hosted through tpNumericInput, a wrapper created around tpNumeric in
            // InitializeComponent, while events are attached to tpNumeric itself.
            this.tpEnabilityControl.Content = this.tpNumericInput;
            this.tpEnabilityControl.ContentWidth = 0;
            this.tpEnabilityControl.ActivationButton.CheckedChanged += this.OnTpEnabledChanged;
            this.tpNumeric.Maximum = 9999999999L;
            this.tpNumeric.TradingNumeric = true;
            this.tpNumeric.LocationStyle = AdvancedButtonGroupLocation.Right;
            this.tpNumeric.ValueChanged += this.OnTpValueChanged;
            this.tpNumeric.GotFocus += this.OnTpGotFocus;
            this.tpNumeric.LostFocus += this.OnTpLostFocus;
            this.tpNumeric.CorrectValueStateChanged += this.OnTpCorrectValueChanged;
            this.breakevenButton.Click += this.OnBreakevenClick;
            this.breakevenButton.CheckedChanged += this.OnBreakevenCheckedChanged;
            // Applies the current palette colours and the static bitmaps to the new instance.
            this.ThemeChanged();
        }

        /// <summary>
        /// Re-enters on the UI thread through BeginInvoke when raised from another thread. While
        /// breakeven is checked, the SL input is disabled because UpdateBreakeven writes its value.
        /// Checking breakeven also clears the trailing stop, and OnTrailingStopCheckedChanged
        /// clears breakeven when trailing is turned on, so the two never stay on together.
        /// </summary>
        private void OnBreakevenCheckedChanged(object sender, EventArgs e) {
            if (this.InvokeRequired) {
                this.BeginInvoke(new Action<object, EventArgs>(this.OnBreakevenCheckedChanged), new object[]
                {
                    sender,
                    e
                });
                return;
            }
            this.slNumeric.GetNumeric().Enabled = !this.breakevenButton.Checked;
            if (this.TrailingStopEnabled && this.breakevenButton.Checked) {
                this.TrailingStopEnabled = false;
            }
        }

        /// <summary>
        /// Offset mode treats breakeven as a toggle: the click flips Checked, and UpdateBreakeven
        /// then writes the offset on this and later quotes. Price mode treats it as a one-shot copy
        /// into both SL and SL limit: the breakeven price itself, or with trailing on, the distance
        /// from the last quote.
        /// </summary>
        private void OnBreakevenClick(object sender, EventArgs e) {
            if (this.IsOffsetMode) {
                this.breakevenButton.Checked = !this.breakevenButton.Checked;
                if (this.instrument != null) {
                    this.UpdateBreakeven(null);
                    return;
                }
            } else {
                decimal value;
                if (!this.TrailingStopEnabled) {
                    value = (decimal)this.BreakevenPrice;
                } else {
                    value = this.CalculateBreakevenOffset(this.Instrument.LastQuote, this.instrument);
                }
                AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), value);
                AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, value);
            }
        }

        /// <summary>
        /// Accepts three shapes of table and ignores a null one. A chart table with tradeViaOe
        /// holds the keys SaveToHashtable writes in that branch. Other chart tables hold absolute
        /// decimal prices. Non-chart tables hold double offsets, where NaN or a missing key
        /// disables that side.
        /// </summary>
        public void LoadParams(Hashtable hash, decimal curPrice) {
            if (hash == null) {
                return;
            }
            if (hash.ContainsKey("fromChart")) {
                if (hash.ContainsKey("tradeViaOe")) {
                    // Values are written straight into the inputs with no conversion, and the
                    // enabled flags are restored from the table. A trailingStop key only ever
                    // switches trailing on here.
                    AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), (decimal)hash["slPrice"]);
                    AdvancedNumeric.SetNumericValue(this.tpNumeric, (decimal)hash["tpPrice"]);
                    this.SlEnabled = (bool)hash["slPrice_enabled"];
                    this.TpEnabled = (bool)hash["tpPrice_enabled"];
                    if (hash.ContainsKey("trailingStop")) {
                        this.TrailingStopEnabled = true;
                        return;
                    }
                    return;
                } else {
                    if (hash.ContainsKey("slPrice") && hash["slPrice"] is decimal) {
                        decimal d = (decimal)hash["slPrice"];
                        decimal? num = null;
                        if (hash.ContainsKey("slLimitPrice")) {
                            object obj = hash["slLimitPrice"];
                            if (obj is decimal) {
                                decimal value = (decimal)obj;
                                num = new decimal?(value);
                            }
                        }
                        // Snapshots of the derived prices are taken before the inputs change, so
                        // the comparison below can tell whether a ValueChanged round already
                        // refreshed them.
                        decimal num2 = this.slPrice;
                        decimal num3 = this.slLimitPrice;
                        this.SlEnabled = true;
                        if (this.TrailingStopEnabled) {
                            // Trailing and offset modes need a distance, not a price. With
                            // curPrice 1.2050 and slPrice 1.2000, both inputs get 0.0050; the
                            // limit uses its own distance only when slLimitPrice was supplied.
                            decimal num4 = Math.Abs(curPrice - d);
                            AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), num4);
                            AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, (num != null) ? Math.Abs(curPrice - num.Value) : num4);
                        } else {
                            if (this.IsOffsetMode) {
                                decimal num4 = Math.Abs(curPrice - d);
                                AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), num4);
                                AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, (num != null) ? Math.Abs(curPrice - num.Value) : num4);
                            } else {
                                AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), d);
                                AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, (num != null) ? num.Value : d);
                            }
                        }
                        // If writing the inputs left the derived price unchanged, for example
                        // because the value was already there and no change event ran, the update
                        // is forced so listeners are still notified.
                        if (num2 == this.slPrice) {
                            this.UpdateSlPrice();
                        }
                        if (num3 == this.slLimitPrice) {
                            this.UpdateSlLimitPrice();
                        }
                    }
                    if (hash.ContainsKey("tpPrice") && hash["tpPrice"] is decimal) {
                        decimal d2 = (decimal)hash["tpPrice"];
                        decimal num5 = this.tpPrice;
                        this.TpEnabled = true;
                        // In offset mode TP becomes an absolute distance from curPrice, the same
                        // as SL above; in price mode the chart price is used directly.
                        if (this.IsOffsetMode) {
                            AdvancedNumeric.SetNumericValue(this.tpNumeric, Math.Abs(d2 - curPrice));
                        } else {
                            AdvancedNumeric.SetNumericValue(this.tpNumeric, d2);
                        }
                        if (num5 == this.tpPrice) {
                            this.UpdateTpPrice();
                        }
                    }
                    return;
                }
            } else {
                // flag records whether a usable SL offset was found; it stays false for a missing
                // key, a non-double value or NaN, and SL is then disabled below.
                bool flag = false;
                if (hash.ContainsKey("slPrice") && hash["slPrice"] is double) {
                    double num6 = (double)hash["slPrice"];
                    flag = !double.IsNaN(num6);
                    if (flag) {
                        double num7 = hash.ContainsKey("slLimitPrice") && hash["slLimitPrice"] is double ? ((double)hash["slLimitPrice"]) : double.NaN;
                        if (this.IsOffsetMode || this.TrailingStopEnabled) {
                            // Order type 10076 takes the offsets as given, scaled only for points
                            // view. Other types convert them through CalculateTickOffset against
                            // curPrice, and a negative limit offset keeps its negative sign after
                            // conversion.
                            if (this.OrderType == 10076) {
                                double num8 = double.IsNaN(num7) ? num6 : num7;
                                SltpPanel.SetScaledNumericValue(this.slNumeric.GetNumeric(), (decimal)num6, true, this.instrument?.PointSize);
                                SltpPanel.SetScaledNumericValue(this.slLimitNumeric.Numeric, (decimal)num8, true, this.instrument?.PointSize);
                            } else {
                                num6 = (double)NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, (double)curPrice, (decimal)num6, false);
                                double num9 = num6;
                                if (!double.IsNaN(num7)) {
                                    num9 = (double)NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, (double)curPrice, (decimal)num7, false);
                                    if (num7 < 0.0) {
                                        num9 = -num9;
                                    }
                                }
                                SltpPanel.SetScaledNumericValue(this.slNumeric.GetNumeric(), (decimal)num6, this.IsOffsetMode || this.TrailingStopEnabled, this.instrument?.PointSize);
                                SltpPanel.SetScaledNumericValue(this.slLimitNumeric.Numeric, (decimal)num9, this.IsOffsetMode || this.TrailingStopEnabled, this.instrument?.PointSize);
                            }
                        } else {
                            // Price mode turns the offset into an absolute price: side 10000
                            // places SL below curPrice, the other side above. With curPrice 100
                            // and offset 2, side 10000 gives 98 and the other side 102. A missing
                            // limit reuses the SL offset.
                            decimal d3 = (decimal)((double)hash["slPrice"]);
                            decimal d4 = double.IsNaN(num7) ? d3 : ((decimal)num7);
                            decimal value2 = (this.side == 10000) ? (curPrice - d3) : (curPrice + d3);
                            decimal value3 = (this.side == 10000) ? (curPrice - d4) : (curPrice + d4);
                            AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), value2);
                            AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, value3);
                        }
                        this.SlEnabled = true;
                    }
                }
                if (!flag) {
                    this.SlEnabled = false;
                }
                // TP follows the same pattern with the opposite direction: side 10000 adds the
                // offset. Only a usable value returns early with TP enabled; every other path
                // falls through to disable it.
                if (hash.ContainsKey("tpPrice") && hash["tpPrice"] is double) {
                    double num10 = (double)hash["tpPrice"];
                    if (!double.IsNaN(num10)) {
                        if (this.IsOffsetMode) {
                            if (this.OrderType == 10076) {
                                SltpPanel.SetScaledNumericValue(this.tpNumeric, (decimal)num10, true, this.instrument?.PointSize);
                            } else {
                                SltpPanel.SetScaledNumericValue(this.tpNumeric, NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, (double)curPrice, (decimal)num10, false), this.IsOffsetMode, this.instrument?.PointSize);
                            }
                        } else {
                            decimal num11 = (decimal)num10;
                            AdvancedNumeric.SetNumericValue(this.tpNumeric, (this.side == 10000) ? (curPrice + num11) : (curPrice - num11));
                        }
                        this.TpEnabled = true;
                        return;
                    }
                }
                this.TpEnabled = false;
            }
        }

        /// <summary>
        /// Numeric settings and ranges are refreshed first, so values written afterwards use the
        /// new increments. Saved holder values take priority over defaults for SL and TP
        /// separately. Every path ends by rounding all three inputs to their increments.
        /// </summary>
        public void ApplyControlsParams(Dictionary<string, ControlParam> controlsParams, bool chartMode, decimal offsetSL, decimal? offsetSLL, decimal offsetTP, decimal priceNumericIncrement, InterfaceUpdateKind updateToDefaultValue, PriceTargetValues holder) {
            this.UpdateNumericSettings(updateToDefaultValue);
            this.UpdateLimits();
            if (holder != null && !double.IsNaN(holder.SlValue)) {
                // Price-mode holder values are written as they are. Offset values in pips view
                // with fractional forex ticks are divided by 10, undoing the multiply by 10 in
                // CreateValueHolder: a saved 25 shows as 2.5.
                if (holder.SlMode == IOrderEntryView.OffsetMode.Price) {
                    AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), holder.SlValue);
                    AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, double.IsNaN(holder.SlLimitValue) ? holder.SlValue : holder.SlLimitValue);
                } else {
                    double num;
                    double value;
                    if (Utils.OffsetViewMode == OffsetModeView.Pips && this.instrument.AllowUseFractinalTicksForForex) {
                        num = holder.SlValue / 10.0;
                        value = (double.IsNaN(holder.SlLimitValue) ? num : (holder.SlLimitValue / 10.0));
                    } else {
                        num = holder.SlValue;
                        value = (double.IsNaN(holder.SlLimitValue) ? num : holder.SlLimitValue);
                    }
                    SltpPanel.SetScaledNumericValue(this.slNumeric.GetNumeric(), (decimal)num, true, this.instrument?.PointSize);
                    SltpPanel.SetScaledNumericValue(this.slLimitNumeric.Numeric, (decimal)value, true, this.instrument?.PointSize);
                }
            } else {
                // In offset or trailing mode outside a chart, values are written only when the
                // update kind includes Values. A negative offsetSL means no configured offset, so
                // a default is derived from priceNumericIncrement, negated for side 10000. Chart
                // mode always writes the supplied offsets, and any exception there leaves the
                // inputs as they were.
                if (this.IsOffsetMode || this.TrailingStopEnabled) {
                    if (!chartMode) {
                        if ((updateToDefaultValue & InterfaceUpdateKind.Values) == InterfaceUpdateKind.Values) {
                            if (offsetSL >= 0m) {
                                decimal num2 = Utils.OffsetViewMode == OffsetModeView.Pips && this.instrument.AllowUseFractinalTicksForForex ? (offsetSL / 10m) : offsetSL;
                                SltpPanel.SetScaledNumericValue(this.slNumeric.GetNumeric(), num2, this.IsOffsetMode || this.TrailingStopEnabled, this.instrument?.PointSize);
                                decimal value2 = num2;
                                if (offsetSLL != null) {
                                    value2 = ((Utils.OffsetViewMode == OffsetModeView.Pips && this.instrument.AllowUseFractinalTicksForForex) ? (offsetSLL.Value / 10m) : offsetSLL.Value);
                                }
                                SltpPanel.SetScaledNumericValue(this.slLimitNumeric.Numeric, value2, this.IsOffsetMode || this.TrailingStopEnabled, this.instrument?.PointSize);
                            } else {
                                decimal value3 = this.CalculateDefaultOffset(priceNumericIncrement * ((this.side == 10000) ? -1m : 1m));
                                SltpPanel.SetScaledNumericValue(this.slNumeric.GetNumeric(), value3, this.IsOffsetMode || this.TrailingStopEnabled, this.instrument?.PointSize);
                                SltpPanel.SetScaledNumericValue(this.slLimitNumeric.Numeric, value3, this.IsOffsetMode || this.TrailingStopEnabled, this.instrument?.PointSize);
                            }
                        }
                    } else {
                        try {
                            decimal num3 = Utils.OffsetViewMode == OffsetModeView.Pips && this.instrument.AllowUseFractinalTicksForForex ? (offsetSL / 10m) : offsetSL;
                            decimal value4 = num3;
                            if (offsetSLL != null) {
                                value4 = ((Utils.OffsetViewMode == OffsetModeView.Pips && this.instrument.AllowUseFractinalTicksForForex) ? (offsetSLL.Value / 10m) : offsetSLL.Value);
                            }
                            SltpPanel.SetScaledNumericValue(this.slNumeric.GetNumeric(), num3, this.IsOffsetMode || this.TrailingStopEnabled, this.instrument?.PointSize);
                            SltpPanel.SetScaledNumericValue(this.slLimitNumeric.Numeric, value4, this.IsOffsetMode || this.TrailingStopEnabled, this.instrument?.PointSize);
                        } catch (Exception) {
                        }
                    }
                } else {
                    // Price mode reads the boxed double under the Price key and moves it by
                    // offsetSL through CalculatePrice, downward for side 10000. A negative
                    // offsetSL or a missing instrument leaves the SL at the price itself.
                    if ((updateToDefaultValue & InterfaceUpdateKind.Values) == InterfaceUpdateKind.Values) {
                        decimal d3 = (decimal)((double)controlsParams["Price"].Value);
                        decimal value5 = d3;
                        decimal? num4 = null;
                        if (this.instrument != null) {
                            if (offsetSL >= 0m) {
                                value5 = this.instrument.CalculatePrice((double)d3, offsetSL * ((this.side == 10000) ? -1m : 1m), false);
                                if (offsetSLL != null) {
                                    num4 = new decimal?(this.instrument.CalculatePrice((double)d3, offsetSLL.Value * ((this.side == 10000) ? -1m : 1m), false));
                                }
                            }
                        }
                        // A negative computed price falls back to the base price, and the limit
                        // falls back to the SL price when no limit offset was supplied.
                        decimal num5 = (value5 >= 0m) ? value5 : d3;
                        decimal num6 = (num4 != null) ? num4.Value : num5;
                        AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), num5);
                        AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, num6);
                    }
                }
            }

            // TP mirrors the SL logic with the direction reversed: offsets move upward for side
            // 10000. Only offset mode is checked here, because trailing applies to SL alone.
            if (holder != null && !double.IsNaN(holder.TpValue)) {
                if (holder.TpMode == IOrderEntryView.OffsetMode.Price) {
                    AdvancedNumeric.SetNumericValue(this.tpNumeric, holder.TpValue);
                } else {
                    decimal value6 = (Utils.OffsetViewMode == OffsetModeView.Pips && this.instrument.AllowUseFractinalTicksForForex) ? ((decimal)holder.TpValue / 10m) : ((decimal)holder.TpValue);
                    SltpPanel.SetScaledNumericValue(this.tpNumeric, value6, true, this.instrument?.PointSize);
                }
            }
            else if (this.IsOffsetMode) {
                try {
                    if (!chartMode) {
                        if ((updateToDefaultValue & InterfaceUpdateKind.Values) == InterfaceUpdateKind.Values) {
                            if (offsetTP >= 0m) {
                                decimal value7 = (Utils.OffsetViewMode == OffsetModeView.Pips && this.instrument.AllowUseFractinalTicksForForex) ? (offsetTP / 10m) : offsetTP;
                                SltpPanel.SetScaledNumericValue(this.tpNumeric, value7, this.IsOffsetMode, this.instrument?.PointSize);
                            } else {
                                decimal value8 = this.CalculateDefaultOffset(priceNumericIncrement * ((this.side == 10000) ? 1m : -1m));
                                SltpPanel.SetScaledNumericValue(this.tpNumeric, value8, this.IsOffsetMode, this.instrument?.PointSize);
                            }
                        }
                    } else {
                        decimal value9 = (Utils.OffsetViewMode == OffsetModeView.Pips && this.instrument.AllowUseFractinalTicksForForex) ? (offsetTP / 10m) : offsetTP;
                        SltpPanel.SetScaledNumericValue(this.tpNumeric, value9, this.IsOffsetMode, this.instrument?.PointSize);
                    }
                } catch {
                }
            } else if ((updateToDefaultValue & InterfaceUpdateKind.Values) == InterfaceUpdateKind.Values) {
                decimal d4 = (decimal)((double)controlsParams["Price"].Value);
                decimal value10 = d4;
                if (offsetTP >= 0m && this.instrument != null) {
                    value10 = this.instrument.CalculatePrice((double)d4, offsetTP * ((this.side == 10000) ? 1m : -1m), false);
                }
                if (value10 >= 0m) {
                    AdvancedNumeric.SetNumericValue(this.tpNumeric, value10);
                } else {
                    AdvancedNumeric.SetNumericValue(this.tpNumeric, d4);
                }
            }
            this.slNumeric.GetNumeric().RoundToIncrement();
            this.slLimitNumeric.RoundToIncrement();
            this.tpNumeric.RoundToIncrement();
        }

        /// <summary>
        /// Feeds CalculateResult into a tracker together with the panel's context. The risk offsets
        /// stored by UpdateRiskLabels are passed only in price mode, and for SL only when trailing
        /// is off, which matches the cases where UpdateRiskLabels stores them.
        /// </summary>
        public string BuildSltpString() {
            AdvancedPanelState state = this.CalculateResult();
            OrderPlacementTracker tracker = new OrderPlacementTracker();
            tracker.SetInstrument(this.instrument);
            tracker.SetAccount(this.account);
            tracker.SetSide(this.side);
            tracker.SetOrderType(this.orderType);
            tracker.SetTakeProfit(state.TakeProfitOffset);
            tracker.SetStopLoss(state.StopLossOffset);
            tracker.SetTrailingStopVisible(this.trailingStopVisible);
            tracker.SetSlActive(this.SlEnabled);
            tracker.SetTpActive(this.TpEnabled);
            tracker.SetIsMatrixOe(this.sourceOrder is IPosition);
            tracker.SetIsTrailingStop(state.IsTrailingStop);
            tracker.SetSlOffset((this.SlEnabled && !this.IsOffsetMode && !this.TrailingStopEnabled) ? this.slRiskOffset : null);
            tracker.SetTpOffset((this.TpEnabled && !this.IsOffsetMode) ? this.tpRiskOffset : null);
            tracker.SetLinesOrder(this.sourceOrder != null && this.sourceOrder.IsActivatedLimit);
            return tracker.Build();
        }

        /// <summary>
        /// Builds the result in three passes. First, the order price comes from the order type, or
        /// BasePrice when the type is unknown, rounded to point size. Next, the offset-like modes,
        /// or trailing, give tick-based offsets. Last, plain price mode gives price distances. The
        /// first pass reverses the side for an IPosition source.
        /// </summary>
        public AdvancedPanelState CalculateResult() {
            AdvancedPanelState result = new AdvancedPanelState();
            decimal d = 0m;
            Quote1Message quote1Message = null;
            if (this.instrument != null) {
                quote1Message = this.instrument.LastQuote;
                if (quote1Message == null) {
                    quote1Message = AppContext2.AppContext.CurrentUser().Cache.GetLastQuote(this.instrument);
                }
            }
            int orderSide = this.Direction;
            if (this.sourceOrder != null && this.sourceOrder is IPosition) {
                orderSide = ((this.Direction == 10000) ? 10001 : 10000);
            }
            // Missing bid or ask become 0 through GetValueOrDefault before they reach the
            // order-type price calculation.
            double num = (this.instrument != null) ? this.instrument.Level1.getBid(this.Account) : double.NaN;
            double num2 = (this.instrument != null) ? this.instrument.Level1.getAsk(this.Account) : double.NaN;
            AdvancedOrderParams orderParams = new AdvancedOrderParams {
                IsBuy = (orderSide == 10000),
                Bid = (decimal)Utils.GetValueOrDefault(num, 0.0),
                Ask = (decimal)Utils.GetValueOrDefault(num2, 0.0),
                Price = this.BasePrice,
                StopPrice = this.OffsetPrice,
                ExtraLevels = this.extraLevels,
                Instrument = this.instrument
            };
            OrderType2 orderTypeInfo = AppContext2.AppContext.CurrentUser().Cache.OrderTypes.GetOrderType(this.orderType);
            if (orderTypeInfo != null) {
                d = orderTypeInfo.CalculateOrderPrice(orderParams);
            } else {
                d = this.basePrice;
            }
            // Without an instrument the reference price is forced to 0, so price-mode offsets
            // below become distances from zero.
            d = ((this.instrument != null) ? this.instrument.RoundPriceToNearestPointSize((double)d) : 0m);
            // In offset-like modes no quote is attached, and the TP offset is converted from the
            // entered distance through CalculateTickOffset, except for type 10076, where the
            // entered value is used as is.
            if (this.IsOffsetMode || this.orderType == 10034 || this.orderType == 10076) {
                result.Quote = null;
                if (this.TpEnabled) {
                    result.TakeProfitOffset = ((this.orderType != 10076) ? (double)NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, this.Account, this.orderType, this.side, this.basePrice, this.offsetPrice, this.tpValue * ((this.side == 10000) ? 1m : -1m), new bool?(false), this.ExtraLevels) : ((double)this.tpValue));
                } else {
                    result.TakeProfitOffset = double.NaN;
                }
            }
            // The SL limit offset is measured from the SL price, not the order price. basePrice is
            // first moved by the SL offset, the limit value is then converted from there, and the
            // sign of slLimitValue is kept.
            if (this.IsOffsetMode || this.orderType == 10034 || this.orderType == 10076 || this.TrailingStopEnabled) {
                if (this.SlEnabled) {
                    if (this.orderType != 10076) {
                        result.StopLossOffset = (double)NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, this.Account, this.orderType, this.side, this.basePrice, this.offsetPrice, this.slValue * ((this.side == 10000) ? -1m : 1m), new bool?(true), this.ExtraLevels);
                        if (this.IsSlLimitVisible) {
                            decimal limitPrice = this.basePrice + ((this.side == 10000) ? (-(decimal)result.StopLossOffset) : ((decimal)result.StopLossOffset));
                            limitPrice = NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, this.Account, this.orderType, this.side, limitPrice, this.offsetPrice, this.slLimitValue, new bool?(true), this.ExtraLevels);
                            result.StopLossLimitOffset = (double)((this.slLimitValue < decimal.Zero) ? (-limitPrice) : limitPrice);
                        }
                    } else {
                        result.StopLossOffset = (double)this.slValue;
                        if (this.IsSlLimitVisible) {
                            result.StopLossLimitOffset = (double)this.slLimitValue;
                        }
                    }
                } else {
                    result.StopLossOffset = double.NaN;
                    result.StopLossLimitOffset = double.NaN;
                }
            }
            // Price-mode offsets are plain price distances from the rounded order price. For side
            // 10000 with price 100, TP 105 gives a TP offset of 5, SL 97 an SL offset of 3, and SL
            // limit 96.5 a limit offset of 0.5. The other side subtracts in the opposite order.
            if (!this.IsOffsetMode && this.orderType != 10034 && this.orderType != 10076) {
                result.Quote = quote1Message;
                if (this.TpEnabled) {
                    if (this.side == 10000) {
                        result.TakeProfitOffset = (double)(this.tpValue - d);
                    } else {
                        result.TakeProfitOffset = (double)(d - this.tpValue);
                    }
                } else {
                    result.TakeProfitOffset = double.NaN;
                }
                if (this.SlEnabled) {
                    // With trailing on in price mode, the SL offset from the pass above is
                    // recomputed with a null final argument, and no limit offset is reported.
                    if (this.TrailingStopEnabled) {
                        result.StopLossOffset = (double)NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, this.Account, this.orderType, this.side, this.basePrice, this.offsetPrice, this.slValue * ((this.side == 10000) ? -1m : 1m), null, this.ExtraLevels);
                        result.StopLossLimitOffset = double.NaN;
                    } else {
                        if (this.side == 10000) {
                            result.StopLossOffset = (double)(d - this.slValue);
                            if (this.IsSlLimitVisible) {
                                result.StopLossLimitOffset = (double)(this.slValue - this.slLimitValue);
                            }
                        } else {
                            result.StopLossOffset = (double)(this.slValue - d);
                            if (this.IsSlLimitVisible) {
                                result.StopLossLimitOffset = (double)(this.slLimitValue - this.slValue);
                            }
                        }
                    }
                } else {
                    result.StopLossOffset = double.NaN;
                    result.StopLossLimitOffset = double.NaN;
                }
            }
            // Absolute prices are reported only outside offset mode, and for SL only when no
            // trailing stop is reported. The limit price appears only when the limit row is
            // visible.
            result.IsTrailingStop = (this.TrailingStopAllowed && this.TrailingStopEnabled);
            if (this.SlEnabled && !this.IsOffsetMode && !result.IsTrailingStop) {
                result.StopLossPrice = new double?((double)this.slValue);
                if (this.IsSlLimitVisible) {
                    result.StopLossLimitPrice = new double?((double)this.slLimitValue);
                }
            }
            if (!this.IsOffsetMode && this.TpEnabled) {
                result.TakeProfitPrice = new double?((double)this.tpValue);
            }
            return result;
        }

        /// <summary>
        /// Returns null when the holder feature is off. Values become NaN when a side is disabled
        /// or the FUNCTION_SLTP rule is not allowed for the account. In pips view with fractional
        /// forex ticks, offsets are multiplied by 10: SL 2.5 is stored as 25. SL scales in trailing
        /// or offset mode, TP only in offset mode.
        /// </summary>
        public PriceTargetValues CreateValueHolder() {
            if (!Utils.IsSlTpHolderEnabled()) {
                return null;
            }
            bool flag = AppContext2.AppContext.CurrentUser().Cache.IsAllowed("FUNCTION_SLTP", this.Account);
            bool flag2 = (this.TrailingStopEnabled || this.IsOffsetMode) && Utils.OffsetViewMode == OffsetModeView.Pips && this.instrument.AllowUseFractinalTicksForForex;
            double num4 = (double)(flag2 ? (this.slValue * 10m) : this.slValue);
            double num5 = (double)(flag2 ? (this.slLimitValue * 10m) : this.slLimitValue);
            double num6 = (double)((this.IsOffsetMode && Utils.OffsetViewMode == OffsetModeView.Pips && this.instrument.AllowUseFractinalTicksForForex) ? (this.tpValue * 10m) : this.tpValue);
            // The SL mode is chosen in priority order: Trailing first, then Offset, then Price.
            PriceTargetValues holder = new PriceTargetValues {
                SlValue = (this.SlEnabled && flag) ? num4 : double.NaN,
                SlMode = this.TrailingStopEnabled ? IOrderEntryView.OffsetMode.Trailing : (this.IsOffsetMode ? IOrderEntryView.OffsetMode.Offset : IOrderEntryView.OffsetMode.Price),
                TpValue = (this.TpEnabled && flag) ? num6 : double.NaN,
                TpMode = this.IsOffsetMode ? IOrderEntryView.OffsetMode.Offset : IOrderEntryView.OffsetMode.Price
            };
            // A limit value is stored only when the limit row is visible; otherwise SlLimitValue
            // keeps the holder's default, and ApplyControlsParams then falls back to the SL value.
            if (this.SlEnabled && flag && this.IsSlLimitVisible) {
                holder.SlLimitValue = num5;
            }
            return holder;
        }

        /// <summary>
        /// The tradeViaOe branch stores the raw input values, divided by point size in points view,
        /// and always stores both enabled flags. The other branch stores derived prices only for
        /// enabled sides. Both store slLimitPrice only in offset mode and add trailingStop only
        /// when trailing is on.
        /// </summary>
        public void SaveToHashtable(Hashtable h) {
            if (h.ContainsKey("tradeViaOe")) {
                h["slPrice"] = ((Utils.OffsetViewMode == OffsetModeView.Points && this.instrument != null) ? (this.slNumeric.GetValue() / (decimal)this.instrument.PointSize) : this.slNumeric.GetValue());
                if (this.IsOffsetMode) {
                    h["slLimitPrice"] = ((Utils.OffsetViewMode == OffsetModeView.Points && this.instrument != null) ? (this.slLimitNumeric.GetValue() / (decimal)this.instrument.PointSize) : this.slLimitNumeric.GetValue());
                }
                h["tpPrice"] = ((Utils.OffsetViewMode == OffsetModeView.Points && this.instrument != null) ? (this.tpNumeric.Value / (decimal)this.instrument.PointSize) : this.tpNumeric.Value);
                h["slPrice_enabled"] = this.SlEnabled;
                h["tpPrice_enabled"] = this.TpEnabled;
                if (this.TrailingStopEnabled) {
                    h["trailingStop"] = true;
                    return;
                }
            } else {
                if (this.SlEnabled) {
                    if (this.TrailingStopEnabled) {
                        h["trailingStop"] = true;
                    }
                    h["slPrice"] = this.slPrice;
                    if (this.IsOffsetMode) {
                        h["slLimitPrice"] = this.slLimitPrice;
                    }
                }
                if (this.TpEnabled) {
                    h["tpPrice"] = this.tpPrice;
                }
            }
        }

        /// <summary>
        /// Rebuilds numeric settings with InterfaceUpdateKind.All before ranges, so for new orders
        /// of type 10076 or 10034 the inputs can be reset to the minimum step.
        /// </summary>
        public void RefreshLevels() {
            this.UpdateNumericSettings(InterfaceUpdateKind.All);
            this.UpdateLimits();
        }

        /// <summary>
        /// Called on each refresh tick. In price mode the ranges follow the market while SL or TP
        /// is on. The heavier breakeven and risk update runs only if NotifyQuoteChanged set the
        /// flag since the last tick, so many quote events collapse into one redraw.
        /// </summary>
        public void OnQuoteRefresh() {
            if (!this.IsOffsetMode && (this.SlEnabled || this.TpEnabled)) {
                this.UpdateLimits();
            }
            if (this.quoteChanged) {
                if (this.instrument != null && this.instrument.LastQuote != null) {
                    this.UpdateBreakeven(this.instrument.LastQuote);
                } else {
                    this.UpdateRiskLabels();
                }
                this.quoteChanged = false;
            }
        }

        /// <summary>
        /// Only raises a flag for OnQuoteRefresh. A null argument also counts, because
        /// UpdateAndNotify passes LastQuote, which may be null. Nothing happens while both
        /// instrument and account are missing.
        /// </summary>
        public void NotifyQuoteChanged(object data) {
            if (this.instrument == null && this.Account == null) {
                return;
            }
            try {
                if (data == null || data is Quote1Message) {
                    this.quoteChanged = true;
                }
            } catch (Exception ex) {
                Utils.Log("error in market order panel:setMargins()" + ex.Message, Array.Empty<object>());
            }
        }

        /// <summary>
        /// Falls back to the instrument's last quote and does nothing without one. Breakeven is
        /// unchecked when SL is off, and its controls are enabled only when SL is on and Utils
        /// reports breakeven as available. While checked, the SL input is rewritten with the
        /// breakeven offset, or breakeven is switched off when no longer available. Risk labels are
        /// refreshed on every path that has a quote.
        /// </summary>
        private void UpdateBreakeven(Quote1Message data = null) {
            if (data == null && this.instrument != null && this.instrument.LastQuote != null) {
                data = this.instrument.LastQuote;
            }
            if (data == null) {
                return;
            }
            if (!this.SlEnabled) {
                this.breakevenButton.Checked = false;
            }
            bool flag = Utils.IsBreakevenAvailable(data, this.side, this.breakevenPrice, this.account, this.instrument);
            bool enabled;
            this.breakevenLabel.Enabled = (enabled = (this.breakevenCurrentPrice.Enabled = (this.SlEnabled && flag)));
            this.breakevenButton.Enabled = enabled;
            if (this.IsBreakevenChecked) {
                if (flag) {
                    AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), this.CalculateBreakevenOffset(data, this.instrument));
                } else {
                    this.breakevenButton.Enabled = false;
                    this.breakevenButton.Checked = false;
                }
            }
            this.UpdateRiskLabels();
        }

        /// <summary>
        /// Applies only in offset mode with breakeven checked and available. It reads
        /// Instrument.LastQuote directly, so an instrument must be set.
        /// </summary>
        public void RefreshBreakevenPrice() {
            Quote1Message lastQuote = this.instrument.LastQuote;
            if (lastQuote == null) {
                return;
            }
            if (this.IsOffsetMode && this.IsBreakevenChecked && Utils.IsBreakevenAvailable(lastQuote, this.side, this.breakevenPrice, this.account, this.instrument)) {
                AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), this.CalculateBreakevenOffset(lastQuote, this.instrument));
            }
        }

        /// <summary>
        /// Turns a signed price distance into a tick offset relative to the current order price.
        /// With no quote, MinDelta serves as the reference price. Missing spreads count as 0, and
        /// without an instrument the result is 0.
        /// </summary>
        private decimal CalculateDefaultOffset(decimal offset) {
            if (this.instrument == null) {
                return 0m;
            }
            decimal num = (decimal)Utils.GetValueOrDefault(this.instrument.LastQuote?.BidSpread(this.Account, this.instrument), 0.0);
            decimal num2 = (decimal)Utils.GetValueOrDefault(this.instrument.LastQuote?.AskSpread(this.Account, this.instrument), 0.0);
            double num3 = (this.instrument.LastQuote != null) ? ((double)Utils.CalculateOrderPrice(null,
            this.OrderType,
            this.side == 10000,
            num,
            num2,
            this.basePrice,
            this.offsetPrice,
            null,
            (Instrument2)null)) : this.instrument.MinDelta;
            return NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, num3, offset, false);
        }

        /// <summary>
        /// In offset or trailing mode the entered distance is turned into a price offset from
        /// basePrice, negated for side 10000. In price mode the input already holds the price. In
        /// both cases listeners are notified afterwards.
        /// </summary>
        private void UpdateSlPrice() {
            if (this.IsOffsetMode || this.TrailingStopEnabled) {
                this.slPrice = NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, this.Account, this.OrderType, this.side, this.basePrice, this.offsetPrice, this.slValue * ((this.side == 10000) ? -1m : 1m), null, this.extraLevels);
            } else {
                this.slPrice = this.slValue;
            }
            this.UpdateAndNotify();
        }

        /// <summary>
        /// Same conversion as UpdateSlPrice, applied to the limit input, including the negation for
        /// side 10000.
        /// </summary>
        private void UpdateSlLimitPrice() {
            if (this.IsOffsetMode || this.TrailingStopEnabled) {
                this.slLimitPrice = NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, this.Account, this.OrderType, this.side, this.basePrice, this.offsetPrice, this.slLimitValue * ((this.side == 10000) ? -1m : 1m), null, this.extraLevels);
            } else {
                this.slLimitPrice = this.slLimitValue;
            }
            this.UpdateAndNotify();
        }

        /// <summary>
        /// TP converts only in offset mode, because trailing never applies to TP. Its sign is the
        /// reverse of SL: positive for side 10000.
        /// </summary>
        private void UpdateTpPrice() {
            if (this.IsOffsetMode) {
                this.tpPrice = NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, this.Account, this.OrderType, this.side, this.basePrice, this.offsetPrice, this.tpValue * ((this.side == 10000) ? 1m : -1m), null, this.extraLevels);
            } else {
                this.tpPrice = this.tpValue;
            }
            this.UpdateAndNotify();
        }

        /// <summary>
        /// Runs only for instruments that are also NumberFormat. Price mode applies instrument
        /// intervals to the inputs, offset modes clear them, and each input is configured for its
        /// own mode. In offset mode the limit may go negative, so it can sit on either side of the
        /// stop. The shared minimum is the instrument step, and new orders of type 10076 or 10034
        /// are reset to that step on a full update.
        /// </summary>
        private void UpdateNumericSettings(InterfaceUpdateKind updateToDefaultValue = InterfaceUpdateKind.All) {
            int num = 0;
            decimal num2 = default(decimal);
            if (this.instrument != null && this.instrument is NumberFormat) {
                if (!this.IsOffsetMode && !this.TrailingStopEnabled) {
                    Ui2.ComboHelper.ApplyIntervals(this.slNumeric.GetNumeric(), this.instrument);
                    Ui2.ComboHelper.ApplyIntervals(this.slLimitNumeric.Numeric, this.instrument);
                } else {
                    this.slNumeric.GetNumeric().Intervals.Clear();
                    this.slLimitNumeric.Numeric.Intervals.Clear();
                }
                if (!this.IsOffsetMode) {
                    Ui2.ComboHelper.ApplyIntervals(this.tpNumeric, this.instrument);
                } else {
                    this.tpNumeric.Intervals.Clear();
                }
                SltpPanel.ConfigureNumeric(this.slNumeric.GetNumeric(), this.TrailingStopEnabled || this.IsOffsetMode, this.instrument);
                SltpPanel.ConfigureNumeric(this.slLimitNumeric.Numeric, this.TrailingStopEnabled || this.IsOffsetMode, this.instrument);
                if (this.IsOffsetMode) {
                    this.slLimitNumeric.SetMinimum(decimal.MinValue);
                }
                SltpPanel.ConfigureNumeric(this.tpNumeric, this.IsOffsetMode, this.instrument);
                Utils.GetNumericSettings(this.instrument, out num, out num2, this.IsOffsetMode, -1.0, -1, -1, -1, -1.0, -1, null);
                this.slMinimum = (this.tpMinimum = num2);
                if (!this.isExistingOrder && updateToDefaultValue == InterfaceUpdateKind.All && (this.OrderType == 10076 || this.OrderType == 10034)) {
                    AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), num2);
                    AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, num2);
                    AdvancedNumeric.SetNumericValue(this.tpNumeric, num2);
                }
            }
        }

        /// <summary>
        /// Nothing is recomputed while SL and TP are both off. Offset mode only lifts the maximums
        /// and leaves the minimums. Otherwise the order type supplies the stop-loss and take-profit
        /// base prices, with zero-value limits when the type is unknown, and type 10070 accepts any
        /// value from MinDelta up.
        /// </summary>
        private void UpdateLimits() {
            if (!this.SlEnabled && !this.TpEnabled) {
                return;
            }
            if (this.IsOffsetMode) {
                this.slMaximum = (this.tpMaximum = 9999999999m);
                return;
            }
            OrderType2 orderTypeInfo = AppContext2.AppContext.CurrentUser().Cache.OrderTypes.GetOrderType(this.OrderType);
            AdvancedOrderParams orderParams = new AdvancedOrderParams {
                Side = this.Direction,
                Instrument = this.instrument,
                Account = this.Account,
                Price = this.basePrice,
                StopPrice = this.offsetPrice,
                ExtraLevels = this.extraLevels
            };
            PriceLimits limits = null;
            if (orderTypeInfo != null) {
                limits = orderTypeInfo.GetPriceLimits(orderParams);
            } else {
                limits = new PriceLimits();
            }
            decimal num = (this.instrument != null) ? ((decimal)this.instrument.MinDelta) : 1m;
            decimal num2 = 9999999999m;
            if (this.IsOffsetMode || this.OrderType == 10070) {
                this.tpMinimum = (this.slMinimum = num);
                this.slMaximum = (this.tpMaximum = num2);
                return;
            }
            // Side 10001 keeps SL at least one step above the stop base and TP at least one step
            // below the TP base; side 10000 is the reverse. Without an instrument the step is 1:
            // with base 100, side 10000 gets an SL maximum of 99 and a TP minimum of 101. A
            // trailing SL keeps its own range.
            if (this.side == 10001) {
                if (!this.TrailingStopEnabled) {
                    this.slMinimum = ((this.instrument != null) ? this.instrument.CalculatePrice((double)limits.StopLossBase, 1m, !this.IsOffsetMode) : (limits.StopLossBase + 1m));
                    this.slMaximum = num2;
                }
                this.tpMinimum = num;
                this.tpMaximum = ((this.instrument != null) ? this.instrument.CalculatePrice((double)limits.TakeProfitBase, -1m, !this.IsOffsetMode) : (limits.TakeProfitBase - 1m));
                return;
            }
            if (this.side == 10000) {
                if (!this.TrailingStopEnabled) {
                    this.slMinimum = num;
                    this.slMaximum = ((this.instrument != null) ? this.instrument.CalculatePrice((double)limits.StopLossBase, -1m, !this.IsOffsetMode) : (limits.StopLossBase - 1m));
                }
                this.tpMinimum = ((this.instrument != null) ? this.instrument.CalculatePrice((double)limits.TakeProfitBase, 1m, !this.IsOffsetMode) : (limits.TakeProfitBase + 1m));
                this.tpMaximum = num2;
            }
        }

        /// <summary>
        /// Needs instrument, account and asset balance, or it returns before touching the labels.
        /// In offset and trailing modes it recomputes the derived prices with the final flag set to
        /// true, then computes risk and writes the four labels. Risk offsets are stored for
        /// BuildSltpString only in price mode, and colours are refreshed last.
        /// </summary>
        private void UpdateRiskLabels() {
            if (this.instrument == null || this.Account == null || this.assetBalance == null) {
                return;
            }
            if (this.IsOffsetMode || this.TrailingStopEnabled) {
                int num = (this.side == 10000) ? -1 : 1;
                this.slPrice = ((this.OrderType != 10076) ? NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, this.Account, this.OrderType, this.side, this.basePrice, this.offsetPrice, this.slValue * (decimal)num, new bool?(true), this.extraLevels) : this.slValue);
                if (this.IsSlLimitVisible) {
                    // The limit value is relative to the stop, so both are added before
                    // conversion. SL 10 with limit -3 gives 7. When the sum is negative, the
                    // converted price is negated so its sign is kept.
                    decimal num2 = this.slValue + this.slLimitValue;
                    if (this.OrderType != 10076) {
                        this.slLimitPrice = NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, this.Account, this.OrderType, this.side, this.basePrice, this.offsetPrice, num2 * (decimal)num, new bool?(true), this.extraLevels);
                        if (num2 < decimal.Zero) {
                            this.slLimitPrice = -this.slLimitPrice;
                        }
                    } else {
                        this.slLimitPrice = num2;
                    }
                }
            }
            if (this.IsOffsetMode) {
                this.tpPrice = ((this.OrderType != 10076) ? NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, this.Account, this.OrderType, this.side, this.basePrice, this.offsetPrice, this.tpValue * ((this.side == 10000) ? 1m : -1m), new bool?(false), this.extraLevels) : this.tpValue);
            }
            RiskResult riskResult = new RiskResult();
            int riskOrderType = this.OrderType;
            decimal spread = -1m;
            double trailingOffset = -1.0;
            // A position is priced for risk as order type 10030 and brings its own trailing
            // offset; other sources keep -1, meaning no trailing offset.
            bool flag = this.sourceOrder is IPosition;
            if (flag) {
                riskOrderType = 10030;
                trailingOffset = ((IPosition)this.sourceOrder).TrailingOffset;
            }
            // The spread is looked up only for trailing stops on order type 10031 or on a position.
            // A position quotes from its own instrument, account, type and side, and reads the spread of the
            // opposite book to the one a new order would use. -1 tells the risk calculation that
            // no spread was found.
            if (this.TrailingStopEnabled && (flag || riskOrderType == 10031)) {
                Instrument2 quoteInstrument = flag ? this.sourceOrder.GetInstrument() : this.instrument;
                Account quoteAccount = flag ? this.sourceOrder.GetAccount() : this.account;
                int quoteOrderType = flag ? this.sourceOrder.GetOrderType() : riskOrderType;
                Quote1Message lastValidQuote = quoteInstrument.GetLastValidQuote(quoteOrderType);
                int quoteSide = flag ? this.sourceOrder.GetSide() : this.side;
                if (lastValidQuote != null) {
                    spread = (quoteSide == 10000) ? ((decimal)Utils.GetValueOrDefault(flag ? lastValidQuote.BidSpread(quoteAccount, quoteInstrument) : lastValidQuote.AskSpread(quoteAccount, quoteInstrument), 0.0)) : ((decimal)Utils.GetValueOrDefault(flag ? lastValidQuote.AskSpread(quoteAccount, quoteInstrument) : lastValidQuote.BidSpread(quoteAccount, quoteInstrument), 0.0));
                }
            }
            // When the user enters quantity in lots, it is converted to units for the risk
            // calculation: 2 lots with lot size 1000 become 2000.
            decimal orderQuantity = AppContext2.AppContext.CurrentUser().GetSettings().IsQuantityInLots ? (this.quantity * (decimal)this.instrument.LotSize) : this.quantity;
            // The risk uses the limit price instead of the stop price whenever the limit row is
            // visible.
            NewStyleOrderEntryPanel2.CalculateSlTpRisk(this.SlEnabled, this.TpEnabled, riskOrderType, this.side == 10000, this.IsOffsetMode || this.TrailingStopEnabled, this.IsOffsetMode, this.IsSlLimitVisible ? this.slLimitPrice : this.slPrice, this.tpPrice, this.instrument, this.Account, this.assetBalance, this.basePrice, this.offsetPrice, orderQuantity, this.ProductType,
            out string text, out string text2, out string text3, out string text4, null,
            null, -1m, spread, this.viewRelativeSlTp, riskResult, trailingOffset, true, this.extraLevels);
            this.slPriceRiskPriceLabel.Text = text;
            this.slPriceRiskRiskLabel.Text = text2;
            this.tpPriceRiskPriceLabel.Text = text3;
            this.tpPriceRiskRiskLabel.Text = text4;
            if (this.SlEnabled && !this.IsOffsetMode && !this.TrailingStopEnabled) {
                this.slRiskOffset = new double?((double)riskResult.GetSlOffset());
            }
            if (this.TpEnabled && !this.IsOffsetMode) {
                this.tpRiskOffset = new double?((double)riskResult.GetTpOffset());
            }
            this.UpdateRiskColors();
        }

        /// <summary>
        /// The colour follows only the label text: a leading minus selects the down colour, and
        /// anything else, including an empty label, selects the up colour.
        /// </summary>
        private void UpdateRiskColors() {
            this.slPriceRiskRiskLabel.CustomForeColor = (this.slPriceRiskRiskLabel.Text.StartsWith("-") ? AppContext2.ThemeManager.Current2().ThemePalette.TableValueDownForeColor : AppContext2.ThemeManager.Current2().ThemePalette.TableValueUpForeColor);
            this.tpPriceRiskRiskLabel.CustomForeColor = (this.tpPriceRiskRiskLabel.Text.StartsWith("-") ? AppContext2.ThemeManager.Current2().ThemePalette.TableValueDownForeColor : AppContext2.ThemeManager.Current2().ThemePalette.TableValueUpForeColor);
        }

        /// <summary>
        /// The trailing rule is rechecked only while trailing is still allowed, so this handler can
        /// only withdraw trailing. Breakeven is updated first so it unchecks as soon as SL turns
        /// off; prices, ranges, layout, labels and border follow.
        /// </summary>
        private void OnSlEnabledChanged(object sender, EventArgs e) {
            if (this.TrailingStopAllowed) {
                this.TrailingStopAllowed = OrderEntryBase.IsRuleAllowed("FUNCTION_TRAILING_STOP", Orders2.AccountQueries.GetRules(this.ruleSet, (this.Account == null) ? "" : this.Account.AccountLogin, AppContext2.AppContext.CurrentUser().Cache, null, this.side), AppContext2.AppContext.CurrentUser().Cache);
            }
            this.UpdateBreakeven(null);
            this.UpdateSlPrice();
            this.UpdateSlLimitPrice();
            this.UpdateLimits();
            this.RaiseLayoutChanged();
            this.UpdateRiskLabels();
            this.UpdateSlBorder();
        }

        /// <summary>
        /// The input value is scaled back from points view in offset or trailing mode, then rounded
        /// to the input's decimal places, before the derived price and labels are refreshed.
        /// </summary>
        private void OnSlValueChanged(object sender, EventArgs e) {
            this.slValue = decimal.Round(SltpPanel.GetScaledNumericValue(this.slNumeric.GetNumeric(), this.IsOffsetMode || this.TrailingStopEnabled, this.instrument?.PointSize), this.slNumeric.GetDecimalPlaces());
            this.UpdateSlPrice();
            this.UpdateRiskLabels();
        }

        /// <summary>
        /// Same flow as OnSlValueChanged, applied to the limit input.
        /// </summary>
        private void OnSlLimitValueChanged(object sender, EventArgs e) {
            this.slLimitValue = decimal.Round(SltpPanel.GetScaledNumericValue(this.slLimitNumeric.Numeric, this.IsOffsetMode || this.TrailingStopEnabled, this.instrument?.PointSize), this.slLimitNumeric.GetDecimalPlaces());
            this.UpdateSlLimitPrice();
            this.UpdateRiskLabels();
        }

        private void OnSlGotFocus(object sender, EventArgs e) {
            this.UpdateSlBorder();
        }

        private void OnSlLostFocus(object sender, EventArgs e) {
            this.UpdateSlBorder();
        }

        private void OnSlCorrectValueChanged(object sender, EventArgs e) {
            this.UpdateSlBorder();
        }

        /// <summary>
        /// Unlike the SL handler, the risk labels are refreshed before the ranges, and the derived
        /// TP price is not recomputed here.
        /// </summary>
        private void OnTpEnabledChanged(object sender, EventArgs e) {
            this.UpdateRiskLabels();
            this.UpdateLimits();
            this.RaiseLayoutChanged();
            this.UpdateAndNotify();
            this.UpdateTpBorder();
        }

        /// <summary>
        /// TP is scaled from points view only in offset mode, because trailing does not apply to
        /// TP.
        /// </summary>
        private void OnTpValueChanged(object sender, EventArgs e) {
            this.tpValue = decimal.Round(SltpPanel.GetScaledNumericValue(this.tpNumeric, this.IsOffsetMode, this.instrument?.PointSize), this.tpNumeric.DecimalPlaces);
            this.UpdateTpPrice();
            this.UpdateRiskLabels();
        }

        private void OnTpGotFocus(object sender, EventArgs e) {
            this.UpdateTpBorder();
        }

        private void OnTpLostFocus(object sender, EventArgs e) {
            this.UpdateTpBorder();
        }

        private void OnTpCorrectValueChanged(object sender, EventArgs e) {
            this.UpdateTpBorder();
        }

        /// <summary>
        /// The old SL value is read before the inputs are reconfigured, so it can be converted
        /// between price and distance. Numeric settings are rebuilt with InterfaceUpdateKind.None,
        /// so they cannot reset any values.
        /// </summary>
        private void OnTrailingStopCheckedChanged(object sender, EventArgs e) {
            decimal d = this.slNumeric.GetValue();
            this.UpdateNumericSettings(InterfaceUpdateKind.None);
            if (!this.TrailingStopEnabled) {
                if (this.instrument != null) {
                    // When trailing turns off in an offset-like mode, an offset above 500 steps of
                    // MinDelta is reset to one step: with MinDelta 0.01, an offset of 6 (600
                    // steps) becomes 0.01. A zero MinDelta throws in the division and leaves the
                    // values unchanged.
                    if (this.IsOffsetMode || this.OrderType == 10034 || this.OrderType == 10076) {
                        decimal d2;
                        if (this.OrderType == 10076) {
                            d2 = NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, this.Account, this.OrderType, this.side, this.basePrice, this.offsetPrice, this.slNumeric.GetValue() * ((this.side == 10000) ? -1m : 1m), null, this.extraLevels);
                        } else {
                            d2 = this.slPrice;
                        }
                        decimal d3 = d2;
                        try {
                            if (d3 / (decimal)this.instrument.MinDelta > 500m) {
                                AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), (decimal)this.instrument.MinDelta);
                                AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, (decimal)this.instrument.MinDelta);
                            }
                        } catch {
                        }
                    } else {
                        // In price mode an existing order takes its prices from its stop-loss
                        // order when it has one and the trailing offset flag is set. Otherwise the
                        // old distance, scaled back from points view, is applied to the base price
                        // (the offset price for type 10073): downward for side 10000, upward for
                        // the other side.
                        Quote1Message lastValidQuote = this.instrument.GetLastValidQuote(this.OrderType);
                        if (this.isExistingOrder) {
                            decimal num2;
                            decimal value;
                            if (this.IsTrailingStopOffset && this.sourceOrder?.GetStopLossOrder() != null) {
                                num2 = (decimal)this.sourceOrder.GetStopLossOrder().GetTriggerPrice();
                                value = (decimal)this.sourceOrder.GetStopLossOrder().Price;
                            } else {
                                decimal num3 = (this.OrderType == 10073) ? this.offsetPrice : this.basePrice;
                                if (Utils.OffsetViewMode == OffsetModeView.Points && this.instrument.PointSize != 0.0) {
                                    d /= (decimal)this.instrument.PointSize;
                                }
                                value = (num2 = this.instrument.CalculatePrice((double)num3, d * ((this.side == 10000) ? -1m : 1m), false));
                            }
                            AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), num2);
                            AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, value);
                        } else if (lastValidQuote != null && this.OrderType == 10031) {
                            double num5 = lastValidQuote.BidSpread(this.Account, this.instrument);
                            if (!double.IsNaN(num5)) {
                                AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), (decimal)num5);
                                AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, (decimal)num5);
                            }
                        } else {
                            AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), this.basePrice);
                            AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, this.basePrice);
                        }
                    }
                } else {
                    AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), decimal.Zero);
                    AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, decimal.Zero);
                }
                ToolTipHelper.ToolTipService().SetToolTip(this.slNumeric, Localizer.GetString("panel.newOrderEntry.stopLossNumeric.ToolTip"), false, false);
            } else {
                // Turning trailing on unchecks breakeven, restores the default minimum and lifts
                // the SL maximum. The default trail distance is MinDelta times the instrument
                // type's TrailOffset: 0.01 times 20 gives 0.2. In offset mode that distance is
                // replaced by the tick offset of the current SL input.
                if (this.breakevenButton.Checked) {
                    this.breakevenButton.Checked = false;
                }
                decimal minimum;
                this.slNumeric.SetMinimum(minimum = this.slNumeric.GetDefaultMinimum());
                this.slLimitNumeric.SetMinimum(minimum);
                this.slMaximum = 9999999999m;
                decimal d4 = 0m;
                if (this.instrument != null) {
                    d4 = (decimal)this.instrument.MinDelta;
                    if (this.instrument.getInstrumentTypeSettings() != null) {
                        d4 = (decimal)this.instrument.getInstrumentTypeSettings().TrailOffset * d4;
                    }
                }
                if (this.IsOffsetMode) {
                    d4 = NewStyleOrderEntryPanel2.CalculateTickOffset(this.instrument, this.Account, this.OrderType, this.side, this.basePrice, this.offsetPrice, this.slNumeric.GetValue() * ((this.side == 10000) ? -1m : 1m) * (1m / ((Utils.OffsetViewMode == OffsetModeView.Points && this.instrument != null && this.instrument.PointSize != 0.0) ? ((decimal)this.instrument.PointSize) : 1m)), null, this.extraLevels);
                }
                if (this.instrument != null) {
                    // An existing order converts its old SL price into ticks from the base price
                    // (the offset price for type 10073). In points view the ticks are multiplied
                    // by point size before being shown.
                    if (this.isExistingOrder) {
                        decimal num9 = (this.OrderType == 10073) ? this.offsetPrice : this.basePrice;
                        decimal d5 = this.instrument.CaclulateTicks((double)num9, d - num9, false);
                        if (Utils.OffsetViewMode == OffsetModeView.Points) {
                            d5 *= (decimal)this.instrument.PointSize;
                        }
                        AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), d5);
                        AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, d5);
                    } else {
                        // A new order gets the default offset in price units, multiplied by point
                        // size for points view.
                        decimal d6 = this.CalculateDefaultOffset(d4 * ((this.side == 10000) ? -1m : 1m)) * ((Utils.OffsetViewMode == OffsetModeView.Points && this.instrument != null) ? ((decimal)this.instrument.PointSize) : 1m);
                        AdvancedNumeric.SetNumericValue(this.slNumeric.GetNumeric(), d6);
                        AdvancedNumeric.SetNumericValue(this.slLimitNumeric.Numeric, d6);
                    }
                }
                ToolTipHelper.ToolTipService().SetToolTip(this.slNumeric.GetNumeric(), Localizer.GetString("panel.newOrderEntry.SetTrailingStop.ToolTip"), false, false);
            }
            // Labels, layout, value listeners and wording are all refreshed, because the SL row's
            // meaning and the risk values change with the mode.
            this.UpdateRiskLabels();
            this.RaiseLayoutChanged();
            this.RaiseValuesChanged();
            this.Localize();
        }

        /// <summary>
        /// Only ViewRelativeSlTp is persisted, as a hidden property. callBack ignores a missing
        /// entry or a non-bool value.
        /// </summary>
        public ArrayList Properties {
            get {
                return new ArrayList {
                    new DynProperty("IsViewRelativeSlTp", this.ViewRelativeSlTp, 4, "property.hidden")
                };
            }
        }

        public void callBack(ArrayList properties) {
            DynProperty propertyByName = DynProperty.FindProperty(properties, "IsViewRelativeSlTp");
            if (propertyByName != null && propertyByName.Value is bool) {
                this.ViewRelativeSlTp = (bool)propertyByName.Value;
            }
        }

        /// <summary>
        /// Trailing switches only the SL wording to offset text; the TP wording depends on offset
        /// mode alone. The trailing button's text is always cleared.
        /// </summary>
        public void Localize() {
            this.slNumeric.GetTrailingButton().Text = "";
            this.slPriceRiskLabel.Text = (this.IsOffsetMode || this.TrailingStopEnabled)
                ? Localizer.GetString("panel.newOrderEntry.slPriceRisk")
                : Localizer.GetString("panel.newOrderEntry.slPriceRiskOffset");
            this.tpPriceRiskLabel.Text = this.IsOffsetMode ? Localizer.GetString("panel.newOrderEntry.tpPriceRisk") : Localizer.GetString("panel.newOrderEntry.tpPriceRiskOffset");
            this.breakevenLabel.Text = Localizer.GetString("panel.newOrderEntry.breakeven");
            this.breakevenButton.Tooltip = Localizer.GetString("panel.newOrderEntry.breakeven.tooltip");
            if (this.IsOffsetMode || this.TrailingStopEnabled) {
                this.slLabel.Text = Localizer.GetString("panel.newOrderEntry.stopLossCheckBox.offset");
                this.slLimitLabel.Text = Localizer.GetString("panel.newOrderEntry.stopLossLimit.offset");
            } else {
                this.slLabel.Text = Localizer.GetString("panel.newOrderEntry.stopLossCheckBox");
                this.slLimitLabel.Text = Localizer.GetString("panel.newOrderEntry.stopLossLimit");
            }
            if (this.IsOffsetMode) {
                this.tpLabel.Text = Localizer.GetString("panel.newOrderEntry.takeProfitCheckBox.offset");
            } else {
                this.tpLabel.Text = Localizer.GetString("panel.newOrderEntry.takeProfitCheckBox");
            }
            this.UpdateToolTips();
        }

        /// <summary>
        /// Tooltips are applied in priority order: trailing, then offset, then price. When the
        /// parent is a NewStyleOrderEntryPanel, the TP tooltip, and the SL tooltip unless trailing,
        /// are set again at the end, so those later texts win.
        /// </summary>
        public void UpdateToolTips() {
            if (this.slNumeric.ShowTrailingStop && this.TrailingStopEnabled) {
                ToolTipHelper.ToolTipService().SetToolTip(this.slNumeric.GetNumeric(), Localizer.GetString("panel.newOrderEntry.SetTrailingStop.ToolTip"), false, false);
            } else if (this.IsOffsetMode) {
                ToolTipHelper.ToolTipService().SetToolTip(this.slNumeric.GetNumeric(), Localizer.GetString("panel.newOrderEntry.stopLossNumeric.ToolTip.offset"), false, false);
                ToolTipHelper.ToolTipService().SetToolTip(this.slLimitNumeric, Localizer.GetString("panel.newOrderEntry.stopLossLimitNumeric.ToolTip.offset"), false, false);
            } else {
                ToolTipHelper.ToolTipService().SetToolTip(this.slNumeric.GetNumeric(), Localizer.GetString("panel.newOrderEntry.stopLossNumeric.ToolTip"), false, false);
                ToolTipHelper.ToolTipService().SetToolTip(this.slLimitNumeric, Localizer.GetString("panel.newOrderEntry.stopLossLimitNumeric.ToolTip"), false, false);
            }
            if (this.IsOffsetMode) {
                ToolTipHelper.ToolTipService().SetToolTip(this.tpNumeric, Localizer.GetString("panel.newOrderEntry.takeProfitNumeric.ToolTip.offset"), false, false);
            } else {
                ToolTipHelper.ToolTipService().SetToolTip(this.tpNumeric, Localizer.GetString("panel.newOrderEntry.takeProfitNumeric.ToolTip"), false, false);
            }
            ToolTipHelper.ToolTipService().SetToolTip(this.slEnabilityControl.ActivationButton, Localizer.GetString("panel.newOrderEntry.stopLossCheckBox.descr"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(this.slNumeric.GetTrailingButton(), Localizer.GetString("panel.newOrderEntry.SetTrailingStop"), false, false);
            ToolTipHelper.ToolTipService().SetToolTip(this.tpEnabilityControl.ActivationButton, Localizer.GetString("panel.newOrderEntry.takeProfitCheckBox.descr"), false, false);
            if (this.Parent != null && this.Parent is NewStyleOrderEntryPanel) {
                ToolTipHelper.ToolTipService().SetToolTip(this.tpNumeric, Localizer.GetString("panel.newOrderEntry.takeProfitNumeric.matrixOe.ToolTip"), false, false);
                if (!this.TrailingStopEnabled) {
                    ToolTipHelper.ToolTipService().SetToolTip(this.slNumeric.GetNumeric(), Localizer.GetString("panel.newOrderEntry.stopLossNumeric.matrixOe.ToolTip"), false, false);
                }
            }
        }

        /// <summary>
        /// Uses the static bitmaps set by InitializeResources; the trailing button uses the same
        /// image whether checked or not.
        /// </summary>
        public void ThemeChanged() {
            this.slNumeric.BackColor = (this.tpNumeric.BackColor = AppContext2.ThemeManager.Current2().ThemePalette.Window_BackgroundColor);
            this.slNumeric.GetNumeric().ThemeChanged();
            this.slLimitNumeric.ThemeChanged();
            this.tpNumeric.ThemeChanged();
            this.slEnabilityControl.ThemeChanged();
            this.tpEnabilityControl.ThemeChanged();
            this.UpdateRiskColors();
            this.breakevenButton.Image = breakevenImage;
            this.breakevenButton.ImageCheked = breakevenActiveImage;
            this.slNumeric.GetTrailingButton().ThemeImage = trailingImage;
            this.slNumeric.GetTrailingButton().ThemeImageCheked = trailingImage;
        }

        /// <summary>
        /// Writes static fields shared by every instance, and each instance applies them in its
        /// ThemeChanged.
        /// </summary>
        public static void InitializeResources() {
            SltpPanel.trailingImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("components.sl_tp.10x14_tr_default.png", false);
            SltpPanel.breakevenImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("components.sl_tp.12x12_breakeven_arrow.png", false);
            SltpPanel.breakevenActiveImage = AppContext2.ThemeManager.Current2().ThemePalette.GetBitmap("components.sl_tp.12x12_breakeven_arrow_active.png", false);
            SltpPanel.errorBorderPen = AppContext2.ThemeManager.Current2().ThemePalette.Input_Border_Error_ColorPen;
            SltpPanel.activeBorderPen = AppContext2.ThemeManager.Current2().ThemePalette.Input_Border_Active_ColorPen;
        }

        public void RaiseValuesChanged() {
            if (this.valuesChanged != null) {
                this.valuesChanged();
            }
        }

        /// <summary>
        /// Ranges are refreshed first. Values are rounded to the instrument's precision and then
        /// formatted with each input's decimal places: 1.23456 at precision 4 with 4 places becomes
        /// "1.2346". The SL text is "stop/limit" when the limit row is visible. An instrument must
        /// be set whenever SL or TP is enabled.
        /// </summary>
        public string GetSummaryText() {
            this.UpdateLimits();
            string text = string.Empty;
            if (this.SlEnabled) {
                decimal num = Math.Round(this.slNumeric.GetValue(), this.instrument.getPrecision());
                if (this.IsSlLimitVisible) {
                    decimal num2 = Math.Round(this.slLimitNumeric.GetValue(), this.instrument.getPrecision());
                    text = num.ToString("f" + this.slNumeric.GetDecimalPlaces()) + "/" + num2.ToString("f" + this.slLimitNumeric.GetDecimalPlaces());
                } else {
                    text = num.ToString("f" + this.slNumeric.GetDecimalPlaces());
                }
            }
            string tpValueText;
            if (!this.TpEnabled) {
                tpValueText = string.Empty;
            } else {
                decimal num3 = Math.Round(this.tpNumeric.Value, this.instrument.getPrecision());
                tpValueText = num3.ToString("f" + this.tpNumeric.DecimalPlaces);
            }
            return Utils.FormatSlTpSummary(null, text, tpValueText, this.TrailingStopEnabled && this.SlEnabled, AppContext2.AppContext.CurrentUser().GetSettings(), this.TrailingStopEnabled || this.IsOffsetMode, this.IsOffsetMode, null);
        }

        /// <summary>
        /// An error is set only when a value is outside its range and OrderPlacementTracker
        /// requires validation. Otherwise any existing error is cleared. When a value breaks both
        /// bounds, the minimum message is written last and replaces the maximum one.
        /// </summary>
        public void ValidateLimits() {
            if (this.SlEnabled) {
                // this block handle sl validation
                decimal num;
                decimal num2;
                // In offset mode with points view the ranges are divided by point size, so they
                // are compared in the same units as the stored value: a minimum of 0.01 with point
                // size 0.01 becomes 1. The message still shows the unscaled limit.
                if (this.Instrument != null && this.Instrument.PointSize != 0.0 && this.IsOffsetMode && Utils.OffsetViewMode == OffsetModeView.Points) {
                    num = this.slMinimum / (decimal)this.Instrument.PointSize;
                    num2 = this.slMaximum / (decimal)this.Instrument.PointSize;
                } else {
                    num = this.slMinimum;
                    num2 = this.slMaximum;
                }
                if ((num2 < this.slValue || num > this.slValue) && OrderPlacementTracker.IsValidationRequired(this.Direction, this.Instrument, this.Account)) {
                    if (num2 < this.slValue) {
                        this.slNumeric.GetNumeric().SetCustomError(Localizer.GetString("UserControl.AdvancedNumeric.ValueGreaterMax") + this.slMaximum.ToString("0.###############"));
                    }
                    if (num > this.slValue) {
                        this.slNumeric.GetNumeric().SetCustomError(Localizer.GetString("UserControl.AdvancedNumeric.ValueLessMin") + this.slMinimum.ToString("0.###############"));
                    }
                } else if (!string.IsNullOrEmpty(this.slNumeric.GetNumeric().ErrorText)) {
                    this.slNumeric.GetNumeric().RemoveCustomError();
                }
            }
            // TP validation uses the same scaling and message rules as SL, with its own range.
            if (this.TpEnabled) {
                decimal num3;
                decimal num4;
                if (this.Instrument != null && this.Instrument.PointSize != 0.0 && this.IsOffsetMode && Utils.OffsetViewMode == OffsetModeView.Points) {
                    num3 = this.tpMinimum / (decimal)this.Instrument.PointSize;
                    num4 = this.tpMaximum / (decimal)this.Instrument.PointSize;
                } else {
                    num3 = this.tpMinimum;
                    num4 = this.tpMaximum;
                }
                if ((num4 < this.tpValue || num3 > this.tpValue) && OrderPlacementTracker.IsValidationRequired(this.Direction, this.Instrument, this.Account)) {
                    if (num4 < this.tpValue) {
                        this.tpNumeric.SetCustomError(Localizer.GetString("UserControl.AdvancedNumeric.ValueGreaterMax") + this.tpMaximum.ToString("0.###############"));
                    }
                    if (num3 > this.tpValue) {
                        this.tpNumeric.SetCustomError(Localizer.GetString("UserControl.AdvancedNumeric.ValueLessMin") + this.tpMinimum.ToString("0.###############"));
                    }
                } else if (!string.IsNullOrEmpty(this.tpNumeric.ErrorText)) {
                    this.tpNumeric.RemoveCustomError();
                }
            }
        }

        /// <summary>
        /// With allowTS set, the trailing button is shown and is enabled only while SL is enabled.
        /// Rows are stacked from y = 0, each advancing by controlHeight + HSeparator, and the panel
        /// height is the final offset. When OE_ShowSLTP is false, the panel is hidden with height
        /// 0.
        /// </summary>
        public virtual void UpdateControls(bool allowTS, bool OE_ShowSLTP, bool AllowSL, bool AllowTP, int leftBorder, int leftControlWidth, int rightControlX, int rightControlWidth, int controlHeight, int HSeparator) {
            if (allowTS)
            {
                slNumeric.SetShowTrailingStop(true);
                TrailingStopAllowed = SlEnabled;
            }
            else
            {
                slNumeric.SetShowTrailingStop(false);
            }

            // handles the sl tp control
            if (OE_ShowSLTP)
            {
                int num = 0;
                // The breakeven row comes first and takes vertical space only when breakeven is
                // allowed.
                if (this.AllowBreakeven)
                {
                    breakevenLabel.Visible = (breakevenCurrentPrice.Visible = (breakevenButton.Visible = true));
                    breakevenLabel.Bounds = new Rectangle(leftBorder, num, leftControlWidth, 21);
                    breakevenButton.Bounds = new Rectangle(rightControlX, num, 22, 21);
                    breakevenCurrentPrice.Bounds = new Rectangle(rightControlX + 25, num, rightControlWidth - 25, 21);
                    num += controlHeight + HSeparator;
                }
                else
                {
                    breakevenLabel.Visible = (breakevenCurrentPrice.Visible = (breakevenButton.Visible = false));
                }

                // Order type 10076 widens the risk value labels by 100 pixels; other types leave
                // them at half the right column.
                int num2 = (OrderType != 10076) ? 0 : 100;
                
                if (AllowSL)
                {
                    slLabel.Visible = true;
                    slLabel.Bounds = new Rectangle(leftBorder, num, leftControlWidth, 21);
                    slEnabilityControl.Bounds = new Rectangle(rightControlX, num, rightControlWidth, 25);
                    num += controlHeight + HSeparator;
                    // The limit row takes space only while SL is enabled and IsSlLimitVisible is
                    // true, so toggling SL or trailing changes the panel height.
                    if (this.SlEnabled && this.IsSlLimitVisible)
                    {
                        slLimitLabel.Bounds = new Rectangle(leftBorder, num, leftControlWidth, 21);
                        slLimitNumeric.Bounds = new Rectangle(rightControlX, num, rightControlWidth, 25);
                        num += controlHeight + HSeparator;
                        slLimitNumeric.Visible = (slLimitLabel.Visible = true);
                    }
                    else
                    {
                        slLimitNumeric.Visible = (slLimitLabel.Visible = false);
                    }
                    // Risk rows appear only when their side is enabled and showRisk is set; the
                    // constructor sets showRisk to true.
                    if (this.SlEnabled && this.showRisk)
                    {
                        slPriceRiskLabel.Visible = (slPriceRiskPriceLabel.Visible = (slPriceRiskRiskLabel.Visible = true));
                        slPriceRiskLabel.Bounds = new Rectangle(leftBorder, num, leftControlWidth, 19);
                        slPriceRiskRiskLabel.Bounds = new Rectangle(rightControlX, num, rightControlWidth / 2 - 2 + num2, 19);
                        slPriceRiskPriceLabel.TextAlign = ContentAlignment.MiddleRight;
                        slPriceRiskPriceLabel.Bounds = new Rectangle(rightControlX + rightControlWidth / 2, num, rightControlWidth / 2 - 1, 19);
                        num += controlHeight + HSeparator;
                    }
                    else
                    {
                        slPriceRiskLabel.Visible = (slPriceRiskPriceLabel.Visible = (slPriceRiskRiskLabel.Visible = false));
                    }
                    slEnabilityControl.Visible = true;
                }
                else
                {
                    slLimitNumeric.Visible = (slLimitLabel.Visible = (slLabel.Visible = (slEnabilityControl.Visible = (slPriceRiskLabel.Visible = (slPriceRiskPriceLabel.Visible = (slPriceRiskRiskLabel.Visible = false))))));
                }
                if (AllowTP)
                {
                    tpLabel.Visible = true;
                    tpLabel.Bounds = new Rectangle(leftBorder, num, leftControlWidth, 21);
                    tpEnabilityControl.Bounds = new Rectangle(rightControlX, num, rightControlWidth, 25);
                    num += controlHeight + HSeparator;
                    if (this.TpEnabled && this.showRisk)
                    {
                        tpPriceRiskLabel.Visible = (tpPriceRiskPriceLabel.Visible = (tpPriceRiskRiskLabel.Visible = true));
                        tpPriceRiskLabel.Bounds = new Rectangle(leftBorder, num, leftControlWidth, 19);
                        tpPriceRiskRiskLabel.Bounds = new Rectangle(rightControlX, num, rightControlWidth / 2 - 2 + num2, 19);
                        tpPriceRiskPriceLabel.TextAlign = ContentAlignment.MiddleRight;
                        tpPriceRiskPriceLabel.Bounds = new Rectangle(rightControlX + rightControlWidth / 2, num, rightControlWidth / 2 - 1, 19);
                        num += controlHeight + HSeparator;
                    }
                    else
                    {
                        tpPriceRiskLabel.Visible = (tpPriceRiskPriceLabel.Visible = (tpPriceRiskRiskLabel.Visible = false));
                    }
                    tpEnabilityControl.Visible = true;
                }
                else
                {
                    tpEnabilityControl.Visible = (tpPriceRiskPriceLabel.Visible = (tpPriceRiskRiskLabel.Visible = (tpPriceRiskLabel.Visible = (tpLabel.Visible = false))));
                }
                this.Visible = true;
                this.Height = num;
                return;
            }
            this.Visible = false;
            this.Height = 0;
        }

        /// <summary>
        /// Recognises "SL", "SLL" and "TP". The matching side is enabled before its input is
        /// focused, and any other string is ignored.
        /// </summary>
        public void FocusControl(string controlType) {
            if (controlType == "SL") {
                this.SlEnabled = true;
                this.slNumeric.GetNumeric().Focus();
            } else if (controlType == "SLL") {
                this.SlEnabled = true;
                this.slLimitNumeric.Focus();
            } else if (controlType == "TP") {
                this.TpEnabled = true;
                this.tpNumeric.Focus();
            }
        }

        /// <summary>
        /// Invokes layoutChanged only when a subscriber is attached.
        /// </summary>
        private void RaiseLayoutChanged() {
            if (this.layoutChanged != null) {
                this.layoutChanged();
            }
        }

        /// <summary>
        /// The border is chosen in priority order: none while the input is disabled, then the error
        /// pen for an invalid value, then the active pen while focused, and none otherwise.
        /// </summary>
        private void UpdateSlBorder() {
            if (!this.slNumeric.Enabled) {
                this.slEnabilityControl.ActivationButton.CustomBorderPen = null;
            } else if (!this.IsSlValueValid) {
                this.slEnabilityControl.ActivationButton.CustomBorderPen = errorBorderPen;
            } else if (this.slNumeric.GetNumeric().Focused) {
                this.slEnabilityControl.ActivationButton.CustomBorderPen = activeBorderPen;
            } else {
                this.slEnabilityControl.ActivationButton.CustomBorderPen = null;
            }
        }

        /// <summary>
        /// Same priority as UpdateSlBorder, followed by an explicit Refresh of the TP activation
        /// button.
        /// </summary>
        private void UpdateTpBorder() {
            if (!this.tpNumeric.Enabled) {
                this.tpEnabilityControl.ActivationButton.CustomBorderPen = null;
            } else if (!this.IsTpValueValid) {
                this.tpEnabilityControl.ActivationButton.CustomBorderPen = errorBorderPen;
            } else if (this.tpNumeric.Focused) {
                this.tpEnabilityControl.ActivationButton.CustomBorderPen = activeBorderPen;
            } else {
                this.tpEnabilityControl.ActivationButton.CustomBorderPen = null;
            }
            this.tpEnabilityControl.ActivationButton.Refresh();
        }

        /// <summary>
        /// Marks the quote as changed only when an instrument exists, then always raises
        /// valuesChanged. Every derived-price update ends here.
        /// </summary>
        private void UpdateAndNotify() {
            if (this.instrument != null) {
                this.NotifyQuoteChanged(this.instrument.LastQuote);
            }
            this.RaiseValuesChanged();
        }

        /// <summary>
        /// Measures from the bid spread for side 10000 and from the ask spread otherwise, down to
        /// the breakeven price. The distance becomes a tick offset through CalculateDefaultOffset
        /// and is multiplied by point size in points view: bid 1.2050 and breakeven 1.2000 pass
        /// 0.0050 in.
        /// </summary>
        private decimal CalculateBreakevenOffset(Quote1Message msg, Instrument2 instrument) {
            double num = (double)Utils.GetValueOrDefault(((this.side == 10000) ? msg.BidSpread(this.Instrument) : msg.AskSpread(this.Instrument)), 0.0);
            return this.CalculateDefaultOffset((decimal)num - (decimal)this.BreakevenPrice) * ((Utils.OffsetViewMode == OffsetModeView.Points && instrument != null) ? ((decimal)instrument.PointSize) : 1m);
        }

        /// <summary>
        /// Undoes points-view display scaling only in offset mode with a non-zero point size: a
        /// shown 2.5 with point size 0.01 reads as 250.
        /// </summary>
        private static decimal GetScaledNumericValue(NumericUpDown numeric, bool offsetMode, double? pointSize) {
            decimal num = numeric.Value;
            if (offsetMode && Utils.OffsetViewMode == OffsetModeView.Points && pointSize != null && pointSize.Value != 0.0) {
                num /= (decimal)pointSize.Value;
            }
            return num;
        }

        /// <summary>
        /// The instrument step becomes the minimum and the rounding grid. The increment is the step
        /// times PriceIncKoef, and the Ctrl and Alt increments are the step times their own
        /// factors: step 0.01 with PriceIncCtrl 10 gives 0.1. Instrument type settings must be
        /// present.
        /// </summary>
        private static void ConfigureNumeric(AdvancedNumeric numeric, bool offsetMode, Instrument2 instrument) {
            int num = 0;
            decimal num2 = default(decimal);
            Utils.GetNumericSettings(instrument, out num, out num2, offsetMode, -1.0, -1, -1, -1, -1.0, -1, null);
            decimal num3 = num2 * instrument.getInstrumentTypeSettings().PriceIncCtrl;
            decimal num4 = num2 * instrument.getInstrumentTypeSettings().PriceIncAlt;
            decimal priceIncKoef = instrument.getInstrumentTypeSettings().PriceIncKoef;
            numeric.DecimalPlaces = num;
            numeric.Minimum = num2;
            numeric.Increment = num2 * priceIncKoef;
            numeric.Maximum = 9999999999m;
            numeric.CtrlInc = num3;
            numeric.AltInc = num4;
            numeric.RoundToValue = num2;
        }

        /// <summary>
        /// Inverse of GetScaledNumericValue: 250 with point size 0.01 is shown as 2.5. It returns
        /// whatever SetNumericValue reports, and skips the pips check that the reader applies.
        /// </summary>
        public static bool SetScaledNumericValue(NumericUpDown numeric, decimal dec, bool offsetMode, double? pointSize) {
            decimal value = dec;
            if (offsetMode && pointSize != null && Utils.OffsetViewMode == OffsetModeView.Points) {
                value *= (decimal)pointSize.Value;
            }
            return AdvancedNumeric.SetNumericValue(numeric, value);
        }

        /// <summary>
        /// Disposes the designer component container before the base control releases its children.
        /// </summary>
        protected override void Dispose(bool disposing) {
            if (disposing && this.components != null) {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the child controls and applies placeholder sizes, texts and ranges; the
        /// constructor, ConfigureNumeric and UpdateControls later replace the ranges and bounds.
        /// slNumeric and tpNumeric are not added to Controls here, because they are shown through
        /// their activation panels.
        /// </summary>
        private void InitializeComponent() {
            this.slEnabilityControl = new ActivatingPanel();
            this.tpEnabilityControl = new ActivatingPanel();
            this.tpNumeric = new AdvancedNumeric();
            this.slLabel = new AdvancedLabel();
            this.slLimitLabel = new AdvancedLabel();
            this.tpLabel = new AdvancedLabel();
            this.slPriceRiskLabel = new AdvancedLabel();
            this.slPriceRiskPriceLabel = new AdvancedLabel();
            this.slPriceRiskRiskLabel = new AdvancedLabel();
            this.tpPriceRiskRiskLabel = new AdvancedLabel();
            this.tpPriceRiskPriceLabel = new AdvancedLabel();
            this.tpPriceRiskLabel = new AdvancedLabel();
            this.slNumeric = new SpreadNumericBox();
            this.slLimitNumeric = new NumericInput();
            this.breakevenLabel = new AdvancedLabel();
            this.breakevenButton = new AdvancedButton();
            this.breakevenCurrentPrice = new AdvancedLabel();
            ((ISupportInitialize)this.tpNumeric).BeginInit();
            base.SuspendLayout();
            this.breakevenLabel.CustomBackColor = Color.Empty;
            this.breakevenLabel.CustomForeColor = Color.Empty;
            this.breakevenLabel.CustomShadowColor = Color.Empty;
            this.breakevenLabel.Location = new Point(16, 43);
            this.breakevenLabel.Name = "breakevenLabel";
            this.breakevenLabel.ShowToolTip = false;
            this.breakevenLabel.Size = new Size(41, 13);
            this.breakevenLabel.TabIndex = 4;
            this.breakevenLabel.Text = "breakevenLabel";
            this.breakevenLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.breakevenLabel.TextAlignment = StringAlignment.Near;
            this.breakevenLabel.TextLineAlignment = StringAlignment.Center;
            this.breakevenCurrentPrice.CustomBackColor = Color.Empty;
            this.breakevenCurrentPrice.CustomForeColor = Color.Empty;
            this.breakevenCurrentPrice.CustomShadowColor = Color.Empty;
            this.breakevenCurrentPrice.Location = new Point(16, 43);
            this.breakevenCurrentPrice.Name = "breakevenCurrentPrice";
            this.breakevenCurrentPrice.ShowToolTip = false;
            this.breakevenCurrentPrice.Size = new Size(41, 13);
            this.breakevenCurrentPrice.TabIndex = 4;
            this.breakevenCurrentPrice.Text = "breakevenCurrentPrice";
            this.breakevenCurrentPrice.TextAlign = ContentAlignment.MiddleLeft;
            this.breakevenCurrentPrice.TextAlignment = StringAlignment.Near;
            this.breakevenCurrentPrice.TextLineAlignment = StringAlignment.Center;
            this.breakevenButton.AdvancedButtonStyle = AdvancedButtonStyle.ControlButton;
            this.slEnabilityControl.ContentWidth = 0;
            this.slEnabilityControl.Content = null;
            this.slEnabilityControl.Location = new Point(109, 35);
            this.slEnabilityControl.Name = "slEnabilityControl";
            this.slEnabilityControl.Size = new Size(150, 39);
            this.slEnabilityControl.TabIndex = 13;
            this.slEnabilityControl.ActivationButton.Text = "SL";
            this.slEnabilityControl.ActivationButton.TooltipDirection = TooltipDirection2.Bottom;
            this.tpEnabilityControl.ContentWidth = 0;
            this.tpEnabilityControl.Content = null;
            this.tpEnabilityControl.Location = new Point(109, 156);
            this.tpEnabilityControl.Name = "tpEnabilityControl";
            this.tpEnabilityControl.Size = new Size(150, 40);
            this.tpEnabilityControl.TabIndex = 12;
            this.tpEnabilityControl.ActivationButton.Text = "TP";
            this.tpEnabilityControl.ActivationButton.TooltipDirection = TooltipDirection2.Bottom;
            this.tpNumeric.AltInc = 1m;
            this.tpNumeric.Coefficient = 1m;
            this.tpNumeric.CorrectValue = true;
            this.tpNumeric.CtrlInc = 1m;
            this.tpNumeric.CustomForeColor = Color.Empty;
            this.tpNumeric.EvenOddMode = EvenOddMode.None;
            this.tpNumeric.Increment = 1m;
            this.tpNumeric.Location = new Point(93, 124);
            this.tpNumeric.LocationStyle = AdvancedButtonGroupLocation.None;
            this.tpNumeric.Maximum = 100m;
            this.tpNumeric.Minimum = 0m;
            this.tpNumeric.Name = "tpNumeric";
            this.tpNumeric.Size = new Size(120, 30);
            this.tpNumeric.TabIndex = 3;
            this.tpNumeric.ThousandsSeparator = true;
            this.tpNumeric.ValueDescription = null;
            this.tpNumericInput = new NumericInput(this.tpNumeric);
            this.slLabel.CustomBackColor = Color.Empty;
            this.slLabel.CustomForeColor = Color.Empty;
            this.slLabel.CustomShadowColor = Color.Empty;
            this.slLabel.Location = new Point(16, 43);
            this.slLabel.Name = "slLabel";
            this.slLabel.ShowToolTip = false;
            this.slLabel.Size = new Size(41, 13);
            this.slLabel.TabIndex = 4;
            this.slLabel.Text = "slLabel";
            this.slLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.slLabel.TextAlignment = StringAlignment.Near;
            this.slLabel.TextLineAlignment = StringAlignment.Center;
            this.slLimitLabel.CustomBackColor = Color.Empty;
            this.slLimitLabel.CustomForeColor = Color.Empty;
            this.slLimitLabel.CustomShadowColor = Color.Empty;
            this.slLimitLabel.Location = new Point(16, 43);
            this.slLimitLabel.Name = "slLimitLabel";
            this.slLimitLabel.ShowToolTip = false;
            this.slLimitLabel.Size = new Size(41, 13);
            this.slLimitLabel.TabIndex = 4;
            this.slLimitLabel.Text = "slLimitLabel";
            this.slLimitLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.slLimitLabel.TextAlignment = StringAlignment.Near;
            this.slLimitLabel.TextLineAlignment = StringAlignment.Center;
            this.tpLabel.CustomBackColor = Color.Empty;
            this.tpLabel.CustomForeColor = Color.Empty;
            this.tpLabel.CustomShadowColor = Color.Empty;
            this.tpLabel.Location = new Point(14, 159);
            this.tpLabel.Name = "tpLabel";
            this.tpLabel.ShowToolTip = false;
            this.tpLabel.Size = new Size(43, 13);
            this.tpLabel.TabIndex = 5;
            this.tpLabel.Text = "tpLabel";
            this.tpLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.tpLabel.TextAlignment = StringAlignment.Near;
            this.tpLabel.TextLineAlignment = StringAlignment.Center;
            this.slPriceRiskLabel.CustomBackColor = Color.Empty;
            this.slPriceRiskLabel.CustomForeColor = Color.Empty;
            this.slPriceRiskLabel.CustomShadowColor = Color.Empty;
            this.slPriceRiskLabel.Location = new Point(14, 94);
            this.slPriceRiskLabel.Name = "slPriceRiskLabel";
            this.slPriceRiskLabel.ShowToolTip = false;
            this.slPriceRiskLabel.Size = new Size(86, 13);
            this.slPriceRiskLabel.TabIndex = 6;
            this.slPriceRiskLabel.Text = "slPriceRiskLabel";
            this.slPriceRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.slPriceRiskLabel.TextAlignment = StringAlignment.Near;
            this.slPriceRiskLabel.TextLineAlignment = StringAlignment.Center;
            this.slPriceRiskPriceLabel.CustomBackColor = Color.Empty;
            this.slPriceRiskPriceLabel.CustomForeColor = Color.Empty;
            this.slPriceRiskPriceLabel.CustomShadowColor = Color.Empty;
            this.slPriceRiskPriceLabel.Location = new Point(170, 94);
            this.slPriceRiskPriceLabel.Name = "slPriceRisk_PriceLabel";
            this.slPriceRiskPriceLabel.ShowToolTip = false;
            this.slPriceRiskPriceLabel.Size = new Size(116, 13);
            this.slPriceRiskPriceLabel.TabIndex = 8;
            this.slPriceRiskPriceLabel.Text = "0";
            this.slPriceRiskPriceLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.slPriceRiskPriceLabel.TextAlignment = StringAlignment.Near;
            this.slPriceRiskPriceLabel.TextLineAlignment = StringAlignment.Center;
            this.slPriceRiskPriceLabel.WordWrap = false;
            this.slPriceRiskRiskLabel.CustomBackColor = Color.Empty;
            this.slPriceRiskRiskLabel.CustomForeColor = Color.Empty;
            this.slPriceRiskRiskLabel.CustomShadowColor = Color.Empty;
            this.slPriceRiskRiskLabel.Location = new Point(106, 94);
            this.slPriceRiskRiskLabel.Name = "slPriceRisk_RiskLabel";
            this.slPriceRiskRiskLabel.ShowToolTip = false;
            this.slPriceRiskRiskLabel.Size = new Size(113, 13);
            this.slPriceRiskRiskLabel.TabIndex = 7;
            this.slPriceRiskRiskLabel.Text = "0";
            this.slPriceRiskRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.slPriceRiskRiskLabel.TextAlignment = StringAlignment.Near;
            this.slPriceRiskRiskLabel.TextLineAlignment = StringAlignment.Center;
            this.slPriceRiskRiskLabel.WordWrap = false;
            this.tpPriceRiskRiskLabel.CustomBackColor = Color.Empty;
            this.tpPriceRiskRiskLabel.CustomForeColor = Color.Empty;
            this.tpPriceRiskRiskLabel.CustomShadowColor = Color.Empty;
            this.tpPriceRiskRiskLabel.Location = new Point(106, 216);
            this.tpPriceRiskRiskLabel.Name = "tpPriceRisk_RiskLabel";
            this.tpPriceRiskRiskLabel.ShowToolTip = false;
            this.tpPriceRiskRiskLabel.Size = new Size(115, 13);
            this.tpPriceRiskRiskLabel.TabIndex = 10;
            this.tpPriceRiskRiskLabel.Text = "0";
            this.tpPriceRiskRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.tpPriceRiskRiskLabel.TextAlignment = StringAlignment.Near;
            this.tpPriceRiskRiskLabel.TextLineAlignment = StringAlignment.Center;
            this.tpPriceRiskRiskLabel.WordWrap = false;
            this.tpPriceRiskPriceLabel.CustomBackColor = Color.Empty;
            this.tpPriceRiskPriceLabel.CustomForeColor = Color.Empty;
            this.tpPriceRiskPriceLabel.CustomShadowColor = Color.Empty;
            this.tpPriceRiskPriceLabel.Location = new Point(170, 216);
            this.tpPriceRiskPriceLabel.Name = "tpPriceRisk_PriceLabel";
            this.tpPriceRiskPriceLabel.ShowToolTip = false;
            this.tpPriceRiskPriceLabel.Size = new Size(118, 13);
            this.tpPriceRiskPriceLabel.TabIndex = 11;
            this.tpPriceRiskPriceLabel.Text = "0";
            this.tpPriceRiskPriceLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.tpPriceRiskPriceLabel.TextAlignment = StringAlignment.Near;
            this.tpPriceRiskPriceLabel.TextLineAlignment = StringAlignment.Center;
            this.tpPriceRiskPriceLabel.WordWrap = false;
            this.tpPriceRiskLabel.CustomBackColor = Color.Empty;
            this.tpPriceRiskLabel.CustomForeColor = Color.Empty;
            this.tpPriceRiskLabel.CustomShadowColor = Color.Empty;
            this.tpPriceRiskLabel.Location = new Point(14, 216);
            this.tpPriceRiskLabel.Name = "tpPriceRiskLabel";
            this.tpPriceRiskLabel.ShowToolTip = false;
            this.tpPriceRiskLabel.Size = new Size(88, 13);
            this.tpPriceRiskLabel.TabIndex = 9;
            this.tpPriceRiskLabel.Text = "tpPriceRiskLabel";
            this.tpPriceRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.tpPriceRiskLabel.TextAlignment = StringAlignment.Near;
            this.tpPriceRiskLabel.TextLineAlignment = StringAlignment.Center;
            this.slNumeric.SetAltInc(1m);
            this.slNumeric.SetCoefficient(1m);
            this.slNumeric.SetDecimalPlaces(0);
            this.slNumeric.Font = new Font("Tahoma", 11.25f, FontStyle.Regular, GraphicsUnit.Pixel);
            this.slNumeric.SetIncrement(1m);
            this.slNumeric.Location = new Point(109, 6);
            this.slNumeric.SetMaximum(100m);
            this.slNumeric.SetMinimum(0m);
            this.slNumeric.Name = "slNumeric";
            this.slNumeric.SetRoundToValue(1m);
            this.slNumeric.SetShowTrailingStop(true);
            this.slNumeric.SetShowUpDownButtons(false);
            this.slNumeric.TabIndex = 14;
            this.slNumeric.SetThousandsSeparator(true);
            this.slNumeric.SetValue(0m);
            this.slNumeric.SetValueDescription(null);
            this.slLimitNumeric.SetAltInc(1m);
            this.slLimitNumeric.SetCoefficient(1m);
            this.slLimitNumeric.SetDecimalPlaces(0);
            this.slLimitNumeric.SetIncrement(1m);
            this.slLimitNumeric.Location = new Point(109, 6);
            this.slLimitNumeric.SetMaximum(100m);
            this.slLimitNumeric.SetMinimum(0m);
            this.slLimitNumeric.Name = "slLimitNumeric";
            this.slLimitNumeric.SetRoundToValue(1m);
            this.slLimitNumeric.TabIndex = 15;
            this.slLimitNumeric.SetThousandsSeparator(true);
            this.slLimitNumeric.SetValue(0m);
            this.slLimitNumeric.SetValueDescription(null);
            base.AutoScaleDimensions = new SizeF(6f, 13f);
            base.AutoScaleMode = AutoScaleMode.Font;
            base.Controls.Add(this.tpEnabilityControl);
            base.Controls.Add(this.tpPriceRiskRiskLabel);
            base.Controls.Add(this.tpPriceRiskPriceLabel);
            base.Controls.Add(this.tpPriceRiskLabel);
            base.Controls.Add(this.slPriceRiskRiskLabel);
            base.Controls.Add(this.slPriceRiskPriceLabel);
            base.Controls.Add(this.slPriceRiskLabel);
            base.Controls.Add(this.tpLabel);
            base.Controls.Add(this.slLabel);
            base.Controls.Add(this.slLimitLabel);
            base.Controls.Add(this.slEnabilityControl);
            base.Controls.Add(this.slLimitNumeric);
            base.Controls.Add(this.breakevenButton);
            base.Controls.Add(this.breakevenCurrentPrice);
            base.Controls.Add(this.breakevenLabel);
            base.Name = "SLTPControl";
            base.Size = new Size(269, 268);
            ((ISupportInitialize)this.tpNumeric).EndInit();
            base.ResumeLayout(false);
            base.PerformLayout();
        }
    }
}
