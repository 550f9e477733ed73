/*
 * Turns a set of editable order fields into order requests, asks the user to confirm them, and
 * sends them through each account's data cache, reporting progress through the busy and status
 * events. PrepareRequest must run first: it resolves the account, may overwrite Price for type
 * 10031, and stores the confirmation that Confirm and GetValidationErrors read. Submit then calls
 * PrepareOrders, which expands the account or group names into ctw entries, checks them, shows the
 * dialogs and builds requests. Single requests go out one by one, while grouped or multi-entry
 * batches go out through SendGroups. Replies come back through OrderCallback, which parses the
 * order id and raises the status and busy events.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LorbeVik.Cache.Enums;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;
using ae;
using cq;
using dz;
using hr;
using hv;
using hw;
using LorbeVik.Cache.Market;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.txn;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.@decimal;
using com.TalnoNor.Trading.controls.element;
using bq;
using System.Collections;
using com.TalnoNor.Trading.trading.visual;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.message.classutils;
using LorbeVik.Cache.ProductSettings;
using AppContext = hv.AppContext;

namespace Trading.Orders
{
    /// <summary>
    /// Holds the fields of one order and is reused between submissions; the confirmation field,
    /// Price and TrailingStopPrice are changed by PrepareRequest and PrepareOrders, so their values
    /// depend on which of those calls ran last.
    /// </summary>
    public class OrderEntry
    {
        /// <summary>
        /// Raised with true once PrepareOrders starts building requests, and with false from
        /// OrderCallback or when Submit finds no requests.
        /// </summary>
        public event Action<bool> BusyChanged;
        public event Action<string> StatusChanged;
        /// <summary>
        /// Raised from CheckAccounts for the first account that has a non-null aokm, or for any
        /// account when the instrument is an index; its result decides whether PrepareOrders goes
        /// on, and no subscriber counts as allowed.
        /// </summary>
        public event Func<List<ctw>, ctw, InstrumentDescription, double, double, int, int, DateTime, double, ProductType, bool> SubmitAllowed;
        /// <summary>
        /// Used by Confirm in place of the built-in dialog when a single group is named; in
        /// BatchMode its answer is ignored.
        /// </summary>
        public event Func<List<ctw>, AccountGroup, string, bool> GroupConfirming;
        private readonly MultiDataCache dataCache;
        /// <summary>
        /// Set by PrepareRequest and reset to null at its start; while it is null, Confirm shows
        /// the wrong-order text instead of the order details.
        /// </summary>
        private OrderTypeConfirmation confirmation;
        /// <summary>
        /// for mam
        /// </summary>
        public string AccountName { get; set; } = string.Empty;
        public GAIB Instrument { get; set; }
        public int Side { get; set; } = 10000;
        /// <summary>
        /// -1 is the marker for "not set", which the DisclosedQuantity getter replaces with
        /// Quantity.
        /// </summary>
        private double disclosedQuantity = -1;
        public string ClientId { get; set; } = "-1";
        public int TimeInForce { get; set; } = 10011;
        public int OrderType { get; set; } = -1;
        public string Note { get; set; }
        public int? StrategyId { get; set; } = null;
        public double Quantity { get; set; }
        public double? CashQuantity { get; set; } = null;
        /// <summary>
        /// The first read while the field is still -1 stores the current Quantity, so later changes
        /// to Quantity are not followed. For example, with Quantity 5 a read gives 5, and after
        /// Quantity is set to 8 it still gives 5.
        /// </summary>
        public double DisclosedQuantity {
            get {
                if (disclosedQuantity == -1)
                    disclosedQuantity = Quantity;

                return disclosedQuantity; 
            } 
            set 
            {
                disclosedQuantity = value;
            } 
        } //if -1 quantity without change
        /// <summary>
        /// NaN marks an unset price, and the code tests it with double.IsNaN before any decimal
        /// conversion, because converting NaN to decimal throws OverflowException.
        /// </summary>
        public double Price { get; set; } = Double.NaN;
        public double StopPrice { get; set; } = Double.NaN;
        /// <summary>
        /// The setter keeps a value only while the FUNCTION_TRAILING_STOP_BY_PRICE rule is allowed;
        /// otherwise any assignment stores null.
        /// </summary>
        public double? TrailingStopPrice {
            get
            {
                return trailingStopPrice; 
            }
            set
            {
                if (Rules.isAllowedRule("FUNCTION_TRAILING_STOP_BY_PRICE", null))
                    trailingStopPrice = value;
                else
                    trailingStopPrice = null;
            }
        }
        public long OrderId { get; set; } = 0;
        public double Slippage { get; set; }
        public string UserReference { get; set; } = string.Empty;
        public string OrderTag { get; set; } = string.Empty;
        public DateTime ExpiryDate { get; set; } = DateTime.MinValue;
        public string Memo { get; set; }
        public OrderTemplate Conditions { get; set; } = null;
        public string GroupNames { get; set; } = null;
        public PlacedFrom Origin { get; set; }
        public bool IsSplit { get; set; } = false;
        public bool RequireConfirmation { get; set; } = true;
        public bool RequireVerification { get; set; } = false;
        public ConfirmationDialog ExecutionSettings { get; set; } = null;
        public ArrayList AdditionalData { get; set; }
        public at.OrderRequest Mode { get; set; }
        public ProductType ProductKind { get; set; }
        public bool BatchMode { get; set; } = false;
        public SpreadSettings ResultHandler { get; set; } = null;
        public short? Multiplier { get; set; } = null;
        private System.Nullable<double> trailingStopPrice = null;
        public bool? ExtraFlag { get; set; } = null;

        /// <summary>
        /// The cache is used for account, instrument and group lookups; without it no method except
        /// the static ones can work.
        /// </summary>
        public OrderEntry(MultiDataCache multiDataCache)
        {
            dataCache = multiDataCache;
        }
        /// <summary>
        /// Builds the detailed confirmation rows for one account. Type 10076 yields two rows, one
        /// per linked leg, and every other type yields one row.
        /// </summary>
        private SortedDictionary<OrderConfirmationParameter, string> BuildConfirmationParameters(GAIB instrument, Account account)
        {
            decimal spread, tick;
            // Utils.abhm supplies the spread and tick that abmg uses further down.
            Utils.abhm(instrument, account, OrderType, out spread, out tick);

            // Only type 10034 turns Price into an offset through Utils.abhk; the other types use
            // Price as it is.
            double nOffset = OrderType != 10034 ? Price : (double)Utils.abhk(instrument, account, Side, (decimal)Price, true, true);

            // A NaN stop price is turned into 0.0 in a local copy only, so the StopPrice property
            // keeps its value for later steps.
            double stopPrice = !double.IsNaN(StopPrice) ? StopPrice : 0.0;
            nOffset = !double.IsNaN(nOffset) ? nOffset : 0.0;
            // A NaN offset or stop price has already been replaced by 0.0 here, because the
            // decimal casts would throw on NaN.
            double volumecel = (double)Utils.abmg(null, OrderType, Side == 10000, tick, spread, (decimal)nOffset, (decimal)stopPrice);
            var submitPrices = new List<ConfirmationRow>();
            // The two legs fall back to types 10030 and 10073 when Conditions or their indexes are
            // missing, and the second leg uses Side unless Conditions.SecondIndex is set to
            // something other than -1.
            if (OrderType == 10076)
            {
                var m_lStopOrderType = Conditions?.FourthIndex ?? 10030;
                var m_lStopLimitOrderType = Conditions?.ThirdIndex ?? 10073;
                var m_dStopOrderPrice = Price;
                var m_dStopLimitOrderPrice = stopPrice;
                double? m_dStopOrderTrigger = null;
                double? m_dStopLimitOrderTrigger = null;
                var m_lOperation = Side;
                var m_StopLimitOperation = Conditions != null && Conditions.SecondIndex != -1 ? Conditions.SecondIndex : Side;

                m_dStopOrderTrigger = GetStopTriggerPrice(m_lStopOrderType, m_dStopOrderPrice, m_lOperation, instrument);
                m_dStopLimitOrderTrigger = GetStopTriggerPrice(m_lStopLimitOrderType, m_dStopLimitOrderPrice, m_StopLimitOperation, instrument);

                // The leg with the higher price is marked as main. For example, Price 105 and stop
                // 100 mark the first leg, and Price 95 and stop 100 mark the second; equal prices
                // favour the first.
                var isStopMain = m_dStopOrderPrice >= m_dStopLimitOrderPrice;
                submitPrices.Add(GetParamsForOrderConfirmation(m_lStopOrderType, isStopMain, m_dStopOrderPrice, m_dStopOrderTrigger, m_lOperation, instrument, account));
                submitPrices.Add(GetParamsForOrderConfirmation(m_lStopLimitOrderType, !isStopMain, m_dStopLimitOrderPrice, m_dStopLimitOrderTrigger, m_StopLimitOperation, instrument, account));
            }
            else
            {
                // Here the computed abmg value goes in as the row price and the zero-filled stop
                // price as its second price.
                submitPrices.Add(GetParamsForOrderConfirmation(OrderType, true, volumecel, stopPrice, Side, instrument, account));
            }

            return OrderConfirmationBuilder.BuildConfirmations(submitPrices);
        }

        /// <summary>
        /// Formats the account list, the price text, the quantity and the cash amounts for the
        /// confirmation, then passes them to Utils.abks along with a delegate that builds the
        /// detailed rows.
        /// </summary>
        private OrderTypeConfirmation CreateConfirmation(GAIB instrument, SessionSettings sessionSettings)
        {
            Account orderAccount = null;
            var accs = GetAccounts();
            string accounts = string.Empty;
            var account = true;
            // When every entry shares the same non-null aokm, the group's text stands for all of
            // them; otherwise each login is listed. For example, logins a and b give "a, b, ",
            // which TrimEnd cuts to "a, b".
            if (accs.Count > 0)
            {
                AccountGroup ag = accs[0].aokm;
                if (ag == null)
                {
                    account = false;
                }
                else
                {
                    foreach (ctw cs in accs)
                    {
                        if (cs.aokm != ag)
                        {
                            account = false;
                            break;
                        }
                    }
                }
                if (account)
                {
                    accounts = ag.ToString();
                }
                else
                {
                    for (int i = 0; i < accs.Count; i++)
                    {
                        accounts += accs[i].aokl.ToString() + ", ";
                    }
                    accounts = accounts?.TrimEnd(' ', ',');
                }
            }
            string m_dPrice = string.Empty;
            // The price text depends on the order type; branches that find no text leave the empty
            // string.
            if (OrderType == 10034)
            {
                m_dPrice = TrailingStopPrice == null ? Price.ToString() : instrument.formatPrice(TrailingStopPrice.Value, true);
            }
            else if (OrderType == 10070)
            {
                m_dPrice = instrument.formatPricePrecision(Price);
            }
            else if (OrderType == 10073)
            {
                m_dPrice = instrument.formatPrice(StopPrice, true);
            }
            else if (OrderType == 10031)
            {
                // For type 10031, "-" is shown when Price is NaN or when the fallback quote has no
                // value on the order's side.
                if (Double.IsNaN(Price))
                {
                    m_dPrice = "-";
                }
                else if (instrument.LastQuote == null)
                {
                    // The Invalid quote request is used only when LastQuote is null, to see
                    // whether any quote exists at all.
                    var instrQuote = instrument.GetLastQuote(QuoteValid.Invalid);
                    if (instrQuote != null)
                    {
                        if (Side == 10000 && Double.IsNaN(instrQuote.Ask))
                            m_dPrice = "-";
                        if (Side == 10001 && Double.IsNaN(instrQuote.Bid))
                            m_dPrice = "-";
                    }
                }
                else
                {
                    m_dPrice = instrument.formatPrice(Price, true);
                }
            }
            else if (OrderType == 10076)
            {
                m_dPrice = instrument.formatPricePrecision(Price);
                // When the stop leg is type 10033, a second price offset by Utils.abga is
                // appended, raised for Side 10000 and lowered otherwise, giving text of the form
                // "price/limit".
                if (Conditions != null && Conditions.FourthIndex == 10033)
                {
                    var k = Side == 10000 ? 1 : -1;
                    var m_limitPrice = (double)instrument.CalculatePrice(Price, (decimal)(Utils.abga * k), false);
                    m_dPrice = m_dPrice + "/" + instrument.formatPricePrecision(m_limitPrice);
                }
            }
            else
            {
                m_dPrice = instrument.formatPricePrecision(Price);
            }
            // The quantity is scaled by LotSize only for this text when the axxc setting is off;
            // for example, 2 with lot size 100 shows 200, and Quantity itself is unchanged.
            var quantity = Quantity;
            if (!sessionSettings.axxc)
                quantity *= instrument.LotSize;

            // The account is looked up by the same text that is shown, so for a group this is the
            // group's text, and the lookup may return null.
            orderAccount = AppContext.axjs.ugo.axnk.lQwB(accounts);
            string assetCurrencyAmount = null;
            string moneyCurrencyAmount = null;
            string cashQty = null;
            if (orderAccount != null)
            {
                // The cash amount is formatted with the balance that GetAssetBalanceCorrect
                // returns for this side, and only when CashQuantity is set.
                if (CashQuantity.HasValue)
                {
                    var accountBalance = orderAccount.GetAssetBalanceCorrect(Instrument, Side == 10000);
                    cashQty = accountBalance.formatPrice(CashQuantity.Value);
                }
                string text = Localizer.aaqt("general.Calculating");
                if (ExerciseChecker.wmv(orderAccount))
                {
                    assetCurrencyAmount = text;
                }
                if (ExerciseChecker.wmu(orderAccount))
                {
                    moneyCurrencyAmount = text;
                }
            }

            // The detailed rows are passed as a delegate, so BuildConfirmationParameters runs only
            // if the result invokes it; it uses the orderAccount captured here.
            return Utils.abks(
                OrderType,
                Side,
                quantity,
                TimeInForce,
                m_dPrice,
                instrument.formatPrice(StopPrice, true),
                accounts,
                instrument,
                ProductKind,
                Mode,
                Conditions,
                account,
                ResultHandler,
                TrailingStopPrice.HasValue,
                AdditionalData,
                Multiplier,
                assetCurrencyAmount,
                moneyCurrencyAmount,
                null,
                () => GetOrderConfirmationParameters(instrument, orderAccount),
                cashQty,
                ExtraFlag);
        }

        /// <summary>
        /// Returns an empty set when no account was resolved, so the detailed builder never runs
        /// without one.
        /// </summary>
        private SortedDictionary<OrderConfirmationParameter, string> GetOrderConfirmationParameters(GAIB instrument, Account account)
        {
            if (account == null)
            {
                return new SortedDictionary<OrderConfirmationParameter, string>();
            }
            return BuildConfirmationParameters(instrument, account);
        }

        /// <summary>
        /// Returns the validation text that aeet produces for the current fields; the flag is
        /// passed through to aeet to limit it to its advanced checks.
        /// </summary>
        private string GetValidationErrors(bool OnlyAdvancedModeArrors)
        {
            // When Mode is unset, at.OrderRequest.ayyp is used instead, and DisclosedQuantity is
            // read here through its getter, which may fill it from Quantity.
            var policy = new ConfirmationBuilder
            {
                aysm = Instrument,
                ayso = GetAccount(),
                aysp = Side,
                aysq = OrderType,
                aysr = true,
                ayss = Mode == null ? at.OrderRequest.ayyp : Mode,
                ayst = false,
                aysu = Quantity,
                aysv = Price,
                aysw = StopPrice,
                aysx = DisclosedQuantity,
                aysz = CashQuantity
            };
            // Without confirmation (PrepareRequest failed or was not called) there is no
            // validation text, and Confirm shows the wrong-order message instead.
            if (confirmation == null)
                return string.Empty;
            // ayiz comes from the stored confirmation, which is why the null check above has to
            // come first.
            var error = policy.aeet(OnlyAdvancedModeArrors, Conditions, null, confirmation.GetConfirmParameters().ayiz);
            return error;
        }

        /// <summary>
        /// Returns whether the order is approved and the validation text, which PrepareOrders
        /// passes into every request. Any path that shows no dialog keeps the result at true unless
        /// an earlier branch changed it.
        /// </summary>
        private (bool, string) Confirm(object oneClickTrading, List<ctw> accounts, Account acc1, GAIB instrument, object owner)
        {
            bool returnValue = true;
            var insurument = string.Empty;
            GAIB allInstrument = null;
            // The instrument is passed to the dialogs only for type 10031 with zero Slippage;
            // otherwise null goes in.
            if (OrderType == 10031 && Slippage == 0)
                allInstrument = instrument;

            AccountGroup groupName = null;
            // Only a single name is looked up as a group; two or more comma-separated names leave
            // groupName null and take the non-group path.
            if (!string.IsNullOrEmpty(GroupNames))
            {
                var arrGroups = GroupNames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (arrGroups.Length == 1)
                {
                    groupName = dataCache.axop.aohy(arrGroups[0]);
                }
            }

            var isNotMAMOrder = groupName == null;
            var m_strPrice = Utils.abif(instrument, OrderType);
            // This text is non-empty only when PrepareRequest did not produce a confirmation, and
            // it then replaces the order details in every dialog.
            string wrongOrderErr = confirmation == null ? Localizer.aaqt("general.trading.wrongOrder") : string.Empty;
            if (groupName != null)
            {
                if (instrument != null)
                {
                    insurument = GetValidationErrors(true);
                    groupName.bawf = instrument;
                    groupName.bawc = Quantity;
                    var okMessage = !string.IsNullOrEmpty(wrongOrderErr) ? wrongOrderErr : confirmation.GetConfirmationText() + "?";
                    // A GroupConfirming handler takes the place of the built-in group dialog. In
                    // BatchMode the handler is called, but isNotMAMOrder is switched on so the
                    // standard confirmation below decides instead.
                    if (GroupConfirming != null)
                    {
                        if (BatchMode)
                        {
                            isNotMAMOrder = true;
                            GroupConfirming.Invoke(accounts, groupName, okMessage);
                        }
                        else
                        {
                            returnValue = GroupConfirming.Invoke(accounts, groupName, okMessage);
                        }
                    }
                    else
                    {
                        // Utils.aypy is passed by reference and written back, so the user's choice
                        // in the dialog carries over to later confirmations.
                        var _fmParams = Utils.aypy;
                        returnValue = Dialogs.zaj(okMessage, BindingRules.aanq(), DialogButtons.YesNo, ref _fmParams, allInstrument, acc1, owner, insurument, true, m_strPrice) == DialogResult.Yes;
                        Utils.aypy = _fmParams;
                    }

                }
                else
                {
                    // A group order with no instrument is refused.
                    returnValue = false;
                }
            }

            if (isNotMAMOrder)
            {
                insurument = GetValidationErrors(false);
                // The commission text is built only when the account named by AccountName is found
                // and returns non-empty info for the instrument.
                var commissionInfo = AppContext.axjs.ugo.axnk.lQwB(AccountName)?.GetShortCommissionInfo(Instrument) ?? string.Empty;
                var fullComInfo = string.Empty;
                if (!Localizer.aaqy("screen.Confrimation.CommissionInfo"))
                {
                    if (!string.IsNullOrEmpty(commissionInfo))
                        fullComInfo = Localizer.aaqt("screen.Confrimation.CommissionInfo") + Environment.NewLine + commissionInfo;
                }

                // With oneClickTrading null, or for a saved order that has validation text, the
                // shared Utils.aypy flag and RequireConfirmation decide whether a dialog appears.
                if (oneClickTrading == null || (Origin == PlacedFrom.SAVED_ORDERS && !String.IsNullOrEmpty(insurument)))
                {
                    // When Utils.aypy is false and there is no validation text, no dialog is shown
                    // and the earlier result stands.
                    if (Utils.aypy || !String.IsNullOrEmpty(insurument))
                    {
                        if (RequireConfirmation || !String.IsNullOrEmpty(insurument))
                        {
                            var _fmParams = Utils.aypy;
                            if (!String.IsNullOrEmpty(wrongOrderErr))
                                returnValue = Dialogs.zaj(wrongOrderErr, BindingRules.aanq(), DialogButtons.YesNo, ref _fmParams, allInstrument, acc1, owner, insurument, Utils.aypy, m_strPrice) == DialogResult.Yes;
                            else
                                returnValue = Dialogs.zal(confirmation.GetConfirmParameters(), Localizer.aaqt("screen.confirmation.PlaceOrder.Message"), Localizer.aaqt("screen.confirmation.PlaceOrder"), DialogButtons.YesNo, ref _fmParams, owner, insurument, Utils.aypy, m_strPrice, AdvancedMessageBoxIcon.Question, fullComInfo) == DialogResult.Yes;
                            Utils.aypy = _fmParams;
                        }
                        else
                        {
                            returnValue = true;
                        }
                    }
                }
                else
                {
                    // Any non-null oneClickTrading must be a boxed bool, since the cast below
                    // throws otherwise; false still shows a dialog whose don't-show flag is local
                    // and is thrown away, and true approves without asking.
                    bool _dontShowAgain = false;
                    if (!(bool)oneClickTrading)
                    {
                        if (!string.IsNullOrEmpty(wrongOrderErr))
                            returnValue = Dialogs.zaj(wrongOrderErr, BindingRules.aanq(), DialogButtons.YesNo, ref _dontShowAgain, allInstrument, acc1, owner, insurument, true, "") == DialogResult.Yes;
                        else
                            returnValue = Dialogs.zal(confirmation.GetConfirmParameters(), Localizer.aaqt("screen.confirmation.PlaceOrder.Message"), Localizer.aaqt("screen.confirmation.PlaceOrder"), DialogButtons.YesNo, ref _dontShowAgain, owner, insurument, true, "", AdvancedMessageBoxIcon.Question, fullComInfo) == DialogResult.Yes;
                    }
                    else
                    {
                        returnValue = true;
                    }
                }
            }

            // Verification runs only after approval and can still turn the result into a refusal.
            if (RequireVerification && returnValue)
            {
                returnValue = bnr.zdb(AppContext.axjs.ugo.axnk.lQwB(AccountName), owner);
            }

            return (returnValue, insurument);
        }

        /// <summary>
        /// Handles the reply to a sent request: it takes the order id from the reply text, reports
        /// success or the error that Utils.abkw finds, and always clears the busy state unless
        /// something throws.
        /// </summary>
        private void OrderCallback(ResultArgs parameter)
        {
            try
            {
                String orderID = "";
                try
                {
                    if (parameter != null && !String.IsNullOrEmpty(parameter.ahqq))
                    {
                        // IndexOf returns -1 when the opening tag is missing, and the tag length
                        // is added only when it was found, so this check protects both indexes;
                        // a Substring failure is absorbed by the empty catch below and leaves the
                        // id blank.
                        int orderIdStartPoint = parameter.ahqq.IndexOf("<order-id>");
                        // For example, "<order-id>123</order-id>" gives a start of 0 + 10 = 10 and
                        // an end of 13, so Substring(10, 3) yields "123" and the label becomes "
                        // #123".
                        int orderIdEndPoint = parameter.ahqq.IndexOf("</order-id>");
                        if (orderIdStartPoint > -1)
                            orderIdStartPoint += "<order-id>".Length;
                        if (orderIdStartPoint > -1 && orderIdEndPoint > -1)
                        {
                            orderID = parameter.ahqq.Substring(orderIdStartPoint, orderIdEndPoint - orderIdStartPoint);
                            orderID = " #" + orderID;
                        }
                    }
                }
                catch { }

                // A null result from Utils.abkw is taken as success.
                string callbackerror = Utils.abkw(parameter?.ahqq);
                if (callbackerror == null)
                {
                    string orderType = string.Empty;

                    // The reply's aywg value picks the label: 10031 and 10070 give the position
                    // text, and any other value gives the order text. When aywg is missing the
                    // label is empty, so the message starts with the order id.
                    if (parameter != null && parameter.ahqr != null)
                        if (parameter.ahqr.aywg.HasValue)
                            switch (parameter.ahqr.aywg.Value)
                            {
                                case 10031:
                                case 10070:
                                    orderType = Localizer.aaqt("general.trading.position");
                                    break;
                                default:
                                    orderType = Localizer.aaqt("general.trading.order");
                                    break;
                            }
                    StatusChanged?.Invoke(orderType + orderID + " " + Localizer.aaqt("general.trading.openedSuccessfully"));
                }
                else
                {
                    StatusChanged?.Invoke(Localizer.aaqt("Error") + ": " + callbackerror);
                }
                BusyChanged?.Invoke(false);
            }
            catch (Exception e)
            {
                // Failures are only logged, so in that case the busy state is not cleared.
                Utils.abmf("OrderEntryBase::OrderCallBack() Reason: {0}", e.Message);
            }
        }

        /// <summary>
        /// Turns AccountName or GroupNames into ctw entries. GroupNames wins when it is set, and
        /// bracketed names that match a MAM group expand to that group's members.
        /// </summary>
        private List<ctw> GetAccounts()
        {
            var rval = new List<ctw>();
            if (string.IsNullOrEmpty(GroupNames))
            {
                //Single account provided by MAM
                if (string.IsNullOrEmpty(AccountName))
                {
                    //do not know for which user order we are beeing called
                    if (dataCache.axnk.lQwB(Utils.aaye) != null)
                    {
                        // With no AccountName, the login in Utils.aaye is used if the cache knows
                        // it, then the first account that oAwB returns, and finally an empty
                        // login, so this branch always yields exactly one entry.
                        rval.Add(new ctw(Utils.aaye, null, Side));
                    }
                    else
                    {
                        //just get first from ready
                        var accounts = dataCache.axnk.oAwB(true, true, false);
                        if (accounts.Count > 0)
                            rval.Add(new ctw(accounts[0].AccountLogin, null, Side));
                        else
                            rval.Add(new ctw("", null, Side));
                    }

                }
                else if (GetMamGroups().Contains(AccountName))
                {
                    // A group with no eligible members adds nothing here, which can leave the list
                    // empty.
                    var groupAccounts = GetGroupAccounts(AccountName);
                    rval.AddRange(groupAccounts.ToArray());
                }
                else
                    rval.Add(new ctw(AccountName, null, Side));
            }
            else
            {
                // Empty parts are dropped, so "A,,[G]" gives "A" as a plain account and "[G]" as a
                // group when MAM is enabled and G exists.
                var accountArr = GroupNames.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                List<string> mamGroups = GetMamGroups();
                for (int i = 0; i < accountArr.Length; i++)
                {
                    if (mamGroups.Contains(accountArr[i]))
                    {
                        List<ctw> groupAccounts = GetGroupAccounts(accountArr[i]);
                        rval.AddRange(groupAccounts.ToArray());
                    }
                    else
                        rval.Add(new ctw(accountArr[i], null, Side));
                }

            }

            return rval;
        }

        /// <summary>
        /// Returns each group name wrapped in brackets, for example X as "[X]", and an empty list
        /// when the FUNCTION_MAM check fails.
        /// </summary>
        private List<string> GetMamGroups()
        {
            var rval = new List<string>();
            if (dataCache.vnw("FUNCTION_MAM", (Account)null))
            {
                var groups = dataCache.axop.aohv();
                for (int i = 0; i < groups.Length; i++)
                {
                    rval.Add("[" + groups[i] + "]");
                }
            }
            return rval;
        }

        /// <summary>
        /// Collects the members of the named group that have a non-null bawj, aolc set and aolk
        /// clear. Each member becomes a ctw entry with a side of -1 and keeps its member record in
        /// aokn.
        /// </summary>
        private List<ctw> GetGroupAccounts(string groupName)
        {
            var ach = new List<ctw>();
            try
            {
                var userGroup = dataCache.axop.aohy(groupName);
                if (userGroup != null)
                {
                    for (int i = 0; i < userGroup.bavz.Count; i++)
                    {
                        if (userGroup.bavz[i].bawj != null && userGroup.bavz[i].aolc && !userGroup.bavz[i].aolk)
                        {
                            var ac = new ctw(userGroup.bavz[i].bawj.AccountLogin, userGroup, -1);
                            ac.aokn = userGroup.bavz[i];
                            ach.Add(ac);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Errors are logged and the members gathered so far are returned.
                Utils.abmf(e);
            }
            return ach;
        }

        /// <summary>
        /// Runs the checks before confirmation. It returns false on a refused index or
        /// SubmitAllowed result and on any exception; otherwise it passes the amounts to each entry
        /// through aokv.
        /// </summary>
        private bool CheckAccounts(List<ctw> accs, double amount, double disclosedQty, double? cashQty = null)
        {
            try
            {
                // The route step below runs only when the instrument is not an index.
                var isIndex = dataCache.axnr.MwsB(Instrument?.InstrumentDescription);
                if (!isIndex)
                {
                    for (int i = 0; i < accs.Count; i++)
                    {
                        var curAcc = dataCache.axnk.lQwB(accs[i].aokl);
                        // The first login that the cache does not know stops route assignment for
                        // that entry and for all entries after it.
                        if (curAcc == null)
                            break;

                        // When there is no instrument and the entry has no route (-1), aokt is
                        // set, and PrepareOrders skips every entry marked that way.
                        if (Instrument != null)
                            accs[i].aoku = Instrument.RouteId;
                        else if (accs[i].aoku == -1)
                            accs[i].aokt = true;
                    }
                }
                for (int i = 0; i < accs.Count; i++)
                {
                    // The first entry that has a group, or any entry for an index, ends the loop
                    // with the SubmitAllowed result, so the entries after it do not reach aokv
                    // here.
                    if (accs[i].aokm != null || isIndex)
                    {
                        if (isIndex)
                        {
                            // An index whose bbgm list is empty is refused with a warning.
                            if (dataCache.axnr.MAsB(Instrument?.InstrumentDescription).bbgm.Count == 0)
                            {
                                Dialogs.zaj("Index doesn't contains any symbol!", "Trading not allowed for this index", DialogButtons.OK, bnm.Warning, true, (object)null, (string)null, true);
                                return false;
                            }
                        }
                        return SubmitAllowed?.Invoke(accs, accs[i], Instrument?.InstrumentDescription, Quantity, Instrument?.LotSize ?? 0, OrderType, TimeInForce, ExpiryDate, DisclosedQuantity, ProductKind) ?? true;
                    }

                    accs[i].aokv(Instrument?.InstrumentDescription, amount, disclosedQty, 1, cashQty);

                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends prepared requests as batches: the first request in each batch carries the whole
        /// batch in afec. Without MAM the whole list is one batch of kind Single; with MAM there is
        /// one MAM batch per instrument (ayvr).
        /// </summary>
        private void SendGroups(List<ctw> accounts, List<CreateRequest> groupHashTableParams, bool isMAM)
        {
            if (!isMAM)
            {
                var bww = groupHashTableParams[0];
                bww.afec = groupHashTableParams;
                bww.aywt = bwn.Single;
                SendGroup(bww, accounts);
            }
            else
            {
                // For example, requests for instruments X, X and Y form two batches: the first X
                // request carries both X requests, and Y carries itself.
                var bwwByInstrument = new Dictionary<InstrumentDescription, List<CreateRequest>>();
                foreach (var bwwItem in groupHashTableParams)
                {
                    var oInstr = bwwItem.ayvr;
                    if (!bwwByInstrument.ContainsKey(oInstr))
                    {
                        bwwByInstrument.Add(oInstr, new List<CreateRequest>());
                    }
                    bwwByInstrument[oInstr].Add(bwwItem);
                }

                foreach (var item in bwwByInstrument)
                {
                    var bww = item.Value[0];
                    bww.afec = item.Value;
                    bww.aywt = bwn.MAM;
                    SendGroup(bww, accounts);
                }
            }
        }

        /// <summary>
        /// Copies the current fields into an OrderTicket, with the expiry set only for
        /// time-in-force 11003 or 11005.
        /// </summary>
        public OrderTicket ToOrderParameters()
        {
            OrderTicket obp = new OrderTicket() { Quantity = Side, Price = Quantity, Instrument = Instrument?.InstrumentDescription, LimitPrice = (double)(decimal)Utils.abol(Price, 0d), TriggerPrice = (double)(decimal)Utils.abol(StopPrice, 0d), LinkedId = TimeInForce, DisplayQuantity = OrderType, Account = GetAccount(), OrderNumber = OrderId, Comment = ClientId, StopPrice = DisclosedQuantity, Route = Mode, ProductType = ProductKind, Priority = Multiplier, Slippage = CashQuantity, Reference = OrderTag, IsAutomated = ExtraFlag };
            if (TimeInForce == 11003 || TimeInForce == 11005)
                obp.ExpiryTime = ExpiryDate;

            return obp;
        }

        /// <summary>
        /// Returns the cache account for the first entry from GetAccounts, or null when there is
        /// none or the login is unknown; it runs GetAccounts again on each call.
        /// </summary>
        public Account GetAccount()
        {
            var accountLogins = GetAccounts();
            Account account = null;
            if (accountLogins.Count > 0)
            {
                account = dataCache.axnk.lQwB(accountLogins[0].aokl);
            }
            return account;
        }

        /// <summary>
        /// Runs the full sequence of PrepareOrders followed by sending, with a fresh parameters
        /// object.
        /// </summary>
        public bool Submit(object oneClickTrading = null, bool isAsyncSubmit = true, object owner = null)
        {
            var parameters = new SubmitParameters();
            var submitOrderParameters = this.PrepareOrders(parameters, oneClickTrading, owner);
            return this.Submit(submitOrderParameters, isAsyncSubmit);
        }

        /// <summary>
        /// Dispatches what PrepareOrders built, and returns false only when no requests were built,
        /// which is also how its early exits show up here.
        /// </summary>
        public bool Submit(SubmitParameters submitOrderParameters, bool isAsyncSubmit = true)
        {
            if (submitOrderParameters.Orders.Count == 0)
            {
                BusyChanged?.Invoke(false);
                StatusChanged?.Invoke(Localizer.aaqt("general.trading.illegalOrderParameters"));
                return false;
            }

            // A single ungrouped account sends each request on its own through anpf, on a pool
            // thread when isAsyncSubmit is set.
            if (!submitOrderParameters.IsGrouped && !submitOrderParameters.HasMultipleAccounts)
            {
                foreach (var bww in submitOrderParameters.Orders)
                {
                    if (isAsyncSubmit)
                    {
                        Task.Run(() =>
                        {
                            return bww.aezm.DataCache?.axml.anpf(bww);
                        });
                    }
                    else
                    {
                        bww.aezm.DataCache?.axml.anpf(bww);
                    }
                }
            }
            else if (submitOrderParameters.Accounts.Count > 0)
            {
                // Grouped or multi-entry batches always go out on a pool thread, so this method
                // returns before they are sent.
                Task.Run(() =>
                {
                    SendGroups(submitOrderParameters.Accounts, submitOrderParameters.Orders, submitOrderParameters.IsGrouped);
                });
            }

            return true;
        }

        /// <summary>
        /// Builds one request for each entry in each account's aokp. It fills the given parameters
        /// object and returns it even when it stops early, in which case Orders stays empty and
        /// Submit reports illegal parameters.
        /// </summary>
        public SubmitParameters PrepareOrders(SubmitParameters submitOrderParameters, object oneClickTrading = null, object owner = null)
        {
            if (submitOrderParameters == null)
                return null;

            // The first connection check happens before any confirmation, and a second one follows
            // after the user has approved.
            if (AppContext.axjs.axjy.azit)
            {
                Dialogs.zaj(Localizer.aaqt("panel.watchlist.cell.disconnected"), (string)null);
                return submitOrderParameters;
            }
            StatusChanged?.Invoke(Localizer.aaqt("general.confirmation") + "...");
            List<ctw> vector = GetAccounts();
            submitOrderParameters.Accounts.AddRange(vector);
            // The private field is passed here, not DisclosedQuantity, so -1 arrives unchanged
            // when the value was never set.
            if (!CheckAccounts(vector, Quantity, disclosedQuantity, CashQuantity))
            {
                StatusChanged?.Invoke(Localizer.aaqt("general.trading.canceledByUser"));
                return submitOrderParameters;
            }

            Account acc1 = GetAccount();
            if (acc1 == null)
                return submitOrderParameters;

            var allInstrument = Instrument;
            if (allInstrument == null)
                return submitOrderParameters;

            // The time-in-force must suit the order type. Type 10070 is checked through
            // ExecutionOptions instead, and a chart-placed type 10076 passes if either of its leg
            // types 10073 or 10030 allows it.
            bool _isVisualTrd;
            if (OrderType == 10070)
            {
                if (!ExecutionOptions.ValidateProperties(AdditionalData))
                    return submitOrderParameters;
            }
            else if (OrderType == 10076 && Origin == PlacedFrom.CHART_VISUAL)
            {
                _isVisualTrd = ExerciseChecker.wmy(TimeInForce, allInstrument, 10073) || ExerciseChecker.wmy(TimeInForce, allInstrument, 10030);
                if (!_isVisualTrd)
                {
                    Dialogs.zaj(Localizer.aaqt("panels.visualTrading.TIFnotSupport"), (string)null);
                    return submitOrderParameters;
                }
            }
            else
            {
                _isVisualTrd = ExerciseChecker.wmy(TimeInForce, allInstrument, OrderType);
                if (!_isVisualTrd)
                {
                    Dialogs.zaj(Localizer.aaqt("panels.visualTrading.TIFnotSupport"), (string)null);
                    return submitOrderParameters;
                }
            }

            string insurument;
            bool result;

            // Type 10034 gets a default trailing price from Utils.abhi when none is set, and every
            // other type clears it; the property setter can still store null.
            if (OrderType == 10034)
            {
                if (TrailingStopPrice == null)
                    TrailingStopPrice = (double?)Utils.abhi(allInstrument, acc1, Side, (decimal)Price, true);
            }
            else
                TrailingStopPrice = null;

            (result, insurument) = Confirm(oneClickTrading, vector, acc1, allInstrument, owner);
            if (!result)
            {
                StatusChanged?.Invoke(Localizer.aaqt("general.trading.canceledByUser"));
                return submitOrderParameters;
            }

            if (AppContext.axjs.axjy.ahon.Count > 0 && AppContext.axjs.axjy.ahon[0].azhh != SessionState.ONLINE)
            {
                Dialogs.zaj(Localizer.aaqt("panel.watchlist.cell.disconnected"), (string)null);
                return submitOrderParameters;
            }

            StatusChanged?.Invoke(Localizer.aaqt("general.trading.preparingRequest"));
            BusyChanged?.Invoke(true);
            // The batch counts as grouped when the first entry has a group.
            submitOrderParameters.IsGrouped = vector.Count > 0 && vector[0].aokm != null;
            int pOrderCIDToStart = -1;
            if (submitOrderParameters.IsGrouped)
            {
                // One random client-id start is shared by every request in this batch.
                pOrderCIDToStart = new Random().Next();
            }
            for (int ntac = 0; ntac < vector.Count; ntac++)
            {
                // Entries marked by CheckAccounts (aokt) get no request.
                if (vector[ntac].aokt)
                    continue;

                var curAcc = dataCache.axnk.lQwB(vector[ntac].aokl);
                if (curAcc == null)
                {
                    Dialogs.zaj(Localizer.aaqt("general.trading.unknownAccount"), Localizer.aaqt("general.trading.tradeOperationError"), DialogButtons.OK, bnm.Warning, true, (object)null, (string)null, true);
                    continue;
                }

                foreach (var instrGUIType in vector[ntac].aokp)
                {
                    // The route is the entry's own aoku when set; otherwise, when the instrument
                    // has a route, the key's route is used; otherwise the instrument's -1 stays.
                    int route = allInstrument.RouteId;
                    if (vector[ntac].aoku != -1)
                    {
                        route = vector[ntac].aoku;
                    }
                    else if (allInstrument.RouteId != -1)
                    {
                        route = instrGUIType.Key.RouteId;
                    }
                    // An entry with more than one aokp item turns on multi-account sending, which
                    // in turn drops the per-request callback below.
                    submitOrderParameters.HasMultipleAccounts |= vector[ntac].aokp.Count > 1;

                    // The side stays Side unless aokr holds a positive value for this instrument.
                    var allocId = Side;
                    var allocIdForThisInstr = instrGUIType.Key;
                    double dQty = 0;
                    double? autoAmount = null;
                    double disclosedQty = 0;
                    if (vector[ntac].aokp.ContainsKey(allocIdForThisInstr))
                    {
                        autoAmount = vector[ntac].aokp[allocIdForThisInstr].aomk;
                        dQty = Math.Abs(vector[ntac].aokp[allocIdForThisInstr].aomj);
                        disclosedQty = Math.Abs(vector[ntac].aokp[allocIdForThisInstr].aoml);
                        if (vector[ntac].aokr.ContainsKey(allocIdForThisInstr))
                            if (vector[ntac].aokr[allocIdForThisInstr] > 0)
                                allocId = vector[ntac].aokr[allocIdForThisInstr];
                    }

                    // The expiry date is used only for time-in-force 11003 or 11005, and a
                    // per-instrument aokq entry replaces both the time-in-force and the date.
                    var lTmplt_Tif = TimeInForce;
                    var aOrdDate = DateTime.MinValue;
                    switch (lTmplt_Tif)
                    {
                        case 11003:
                        case 11005:
                            aOrdDate = ExpiryDate;
                            break;
                    }

                    if (vector[ntac].aokq.ContainsKey(allocIdForThisInstr))
                    {
                        lTmplt_Tif = vector[ntac].aokq[allocIdForThisInstr].aokj;
                        aOrdDate = vector[ntac].aokq[allocIdForThisInstr].aokk;
                    }

                    // An entry with neither an automatic amount nor a non-zero quantity is
                    // reported and skipped.
                    if ((autoAmount == null) && (dQty == 0))
                    {
                        Dialogs.zaj(Localizer.aaqt("general.trading.account") + " " + curAcc.ToString() + "\n" + Localizer.aaqt("general.trading.illegalAmount"), Localizer.aaqt("general.trading.tradeOperationError"), DialogButtons.OK, bnm.Warning, true, (object)null, (string)null, true);
                        continue;
                    }

                    var instr = dataCache.axnp.GetByDescription(allocIdForThisInstr);
                    // This writes the spread price back into the Price property, so later entries
                    // and later calls see the last instrument's price.
                    if (OrderType == 10031 && Slippage == 0)
                    {
                        Price = GetSpreadPrice(instr, allocId, curAcc, QuoteValid.ValidForMarket);
                    }
                    ProductType product = ProductKind;
                    if (vector[ntac].aoks.ContainsKey(allocIdForThisInstr))
                        product = vector[ntac].aoks[allocIdForThisInstr];
                    // Only single, ungrouped requests get OrderCallback here; grouped batches get
                    // it through SendGroup.
                    ResultCallback callback = submitOrderParameters.IsGrouped || submitOrderParameters.HasMultipleAccounts ? null : new ResultCallback(OrderCallback);
                    // An empty ClientId is sent as "-1", and every request in the batch shares the
                    // same random client-id start when the batch is grouped.
                    var params1 = curAcc.DataCache?.axml.anpw(instr, allocId, dQty, Price, StopPrice, lTmplt_Tif, OrderType, curAcc, route, OrderId, UserReference, string.Empty, (string.IsNullOrEmpty(ClientId) ? "-1" : ClientId), pOrderCIDToStart, ExecutionSettings, aOrdDate, false, IsSplit, Origin, Conditions, disclosedQty, callback, ResultHandler, AdditionalData, Mode, product, Note, StrategyId, Memo, TrailingStopPrice, null, insurument, null, Multiplier, null, autoAmount, OrderTag, ExtraFlag);
                    submitOrderParameters.Orders.Add(params1);
                    if (vector.Count == 1)
                    {
                        StatusChanged?.Invoke(Localizer.aaqt("general.trading.processingRequset"));
                    }
                }
            }
            return submitOrderParameters;
        }

        /// <summary>
        /// Builds and sends one batch from a list of ready order data, without confirmation and
        /// without the PrepareOrders checks, and returns true once the send is queued.
        /// </summary>
        public bool SendOrderDataList(object owner, GAIB instrument, List<gy.byt> orderDataInfoList)
        {
            if (AppContext.axjs.axjy.azit)
            {
                Dialogs.zaj(Localizer.aaqt("panel.watchlist.cell.disconnected"), (string)null);
                return false;
            }
            if (AppContext.axjs.axjy.ahon.Count > 0 && AppContext.axjs.axjy.ahon[0].azhh != SessionState.ONLINE)
            {
                Dialogs.zaj(Localizer.aaqt("panel.watchlist.cell.disconnected"), (string)null);
                return false;
            }

            var orderParametersTableList = new List<CreateRequest>();
            // A single random client-id start is shared by all requests in this list.
            var pOrderCIDToStart = new Random().Next();
            for (int i = 0; i < orderDataInfoList.Count; ++i)
            {
                var confirmParam = orderDataInfoList[i];
                var orderData = confirmParam.azam;
                Account account = confirmParam.azaj;
                int lTmplt_Operation = (int)orderData.bagp;
                int route = instrument.RouteId;
                int lTop_DisclosedTmplt = orderData.bagq;
                double dPrice = orderData.bago;
                double triggerPrice = orderData.bago;
                int m_iQty = orderData.bags;
                var m_dateExpire = Utils.abna((int)orderData.bagp, Utils.abft, Utils.abfu, Utils.abfv, instrument);
                ProductType m_ProductType = confirmParam.azal;
                bool isMAMOrder = false;
                // The spread price for each entry's side comes from the market-valid quote.
                double price1 = GetSpreadPrice(instrument, lTop_DisclosedTmplt, account, QuoteValid.ValidForMarket);
                var orderParams = account.DataCache?.axml.anpw(instrument, lTop_DisclosedTmplt, dPrice, price1, Double.NaN, m_iQty, lTmplt_Operation, account, route, OrderId, UserReference, string.Empty, (string.IsNullOrEmpty(ClientId) ? "-1" : ClientId), pOrderCIDToStart, ExecutionSettings, m_dateExpire, false, isMAMOrder, Origin, Conditions, triggerPrice, null, null, AdditionalData, null, m_ProductType, null, null, null, null, null, null, null, null, null, null, null, null);
                orderParametersTableList.Add(orderParams);
            }
            var acc = new List<ctw>();
            // The batch is sent through the first entry's account login; FirstOrDefault yields a
            // null login when the list is empty.
            acc.Add(new ctw(orderDataInfoList.FirstOrDefault()?.azaj?.AccountLogin, null, -1));
            // Sending runs on a pool thread, so the true result means only that the send was
            // queued.
            Task.Run(() =>
            {
                SendGroups(acc, orderParametersTableList, false);
            });
            return true;
        }

        /// <summary>
        /// Must run before submitting, because it stores the confirmation that Confirm needs. It
        /// returns false without one when there is no instrument or account, or when a type 10031
        /// price is required but missing.
        /// </summary>
        public bool PrepareRequest(SessionSettings sessionSettings, bool priceRequired = true)
        {
            confirmation = null;
            var instrument = Instrument;
            if (instrument == null)
                return false;

            var account = GetAccount();
            if (account == null)
                return false;

            // For type 10031 Price is always replaced by the current spread price, which is NaN
            // when no valid quote exists.
            if (OrderType == 10031)
                Price = GetSpreadPrice(instrument, Side, account, QuoteValid.ValidForMarket);

            // A NaN price fails only when it is required, Slippage is zero and the instrument is
            // not an index.
            if (priceRequired && OrderType == 10031 && Slippage == 0 && !dataCache.axnr.MwsB(instrument.InstrumentDescription) && double.IsNaN(Price))
                return false;

            confirmation = CreateConfirmation(instrument, sessionSettings);
            return true;
        }

        /// <summary>
        /// Copies a basket order into the fields, working out Price and StopPrice by order type.
        /// </summary>
        public void LoadFromBasket(BasketOrder basketOrder)
        {
            GroupNames = basketOrder.AccountName;
            Instrument = basketOrder.Instrument;
            Side = basketOrder.Side;
            Quantity = (double)basketOrder.Quantity;
            CashQuantity = basketOrder.CashQty;
            // Setting DisclosedQuantity here goes through the property, so a basket value of -1
            // still means "use Quantity".
            this.DisclosedQuantity = basketOrder.DisclosedQty;
            if (basketOrder.Note != null)
                UserReference = basketOrder.Note;
            OrderTag = basketOrder.CareComment;
            OrderType = basketOrder.OrderType;
            // Slippage is reset only for instruments that are not options; options keep the
            // current value.
            if (basketOrder.Instrument.InstrType != InstrumentTypeEnum.OPTIONS)
                Slippage = 0;
            switch (basketOrder.TimeInForce)
            {
                case 11003:
                case 11005:
                    ExpiryDate = basketOrder.ExpiryDate;
                    break;
            }

            if (OrderType == 10033 ||
                OrderType == 10073 ||
                OrderType == 10076 ||
                OrderType == 10060)
            {
                Price = basketOrder.Price;
                StopPrice = basketOrder.StopPrice;
            }
            else if (OrderType == 10034)
            {
                // Type 10034 converts the basket price with Utils.abhk before storing it.
                Price = (double)Utils.abhk(basketOrder.Instrument, basketOrder.Account, basketOrder.Side, (decimal)basketOrder.Price, false, false);
                StopPrice = basketOrder.StopPrice;
            }
            else
            {
                // For the remaining types, an order-type object from jwUB computes both prices,
                // with NaN inputs sent as 0 and a missing trigger stored as 0. Without such an
                // object the basket price is kept and the stop price is cleared to NaN.
                OrderTypeBase strategyType = AppContext.axjs.ugo.vik.jwUB(OrderType);
                if (strategyType != null)
                {
                    AdvancedParams items = new AdvancedParams();
                    items.Account = AppContext.axjs.ugo.axnk.lQwB(basketOrder.AccountName);
                    items.Instrument = basketOrder.Instrument;
                    items.PositionType = basketOrder.Side;
                    items.Price = !double.IsNaN(basketOrder.Price) ? (decimal)basketOrder.Price : 0;
                    items.StopPrice = !double.IsNaN(basketOrder.StopPrice) ? (decimal)basketOrder.StopPrice : 0;
                    strategyType.VAUB(items, out decimal price, out decimal? triggerPrice);
                    Price = (double)price;
                    StopPrice = (double)(triggerPrice ?? 0m);
                }
                else
                {
                    Price = basketOrder.Price;
                    StopPrice = Double.NaN;
                }
            }
            Conditions = basketOrder.OrderTemplateProperty;
            TimeInForce = basketOrder.TimeInForce;
            switch (basketOrder.TimeInForce)
            {
                case 11003:
                case 11005:
                    ExpiryDate = basketOrder.ExpiryDate;
                    break;
            }
            Mode = basketOrder.apaq;
            ProductKind = basketOrder.productKind;
            // For type 10070 the basket price is also written into the "Price" entry of the
            // advanced parameters, when that entry exists.
            if (OrderType == 10070)
            {
                var param = OrderProperty.aahe(basketOrder.advancedParameters, "Price");
                if (param != null)
                {
                    param.ayng = basketOrder.Price;
                }

            }
            Multiplier = basketOrder.Leverage;
            AdditionalData = basketOrder.advancedParameters;
            ExtraFlag = basketOrder.AllowOthTrading;
        }

        /// <summary>
        /// Builds a single request from the current fields for the first resolved account, with no
        /// confirmation and no account expansion.
        /// </summary>
        public CreateRequest CreateOrderRecord()
        {
            var chosenAccount = GetAccount();
            return chosenAccount.DataCache?.axml.anpw(Instrument, Side, Quantity, Price, StopPrice, TimeInForce, OrderType, chosenAccount, Instrument.RouteId, OrderId, UserReference, string.Empty, (string.IsNullOrEmpty(ClientId) ? "-1" : ClientId), -1, ExecutionSettings, ExpiryDate, false, false, Origin, Conditions, DisclosedQuantity, null, ResultHandler, AdditionalData, Mode, ProductKind, Note, StrategyId, Memo, null, null, null, null, Multiplier, null, CashQuantity, OrderTag, ExtraFlag);
        }

        /// <summary>
        /// Returns the side's price from the last quote: the bid spread for 10001 and the ask
        /// spread for any other value. When no quote exists it returns NaN.
        /// </summary>
        public static double GetSpreadPrice(GAIB ins, int m_lBuySell, Account acc, QuoteValid quoteValid = QuoteValid.Valid)
        {
            Quote1Message quotes = ins?.GetLastQuote(quoteValid);

            if (quotes == null)
                return Double.NaN;

            double pegPrice = m_lBuySell == 10001
                ? quotes.BidSpread(acc, ins, true)
                : quotes.AskSpread(acc, ins, true);

            // NaN is returned before the decimal cast, because converting NaN to decimal throws
            // OverflowException.
            if (Double.IsNaN(pegPrice))
                return pegPrice;

            // The round trip through decimal passes the value through decimal conversion, which
            // keeps fewer significant digits than a double can hold.
            return (double)(decimal)pegPrice;
        }

        /// <summary>
        /// Decides whether a time-in-force suits an order type. Type 10070 allows every value
        /// except the five listed, type 0 allows none, and the rest are decided by
        /// ExerciseChecker.wmy.
        /// </summary>
        public static bool IsTifAllowed(GAIB instrument, int lTif, int m_lOrdType)
        {
            if (m_lOrdType == 10070)
            {
                return lTif != 11004 && lTif != -1 && lTif != 11005 && lTif != 11006 && lTif != 11007;
            }
            else if (m_lOrdType == 0)
                return false;
            return ExerciseChecker.wmy(lTif, instrument, m_lOrdType);
        }

        /// <summary>
        /// Wraps one leg's values, together with the shared quantity, product, cash amount,
        /// time-in-force and ExtraFlag, into a confirmation row.
        /// </summary>
        private ConfirmationRow GetParamsForOrderConfirmation(int orderType, bool isMain, double price, double? stopLimitPrice, int operation, GAIB instrument, Account account)
        {
            return new ConfirmationRow
            {
                atyb = account,
                atyc = instrument,
                atyd = Quantity,
                atye = operation,
                atyf = price,
                atyh = orderType,
                atyi = stopLimitPrice,
                atyj = ProductKind,
                atyl = CashQuantity,
                atym = TimeInForce,
                atyp = ExtraFlag,
                atyo = isMain,
            };
        }

        /// <summary>
        /// Gives a trigger price only for type 10033 when Conditions has a Tolerance other than -1,
        /// and null otherwise.
        /// </summary>
        private double? GetStopTriggerPrice(int type, double price, int operation, GAIB instrument)
        {
            if (type != 10033 || Conditions == null || Conditions.Tolerance == -1)
                return null;

            // The tolerance is applied upward for operation 10000 and downward for any other
            // value.
            int k = operation == 10000 ? 1 : -1;
            var trailingPercenteage = Conditions.Tolerance;
            var trailingPriceDefault = (double)instrument.CalculatePrice(price, (decimal)trailingPercenteage * k, false);
            return trailingPriceDefault;
        }

        /// <summary>
        /// Sends one batch through the first account's cache, after setting OrderCallback as the
        /// batch's reply handler; it sends nothing when that account or its cache is missing.
        /// </summary>
        private void SendGroup(CreateRequest paramsTable, List<ctw> accounts)
        {
            paramsTable.afal = OrderCallback;
            // The list must hold at least one entry, since only the first login is used.
            var account = dataCache.axnk.lQwB(accounts[0].aokl);
            if (account?.DataCache != null)
            {
                account.DataCache.axml.anpg(paramsTable);
            }
        }

        /// <summary>
        /// Carries the outcome of PrepareOrders into Submit; the two flags can only be set inside
        /// this assembly and choose the sending path.
        /// </summary>
        public class SubmitParameters
        {
            public List<CreateRequest> Orders { get; set; } = new List<CreateRequest>();
            public bool IsGrouped { get; internal set; } = false;
            public bool HasMultipleAccounts { get; internal set; } = false;
            public List<ctw> Accounts { get; set; } = new List<ctw>();
        }
    }
}
