using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.AdvancedStyle;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using Controls2;
using Execution;
using Instruments2;
using OrderEntry;
using OrderEntry2;
using Resources;
using RiskCalculation;
using HistoryRequests2;
using ControlParams = OrderEntry.ControlParameter;
using RiskCalculator = App.Risk.RiskCalculator;
using IRiskCalculatorSource = App.Risk.IOrderRequest;
using AccountInfo = App.Risk.AccountRiskInfo;
using LostFocusAction = AdvancedControls.HitArea;
using OrderSide = App.Alerts.OffsetType;

namespace App.Trading.Protective
{
    public partial class ProtectiveSlTpControl : SlTpControl, IRiskCalculatorSource
    {
        /// <summary>
        /// The panel always allows SL/TP updates, whatever the base class would decide.
        /// </summary>
        public override bool IsAllowUpdateSLTP => true;

        public RiskCalculator Calculator
        {
            get
            {
                return calculator;
            }
        }
        public ProtectiveOrdersMode PanelMode => panelMode;
        /// <summary>
        /// Конструктор.
        /// </summary>
        public ProtectiveSlTpControl(ProtectiveOrdersMode protectiveOrdersMode, SltpMode mode) : base(mode)
        {
            panelMode = protectiveOrdersMode;
            // The calculator is created before InitializeComponent so it exists when
            // designer-wired handlers or Localize call into it.
            calculator = new RiskCalculator(this);
            InitializeComponent();
        }

        /// <summary>
        /// Pисует только для языка.
        /// </summary>
        public override void Localize()
        {
            base.Localize();
            calculationModeLabel.Text = global::Charting.Localization2.Translate("panel.RiskCalculator.OrderEntry.CalculationMode");
            quantityLabel.Text = global::Charting.Localization2.Translate("panel.RiskCalculator.OrderEntry.Quantity");
            maxRiskLabel.Text = global::Charting.Localization2.Translate("panel.RiskCalculator.OrderEntry.MaxRiskPerTrade");
            // The combo items hold localized text, so they are rebuilt on every language change;
            // the selected index is kept.
            UpdateCalculationModeItems();
        }

        public override void ApplyControlsParamsTable(Dictionary<string, ControlParams> controlsParams, OrderTriggerState holder)
        {
            base.ApplyControlsParamsTable(controlsParams, holder);
            // Decimal places, increment and starting value of the max-risk field come from the
            // account's default asset, so they are refreshed along with the other limits.
            UpdateMaxRiskInput();
            if (controlsParams.TryGetValue("Quantity", out var value))
            {
                quantityInput.SetMinimum(value.minAmount);
                quantityInput.SetMaximum(value.maxAmount);
                quantityInput.SetIncrement(value.maxIncrement);
                quantityInput.SetDecimalPlaces(value.precision);
            }
            // Risk calculation needs a stop loss, so in RiskCalculator mode SL is switched on even
            // if the holder had it off.
            if (panelMode == ProtectiveOrdersMode.RiskCalculator && !IsSlEnabled)
            {
                IsSlEnabled = true;
            }
        }
        public override Account Account
        {
            get
            {
                return base.Account;
            }
            set
            {
                base.Account = value;
                // The calculator keeps its own snapshot of the account, so every account change is
                // passed on to it.
                calculator.Load(new AccountInfo(Account));
            }
        }

        /// <summary>
        /// Цена, по которой ордер будет выставлен (отличается от цены торгуемого символа in case of trading with спредом).
        /// </summary>
        public double OrderPrice
        {
            get
            {
                int priceType = PriceType;
                // For this price type the order goes at the spread-adjusted quote: bid spread
                // unless Operation is 10000, ask spread otherwise.
                if (priceType == 10031)
                {
                    var quote1Message = CurrentOrder?.GetLastValidQuote(priceType);
                    if (quote1Message != null)
                    {
                        return (Operation != 10000) ? quote1Message.BidSpread(Account, CurrentOrder, true) : quote1Message.AskSpread(Account, CurrentOrder, true);
                    }
                }
                // Without a usable quote, price type 10073 falls back to the TP value and every
                // other type to the SL value.
                if (priceType == 10073)
                {
                    return (double)TpValue;
                }
                return (double)SlValue;
            }
        }

        /// <summary>
        /// StopLoss дистанция для Stop Loss, задаваемого цифрами.
        /// </summary>
        public double StopLossPrice => (double)SlPrice;

