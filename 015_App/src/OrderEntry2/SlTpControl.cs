/*
 * Runs the stop-loss and take-profit inputs of an order entry form: two legs, each switched on by
 * a checkbox and each entered either as an absolute price or as an offset in a mode such as ticks
 * or percent, plus an optional stop-limit input for the stop. The owner feeds in instrument,
 * account, operation, price type and order prices through properties, and several setters re-run
 * InitializeControlsState (offset modes, then numeric ranges, then min/max bounds, then defaults)
 * and call MarkDirty. A periodic Tick turns the dirty flag into one refresh of the breakeven state
 * and the price/risk labels. Value-changed handlers collapse each shown value into a stored offset
 * (slOffset, slLimitOffset, tpOffset); GetSlTpHolder packs these into an OrderTriggerState and
 * ApplyHolder expands one back. UpdateControls lays the visible rows out top to bottom and sets
 * the control's height to the total.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;

using AccountLookup;
using Bindings2;
using Controls2;
using Execution;
using Instruments2;
using OrderEntry;
using Pricing;
using OrderSide = App.Alerts.OffsetType;
using ITradeItem = OrderTypes.PositionBase;
using Resources;
using RiskCalculation;
using TradingDefaults;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.controls.AdvancedStyle;
// The settings of the order entry's numeric inputs (OrderEntry.ControlParameter), as this control names them.
using ControlParams = OrderEntry.ControlParameter;
using static Charting.OrderNames;

using HistoryRequests2;
namespace OrderEntry2
{
    // An instrument's SL/TP defaults (018's InstrumentTypeDefaults, which the defaults manager finds
    // for an instrument); the bare name is also that namespace.
    using InstrumentDefaults = global::InstrumentDefaults.InstrumentTypeDefaults;

    /// <summary>
    /// Stop loss and take profit parameters panel.
    /// </summary>
    public partial class SlTpControl : System.Windows.Forms.UserControl, ILocalizable, IThemeable
    {
        /// <summary>
        /// Codes that operation, priceType and a position's side are compared against.
        /// UpdateNumericsMinMax tests operation == OperationSell and treats anything else as a buy,
        /// while the other members test Operation == OperationBuy and treat anything else as a
        /// sell.
        /// </summary>
        private const int OperationBuy = 10000;
        private const int OperationSell = 10001;
        private const int PriceTypeMarket = 10031;
        private const int PriceTypeMarketOffset = 10034;
        private const int PriceTypeStop = 10073;
        private const int PriceTypeDualPrice = 10076;
        private const int PriceTypeUnbounded = 10070;

        /// <summary>
        /// Raised by the instrument, account, order-price and order-list setters, by the value
        /// handlers, by the SL checkbox and by the trailing toggle. The Operation, PriceType,
        /// Product, Quantity and SlTpState setters and the TP checkbox handler do not raise it.
        /// </summary>
        public event Action OrderParamsChanged;

        // Обработчики событий - состояние SL опции изменилось
        public event Action SlCheckedChanged;
        // Обработчики событий - состояние TP опции изменилось
        public event Action TpCheckedChanged;

        /// <summary>
        /// Chosen at construction and never changed. Without a holder that has prices,
        /// UpdateOffsetModes uses it to decide whether each leg is entered as a price (null mode)
        /// or as an offset. With such a holder it still keeps TP in price mode in one case.
        /// </summary>
        private SltpMode mode;
        /// <summary>
        /// The instrument the panel works for, read and written through CurrentOrder. BasePrice,
        /// SlBasePrice, BreakevenPrice, ApplyPriceRange and CalculateTicksForPrice call it without
        /// a null check, so they expect it to be set.
        /// </summary>
        private Trading.Orders.IInstrument instrument;
        private Account account;
        /// <summary>
        /// Supplies the asset name, truncation and formatting for the risk labels;
        /// UpdatePriceRiskLabels does nothing while it is null.
        /// </summary>
        private AssetBalance assetBalance;
        private int operation;
        private int priceType;
        /// <summary>
        /// slValue and tpValue are the order's own prices, not the legs. CheckSLTPOrderParams
        /// passes slValue as the order price and tpValue as the stop price, BasePrice picks one of
        /// them by price type, and dual-price risk is measured from both.
        /// </summary>
        private decimal slValue;
        private decimal tpValue;
        private ProductType product;
        private decimal quantity;
        /// <summary>
        /// Null means the leg is entered as an absolute price. A value means it is entered as an
        /// offset in that mode, which also decides how the input is collapsed, expanded, bounded
        /// and labelled.
        /// </summary>
        private OffsetModeView? slMode;
        private OffsetModeView? tpMode;
        /// <summary>
        /// An existing SL/TP holder; when set and carrying prices, UpdateOffsetModes derives both
        /// modes from it instead of from mode and settings.
        /// </summary>
        private OrderTriggerState slTpState;
        private bool isBreakevenVisible;
        /// <summary>
        /// NaN means no breakeven price; any other value takes precedence in BasePrice over market
        /// and order prices.
        /// </summary>
        private double breakevenPrice = double.NaN;
        private Action layoutChanged;
        private ArrayList orderList;
        /// <summary>
        /// When this is an OrderTypes.Position2, MarketPrice quotes the other side, the risk uses
        /// its open cross price and the checker is told it is a position. Whenever it is set,
        /// IsSlLimitVisible follows its holder.
        /// </summary>
        private ITradeItem tradeItem;
        /// <summary>
        /// Bounds that ProcessCustomErrors checks the legs against; they are not pushed to the
        /// inputs. UpdateNumericsMinMax recomputes them from the live base price, so they move with
        /// the quote on each Tick while a leg is on.
        /// </summary>
        private decimal slMaximum;
        private decimal slMinimum;
        private decimal tpMaximum;
        private decimal tpMinimum;
        /// <summary>
        /// Each leg keeps two forms. The Offset field holds the value collapsed by
        /// PriceCalculator.CollapseValue in the leg's current mode, which GetSlTpHolder sends and
        /// the risk maths use. The RawValue field holds the number as shown. ProcessCustomErrors
        /// compares the raw value in Ticks mode and the offset otherwise.
        /// </summary>
        private decimal slOffset;
        private decimal slRawValue;
        private decimal slLimitOffset;
        private decimal slLimitRawValue;
        private decimal tpOffset;
        private decimal tpRawValue;
        /// <summary>
        /// Bid or Ask quote each leg triggers on. Written only by
        /// TriggerRadioButton_CheckedChanged; read by the base prices and GetSlTpHolder when custom
        /// triggers are allowed.
        /// </summary>
        private TriggerPrice slTrigger;
        private TriggerPrice tpTrigger;
        /// <summary>
        /// showPriceRisk gates the price/risk rows in UpdateControls; checkPriceLimits is passed on
        /// to SlTpChecker.
        /// </summary>
        private bool showPriceRisk = true;
        private bool checkPriceLimits = true;
        /// <summary>
        /// These are only the local switches; IsTriggerAllowed and IsTriggerVisible also require
        /// user-level and instrument permissions.
        /// </summary>
        private bool isTriggerAllowed;
        private bool isTriggerVisible;
        /// <summary>
        /// Local switch; IsOvernightTradingAllowed also needs an account that allows
        /// pre/post-market trading.
        /// </summary>
        private bool isOvernightEnabled;
        /// <summary>
        /// Set by MarkDirty and cleared by Tick after one refresh, so any number of changes between
        /// ticks cost a single UpdateSpreads or label update.
        /// </summary>
        private bool isUpdatePending;
        private System.ComponentModel.IContainer components;

        private EnabilityControl slEnabilityControl;
        private EnabilityControl tpEnabilityControl;
        private AdvancedNumeric tpNumeric;
        private AdvancedControls.NumericControl tpNumericInput;
        private AdvancedLabel slLabel;
        protected AdvancedLabel slLimitLabel;
        protected AdvancedLabel tpLabel;
        private AdvancedLabel slPriceRiskLabel;
        private Panel slRiskPanel;
        private AdvancedLabel slPriceRiskPriceLabel;
        private AdvancedLabel slPriceRiskRiskLabel;
        private Panel tpRiskPanel;
        private AdvancedLabel tpPriceRiskRiskLabel;
        private AdvancedLabel tpPriceRiskPriceLabel;
        private AdvancedLabel tpPriceRiskLabel;
        private AdvancedNumericGroup slNumeric;
        private AdvancedControls.NumericControl slLimitNumeric;
        private AdvancedLabel breakevenLabel;
        private AdvancedButton breakevenButton;
        private AdvancedLabel breakevenCurrentPrice;
        private AdvancedLabel slTriggerLabel;
        private RadioGroupPanel slTriggerPanel;
        private AdvancedRadioButton slBidTriggerRadioButton;
        private AdvancedRadioButton slAskTriggerRadioButton;
        private AdvancedLabel tpTriggerLabel;
        private RadioGroupPanel tpTriggerPanel;
        private AdvancedRadioButton tpBidTriggerRadioButton;
        private AdvancedRadioButton tpAskTriggerRadioButton;
        private OvernightExecutionControl slOvernightExecutionControl;
        private OvernightExecutionControl tpOvernightExecutionControl;

        /// <summary>
        /// Флаг говорит о том может ли пользователь изменять SL и TP параметры
        /// </summary>
        public virtual Boolean IsAllowUpdateSLTP
        {
            // Asks the session with a null account, so the answer does not depend on Account;
            // GetSlTpHolder asks about the same function for the current Account.
            get { return global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", (com.TalnoNor.Trading.cache.Account)null); }
        }

        public Trading.Orders.IInstrument CurrentOrder
        {
            get { return instrument; }
            set
            {
                // Reassigning the same instrument is a no-op: no re-initialization, no dirty mark,
                // no event.
                if (instrument == value)
                    return;
                instrument = value;
                InitializeControlsState();
                MarkDirty();
                OrderParamsChanged?.Invoke();
            }
        }

        public virtual Account Account
        {
            get { return account; }
            set
            {
                // No equality guard here. Assigning the same account again still re-runs
                // InitializeControlsState, which rewrites the defaults of legs that are off, and
                // raises OrderParamsChanged.
                account = value;
                InitializeControlsState();
                MarkDirty();
                OrderParamsChanged?.Invoke();
            }
        }

        public int Operation
        {
            get { return operation; }
            set
            {
                if (operation == value)
                    return;
                // The bounds depend on the side, so they are recomputed first. ApplyDefaultValues
                // then places the defaults of legs that are off on the new side and re-reads the
                // buy or sell trigger defaults.
                operation = value;
                UpdateNumericsMinMax();
                ApplyDefaultValues();
            }
        }

        public int PriceType
        {
            get { return priceType; }
            set
            {
                if (priceType == value)
                    return;
                // The price type changes the base price. For dual-price and market-offset it also
                // forces offset entry in UpdateOffsetModes, so everything is re-derived. Localize
                // follows because the label and tooltip texts depend on whether a mode is set.
                priceType = value;
                InitializeControlsState();
                UpdatePriceRiskLabels();
                Localize();
            }
        }

        public decimal SlValue
        {
            get { return slValue; }
            set
            {
                if (slValue == value)
                    return;
                // The order price feeds BasePrice, so the SL and TP bounds move with it.
                slValue = value;
                UpdateNumericsMinMax();
                MarkDirty();
                OrderParamsChanged?.Invoke();
            }
        }

        public decimal TpValue
        {
            get { return tpValue; }
            set
            {
                if (tpValue == value)
                    return;
                // For PriceTypeStop BasePrice reads this stop price, so the bounds are recomputed
                // here too.
                tpValue = value;
                UpdateNumericsMinMax();
                MarkDirty();
                OrderParamsChanged?.Invoke();
            }
        }

        private double MarketPrice
        {
            get
            {
                Quote1Message quote = instrument?.GetLastValidQuote(PriceType);
                // With no instrument or no valid quote the order's own price slValue stands in, so
                // callers always get a number.
                if (quote == null)
                    return (double)slValue;
                // An existing position is priced on the reverse side of a new order. A position
                // whose side is OperationBuy takes the bid spread and any other the ask. A new buy
                // order below takes the ask and any other operation the bid.
                OrderTypes.Position2 position = tradeItem as OrderTypes.Position2;
                if (position != null)
                {
                    if (((ITradeItem)position).GetSide() != OperationBuy)
                        return quote.AskSpread(account, instrument, true);
                    return quote.BidSpread(account, instrument, true);
                }
                if (Operation != OperationBuy)
                    return quote.BidSpread(account, instrument, true);
                return quote.AskSpread(account, instrument, true);
            }
        }

        private double BasePrice
        {
            get
            {
                // Precedence: a breakeven price wins. A market order then uses MarketPrice.
                // Market-offset moves MarketPrice by SlValue through CalculatePrice, added for a
                // buy and negated otherwise. PriceTypeStop uses the stop price tpValue, and every
                // other type uses the order price slValue.
                if (!double.IsNaN(BreakevenPrice))
                    return BreakevenPrice;
                if (PriceType == PriceTypeMarket)
                    return MarketPrice;
                if (PriceType == PriceTypeMarketOffset)
                    return (double)instrument.CalculatePrice(MarketPrice, Operation == OperationBuy ? SlValue : -SlValue, true);
                if (PriceType != PriceTypeStop)
                    return (double)slValue;
                return (double)tpValue;
            }
        }

        private double SlBasePrice
        {
            get
            {
                // Three cases. With custom triggers allowed, a market order and a quote, the leg
                // is measured from the chosen trigger side (Ask unless Bid is chosen). A trailing
                // stop on a market order uses MarketPrice and skips any breakeven price. Otherwise
                // BasePrice is used.
                Quote1Message quote = instrument.GetLastValidQuote(PriceType);
                if (IsTriggerAllowed && PriceType == PriceTypeMarket && quote != null)
                {
                    if (slTrigger != TriggerPrice.Bid)
                        return quote.AskSpread(Account, CurrentOrder, true);
                    return quote.BidSpread(Account, CurrentOrder, true);
                }
                if (IsSlTrailingStop && PriceType == PriceTypeMarket)
                    return MarketPrice;
                return BasePrice;
            }
        }

        private double TpBasePrice
        {
            get
            {
                // Same trigger case as SlBasePrice but with no trailing case, so TP otherwise
                // follows BasePrice, breakeven price included.
                Quote1Message quote = instrument.GetLastValidQuote(PriceType);
                if (IsTriggerAllowed && PriceType == PriceTypeMarket && quote != null)
                {
                    if (tpTrigger != TriggerPrice.Bid)
                        return quote.AskSpread(Account, CurrentOrder, true);
                    return quote.BidSpread(Account, CurrentOrder, true);
                }
                return BasePrice;
            }
        }

        public ProductType Product
        {
            get { return product; }
            set
            {
                if (product == value)
                    return;
                product = value;
                // Product only enters the risk calculation, so only the labels are refreshed.
                UpdatePriceRiskLabels();
            }
        }

        private OffsetModeView? SlMode
        {
            get { return slMode; }
            set
            {
                slMode = value;
                // Only the watermark suffix follows the mode here; ranges, bounds and label texts
                // are left as they are. InitializeControlsState and Localize update them after a
                // mode change.
                slNumeric.GetNumeric().Watermark = PriceCalculator.GetOffsetModeSuffix(slMode);
            }
        }

        private OffsetModeView? TpMode
        {
            get { return tpMode; }
            set
            {
                tpMode = value;
                tpNumeric.Watermark = PriceCalculator.GetOffsetModeSuffix(tpMode);
            }
        }

        public OrderTriggerState SlTpState
        {
            get { return slTpState; }
            set
            {
                // InitializeControlsState runs first so ApplyHolder's values land on top of the
                // defaults it writes; a null holder only re-initializes.
                slTpState = value;
                InitializeControlsState();
                if (slTpState != null)
                    ApplyHolder(slTpState);
            }
        }

        public virtual bool SL_ShowActivatingButton
        {
            get { return slEnabilityControl.ShowActivatingButton; }
            set { slEnabilityControl.ShowActivatingButton = value; }
        }

        public Color SlLabelForeColor
        {
            get { return slLabel.CustomForeColor; }
            set { slLabel.CustomForeColor = value; }
        }

        public Color SlLimitForeColor
        {
            get { return slLimitLabel.CustomForeColor; }
            set { slLimitLabel.CustomForeColor = value; }
        }

        public Color SlPriceRiskForeColor
        {
            get { return slPriceRiskLabel.CustomForeColor; }
            set { slPriceRiskLabel.CustomForeColor = value; }
        }

        public bool IsSlCorrectValue
        {
            get { return slNumeric.GetNumeric().CorrectValue; }
        }

        public bool IsSlEnabled
        {
            get { return slEnabilityControl.CheckBox.Checked; }
            set { slEnabilityControl.CheckBox.Checked = value; }
        }

        public bool IsTpCorrectValue
        {
            get { return tpNumeric.CorrectValue; }
        }

        public bool IsTpEnabled
        {
            get { return tpEnabilityControl.CheckBox.Checked; }
            set { tpEnabilityControl.CheckBox.Checked = value; }
        }

        public bool IsSlTrailingStop
        {
            // The constructor hooks slTrailingStop_CheckedChanged to this button, so setting the
            // property can convert the SL values and re-initialize the control.
            get { return slNumeric.GetButton().Checked; }
            set { slNumeric.GetButton().Checked = value; }
        }

        public bool IsSlTrailingStopEnabled
        {
            get { return slNumeric.GetButton().Enabled; }
            set { slNumeric.GetButton().Enabled = value; }
        }

        public bool IsBreakevenVisible
        {
            get { return isBreakevenVisible; }
            set { isBreakevenVisible = value; }
        }

        public double BreakevenPrice
        {
            get { return (breakevenPrice); }
            set
            {
                // Formatting goes through the instrument, so this setter needs CurrentOrder set.
                // It neither marks the control dirty nor refreshes bounds or labels.
                this.breakevenPrice = value;
                breakevenCurrentPrice.Text = this.instrument.formatPrice(value, true);
            }
        }

        public bool IsBreakevenChecked
        {
            get { return breakevenButton.Checked; }
        }

        public ArrayList OrderList
        {
            get { return orderList; }
            set
            {
                // No guard against the same list: bounds refresh, dirty mark and change event run
                // on every assignment.
                orderList = value;
                UpdateNumericsMinMax();
                MarkDirty();
                OrderParamsChanged?.Invoke();
            }
        }

        private bool IsSlLimitVisible
        {
            get
            {
                // A trailing stop never shows the limit input. With a trade item, a holder without
                // a stop price falls back to the Utils.UseStopLimitOrders setting, and a holder
                // with one shows the limit only if it carries a limit price. Without a trade item
                // the setting decides.
                if (IsSlTrailingStop)
                    return false;
                if (tradeItem != null)
                {
                    OrderTriggerState holder = tradeItem.SlTpHolder;
                    if (holder.IsStopPriceUnset)
                        return Utils.UseStopLimitOrders;
                    return !holder.IsLimitPriceUnset;
                }
                return Utils.UseStopLimitOrders;
            }
        }

        /// <summary>
        /// Флаг говорит о том следует ли отображать контрол, с помощью которого можно
        /// устанавливать тригеры и в инструменте
        /// </summary>
        public bool IsTriggerAllowed
        {
            get
            {
                // All four must hold: the local switch, SLTPTriggerParameters.IsAllowedForUser, an
                // instrument, and the instrument allowing a custom trigger price. The result is
                // false whenever CurrentOrder is null.
                return (this.isTriggerAllowed && SLTPTriggerParameters.IsAllowedForUser &&
                        (CurrentOrder != null) && CurrentOrder.IsAllowCustomSLTPTriggerPrice);
            }
            set { this.isTriggerAllowed = value; }
        }

        public bool IsTriggerVisible
        {
            // Also needs SLTPTriggerParameters.IsVisibleInOE. UpdateControls shows trigger rows
            // only when this and IsTriggerAllowed both hold.
            get { return (isTriggerVisible && SLTPTriggerParameters.IsVisibleInOE); }
            set { isTriggerVisible = value; }
        }

        public bool EnabilityVisible
        {
            // Write-only: shows or hides the enable checkboxes of both legs together.
            set
            {
                slEnabilityControl.IsEnabilityVisible = value;
                tpEnabilityControl.IsEnabilityVisible = value;
            }
        }

        public bool SlTrailingStopAllowed
        {
            get { return slNumeric.IsButtonAllowed(); }
            set { slNumeric.SetButtonAllowed(value); }
        }

        public decimal Quantity
        {
            get { return quantity; }
            set
            {
                // No equality guard or dirty mark; the risk labels are recomputed at once with the
                // new quantity.
                quantity = value;
                UpdatePriceRiskLabels();
            }
        }

        public bool IsOvernightEnabled
        {
            get { return isOvernightEnabled; }
            set { isOvernightEnabled = value; }
        }

        public bool IsOvernightTradingAllowed
        {
            get
            {
                // Needs the local switch, an account, and that account's
                // AllowTradingOnPrepostMarket flag.
                if (!IsOvernightEnabled)
                    return false;
                if (Account == null)
                    return false;
                return account.AllowTradingOnPrepostMarket;
            }
        }

        public bool? SlOvernightExecution
        {
            get
            {
                // Null when overnight trading is not allowed, which differs from an unchecked box
                // (false). The setter turns null into Utils.DefaultOvernightExecution.
                if (!IsOvernightTradingAllowed)
                    return null;
                return slOvernightExecutionControl.Checked;
            }
            set { slOvernightExecutionControl.Checked = value.GetValueOrDefault(Utils.DefaultOvernightExecution); }
        }

        public bool? TpOvernightExecution
        {
            get
            {
                if (!IsOvernightTradingAllowed)
                    return null;
                return tpOvernightExecutionControl.Checked;
            }
            set { tpOvernightExecutionControl.Checked = value.GetValueOrDefault(Utils.DefaultOvernightExecution); }
        }

        public bool SlOvernightActive
        {
            // Reads and writes the checkbox directly, without the allowance check that
            // SlOvernightExecution applies.
            get { return slOvernightExecutionControl.Checked; }
            set { slOvernightExecutionControl.Checked = value; }
        }

        public bool TpOvernightActive
        {
            get { return tpOvernightExecutionControl.Checked; }
            set { tpOvernightExecutionControl.Checked = value; }
        }

        public void SetInfoText(string text)
        {
            // The same focus hint goes to the stop, stop-limit and take-profit inputs.
            slNumeric.GetNumeric().OnFocusedInfoText = text;
            tpNumeric.OnFocusedInfoText = text;
            slLimitNumeric.InnerNumeric.OnFocusedInfoText = text;
        }

		/// <summary>
		/// InitializeComponent must run first because every later line reaches into the child
		/// controls it creates. slOffset, slLimitOffset and tpOffset are assigned only in the value
		/// handlers wired below. ThemeChanged runs last to apply colours and images to the finished
		/// controls.
		/// </summary>
		public SlTpControl(SltpMode mode)
		{
            // component initialization	
            this.InitializeComponent();

            // private fields initialization
            this.mode = mode;
            // Zero bounds until UpdateNumericsMinMax runs with an instrument.
            slMaximum = tpMaximum = Decimal.Zero;
            slMinimum = tpMinimum = Decimal.Zero;

            // controls initialization
            // SL

            // Стоп.Включить
            this.slEnabilityControl.LinkedControl = this.slNumeric;
            this.slEnabilityControl.CheckBox.CheckedChanged += new System.EventHandler(this.slEnabilityCheckBox_CheckedChanged);

            // Стоп
            this.slNumeric.SetMaximum(new Decimal(9999999999));
            // Enabled, focus and validity changes of the stop input each lead only to a repaint of
            // the SL checkbox border.
            this.slNumeric.EnabledChanged += new System.EventHandler(this.slNumeric_EnabledChanged);
            this.slNumeric.AddFocusChanged(new EventHandler(this.slNumeric_FocusChanged));

            // Trailing
            this.slNumeric.GetButton().AutoCheckOnClick = true;
            this.slNumeric.GetButton().ImageAlign = ContentAlignment.MiddleCenter;
            // The trailing button checks itself on click, so every click lands in
            // slTrailingStop_CheckedChanged.
            this.slNumeric.GetButton().CheckedChanged += new System.EventHandler(this.slTrailingStop_CheckedChanged);

            // стоп в абсолютных/процентах/тиках
            this.slNumeric.GetNumeric().TradingNumeric = true;
            this.slNumeric.GetNumeric().LocationStyle = AdvancedButtonGroupLocation.MainCenterLeft;
            // Edits drive slNumeric_ValueChanged, which collapses the shown value into slOffset.
            this.slNumeric.GetNumeric().ValueChanged += new EventHandler(this.slNumeric_ValueChanged);
            this.slNumeric.GetNumeric().CorrectValueStateChanged += new EventHandler(this.slNumeric_CorrectValueStateChanged);

            // Стоп-лимит
            this.slLimitNumeric.SetMaximum(new Decimal(9999999999));
            this.slLimitNumeric.TradingNumeric = true;
            // Combining the existing handler with ours through delegate addition keeps whatever
            // handler the input already had and adds slLimitNumeric_ValueChanged after it.
            this.slLimitNumeric.SetValueChangedHandler(this.slLimitNumeric.GetValueChangedHandler() + new System.EventHandler(this.slLimitNumeric_ValueChanged));

            // TP
            // Тейк - Профит .Включить
            this.tpEnabilityControl.LinkedControl = this.tpNumericInput;
            this.tpEnabilityControl.CheckBox.CheckedChanged += new System.EventHandler(this.tpEnabilityCheckBox_CheckedChanged);

            // Тейк-Профит
            this.tpNumeric.Maximum = new Decimal(9999999999);
            this.tpNumeric.TradingNumeric = true;
            this.tpNumeric.LocationStyle = AdvancedButtonGroupLocation.MainBottomLeft;
            this.tpNumeric.ValueChanged += new EventHandler(this.tpNumeric_ValueChanged);
            // TP listens to GotFocus and LostFocus separately, SL to one focus-changed event; both
            // end in the border update.
            this.tpNumeric.GotFocus += new System.EventHandler(this.tpNumeric_GotFocus);
            this.tpNumeric.LostFocus += new System.EventHandler(this.tpNumeric_LostFocus);
            this.tpNumeric.CorrectValueStateChanged += new EventHandler(this.tpNumeric_CorrectValueStateChanged);

            // Безубыток
            this.breakevenButton.Click += new EventHandler(this.breakevenButton_Click);
            // Click performs the breakeven action; CheckedChanged enforces what the checked state
            // implies.
            this.breakevenButton.CheckedChanged += new EventHandler(this.breakevenButton_CheckedChanged);

            this.ThemeChanged();
		}

        private void breakevenButton_CheckedChanged(object sender, EventArgs e)
        {
            // A call from another thread is re-posted with BeginInvoke, so the control changes
            // below run on the UI thread.
            if (InvokeRequired)
            {
                BeginInvoke(new Action<Object, EventArgs>(breakevenButton_CheckedChanged), sender, e);
                return;
            }
            // While breakeven is checked the SL value is computed, so the input is disabled.
            // Breakeven and trailing exclude each other: checking breakeven turns trailing off,
            // and entering trailing mode unchecks breakeven.
            slNumeric.GetNumeric().Enabled = !breakevenButton.Checked;
            if (IsSlTrailingStop && breakevenButton.Checked)
                IsSlTrailingStop = false;
        }

        private void breakevenButton_Click(object sender, EventArgs e)
        {
            // Three outcomes. With a trailing stop, the SL and limit inputs get the tick distance
            // from the last quote to the breakeven price. In offset mode the button toggles and
            // UpdateSpreads recomputes the SL from the quote. In price mode the breakeven price
            // itself goes into both inputs and the button is left unchecked.
            Trading.Orders.IInstrument inst = CurrentOrder;
            if (IsSlTrailingStop)
            {
                var newValue = CalculateTicksForPrice(inst.LastQuote);
                AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), newValue);
                AdvancedNumeric.SetNumericValue(slLimitNumeric.InnerNumeric, newValue);
            }
            else
            {
                if (SlMode.HasValue)
                {
                    breakevenButton.Checked = !breakevenButton.Checked;
                    UpdateSpreads(null);
                }
                else
                {
                    var newValue = this.BreakevenPrice;
                    AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), newValue);
                    AdvancedNumeric.SetNumericValue(slLimitNumeric.InnerNumeric, newValue);
                }
            }
        }

        public virtual void ApplyControlsParamsTable(Dictionary<String, ControlParams> controlsParams, OrderTriggerState holder)
        {
            InitializeControlsState();
            // Apply SLTP holder after InitializeControlsState because SLTPHolder overrides values
            if (holder != null)
                ApplyHolder(holder);
        }

        public virtual string CheckSLTPOrderParams()
        {
            // Gathers order and SL/TP state into a fresh SlTpChecker. A market order is checked at
            // MarketPrice and any other at slValue, with tpValue as the stop price and the holder
            // from GetSlTpHolder. The result is whatever Check returns.
            SlTpChecker checker = new SlTpChecker();
            checker.SetInstrument(instrument);
            checker.SetAccount(account);
            checker.SetOperation(operation);
            checker.SetPriceType(priceType);
            checker.SetPrice(PriceType == PriceTypeMarket ? MarketPrice : (double)SlValue);
            checker.SetStopPrice((double)TpValue);
            checker.SetCheckPriceLimits(checkPriceLimits);
            checker.SetSlTpHolder(GetSlTpHolder());
            checker.SetIsPosition(tradeItem is OrderTypes.Position2);
            checker.SetIsActivatedLimit(tradeItem != null && tradeItem.IsActivatedLimit);
            return checker.Check();
        }

        public virtual OrderTriggerState GetSlTpHolder()
        {
            OrderTriggerState holder = new OrderTriggerState();
            // Without the SLTP function for this account the holder comes back as newly
            // constructed, with neither leg filled in.
            if (!global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_SLTP", Account))
                return holder;
            if (IsSlEnabled)
            {
                // A trailing stop overrides the mode-derived type. StopPrice carries the collapsed
                // slOffset; the limit is added only while the limit input applies, and the trigger
                // only when custom triggers are allowed.
                holder.StopTriggerType = IsSlTrailingStop ? OrderSide.Trailing :
                               PriceCalculator.ToOffsetType(this.SlMode);
                holder.StopPrice = (double)slOffset;
                if (IsSlLimitVisible)
                    holder.LimitPrice = (double)this.slLimitOffset;
                if (IsTriggerAllowed)
                    holder.StopTriggerPrice = new TriggerPrice?(this.slTrigger);
            }
            else
            {
                // A switched-off stop leg is written as NaN for both stop and limit.
                holder.StopPrice = Double.NaN;
                holder.LimitPrice = Double.NaN;
            }
            if (IsTpEnabled)
            {
                // The TP leg travels in TrailingPrice, with its type in LimitTriggerType and its
                // trigger in LimitTriggerPrice; ApplyHolder reads it back from the same fields.
                holder.LimitTriggerType = PriceCalculator.ToOffsetType(this.TpMode);
                holder.TrailingPrice = (double)tpOffset;
                if (IsTriggerAllowed)
                    holder.LimitTriggerPrice = new TriggerPrice?(this.tpTrigger);
            }
            else
                holder.TrailingPrice = Double.NaN;

            return holder;
        }

        public void ApplyHolder(OrderTriggerState holder)
        {
            // The trailing state comes from the holder's IsStopLimit flag and is set first, so its
            // handler's re-initialization of modes and ranges happens before the values below are
            // written. The checkbox states follow, and their handlers refresh bounds and labels.
            this.IsSlTrailingStop = holder.IsStopLimit;
            IsSlEnabled = !holder.IsStopPriceUnset;
            IsTpEnabled = !holder.IsTrailingPriceUnset;
            
            Trading.Orders.IInstrument inst = CurrentOrder;
            if (!holder.IsStopPriceUnset)
            {
                // Holder values are collapsed offsets, so each is expanded with the mode the
                // holder implies (GetSlMode or GetTpMode), not with the control's SlMode. The
                // limit is written only when the stop itself is set.
                var newValue = PriceCalculator.ExpandValue(holder.StopPrice, inst, PriceCalculator.GetSlMode(inst, holder));
                AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), newValue);
                if (!holder.IsLimitPriceUnset)
                {
                    newValue = PriceCalculator.ExpandValue(holder.LimitPrice, inst, PriceCalculator.GetSlMode(inst, holder));
                    AdvancedNumeric.SetNumericValue(slLimitNumeric.InnerNumeric, newValue);
                }
                if (holder.StopTriggerPrice.HasValue)
                    SetTriggers(true, holder.StopTriggerPrice.Value);
            }
            if (!holder.IsTrailingPriceUnset)
            {
                var newValue = PriceCalculator.ExpandValue(holder.TrailingPrice, inst, PriceCalculator.GetTpMode(inst, holder));
                AdvancedNumeric.SetNumericValue(tpNumeric, newValue);
                if (holder.LimitTriggerPrice.HasValue)
                    SetTriggers(false, holder.LimitTriggerPrice.Value);
            }
        }
        
        public void RefreshAll()
        {
            // Full re-initialization: modes, ranges, bounds, and defaults for legs that are off.
            InitializeControlsState();
        }

        // Обработчик таймера
        public virtual void Tick()
        {
            // Bounds follow the live quote through the base prices, so they are recomputed on
            // every tick while a leg is on, whether or not the control is dirty.
            if (IsSlEnabled || IsTpEnabled)
                UpdateNumericsMinMax();

            if (!isUpdatePending) return;

            // With a quote, UpdateSpreads refreshes breakeven and then the labels; without one,
            // only the labels are refreshed. The flag is cleared after either path.
            if (instrument != null && instrument.LastQuote != null)
                UpdateSpreads(instrument.LastQuote);
            else
                UpdatePriceRiskLabels();
            isUpdatePending = false;
        }

        public void MarkDirty()
        {
            // With neither an instrument nor an account the mark is dropped; either one is enough
            // to mark.
            if (CurrentOrder == null && Account == null) return;
            isUpdatePending = true;
        }
        
        private void UpdateSpreads(Quote1Message data = null)
        {
            // Falls back to the instrument's last quote. With no quote at all nothing is
            // refreshed, labels included.
            if (data == null && instrument != null && instrument.LastQuote != null)
                data = instrument.LastQuote;

            if (data == null) return;

            // Breakeven cannot stay checked while SL is off.
            if (!IsSlEnabled)
                breakevenButton.Checked = false;

            // Breakeven is offered only while SL is on and Utils.CanCalculateBreakeven accepts the
            // quote, side, breakeven price, account and instrument.
            var checkTicks = Utils.CanCalculateBreakeven(data, operation, breakevenPrice, account, instrument);
            bool breakevenEnabled = IsSlEnabled & checkTicks;
            breakevenLabel.Enabled = breakevenCurrentPrice.Enabled = breakevenEnabled;
            breakevenButton.Enabled = breakevenEnabled;

            // A checked breakeven rewrites the SL input on every call with the tick distance to
            // breakeven. If that can no longer be computed, the button is unchecked and disabled
            // instead.
            if (IsBreakevenChecked)
            {
                if (checkTicks)
                    AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), CalculateTicksForPrice(data));
                else
                    breakevenButton.Checked = breakevenButton.Enabled = false;
            }

            UpdatePriceRiskLabels();
        }

        public void RefreshBreakevenPrice()
        {
            // Same recalculation as in UpdateSpreads, but only in offset mode and with no change
            // to the button states; without a last quote it does nothing.
            var d = instrument.LastQuote;
            if (d == null)
                return;
            if (SlMode.HasValue && IsBreakevenChecked && Utils.CanCalculateBreakeven(d, operation, breakevenPrice, account, instrument))
                AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), CalculateTicksForPrice(d));
        }

        private void UpdatePriceRiskLabels()
        {
            // Re-posted to the UI thread when called from another thread.
            if (this.InvokeRequired)
            {
                this.BeginInvoke(new Action(UpdatePriceRiskLabels));
                return;
            }
            Trading.Orders.IInstrument inst = CurrentOrder;
            Account acc = Account;
            AssetBalance ab = assetBalance;
            // Needs instrument, account and asset balance; without any of them the labels keep
            // their previous text.
            if (inst == null || acc == null || ab == null)
                return;
            // A leg that is off gets empty texts, which also makes Label_PriceRisk_TextChanged
            // collapse its price label.
            string sl_price = "", sl_risk = "", tp_price = "", tp_risk = "";
            if (IsSlEnabled)
            {
                sl_price = GetSlTpValueString(true);
                sl_risk = GetPriceRisk(true);
            }
            if (IsTpEnabled)
            {
                tp_price = GetSlTpValueString(false);
                tp_risk = GetPriceRisk(false);
            }

            slPriceRiskPriceLabel.Text = sl_price;
            slPriceRiskRiskLabel.Text = sl_risk;
            tpPriceRiskPriceLabel.Text = tp_price;
            tpPriceRiskRiskLabel.Text = tp_risk;

            UpdateRiskLabelColors();
        }

        private string GetSlTpValueString(bool isSL)
        {
            // The label shows the counterpart of the input. An offset-mode leg shows its resulting
            // absolute price, formatted with no mode. A price-mode leg shows its distance from the
            // base price, expanded and formatted in the instrument's ticks mode. Dual-price orders
            // show a placeholder.
            if (PriceType == PriceTypeDualPrice)
                return "---";
            var mode = isSL ? SlMode : TpMode;
            if (mode.HasValue)
                return PriceCalculator.FormatValue(GetPriceRiskOffset(isSL), CurrentOrder, null);

            OffsetModeView defaultMode = PriceCalculator.GetTicksMode(CurrentOrder);
            return PriceCalculator.FormatValue(
                PriceCalculator.ExpandValue(GetPriceRiskValueQuoteCurrency(isSL), CurrentOrder, defaultMode), CurrentOrder, defaultMode);
        }

        private decimal GetOffsetValue(bool isSL)
        {
            // Risk is taken at the level that would fill. With the limit input applied, a
            // price-mode leg uses the limit price itself. An offset-mode leg adds the limit offset
            // to the stop offset: a stop of 10 and a limit of 3 give 13 from the base. Otherwise,
            // and always for TP, the leg's own offset is used.
            if (isSL)
            {
                if (IsSlLimitVisible)
                {
                    if (!SlMode.HasValue)
                        return slLimitOffset;
                    return slOffset + slLimitOffset;
                }
                return slOffset;
            }
            return tpOffset;
        }

        private double GetPriceRiskOffset(bool isSL)
        {
            // Returns an absolute price in both modes: an offset-mode leg is turned into a price
            // from its base with CalculatePositionSlTp, and a price-mode leg already holds one.
            var price = isSL ? this.SlBasePrice : this.TpBasePrice;
            var riskValue = GetOffsetValue(isSL);
            var mode = (isSL ? SlMode : TpMode);
            var offsetType = PriceCalculator.ToOffsetType(mode);
            return mode.HasValue ? PriceCalculator.CalculatePositionSlTp(CurrentOrder, (Operation == OperationBuy), isSL, price, (double)riskValue, offsetType)
                : (double)riskValue;
        }

        private double GetPriceRiskValueQuoteCurrency(bool isSL)
        {
            // The reverse of GetPriceRiskOffset and returns a distance: a price-mode leg becomes
            // its distance from the base price through CalculatePriceDistance, and an offset-mode
            // leg already holds one.
            var price = isSL ? this.SlBasePrice : this.TpBasePrice;
            var riskValue = GetOffsetValue(isSL);
            var mode = (isSL ? SlMode : TpMode);
            var offsetType = PriceCalculator.ToOffsetType(mode);
            return !mode.HasValue ? PriceCalculator.CalculatePriceDistance(CurrentOrder, price, (double)riskValue, offsetType) : (double)riskValue;
        }
        
        private String GetPriceRisk(bool isSL)
        {
            if (!(isSL ? IsSlEnabled : IsTpEnabled)) return ""; // не ставили - не показываем

            // Risk is shown in quote currency when the session allows
            // FUNCTION_PL_IN_QUOTE_CURRENCY, otherwise in the panel's asset balance currency.
            var pl_in_quote = global::Charting.UserSession.Current.IsFunctionAllowed("FUNCTION_PL_IN_QUOTE_CURRENCY");

            var price = isSL ? SlBasePrice : TpBasePrice;
            var priceRiskOffset = GetPriceRiskOffset(isSL);
            double cross_price;
            // The cross rate is the position's open cross price for a position, the session cross
            // rate when risk is in quote currency, and 1 otherwise.
            OrderTypes.Position2 position = tradeItem as OrderTypes.Position2;
            if (position != null)
                cross_price = position.OpenCrossPrice;
            else if (pl_in_quote)
                cross_price = global::Charting.UserSession.Current.DCache.CrossRates.GetCrossPriceForPositionType(CurrentOrder, assetBalance.Asset.Name, Operation, Account);
            else
                cross_price = 1d;

            // Dual-price orders have two entry prices. The leg's offset is applied as a plain
            // price offset to each of slValue and tpValue, and the two risks read "first/second".
            if (PriceType == PriceTypeDualPrice)
            {
                double offset = isSL ? (double)slOffset : (double)tpOffset;
                double slPrice = PriceCalculator.CalculatePositionSlTp(CurrentOrder, Operation == OperationBuy, isSL, (double)SlValue, offset, OrderSide.Price);
                double tpPrice = PriceCalculator.CalculatePositionSlTp(CurrentOrder, Operation == OperationBuy, isSL, (double)TpValue, offset, OrderSide.Price);

                var riskValueLimitSL = RiskCalculator.CalculatePriceRisk(new PriceRiskParams(CurrentOrder, Account, Operation, Quantity, SlValue, (decimal)cross_price, (decimal)slPrice, null, null, Product)).Item2;
                var riskValueLimitTP = RiskCalculator.CalculatePriceRisk(new PriceRiskParams(CurrentOrder, Account, Operation, Quantity, TpValue, (decimal)cross_price, (decimal)tpPrice, null, null, Product)).Item2;

                var sl_risk_string = FormatRisk(pl_in_quote, assetBalance.Asset.TruncatePrice((double)riskValueLimitSL));
                var tp_risk_string = FormatRisk(pl_in_quote, assetBalance.Asset.TruncatePrice((double)riskValueLimitTP));

                return sl_risk_string + "/" + tp_risk_string;
            }

            // Risk is the P/L between the leg's base price and its absolute price at the current
            // quantity, product and cross rate; Item2 of the result is the value shown.
            decimal riskValue = RiskCalculator.CalculatePriceRisk(new PriceRiskParams(CurrentOrder, Account, Operation, Quantity, (decimal)price, (decimal)cross_price, (decimal)priceRiskOffset, null, null, Product)).Item2;
            double percent;
            // In Percent mode the percent shown is the entered offset itself; otherwise it is
            // computed from base price and leg price. The text reads risk followed by the percent
            // and its suffix in brackets.
            if (isSL)
                percent = SlMode == OffsetModeView.Percent ? (double)slOffset : PriceCalculator.CalculatePercent(price, priceRiskOffset);
            else
                percent = TpMode == OffsetModeView.Percent ? (double)tpOffset : PriceCalculator.CalculatePercent(price, priceRiskOffset);
            var risk = FormatRisk(pl_in_quote, assetBalance.Asset.TruncatePrice((double)riskValue));
            var percentText = PriceCalculator.FormatValue(percent, CurrentOrder, OffsetModeView.Percent) + " " + PriceCalculator.GetOffsetModeSuffix(OffsetModeView.Percent);
            return risk + " (" + percentText + ")";
        }

        private string FormatRisk(bool useQuoteCurrency, double riskValue)
        {
            // In quote currency, the account's balance for the instrument's Exp2 asset formats the
            // amount. Without such a balance it falls back to the raw number followed by Exp2.
            // Otherwise the panel's asset balance formats it.
            if (useQuoteCurrency)
            {
                AssetBalance balance = Account != null ? Account.GetAssetBalanceByName(CurrentOrder.Exp2) : null;
                if (balance == null)
                    return riskValue.ToString() + " " + CurrentOrder.Exp2;
                return balance.formatTruncatePrice(riskValue);
            }
            return assetBalance.Asset.formatTruncatePrice(riskValue);
        }

        private void UpdateRiskLabelColors()
        {
            // Colour follows the text alone: a leading minus gives the down colour, and anything
            // else, empty text included, gives the up colour.
            var colors = AppContext2.Instance.ThemeColors.Colors;
            slPriceRiskRiskLabel.CustomForeColor = !slPriceRiskRiskLabel.Text.StartsWith("-") ? colors.TableValueUpForeColor : colors.TableValueDownForeColor;
            tpPriceRiskRiskLabel.CustomForeColor = !tpPriceRiskRiskLabel.Text.StartsWith("-") ? colors.TableValueUpForeColor : colors.TableValueDownForeColor;
        }

        // SL контролы изменили свои состояния
        private void slEnabilityCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // UpdateSpreads runs first so that turning SL off also clears breakeven. Layout,
            // labels and border follow, and SlCheckedChanged is raised last, after the control is
            // consistent.
            UpdateSpreads(null);

            MarkDirty();
            OrderParamsChanged?.Invoke();

            UpdateNumericsMinMax();
            RaiseLayoutChanged();
            UpdatePriceRiskLabels();
            UpdateStopLossBorder();

            // Обработчики событий
            SlCheckedChanged?.Invoke();
        }

        // SL контролы изменили свои значения
        private void slNumeric_ValueChanged(Object sender, EventArgs e)
        {
            Decimal value = this.slNumeric.GetValue();
            // Collapsed with the current SlMode, so the same shown number is stored differently
            // after a mode change.
            this.slOffset = (decimal)PriceCalculator.CollapseValue((double)value, this.CurrentOrder, this.SlMode);
            this.slRawValue = value;

            MarkDirty();

            // Обработчики событий
            OrderParamsChanged?.Invoke();

            this.UpdatePriceRiskLabels();
        }

        // SLLimit контрол изменил свое значения
        private void slLimitNumeric_ValueChanged(Object sender, EventArgs e)
        {
            Decimal value = this.slLimitNumeric.GetValue();
            // The limit is collapsed with the stop's SlMode, so both SL inputs share one mode.
            this.slLimitOffset = (decimal)PriceCalculator.CollapseValue((double)value, this.CurrentOrder, this.SlMode);
            this.slLimitRawValue = value;

            MarkDirty();

            // Обработчики событий
            OrderParamsChanged?.Invoke();

            this.UpdatePriceRiskLabels();
        }

        /// <summary>
        /// The border reflects enabled, valid and focused state, so a change in any of them
        /// re-evaluates it.
        /// </summary>
        private void slNumeric_EnabledChanged(Object sender, EventArgs e)
        {
            this.UpdateStopLossBorder();
        }

        private void slNumeric_FocusChanged(Object sender, EventArgs e)
        {
            this.UpdateStopLossBorder();
        }

        private void slNumeric_CorrectValueStateChanged(object sender, EventArgs e)
        {
            this.UpdateStopLossBorder();
        }
                   
        // TP контролы изменили свои состояния
        private void tpEnabilityCheckBox_CheckedChanged(Object sender, EventArgs e)
        {
            // Unlike the SL checkbox this calls neither UpdateSpreads nor OrderParamsChanged;
            // TpCheckedChanged is raised last.
            UpdateNumericsMinMax();
            RaiseLayoutChanged();
            UpdatePriceRiskLabels();
            MarkDirty();
            UpdateTakeProfitBorder();

            // Обработчики событий
            TpCheckedChanged?.Invoke();
        }

        private void tpNumeric_ValueChanged(Object sender, EventArgs e)
        {
            Decimal value = this.tpNumeric.Value;
            // Collapsed with TpMode into tpOffset; the shown number is kept as tpRawValue for the
            // Ticks-mode range check.
            this.tpOffset = (decimal)PriceCalculator.CollapseValue((double)value, this.CurrentOrder, this.TpMode);
            this.tpRawValue = value;

            MarkDirty();

            // Обработчики событий
            OrderParamsChanged?.Invoke();

            this.UpdatePriceRiskLabels();
        }

        private void tpNumeric_GotFocus(Object sender, EventArgs e)
        {
            this.UpdateTakeProfitBorder();
        }

        private void tpNumeric_LostFocus(Object sender, EventArgs e)
        {
            this.UpdateTakeProfitBorder();
        }

        private void tpNumeric_CorrectValueStateChanged(object sender, EventArgs e)
        {
            this.UpdateTakeProfitBorder();
        }

        private void slTrailingStop_CheckedChanged(Object sender, EventArgs eventArgs)
        {
            // State is cached before InitializeControlsState because re-initialization may rewrite
            // the inputs, and their value handlers then overwrite slOffset and slLimitOffset.
            // wasOffsetSL is true when the SL was in price mode (no SlMode) before the toggle.
            bool wasOffsetSL = !SlMode.HasValue;
            decimal cachedSL = this.slOffset;
            decimal cachedBracketSL = this.slLimitOffset;

            InitializeControlsState();
            Trading.Orders.IInstrument inst = CurrentOrder;
            // Leaving trailing: if the SL is now in price mode, the cached tick distances become
            // prices again, with the stop measured from SlBasePrice.
            if (!IsSlTrailingStop)
            {
                //Update/reset to current price
                if (CurrentOrder != null && !SlMode.HasValue)
                {
                    var expandedSL = PriceCalculator.CalculatePositionSlTp(inst, Operation == OperationBuy, true, SlBasePrice, (double)cachedSL, OrderSide.Ticks);
                    // The limit price is measured from the new stop price, so it keeps the same
                    // distance the limit had while trailing.
                    var bracketSL = PriceCalculator.CalculatePositionSlTp(inst, Operation == OperationBuy, true, expandedSL, (double)cachedBracketSL, OrderSide.Ticks);
                    AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), expandedSL);
                    AdvancedNumeric.SetNumericValue(slLimitNumeric.InnerNumeric, bracketSL);
                }

                // Here the tooltip goes on the group; when entering trailing mode it goes on the
                // inner input.
                TooltipTypes.ToolTipR.Instance().SetToolTip(slNumeric, Charting.Localization2.Translate("panel.newOrderEntry.stopLossNumeric.ToolTip"), false, false);
            }
            else
            {
                // Entering trailing: breakeven is unchecked first. If the SL was in price mode,
                // the stop price becomes its distance in ticks from SlBasePrice, shown in the
                // instrument's ticks mode.
                if (breakevenButton.Checked)
                    breakevenButton.Checked = false;

                if (CurrentOrder != null & wasOffsetSL)
                {
                    int slInTicks = PriceCalculator.CalculateTicks(SlBasePrice, (double)cachedSL, inst);
                    AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), PriceCalculator.ExpandValue((double)slInTicks, inst, PriceCalculator.GetTicksMode(CurrentOrder)));
                    // The stop-limit price likewise becomes its distance in ticks from the stop
                    // price, which leaving trailing mode measures again from the new stop price.
                    int slLimitInTicks = PriceCalculator.CalculateTicks((double)cachedSL, (double)cachedBracketSL, inst);
                    AdvancedNumeric.SetNumericValue(slLimitNumeric.InnerNumeric, PriceCalculator.ExpandValue((double)slLimitInTicks, inst, PriceCalculator.GetTicksMode(CurrentOrder)));
                }

                TooltipTypes.ToolTipR.Instance().SetToolTip(slNumeric.GetNumeric(), Charting.Localization2.Translate("panel.newOrderEntry.SetTrailingStop.ToolTip"), false, false);
            }

            // Layout, labels, the change event and the label texts all depend on the trailing
            // state, so each is refreshed after the switch.
            RaiseLayoutChanged();
            UpdatePriceRiskLabels();

            OrderParamsChanged?.Invoke();

            Localize();
        }

        private void Label_PriceRisk_TextChanged(object sender, EventArgs e)
        {
            // Keeps the risk text fully visible and gives the price label the rest of the panel.
            // The risk width is the measured text plus one pixel, capped at 80% of the panel. On a
            // 200-pixel panel a 120-pixel risk text leaves 79 for the price, while a 190-pixel one
            // is capped at 160 and leaves 40.
            Control priceLabel, riskLabel, panel;
            if (sender == slPriceRiskPriceLabel || sender == slPriceRiskRiskLabel)
            {
                priceLabel = slPriceRiskPriceLabel;
                riskLabel = slPriceRiskRiskLabel;
                panel = slRiskPanel;
            }
            else
            {
                priceLabel = tpPriceRiskPriceLabel;
                riskLabel = tpPriceRiskRiskLabel;
                panel = tpRiskPanel;
            }
            // Adjust PriceRiskLabel
            using (Graphics g = this.CreateGraphics())
            {
                // Dual-price orders and an empty price text collapse the price label to zero
                // width.
                if (PriceType == PriceTypeDualPrice || string.IsNullOrEmpty(priceLabel.Text))
                {
                    priceLabel.Width = 0;
                    return;
                }
                int panelWidth = panel.Width;
                int riskWidth = String.IsNullOrEmpty(riskLabel.Text) ? 0 : Math.Min((int)(panel.Width * 0.8), g.MeasureString(riskLabel.Text, riskLabel.Font).ToSize().Width + 1);
                priceLabel.Width = panelWidth - riskWidth;
            }
        }

        private void TriggerRadioButton_CheckedChanged(object sender, EventArgs e)
        {
            // The sender only selects the leg; the trigger is read from the Ask button, so the
            // handler works for either button or a direct call. Bounds depend on the trigger side
            // through the base prices, so they are recomputed.
            if (sender == slAskTriggerRadioButton || sender == slBidTriggerRadioButton)
                slTrigger = slAskTriggerRadioButton.Checked ? TriggerPrice.Ask : TriggerPrice.Bid;
            else if (sender == tpAskTriggerRadioButton || sender == tpBidTriggerRadioButton)
                tpTrigger = tpAskTriggerRadioButton.Checked ? TriggerPrice.Ask : TriggerPrice.Bid;
            UpdateNumericsMinMax();
        }

        private void InitializeControlsState()
        {
            // Order matters: modes first, since ranges, bounds and defaults all depend on them;
            // ranges before defaults so new values are written against the right limits.
            UpdateOffsetModes();
            UpdateNumericRanges();
            UpdateNumericsMinMax();
            ApplyDefaultValues();
        }

        private void UpdateOffsetModes()
        {
            // A holder with prices decides the modes, and a trailing stop is in ticks. For a
            // holder whose stop is set and flagged IsStopLimit, the SL mode comes from the TP
            // side, or from the default mode when the holder has no TP. Otherwise the SL mode
            // comes from GetSlMode.
            if (SlTpState != null && !SlTpState.HasNoPrices)
            {
                if (!IsSlTrailingStop)
                {
                    if (!SlTpState.IsStopPriceUnset && SlTpState.IsStopLimit)
                        SlMode = SlTpState.IsTrailingPriceUnset ? new OffsetModeView?(PriceCalculator.GetDefaultMode(CurrentOrder)) : PriceCalculator.GetTpMode(CurrentOrder, SlTpState);
                    else
                        SlMode = PriceCalculator.GetSlMode(CurrentOrder, SlTpState);
                }
                else
                {
                    SlMode = PriceCalculator.GetTicksMode(CurrentOrder);
                }
                // In Price mode, that same stop-set IsStopLimit holder without a TP keeps TP in
                // price mode (null); otherwise TP follows GetTpMode.
                if (mode == SltpMode.Price && !SlTpState.IsStopPriceUnset && SlTpState.IsStopLimit && SlTpState.IsTrailingPriceUnset)
                {
                    TpMode = null;
                    return;
                }
                TpMode = PriceCalculator.GetTpMode(CurrentOrder, SlTpState);
                return;
            }

            // Without a holder that has prices, offset entry is forced by the global offset
            // setting and by dual-price or market-offset orders. Default mode follows that choice,
            // Price mode enters both legs as prices, and Offset mode enters both as offsets. A
            // trailing stop is in ticks in every case.
            bool useOffset = Utils.GetSltpOffsetMode() || PriceType == PriceTypeDualPrice || PriceType == PriceTypeMarketOffset;
            OffsetModeView defaultMode = Utils.OffsetMode;
            switch (mode)
            {
                case SltpMode.Default:
                    if (IsSlTrailingStop)
                        SlMode = PriceCalculator.GetTicksMode(CurrentOrder);
                    else
                        SlMode = useOffset ? defaultMode : (OffsetModeView?)null;
                    TpMode = useOffset ? defaultMode : (OffsetModeView?)null;
                    break;
                case SltpMode.Price:
                    SlMode = IsSlTrailingStop ? PriceCalculator.GetTicksMode(CurrentOrder) : (OffsetModeView?)null;
                    TpMode = null;
                    break;
                case SltpMode.Offset:
                    SlMode = IsSlTrailingStop ? PriceCalculator.GetTicksMode(CurrentOrder) : defaultMode;
                    TpMode = defaultMode;
                    break;
            }
        }

        private void UpdateNumericRanges()
        {
            Trading.Orders.IInstrument inst = CurrentOrder;
            // Ranges are set only for CachedInstrument instances; other instruments leave the
            // inputs with their previous ranges.
            if (inst == null || !(inst is CachedInstrument))
                return;

            PriceRange slRange;
            // Offset-mode inputs drop the instrument's price intervals and take a range for their
            // mode; price-mode inputs get the instrument's intervals and price range.
            if (SlMode.HasValue)
            {
                this.slNumeric.GetNumeric().Intervals.Clear();
                slLimitNumeric.InnerNumeric.Intervals.Clear();
                slRange = PriceCalculator.CalculateRange(new PriceRangeRequest(inst, SlMode.Value, null, null, null));
            }
            else
            {
                ControlLayout.UiHelper.ApplyNumericIntervals(slNumeric.GetNumeric(), instrument);
                ControlLayout.UiHelper.ApplyNumericIntervals(slLimitNumeric.InnerNumeric, instrument);
                slRange = PriceCalculator.GetPriceRange(inst);
            }

            PriceRange tpRange;
            if (TpMode.HasValue)
            {
                tpNumeric.Intervals.Clear();
                tpRange = PriceCalculator.CalculateRange(new PriceRangeRequest(inst, TpMode.Value, null, null, null));
            }
            else
            {
                ControlLayout.UiHelper.ApplyNumericIntervals(tpNumeric, instrument);
                tpRange = PriceCalculator.GetPriceRange(inst);
            }

            ApplyPriceRange(slNumeric.GetNumeric(), slRange);
            ApplyPriceRange(slLimitNumeric.InnerNumeric, slRange);
            // In offset mode the stop-limit input has no lower bound, so the limit offset may be
            // negative relative to the stop.
            if (SlMode.HasValue)
                slLimitNumeric.SetMinimum(decimal.MinValue);
            ApplyPriceRange(tpNumeric, tpRange);

            slMinimum = slNumeric.GetMinimum();
            tpMinimum = this.tpNumeric.Minimum;
        }

        protected virtual void UpdateNumericsMinMax()
        {
            // These bounds feed ProcessCustomErrors only; the inputs keep the ranges from
            // UpdateNumericRanges.
            if (this.CurrentOrder == null)
                return;

            Decimal delta = (Decimal)this.CurrentOrder.MinDelta;
            Int64 maxValue = 9999999999;
            // Offset mode takes PriceCalculator's range from the SL base price, the side and isSL.
            // In price mode a sell's SL runs from CalculatePrice(base, +1) up to the cap, and any
            // other side's from MinDelta to CalculatePrice(base, -1). PriceTypeUnbounded spans
            // MinDelta to the cap.
            if (this.SlMode.HasValue)
            {
                var sl_param = PriceCalculator.CalculateRange(new PriceRangeRequest(CurrentOrder, SlMode.Value, SlBasePrice, Operation == OperationBuy, true));
                this.slMinimum = sl_param.Minimum;
                this.slMaximum = sl_param.Maximum;
            }
            else if (this.PriceType != PriceTypeUnbounded)
            {
                if (this.operation == OperationSell)
                {
                    this.slMinimum = this.CurrentOrder.CalculatePrice(this.SlBasePrice, Decimal.One, true);
                    this.slMaximum = (Decimal)maxValue;
                }
                else
                {
                    this.slMinimum = delta;
                    this.slMaximum = this.CurrentOrder.CalculatePrice(this.SlBasePrice, Decimal.MinusOne, true);
                }
            }
            else
            {
                this.slMinimum = delta;
                this.slMaximum = (Decimal)maxValue;
            }
            // TP mirrors SL: in price mode a sell's TP runs from MinDelta to CalculatePrice(base,
            // -1), and any other side's from CalculatePrice(base, +1) to the cap.
            if (this.TpMode.HasValue)
            {
                var tp_param = PriceCalculator.CalculateRange(new PriceRangeRequest(CurrentOrder, TpMode.Value, TpBasePrice, Operation == OperationBuy, false));
                tpMinimum = tp_param.Minimum;
                tpMaximum = tp_param.Maximum;
            }
            else if (this.PriceType != PriceTypeUnbounded)
            {
                if (this.operation == OperationSell)
                {
                    this.tpMinimum = delta;
                    this.tpMaximum = this.CurrentOrder.CalculatePrice(this.TpBasePrice, Decimal.MinusOne, true);
                }
                else
                {
                    this.tpMinimum = this.CurrentOrder.CalculatePrice(this.TpBasePrice, Decimal.One, true);
                    this.tpMaximum = (Decimal)maxValue;
                }
            }
            else
            {
                this.tpMinimum = delta;
                this.tpMaximum = (Decimal)maxValue;
            }
        }

        private void ApplyDefaultValues()
        {
            var g = CurrentOrder;
            // Without an instrument no default is applied.
            if (g == null)
                return;

            InstrumentDefaults defaults = Charting.AppContext.Instance.GetSettings().GetInstrumentDefaults().GetInstrumentSettings(g);
            decimal slDefault, tpDefault;
            // First match wins: the instrument's own defaults (percent values in Percent mode,
            // ticks otherwise), then the instrument type's defaults, then 1 for both. The first
            // two bring trigger defaults only when triggers are allowed; the last applies the
            // trading-default triggers unconditionally.
            if (defaults != null)
            {
                slDefault = SlMode == OffsetModeView.Percent ? defaults.GetSlPercent() : defaults.GetSlTicks();
                tpDefault = TpMode == OffsetModeView.Percent ? defaults.GetTpPercent() : defaults.GetTpTicks();
                if (IsTriggerAllowed)
                    ApplyTriggerParameters(defaults.GetTriggerParameters());
            }
            else
            {
                InstrumentTypeSettings instTypeSettings = g.getInstrumentTypeSettings();
                if (instTypeSettings != null)
                {
                    // The instrument type's settings keep one default per leg (DefaultValueSL/TP), read
                    // in the mode the leg is shown in (percent or ticks).
                    slDefault = (decimal)instTypeSettings.DefaultValueSL;
                    tpDefault = (decimal)instTypeSettings.DefaultValueTP;
                    if (IsTriggerAllowed)
                        ApplyTriggerParameters(instTypeSettings.SLTPTriggerParameters);
                }
                else
                {
                    slDefault = tpDefault = Decimal.One;
                    ApplyTriggerParameters(SLTPTriggerParameters.TradingDefaultsTriggers);
                }
            }

            // Only a leg that is off gets a default, so an enabled leg keeps what was entered. In
            // offset mode the default is expanded into the mode. In price mode it becomes a price
            // that far from the base price, measured in the global offset mode.
            if (!IsSlEnabled)
            {
                Decimal sl = SlMode.HasValue ? (Decimal)PriceCalculator.ExpandValue((double)slDefault, g, this.SlMode) : (Decimal)PriceCalculator.CalculatePositionSlTp(
                                                                g, Operation == OperationBuy, true,
                                                                SlBasePrice, (double)slDefault,
                                                                PriceCalculator.ToOffsetType(Utils.OffsetMode));

                AdvancedNumeric.SetNumericValue(slNumeric.GetNumeric(), sl);
                slNumeric.GetNumeric().RoundToIncrement();

                // With stop-limit orders on, the limit default is measured from the new stop price
                // in price mode, or expanded as an offset in offset mode; each written value is
                // then rounded with RoundToIncrement.
                if (Utils.UseStopLimitOrders)
                {
                    Decimal sll = SlMode.HasValue ? (Decimal)PriceCalculator.ExpandValue((double)Utils.StopLimitOffset, g, this.SlMode) : (Decimal)PriceCalculator.CalculatePositionSlTp(
                                                                   g, Operation == OperationBuy, true,
                                                                   (double)sl, (double)Utils.StopLimitOffset,
                                                                   PriceCalculator.ToOffsetType(Utils.OffsetMode));
                  
                    AdvancedNumeric.SetNumericValue(slLimitNumeric.InnerNumeric, sll);
                    slLimitNumeric.RoundToIncrement();
                }
            }

            if (!IsTpEnabled)
            {
                Decimal tp = TpMode.HasValue ? (Decimal)PriceCalculator.ExpandValue((double)tpDefault, g, this.TpMode) : (Decimal)PriceCalculator.CalculatePositionSlTp(
                                                                g, Operation == OperationBuy, false,
                                                                TpBasePrice, (double)tpDefault,
                                                                PriceCalculator.ToOffsetType(Utils.OffsetMode));

                AdvancedNumeric.SetNumericValue(tpNumeric, tp);
                tpNumeric.RoundToIncrement();
            }
        }

        private void ApplyTriggerParameters(SLTPTriggerParameters parameters)
        {
            // A null set leaves the triggers unchanged. Otherwise Operation picks the buy pair,
            // and anything but OperationBuy takes the sell pair.
            if (parameters == null) return;
            SetTriggers(true, (this.Operation == OperationBuy) ? parameters.BuySLTriggerNew : parameters.SellSLTriggerNew);
            SetTriggers(false, (this.Operation == OperationBuy) ? parameters.BuyTPTriggerNew : parameters.SellTPTriggerNew);
        }

        private void SetTriggers(bool isSL, TriggerPrice trigger)
        {
            if (isSL)
            {
                // Both buttons are set and the handler is called directly, so slTrigger or
                // tpTrigger updates even when Checked does not change and no CheckedChanged fires.
                slAskTriggerRadioButton.Checked = trigger == TriggerPrice.Ask;
                slBidTriggerRadioButton.Checked = trigger == TriggerPrice.Bid;
                TriggerRadioButton_CheckedChanged(slAskTriggerRadioButton, EventArgs.Empty);
            }
            else
            {
                tpBidTriggerRadioButton.Checked = trigger == TriggerPrice.Bid;
                tpAskTriggerRadioButton.Checked = trigger == TriggerPrice.Ask;
                TriggerRadioButton_CheckedChanged(tpAskTriggerRadioButton, EventArgs.Empty);
            }
        }

        private void ApplyPriceRange(AdvancedNumeric numeric, PriceRange parameters)
        {
            // Steps are the range's RoundValue times the instrument type's coefficients. With
            // RoundValue 0.01 and coefficients 1, 10 and 100, the plain, Ctrl and Alt steps are
            // 0.01, 0.1 and 1. Without type settings the input is left untouched.
            Decimal roundValue = parameters.RoundValue;
            var instTypeSettings = instrument.getInstrumentTypeSettings();
            if (instTypeSettings == null)
                return;
            Decimal ctrlInc = roundValue * instTypeSettings.PriceIncCtrl;
            Decimal altInc = roundValue * instTypeSettings.PriceIncAlt;
            Decimal increment = roundValue * instTypeSettings.PriceIncKoef;
            numeric.DecimalPlaces = parameters.DecimalPlaces;
            numeric.Minimum = parameters.Minimum;
            numeric.Maximum = parameters.Maximum;
            numeric.Increment = increment;
            numeric.CtrlInc = ctrlInc;
            numeric.AltInc = altInc;
            numeric.RoundToValue = roundValue;
        }

        private void slTriggerPanel_VisibleChanged(object sender, EventArgs e)
        {
            // Showing or hiding a trigger panel re-reads the trigger and refreshes the bounds.
            TriggerRadioButton_CheckedChanged(slAskTriggerRadioButton, EventArgs.Empty);
        }

        private void tpTriggerPanel_VisibleChanged(object sender, EventArgs e)
        {
            TriggerRadioButton_CheckedChanged(tpAskTriggerRadioButton, EventArgs.Empty);
        }

        public virtual void Localize()
        {
            // The trailing button shows only its image.
            this.slNumeric.GetButton().Text = "";
            // The risk label texts match what GetSlTpValueString shows: offset-mode legs show a
            // price and price-mode legs an offset.
            this.slPriceRiskLabel.Text = this.SlMode.HasValue ? Charting.Localization2.Translate("panel.newOrderEntry.slPriceRisk") : Charting.Localization2.Translate("panel.newOrderEntry.slPriceRiskOffset");
            this.tpPriceRiskLabel.Text = this.TpMode.HasValue ? Charting.Localization2.Translate("panel.newOrderEntry.tpPriceRisk") : Charting.Localization2.Translate("panel.newOrderEntry.tpPriceRiskOffset");
            this.breakevenLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.breakeven");
            this.breakevenButton.Tooltip = Charting.Localization2.Translate("panel.newOrderEntry.breakeven.tooltip");

            // Offset-mode legs use the ".offset" text keys for their labels and tooltips.
            if (this.SlMode.HasValue)
            {
                this.slLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.stopLossCheckBox.offset");
                this.slLimitLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.stopLossLimit.offset");
            }
            else
            {
                this.slLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.stopLossCheckBox");
                this.slLimitLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.stopLossLimit");
            }

            if (this.TpMode.HasValue)
            {
                this.tpLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.takeProfitCheckBox.offset");
            }
            else
            {
                this.tpLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.takeProfitCheckBox");
            }

            // A visible, checked trailing button gives the SL input the trailing tooltip instead
            // of the price or offset one.
            if (slNumeric.IsButtonVisible && IsSlTrailingStop)
                TooltipTypes.ToolTipR.Instance().SetToolTip(this.slNumeric.GetNumeric(), Charting.Localization2.Translate("panel.newOrderEntry.SetTrailingStop.ToolTip"), false, false);
            else
            {       
                if (this.SlMode.HasValue)
                {
                    TooltipTypes.ToolTipR.Instance().SetToolTip(this.slNumeric.GetNumeric(), Charting.Localization2.Translate("panel.newOrderEntry.stopLossNumeric.ToolTip.offset"), false, false);
                    TooltipTypes.ToolTipR.Instance().SetToolTip(this.slLimitNumeric, Charting.Localization2.Translate("panel.newOrderEntry.stopLossLimitNumeric.ToolTip.offset"), false, false);
                }
                else
                {
                    TooltipTypes.ToolTipR.Instance().SetToolTip(this.slNumeric.GetNumeric(), Charting.Localization2.Translate("panel.newOrderEntry.stopLossNumeric.ToolTip"), false, false);
                    TooltipTypes.ToolTipR.Instance().SetToolTip(this.slLimitNumeric, Charting.Localization2.Translate("panel.newOrderEntry.stopLossLimitNumeric.ToolTip"), false, false);
                }
            }

            if (this.TpMode.HasValue)
            {
                TooltipTypes.ToolTipR.Instance().SetToolTip(this.tpNumeric, Charting.Localization2.Translate("panel.newOrderEntry.takeProfitNumeric.ToolTip.offset"), false, false);
            }
            else
            {
                TooltipTypes.ToolTipR.Instance().SetToolTip(this.tpNumeric, Charting.Localization2.Translate("panel.newOrderEntry.takeProfitNumeric.ToolTip"), false, false);
            }

            TooltipTypes.ToolTipR.Instance().SetToolTip(this.slEnabilityControl.CheckBox, Charting.Localization2.Translate("panel.newOrderEntry.stopLossCheckBox.descr"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(this.slNumeric.GetButton(), Charting.Localization2.Translate("panel.newOrderEntry.SetTrailingStop"), false, false);
            TooltipTypes.ToolTipR.Instance().SetToolTip(this.tpEnabilityControl.CheckBox, Charting.Localization2.Translate("panel.newOrderEntry.takeProfitCheckBox.descr"), false, false);

            // Inside NewStyleOrderEntryPanel these tooltips are set last and replace the ones
            // above, except on a trailing SL.
            if (this.Parent != null && this.Parent is NewStyleOrderEntryPanel)
            {
                TooltipTypes.ToolTipR.Instance().SetToolTip(this.tpNumeric, Charting.Localization2.Translate("panel.newOrderEntry.takeProfitNumeric.matrixOe.ToolTip"), false, false);
                if (!IsSlTrailingStop)
                    TooltipTypes.ToolTipR.Instance().SetToolTip(this.slNumeric.GetNumeric(), Charting.Localization2.Translate("panel.newOrderEntry.stopLossNumeric.matrixOe.ToolTip"), false, false);
            }

            this.slTriggerLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.SLTrigger");
            this.tpTriggerLabel.Text = Charting.Localization2.Translate("panel.newOrderEntry.TPTrigger");
            
            this.slAskTriggerRadioButton.Text = Charting.Localization2.Translate("property.Ask");
            this.slBidTriggerRadioButton.Text = Charting.Localization2.Translate("property.Bid");
            this.tpAskTriggerRadioButton.Text = Charting.Localization2.Translate("property.Ask");
            this.tpBidTriggerRadioButton.Text = Charting.Localization2.Translate("property.Bid");
            this.slOvernightExecutionControl.Text = this.tpOvernightExecutionControl.Text = Charting.Localization2.Translate("panel.newOrderEntry.OvernightExecution");
            this.slOvernightExecutionControl.ActiveInfoText = this.tpOvernightExecutionControl.ActiveInfoText = Charting.Localization2.Translate("panel.newOrderEntry.OvernightExecution.Info.ExistingOrders.Active");
            this.slOvernightExecutionControl.InactiveInfoText = this.tpOvernightExecutionControl.InactiveInfoText = Charting.Localization2.Translate("panel.newOrderEntry.OvernightExecution.Info.ExistingOrders.InActive");
        }

        public void ThemeChanged()
        {
            // Called at construction and on theme switches; every colour and image is re-read from
            // the current theme.
            slNumeric.BackColor = this.tpNumeric.BackColor = AppContext2.Instance.ThemeColors.Colors.Window_BackgroundColor;
            slNumeric.ThemeChanged();
            slLimitNumeric.ThemeChanged();
            tpNumericInput.ThemeChanged();
            slNumeric.GetNumeric().WatermarkForegroundColor = AppContext2.Instance.ThemeColors.Colors.TextBox_Foreground_WaterMark_Color;
            this.tpNumeric.WatermarkForegroundColor = AppContext2.Instance.ThemeColors.Colors.TextBox_Foreground_WaterMark_Color;

            UpdateRiskLabelColors();

            var defaultSLTicksImage = AppContext2.Instance.ThemeColors.GetBitmap("components.sl_tp.10x14_tr_default.png", false);
            var enabledSLTicksImage = AppContext2.Instance.ThemeColors.GetBitmap("components.sl_tp.10x14_tr_checked.png", false);
            var breakevenImage = AppContext2.Instance.ThemeColors.GetBitmap("components.sl_tp.12x12_breakeven_arrow.png", false);
            var breakevenActiveImage = AppContext2.Instance.ThemeColors.GetBitmap("components.sl_tp.12x12_breakeven_arrow_active.png", false);
            var breakevenDisabledImage = AppContext2.Instance.ThemeColors.GetBitmap("components.sl_tp.12x12_breakeven_arrow_disabled.png", false);
            breakevenButton.ApplyImages(breakevenImage, breakevenActiveImage, breakevenDisabledImage, breakevenActiveImage, breakevenActiveImage, breakevenActiveImage, false);
            var toolbarIconColors = AppContext2.Instance.ThemeColors.Colors;
            breakevenButton.ApplyCustomBackgroundStyle(BrushFactory.CreateSolidBrush(toolbarIconColors.Button_Toolbar_BackgroundDefaultColor),
                                                        BrushFactory.CreateSolidBrush(toolbarIconColors.Button_Toolbar_BackgroundHoverColor),
                                                        BrushFactory.CreateSolidBrush(toolbarIconColors.Button_Toolbar_BackgroundDisabledColor),
                                                        BrushFactory.CreateSolidBrush(toolbarIconColors.Button_Toolbar_BackgroundPressedColor),
                                                        BrushFactory.CreateSolidBrush(toolbarIconColors.Button_Toolbar_BackgroundCheckedHoverColor));
            // The disabled trailing image is the default image at 48% opacity.
            var iconDisabled = Utils.SetImageOpacity(defaultSLTicksImage, 0.48f);
            var bracketDirectionButtonStyle =
                // No "image and text" style in the style table: the toolbar one, whose colours this
                // button takes (Button_Toolbar_*) and whose images are replaced below.
                AdvancedControls.ButtonStyleMap.Create(AdvancedButtonStyle.ToolBar);
            bracketDirectionButtonStyle.SetImages(defaultSLTicksImage, enabledSLTicksImage, defaultSLTicksImage, iconDisabled);
            bracketDirectionButtonStyle.SetCheckedImages(defaultSLTicksImage, defaultSLTicksImage, defaultSLTicksImage, iconDisabled);
            this.slNumeric.GetButton().ApplyStyles(bracketDirectionButtonStyle);
            this.slNumeric.GetButton().ApplyCustomBackgroundStyle(BrushFactory.CreateSolidBrush(toolbarIconColors.Button_NumericButton_BackgroundDefaultColor), 
                                                                   BrushFactory.CreateSolidBrush(toolbarIconColors.Button_NumericButton_BackgroundHoverColor),
                                                                   BrushFactory.CreateSolidBrush(toolbarIconColors.Button_NumericButton_BackgroundDisabledColor), 
                                                                   BrushFactory.CreateSolidBrush(toolbarIconColors.Button_NumericButton_BackgroundPressedColor), 
                                                                   BrushFactory.CreateSolidBrush(toolbarIconColors.Button_NumericButton_BackgroundCheckedHoverColor));
        }

        public virtual void ProcessCustomErrors()
        {
            // Only legs that are on are checked, and an off leg keeps whatever custom error it
            // had. When validation is not required, the error is cleared.
            if (IsSlEnabled)
            {
                // стоп
                if (SlTpChecker.IsValidationRequired(Operation, CurrentOrder, Account))
                {
                    // Ticks mode compares the number as typed, and other modes the collapsed
                    // offset. Messages append the bound in the format 0.###############, which
                    // drops trailing zeros: 5.000 shows as 5 and 0.250 as 0.25.
                    var slValue = SlMode == OffsetModeView.Ticks ? slRawValue : slOffset;
                    if (slValue > this.slMaximum)
                    {
                        this.slNumeric.GetNumeric().SetCustomError(Charting.Localization2.Translate("UserControl.AdvancedNumeric.ValueGreaterMax") + this.slMaximum.ToString("0.###############"));
                    }
                    else if (slValue < this.slMinimum)
                    {
                        this.slNumeric.GetNumeric().SetCustomError(Charting.Localization2.Translate("UserControl.AdvancedNumeric.ValueLessMin") + this.slMinimum.ToString("0.###############"));
                    }
                    else
                        this.slNumeric.GetNumeric().RemoveCustomError();
                }
                else
                    this.slNumeric.GetNumeric().RemoveCustomError();
            }

            if (IsTpEnabled)
            {
                // тейк
                if (SlTpChecker.IsValidationRequired(Operation, CurrentOrder, Account))
                {
                    // Same rules for TP against tpMinimum and tpMaximum.
                    var tpValue = TpMode == OffsetModeView.Ticks ? tpRawValue : tpOffset;
                    if (tpValue > this.tpMaximum)
                    {
                        this.tpNumeric.SetCustomError(Charting.Localization2.Translate("UserControl.AdvancedNumeric.ValueGreaterMax") + this.tpMaximum.ToString("0.###############"));
                    }
                    else if (tpValue < this.tpMinimum)
                    {
                        this.tpNumeric.SetCustomError(Charting.Localization2.Translate("UserControl.AdvancedNumeric.ValueLessMin") + this.tpMinimum.ToString("0.###############"));
                    }
                    else
                        this.tpNumeric.RemoveCustomError();
                }
                else
                    this.tpNumeric.RemoveCustomError();
            }
        }

        /// <summary>
        /// Rows are laid out from y = 0 downwards. Each visible row adds controlHeight +
        /// HSeparator, and the control's height becomes the final y. With controlHeight 21 and
        /// HSeparator 4, the breakeven, SL and SL risk rows give a height of 75.
        /// </summary>
        public virtual void UpdateControls(bool allowTS,bool isVisibleSLTP,bool AllowSL, bool AllowTP,int leftBorder,int leftControlWidth, int rightControlX,int rightControlWidth,int controlHeight,int HSeparator)
        {
            // Установка параметров для "смещенных" значений СЛ
            if (allowTS)
            {
                this.slNumeric.SetButtonVisible(true);
                // The trailing button is usable only while SL is on, as of this layout pass.
                IsSlTrailingStopEnabled = this.IsSlEnabled;
            }
            else
            {
                this.slNumeric.SetButtonVisible(false);
            }

            var y = 0;
            // With SL/TP hidden or neither leg allowed, the whole control is hidden with zero
            // height.
            if (isVisibleSLTP && (AllowSL|AllowTP))
            {
                if (IsBreakevenVisible)
                {
                    this.breakevenLabel.Visible = this.breakevenCurrentPrice.Visible = true;
                    this.breakevenButton.Visible = true;
                    this.breakevenLabel.Bounds = new Rectangle(leftBorder, y, leftControlWidth, 21);
                    this.breakevenButton.Bounds = new Rectangle(rightControlX, y, 22, 21);
                    this.breakevenCurrentPrice.Bounds = new Rectangle(rightControlX + 25, y, rightControlWidth - 25, 21);
                    y += controlHeight + HSeparator;
                }
                else
                {
                    this.breakevenLabel.Visible = this.breakevenCurrentPrice.Visible = false;
                    this.breakevenButton.Visible = false;
                }
                // по SL
                if (AllowSL)
                {
                    this.slLabel.Visible = true;
                    this.slLabel.Bounds = new Rectangle(leftBorder, y, leftControlWidth, 21);
                    this.slEnabilityControl.Bounds = new Rectangle(rightControlX, y, rightControlWidth, 25);
                    y += controlHeight + HSeparator;


                    // The limit row appears only for an enabled SL whose limit input applies (see
                    // IsSlLimitVisible).
                    if (IsSlEnabled && IsSlLimitVisible)
                    {
                        this.slLimitLabel.Bounds = new Rectangle(leftBorder, y, leftControlWidth, 21);
                        this.slLimitNumeric.Bounds = new Rectangle(rightControlX, y, rightControlWidth, 25);
                        y += controlHeight + HSeparator;
                        this.slLimitNumeric.Visible = this.slLimitLabel.Visible = true;
                    }
                    else this.slLimitNumeric.Visible = this.slLimitLabel.Visible = false;

                    if (IsSlEnabled && this.showPriceRisk)
                    {
                        this.slPriceRiskLabel.Visible = this.slRiskPanel.Visible = true;
                        this.slPriceRiskLabel.Bounds = new Rectangle(leftBorder, y, leftControlWidth, 19);
                        this.slRiskPanel.Bounds = new Rectangle(rightControlX, y, rightControlWidth, 19);
                        y += controlHeight + HSeparator;
                    }
                    else
                        this.slPriceRiskLabel.Visible = this.slRiskPanel.Visible = false;

                    // Стоп. Включен
                    this.slEnabilityControl.Visible = true;

                    // Trigger rows need the leg on and triggers both allowed and visible; the
                    // overnight row that follows spans both columns.
                    if (IsSlEnabled && IsTriggerAllowed && this.IsTriggerVisible)
                    {
                        this.slTriggerLabel.Visible = this.slTriggerPanel.Visible = true;
                        this.slTriggerLabel.Bounds = new Rectangle(leftBorder, y, leftControlWidth, 19);
                        this.slTriggerPanel.Bounds = new Rectangle(rightControlX, y, rightControlWidth, 21);
                        y += controlHeight + HSeparator;
                    } else
                        this.slTriggerLabel.Visible = this.slTriggerPanel.Visible = false;

                    if (IsSlEnabled && this.IsOvernightTradingAllowed)
                    {
                        this.slOvernightExecutionControl.Visible = true;
                        this.slOvernightExecutionControl.Bounds = new Rectangle(leftBorder, y, leftControlWidth + rightControlWidth, 25);
                        y += controlHeight + HSeparator;
                    } else
                    {
                        this.slOvernightExecutionControl.Visible = false;
                    }
                }
                else
                {
                    // A disallowed leg hides every one of its rows.
                    this.slLimitLabel.Visible = this.slLimitNumeric.Visible = this.slLabel.Visible = this.slEnabilityControl.Visible = this.slPriceRiskLabel.Visible = this.slRiskPanel.Visible =
                        this.slTriggerLabel.Visible = this.slTriggerPanel.Visible = false;
                    this.slOvernightExecutionControl.Visible = false;
                }

                // по TP
                if (AllowTP)
                {
                    this.tpLabel.Visible = true;
                    this.tpLabel.Bounds = new Rectangle(leftBorder, y, leftControlWidth, 21);
                    this.tpEnabilityControl.Bounds = new Rectangle(rightControlX, y, rightControlWidth, 25);
                    y += controlHeight + HSeparator;

                    if (this.IsTpEnabled && this.showPriceRisk)
                    {
                        this.tpPriceRiskLabel.Visible = this.tpRiskPanel.Visible = true;
                        this.tpPriceRiskLabel.Bounds = new Rectangle(leftBorder, y, leftControlWidth, 19);
                        this.tpRiskPanel.Bounds = new Rectangle(rightControlX, y, rightControlWidth, 19);
                        y += controlHeight + HSeparator;
                    }
                    else
                        this.tpPriceRiskLabel.Visible = this.tpRiskPanel.Visible = false;

                    // Тейк-Профит. Включен
                    this.tpEnabilityControl.Visible = true;

                    if (this.IsTpEnabled && IsTriggerAllowed && this.IsTriggerVisible)
                    {
                        this.tpTriggerLabel.Visible = this.tpTriggerPanel.Visible = true;
                        this.tpTriggerLabel.Bounds = new Rectangle(leftBorder, y, leftControlWidth, 19);
                        this.tpTriggerPanel.Bounds = new Rectangle(rightControlX, y, rightControlWidth, 21);
                        y += controlHeight + HSeparator;
                    }
                    else
                        this.tpTriggerLabel.Visible = this.tpTriggerPanel.Visible = false;

                    if (this.IsTpEnabled && this.IsOvernightTradingAllowed)
                    {
                        this.tpOvernightExecutionControl.Visible = true;
                        this.tpOvernightExecutionControl.Bounds = new Rectangle(leftBorder, y, leftControlWidth + rightControlWidth, 25);
                        y += controlHeight + HSeparator;
                    }
                    else
                    {
                        this.tpOvernightExecutionControl.Visible = false;
                    }
                }
                else
                {
                    this.tpLabel.Visible = this.tpEnabilityControl.Visible = this.tpPriceRiskLabel.Visible = this.tpRiskPanel.Visible = this.tpTriggerLabel.Visible =
                        this.tpTriggerPanel.Visible = false;
                    this.tpOvernightExecutionControl.Visible = false;
                }

                    
                this.Visible = true;
                this.Height = y;
            }
            else
            {
                this.Visible = false;
                this.Height = 0;
            }            
        }

        public void FocusControl(string controlType)
        {
            // Recognised keys are "SL", "SLL" and "TP", and each switches its leg on before
            // focusing the input. Any other key does nothing.
            switch (controlType)
            {
                case "SL":
                    IsSlEnabled = true;
                    slNumeric.GetNumeric().Focus();
                    break;
                case "SLL":
                    IsSlEnabled = true;
                    slLimitNumeric.Focus();
                    break;
                case "TP":
                    IsTpEnabled = true;
                    tpNumeric.Focus();
                    break;
            }
        }

        #region Events

        protected void RaiseLayoutChanged()
        {
            // No subscriber means nothing happens.
            if (this.layoutChanged != null)
                this.layoutChanged();
        }

        #endregion /* Events */

        private void UpdateStopLossBorder()
        {
            // Priority: a disabled input gets no border, then an invalid value gets the error pen,
            // then focus gets the active pen, otherwise none.
            if (!this.slNumeric.Enabled)
                this.slEnabilityControl.CheckBox.CustomBorderPen = null;
            else if (!this.IsSlCorrectValue)
                this.slEnabilityControl.CheckBox.CustomBorderPen = AppContext2.Instance.ThemeColors.Brushes.InputBorderErrorPen;
            else if (this.slNumeric.GetNumeric().Focused)
                this.slEnabilityControl.CheckBox.CustomBorderPen = AppContext2.Instance.ThemeColors.Brushes.InputBorderActivePen;
            else
                this.slEnabilityControl.CheckBox.CustomBorderPen = null;
        }

        private void UpdateTakeProfitBorder()
        {
            if (!this.tpNumeric.Enabled)
                this.tpEnabilityControl.CheckBox.CustomBorderPen = null;
            else if (!this.IsTpCorrectValue)
                this.tpEnabilityControl.CheckBox.CustomBorderPen = AppContext2.Instance.ThemeColors.Brushes.InputBorderErrorPen;
            else if (tpNumeric.Focused)
                this.tpEnabilityControl.CheckBox.CustomBorderPen = AppContext2.Instance.ThemeColors.Brushes.InputBorderActivePen;
            else
                this.tpEnabilityControl.CheckBox.CustomBorderPen = null;

            // The TP border is repainted at once; the SL version does not call Refresh.
            this.tpEnabilityControl.CheckBox.Refresh();
        }

        private Decimal CalculateTicksForPrice(Quote1Message msg)
        {
            // Computes the SL for breakeven. The spread is the bid for a buy (the ask otherwise, 0
            // when missing) minus BreakevenPrice. The step comes from
            // Utils.CalculatePriceForSlTpUsingRiskAmount when there is a last quote, else
            // MinDelta. CaclulateTicks turns these into ticks, which are expanded into SlMode.
            // Without an instrument the result is 0.
            Trading.Orders.IInstrument inst = CurrentOrder;
            if (inst == null)
                return Decimal.Zero;
            Decimal spread = (Decimal)Utils.ValueOrDefault(Operation == OperationBuy ? msg.BidSpread(Account, inst, true) :
                            msg.AskSpread(Account, inst, true), 0d) - (Decimal)BreakevenPrice;
            var bid = (Decimal)Utils.ValueOrDefault(instrument.LastQuote?.BidSpread(Account, instrument, true), 0d);
            var ask = (Decimal)Utils.ValueOrDefault(instrument.LastQuote?.AskSpread(Account, instrument, true), 0d);
            double delta = instrument.LastQuote != null
                            ? (double)Utils.CalculatePriceForSlTpUsingRiskAmount(false, PriceType, operation == OperationBuy, bid, ask, slValue, tpValue)
                            : instrument.MinDelta;
            return (decimal)PriceCalculator.ExpandValue((double)instrument.CaclulateTicks(delta, spread, false), inst, SlMode);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Creates the child controls with placeholder locations and sizes. UpdateControls later
        /// sets the real bounds, visibility and height, and the constructor and UpdateNumericRanges
        /// replace the numeric limits. The risk labels' TextChanged and the trigger panels'
        /// VisibleChanged handlers are wired here, not in the constructor.
        /// </summary>
        private void InitializeComponent()
        {
            this.slEnabilityControl = new EnabilityControl();
            this.tpEnabilityControl = new EnabilityControl();
            this.tpNumeric = new AdvancedNumeric();
            this.slLabel = new AdvancedLabel();
            this.slLimitLabel = new AdvancedLabel();
            this.tpLabel = new AdvancedLabel();
            this.slPriceRiskLabel = new AdvancedLabel();
            this.slPriceRiskPriceLabel = new AdvancedLabel();
            this.slPriceRiskRiskLabel = new AdvancedLabel();
            this.slRiskPanel = new Panel();
            this.tpPriceRiskRiskLabel = new AdvancedLabel();
            this.tpPriceRiskPriceLabel = new AdvancedLabel();
            this.tpPriceRiskLabel = new AdvancedLabel();
            this.tpRiskPanel = new Panel();
            this.slNumeric = new AdvancedNumericGroup();
            this.slLimitNumeric = new AdvancedControls.NumericControl();
            this.breakevenLabel = new AdvancedLabel();
            this.breakevenButton = new AdvancedButton();
            this.breakevenCurrentPrice = new AdvancedLabel();
            this.slTriggerLabel = new AdvancedLabel();
            this.slTriggerPanel = new RadioGroupPanel();
            this.slAskTriggerRadioButton = new AdvancedRadioButton();
            this.slBidTriggerRadioButton = new AdvancedRadioButton();
            this.tpTriggerLabel = new AdvancedLabel();
            this.tpTriggerPanel = new RadioGroupPanel();
            this.tpAskTriggerRadioButton = new AdvancedRadioButton();
            this.tpBidTriggerRadioButton = new AdvancedRadioButton();
            this.slOvernightExecutionControl = new OvernightExecutionControl();
            this.tpOvernightExecutionControl = new OvernightExecutionControl();
            this.SuspendLayout();
            // 
            // breakevenLabel
            // 
            this.breakevenLabel.Location = new System.Drawing.Point(16, 43);
            this.breakevenLabel.Name = "breakevenLabel";
            this.breakevenLabel.Size = new System.Drawing.Size(41, 13);
            this.breakevenLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.breakevenLabel.TextAlignment = StringAlignment.Near;
            this.breakevenLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // breakevenCurrentPrice
            // 
            this.breakevenCurrentPrice.Location = new System.Drawing.Point(16, 43);
            this.breakevenCurrentPrice.Name = "breakevenCurrentPrice";
            this.breakevenCurrentPrice.Size = new System.Drawing.Size(41, 13);
            this.breakevenCurrentPrice.TextAlign = ContentAlignment.MiddleLeft;
            this.breakevenCurrentPrice.TextAlignment = StringAlignment.Near;
            this.breakevenCurrentPrice.TextLineAlignment = StringAlignment.Center;
            // 
            // breakevenButton
            // 
            this.breakevenButton.MainButtonGroupLocation = AdvancedButtonGroupLocation.MainCenterLeft;
            // 
            // slEnabilityControl
            // 
            this.slEnabilityControl.LinkedControl = null;
            this.slEnabilityControl.Location = new System.Drawing.Point(109, 35);
            this.slEnabilityControl.Name = "slEnabilityControl";
            this.slEnabilityControl.Size = new System.Drawing.Size(150, 39);
            this.slEnabilityControl.TabIndex = 13;
            this.slEnabilityControl.CheckBox.Text = "SL";
            this.slEnabilityControl.CheckBox.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
            // 
            // tpEnabilityControl
            // 
            this.tpEnabilityControl.LinkedControl = null;
            this.tpEnabilityControl.Location = new System.Drawing.Point(109, 156);
            this.tpEnabilityControl.Name = "tpEnabilityControl";
            this.tpEnabilityControl.Size = new System.Drawing.Size(150, 40);
            this.tpEnabilityControl.TabIndex = 12;
            this.tpEnabilityControl.CheckBox.Text = "TP";
            this.tpEnabilityControl.CheckBox.TooltipDirection = AdvancedControls.TooltipPlacement.Left;
            // 
            // tpNumeric
            // 
            this.tpNumeric.AltInc = new decimal(new int[] {
                                                         1,
                                                         0,
                                                         0,
                                                         0});
            this.tpNumeric.Coefficient = new decimal(new int[] {
                                                              1,
                                                              0,
                                                              0,
                                                              0});
            this.tpNumeric.CorrectValue = true;
            this.tpNumeric.CtrlInc = new decimal(new int[] {
                                                          1,
                                                          0,
                                                          0,
                                                          0});
            this.tpNumeric.EvenOddMode = EvenOddMode.None;
            this.tpNumeric.Increment = new decimal(new int[] {
                                                            1,
                                                            0,
                                                            0,
                                                            0});
            this.tpNumeric.Location = new System.Drawing.Point(93, 124);
            this.tpNumeric.LocationStyle = AdvancedButtonGroupLocation.FirstBottomLeft;
            this.tpNumeric.Maximum = new decimal(new int[] {
                                                          100,
                                                          0,
                                                          0,
                                                          0});
            this.tpNumeric.Minimum = new decimal(new int[] {
                                                          0,
                                                          0,
                                                          0,
                                                          0});
            this.tpNumeric.Size = new System.Drawing.Size(120, 30);
            this.tpNumeric.TabIndex = 3;
            this.tpNumericInput = new AdvancedControls.NumericControl(tpNumeric);
            this.tpNumeric.Name = "tpNumeric";
            // 
            // slLabel
            // 
            this.slLabel.Location = new System.Drawing.Point(16, 43);
            this.slLabel.Name = "slLabel";
            this.slLabel.Size = new System.Drawing.Size(41, 13);
            this.slLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.slLabel.TextAlignment = StringAlignment.Near;
            this.slLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // slLimitLabel
            // 
            this.slLimitLabel.Location = new System.Drawing.Point(16, 43);
            this.slLimitLabel.Name = "slLimitLabel";
            this.slLimitLabel.Size = new System.Drawing.Size(41, 13);
            this.slLimitLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.slLimitLabel.TextAlignment = StringAlignment.Near;
            this.slLimitLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // tpLabel
            // 
            this.tpLabel.Location = new System.Drawing.Point(14, 159);
            this.tpLabel.Name = "tpLabel";
            this.tpLabel.Size = new System.Drawing.Size(43, 13);
            this.tpLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.tpLabel.TextAlignment = StringAlignment.Near;
            this.tpLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // slPriceRiskLabel
            // 
            this.slPriceRiskLabel.Location = new System.Drawing.Point(14, 94);
            this.slPriceRiskLabel.Name = "slPriceRiskLabel";
            this.slPriceRiskLabel.Size = new System.Drawing.Size(86, 13);
            this.slPriceRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.slPriceRiskLabel.TextAlignment = StringAlignment.Near;
            this.slPriceRiskLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // slRiskPanel
            // 
            this.slRiskPanel.Name = "slRiskPanel";
            this.slRiskPanel.Controls.Add(this.slPriceRiskRiskLabel);
            this.slRiskPanel.Controls.Add(this.slPriceRiskPriceLabel);
            // 
            // slPriceRisk_PriceLabel
            // 
            this.slPriceRiskPriceLabel.Name = "slPriceRisk_PriceLabel";
            this.slPriceRiskPriceLabel.TextAlign = ContentAlignment.MiddleRight;
            this.slPriceRiskPriceLabel.TextAlignment = StringAlignment.Far;
            this.slPriceRiskPriceLabel.TextLineAlignment = StringAlignment.Center;
            this.slPriceRiskPriceLabel.WordWrap = false;
            this.slPriceRiskPriceLabel.Dock = DockStyle.Right;
            this.slPriceRiskPriceLabel.TextChanged += new EventHandler(this.Label_PriceRisk_TextChanged);
            // 
            // slPriceRisk_RiskLabel
            // 
            this.slPriceRiskRiskLabel.Name = "slPriceRisk_RiskLabel";
            this.slPriceRiskRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.slPriceRiskRiskLabel.TextAlignment = StringAlignment.Near;
            this.slPriceRiskRiskLabel.TextLineAlignment = StringAlignment.Center;
            this.slPriceRiskRiskLabel.WordWrap = false;
            this.slPriceRiskRiskLabel.Dock = DockStyle.Fill;
            this.slPriceRiskRiskLabel.TextChanged += new EventHandler(this.Label_PriceRisk_TextChanged);
            // 
            // slTriggerLabel
            // 
            this.slTriggerLabel.Name = "slTriggerLabel";
            this.slTriggerLabel.Size = new System.Drawing.Size(86, 13);
            this.slTriggerLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.slTriggerLabel.TextAlignment = StringAlignment.Near;
            this.slTriggerLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // slTriggerPanel
            // 
            this.slTriggerPanel.Controls.Add(this.slAskTriggerRadioButton);
            this.slTriggerPanel.Controls.Add(this.slBidTriggerRadioButton);
            this.slTriggerPanel.VisibleChanged += new System.EventHandler(this.slTriggerPanel_VisibleChanged);
            this.slTriggerPanel.Name = "slTriggerPanel";
            // 
            // slBidTriggerRadioButton
            // 
            this.slBidTriggerRadioButton.Name = "slBidTriggerRadioButton";
            this.slBidTriggerRadioButton.Size = new System.Drawing.Size(100, 21);
            this.slBidTriggerRadioButton.Location = new System.Drawing.Point(0, 0);
            this.slBidTriggerRadioButton.CheckedChanged += new System.EventHandler(this.TriggerRadioButton_CheckedChanged);
            // 
            // slAskTriggerRadioButton
            // 
            this.slAskTriggerRadioButton.Name = "slAskTriggerRadioButton";
            this.slAskTriggerRadioButton.Size = new System.Drawing.Size(100, 21);
            this.slAskTriggerRadioButton.Location = new System.Drawing.Point(100, 0);
            this.slAskTriggerRadioButton.CheckedChanged += new System.EventHandler(this.TriggerRadioButton_CheckedChanged);
            // 
            // tpRiskPanel
            // 
            this.tpRiskPanel.Name = "tpRiskPanel";
            this.tpRiskPanel.Controls.Add(this.tpPriceRiskRiskLabel);
            this.tpRiskPanel.Controls.Add(this.tpPriceRiskPriceLabel);
            // 
            // tpPriceRisk_RiskLabel
            // 
            this.tpPriceRiskRiskLabel.Name = "tpPriceRisk_RiskLabel";
            this.tpPriceRiskRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.tpPriceRiskRiskLabel.TextAlignment = StringAlignment.Near;
            this.tpPriceRiskRiskLabel.TextLineAlignment = StringAlignment.Center;
            this.tpPriceRiskRiskLabel.WordWrap = false;
            this.tpPriceRiskRiskLabel.Dock = DockStyle.Fill;
            this.tpPriceRiskRiskLabel.TextChanged += new EventHandler(this.Label_PriceRisk_TextChanged);
            // 
            // tpPriceRisk_PriceLabel
            // 
            this.tpPriceRiskPriceLabel.Name = "tpPriceRisk_PriceLabel";
            this.tpPriceRiskPriceLabel.TextAlign = ContentAlignment.MiddleRight;
            this.tpPriceRiskPriceLabel.TextAlignment = StringAlignment.Far;
            this.tpPriceRiskPriceLabel.TextLineAlignment = StringAlignment.Center;
            this.tpPriceRiskPriceLabel.WordWrap = false;
            this.tpPriceRiskPriceLabel.Dock = DockStyle.Right;
            this.tpPriceRiskPriceLabel.TextChanged += new EventHandler(this.Label_PriceRisk_TextChanged);
            // 
            // tpPriceRiskLabel
            // 
            this.tpPriceRiskLabel.Location = new System.Drawing.Point(14, 216);
            this.tpPriceRiskLabel.Name = "tpPriceRiskLabel";
            this.tpPriceRiskLabel.ShowToolTip = false;
            this.tpPriceRiskLabel.Size = new System.Drawing.Size(88, 13);
            this.tpPriceRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.tpPriceRiskLabel.TextAlignment = StringAlignment.Near;
            this.tpPriceRiskLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // tpTriggerLabel
            // 
            this.tpTriggerLabel.Name = "tpTriggerLabel";
            this.tpTriggerLabel.Size = new System.Drawing.Size(86, 13);
            this.tpTriggerLabel.TextAlign = ContentAlignment.MiddleLeft;
            this.tpTriggerLabel.TextAlignment = StringAlignment.Near;
            this.tpTriggerLabel.TextLineAlignment = StringAlignment.Center;
            // 
            // tpTriggerPanel
            // 
            this.tpTriggerPanel.Controls.Add(this.tpAskTriggerRadioButton);
            this.tpTriggerPanel.Controls.Add(this.tpBidTriggerRadioButton);
            this.tpTriggerPanel.VisibleChanged += new System.EventHandler(this.tpTriggerPanel_VisibleChanged);
            this.tpTriggerPanel.Name = "tpTriggerPanel";
            // 
            // tpBidTriggerRadioButton
            // 
            this.tpBidTriggerRadioButton.Name = "tpBidTriggerRadioButton";
            this.tpBidTriggerRadioButton.Size = new System.Drawing.Size(100, 21);
            this.tpBidTriggerRadioButton.Location = new System.Drawing.Point(0, 0);
            this.tpBidTriggerRadioButton.CheckedChanged += new System.EventHandler(this.TriggerRadioButton_CheckedChanged);
            // 
            // tpAskTriggerRadioButton
            // 
            this.tpAskTriggerRadioButton.Name = "tpAskTriggerRadioButton";
            this.tpAskTriggerRadioButton.Size = new System.Drawing.Size(100, 21);
            this.tpAskTriggerRadioButton.Location = new System.Drawing.Point(100, 0);
            this.tpAskTriggerRadioButton.CheckedChanged += new System.EventHandler(this.TriggerRadioButton_CheckedChanged);
            // 
            // slNumeric
            // 
            this.slNumeric.SetAltInc(new decimal(new int[] {
                                                                 1,
                                                                 0,
                                                                 0,
                                                                 0}));
            this.slNumeric.SetCtrlInc(new decimal(new int[] {
                                                                 1,
                                                                 0,
                                                                 0,
                                                                 0}));
            this.slNumeric.SetDecimalPlaces(0);
            this.slNumeric.SetIncrement(new decimal(new int[] {
                                                                 1,
                                                                 0,
                                                                 0,
                                                                 0}));
            this.slNumeric.Location = new System.Drawing.Point(109, 6);
            this.slNumeric.SetMaximum(new decimal(new int[] {
                                                    100,
                                                    0,
                                                    0,
                                                    0}));
            this.slNumeric.SetMinimum(new decimal(new int[] {
                                                                0,
                                                                0,
                                                                0,
                                                                0}));
            this.slNumeric.Name = "slNumeric";
            this.slNumeric.GetNumeric().Name = this.slNumeric.Name + "_innerNumeric";
            this.slNumeric.SetCoefficient(new decimal(new int[] {
                                                                 1,
                                                                 0,
                                                                 0,
                                                                 0}));
            this.slNumeric.SetButtonVisible(true);
            this.slNumeric.SetReadOnly(false);
            this.slNumeric.TabIndex = 14;
            this.slNumeric.SetValue(new decimal(0));
            // 
            // slLimitNumeric
            // 
            this.slLimitNumeric.AltIncrement = new decimal(new int[] {
                                                                 1,
                                                                 0,
                                                                 0,
                                                                 0});
            this.slLimitNumeric.CtrlIncrement = new decimal(new int[] {
                                                                 1,
                                                                 0,
                                                                 0,
                                                                 0});
            this.slLimitNumeric.SetDecimalPlaces(0);
            this.slLimitNumeric.SetIncrement(new decimal(new int[] {
                                                                 1,
                                                                 0,
                                                                 0,
                                                                 0}));
            this.slLimitNumeric.Location = new System.Drawing.Point(109, 6);
            this.slLimitNumeric.SetMaximum(new decimal(new int[] {
                                                    100,
                                                    0,
                                                    0,
                                                    0}));
            this.slLimitNumeric.SetMinimum(new decimal(new int[] {
                                                                0,
                                                                0,
                                                                0,
                                                                0}));
            this.slLimitNumeric.Name = "slLimitNumeric";
            this.slLimitNumeric.InnerNumeric.Name = this.slLimitNumeric.Name + "_innerNumeric";
            this.slLimitNumeric.Coefficient = new decimal(new int[] {
                                                                 1,
                                                                 0,
                                                                 0,
                                                                 0});
            this.slLimitNumeric.TabIndex = 15;
            this.slLimitNumeric.SetValue(new decimal(0));
            // 
            // slOvernightExecutionControl
            // 
            this.slOvernightExecutionControl.Name = "slOvernightExecutionControl";
            // 
            // tpOvernightExecutionControl
            // 
            this.tpOvernightExecutionControl.Name = "tpOvernightExecutionControl";
            // 
            // SLTPControl
            // 
            this.Controls.Add(this.tpEnabilityControl);
            this.Controls.Add(this.tpRiskPanel);
            this.Controls.Add(this.tpPriceRiskLabel);
            this.Controls.Add(this.tpTriggerLabel);
            this.Controls.Add(this.tpTriggerPanel);
            this.Controls.Add(this.slRiskPanel);
            this.Controls.Add(this.slPriceRiskLabel);
            this.Controls.Add(this.slTriggerLabel);
            this.Controls.Add(this.slTriggerPanel);
            this.Controls.Add(this.tpLabel);
            this.Controls.Add(this.slLabel);
            this.Controls.Add(this.slLimitLabel);
            this.Controls.Add(this.slEnabilityControl);
            this.Controls.Add(this.slLimitNumeric);
            this.Controls.Add(this.breakevenButton);
            this.Controls.Add(this.breakevenCurrentPrice);
            this.Controls.Add(this.breakevenLabel);
            this.Controls.Add(this.slOvernightExecutionControl);
            this.Controls.Add(this.tpOvernightExecutionControl);
            this.Name = "SLTPControl";
            this.Size = new System.Drawing.Size(269, 268);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
	}
}
