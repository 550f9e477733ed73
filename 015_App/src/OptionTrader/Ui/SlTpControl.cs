/*
 * Edits stop-loss, stop-loss-limit and take-profit levels for an order entry, either as absolute
 * prices or as offsets from a base price. Each numeric edit stores a rounded value in slValue,
 * slLimitValue or tpValue, recomputes the matching offset field and redraws the risk labels
 * through UpdateRiskInfo. Setters such as Instrument, BasePrice and OrderType reconfigure
 * precision, bounds and offsets, so the instrument has to be set before defaults are applied.
 * BuildOrderValues and GetSlTpHolder turn the stored state into validation input and persisted
 * order values. OnQuote only raises a flag, and the next Tick does the refresh work.
 */
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using CustomControls;
using Helpers;
using Menus;
using OrderEntry;
using OrderModel;
using Resources;
using StopLevelMode;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using TradingModel;
using Validation;
using AdvancedStyle = com.TalnoNor.Trading.controls.AdvancedStyle;

namespace OptionTrader.Ui
{
    public partial class SlTpControl : UserControl, IPropertyHolder, ILocalizable
    {
        /// <summary>
        /// Subscribers are forwarded to OnUpdateOrderParams. UpdateInfo and TrailingCheckedChanged
        /// raise it after offsets or the trailing mode change, so listeners can re-read the order
        /// parameters.
        /// </summary>
        public event Action UpdateOrderParamsChanged
        {
            add
            {
                OnUpdateOrderParams += value;
            }
            remove
            {
                OnUpdateOrderParams -= value;
            }
        }

        /// <summary>
        /// Raised as the last step of SlEnabilityChanged, after breakeven, offsets, bounds, risk
        /// text and the border already reflect the new SL checkbox state.
        /// </summary>
        public event Action SLCheckedChanged
        {
            add
            {
                OnSLCheckedChanged += value;
            }
            remove
            {
                OnSLCheckedChanged -= value;
            }
        }

        /// <summary>
        /// Raised as the last step of TpEnabilityChanged, after bounds, risk text and the TP border
        /// already reflect the new checkbox state.
        /// </summary>
        public event Action TPCheckedChanged
        {
            add
            {
                OnTPCheckedChanged += value;
            }
            remove
            {
                OnTPCheckedChanged -= value;
            }
        }

        public Instrument Instrument
        {
            get
            {
                return instrument;
            }
            set
            {
                // The comparison is by reference, so assigning the same instance skips the
                // reconfiguration. ConfigureNumerics(All) would otherwise reset the numerics to
                // their minimum for types 10076 and 10034.
                if (!ReferenceEquals(instrument, value))
                {
                    instrument = value;
                    // ConfigureNumerics returns at once unless the instrument is a
                    // TradableInstrument. For other kinds the numerics keep their old precision
                    // while the three offsets below are still recomputed, and each of them calls
                    // UpdateInfo.
                    ConfigureNumerics(UpdateDefaults.All);
                    UpdateSLOffset(true);
                    UpdateSLLimitOffset(true);
                    UpdateTPOffset(true);
                }
            }
        }

        public virtual Account Account
        {
            get
            {
                return account;
            }
            set
            {
                // There is no equality check. Every assignment goes through UpdateInfo, which
                // flags a pending quote refresh and raises OnUpdateOrderParams.
                account = value;
                UpdateInfo();
            }
        }

        public int Operation
        {
            get
            {
                return operation;
            }
            set
            {
                // A change only re-runs NumericLimit, because the SL and TP bounds lie on opposite
                // sides of the boundaries for operations 10000 and 10001. The stored offsets are
                // recomputed on the next value or base-price change.
                if (operation != value)
                {
                    operation = value;
                    NumericLimit();
                }
            }
        }

        public int OrderType
        {
            get
            {
                return orderType;
            }
            set
            {
                if (orderType != value)
                {
                    // Numerics are reconfigured only when switching into or out of type 10076 or 10034.
                    // These types change IsOffsetMode, and ConfigureNumerics resets the fields to
                    // their minimum for them.
                    bool num = value == 10076 || orderType == 10076 || value == 10034 || orderType == 10034;
                    orderType = value;
                    if (num)
                    {
                        ConfigureNumerics(UpdateDefaults.All);
                    }
                    // Risk text and labels are refreshed on every type change, because
                    // IsOffsetMode and the texts in Localize depend on OrderType even when the
                    // numerics are not reconfigured.
                    UpdateRiskInfo();
                    Localize();
                }
            }
        }

        public decimal BasePrice
        {
            get
            {
                return basePrice;
            }
            set
            {
                if (basePrice != value)
                {
                    // Limits and all three offsets are recomputed because basePrice feeds offset
                    // conversion, NumericLimit and the price-mode distances.
                    basePrice = value;
                    NumericLimit();
                    UpdateSLOffset(true);
                    UpdateSLLimitOffset(true);
                    UpdateTPOffset(true);
                }
            }
        }

        public decimal AltBasePrice
        {
            get
            {
                return altBasePrice;
            }
            set
            {
                if (altBasePrice != value)
                {
                    // altBasePrice is the reference price for type 10073 in CurrentPrice and
                    // TrailingCheckedChanged. It is passed along with basePrice everywhere else,
                    // so it gets the same refresh.
                    altBasePrice = value;
                    NumericLimit();
                    UpdateSLOffset(true);
                    UpdateSLLimitOffset(true);
                    UpdateTPOffset(true);
                }
            }
        }

        /// <summary>
        /// This is the reference price for turning SL offsets into prices. Type 10031 with a valid
        /// quote takes the account-adjusted ask for operation 10000 and the bid otherwise, spread
        /// included. Type 10073 uses altBasePrice and every other type uses basePrice.
        /// </summary>
        private double CurrentPrice
        {
            get
            {
                Quote1Message lastValidQuote = instrument.GetLastValidQuote(OrderType);
                // The quote is fetched for every type but read only for 10031. A 10031 order with
                // no valid quote falls through to basePrice.
                if (lastValidQuote != null && OrderType == 10031)
                {
                    double result;
                    if (Operation == 10000)
                    {
                        result = lastValidQuote.AskSpread(Account, instrument, true);
                    }
                    else
                    {
                        result = lastValidQuote.BidSpread(Account, instrument, true);
                    }
                    return result;
                }
                if (OrderType == 10073)
                {
                    return (double)altBasePrice;
                }
                return (double)basePrice;
            }
        }

        public ProductType ProductKind
        {
            get
            {
                return productKind;
            }
            set
            {
                if (productKind != value)
                {
                    // The product kind is only an input to the risk calculation, so a change just
                    // refreshes the risk labels.
                    productKind = value;
                    UpdateRiskInfo();
                }
            }
        }

        public bool IsOffsetMode
        {
            get
            {
                // priceModeOnly overrides everything, so the control never shows offsets.
                if (priceModeOnly)
                {
                    return false;
                }
                // Offsets are used when forced, when the application default is offset mode, or
                // for type 10076. Otherwise only type 10034 gives offset mode. Example: default
                // off, not forced, type 10031 gives false, and type 10034 gives true.
                if (!forceOffsetMode && !Utils.IsOffsetModeDefault() && OrderType != 10076)
                {
                    return OrderType == 10034;
                }
                return true;
            }
        }

        public virtual bool SL_ShowActivatingButton
        {
            get
            {
                return slEnabilityControl.ShowActivatingButton;
            }
            set
            {
                slEnabilityControl.ShowActivatingButton = value;
            }
        }

        /// <summary>
        /// These color properties write straight to the caption labels. The risk value labels are
        /// colored separately by UpdateRiskColors from the sign of their text.
        /// </summary>
        public Color SLLabelColor
        {
            get
            {
                return slLabel.CustomForeColor;
            }
            set
            {
                slLabel.CustomForeColor = value;
            }
        }

        public Color SLLimitLabelColor
        {
            get
            {
                return slLimitLabel.CustomForeColor;
            }
            set
            {
                slLimitLabel.CustomForeColor = value;
            }
        }

        public Color SLRiskLabelColor
        {
            get
            {
                return slPriceRiskLabel.CustomForeColor;
            }
            set
            {
                slPriceRiskLabel.CustomForeColor = value;
            }
        }

        /// <summary>
        /// The SL border logic reads this validity. It reflects the inner numeric's own range
        /// check, not the slMinimum and slMaximum bounds that ProcessCustomErrors checks.
        /// </summary>
        public bool IsSLNumericValid => slNumeric.GetNumeric().CorrectValue;

        /// <summary>
        /// The flag lives in the checkbox itself. Setting it goes through the checkbox whose
        /// CheckedChanged the constructor wires to SlEnabilityChanged, with its full refresh chain
        /// and the SLCheckedChanged event.
        /// </summary>
        public bool SLEnabled
        {
            get
            {
                return slEnabilityControl.EnableCheckBox.Checked;
            }
            set
            {
                slEnabilityControl.EnableCheckBox.Checked = value;
            }
        }

        public bool IsTPNumericValid => tpNumeric.CorrectValue;

        public bool TPEnabled
        {
            get
            {
                return tpEnabilityControl.EnableCheckBox.Checked;
            }
            set
            {
                tpEnabilityControl.EnableCheckBox.Checked = value;
            }
        }

        /// <summary>
        /// Reads the trailing toggle on the SL combo, not breakevenButton. Throughout this class a
        /// checked toggle gives the SL fields offset meaning even when IsOffsetMode is false.
        /// </summary>
        public bool BreakevenChecked
        {
            get
            {
                return slNumeric.GetTrailingButton().Checked;
            }
            set
            {
                slNumeric.GetTrailingButton().Checked = value;
            }
        }

        public bool BreakevenEnabled
        {
            get
            {
                return slNumeric.GetTrailingButton().Enabled;
            }
            set
            {
                slNumeric.GetTrailingButton().Enabled = value;
            }
        }

        public bool BreakevenVisible
        {
            get
            {
                return breakevenVisible;
            }
            set
            {
                // Stored only. UpdateControls reads it to decide whether the breakeven row is laid
                // out.
                breakevenVisible = value;
            }
        }

        public double BreakevenPrice
        {
            get
            {
                return breakevenPrice;
            }
            set
            {
                // The formatted price is shown beside breakevenButton. UpdateBreakeven tests
                // quotes against this value, and CalculateBreakevenOffset measures the distance
                // from it.
                breakevenPrice = value;
                breakevenCurrentPrice.Text = instrument.formatPrice(value, true);
            }
        }

        /// <summary>
        /// Reflects breakevenButton, which is separate from BreakevenChecked (the trailing toggle).
        /// OnBreakevenCheckedChanged and TrailingCheckedChanged keep the two from both staying
        /// checked.
        /// </summary>
        public bool BreakevenAvailable => breakevenButton.Checked;

        public ArrayList OrderLevels
        {
            get
            {
                return orderLevels;
            }
            set
            {
                // The levels go into the offset coefficient for bounds and open price, so an
                // assignment refreshes limits and all offsets the same way BasePrice does.
                orderLevels = value;
                NumericLimit();
                UpdateSLOffset(true);
                UpdateSLLimitOffset(true);
                UpdateTPOffset(true);
            }
        }

        private bool SLLimitAllowed
        {
            get
            {
                // A trailing SL never carries a limit, which matches BuildOrderValues sending NaN
                // for the limit offset while trailing.
                if (BreakevenChecked)
                {
                    return false;
                }
                if (editedOrder != null)
                {
                    // An edited order that already has an SL limit keeps it whatever the global
                    // switch says.
                    if (editedOrder.HasStopLossLimit)
                    {
                        return true;
                    }
                    // For a position, a limit is allowed only when its existing stop-loss order
                    // has type 10034, and then only if the global switch allows it.
                    if (editedOrder is IPosition position && position.GetStopLoss() != null)
                    {
                        if (position.GetStopLoss().GetOrderType() != 10034)
                        {
                            return false;
                        }
                        return Utils.AllowStopLossLimit;
                    }
                    // For an order with a numeric SL limit price, a limit is allowed only in
                    // Trailing SL mode, again subject to the global switch. New orders and every
                    // other case fall back to the global switch alone.
                    if (editedOrder is Order order && !double.IsNaN(order.GetSLLimitPrice()))
                    {
                        if (order.GetSLMode() != StopLevelType.Trailing)
                        {
                            return false;
                        }
                        return Utils.AllowStopLossLimit;
                    }
                }
                return Utils.AllowStopLossLimit;
            }
        }

        /// <summary>
        /// Virtual with a fixed Default value, which derived controls can override.
        /// </summary>
        public virtual ProtectiveOrdersKind ProtectiveOrdersMode => ProtectiveOrdersKind.Default;

        public bool CustomTriggerAllowed
        {
            get
            {
                // Three conditions must all hold: the local flag, the user-level permission and an
                // instrument that allows custom trigger prices. A null instrument gives false.
                // When this is false, trigger choices are left out of validation, bounds, risk and
                // the holder.
                if (customTriggerAllowed && SLTPTriggerParameters.IsAllowedForUser)
                {
                    return instrument?.IsAllowCustomSLTPTriggerPrice == true;
                }
                return false;
            }
            set
            {
                customTriggerAllowed = value;
            }
        }

        public bool TriggerVisible
        {
            get
            {
                // The local flag is combined with the global order-entry visibility.
                // UpdateControls also requires CustomTriggerAllowed before it shows a trigger row.
                if (triggerVisible)
                {
                    return SLTPTriggerParameters.IsVisibleInOE;
                }
                return false;
            }
            set
            {
                triggerVisible = value;
            }
        }