        /// <summary>
        /// Размер лота.
        /// </summary>
        public double LotSize => OrderTypes.Position2.GetLotSize(CurrentOrder);

        /// <summary>
        /// Курс перевода прибыли в валюту депозита.
        /// </summary>
        public double CrossPrice
        {
            get
            {
                Account account = Account;
                IInstrument instrument = CurrentOrder;
                // With no data cache, a multi-asset account (it holds the quote currency) or no
                // instrument, no conversion is done and a rate of 1 is used.
                if (account.DataCache == null || account.AccountType == AccountType.MultiAsset || instrument == null)
                {
                    return 1.0;
                }
                return account.DataCache.CrossRates.GetCrossPrice(instrument.Exp2, account.Currency);
            }
        }
        public double MaxRiskByUser => (double)maxRiskByUser;

        /// <summary>
        /// Округлить целевую цену до ближайшей величины, кратной пойнту цены символа.
        /// </summary>
        public decimal RoundPrice(double price)
        {
            IInstrument instrument = CurrentOrder;
            if (instrument == null)
            {
                // With no instrument there is no point size, so the price is returned unrounded.
                return (decimal)price;
            }
            return instrument.RoundPriceToNearestPointSize(price);
        }

        /// <summary>
        /// Обновление данных.
        /// </summary>
        public override void Tick()
        {
            base.Tick();
            // Quantity is recalculated first; in ByMaxRisk mode the SL price is then pulled from
            // the calculator so the SL field follows the risk.
            UpdateQuantity();
            UpdateStopLossByMaxRisk();
        }

        /// <summary>
        /// проверка введеных полей панели расчета рисков.
        /// </summary>
        public override string CheckSLTPOrderParams()
        {
            // Without the calculator the base checks are all that apply.
            if (panelMode == ProtectiveOrdersMode.SlTpOnly || panelMode == ProtectiveOrdersMode.Hidden)
            {
                return base.CheckSLTPOrderParams();
            }
            string text = base.CheckSLTPOrderParams();
            if (!string.IsNullOrEmpty(text))
            {
                return text;
            }
            // NaN means the calculator could not produce a quantity, which is reported as an
            // incorrect amount.
            double num = CalculateQuantity();
            if (double.IsNaN(num))
            {
                return global::Charting.Localization2.Translate("panel.OE.IncorrectAmount");
            }
            // The max-risk field error is set in ProcessCustomErrors; it only blocks the order in
            // ByMaxRisk mode.
            if (calculationMode == CalculationMode.ByMaxRisk && !string.IsNullOrEmpty(maxRiskInput.InnerNumeric.ErrorText))
            {
                return maxRiskInput.InnerNumeric.ErrorText;
            }
            return string.Empty;
        }

