/*
 * Carries the order-entry state that order-type classes read when they build, validate and price
 * an order. The public fields and properties hold the instrument, account, position type, price
 * and stop price, quantity, free texts and a set of UI flags. The properties only wrap private
 * fields and do no checks. ManualOrderProperties reads Instrument, Account, PositionType, Price
 * and the visibility flags. StopLimitOrderProperties reads UseStopPrice, StopPrice, Price,
 * IsReadOnly and OrderKind. Nothing here enforces an order of assignment, so callers must fill the
 * fields before asking an order type for property copies or checks.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using LorbeVik.Cache.Orders;

namespace Trading.Orders
{
    public class AdvancedParams
    {
        /// <summary>
        /// Starts true, unlike the private flags below, which start false by the C# default.
        /// </summary>
        public bool IsEnabled = true;
        public Trading.Orders.IInstrument Instrument;
        public Account Account;
        private ProductType productType;
        /// <summary>
        /// Passed with Instrument and Account to the cross-rate lookup that fills the manual
        /// order's cross-rate property.
        /// </summary>
        public int PositionType;
        public string PriceText;
        public string QuantityText;
        public string ClientReference;
        public OrderTemplate OrderSideType;
        public bool IsManual;
        public SpreadSettings Spread;
        /// <summary>
        /// When true, the stop-limit order type uses StopPrice instead of Price as its order
        /// volume.
        /// </summary>
        public bool UseStopPrice;
        public decimal LastPrice;
        public decimal OriginalPrice;
        /// <summary>
        /// The manual order type reads this directly as both its volume and its price.
        /// </summary>
        public decimal Price;
        public decimal StopPrice;
        public ArrayList ExtraProperties;
        public int Quantity;
        /// <summary>
        /// Defaults to 1.0 so that an unassigned multiplier leaves any product unchanged.
        /// </summary>
        public double Multiplier = 1.0;
        internal string ClientOrderId;
        /// <summary>
        /// These text fields start as empty strings rather than null, so they can be concatenated
        /// or measured without a null check.
        /// </summary>
        public string Note = string.Empty;
        public string Tag = string.Empty;
        public string ExchangeCode = string.Empty;
        public string Memo = string.Empty;
        public string Label = string.Empty;
        public string Description = string.Empty;
        public string Remark = string.Empty;
        public string Reference = string.Empty;
        public string Alias = string.Empty;
        public string Hint = string.Empty;
        public string Caption = string.Empty;
        public string Suffix = string.Empty;
        public string Prefix = string.Empty;
        public string Footer = string.Empty;
        public string Header = string.Empty;
        public bool IsVisible = true;
        private bool isAccountLocked;
        private bool isReadOnly;
        /// <summary>
        /// Decides whether the manual order's counterparty property is shown in the order-entry
        /// group or moved to the hidden group.
        /// </summary>
        private bool counterpartyEnabled;
        private bool isStopAllowed;
        private bool isTriggerEnabled;
        private bool showParticular;
        /// <summary>
        /// The manual order's SL/TP separator is shown only when both this flag and showParticular
        /// are true.
        /// </summary>
        private bool showSltp;
        private bool isPriceEditable;
        /// <summary>
        /// The stop-limit order type refuses to be offered when this is OrderStateKind.XYEndpoints.
        /// </summary>
        private OrderStateKind orderKind;
        /// <summary>
        /// Nullable, so no stop-loss or take-profit trigger is set until a value is assigned.
        /// </summary>
        private TriggerPrice? slTriggerPrice;
        private TriggerPrice? tpTriggerPrice;
        private Func<SortedDictionary<OrderConfirmationParameter, string>> confirmationParametersFactory;

        public ProductType ProductType
        {
            get
            {
                return productType;
            }
            set
            {
                productType = value;
            }
        }

        public bool IsAccountLocked
        {
            get
            {
                return isAccountLocked;
            }
            set
            {
                isAccountLocked = value;
            }
        }

        public bool IsReadOnly
        {
            get
            {
                return isReadOnly;
            }
            set
            {
                isReadOnly = value;
            }
        }

        public bool CounterpartyEnabled
        {
            get
            {
                return counterpartyEnabled;
            }
            set
            {
                counterpartyEnabled = value;
            }
        }

        public bool IsStopAllowed
        {
            get
            {
                return isStopAllowed;
            }
            set
            {
                isStopAllowed = value;
            }
        }

        public bool IsTriggerEnabled
        {
            get
            {
                return isTriggerEnabled;
            }
            set
            {
                isTriggerEnabled = value;
            }
        }

        public bool ShowParticular
        {
            get
            {
                return showParticular;
            }
            set
            {
                showParticular = value;
            }
        }

        public bool ShowSltp
        {
            get
            {
                return showSltp;
            }
            set
            {
                showSltp = value;
            }
        }

        public bool IsPriceEditable
        {
            get
            {
                return isPriceEditable;
            }
            set
            {
                isPriceEditable = value;
            }
        }

        public OrderStateKind OrderKind
        {
            get
            {
                return orderKind;
            }
            set
            {
                orderKind = value;
            }
        }

        public TriggerPrice? SlTriggerPrice
        {
            get
            {
                return slTriggerPrice;
            }
            set
            {
                slTriggerPrice = value;
            }
        }

        public TriggerPrice? TpTriggerPrice
        {
            get
            {
                return tpTriggerPrice;
            }
            set
            {
                tpTriggerPrice = value;
            }
        }

        public Func<SortedDictionary<OrderConfirmationParameter, string>> ConfirmationParametersFactory
        {
            get
            {
                return confirmationParametersFactory;
            }
            // Only code in the same assembly can assign the factory, while any caller can read and
            // invoke it.
            internal set
            {
                confirmationParametersFactory = value;
            }
        }
    }
}