        public bool ReadOnlyMode
        {
            // Write-only. It locks only the two enability controls and leaves the numerics and
            // breakeven button as they are.
            set
            {
                slEnabilityControl.ReadOnly = value;
                tpEnabilityControl.ReadOnly = value;
            }
        }

        public bool TrailingEnabled
        {
            get
            {
                // TrailingCheckedChanged reads this to decide whether an edited position's
                // existing stop-loss prices seed the SL fields when trailing is switched off.
                return slNumeric.GetTrailingEnabled();
            }
            set
            {
                slNumeric.SetTrailingEnabled(value);
            }
        }

        public void SetInfoText(string text)
        {
            // The same hint text goes to all three inner numerics.
            slNumeric.GetNumeric().OnFocusedInfoText = text;
            tpNumeric.OnFocusedInfoText = text;
            slLimitNumeric.Numeric.OnFocusedInfoText = text;
        }

        public SlTpControl()
        {
            // These flags are set before InitializeComponent. showRiskInfo gates the risk rows in
            // UpdateControls, and validateRules is passed to the validator.
            showRiskInfo = true;
            validateRules = true;
            InitializeComponent();
            // SL and TP bounds start at zero. ConfigureNumerics and NumericLimit fill them once an
            // instrument and an enable state exist.
            slMaximum = (tpMaximum = decimal.Zero);
            slMinimum = (tpMinimum = decimal.Zero);
            slEnabilityControl.BoundControl = slNumeric;
            // The value and enable handlers are attached only after InitializeComponent, so the
            // initial SetValue(0) calls made there do not reach them.
            slEnabilityControl.EnableCheckBox.CheckedChanged += SlEnabilityChanged;
            // The large maximum replaces the designer maximum of 100, leaving price and offset
            // values unbounded at the numeric level. Real bounds live in slMaximum and tpMaximum.
            slNumeric.SetMaximum(new decimal(9999999999L));
            slNumeric.AddEnterHandler(SlNumericEntered);
            slNumeric.AddLeaveHandler(SlNumericLeft);
            slNumeric.GetTrailingButton().AutoCheckOnClick = true;
            slNumeric.GetTrailingButton().ImageAlign = ContentAlignment.MiddleCenter;
            // Each toggle of the trailing button goes through TrailingCheckedChanged, which
            // converts the SL value between price and offset meaning.
            slNumeric.GetTrailingButton().CheckedChanged += TrailingCheckedChanged;
            slNumeric.GetNumeric().TradingNumeric = true;
            slNumeric.GetNumeric().LocationStyle = AdvancedStyle.AdvancedButtonGroupLocation.RightQuarter;
            slNumeric.GetNumeric().ValueChanged += SlNumericValueChanged;
            slNumeric.GetNumeric().CorrectValueStateChanged += SlNumericCorrectValueChanged;
            slLimitNumeric.SetMaximum(new decimal(9999999999L));
            // The SL limit may be negative. In offset mode it is a signed distance from the SL
            // price, and BuildOrderValues negates the converted limit offset when slLimitValue is
            // below zero.
            slLimitNumeric.SetAllowNegative(true);
            // The new handler is combined with whatever handler the combo already holds, so the
            // combo's own value handling still runs.
            slLimitNumeric.SetValueChangedHandler((EventHandler)Delegate.Combine(slLimitNumeric.GetValueChangedHandler(), new EventHandler(SlLimitNumericValueChanged)));
            // The TP checkbox is bound to the combo wrapper, while value, focus and validity
            // events come from the inner tpNumeric.
            tpEnabilityControl.BoundControl = tpNumericCombo;
            tpEnabilityControl.EnableCheckBox.CheckedChanged += TpEnabilityChanged;
            tpNumeric.Maximum = new decimal(9999999999L);
            tpNumeric.TradingNumeric = true;
            tpNumeric.LocationStyle = AdvancedStyle.AdvancedButtonGroupLocation.Right;
            tpNumeric.ValueChanged += TpNumericValueChanged;
            tpNumeric.GotFocus += TpNumericGotFocus;
            tpNumeric.LostFocus += TpNumericLostFocus;
            tpNumeric.CorrectValueStateChanged += TpNumericCorrectValueChanged;
            breakevenButton.Click += OnBreakevenClick;
            breakevenButton.CheckedChanged += OnBreakevenCheckedChanged;
            // Applies theme colors and button images once at construction, using the same routine
            // as a later theme switch.
            ThemeChanged();
        }

        private void OnBreakevenCheckedChanged(object sender, EventArgs e)
        {
            // The handler may run off the UI thread. It reposts itself through BeginInvoke and
            // returns, so the control changes below always happen on the owning thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<object, EventArgs>(OnBreakevenCheckedChanged), sender, e);
                return;
            }
            // With breakeven on, the SL numeric is disabled because UpdateBreakeven writes the
            // value from quotes.
            slNumeric.GetNumeric().Enabled = !breakevenButton.Checked;
            // Breakeven and trailing exclude each other. Clearing the trailing toggle here fires
            // TrailingCheckedChanged, which in turn leaves breakevenButton unchecked.
            if (BreakevenChecked && breakevenButton.Checked)
            {
                BreakevenChecked = false;
            }
        }