        public override void UpdateControls(bool allowTS, bool isVisibleSLTP, bool AllowSL, bool AllowTP, int leftBorder, int leftControlWidth, int rightControlX, int rightControlWidth, int controlHeight, int HSeparator)
        {
            // Hidden mode takes no space in the layout.
            if (PanelMode == ProtectiveOrdersMode.Hidden)
            {
                Visible = false;
                Height = 0;
                return;
            }
            if (PanelMode == ProtectiveOrdersMode.SlTpOnly)
            {
                quantityInput.Visible = false;
                quantityLabel.Visible = false;
                maxRiskInput.Visible = false;
                maxRiskLabel.Visible = false;
                calculationModeComboBox.Visible = false;
                calculationModeLabel.Visible = false;
                // SlTpOnly mode hides all calculator fields and lays out the base SL/TP fields
                // with SL, TP and trailing stop forced on.
                base.UpdateControls(false, true, true, true, leftBorder, leftControlWidth, rightControlX, rightControlWidth, controlHeight, HSeparator);
            }
            else if (isVisibleSLTP && (AllowSL || AllowTP))
            {
                slPriceInput.SetButtonVisible(false);
                HideUnmappedRows();
                trailingStopPanel.Visible = false;
                trailingStopLabel.Visible = false;
                trailingStopButton.Visible = false;
                tpLabel.Visible = false;
                tpPriceInput.Visible = false;
                tpOffsetInput.Visible = false;
                tpOffsetLabel.Visible = false;
                slOffsetInput.Visible = false;
                slOffsetLabel.Visible = false;
                slLimitButton.Visible = false;
                slLimitOffsetInput.Visible = false;
                slLimitLabel.Visible = false;
                slLimitLabel.Visible = false;
                slTypeSelector.Visible = true;
                slPricePanel.Visible = true;
                // Rows run top down from y = 0, each advancing by controlHeight + HSeparator; the
                // final offset becomes the panel height.
                int num4 = 0;
                slTypeLabel.Visible = true;
                slTypeLabel.Bounds = new Rectangle(leftBorder, num4, leftControlWidth, 21);
                slTypeSelector.Bounds = new Rectangle(rightControlX, num4, rightControlWidth, 25);
                num4 += controlHeight + HSeparator;
                calculationModeLabel.Bounds = new Rectangle(leftBorder, num4, leftControlWidth, 21);
                calculationModeComboBox.Bounds = new Rectangle(rightControlX, num4, rightControlWidth, 25);
                num4 += controlHeight + HSeparator;
                // Only the active mode's input is shown: SL price in ByStopLossPrice mode, max
                // risk in ByMaxRisk mode.
                if (calculationMode == CalculationMode.ByStopLossPrice)
                {
                    slPricePanel.Visible = true;
                    slPriceLabel.Visible = true;
                    slPriceLabel.Bounds = new Rectangle(leftBorder, num4, leftControlWidth, 21);
                    slPricePanel.Bounds = new Rectangle(rightControlX, num4, rightControlWidth, 25);
                    num4 += controlHeight + HSeparator;
                }
                else
                {
                    slPricePanel.Visible = false;
                    slPriceLabel.Visible = false;
                }
                if (calculationMode == CalculationMode.ByMaxRisk)
                {
                    maxRiskInput.Visible = true;
                    maxRiskLabel.Visible = true;
                    maxRiskLabel.Bounds = new Rectangle(leftBorder, num4, leftControlWidth, 21);
                    maxRiskInput.Bounds = new Rectangle(rightControlX, num4, rightControlWidth, 25);
                    num4 += controlHeight + HSeparator;
                }
                else
                {
                    maxRiskInput.Visible = false;
                    maxRiskLabel.Visible = false;
                }
                quantityLabel.Bounds = new Rectangle(leftBorder, num4, leftControlWidth, 21);
                quantityInput.Bounds = new Rectangle(rightControlX, num4, rightControlWidth, 25);
                num4 += controlHeight + HSeparator;
                Visible = true;
                Height = num4;
            }
            else
            {
                Visible = false;
                Height = 0;
            }
        }

        public override bool SL_ShowActivatingButton
        {
            get
            {
                return base.SL_ShowActivatingButton;
            }
            set
            {
                // Whatever value is assigned, the SL activating button stays off.
                base.SL_ShowActivatingButton = false;
            }
        }

        public override OrderTriggerState GetSlTpHolder()
        {
            double num = (double)SlPrice;
            double num2 = (double)TpPrice;
            bool flag = IsSlEnabled;
            double value = num;
            // In ByMaxRisk mode the SL is always sent, using the price derived from max risk
            // instead of the field value.
            if (calculationMode == CalculationMode.ByMaxRisk)
            {
                flag = true;
                value = calculator.GetRiskTargetPrice();
            }
            return new OrderTriggerState
            {
                StopPrice = (flag ? value : double.NaN),
                StopTriggerType = OrderSide.Price,
                TrailingPrice = (IsTpEnabled ? num2 : double.NaN),
                LimitTriggerType = OrderSide.Price
            };
        }

        /// <summary>
        /// Вызываем для контролов интерфейса "вызова отложенного сообщения об ошибке".
        /// </summary>
        public override void ProcessCustomErrors()
        {
            base.ProcessCustomErrors();
            AdvancedNumeric numeric = maxRiskInput.InnerNumeric;
            // Outside ByMaxRisk mode the max-risk field must carry no error.
            if (calculationMode != CalculationMode.ByMaxRisk)
            {
                if (!string.IsNullOrEmpty(numeric.ErrorText))
                {
                    numeric.RemoveCustomError();
                }
            }
            else if (maxRiskByUser > maxRiskMax)
            {
                numeric.SetCustomError($"{(global::Charting.Localization2.Translate("UserControl.AdvancedNumeric.ValueGreaterMax"))}{maxRiskMax:0.###############}");
            }
            else if (maxRiskByUser < maxRiskMin)
            {
                numeric.SetCustomError($"{(global::Charting.Localization2.Translate("UserControl.AdvancedNumeric.ValueLessMin"))}{maxRiskMin:0.###############}");
            }
            else if (SlPriceMax < SlPrice)
            {
                numeric.SetCustomError(Localizer.GetString("panel.RiskCalculator.ByMaxRisk.Error.ValueGreaterThanMax", new string[2]
                {
                    SlPrice.ToString("0.###############"),
                    SlPriceMax.ToString("0.###############")
                }, null));
            }
            else if (SlPriceMin > SlPrice)
            {
                numeric.SetCustomError(Localizer.GetString("panel.RiskCalculator.ByMaxRisk.Error.ValueLessThanMin", new string[2]
                {
                    SlPrice.ToString("0.###############"),
                    SlPriceMin.ToString("0.###############")
                }, null));
            }
            else if (!string.IsNullOrEmpty(numeric.ErrorText))
            {
                numeric.RemoveCustomError();
            }
        }

        protected override void UpdateNumericsMinMax()
        {
            base.UpdateNumericsMinMax();
            double num = calculator.GetFirstRowRisk();
            double num2 = calculator.GetLastRowRisk();
            // When the calculator cannot give a limit, 0 is used so the decimal conversion never
            // sees NaN.
            maxRiskMin = ((!double.IsNaN(num)) ? ((decimal)num) : 0m);
            maxRiskMax = ((!double.IsNaN(num2)) ? ((decimal)num2) : 0m);
        }

        /// <summary>
        /// Обновляем выпадающий список.
        /// </summary>
        private void UpdateCalculationModeItems()
        {
            if (calculationModeComboBox == null)
            {
                return;
            }
            string text = global::Charting.Localization2.Translate("panel.RiskCalculator.OrderEntry.CalculationMode.ByStopLossPrice");
            string text2 = global::Charting.Localization2.Translate("panel.RiskCalculator.OrderEntry.CalculationMode.ByMaxRisk");
            int selectedIndex = calculationModeComboBox.SelectedIndex;
            calculationModeComboBox.Items.Clear();
            calculationModeComboBox.Items.Add(new Utils.ComboItem(text, CalculationMode.ByStopLossPrice));
            calculationModeComboBox.Items.Add(new Utils.ComboItem(text2, CalculationMode.ByMaxRisk));
            // An index of -1 (nothing chosen yet) selects the first item, ByStopLossPrice.
            calculationModeComboBox.SelectedIndex = ((selectedIndex != -1) ? selectedIndex : 0);
        }

        /// <summary>
        /// Обработчик выпадающего списка.
        /// </summary>
        private void OnCalculationModeChanged(object sender, EventArgs e)
        {
            // The combo value is boxed CalculationMode; changing mode alters which rows show,
            // hence the layout request.
            calculationMode = (CalculationMode)((Utils.ComboItem)calculationModeComboBox.SelectedItem).value;
            UpdateMaxRiskInput();
            RaiseLayoutChanged();
        }

        /// <summary>
        /// Расчет суммы StopLoss в зависимости от расчетного режима.
        /// Возвращает double.Nan в случае невозможности рассчитать значение. </summary>
        public double CalculateQuantity()
        {
            double num = ((calculationMode == CalculationMode.ByStopLossPrice) ? calculator.GetStopLossRisk() : calculator.GetMaxUserRisk());
            if (double.IsNaN(num) || CurrentOrder == null)
            {
                return double.NaN;
            }
            // The calculator gives lots (the risk over the price distance of one lot's units); they
            // are rounded at the lot precision, then turned into units unless settings show quantity
            // in lots. Example: 12.345 lots, 12.35 at precision 2, returned as 12 350 units of a
            // 1000 lot.
            int directParameter = global::Trading.Orders.LotLimits.GetRoundedLotAmount(CurrentOrder, true, Product, Account);
            double result = Utils.Round(num, directParameter);
            if (!global::Charting.AppContext.Instance.GetSettings().IsQuantityInLots)
            {
                return result * CurrentOrder.LotSize;
            }
            return result;
        }