        private void OnBreakevenClick(object sender, EventArgs e)
        {
            // In offset mode a click toggles breakevenButton, and with an instrument
            // UpdateBreakeven writes the SL offset from the latest quote.
            if (IsOffsetMode)
            {
                breakevenButton.Checked = !breakevenButton.Checked;
                if (instrument != null)
                {
                    UpdateBreakeven();
                    return;
                }
            }
            else
            {
                // In price mode the button is not toggled. Both SL fields receive BreakevenPrice
                // directly, or the computed offset when trailing is on. Example: BreakevenPrice
                // 1.2500 with trailing off sets both SL fields to 1.2500.
                decimal @decimal = (BreakevenChecked ? CalculateBreakevenOffset(Instrument.LastQuote, instrument) : ((decimal)BreakevenPrice));
                AdvancedStyle.AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), @decimal);
                AdvancedStyle.AdvancedNumeric.SetNumericValue(slLimitNumeric.Numeric, @decimal);
            }
        }

        public void ApplyStopLossHolder(SLTPHolder holder, decimal curPrice)
        {
            // The trailing toggle is set first, so the IsOffsetMode || BreakevenChecked tests
            // below choose offset scaling, and TrailingCheckedChanged has already reconfigured the
            // numerics before values are written.
            bool num = holder != null && !holder.IsSLEmpty();
            bool num2 = holder != null && !holder.IsTPEmpty();
            BreakevenChecked = holder != null && !holder.IsSLEmpty() && holder.IsTrailing();
            if (num)
            {
                double num3 = holder.SLValue;
                double num4 = holder.SLLimitValue;
                if (IsOffsetMode || BreakevenChecked)
                {
                    // With the ticks view and fractional ticks, holder offsets are ten times the
                    // shown value, the reverse of GetSlTpHolder. Example: SLValue 25 is shown as
                    // 2.5.
                    if (Utils.OffsetView == OffsetModeView.Ticks && Instrument.AllowUseFractinalTicksForForex)
                    {
                        num3 /= 10.0;
                    }
                    // SetScaledNumericValue also multiplies by PointSize in the points view, so
                    // the field shows the offset in price units.
                    SetScaledNumericValue(slNumeric.GetNumeric(), (decimal)num3, IsOffsetMode || BreakevenChecked, instrument?.PointSize);
                    // NaN means the holder has no SL limit, and the limit field keeps its current
                    // value.
                    if (!double.IsNaN(num4))
                    {
                        if (Utils.OffsetView == OffsetModeView.Ticks && Instrument.AllowUseFractinalTicksForForex)
                        {
                            num4 /= 10.0;
                        }
                        SetScaledNumericValue(slLimitNumeric.Numeric, (decimal)num4, IsOffsetMode || BreakevenChecked, instrument?.PointSize);
                    }
                }
                else
                {
                    AdvancedStyle.AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), num3);
                    if (!double.IsNaN(num4))
                    {
                        AdvancedStyle.AdvancedNumeric.SetNumericValue(slLimitNumeric.Numeric, num4);
                    }
                }
                // The enable flags are set after the values, so the checkbox handlers see the new
                // numbers when they recompute offsets and risk.
                SLEnabled = true;
            }
            else
            {
                SLEnabled = false;
            }
            if (num2)
            {
                double num5 = holder.TPValue;
                // TP scaling follows IsOffsetMode alone, because the trailing toggle affects only
                // the SL side.
                if (IsOffsetMode)
                {
                    if (Utils.OffsetView == OffsetModeView.Ticks && Instrument.AllowUseFractinalTicksForForex)
                    {
                        num5 /= 10.0;
                    }
                    SetScaledNumericValue(tpNumeric, (decimal)num5, IsOffsetMode, instrument?.PointSize);
                }
                else
                {
                    AdvancedStyle.AdvancedNumeric.SetNumericValue(tpNumeric, num5);
                }
                TPEnabled = true;
            }
            else
            {
                TPEnabled = false;
            }
        }

        public virtual void ApplyControlsParamsTable(Dictionary<string, ControlParam> controlsParams, decimal offsetSL, decimal? offsetSLL, decimal offsetTP, UpdateDefaults updateToDefaultValue, SLTPHolder holder)
        {
            // Precision and bounds are set before any value is written, so the values below are
            // applied against the current mode's increments and minimum.
            ConfigureNumerics(updateToDefaultValue);
            NumericLimit();
            // Holder values take precedence. Defaults from offsetSL and offsetSLL are used only
            // when the holder has no SL and the Offsets flag is set.
            if (holder != null && !double.IsNaN(holder.SLValue))
            {
                // An absolute holder restores raw prices. A missing limit copies the SL price, so
                // both fields agree.
                if (holder.SLMode == StopLevelType.Absolute)
                {
                    AdvancedStyle.AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), holder.SLValue);
                    AdvancedStyle.AdvancedNumeric.SetNumericValue(slLimitNumeric.Numeric, double.IsNaN(holder.SLLimitValue) ? holder.SLValue : holder.SLLimitValue);
                }
                else if (Utils.OffsetView == OffsetModeView.Ticks && Instrument.AllowUseFractinalTicksForForex)
                {
                    double num = holder.SLValue / 10.0;
                    double num2 = (double.IsNaN(holder.SLLimitValue) ? num : (holder.SLLimitValue / 10.0));
                    SetScaledNumericValue(slNumeric.GetNumeric(), (decimal)num, true, Instrument.PointSize);
                    SetScaledNumericValue(slLimitNumeric.Numeric, (decimal)num2, true, Instrument.PointSize);
                }
                else
                {
                    double num3 = holder.SLValue;
                    double num4 = (double.IsNaN(holder.SLLimitValue) ? num3 : holder.SLLimitValue);
                    SetScaledNumericValue(slNumeric.GetNumeric(), (decimal)num3, true, Instrument.PointSize);
                    SetScaledNumericValue(slLimitNumeric.Numeric, (decimal)num4, true, Instrument.PointSize);
                }
            }
            else if ((updateToDefaultValue & UpdateDefaults.Offsets) == UpdateDefaults.Offsets && instrument != null)
            {
                if (IsOffsetMode || BreakevenChecked)
                {
                    // The default SL offset is divided by ten under the ticks view with fractional
                    // ticks, matching how holder offsets are read. Without offsetSLL the limit
                    // repeats the SL offset.
                    decimal slOffsetValue = ((Utils.OffsetView == OffsetModeView.Ticks && Instrument.AllowUseFractinalTicksForForex) ? (offsetSL / 10m) : offsetSL);
                    decimal slLimitOffsetValue = slOffsetValue;
                    if (offsetSLL.HasValue)
                    {
                        slLimitOffsetValue = (Utils.OffsetView == OffsetModeView.Ticks && Instrument.AllowUseFractinalTicksForForex) ? (offsetSLL.Value / 10m) : offsetSLL.Value;
                    }
                    SetScaledNumericValue(slNumeric.GetNumeric(), slOffsetValue, IsOffsetMode || BreakevenChecked, Instrument.PointSize);
                    SetScaledNumericValue(slLimitNumeric.Numeric, slLimitOffsetValue, IsOffsetMode || BreakevenChecked, Instrument.PointSize);
                }
                else
                {
                    // Needs a "Price" entry whose value casts to double. The dictionary indexer
                    // throws KeyNotFoundException when that entry is absent.
                    decimal price = (decimal)(double)controlsParams["Price"].Value;
                    // The SL offset is negated for operation 10000 and kept positive otherwise,
                    // and CalculatePrice applies that signed offset to the price. Example: price
                    // 100, offsetSL 5, operation 10000 calls CalculatePrice(100, -5, true).
                    decimal slPrice = Instrument.CalculatePrice((double)price, offsetSL * (decimal)((operation == 10000) ? (-1) : 1), true);
                    decimal? slLimitPrice = null;
                    if (offsetSLL.HasValue)
                    {
                        // The limit price is measured from the SL price just computed, not from
                        // the entry price.
                        slLimitPrice = Instrument.CalculatePrice((double)slPrice, offsetSLL.Value * (decimal)((operation == 10000) ? (-1) : 1), true);
                    }
                    // A negative computed SL price is not shown. The field falls back to the entry
                    // price instead.
                    decimal slValueToSet = ((slPrice >= decimal.Zero) ? slPrice : price);
                    decimal slLimitValueToSet = slLimitPrice ?? slValueToSet;
                    AdvancedStyle.AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), slValueToSet);
                    AdvancedStyle.AdvancedNumeric.SetNumericValue(slLimitNumeric.Numeric, slLimitValueToSet);
                }
            }
            if (holder != null && !double.IsNaN(holder.TPValue))
            {
                if (holder.TPMode == StopLevelType.Absolute)
                {
                    AdvancedStyle.AdvancedNumeric.SetNumericValue(tpNumeric, holder.TPValue);
                }
                else
                {
                    decimal tpOffsetValue = ((Utils.OffsetView == OffsetModeView.Ticks && Instrument.AllowUseFractinalTicksForForex) ? ((decimal)holder.TPValue / 10m) : ((decimal)holder.TPValue));
                    SetScaledNumericValue(tpNumeric, tpOffsetValue, true, Instrument.PointSize);
                }
            }
            else if ((updateToDefaultValue & UpdateDefaults.Offsets) == UpdateDefaults.Offsets && instrument != null)
            {
                if (IsOffsetMode)
                {
                    decimal tpOffsetValue = ((Utils.OffsetView == OffsetModeView.Ticks && Instrument.AllowUseFractinalTicksForForex) ? (offsetTP / 10m) : offsetTP);
                    SetScaledNumericValue(tpNumeric, tpOffsetValue, IsOffsetMode, Instrument.PointSize);
                }
                else
                {
                    decimal price = (decimal)(double)controlsParams["Price"].Value;
                    // TP uses the opposite sign from SL, so the two defaults land on opposite
                    // sides of the entry price.
                    decimal tpPrice = Instrument.CalculatePrice((double)price, offsetTP * (decimal)((operation == 10000) ? 1 : (-1)), true);
                    decimal val = ((tpPrice >= 0) ? tpPrice : price);
                    AdvancedStyle.AdvancedNumeric.SetNumericValue(tpNumeric, val);
                }
            }
            // Rounding afterwards snaps divided or scaled values, such as 2.5 ticks, to the
            // increment set by ConfigureNumerics.
            slNumeric.GetNumeric().RoundToIncrement();
            slLimitNumeric.RoundToIncrement();
            tpNumeric.RoundToIncrement();
            // Trigger radios change only if controlsParams holds the trigger keys, as
            // LoadTriggerDefaults adds them. Either way, slTrigger and tpTrigger are re-read from
            // the radios.
            ApplyTriggerDefaults(controlsParams);
        }

        public virtual string CheckSLTPOrderParams()
        {
            // The validator works from the same offsets the order would carry, so validation and
            // submission cannot disagree on the numbers.
            SlTpOrderValues values = BuildOrderValues();
            SlTpValidator validator = new SlTpValidator();
            validator.SetInstrument(instrument);
            validator.SetAccount(account);
            validator.SetOperation(operation);
            validator.SetOrderType(orderType);
            validator.SetTPOffset(values.TPOffset);
            // Trigger prices are passed as null unless custom triggers are allowed, matching how
            // GetSlTpHolder omits them.
            validator.SetSLTrigger(CustomTriggerAllowed ? new TriggerPrice?(slTrigger) : null);
            validator.SetSLOffset(values.SLOffset);
            validator.SetTPTrigger(CustomTriggerAllowed ? new TriggerPrice?(tpTrigger) : null);
            validator.SetValidateRules(validateRules);
            validator.SetSLEnabled(SLEnabled);
            validator.SetTPEnabled(TPEnabled);
            validator.SetIsPosition(editedOrder is IPosition);
            validator.SetIsTrailing(values.IsTrailing);
            // Cached risk is passed only where UpdateRiskInfo stores it: SL risk in plain price
            // mode, TP risk outside offset mode. In any other case the validator gets null.
            validator.SetSLRisk((SLEnabled && !IsOffsetMode && !BreakevenChecked) ? slRisk : null);
            validator.SetTPRisk((TPEnabled && !IsOffsetMode) ? tpRisk : null);
            // The edited order's activated-limit flag and whether it is a position both change
            // which rules the validator applies.
            validator.SetActivatedLimit(editedOrder != null && editedOrder.IsActivatedLimit);
            return validator.Check();
        }

        public SlTpOrderValues BuildOrderValues()
        {
            // Price-mode results hold distances between base price and entered price, as well as
            // the absolute prices. Offset-mode results hold offsets converted by
            // Utils.ConvertOffset. Fields not set in a branch keep their SlTpOrderValues defaults.
            SlTpOrderValues values = new SlTpOrderValues();
            decimal slBasePrice = default(decimal);
            decimal tpBasePrice = default(decimal);
            Quote1Message quote1Message = null;
            if (instrument != null)
            {
                quote1Message = instrument.LastQuote;
                // When the instrument has no last quote, the cache's last quote is used. The quote
                // is attached to the result only in price mode.
                if (quote1Message == null)
                {
                    quote1Message = Core.AppContext.GetInstance().Cache.GetLastQuote(instrument);
                }
            }
            int extremumDirection = Operation;
            // For an edited position the direction is flipped before it feeds IsSell: 10000
            // becomes 10001 and anything else becomes 10000.
            if (editedOrder != null && editedOrder is IPosition)
            {
                extremumDirection = ((Operation != 10000) ? 10000 : 10001);
            }
            // A missing bid or ask becomes 0 through ValidOrDefault, so without quotes the
            // coefficient sees zero prices.
            double bid = ((instrument != null) ? instrument.Level1.getBid(Account) : double.NaN);
            double ask = ((instrument != null) ? instrument.Level1.getAsk(Account) : double.NaN);
            OffsetCalculationParams calculationParams = new OffsetCalculationParams
            {
                IsSell = (extremumDirection == 10000),
                Bid = (decimal)Utils.ValidOrDefault(bid, 0.0),
                Ask = (decimal)Utils.ValidOrDefault(ask, 0.0),
                BasePrice = BasePrice,
                AltBasePrice = AltBasePrice,
                OrderLevels = orderLevels,
                Instrument = instrument
            };
            OffsetCoefficient coefficient = Core.AppContext.GetInstance().Cache.OffsetCoefficients.GetCoefficient(orderType);
            // An order type with a registered coefficient derives its open price from bid, ask,
            // base prices and levels. Otherwise basePrice is used for both sides.
            if (coefficient != null)
            {
                slBasePrice = (tpBasePrice = coefficient.GetOpenPrice(calculationParams));
            }
            else
            {
                slBasePrice = (tpBasePrice = basePrice);
            }
            if (CustomTriggerAllowed)
            {
                if (OrderType == 10031)
                {
                    // For type 10031 with custom triggers, the chosen quote side replaces the base
                    // price. SL takes the bid only when its trigger is Bid, and TP takes the ask
                    // only when its trigger is Ask.
                    slBasePrice = ((slTrigger == TriggerPrice.Bid) ? calculationParams.Bid : calculationParams.Ask);
                    tpBasePrice = ((tpTrigger == TriggerPrice.Ask) ? calculationParams.Ask : calculationParams.Bid);
                }
                values.SLTrigger = slTrigger;
                values.TPTrigger = tpTrigger;
            }
            // Both base prices are rounded to the instrument's point size. Without an instrument
            // they become 0.
            slBasePrice = ((instrument != null) ? instrument.RoundPriceToNearestPointSize((double)slBasePrice) : decimal.Zero);
            tpBasePrice = ((instrument != null) ? instrument.RoundPriceToNearestPointSize((double)tpBasePrice) : decimal.Zero);
            // The TP and SL offset blocks use different conditions. TP ignores the trailing
            // toggle, while SL is converted as an offset whenever trailing is on.
            if (IsOffsetMode || orderType == 10034 || orderType == 10076)
            {
                values.Quote = null;
                if (TPEnabled)
                {
                    // Type 10076 passes tpValue through untouched. Other types convert it, with
                    // the sign positive for operation 10000, the reverse of the SL sign.
                    values.TPOffset = ((orderType == 10076) ? ((double)tpValue) : ((double)Utils.ConvertOffset(instrument, Account, orderType, operation, basePrice, altBasePrice, tpValue * (decimal)((operation == 10000) ? 1 : (-1)), false, false)));
                }
                else
                {
                    values.TPOffset = double.NaN;
                }
            }
            if (IsOffsetMode || orderType == 10034 || orderType == 10076 || BreakevenChecked)
            {
                if (SLEnabled)
                {
                    if (orderType != 10076)
                    {
                        values.SLOffset = (double)Utils.ConvertOffset(instrument, Account, orderType, operation, basePrice, altBasePrice, slValue * (decimal)((operation != 10000) ? 1 : (-1)), true, false);
                        if (SLLimitAllowed)
                        {
                            // The limit offset is measured from the SL level, not the base price.
                            // Example: basePrice 100, operation 10000 and an SL offset of 2 give d
                            // = 98 before the limit value is converted relative to it.
                            decimal d = basePrice + (decimal)((operation == 10000) ? (-values.SLOffset) : values.SLOffset);
                            d = Utils.ConvertOffset(instrument, Account, orderType, operation, d, altBasePrice, slLimitValue, true, false);
                            // The converted limit offset is negated when slLimitValue is negative.
                            values.SLLimitOffset = ((slLimitValue < decimal.Zero) ? ((double)(-d)) : ((double)d));
                        }
                    }
                    else
                    {
                        // Type 10076 sends the raw field values as offsets, without conversion.
                        values.SLOffset = (double)slValue;
                        if (SLLimitAllowed)
                        {
                            values.SLLimitOffset = (double)slLimitValue;
                        }
                    }
                }
                else
                {
                    values.SLOffset = double.NaN;
                    values.SLLimitOffset = double.NaN;
                }
            }
            // In price mode each offset is the distance between the base price and the entered
            // level. Example: base 100, operation 10000, TP 105 and SL 97 give TPOffset 5 and
            // SLOffset 3, and an SL limit of 96.5 gives SLLimitOffset 0.5.
            if (!IsOffsetMode && orderType != 10034 && orderType != 10076)
            {
                values.Quote = quote1Message;
                if (TPEnabled)
                {
                    if (operation == 10000)
                    {
                        values.TPOffset = (double)(tpValue - tpBasePrice);
                    }
                    else
                    {
                        values.TPOffset = (double)(tpBasePrice - tpValue);
                    }
                }
                else
                {
                    values.TPOffset = double.NaN;
                }
                if (SLEnabled)
                {
                    // While trailing, slValue already holds an offset, so it is converted rather
                    // than subtracted, and no limit is sent. This is consistent with
                    // SLLimitAllowed being false while trailing.
                    if (BreakevenChecked)
                    {
                        values.SLOffset = (double)Utils.ConvertOffset(instrument, Account, orderType, operation, basePrice, altBasePrice, slValue * (decimal)((operation != 10000) ? 1 : (-1)), null, false);
                        values.SLLimitOffset = double.NaN;
                    }
                    else if (operation == 10000)
                    {
                        values.SLOffset = (double)(slBasePrice - slValue);
                        if (SLLimitAllowed)
                        {
                            values.SLLimitOffset = (double)(slValue - slLimitValue);
                        }
                    }
                    else
                    {
                        values.SLOffset = (double)(slValue - slBasePrice);
                        if (SLLimitAllowed)
                        {
                            values.SLLimitOffset = (double)(slLimitValue - slValue);
                        }
                    }
                }
                else
                {
                    values.SLOffset = double.NaN;
                    values.SLLimitOffset = double.NaN;
                }
            }
            // Trailing requires the toggle to be both enabled and checked. An absolute SL price is
            // added only in price mode and when not trailing.
            values.IsTrailing = BreakevenEnabled && BreakevenChecked;
            if (SLEnabled && !IsOffsetMode && !values.IsTrailing)
            {
                values.SLPrice = (double)slValue;
                if (SLLimitAllowed)
                {
                    values.SLLimitPrice = (double)slLimitValue;
                }
            }
            if (!IsOffsetMode && TPEnabled)
            {
                values.TPPrice = (double)tpValue;
            }
            return values;
        }

        public virtual SLTPHolder GetSlTpHolder()
        {
            // Everything below is gated by the account's FUNCTION_SLTP permission. Without it both
            // sides come back as NaN in Absolute mode, with no limit and no triggers.
            bool flag = Core.AppContext.GetInstance().Cache.IsFunctionAllowed("FUNCTION_SLTP", Account);
            // Offsets are scaled by ten under the ticks view with fractional ticks, the reverse of
            // the division done on load. Example: slValue 2.5 in offset mode is stored as 25.
            bool flag2 = (BreakevenChecked || IsOffsetMode) && Utils.OffsetView == OffsetModeView.Ticks && instrument.AllowUseFractinalTicksForForex;
            double num = (double)((!flag2) ? slValue : (slValue * 10m));
            double num2 = (double)((!flag2) ? slLimitValue : (slLimitValue * 10m));
            double num3 = (double)((IsOffsetMode && Utils.OffsetView == OffsetModeView.Ticks && instrument.AllowUseFractinalTicksForForex) ? (tpValue * 10m) : tpValue);
            bool num4 = SLEnabled && flag;
            bool flag3 = TPEnabled && flag;
            SLTPHolder sLTPHolder = new SLTPHolder();
            if (num4)
            {
                sLTPHolder.SLValue = num;
                // The SL mode is Trailing when the toggle is on, Offset in offset mode, and
                // Absolute otherwise. TP never becomes Trailing.
                sLTPHolder.SLMode = (BreakevenChecked ? StopLevelType.Trailing : (IsOffsetMode ? StopLevelType.Offset : StopLevelType.Absolute));
            }
            else
            {
                sLTPHolder.SLValue = double.NaN;
                sLTPHolder.SLMode = StopLevelType.Absolute;
            }
            if (flag3)
            {
                sLTPHolder.TPValue = num3;
                sLTPHolder.TPMode = (IsOffsetMode ? StopLevelType.Offset : StopLevelType.Absolute);
            }
            else
            {
                sLTPHolder.TPValue = double.NaN;
                sLTPHolder.TPMode = StopLevelType.Absolute;
            }
            // The SL limit is written only when allowed. Otherwise it keeps the SLTPHolder
            // default.
            if (SLEnabled && flag && SLLimitAllowed)
            {
                sLTPHolder.SLLimitValue = num2;
            }
            if (flag && CustomTriggerAllowed)
            {
                if (SLEnabled)
                {
                    sLTPHolder.SLTrigger = new TriggerPrice?(slTrigger);
                }
                if (TPEnabled)
                {
                    sLTPHolder.TPTrigger = new TriggerPrice?(tpTrigger);
                }
            }
            return sLTPHolder;
        }

        public void ApplyToOrder(OrderParameters orderParameters)
        {
            // Takes a snapshot at call time, so later edits in the control need another call.
            orderParameters.SetSlTpHolder(GetSlTpHolder());
        }

        public void ResetAndLimit()
        {
            // The order matters. ConfigureNumerics sets slMinimum and tpMinimum to the precision
            // minimum, then NumericLimit replaces them with quote-based bounds in price mode. In
            // offset mode it only widens the maxima.
            ConfigureNumerics(UpdateDefaults.All);
            NumericLimit();
        }

        public virtual void Tick()
        {
            // Bounds follow the market in price mode, so they are recomputed on every call while
            // SL or TP is on, even without a new quote.
            if (!IsOffsetMode && (SLEnabled || TPEnabled))
            {
                NumericLimit();
            }
            // Breakeven and risk refresh happen only when OnQuote or UpdateInfo has flagged a
            // change since the last call. The flag is cleared afterwards.
            if (!quoteChanged)
            {
                return;
            }
            if (instrument != null && instrument.LastQuote != null)
            {
                UpdateBreakeven(instrument.LastQuote);
            }
            else
            {
                // Without a quote, UpdateBreakeven would return before refreshing risk, so the
                // risk labels are updated directly.
                UpdateRiskInfo();
            }
            quoteChanged = false;
        }

        public void OnQuote(Quote1Message data)
        {
            // The message contents are ignored. This only raises a flag, and nothing is flagged
            // when both instrument and account are null.
            if (instrument != null || Account != null)
            {
                quoteChanged = true;
            }
        }

        public void ApplyTriggerDefaults(Dictionary<string, ControlParam> controlParams)
        {
            if (controlParams.TryGetValue("SL_DEFAULT_TRIGGER_PRICE", out ControlParam value))
            {
                // The stored value is an int-valued TriggerPrice. A value that is neither Ask nor
                // Bid leaves both radios unchecked.
                TriggerPrice triggerPrice = (TriggerPrice)(int)value.Value;
                slAskTriggerRadioButton.Checked = triggerPrice == TriggerPrice.Ask;
                slBidTriggerRadioButton.Checked = triggerPrice == TriggerPrice.Bid;
            }
            if (controlParams.TryGetValue("TP_DEFAULT_TRIGGER_PRICE", out ControlParam value2))
            {
                TriggerPrice triggerPrice = (TriggerPrice)(int)value2.Value;
                tpAskTriggerRadioButton.Checked = triggerPrice == TriggerPrice.Ask;
                tpBidTriggerRadioButton.Checked = triggerPrice == TriggerPrice.Bid;
            }
            // The handler is called directly for both sides, so slTrigger and tpTrigger are
            // recomputed even if no radio changed, and NumericLimit runs with them. With both
            // radios unchecked the trigger reads as Bid.
            TriggerRadioCheckedChanged(slAskTriggerRadioButton, EventArgs.Empty);
            TriggerRadioCheckedChanged(tpAskTriggerRadioButton, EventArgs.Empty);
        }

        public void LoadTriggerDefaults(Dictionary<string, ControlParam> controlParams)
        {
            if (CustomTriggerAllowed)
            {
                // Defaults come from the instrument's trigger cache entry, or the trading defaults
                // when there is none. Operation 10000 reads the Sell pair and any other operation
                // reads the Buy pair.
                SLTPTriggerParameters obj = Core.AppContext.GetInstance().GetSession().GetTriggerCache().Find(Instrument)?.GetParameters() ?? SLTPTriggerParameters.TradingDefaultsTriggers;
                ControlParam value = new ControlParam
                {
                    Value = (decimal)((Operation != 10000) ? ((int)obj.BuySLTriggerNew) : ((int)obj.SellSLTriggerNew))
                };
                ControlParam value2 = new ControlParam
                {
                    Value = (decimal)((Operation != 10000) ? ((int)obj.BuyTPTriggerNew) : ((int)obj.SellTPTriggerNew))
                };
                // Triggers already set on the edited order or on the position's protective orders
                // override the defaults.
                if (editedOrder is Order order)
                {
                    if (order.SLTrigger.HasValue)
                    {
                        value.Value = (decimal)(int)order.SLTrigger.Value;
                    }
                    if (order.TPTrigger.HasValue)
                    {
                        value2.Value = (decimal)(int)order.TPTrigger.Value;
                    }
                }
                else if (editedOrder is IPosition position)
                {
                    if (position.GetStopLoss() != null && position.GetStopLoss().TriggerType.HasValue)
                    {
                        value.Value = (decimal)(int)position.GetStopLoss().TriggerType.Value;
                    }
                    if (position.GetTakeProfit() != null && position.GetTakeProfit().TriggerType.HasValue)
                    {
                        value2.Value = (decimal)(int)position.GetTakeProfit().TriggerType.Value;
                    }
                }
                // Dictionary.Add throws ArgumentException when a key already exists, so this
                // expects a dictionary without the two trigger keys.
                controlParams.Add("SL_DEFAULT_TRIGGER_PRICE", value);
                controlParams.Add("TP_DEFAULT_TRIGGER_PRICE", value2);
            }
        }

        private void UpdateBreakeven(Quote1Message data = null)
        {
            // With no quote passed in, the instrument's last quote is used. With neither, nothing
            // changes, including the risk labels.
            if (data == null && instrument != null && instrument.LastQuote != null)
            {
                data = instrument.LastQuote;
            }
            if (data == null)
            {
                return;
            }
            // Switching SL off also turns breakeven off.
            if (!SLEnabled)
            {
                breakevenButton.Checked = false;
            }
            bool flag = Utils.IsBreakevenReached(data, operation, breakevenPrice, account, instrument);
            // The breakeven button, label and price are enabled only when SL is on and the quote
            // has reached the breakeven price.
            breakevenButton.Enabled = (breakevenLabel.Enabled = (breakevenCurrentPrice.Enabled = SLEnabled && flag));
            if (BreakevenAvailable)
            {
                // An active breakeven writes the SL offset from the current quote. Once the quote
                // no longer qualifies, the button is disabled and unchecked, and
                // OnBreakevenCheckedChanged re-enables the SL numeric.
                if (flag)
                {
                    AdvancedStyle.AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), CalculateBreakevenOffset(data, instrument));
                }
                else
                {
                    breakevenButton.Checked = (breakevenButton.Enabled = false);
                }
            }
            UpdateRiskInfo();
        }

        public void RefreshBreakevenPrice()
        {
            // A narrower refresh than UpdateBreakeven. It works only in offset mode, changes no
            // enable states and does not touch risk text. The instrument must be set.
            Quote1Message lastQuote = instrument.LastQuote;
            if (lastQuote != null && IsOffsetMode && BreakevenAvailable && Utils.IsBreakevenReached(lastQuote, operation, breakevenPrice, account, instrument))
            {
                AdvancedStyle.AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), CalculateBreakevenOffset(lastQuote, instrument));
            }
        }

        private decimal CalculateTicks(decimal offset)
        {
            if (instrument == null)
            {
                return decimal.Zero;
            }
            // A missing quote side becomes 0 before the open price is derived.
            decimal bid = (decimal)Utils.ValidOrDefault(instrument.LastQuote?.BidSpread(Account, instrument, true), 0.0);
            decimal ask = (decimal)Utils.ValidOrDefault(instrument.LastQuote?.AskSpread(Account, instrument, true), 0.0);
            // The distance is counted from the order's open price built from quote and base
            // prices. Without a quote, MinDelta serves as the reference price.
            double num = ((instrument.LastQuote != null) ? ((double)Utils.GetOpenPrice(null, OrderType, operation == 10000, bid, ask, basePrice, altBasePrice)) : instrument.MinDelta);
            return instrument.CaclulateTicks(num, offset, false);
        }

        private void UpdateSLOffset(bool isUpdateInfo)
        {
            // In offset or trailing mode the signed slValue is converted into a price-scale
            // offset. In price mode slOffset simply holds the SL price, and UpdateRiskInfo treats
            // it accordingly.
            if (IsOffsetMode || BreakevenChecked)
            {
                slOffset = Utils.ConvertOffset(instrument, Account, OrderType, operation, basePrice, altBasePrice, slValue * (decimal)((operation != 10000) ? 1 : (-1)));
            }
            else
            {
                slOffset = slValue;
            }
            // UpdateRiskInfo passes false, so recomputing offsets there does not raise
            // OnUpdateOrderParams again.
            if (isUpdateInfo)
            {
                UpdateInfo();
            }
        }

        private void UpdateSLLimitOffset(bool isUpdateInfo)
        {
            if (IsOffsetMode || BreakevenChecked)
            {
                if (instrument != null)
                {
                    // CurrentPrice is projected by the SL value and then by the limit value, and
                    // the stored result is the difference. Example: if the projections give 98 and
                    // then 97.5, slLimitOffset is -0.5.
                    decimal d = instrument.CalculatePrice(CurrentPrice, slValue, false);
                    decimal d2 = instrument.CalculatePrice((double)d, slLimitValue, false);
                    slLimitOffset = d2 - d;
                }
                else
                {
                    // Without an instrument no projection is possible, so the limit offset repeats
                    // slOffset.
                    slLimitOffset = slOffset;
                }
            }
            else
            {
                slLimitOffset = slLimitValue;
            }
            if (isUpdateInfo)
            {
                UpdateInfo();
            }
        }

        private void UpdateTPOffset(bool isUpdateInfo)
        {
            if (IsOffsetMode)
            {
                // TP has no trailing variant. Its sign is positive for operation 10000, the
                // reverse of UpdateSLOffset.
                tpOffset = Utils.ConvertOffset(instrument, Account, OrderType, operation, basePrice, altBasePrice, tpValue * (decimal)((operation == 10000) ? 1 : (-1)));
            }
            else
            {
                tpOffset = tpValue;
            }
            if (isUpdateInfo)
            {
                UpdateInfo();
            }
        }

        private void ConfigureNumerics(UpdateDefaults updateToDefaultValue = UpdateDefaults.All)
        {
            if (instrument == null || !(instrument is TradableInstrument))
            {
                return;
            }
            // Price mode gets preset interval lists for the combos, and offset or trailing mode
            // clears them. SL follows offset-or-trailing, while TP follows offset mode only.
            if (!IsOffsetMode && !BreakevenChecked)
            {
                ComboHelper.ConfigureIntervals(slNumeric.GetNumeric(), instrument);
                ComboHelper.ConfigureIntervals(slLimitNumeric.Numeric, instrument);
            }
            else
            {
                slNumeric.GetNumeric().Intervals.Clear();
                slLimitNumeric.Numeric.Intervals.Clear();
            }
            if (!IsOffsetMode)
            {
                ComboHelper.ConfigureIntervals(tpNumeric, instrument);
            }
            else
            {
                tpNumeric.Intervals.Clear();
            }
            ConfigureNumeric(slNumeric.GetNumeric(), BreakevenChecked || IsOffsetMode, instrument);
            ConfigureNumeric(slLimitNumeric.Numeric, BreakevenChecked || IsOffsetMode, instrument);
            if (IsOffsetMode)
            {
                // ConfigureNumeric has just set the limit minimum to the precision minimum. This
                // lowers it so negative limit offsets are accepted.
                slLimitNumeric.SetMinimum(decimal.MinValue);
            }
            ConfigureNumeric(tpNumeric, IsOffsetMode, instrument);
            int decimals = default(int);
            decimal minValue = default(decimal);
            Utils.GetPrecision(instrument, out decimals, out minValue, IsOffsetMode);
            // Both minima start at the precision minimum. NumericLimit may later replace them in
            // price mode.
            slMinimum = minValue;
            tpMinimum = minValue;
            // updateToDefaultValue is compared with All rather than tested as a flag, so partial
            // flags never reset values here. This is the reset the OrderType setter relies on for
            // 10076 and 10034.
            if (!priceModeOnly && updateToDefaultValue == UpdateDefaults.All && (OrderType == 10076 || OrderType == 10034))
            {
                AdvancedStyle.AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), minValue);
                AdvancedStyle.AdvancedNumeric.SetNumericValue(slLimitNumeric.Numeric, minValue);
                AdvancedStyle.AdvancedNumeric.SetNumericValue(tpNumeric, minValue);
            }
        }

        protected virtual void NumericLimit()
        {
            // The bounds are kept in slMinimum, slMaximum, tpMinimum and tpMaximum, not on the
            // numerics. ProcessCustomErrors checks them, and nothing is recomputed while both
            // sides are off.
            if (!SLEnabled && !TPEnabled)
            {
                return;
            }
            if (IsOffsetMode)
            {
                // In offset mode only the maxima are widened. The minima keep the precision
                // minimum from ConfigureNumerics.
                slMaximum = (tpMaximum = new decimal(9999999999L));
                return;
            }
            OffsetCoefficient coefficient = Core.AppContext.GetInstance().Cache.OffsetCoefficients.GetCoefficient(OrderType);
            OffsetCalculationParams calculationParams = new OffsetCalculationParams
            {
                Operation = Operation,
                Instrument = instrument,
                Account = Account,
                BasePrice = basePrice,
                AltBasePrice = altBasePrice,
                OrderLevels = orderLevels
            };
            // Custom triggers shift the reference side of the quote, so they are passed to the
            // coefficient that computes the boundaries.
            if (CustomTriggerAllowed)
            {
                calculationParams.SetSLTrigger(new TriggerPrice?(slTrigger));
                calculationParams.SetTPTrigger(new TriggerPrice?(tpTrigger));
            }
            OffsetLimits limits = null;
            // Without a coefficient for the order type, a default OffsetLimits is used.
            limits = ((coefficient == null) ? new OffsetLimits() : coefficient.GetLimits(calculationParams));
            // MinDelta is the lowest allowed level, or 1 without an instrument.
            decimal d2 = ((instrument != null) ? ((decimal)instrument.MinDelta) : decimal.One);
            decimal d3 = new decimal(9999999999L);
            // The method has already returned in offset mode, so only type 10070 reaches this
            // branch. It gets MinDelta through the large maximum on both sides.
            if (IsOffsetMode || OrderType == 10070)
            {
                slMinimum = (tpMinimum = d2);
                slMaximum = (tpMaximum = d3);
            }
            else if (operation == 10001)
            {
                // For 10001 the SL minimum is one step past the SL boundary, and the TP maximum is
                // one step short of the TP boundary. Operation 10000 mirrors this. Example:
                // SLBoundary 100 with no instrument gives slMinimum 101.
                if (!BreakevenChecked)
                {
                    slMinimum = ((instrument != null) ? instrument.CalculatePrice((double)limits.SLBoundary, decimal.One, !IsOffsetMode) : (limits.SLBoundary + decimal.One));
                    slMaximum = d3;
                }
                else
                {
                    // While trailing, only the SL maximum is widened. The SL minimum keeps its
                    // earlier value.
                    slMaximum = d3;
                }
                tpMinimum = d2;
                tpMaximum = ((instrument != null) ? instrument.CalculatePrice((double)limits.TPBoundary, decimal.MinusOne, !IsOffsetMode) : (limits.TPBoundary - decimal.One));
            }
            else if (operation == 10000)
            {
                if (!BreakevenChecked)
                {
                    slMinimum = d2;
                    slMaximum = ((instrument != null) ? instrument.CalculatePrice((double)limits.SLBoundary, decimal.MinusOne, !IsOffsetMode) : (limits.SLBoundary - decimal.One));
                }
                else
                {
                    slMaximum = d3;
                }
                tpMinimum = ((instrument != null) ? instrument.CalculatePrice((double)limits.TPBoundary, decimal.One, !IsOffsetMode) : (limits.TPBoundary + decimal.One));
                tpMaximum = d3;
            }
        }

        private void UpdateRiskInfo()
        {
            // Instrument, account and asset balance are all required. Without any one of them the
            // labels keep their previous text.
            if (instrument == null || Account == null || assetBalance == null)
            {
                return;
            }
            // Offsets are recomputed without raising events, so the amounts below use the current
            // field values.
            if (IsOffsetMode || BreakevenChecked)
            {
                UpdateSLOffset(false);
                if (SLLimitAllowed)
                {
                    UpdateSLLimitOffset(false);
                }
            }
            if (IsOffsetMode)
            {
                UpdateTPOffset(false);
            }
            RiskInfo riskInfo = new RiskInfo();
            int riskOrderType = OrderType;
            decimal currentPrice = decimal.MinusOne;
            double openPrice = -1.0;
            double? trailingOffset = null;
            // For a position, risk uses type 10030 with the position's open price. While trailing,
            // it also uses the position's trailing offset when that is a number.
            if (editedOrder is IPosition position)
            {
                riskOrderType = 10030;
                openPrice = position.OpenPrice;
                if (BreakevenChecked && !double.IsNaN(((BaseOrderPosition)position).GetTrailingOffset()))
                {
                    trailingOffset = ((BaseOrderPosition)position).GetTrailingOffset();
                }
            }
            else if (BreakevenChecked && riskOrderType == 10031)
            {
                Quote1Message lastValidQuote = instrument.GetLastValidQuote(riskOrderType);
                if (lastValidQuote != null)
                {
                    currentPrice = (operation == 10000) ? ((decimal)Utils.ValidOrDefault(lastValidQuote.AskSpread(account, instrument, true), 0.0)) : ((decimal)Utils.ValidOrDefault(lastValidQuote.BidSpread(account, instrument, true), 0.0));
                }
            }
            // With an SL limit, risk runs to the limit level. In offset or trailing mode that is
            // the SL offset plus the limit offset, or the raw values for 10076. In price mode it
            // is the limit price held in slLimitOffset. Example: slOffset 2 and slLimitOffset 0.5
            // give 2.5.
            decimal slAmount = (SLLimitAllowed ? ((IsOffsetMode || BreakevenChecked) ? ((riskOrderType != 10076) ? (slOffset + slLimitOffset) : (slValue + slLimitValue)) : ((riskOrderType != 10076) ? slLimitOffset : slValue)) : ((riskOrderType == 10076) ? slValue : slOffset));
            decimal tpAmount = ((riskOrderType == 10076) ? tpValue : tpOffset);
            // When the session counts quantity in lots, it is converted to units. Example: 2 lots
            // with LotSize 100 give 200.
            decimal riskQuantity = Core.AppContext.GetInstance().GetSession().IsQuantityInLots() ? (quantity * (decimal)instrument.LotSize) : quantity;
            TriggerPrice? slRiskTrigger = (CustomTriggerAllowed && OrderType == 10031) ? new TriggerPrice?(slTrigger) : null;
            TriggerPrice? tpRiskTrigger = (CustomTriggerAllowed && OrderType == 10031) ? new TriggerPrice?(tpTrigger) : null;
            OrderEntryPanelBase.CalculateRiskInfo(SLEnabled, TPEnabled, riskOrderType, operation == 10000, IsOffsetMode || BreakevenChecked, IsOffsetMode, slAmount, tpAmount, instrument, Account, assetBalance, basePrice, altBasePrice, riskQuantity, ProductKind, out string slPriceText, out string slRiskText, out string tpPriceText, out string tpRiskText, currentPrice, true, riskInfo, openPrice, true, orderLevels, trailingOffset, slRiskTrigger, tpRiskTrigger);
            slPriceRiskPriceLabel.Text = slPriceText;
            slPriceRiskRiskLabel.Text = slRiskText;
            tpPriceRiskPriceLabel.Text = tpPriceText;
            tpPriceRiskRiskLabel.Text = tpRiskText;
            // Risk is cached only in the cases CheckSLTPOrderParams passes on to the validator.
            if (SLEnabled && !IsOffsetMode && !BreakevenChecked)
            {
                slRisk = (double)riskInfo.GetSLRisk();
            }
            if (TPEnabled && !IsOffsetMode)
            {
                tpRisk = (double)riskInfo.GetTPRisk();
            }
            UpdateRiskColors();
        }

        private void UpdateRiskColors()
        {
            // The sign of the text decides the color: text starting with "-" gets the down color,
            // and empty text gets the up color.
            slPriceRiskRiskLabel.CustomForeColor = ((!slPriceRiskRiskLabel.Text.StartsWith("-")) ? Core.AppContext2.GetInstance().Theme.Colors.TableValueUpForeColor : Core.AppContext2.GetInstance().Theme.Colors.TableValueDownForeColor);
            tpPriceRiskRiskLabel.CustomForeColor = ((!tpPriceRiskRiskLabel.Text.StartsWith("-")) ? Core.AppContext2.GetInstance().Theme.Colors.TableValueUpForeColor : Core.AppContext2.GetInstance().Theme.Colors.TableValueDownForeColor);
        }

        private void SlEnabilityChanged(object sender, EventArgs e)
        {
            // Breakeven runs first, because turning SL off unchecks it before the offsets and
            // bounds are recomputed.
            UpdateBreakeven();
            UpdateSLOffset(true);
            UpdateSLLimitOffset(true);
            NumericLimit();
            NotifyStateChanged();
            UpdateRiskInfo();
            UpdateSLBorder();
            OnSLCheckedChanged?.Invoke();
        }

        private void SlNumericValueChanged(object sender, EventArgs e)
        {
            // ReadNumericValue divides by PointSize in the points view, then the result is rounded
            // to the field's decimal places. Example: 0.0025 with PointSize 0.0001 gives 25.
            slValue = decimal.Round(ReadNumericValue(slNumeric.GetNumeric(), IsOffsetMode || BreakevenChecked, instrument?.PointSize), slNumeric.GetDecimalPlaces());
            UpdateSLOffset(true);
            UpdateRiskInfo();
        }

        private void SlLimitNumericValueChanged(object sender, EventArgs e)
        {
            // The same conversion as for SL, feeding UpdateSLLimitOffset.
            slLimitValue = decimal.Round(ReadNumericValue(slLimitNumeric.Numeric, IsOffsetMode || BreakevenChecked, instrument?.PointSize), slLimitNumeric.GetDecimalPlaces());
            UpdateSLLimitOffset(true);
            UpdateRiskInfo();
        }

        private void SlNumericEntered(object sender, EventArgs e)
        {
            // Focus and validity changes only repaint the checkbox border through UpdateSLBorder.
            UpdateSLBorder();
        }

        private void SlNumericLeft(object sender, EventArgs e)
        {
            UpdateSLBorder();
        }

        private void SlNumericCorrectValueChanged(object sender, EventArgs e)
        {
            UpdateSLBorder();
        }

        private void TpEnabilityChanged(object sender, EventArgs e)
        {
            // Unlike the SL handler there is no breakeven step, and UpdateInfo is called directly
            // instead of through an offset update.
            NumericLimit();
            NotifyStateChanged();
            UpdateRiskInfo();
            UpdateInfo();
            UpdateTPBorder();
            OnTPCheckedChanged?.Invoke();
        }

        private void TpNumericValueChanged(object sender, EventArgs e)
        {
            // TP scales by PointSize only in offset mode, because trailing never applies to TP.
            tpValue = decimal.Round(ReadNumericValue(tpNumeric, IsOffsetMode, instrument?.PointSize), tpNumeric.DecimalPlaces);
            UpdateTPOffset(true);
            UpdateRiskInfo();
        }

        private void TpNumericGotFocus(object sender, EventArgs e)
        {
            // Focus and validity changes only repaint the TP checkbox border.
            UpdateTPBorder();
        }

        private void TpNumericLostFocus(object sender, EventArgs e)
        {
            UpdateTPBorder();
        }

        private void TpNumericCorrectValueChanged(object sender, EventArgs e)
        {
            UpdateTPBorder();
        }

        private void TrailingCheckedChanged(object sender, EventArgs e)
        {
            // The value is read before reconfiguring. ConfigureNumerics(None) changes precision
            // and intervals but never resets values.
            decimal value = slNumeric.GetValue();
            ConfigureNumerics(UpdateDefaults.None);
            if (!BreakevenChecked)
            {
                if (instrument != null)
                {
                    // Offset mode and types 10034 and 10076 already use offsets, so their value is
                    // left unchanged when trailing is switched off.
                    if (!IsOffsetMode && OrderType != 10034 && OrderType != 10076)
                    {
                        if (priceModeOnly)
                        {
                            decimal slPrice;
                            decimal slLimitPrice;
                            // An edited position with an existing stop-loss and trailing enabled
                            // restores that order's stop and limit prices.
                            if (TrailingEnabled && editedOrder is IPosition position && position.GetStopLoss() != null)
                            {
                                slPrice = (decimal)position.GetStopLoss().GetPrice();
                                slLimitPrice = (decimal)((BaseOrderPosition)position.GetStopLoss()).GetLimitPrice();
                            }
                            else
                            {
                                decimal d = ((OrderType == 10073) ? altBasePrice : basePrice);
                                // In the points view the offset is turned back into ticks before
                                // projecting. Example: 0.25 with PointSize 0.01 gives 25, then
                                // CalculatePrice(base, ±25, false).
                                if (Utils.OffsetView == OffsetModeView.Points && instrument.PointSize != 0.0)
                                {
                                    value /= (decimal)instrument.PointSize;
                                }
                                slLimitPrice = (slPrice = instrument.CalculatePrice((double)d, value * (decimal)((operation == 10000) ? (-1) : 1), false));
                            }
                            AdvancedStyle.AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), slPrice);
                            AdvancedStyle.AdvancedNumeric.SetNumericValue(slLimitNumeric.Numeric, slLimitPrice);
                        }
                        else
                        {
                            double num = CurrentPrice;
                            // If CurrentPrice is NaN, the SL falls back to BasePrice. Both fields
                            // get the same price.
                            double price = ((!double.IsNaN(num)) ? ((double)instrument.CalculatePrice(num, (Operation != 10000) ? value : (-value), false)) : ((double)BasePrice));
                            AdvancedStyle.AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), (decimal)price);
                            AdvancedStyle.AdvancedNumeric.SetNumericValue(slLimitNumeric.Numeric, (decimal)price);
                        }
                    }
                }
                else
                {
                    // Without an instrument no conversion is possible, so both SL fields are
                    // cleared to zero.
                    AdvancedStyle.AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), decimal.Zero);
                    AdvancedStyle.AdvancedNumeric.SetNumericValue(slLimitNumeric.Numeric, decimal.Zero);
                }
                ToolTipManager.GetInstance().SetToolTip(slNumeric, Localization.GetString("panel.newOrderEntry.stopLossNumeric.ToolTip"), false, false);
            }
            else
            {
                // Switching trailing on clears breakeven, since the two exclude each other.
                if (breakevenButton.Checked)
                {
                    breakevenButton.Checked = false;
                }
                if (instrument != null && !IsOffsetMode && OrderType != 10034 && OrderType != 10076)
                {
                    if (priceModeOnly)
                    {
                        decimal priceBase = ((OrderType == 10073) ? altBasePrice : basePrice);
                        // The price distance from the base price is converted to ticks, and then
                        // to price units in the points view.
                        decimal num2 = instrument.CaclulateTicks((double)priceBase, value - priceBase, false);
                        if (Utils.OffsetView == OffsetModeView.Points)
                        {
                            num2 *= (decimal)instrument.PointSize;
                        }
                        AdvancedStyle.AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), num2);
                        AdvancedStyle.AdvancedNumeric.SetNumericValue(slLimitNumeric.Numeric, num2);
                    }
                    else
                    {
                        double num3 = CurrentPrice;
                        // A NaN CurrentPrice gives an offset of 1. Otherwise the distance from
                        // CurrentPrice is converted to ticks.
                        double result = (double.IsNaN(num3) ? 1.0 : ((double)instrument.CaclulateTicks(num3, value - (decimal)num3, false)));
                        AdvancedStyle.AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), result);
                        AdvancedStyle.AdvancedNumeric.SetNumericValue(slLimitNumeric.Numeric, result);
                    }
                }
                ToolTipManager.GetInstance().SetToolTip(slNumeric.GetNumeric(), Localization.GetString("panel.newOrderEntry.SetTrailingStop.ToolTip"), false, false);
            }
            // State, risk text, order parameters and labels are all refreshed, because the SL
            // meaning has changed.
            NotifyStateChanged();
            UpdateRiskInfo();
            OnUpdateOrderParams?.Invoke();
            Localize();
        }

        private void RiskLabelTextChanged(object sender, EventArgs e)
        {
            Control control;
            Control control2;
            Control control3;
            if (sender == slPriceRiskPriceLabel || sender == slPriceRiskRiskLabel)
            {
                control = slPriceRiskPriceLabel;
                control2 = slPriceRiskRiskLabel;
                control3 = slRiskPanel;
            }
            else
            {
                control = tpPriceRiskPriceLabel;
                control2 = tpPriceRiskRiskLabel;
                control3 = tpRiskPanel;
            }
            using (Graphics graphics = CreateGraphics())
            {
                // For type 10076, or with no price text, the price label collapses to zero width
                // so the risk text fills the panel.
                if (OrderType == 10076 || string.IsNullOrEmpty(control.Text))
                {
                    control.Width = 0;
                    return;
                }
                int width = control3.Width;
                // The risk text gets its measured width plus one, capped at 80% of the panel, and
                // the price label takes the rest. Example: panel 200 and text 50 px give 51 and
                // 149; text 180 px is capped at 160.
                int num = string.IsNullOrEmpty(control2.Text) ? 0 : Math.Min((int)(control3.Width * 0.8), graphics.MeasureString(control2.Text, control2.Font).ToSize().Width + 1);
                int width2 = width - num;
                control.Width = width2;
            }
        }

        private void TriggerRadioCheckedChanged(object sender, EventArgs e)
        {
            if (sender == slAskTriggerRadioButton || sender == slBidTriggerRadioButton)
            {
                // Anything other than a checked Ask radio counts as Bid.
                slTrigger = ((!slAskTriggerRadioButton.Checked) ? TriggerPrice.Bid : TriggerPrice.Ask);
            }
            else if (sender == tpAskTriggerRadioButton || sender == tpBidTriggerRadioButton)
            {
                tpTrigger = ((!tpAskTriggerRadioButton.Checked) ? TriggerPrice.Bid : TriggerPrice.Ask);
            }
            // The bounds depend on the trigger side through NumericLimit, so they are recomputed
            // on every radio change.
            NumericLimit();
        }

        public virtual void Localize()
        {
            // The trailing button is image-only, so its text is cleared.
            slNumeric.GetTrailingButton().Text = "";
            slPriceRiskLabel.Text = (IsOffsetMode || BreakevenChecked) ? Localization.GetString("panel.newOrderEntry.slPriceRisk") : Localization.GetString("panel.newOrderEntry.slPriceRiskOffset");
            tpPriceRiskLabel.Text = (IsOffsetMode ? Localization.GetString("panel.newOrderEntry.tpPriceRisk") : Localization.GetString("panel.newOrderEntry.tpPriceRiskOffset"));
            breakevenLabel.Text = Localization.GetString("panel.newOrderEntry.breakeven");
            breakevenButton.Tooltip = Localization.GetString("panel.newOrderEntry.breakeven.tooltip");
            // Labels depend on IsOffsetMode and the trailing toggle, which is why OrderType
            // changes and trailing toggles call Localize.
            if (IsOffsetMode || BreakevenChecked)
            {
                slLabel.Text = Localization.GetString("panel.newOrderEntry.stopLossCheckBox.offset");
                slLimitLabel.Text = Localization.GetString("panel.newOrderEntry.stopLossLimit.offset");
            }
            else
            {
                slLabel.Text = Localization.GetString("panel.newOrderEntry.stopLossCheckBox");
                slLimitLabel.Text = Localization.GetString("panel.newOrderEntry.stopLossLimit");
            }
            if (IsOffsetMode)
            {
                tpLabel.Text = Localization.GetString("panel.newOrderEntry.takeProfitCheckBox.offset");
            }
            else
            {
                tpLabel.Text = Localization.GetString("panel.newOrderEntry.takeProfitCheckBox");
            }
            if (slNumeric.TrailingButtonShown && BreakevenChecked)
            {
                ToolTipManager.GetInstance().SetToolTip(slNumeric.GetNumeric(), Localization.GetString("panel.newOrderEntry.SetTrailingStop.ToolTip"), false, false);
            }
            else if (IsOffsetMode)
            {
                ToolTipManager.GetInstance().SetToolTip(slNumeric.GetNumeric(), Localization.GetString("panel.newOrderEntry.stopLossNumeric.ToolTip.offset"), false, false);
                ToolTipManager.GetInstance().SetToolTip(slLimitNumeric, Localization.GetString("panel.newOrderEntry.stopLossLimitNumeric.ToolTip.offset"), false, false);
            }
            else
            {
                ToolTipManager.GetInstance().SetToolTip(slNumeric.GetNumeric(), Localization.GetString("panel.newOrderEntry.stopLossNumeric.ToolTip"), false, false);
                ToolTipManager.GetInstance().SetToolTip(slLimitNumeric, Localization.GetString("panel.newOrderEntry.stopLossLimitNumeric.ToolTip"), false, false);
            }
            if (IsOffsetMode)
            {
                ToolTipManager.GetInstance().SetToolTip(tpNumeric, Localization.GetString("panel.newOrderEntry.takeProfitNumeric.ToolTip.offset"), false, false);
            }
            else
            {
                ToolTipManager.GetInstance().SetToolTip(tpNumeric, Localization.GetString("panel.newOrderEntry.takeProfitNumeric.ToolTip"), false, false);
            }
            ToolTipManager.GetInstance().SetToolTip(slEnabilityControl.EnableCheckBox, Localization.GetString("panel.newOrderEntry.stopLossCheckBox.descr"), false, false);
            ToolTipManager.GetInstance().SetToolTip(slNumeric.GetTrailingButton(), Localization.GetString("panel.newOrderEntry.SetTrailingStop"), false, false);
            ToolTipManager.GetInstance().SetToolTip(tpEnabilityControl.EnableCheckBox, Localization.GetString("panel.newOrderEntry.takeProfitCheckBox.descr"), false, false);
            // Inside an AdvancedChartOrderEntryPanel the generic tooltips set above are replaced.
            // The SL tooltip is kept while trailing.
            if (Parent != null && Parent is AdvancedChartOrderEntryPanel)
            {
                ToolTipManager.GetInstance().SetToolTip(tpNumeric, Localization.GetString("panel.newOrderEntry.takeProfitNumeric.matrixOe.ToolTip"), false, false);
                if (!BreakevenChecked)
                {
                    ToolTipManager.GetInstance().SetToolTip(slNumeric.GetNumeric(), Localization.GetString("panel.newOrderEntry.stopLossNumeric.matrixOe.ToolTip"), false, false);
                }
            }
            slTriggerLabel.Text = Localization.GetString("panel.newOrderEntry.SLTrigger");
            tpTriggerLabel.Text = Localization.GetString("panel.newOrderEntry.TPTrigger");
            slAskTriggerRadioButton.Text = Localization.GetString("property.Ask");
            slBidTriggerRadioButton.Text = Localization.GetString("property.Bid");
            tpAskTriggerRadioButton.Text = Localization.GetString("property.Ask");
            tpBidTriggerRadioButton.Text = Localization.GetString("property.Bid");
        }

        public void ThemeChanged()
        {
            // Colors are applied before images, and the risk labels are recolored for the new
            // theme.
            slNumeric.BackColor = (tpNumeric.BackColor = Core.AppContext2.GetInstance().Theme.Colors.Window_BackgroundColor);
            slNumeric.ThemeChanged();
            slLimitNumeric.ThemeChanged();
            tpNumericCombo.ThemeChanged();
            UpdateRiskColors();
            Bitmap bitmap = Core.AppContext2.GetInstance().Theme.GetBitmap("components.sl_tp.10x14_tr_default.png");
            Bitmap bitmap2 = Core.AppContext2.GetInstance().Theme.GetBitmap("components.sl_tp.10x14_tr_checked.png");
            Bitmap bitmap3 = Core.AppContext2.GetInstance().Theme.GetBitmap("components.sl_tp.12x12_breakeven_arrow.png");
            Bitmap bitmap4 = Core.AppContext2.GetInstance().Theme.GetBitmap("components.sl_tp.12x12_breakeven_arrow_active.png");
            Bitmap bitmap5 = Core.AppContext2.GetInstance().Theme.GetBitmap("components.sl_tp.12x12_breakeven_arrow_disabled.png");
            breakevenButton.ApplyImages(bitmap3, bitmap4, bitmap5, bitmap4, bitmap4, bitmap4);
            breakevenButton.ApplyCustomBackgroundStyle(BrushCache.GetSolidBrush(Core.AppContext2.GetInstance().Theme.Colors.Button_Toolbar_BackgroundDefaultColor), BrushCache.GetSolidBrush(Core.AppContext2.GetInstance().Theme.Colors.Button_Toolbar_BackgroundHoverColor), BrushCache.GetSolidBrush(Core.AppContext2.GetInstance().Theme.Colors.Button_Toolbar_BackgroundDisabledColor), BrushCache.GetSolidBrush(Core.AppContext2.GetInstance().Theme.Colors.Button_Toolbar_BackgroundPressedColor), BrushCache.GetSolidBrush(Core.AppContext2.GetInstance().Theme.Colors.Button_Toolbar_BackgroundCheckedHoverColor));
            // A 48% opacity copy of the default trailing image fills the fourth slot of both image
            // sets.
            Image img = Utils.SetImageOpacity(bitmap, 0.48f);
            ButtonStyleSet trailingStyles = ButtonStyleSet.Create(AdvancedStyle.AdvancedButtonStyle.ImageToggle);
            trailingStyles.SetImages(bitmap, bitmap2, bitmap, img);
            trailingStyles.SetCheckedImages(bitmap, bitmap, bitmap, img);
            slNumeric.GetTrailingButton().ApplyStyles(trailingStyles);
            slNumeric.GetTrailingButton().ApplyCustomBackgroundStyle(BrushCache.GetSolidBrush(Core.AppContext2.GetInstance().Theme.Colors.Button_NumericButton_BackgroundDefaultColor), BrushCache.GetSolidBrush(Core.AppContext2.GetInstance().Theme.Colors.Button_NumericButton_BackgroundHoverColor), BrushCache.GetSolidBrush(Core.AppContext2.GetInstance().Theme.Colors.Button_NumericButton_BackgroundDisabledColor), BrushCache.GetSolidBrush(Core.AppContext2.GetInstance().Theme.Colors.Button_NumericButton_BackgroundPressedColor), BrushCache.GetSolidBrush(Core.AppContext2.GetInstance().Theme.Colors.Button_NumericButton_BackgroundCheckedHoverColor));
        }

        public virtual void ProcessCustomErrors()
        {
            // A disabled side is skipped entirely, so any earlier custom error on it stays.
            if (SLEnabled)
            {
                decimal d = default(decimal);
                decimal d2 = default(decimal);
                // In offset mode with the points view, slValue is stored divided by PointSize, so
                // the bounds are divided the same way before comparing. Example: slMinimum 0.0005
                // with PointSize 0.0001 gives 5, so slValue 3 is below the minimum.
                if (!(instrument is null) && Instrument.PointSize != 0.0 && IsOffsetMode && Utils.OffsetView == OffsetModeView.Points)
                {
                    d = slMinimum / (decimal)Instrument.PointSize;
                    d2 = slMaximum / (decimal)Instrument.PointSize;
                }
                else
                {
                    d = slMinimum;
                    d2 = slMaximum;
                }
                // Bounds are enforced only when SlTpValidator.IsCheckEnabled allows it. If both
                // checks fail, the minimum message is set second.
                if ((d2 < slValue || d > slValue) && SlTpValidator.IsCheckEnabled(Operation, Instrument, Account))
                {
                    if (d2 < slValue)
                    {
                        slNumeric.GetNumeric().SetCustomError(Localization.GetString("UserControl.AdvancedNumeric.ValueGreaterMax") + slMaximum.ToString("0.###############"));
                    }
                    if (d > slValue)
                    {
                        slNumeric.GetNumeric().SetCustomError(Localization.GetString("UserControl.AdvancedNumeric.ValueLessMin") + slMinimum.ToString("0.###############"));
                    }
                }
                else if (!string.IsNullOrEmpty(slNumeric.GetNumeric().ErrorText))
                {
                    slNumeric.GetNumeric().RemoveCustomError();
                }
            }
            if (!TPEnabled)
            {
                return;
            }
            // TP uses the same scaling and checks against tpMinimum and tpMaximum.
            decimal d3 = default(decimal);
            decimal d4 = default(decimal);
            if (!(instrument is null) && Instrument.PointSize != 0.0 && IsOffsetMode && Utils.OffsetView == OffsetModeView.Points)
            {
                d3 = tpMinimum / (decimal)Instrument.PointSize;
                d4 = tpMaximum / (decimal)Instrument.PointSize;
            }
            else
            {
                d3 = tpMinimum;
                d4 = tpMaximum;
            }
            if ((d4 < tpValue || d3 > tpValue) && SlTpValidator.IsCheckEnabled(Operation, Instrument, Account))
            {
                if (d4 < tpValue)
                {
                    tpNumeric.SetCustomError(Localization.GetString("UserControl.AdvancedNumeric.ValueGreaterMax") + tpMaximum.ToString("0.###############"));
                }
                if (d3 > tpValue)
                {
                    tpNumeric.SetCustomError(Localization.GetString("UserControl.AdvancedNumeric.ValueLessMin") + tpMinimum.ToString("0.###############"));
                }
            }
            else if (!string.IsNullOrEmpty(tpNumeric.ErrorText))
            {
                tpNumeric.RemoveCustomError();
            }
        }

        public virtual void UpdateControls(bool allowTS, bool isVisibleSLTP, bool AllowSL, bool AllowTP, int leftBorder, int leftControlWidth, int rightControlX, int rightControlWidth, int controlHeight, int HSeparator)
        {
            // The trailing button follows allowTS, and while it is shown its enabled state follows
            // the SL checkbox.
            if (allowTS)
            {
                slNumeric.SetShowTrailingButton(true);
                BreakevenEnabled = SLEnabled;
            }
            else
            {
                slNumeric.SetShowTrailingButton(false);
            }
            if (isVisibleSLTP && (AllowSL || AllowTP))
            {
                // Rows are stacked from the top, and each one advances num by controlHeight +
                // HSeparator whatever its drawn height. The final num becomes the control height.
                int num = 0;
                if (BreakevenVisible)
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
                // Example: controlHeight 25, HSeparator 4, breakeven hidden, SL on without a
                // limit, risk shown, no triggers and TP off give SL 29, risk 29 and TP 29, so the
                // height is 87.
                if (AllowSL)
                {
                    slLabel.Visible = true;
                    slLabel.Bounds = new Rectangle(leftBorder, num, leftControlWidth, 21);
                    slEnabilityControl.Bounds = new Rectangle(rightControlX, num, rightControlWidth, 25);
                    num += controlHeight + HSeparator;
                    // The SL limit row appears only while SL is on and a limit is allowed, so
                    // toggling either needs another UpdateControls call.
                    if (SLEnabled && SLLimitAllowed)
                    {
                        slLimitLabel.Bounds = new Rectangle(leftBorder, num, leftControlWidth, 21);
                        slLimitNumeric.Bounds = new Rectangle(rightControlX, num, rightControlWidth, 25);
                        num += controlHeight + HSeparator;
                        slLimitLabel.Visible = (slLimitNumeric.Visible = true);
                    }
                    else
                    {
                        slLimitLabel.Visible = (slLimitNumeric.Visible = false);
                    }
                    if (SLEnabled && showRiskInfo)
                    {
                        slRiskPanel.Visible = (slPriceRiskLabel.Visible = true);
                        slPriceRiskLabel.Bounds = new Rectangle(leftBorder, num, leftControlWidth, 19);
                        slRiskPanel.Bounds = new Rectangle(rightControlX, num, rightControlWidth, 19);
                        num += controlHeight + HSeparator;
                    }
                    else
                    {
                        slRiskPanel.Visible = (slPriceRiskLabel.Visible = false);
                    }
                    slEnabilityControl.Visible = true;
                    if (SLEnabled && CustomTriggerAllowed && TriggerVisible)
                    {
                        slTriggerPanel.Visible = (slTriggerLabel.Visible = true);
                        slTriggerLabel.Bounds = new Rectangle(leftBorder, num, leftControlWidth, 19);
                        slTriggerPanel.Bounds = new Rectangle(rightControlX, num, rightControlWidth, 21);
                        num += controlHeight + HSeparator;
                    }
                    else
                    {
                        slTriggerPanel.Visible = (slTriggerLabel.Visible = false);
                    }
                }
                else
                {
                    // With SL disallowed, all its rows are hidden and take no height.
                    slTriggerLabel.Visible = (slTriggerPanel.Visible = (slRiskPanel.Visible = (slPriceRiskLabel.Visible = (slEnabilityControl.Visible = (slLabel.Visible = (slLimitLabel.Visible = (slLimitNumeric.Visible = false)))))));
                }
                if (AllowTP)
                {
                    tpLabel.Visible = true;
                    tpLabel.Bounds = new Rectangle(leftBorder, num, leftControlWidth, 21);
                    tpEnabilityControl.Bounds = new Rectangle(rightControlX, num, rightControlWidth, 25);
                    num += controlHeight + HSeparator;
                    if (TPEnabled && showRiskInfo)
                    {
                        tpRiskPanel.Visible = (tpPriceRiskLabel.Visible = true);
                        tpPriceRiskLabel.Bounds = new Rectangle(leftBorder, num, leftControlWidth, 19);
                        tpRiskPanel.Bounds = new Rectangle(rightControlX, num, rightControlWidth, 19);
                        num += controlHeight + HSeparator;
                    }
                    else
                    {
                        tpRiskPanel.Visible = (tpPriceRiskLabel.Visible = false);
                    }
                    tpEnabilityControl.Visible = true;
                    if (TPEnabled && CustomTriggerAllowed && TriggerVisible)
                    {
                        tpTriggerPanel.Visible = (tpTriggerLabel.Visible = true);
                        tpTriggerLabel.Bounds = new Rectangle(leftBorder, num, leftControlWidth, 19);
                        tpTriggerPanel.Bounds = new Rectangle(rightControlX, num, rightControlWidth, 21);
                        num += controlHeight + HSeparator;
                    }
                    else
                    {
                        tpTriggerPanel.Visible = (tpTriggerLabel.Visible = false);
                    }
                }
                else
                {
                    tpTriggerLabel.Visible = (tpTriggerPanel.Visible = (tpRiskPanel.Visible = (tpPriceRiskLabel.Visible = (tpEnabilityControl.Visible = (tpLabel.Visible = false)))));
                }
                // The control is shown only when SL/TP is visible and at least one side is
                // allowed. Otherwise it collapses to zero height.
                Visible = true;
                Height = num;
            }
            else
            {
                Visible = false;
                Height = 0;
            }
        }

        public void FocusControl(string controlType)
        {
            // The side is enabled before focusing its numeric. An unknown key does nothing.
            switch (controlType)
            {
                case "SL":
                    SLEnabled = true;
                    slNumeric.GetNumeric().Focus();
                    break;
                case "SLL":
                    SLEnabled = true;
                    slLimitNumeric.Focus();
                    break;
                case "TP":
                    TPEnabled = true;
                    tpNumeric.Focus();
                    break;
            }
        }

        protected void NotifyStateChanged()
        {
            // Raises the stateChanged delegate only when someone is subscribed.
            if (stateChanged != null)
            {
                stateChanged();
            }
        }

        private void UpdateSLBorder()
        {
            // Border priority: a disabled numeric gets no border, an invalid one the error pen, a
            // focused one the focus pen, and anything else none.
            if (!slNumeric.Enabled)
            {
                slEnabilityControl.EnableCheckBox.CustomBorderPen = null;
            }
            else if (!IsSLNumericValid)
            {
                slEnabilityControl.EnableCheckBox.CustomBorderPen = Core.AppContext2.GetInstance().Theme.Brushes.GetErrorBorderPen();
            }
            else if (slNumeric.GetNumeric().Focused)
            {
                slEnabilityControl.EnableCheckBox.CustomBorderPen = Core.AppContext2.GetInstance().Theme.Brushes.GetFocusBorderPen();
            }
            else
            {
                slEnabilityControl.EnableCheckBox.CustomBorderPen = null;
            }
        }

        private void UpdateTPBorder()
        {
            if (!tpNumeric.Enabled)
            {
                tpEnabilityControl.EnableCheckBox.CustomBorderPen = null;
            }
            else if (!IsTPNumericValid)
            {
                tpEnabilityControl.EnableCheckBox.CustomBorderPen = Core.AppContext2.GetInstance().Theme.Brushes.GetErrorBorderPen();
            }
            else if (tpNumeric.Focused)
            {
                tpEnabilityControl.EnableCheckBox.CustomBorderPen = Core.AppContext2.GetInstance().Theme.Brushes.GetFocusBorderPen();
            }
            else
            {
                tpEnabilityControl.EnableCheckBox.CustomBorderPen = null;
            }
            // The checkbox is refreshed so the new border is drawn at once.
            tpEnabilityControl.EnableCheckBox.Refresh();
        }

        private void UpdateInfo()
        {
            if (instrument != null)
            {
                // Flags a pending quote refresh, so the next Tick redoes breakeven and risk, then
                // raises OnUpdateOrderParams.
                OnQuote(instrument.LastQuote);
            }
            OnUpdateOrderParams?.Invoke();
        }

        private decimal CalculateBreakevenOffset(Quote1Message msg, Instrument instrument)
        {
            // The opposite quote side is used: the bid for operation 10000 and the ask otherwise,
            // with a missing price becoming 0.
            double num = Utils.ValidOrDefault((operation != 10000) ? msg.AskSpread(Account, Instrument, true) : msg.BidSpread(Account, Instrument, true), 0.0);
            // The distance to BreakevenPrice becomes ticks through CalculateTicks, then price
            // units in the points view when an instrument is given.
            return CalculateTicks((decimal)num - (decimal)BreakevenPrice) * ((Utils.OffsetView == OffsetModeView.Points && instrument != null) ? ((decimal)instrument.PointSize) : decimal.One);
        }

        public static decimal ReadNumericValue(NumericUpDown numeric, bool offsetMode, double? pointSize)
        {
            decimal num = numeric.Value;
            // The inverse of SetScaledNumericValue. A missing or zero PointSize leaves the value
            // unscaled.
            if (offsetMode && Utils.OffsetView == OffsetModeView.Points && pointSize.HasValue && pointSize.Value != 0.0)
            {
                num /= (decimal)pointSize.Value;
            }
            return num;
        }

        public static void ConfigureNumeric(AdvancedStyle.AdvancedNumeric numeric, bool offsetMode, Instrument instrument)
        {
            int decimals = 0;
            decimal minValue = default(decimal);
            Utils.GetPrecision(instrument, out decimals, out minValue, offsetMode);
            // Increments are multiples of the precision minimum. Example: minValue 0.01 with
            // PriceIncKoef 5 gives Increment 0.05. The instrument must not be null.
            decimal ctrlInc = minValue * instrument.getInstrumentTypeSttings().PriceIncCtrl;
            decimal altInc = minValue * instrument.getInstrumentTypeSttings().PriceIncAlt;
            decimal incrementFactor = instrument.getInstrumentTypeSttings().PriceIncKoef;
            numeric.DecimalPlaces = decimals;
            numeric.Minimum = minValue;
            numeric.Increment = minValue * incrementFactor;
            numeric.Maximum = new decimal(9999999999L);
            numeric.CtrlInc = ctrlInc;
            numeric.AltInc = altInc;
            numeric.RoundToValue = minValue;
        }

        public static bool SetScaledNumericValue(NumericUpDown numeric, decimal dec, bool offsetMode, double? pointSize)
        {
            decimal num = dec;
            // In offset mode with the points view, the value is multiplied by PointSize. Example:
            // 25 with 0.0001 becomes 0.0025. The return value is passed through from
            // SetNumericValue.
            if (offsetMode && pointSize.HasValue && Utils.OffsetView == OffsetModeView.Points)
            {
                num *= (decimal)pointSize.Value;
            }
            return AdvancedStyle.AdvancedNumeric.SetNumericValue(numeric, num);
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes designer components only on explicit disposal, then lets the base class
            // release the control.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Builds the child controls and wires RiskLabelTextChanged and the trigger radio handlers.
        /// The maxima, increments and precision set here are overwritten by the constructor and
        /// ConfigureNumerics.
        /// </summary>
        private void InitializeComponent()
        {
            slEnabilityControl = new EnabilityControl();
            tpEnabilityControl = new EnabilityControl();
            tpNumeric = new AdvancedStyle.AdvancedNumeric();
            slLabel = new AdvancedStyle.AdvancedLabel();
            slLimitLabel = new AdvancedStyle.AdvancedLabel();
            tpLabel = new AdvancedStyle.AdvancedLabel();
            slPriceRiskLabel = new AdvancedStyle.AdvancedLabel();
            slPriceRiskPriceLabel = new AdvancedStyle.AdvancedLabel();
            slPriceRiskRiskLabel = new AdvancedStyle.AdvancedLabel();
            slRiskPanel = new Panel();
            tpPriceRiskRiskLabel = new AdvancedStyle.AdvancedLabel();
            tpPriceRiskPriceLabel = new AdvancedStyle.AdvancedLabel();
            tpPriceRiskLabel = new AdvancedStyle.AdvancedLabel();
            tpRiskPanel = new Panel();
            slNumeric = new TrailingNumericComboBox();
            slLimitNumeric = new NumericComboBox();
            breakevenLabel = new AdvancedStyle.AdvancedLabel();
            breakevenButton = new AdvancedStyle.AdvancedButton();
            breakevenCurrentPrice = new AdvancedStyle.AdvancedLabel();
            slTriggerLabel = new AdvancedStyle.AdvancedLabel();
            slTriggerPanel = new TriggerPanel();
            slAskTriggerRadioButton = new AdvancedStyle.AdvancedRadioButton();
            slBidTriggerRadioButton = new AdvancedStyle.AdvancedRadioButton();
            tpTriggerLabel = new AdvancedStyle.AdvancedLabel();
            tpTriggerPanel = new TriggerPanel();
            tpAskTriggerRadioButton = new AdvancedStyle.AdvancedRadioButton();
            tpBidTriggerRadioButton = new AdvancedStyle.AdvancedRadioButton();
            SuspendLayout();
            breakevenLabel.Location = new System.Drawing.Point(16, 43);
            breakevenLabel.Name = "breakevenLabel";
            breakevenLabel.Size = new Size(41, 13);
            breakevenLabel.TextAlign = ContentAlignment.MiddleLeft;
            breakevenLabel.TextAlignment = StringAlignment.Near;
            breakevenLabel.TextLineAlignment = StringAlignment.Center;
            breakevenCurrentPrice.Location = new System.Drawing.Point(16, 43);
            breakevenCurrentPrice.Name = "breakevenCurrentPrice";
            breakevenCurrentPrice.Size = new Size(41, 13);
            breakevenCurrentPrice.TextAlign = ContentAlignment.MiddleLeft;
            breakevenCurrentPrice.TextAlignment = StringAlignment.Near;
            breakevenCurrentPrice.TextLineAlignment = StringAlignment.Center;
            breakevenButton.MainButtonGroupLocation = AdvancedStyle.AdvancedButtonGroupLocation.RightQuarter;
            slEnabilityControl.BoundControl = null;
            slEnabilityControl.Location = new System.Drawing.Point(109, 35);
            slEnabilityControl.Name = "slEnabilityControl";
            slEnabilityControl.Size = new Size(150, 39);
            slEnabilityControl.TabIndex = 13;
            slEnabilityControl.EnableCheckBox.Text = "SL";
            slEnabilityControl.EnableCheckBox.TooltipDirection = ToolTipKind.Bottom;
            tpEnabilityControl.BoundControl = null;
            tpEnabilityControl.Location = new System.Drawing.Point(109, 156);
            tpEnabilityControl.Name = "tpEnabilityControl";
            tpEnabilityControl.Size = new Size(150, 40);
            tpEnabilityControl.TabIndex = 12;
            tpEnabilityControl.EnableCheckBox.Text = "TP";
            tpEnabilityControl.EnableCheckBox.TooltipDirection = ToolTipKind.Bottom;
            tpNumeric.AltInc = new decimal(new int[4] { 1, 0, 0, 0 });
            tpNumeric.Coefficient = new decimal(new int[4] { 1, 0, 0, 0 });
            tpNumeric.CorrectValue = true;
            tpNumeric.CtrlInc = new decimal(new int[4] { 1, 0, 0, 0 });
            tpNumeric.EvenOddMode = AdvancedStyle.EvenOddMode.Standart;
            tpNumeric.Increment = new decimal(new int[4] { 1, 0, 0, 0 });
            tpNumeric.Location = new System.Drawing.Point(93, 124);
            tpNumeric.LocationStyle = AdvancedStyle.AdvancedButtonGroupLocation.Left;
            tpNumeric.Maximum = new decimal(new int[4] { 100, 0, 0, 0 });
            tpNumeric.Minimum = new decimal(new int[4]);
            tpNumeric.Size = new Size(120, 30);
            tpNumeric.TabIndex = 3;
            tpNumericCombo = new NumericComboBox(tpNumeric);
            tpNumeric.Name = "tpNumeric";
            slLabel.Location = new System.Drawing.Point(16, 43);
            slLabel.Name = "slLabel";
            slLabel.Size = new Size(41, 13);
            slLabel.TextAlign = ContentAlignment.MiddleLeft;
            slLabel.TextAlignment = StringAlignment.Near;
            slLabel.TextLineAlignment = StringAlignment.Center;
            slLimitLabel.Location = new System.Drawing.Point(16, 43);
            slLimitLabel.Name = "slLimitLabel";
            slLimitLabel.Size = new Size(41, 13);
            slLimitLabel.TextAlign = ContentAlignment.MiddleLeft;
            slLimitLabel.TextAlignment = StringAlignment.Near;
            slLimitLabel.TextLineAlignment = StringAlignment.Center;
            tpLabel.Location = new System.Drawing.Point(14, 159);
            tpLabel.Name = "tpLabel";
            tpLabel.Size = new Size(43, 13);
            tpLabel.TextAlign = ContentAlignment.MiddleLeft;
            tpLabel.TextAlignment = StringAlignment.Near;
            tpLabel.TextLineAlignment = StringAlignment.Center;
            slPriceRiskLabel.Location = new System.Drawing.Point(14, 94);
            slPriceRiskLabel.Name = "slPriceRiskLabel";
            slPriceRiskLabel.Size = new Size(86, 13);
            slPriceRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            slPriceRiskLabel.TextAlignment = StringAlignment.Near;
            slPriceRiskLabel.TextLineAlignment = StringAlignment.Center;
            slRiskPanel.Name = "slRiskPanel";
            slRiskPanel.Controls.Add(slPriceRiskRiskLabel);
            slRiskPanel.Controls.Add(slPriceRiskPriceLabel);
            slPriceRiskPriceLabel.Name = "slPriceRisk_PriceLabel";
            slPriceRiskPriceLabel.TextAlign = ContentAlignment.MiddleRight;
            slPriceRiskPriceLabel.TextAlignment = StringAlignment.Far;
            slPriceRiskPriceLabel.TextLineAlignment = StringAlignment.Center;
            slPriceRiskPriceLabel.WordWrap = false;
            slPriceRiskPriceLabel.Dock = DockStyle.Right;
            slPriceRiskPriceLabel.TextChanged += RiskLabelTextChanged;
            slPriceRiskRiskLabel.Name = "slPriceRisk_RiskLabel";
            slPriceRiskRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            slPriceRiskRiskLabel.TextAlignment = StringAlignment.Near;
            slPriceRiskRiskLabel.TextLineAlignment = StringAlignment.Center;
            slPriceRiskRiskLabel.WordWrap = false;
            slPriceRiskRiskLabel.Dock = DockStyle.Fill;
            slPriceRiskRiskLabel.TextChanged += RiskLabelTextChanged;
            slTriggerLabel.Name = "slTriggerLabel";
            slTriggerLabel.Size = new Size(86, 13);
            slTriggerLabel.TextAlign = ContentAlignment.MiddleLeft;
            slTriggerLabel.TextAlignment = StringAlignment.Near;
            slTriggerLabel.TextLineAlignment = StringAlignment.Center;
            slTriggerPanel.Controls.Add(slAskTriggerRadioButton);
            slTriggerPanel.Controls.Add(slBidTriggerRadioButton);
            slTriggerPanel.Name = "slTriggerPanel";
            slBidTriggerRadioButton.Name = "slBidTriggerRadioButton";
            slBidTriggerRadioButton.Size = new Size(100, 21);
            slBidTriggerRadioButton.Location = new System.Drawing.Point(0, 0);
            slBidTriggerRadioButton.CheckedChanged += TriggerRadioCheckedChanged;
            slAskTriggerRadioButton.Name = "slAskTriggerRadioButton";
            slAskTriggerRadioButton.Size = new Size(100, 21);
            slAskTriggerRadioButton.Location = new System.Drawing.Point(100, 0);
            slAskTriggerRadioButton.CheckedChanged += TriggerRadioCheckedChanged;
            tpRiskPanel.Name = "tpRiskPanel";
            tpRiskPanel.Controls.Add(tpPriceRiskRiskLabel);
            tpRiskPanel.Controls.Add(tpPriceRiskPriceLabel);
            tpPriceRiskRiskLabel.Name = "tpPriceRisk_RiskLabel";
            tpPriceRiskRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            tpPriceRiskRiskLabel.TextAlignment = StringAlignment.Near;
            tpPriceRiskRiskLabel.TextLineAlignment = StringAlignment.Center;
            tpPriceRiskRiskLabel.WordWrap = false;
            tpPriceRiskRiskLabel.Dock = DockStyle.Fill;
            tpPriceRiskRiskLabel.TextChanged += RiskLabelTextChanged;
            tpPriceRiskPriceLabel.Name = "tpPriceRisk_PriceLabel";
            tpPriceRiskPriceLabel.TextAlign = ContentAlignment.MiddleRight;
            tpPriceRiskPriceLabel.TextAlignment = StringAlignment.Far;
            tpPriceRiskPriceLabel.TextLineAlignment = StringAlignment.Center;
            tpPriceRiskPriceLabel.WordWrap = false;
            tpPriceRiskPriceLabel.Dock = DockStyle.Right;
            tpPriceRiskPriceLabel.TextChanged += RiskLabelTextChanged;
            tpPriceRiskLabel.Location = new System.Drawing.Point(14, 216);
            tpPriceRiskLabel.Name = "tpPriceRiskLabel";
            tpPriceRiskLabel.ShowToolTip = false;
            tpPriceRiskLabel.Size = new Size(88, 13);
            tpPriceRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            tpPriceRiskLabel.TextAlignment = StringAlignment.Near;
            tpPriceRiskLabel.TextLineAlignment = StringAlignment.Center;
            tpTriggerLabel.Name = "tpTriggerLabel";
            tpTriggerLabel.Size = new Size(86, 13);
            tpTriggerLabel.TextAlign = ContentAlignment.MiddleLeft;
            tpTriggerLabel.TextAlignment = StringAlignment.Near;
            tpTriggerLabel.TextLineAlignment = StringAlignment.Center;
            tpTriggerPanel.Controls.Add(tpAskTriggerRadioButton);
            tpTriggerPanel.Controls.Add(tpBidTriggerRadioButton);
            tpTriggerPanel.Name = "tpTriggerPanel";
            tpBidTriggerRadioButton.Name = "tpBidTriggerRadioButton";
            tpBidTriggerRadioButton.Size = new Size(100, 21);
            tpBidTriggerRadioButton.Location = new System.Drawing.Point(0, 0);
            tpBidTriggerRadioButton.CheckedChanged += TriggerRadioCheckedChanged;
            tpAskTriggerRadioButton.Name = "tpAskTriggerRadioButton";
            tpAskTriggerRadioButton.Size = new Size(100, 21);
            tpAskTriggerRadioButton.Location = new System.Drawing.Point(100, 0);
            tpAskTriggerRadioButton.CheckedChanged += TriggerRadioCheckedChanged;
            slNumeric.SetAltInc(new decimal(new int[4] { 1, 0, 0, 0 }));
            slNumeric.SetCtrlInc(new decimal(new int[4] { 1, 0, 0, 0 }));
            slNumeric.SetDecimalPlaces(0);
            slNumeric.SetIncrement(new decimal(new int[4] { 1, 0, 0, 0 }));
            slNumeric.Location = new System.Drawing.Point(109, 6);
            slNumeric.SetMaximum(new decimal(new int[4] { 100, 0, 0, 0 }));
            slNumeric.SetMinimum(new decimal(new int[4]));
            slNumeric.Name = "slNumeric";
            slNumeric.GetNumeric().Name = slNumeric.Name + "_innerNumeric";
            slNumeric.SetRoundToValue(new decimal(new int[4] { 1, 0, 0, 0 }));
            slNumeric.SetShowTrailingButton(true);
            slNumeric.SetShowLabel(false);
            slNumeric.TabIndex = 14;
            slNumeric.SetValue(new decimal(new int[4]));
            slLimitNumeric.SetAltInc(new decimal(new int[4] { 1, 0, 0, 0 }));
            slLimitNumeric.SetCtrlInc(new decimal(new int[4] { 1, 0, 0, 0 }));
            slLimitNumeric.SetDecimalPlaces(0);
            slLimitNumeric.SetIncrement(new decimal(new int[4] { 1, 0, 0, 0 }));
            slLimitNumeric.Location = new System.Drawing.Point(109, 6);
            slLimitNumeric.SetMaximum(new decimal(new int[4] { 100, 0, 0, 0 }));
            slLimitNumeric.SetMinimum(new decimal(new int[4]));
            slLimitNumeric.Name = "slLimitNumeric";
            slLimitNumeric.Numeric.Name = slLimitNumeric.Name + "_innerNumeric";
            slLimitNumeric.SetRoundToValue(new decimal(new int[4] { 1, 0, 0, 0 }));
            slLimitNumeric.TabIndex = 15;
            slLimitNumeric.SetValue(new decimal(new int[4]));
            Controls.Add(tpEnabilityControl);
            Controls.Add(tpRiskPanel);
            Controls.Add(tpPriceRiskLabel);
            Controls.Add(tpTriggerLabel);
            Controls.Add(tpTriggerPanel);
            Controls.Add(slRiskPanel);
            Controls.Add(slPriceRiskLabel);
            Controls.Add(slTriggerLabel);
            Controls.Add(slTriggerPanel);
            Controls.Add(tpLabel);
            Controls.Add(slLabel);
            Controls.Add(slLimitLabel);
            Controls.Add(slEnabilityControl);
            Controls.Add(slLimitNumeric);
            Controls.Add(breakevenButton);
            Controls.Add(breakevenCurrentPrice);
            Controls.Add(breakevenLabel);
            Name = "SLTPControl";
            Size = new Size(269, 268);
            ResumeLayout(false);
            PerformLayout();
        }
    }
}