        /// <summary>
        /// Поддержание актуальности количества контракта.
        /// </summary>
        private void UpdateQuantity()
        {
            // The quantity field is read-only; NaN shows as 0.
            quantityInput.SetValue((decimal)Utils.ReplaceNaN(CalculateQuantity(), 0d));
        }

        /// <summary>
        /// Обновление сохраненного в форме значения максимального риска.
        /// </summary>
        private void OnMaxRiskValueChanged(object sender, EventArgs e)
        {
            // The field value is cached so validation and the calculator read the last entered
            // risk.
            maxRiskByUser = maxRiskInput.GetValue();
        }

        /// <summary>
        /// Обновляем данные по текущему контракту.
        /// </summary>
        private void UpdateMaxRiskInput()
        {
            Asset asset = Account?.assetBalanceDefault?.Asset;
            if (asset != null)
            {
                maxRiskInput.SetDecimalPlaces(asset.Point);
                maxRiskInput.SetIncrement((decimal)asset.MinChange);
                maxRiskInput.RoundToValue = (decimal)asset.MinChange;
                double num = calculator.GetFirstRowRisk();
                // The field is reset to the minimum risk, or 0 when that is unknown.
                AdvancedNumeric.SetNumericValue(maxRiskInput.InnerNumeric, (!double.IsNaN(num)) ? ((decimal)num) : 0m);
            }
        }

        /// <summary>
        /// Обновляем цену срабатывания SL в зависимости от установленного значения MaxRisk.
        /// </summary>
        private void UpdateStopLossByMaxRisk()
        {
            if (calculationMode != CalculationMode.ByMaxRisk)
            {
                return;
            }
            double num = calculator.GetRiskTargetPrice();
            // The SL field is written only on a real change, so repeated ticks do not fire
            // needless change events.
            if (!double.IsNaN(num) && !(SlPrice == (decimal)num))
            {
                AdvancedNumeric.SetNumericValue(slPriceInput.GetNumeric(), num);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            calculationModeLabel = new AdvancedLabel();
            calculationModeComboBox = new AdvancedComboBox();
            quantityLabel = new AdvancedLabel();
            quantityInput = new AdvancedControls.NumericControl();
            maxRiskLabel = new AdvancedLabel();
            maxRiskInput = new AdvancedControls.NumericControl();
            ((ISupportInitialize)maxRiskInput).BeginInit();
            SuspendLayout();
            calculationModeLabel.AutoSize = true;
            calculationModeLabel.CustomBackColor = Color.Empty;
            calculationModeLabel.CustomForeColor = Color.Empty;
            calculationModeLabel.CustomShadowColor = Color.Empty;
            calculationModeLabel.Location = new Point(30, 18);
            calculationModeLabel.Name = "_lblCalculationMode";
            calculationModeLabel.ShowToolTip = false;
            calculationModeLabel.Size = new Size(138, 18);
            calculationModeLabel.TabIndex = 0;
            calculationModeLabel.Text = "_lblCalculationMode";
            calculationModeLabel.TextAlign = ContentAlignment.MiddleLeft;
            calculationModeLabel.TextAlignment = StringAlignment.Near;
            calculationModeLabel.TextLineAlignment = StringAlignment.Center;
            calculationModeComboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            calculationModeComboBox.DroppedDown = false;
            calculationModeComboBox.Location = new Point(33, 40);
            calculationModeComboBox.MaxDisplayedItems = 10;
            calculationModeComboBox.MaxDropDownWidth = 400;
            calculationModeComboBox.MinDropDownWidth = 20;
            calculationModeComboBox.Name = "_cmbCalculationMode";
            calculationModeComboBox.SelectedIndex = -1;
            calculationModeComboBox.SelectedItem = null;
            calculationModeComboBox.Size = new Size(75, 25);
            calculationModeComboBox.TabIndex = 1;
            calculationModeComboBox.ToolStripItemGroupIndex = -1;
            calculationModeComboBox.ToolStripItemText = "";
            calculationModeComboBox.TooltipDirection = AdvancedControls.TooltipPlacement.Bottom;
            calculationModeComboBox.UseVisualStyleBackColor = true;
            calculationModeComboBox.SelectedIndexChanged += OnCalculationModeChanged;
            quantityLabel.AutoSize = true;
            quantityLabel.CustomBackColor = Color.Empty;
            quantityLabel.CustomForeColor = Color.Empty;
            quantityLabel.CustomShadowColor = Color.Empty;
            quantityLabel.Location = new Point(33, 72);
            quantityLabel.Name = "_lblQuantity";
            quantityLabel.ShowToolTip = false;
            quantityLabel.Size = new Size(90, 18);
            quantityLabel.TabIndex = 2;
            quantityLabel.Text = "_lblQuantity";
            quantityLabel.TextAlign = ContentAlignment.MiddleLeft;
            quantityLabel.TextAlignment = StringAlignment.Near;
            quantityLabel.TextLineAlignment = StringAlignment.Center;
            quantityInput.BackColor = Color.Transparent;
            quantityInput.Font = new Font("Trebuchet MS", 12f, FontStyle.Bold, GraphicsUnit.Pixel);
            quantityInput.Location = new Point(33, 94);
            quantityInput.Name = "_tbxQuantity";
            quantityInput.ReadOnly = true;
            quantityInput.UseCustomStyle = true;
            quantityInput.Size = new Size(150, 25);
            quantityInput.TabIndex = 3;
            quantityInput.ClearText();
            maxRiskLabel.AutoSize = true;
            maxRiskLabel.CustomBackColor = Color.Empty;
            maxRiskLabel.CustomForeColor = Color.Empty;
            maxRiskLabel.CustomShadowColor = Color.Empty;
            maxRiskLabel.Location = new Point(36, 135);
            maxRiskLabel.Name = "_lblMaxRiskPerTrade";
            maxRiskLabel.ShowToolTip = false;
            maxRiskLabel.Size = new Size(141, 18);
            maxRiskLabel.TabIndex = 4;
            maxRiskLabel.Text = "_lblMaxRiskPerTrade";
            maxRiskLabel.TextAlign = ContentAlignment.MiddleLeft;
            maxRiskLabel.TextAlignment = StringAlignment.Near;
            maxRiskLabel.TextLineAlignment = StringAlignment.Center;
            maxRiskInput.AllowEmptyValue = true;
            maxRiskInput.CtrlIncrement = new decimal(new int[4] { 1, 0, 0, 0 });
            maxRiskInput.SetMinimum(0m);
            maxRiskInput.SetIncrement(new decimal(new int[4] { 1, 0, 0, 0 }));
            maxRiskInput.ShowControlButtons = true;
            maxRiskInput.AltIncrement = new decimal(new int[4] { 1, 0, 0, 0 });
            maxRiskInput.SetCustomBackColor(Color.Empty);
            maxRiskInput.SetDecimalPlaces(0);
            maxRiskInput.EvenOddMode = EvenOddMode.None;
            maxRiskInput.SetIncrement(new decimal(new int[4] { 1, 0, 0, 0 }));
            maxRiskInput.KeyDownHandler = null;
            maxRiskInput.Location = new Point(36, 156);
            maxRiskInput.LocationStyle = AdvancedButtonGroupLocation.Right;
            maxRiskInput.LostFocusAction = LostFocusAction.Apply;
            maxRiskInput.SetMaximum(decimal.MaxValue);
            maxRiskInput.SetMinimum(decimal.MinValue);
            maxRiskInput.Name = "_maxRiskPerTradeWrapper";
            maxRiskInput.Padding = new Padding(8, 0, 8, 0);
            maxRiskInput.ReadOnly = false;
            maxRiskInput.RoundToValue = new decimal(new int[4] { 1, 0, 0, 0 });
            maxRiskInput.Size = new Size(120, 25);
            maxRiskInput.TabIndex = 6;
            maxRiskInput.UseCustomStyle = true;
            maxRiskInput.SetDefaultValue(0m);
            AdvancedControls.NumericControl numericInput = maxRiskInput;
            numericInput.SetValueChangedHandler((EventHandler)Delegate.Combine(numericInput.GetValueChangedHandler(), new EventHandler(OnMaxRiskValueChanged)));
            base.AutoScaleDimensions = new SizeF(8f, 16f);
            AutoScaleMode = AutoScaleMode.Font;
            Controls.Add(maxRiskInput);
            Controls.Add(maxRiskLabel);
            Controls.Add(quantityInput);
            Controls.Add(quantityLabel);
            Controls.Add(calculationModeComboBox);
            Controls.Add(calculationModeLabel);
            base.Name = "ProtectiveSlTpControl";
            base.Size = new Size(297, 238);
            ((ISupportInitialize)maxRiskInput).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
