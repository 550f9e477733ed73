/*
 * Collects the settings of one order (accounts, instrument, side, quantities, prices, time in
 * force and options) and turns them into order requests sent through each account's data cache.
 * Prepare must run first: it resets and rebuilds confirmationData, which Confirm and
 * GetAdvancedConfirmation read to decide the confirmation text. PrepareSubmit then resolves the
 * accounts, checks the connection and the route's time in force, asks for confirmation and builds
 * one request per account and instrument into a SubmitParameters. Submit sends plain requests one
 * by one, or hands group and multi-instrument requests to SubmitGroup on a background task.
 * OnOrderResult reports each result through the Message and Completed events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Instruments;
using LorbeVik.Cache.Orders;

namespace OrderEditing
{
    /// <summary>
    /// Provides base funcionality for creation of Order-entry panels.
    /// </summary>
    public class OrderEntry
    {
        /// <summary>
        /// Side holds one of these two values; GetMarketPrice uses the bid only for SideSell and
        /// the ask for every other Side value.
        /// </summary>
        private const int SideBuy = 10000;
        private const int SideSell = 10001;

        #region Events

        /// <summary>
        /// Raised with true by PrepareSubmit once confirmation has passed and requests are about to
        /// be built, and with false by Submit when there are no requests and by OnOrderResult after
        /// each result message.
        /// </summary>
        public event Action<bool> Completed;
        /// <summary>
        /// Receives status and result text: the confirmation start, cancellation, request
        /// preparation, success with the order number, or the error text.
        /// </summary>
        public event Action<string> Message;
        /// <summary>
        /// When subscribed, PrepareAccounts returns this handler's result for the first group
        /// account (or the first account when the instrument is an index) instead of true. The
        /// arguments are the accounts, that account, the instrument description, Quantity, the lot
        /// size (0 without an instrument), order type, time in force, expire date,
        /// DisclosedQuantity and product kind.
        /// </summary>
        public event Func<List<crm>, crm, InstrumentDescription, double, double, int, int, DateTime, double, ProductType, bool> ValidateOrder;
        /// <summary>
        /// Used by Confirm only when AccountNames names exactly one group; its result becomes the
        /// confirmation decision unless AutoConfirm is set, in which case the result is ignored.
        /// </summary>
        public event Func<List<crm>, crk, string, bool> GroupConfirmation;

        #endregion

        #region Properties

        /// <summary>
        /// Read only when AccountNames is empty; an empty login makes GetAccounts pick a fallback
        /// account, and a bracketed group name expands to that group's members.
        /// </summary>
        public string AccountLogin { get; set; } = string.Empty;
        public Instrument Instrument { get; set; }
        /// <summary>
        /// Any value other than SideSell is treated as buy by GetMarketPrice and by the buy flag
        /// passed to Utils.abfu.
        /// </summary>
        public int Side { get; set; } = SideBuy;
        /// <summary>
        /// Every request builder replaces an empty ExternalId with "-1", so requests always carry
        /// some id text.
        /// </summary>
        public string ExternalId { get; set; } = "-1";
        public int TimeInForce { get; set; } = 10011;
        /// <summary>
        /// The default -1 matches none of the order-type branches, so BuildConfirmationData falls
        /// through to the generic precision-formatted price.
        /// </summary>
        public int OrderType { get; set; } = -1;
        public string UserTag { get; set; }
        public int? MaxVisibleQuantity { get; set; }
        public double Quantity { get; set; }
        /// <summary>
        /// -1 is the "not set" marker: the first read copies Quantity into the field and keeps it,
        /// so later Quantity changes are not followed. Example: Quantity 5, read gives 5; Quantity
        /// set to 8, read still gives 5 until the property is set again.
        /// </summary>
        public double DisclosedQuantity
        {
            get
            {
                if (disclosedQuantity == -1)
                    disclosedQuantity = Quantity;
                return disclosedQuantity;
            }
            set => disclosedQuantity = value;
        }

        /// <summary>
        /// NaN means no price; Prepare refuses order type 10031 when the refreshed price is still
        /// NaN and a price is required.
        /// </summary>
        public double Price { get; set; } = double.NaN;
        public double StopPrice { get; set; } = double.NaN;
        /// <summary>
        /// The setter checks the "FUNCTION_TRAILING_STOP_BY_PRICE" rule on every assignment; when
        /// the rule is not allowed any value, including the one PrepareSubmit computes for order
        /// type 10034, is stored as null.
        /// </summary>
        public double? TrailingStopPrice
        {
            get => trailingStopPrice;
            set
            {
                // Rules.isAllowedRule is asked with a null second argument, so the decision does
                // not depend on this order's account.
                if (com.TalnoNor.Trading.cache.Rules.isAllowedRule("FUNCTION_TRAILING_STOP_BY_PRICE", null))
                    trailingStopPrice = value;
                else
                    trailingStopPrice = null;
            }
        }

        public long SequenceNumber { get; set; }
        public double LimitOffset { get; set; }
        public string Note { get; set; } = string.Empty;
        /// <summary>
        /// ToOrderParameters and PrepareSubmit use it only for time in force 11003 or 11005, while
        /// CreateOrder passes it for any time in force.
        /// </summary>
        public DateTime ExpireDate { get; set; } = DateTime.MinValue;
        public string Reference { get ; set ; }
        public vAIB Condition { get; set; }
        /// <summary>
        /// Comma-separated account logins or bracketed group names; when non-empty it takes
        /// priority over AccountLogin in GetAccounts and a single entry that resolves to a group
        /// selects the group path in Confirm.
        /// </summary>
        public string AccountNames { get; set; }
        public PlacedFrom Origin { get; set; }
        public bool Hidden { get; set; }
        /// <summary>
        /// When false, the single-account path in Confirm proceeds without the confirmation call
        /// unless there is advanced confirmation text.
        /// </summary>
        public bool ShowConfirmation { get; set; } = true;
        /// <summary>
        /// When true, a positive confirmation is passed through ea.bmo.ywx for AccountLogin's
        /// account, and that result becomes the final decision.
        /// </summary>
        public bool ExternalCheck { get; set; }
        public gw.bqr OrderFlags { get; set; }
        public System.Collections.ArrayList AdditionalData { get; set; }
        public aa.bwm AdvancedOptions { get; set; }
        public ProductType ProductKind { get; set; }
        /// <summary>
        /// With a group confirmation handler, true makes Confirm call the handler, ignore its
        /// result and continue through the single-account confirmation path.
        /// </summary>
        public bool AutoConfirm { get; set; }
        public cxu ExtraOptions { get; set; }
        public short? Flags { get; set; }

        #endregion

        #region Fields

        /// <summary>
        /// Source of accounts, groups, routes, index data and instruments for every lookup in this
        /// class.
        /// </summary>
        private readonly be.MultiDataCache cache;
        /// <summary>
        /// Starts at -1, the marker that the DisclosedQuantity getter replaces with Quantity on
        /// first read.
        /// </summary>
        private double disclosedQuantity = -1;
        private double? trailingStopPrice;
        /// <summary>
        /// Null until Prepare succeeds and cleared again at the start of each Prepare; Confirm uses
        /// its absence to switch to the "wrong order" text.
        /// </summary>
        private cwi confirmationData;

        #endregion

        #region Constructors

        /// <summary>
        /// The cache is required for account and group resolution; nothing else is set up here, so
        /// Prepare must still be called before submitting.
        /// </summary>
        public OrderEntry(be.MultiDataCache multiDataCache) => cache = multiDataCache;

        #endregion

        #region Private

        /// <summary>
        /// Fills fee, after-trade cash and warning text for one account login.
        /// BuildConfirmationData passes the joined account text, so the lookup finds an account
        /// only when that text is a single known login; otherwise all three outputs stay null.
        /// </summary>
        private void GetCommissionInfo( Instrument instrument, string tempAccount, double amount, double price, double StopPrice, int OrderType, int Operation, ProductType ProductType, out string fee, out string afterTradeCash, out string warning )
        {
            fee = null;
            afterTradeCash = null;
            warning = null;

            // Unknown login: return with all outputs null, which BuildConfirmationData passes on
            // to Utils.abeg unchanged.
            var acc = be.ServiceHub.Context.udb.axsl.ywYB(tempAccount);
            if (acc == null)
                return;

            // Both multipliers come out of Utils.abaz for this instrument, account and order type
            // and feed the Utils.abfu calculation below.
            Utils.abaz(instrument, acc, OrderType, out var marginMult, out var comissionMult);

            // Only order type 10034 recomputes the price through Utils.abaw before the commission
            // calculation; every other type uses the price as given.
            double priceComission = (OrderType == 10034)
                                        ? (double)Utils.abaw(
                                                                                 instrument, acc, Operation, (decimal)price, true, true)
                                        : price;

            // NaN becomes 0 in a local copy because the stop price is converted to decimal, and a
            // NaN-to-decimal cast throws; the StopPrice property keeps its value.
            double stopPrice = !double.IsNaN(StopPrice) ? StopPrice : 0d;

            // The decimal casts here would throw on NaN, which is why the stop price has been
            // replaced by 0 above; price is cast directly, so it must not be NaN.
            double advSql = (double)Utils.abfu(null, OrderType, Operation == SideBuy, comissionMult, marginMult, (decimal)priceComission, (decimal)stopPrice);

            // The parameter object carries the account, instrument, amount, side, the computed
            // value and the zero-for-NaN stop price; cvr.appr returns the confirmation values
            // keyed by OrderConfirmationParameter.
            SortedDictionary<OrderConfirmationParameter, string> commissionParams = cvr.appr(new hs
            {
                audk=acc,
                audl=instrument,
                audm=amount,
                audn=Operation,
                audo=advSql,
                audp=OrderType,
                audq=stopPrice,
                audr=ProductType
            }, Operation == SideBuy, acc.assetBalanceDefault);

            // TryGetValue writes null when a key is missing, so each output is either the returned
            // text or null.
            commissionParams.TryGetValue(OrderConfirmationParameter.Fee, out fee);
            commissionParams.TryGetValue(OrderConfirmationParameter.AfterTradeCash, out afterTradeCash);
            commissionParams.TryGetValue(OrderConfirmationParameter.Warning, out warning);
        }

        /// <summary>
        /// Builds the confirmation data from the current properties: the account text, the price
        /// text chosen by order type, the trade amount, the commission values, and finally
        /// Utils.abeg, optionally adjusted by AdvancedOptions.
        /// </summary>
        private cwi BuildConfirmationData( Instrument instrument, be.bfb sessionSettings )
        {
            List< crm > accounts = GetAccounts();
            string accountsText = string.Empty;
            bool equalGroups = true;

            // An empty account list leaves the account text empty and equalGroups true.
            if( accounts.Count > 0 )
            {
                crk firstGroup = accounts[ 0 ].anby;

                if( firstGroup != null )
                {
                    foreach( crm accountItem in accounts )
                    {
                        if( accountItem.anby != firstGroup )
                        {
                            equalGroups = false;
                            break;
                        }
                    }
                }
                else
                {
                    equalGroups = false;
                }

                // When every account shares the first account's non-null group, the group's text
                // is shown; otherwise the logins are joined. Example: logins A1 and A2 with no
                // group give "A1, A2" after the trailing ", " is trimmed.
                if( equalGroups == true )
                {
                    accountsText = firstGroup.ToString();
                }
                else
                {
                    for( int it = 0 ; it < accounts.Count ; it++ )
                    {
                        accountsText = accountsText + accounts[ it ].anbx.ToString() + ", ";
                    }
                    // TrimEnd removes the final ", " and also any trailing commas or spaces of the
                    // last login.
                    accountsText = accountsText?.TrimEnd( ' ', ',' );
                }
            }

            string m_AmountPrice = string.Empty;

            // The price text depends on the order type; each branch formats differently and some
            // can leave it empty or "-".
            if( this.OrderType == 10034 )
            {
                // A set trailing stop price is instrument-formatted, while the fallback uses
                // Price.ToString() without instrument formatting.
                if( this.TrailingStopPrice != null )
                    m_AmountPrice = instrument.formatPrice((double)this.TrailingStopPrice, true);
                else
                    m_AmountPrice = this.Price.ToString();
            }
            else if( this.OrderType == 10070 )
            {
                m_AmountPrice = instrument.formatPricePrecision(this.Price);
            }
            else if( this.OrderType == 10073 )
            {
                m_AmountPrice = instrument.formatPrice(this.StopPrice, true);
            }
            else if( OrderType == 10031 )
            {
                // For order type 10031 a NaN price shows "-". When LastQuote is null, the quote
                // from GetLastQuote(QuoteValid.Invalid) shows "-" only if the ask (buy) or bid
                // (sell) is NaN; otherwise the text stays empty.
                if( double.IsNaN( this.Price ) )
                {
                    m_AmountPrice = "-";
                }
                else if(instrument.LastQuote == null )
                {
                    Quote1Message lastQ = instrument.GetLastQuote(QuoteValid.Invalid);
                    if( lastQ != null && this.Side == SideBuy && double.IsNaN( lastQ.Ask ) )
                    {
                        m_AmountPrice = "-";
                    }
                    if( lastQ != null && this.Side == SideSell && double.IsNaN( lastQ.Bid ) )
                    {
                        m_AmountPrice = "-";
                    }
                }
                else
                {
                    m_AmountPrice = instrument.formatPrice(this.Price, true);
                }
            }
            else if( OrderType == 10076 )
            {
                m_AmountPrice = instrument.formatPricePrecision(this.Price);
                // With a condition whose wAIB is 10033, a second price from CalculatePrice is
                // appended after "/", using Utils.aazm times +1 for buy and -1 for sell.
                if( this.Condition != null && this.Condition.wAIB == 10033 )
                {
                    int mod = (this.Side == SideBuy) ? 1 : -1;

                    double tempB = (double)instrument.CalculatePrice(this.Price, (decimal)(Utils.aazm * mod), false);
                    m_AmountPrice += "/" + instrument.formatPricePrecision(tempB);
                }
            }
            else
            {
                m_AmountPrice = instrument.formatPricePrecision(this.Price);
            }

            double m_TradeAmount = this.Quantity;
            // When sessionSettings.aybk is false the shown amount is in units: Quantity 2 with
            // LotSize 100 gives 200. The commission call below still receives the raw Quantity.
            if( !sessionSettings.aybk )
            {
                m_TradeAmount *= instrument.LotSize;
            }

            // Account text is the joined list or group name computed above, which decides whether
            // GetCommissionInfo finds an account.
            GetCommissionInfo( instrument, accountsText, Quantity, Price, StopPrice, OrderType, Side, ProductKind, out string _fee, out string _afterTradeCash, out string _warning );

            // StopPrice is formatted even when it is NaN; the commission strings may be null here.
            cwi extraParameters = Utils.abeg(OrderType, Side, m_TradeAmount, TimeInForce, m_AmountPrice, instrument.formatPrice(StopPrice, true), accountsText, instrument, ProductKind, Condition, equalGroups, ExtraOptions, TrailingStopPrice != null, AdditionalData, Flags, _fee, _afterTradeCash, _warning, null);

            // AdvancedOptions can change the built parameters before they are stored; without it
            // the Utils.abeg result is returned as is.
            if( AdvancedOptions != null )
                AdvancedOptions.afct(extraParameters, instrument, Utils.aazt);
            return extraParameters;
        }

        /// <summary>
        /// Returns an empty text when confirmationData is null, i.e. when Prepare has not
        /// succeeded before Confirm.
        /// </summary>
        private string GetAdvancedConfirmation( bool OnlyAdvancedModeArrors )
        {
            // The advanced text depends on both confirmationData and AdvancedOptions, so it is
            // empty unless Prepare succeeded.
            if( this.confirmationData == null )
                return string.Empty;
            var settings = AdvancedOptions;
            bool chkWarnLess = false, chkWarnMore = false;
            var amountText = 0D;
            var priceText = 0D;
            double? amount_Change = default;
            double? price_Change = default;
            double? limit_Change = default;
            bool? chkUndoChange = default;
            // Without AdvancedOptions the values below stay zero, null or false. azch and azci
            // choose whether afce and afcg are used as absolute values or as change limits;
            // price_Change is set only when azcm is false, and chkUndoChange only when the "less"
            // warning and azcj are both on.
            if (settings != null)
            {
                chkWarnLess = !settings.azcl;
                chkWarnMore = !settings.azcn;
                if (settings.azch)
                    priceText = settings.afce;
                else
                    limit_Change = settings.afce;

                if (settings.azci)
                    amountText = settings.afcg;
                else
                    amount_Change = settings.afcg;

                if (!settings.azcm)
                    price_Change = settings.afcf;

                if (chkWarnLess && settings.azcj)
                    chkUndoChange = true;
            }
            // The current order values and the derived thresholds go into eq.btk, and adtg returns
            // the text; OnlyAdvancedModeArrors is true for the group path and false for the single
            // path in Confirm.
            return new eq.btk
            {
                ayvu = this.Instrument,
                ayvw = this.GetAccount(),
                ayvx = this.Side,
                ayvy = this.OrderType,
                ayvz = amountText,
                aywb = priceText,
                aywc = price_Change,
                aywi = amount_Change,
                aywj = limit_Change,
                aywk = chkUndoChange,
                aywe = true,
                aywg = chkWarnLess,
                aywh = chkWarnMore,
                aywf = false,
                aywl = Quantity,
                aywm = Price,
                aywn = StopPrice,
                aywo = DisclosedQuantity
            }.adtg(OnlyAdvancedModeArrors, this.Condition, null, this.confirmationData.__n1cc6c975e5ea172dd1d230f8().aymr);
        }


        /// <summary>
        /// Decides whether the order may proceed and returns the advanced confirmation text. A
        /// single AccountNames entry that resolves to a group takes the group path; otherwise, or
        /// with AutoConfirm, the single path runs; ExternalCheck can then still veto.
        /// </summary>
        private (bool popup, string confirmationRequest) Confirm( object oneClickTrading, List< crm > accounts, Account acc1, Instrument instrument, object owner )
        {
            bool popup = true;
            string advConfirmationRequest = string.Empty;
            Instrument dataInstr = null;

            // The instrument is passed to the confirmation call only for order type 10031 with
            // zero LimitOffset; in all other cases null is passed.
            if( OrderType == 10031 && LimitOffset == 0 )
            {
                dataInstr = instrument;
            }

            crk currentGroup = null;
            if( !string.IsNullOrEmpty( AccountNames ) )
            {
                // Example: "[G1]" gives one entry and a group lookup; "A1,A2" gives two entries,
                // no group, and the single path.
                var tempGroup = AccountNames.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );

                if( tempGroup.Length == 1 )
                {
                    currentGroup = cache.axtq.amzk( tempGroup[ 0 ] );
                }
            }

            // single is recomputed later only by AutoConfirm, so a resolved group without
            // AutoConfirm skips the single path entirely.
            bool single = currentGroup == null;

            string symbolInfo = Utils.abbs(instrument, OrderType);

            // Non-empty only when Prepare has not produced data; the error text then replaces the
            // generated summary in every confirmation call.
            string confirmationRequest = confirmationData == null
                                             ? gw.ResourceTranslator.aajr("general.trading.wrongOrder")
                                             : string.Empty;

            if( currentGroup != null )
            {
                if( instrument != null )
                {
                    advConfirmationRequest = GetAdvancedConfirmation(true);

                    // The group object receives the current instrument and quantity before
                    // confirmation.
                    currentGroup.bawi = instrument;
                    currentGroup.bawf = Quantity;

                    // The group text is the summary from confirmationData.aqfe() followed by "?",
                    // or the error text when there is no data.
                    string tt = string.IsNullOrEmpty( confirmationRequest )
                                    ? confirmationData.aqfe() + "?"
                                    : confirmationRequest;

                    if( GroupConfirmation != null )
                    {
                        // With AutoConfirm the handler is still called, but popup keeps its value
                        // and the single path below decides.
                        if( AutoConfirm == true )
                        {
                            single = true;
                            GroupConfirmation(accounts, currentGroup, tt);
                        }
                        else
                        {
                            popup = GroupConfirmation( accounts, currentGroup, tt );
                        }
                    }
                    else
                    {
                        // Utils.aytj is shared across calls: it is read before the confirmation
                        // call and written back from the ref value afterwards.
                        bool m_RememberMyChoice = Utils.aytj;
                        popup = gl.bmf.yuf(tt, gw.OrderParser.aago(), gl.bmi.YyesNo, ref m_RememberMyChoice, dataInstr, acc1, owner,
                            advConfirmationRequest, true, symbolInfo ) == gl.bmh.YyesLargeBlue;
                        Utils.aytj = m_RememberMyChoice;
                    }
                }
                else
                {
                    // A group with no instrument returns false, which PrepareSubmit reports as
                    // canceled by the user.
                    popup = false;
                }
            }

            if( single )
            {
                // The single path rebuilds the advanced text with false, replacing any text from
                // the group path.
                advConfirmationRequest = GetAdvancedConfirmation(false);
                // Any missing account, plan or item along this chain yields empty commission info,
                // which suppresses the title below.
                string commissionInfo = be.ServiceHub.Context.udb.axsl.ywYB(AccountLogin)?.CommissionPlan?.GetCommissionItem( Instrument )?.ShortCommissionInfo ?? string.Empty;
                string commissionInfoTitle = string.Empty;

                // The title is built only when aajv returns false for the key and there is
                // commission text.
                if( !gw.ResourceTranslator.aajv("screen.Confrimation.CommissionInfo") && !string.IsNullOrEmpty( commissionInfo ) )
                {
                    commissionInfoTitle = gw.ResourceTranslator.aajr("screen.Confrimation.CommissionInfo") + Environment.NewLine + commissionInfo;
                }

                // Without a oneClickTrading value, or for saved orders that have advanced text,
                // the remembered-choice path runs; otherwise oneClickTrading decides.
                if( oneClickTrading == null || (Origin == PlacedFrom.SAVED_ORDERS && !string.IsNullOrEmpty( advConfirmationRequest )) )
                {
                    // When Utils.aytj is false and there is no advanced text, no call is made and
                    // popup stays true.
                    if( Utils.aytj || !string.IsNullOrEmpty( advConfirmationRequest ) )
                    {
                        // The error text goes through yuf; otherwise yuh shows the
                        // confirmationData result together with the commission title.
                        if( ShowConfirmation || !string.IsNullOrEmpty( advConfirmationRequest ) )
                        {
                            bool m_RememberMyChoice = Utils.aytj;

                            if( !string.IsNullOrEmpty( confirmationRequest ) )
                            {
                                popup = gl.bmf.yuf(confirmationRequest, gw.OrderParser.aago(), gl.bmi.YyesNo, ref m_RememberMyChoice, dataInstr, acc1, owner,
                                    advConfirmationRequest, Utils.aytj, symbolInfo) == gl.bmh.YyesLargeBlue;
                            }
                            else
                            {
                                popup = gl.bmf.yuh(confirmationData.__n1cc6c975e5ea172dd1d230f8(), gw.ResourceTranslator.aajr("screen.confirmation.PlaceOrder.Message"),
                                    gw.ResourceTranslator.aajr("screen.confirmation.PlaceOrder"), gl.bmi.YyesNo, ref m_RememberMyChoice, owner, advConfirmationRequest,
                                    Utils.aytj, symbolInfo, AdvancedMessageBoxIcon.Question, commissionInfoTitle) == gl.bmh.YyesLargeBlue;
                            }

                            Utils.aytj = m_RememberMyChoice;
                        }
                        else
                        {
                            popup = true;
                        }
                    }
                }
                else
                {
                    // The cast requires oneClickTrading to be a boxed bool; any other type throws
                    // InvalidCastException. The local choice starts false and is not written back
                    // to Utils.aytj.
                    bool m_RememberMyChoice = false;

                    // true proceeds without any confirmation call; false runs the confirmation
                    // with an empty symbol text.
                    if( !(bool)oneClickTrading )
                    {
                        if( !string.IsNullOrEmpty( confirmationRequest ) )
                        {
                            popup = gl.bmf.yuf(confirmationRequest, gw.OrderParser.aago(), gl.bmi.YyesNo, ref m_RememberMyChoice, dataInstr, acc1, owner,
                                advConfirmationRequest, true, "") == gl.bmh.YyesLargeBlue;
                        }
                        else
                        {

                            popup = gl.bmf.yuh(confirmationData.__n1cc6c975e5ea172dd1d230f8(), gw.ResourceTranslator.aajr("screen.confirmation.PlaceOrder.Message"),
                            gw.ResourceTranslator.aajr("screen.confirmation.PlaceOrder"), gl.bmi.YyesNo, ref m_RememberMyChoice, owner, advConfirmationRequest,
                                true, "", AdvancedMessageBoxIcon.Question, commissionInfoTitle
                            ) == gl.bmh.YyesLargeBlue;
                        }
                    }
                    else
                    {
                        popup = true;
                    }
                }
            }

            // Runs only after a positive decision, so a refusal is never overturned.
            if( ExternalCheck && popup )
            {
                popup = ea.bmo.ywx(be.ServiceHub.Context.udb.axsl.ywYB(AccountLogin), owner);
            }
            return (popup, advConfirmationRequest);
        }

        /// <summary>
        /// Handles one request result. The order number is taken from agqm between order-id tags,
        /// Utils.abek yields error text or null, and the success prefix depends on order type:
        /// 10031 and 10070 use the position text, others the order text, and no ayzt value leaves
        /// it empty.
        /// </summary>
        private void OnOrderResult( fe.car parameter )
        {
            try
            {
                string orderId = "";
                try
                {
                    // Example: agqm "<order-id>123</order-id>" gives i = 10 after the tag length,
                    // j = 13, and orderId " #123".
                    if( parameter != null && !string.IsNullOrEmpty( parameter.agqm ) )
                    {
                        int i = parameter.agqm.IndexOf( "<order-id>" );
                        int j = parameter.agqm.IndexOf( "</order-id>" );
                        // The tag length is added only when the start tag was found, so a missing
                        // start tag keeps i at -1 and fails the check; the surrounding catch
                        // absorbs bad ranges.
                        if( i > -1 )
                            i += "<order-id>".Length;
                        if( i > -1 && j > -1 )
                        {
                            orderId = parameter.agqm.Substring( i, j - i );
                            orderId = " #" + orderId;
                        }
                    }
                }
                catch
                {
                }

                // Evaluated even when parameter is null; the null-conditional passes null to
                // Utils.abek.
                string error = Utils.abek( parameter?.agqm );
                if( error == null )
                {
                    string infoReceived = string.Empty;
                    if( parameter?.agqn != null )
                    {
                        if( parameter.agqn.ayzt.HasValue )
                        {
                            switch( (int)parameter.agqn.ayzt )
                            {
                                case 10031:
                                case 10070:
                                    infoReceived = gw.ResourceTranslator.aajr("general.trading.position");
                                    break;
                                default:
                                    infoReceived = gw.ResourceTranslator.aajr("general.trading.order");
                                    break;
                            }
                        }
                    }
                    // Success text is prefix, order number, a space and the translated "opened
                    // successfully" text.
                    Message?.Invoke( infoReceived + orderId + " " + gw.ResourceTranslator.aajr("general.trading.openedSuccessfully") );
                }
                else
                {
                    Message?.Invoke( gw.ResourceTranslator.aajr("Error") + ": " + error );
                }
                // Completed(false) follows both the success and the error message.
                Completed?.Invoke( false );
            }
            catch( Exception ex )
            {
                // An exception anywhere above is only logged, so Message or Completed may not be
                // raised for that result.
                Utils.abfs("OrderEntryBase::OrderCallBack() Reason: {0}", new object[] { ex.Message });
            }
        }

        /// <summary>
        /// Resolves the trading accounts. Non-empty AccountNames is split and each entry expanded
        /// if it is a group name; otherwise AccountLogin is used, expanded if it is a group name.
        /// Direct accounts carry the current Side, group members -1. Duplicates are kept, so
        /// "A1,A1" gives two entries.
        /// </summary>
        private List< crm > GetAccounts()
        {
            List<crm> accounts = new List<crm>();
            if( string.IsNullOrEmpty( AccountNames ) )
            {
                // An empty login falls back to Utils.aarq if it is a known account, then to the
                // first listed account, and finally to an empty login so the list is never empty.
                if( string.IsNullOrEmpty( AccountLogin ) )
                {
                    bool otherTrade = cache.axsl.ywYB(Utils.aarq) != null;
                    if( otherTrade )
                    {
                        accounts.Add( new crm( Utils.aarq, null, Side ) );
                    }
                    else
                    {
                        var accoutnList = cache.axsl.__nb55db6420e67435f463241f4(true, true, false);
                        if( accoutnList.Count > 0 )
                        {
                            accounts.Add( new crm( accoutnList[ 0 ].AccountLogin, null, Side ) );
                        }
                        else
                        {
                            accounts.Add( new crm( "", null, Side ) );
                        }
                    }
                }
                else
                {
                    // A login equal to a bracketed group name such as "[G1]" expands to that
                    // group's eligible members, which may be none.
                    if( GetGroupNames().Contains( AccountLogin ) )
                    {
                        List<crm> l = GetGroupMembers(AccountLogin);
                        accounts.AddRange(l.ToArray());
                    }
                    else
                    {
                        accounts.Add( new crm( AccountLogin, null, Side ) );
                    }
                }
            }
            else
            {
                // Empty entries are dropped but spaces are kept: "A1,,A2" gives A1 and A2, while
                // "A1, A2" gives " A2" with its leading space.
                string[] split = AccountNames.Split( new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries );
                var suffixGroup = GetGroupNames();

                // Order is preserved, and the first resolved entry becomes the account used by
                // GetAccount and SubmitGroup.
                for( int i = 0 ; i < split.Length ; i++ )
                {
                    if( suffixGroup.Contains( split[ i ] ) )
                    {
                        List< crm > l = GetGroupMembers( split[ i ] );
                        accounts.AddRange( l.ToArray() );
                    }
                    else
                    {
                        accounts.Add( new crm( split[ i ], null, Side ) );
                    }
                }
            }
            return accounts;
        }

        private List< string > GetGroupNames()
        {
            List< string > l = new List< string >();

            // Group names count only when the "FUNCTION_MAM" check passes; otherwise the list is
            // empty and no entry is treated as a group.
            if( cache.vmb( "FUNCTION_MAM", null ) )
            {
                string[] groups = cache.axtq.amzh();
                for( int i = 0 ; i < groups.Length ; i++ )
                {
                    // Names are wrapped in brackets, so "G1" matches only the entry "[G1]".
                    l.Add( "[" + groups[ i ] + "]" );
                }
            }
            return l;
        }

        /// <summary>
        /// Returns one entry per member whose bawm is set, anco is true and ancw is false; each
        /// entry refers to the group, uses side -1 and keeps the member in anbz. An unknown group
        /// gives an empty list, and an exception is logged and returns what was collected.
        /// </summary>
        private List< crm > GetGroupMembers( string groupName )
        {
            var action = new List< crm >();
            try
            {
                var groups = cache.axtq.amzk(groupName);
                if( groups != null )
                {
                    var members = groups.bawc;
                    for( int i = 0 ; i < members.Count ; i++ )
                    {
                        // Members failing any of the three checks are skipped.
                        if (members[i].bawm != null && members[i].anco && !members[i].ancw)
                        {
                            var setting = new crm(members[i].bawm.AccountLogin, groups, -1)
                            {
                                anbz = members[i]
                            };
                            action.Add(setting);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Utils.abfs( ex );
            }
            return action;
        }

        /// <summary>
        /// Runs two passes: the first sets route ids, the second validates group or index accounts
        /// or calls anch for plain accounts. Any exception returns false, which PrepareSubmit
        /// reports as canceled by the user.
        /// </summary>
        private bool PrepareAccounts( List< crm > accs, double amount, double disclosedQty )
        {
            try
            {
                Instrument instument = Instrument;
                bool isIndex = cache.axss.ggUB(instument?.InstrumentDescription);


                // Route ids are assigned only for non-index instruments.
                if( !isIndex )
                {
                    for( int i = 0 ; i < accs.Count ; i++ )
                    {
                        // The loop stops at the first account not found in the cache, so later
                        // accounts keep their route ids.
                        if (cache.axsl.ywYB(accs[i].anbx) == null)
                            break;

                        // Without an instrument, an account with no route id (-1) is marked ancf,
                        // and PrepareSubmit skips marked accounts.
                        if (instument != null)
                        {
                            accs[i].ancg = instument.RouteId;
                        }
                        else if( accs[ i ].ancg == -1 )
                        {
                            accs[ i ].ancf = true;
                        }
                    }
                }

                // The second pass returns at the first group account, or at the first account for
                // an index, so later accounts are not checked here.
                for( int i = 0 ; i < accs.Count ; i++ )
                {
                    // The non-short-circuit | evaluates both operands; both are plain reads, so
                    // the result equals ||.
                    if( accs[ i ].anby != null | isIndex )
                    {
                        if( isIndex )
                        {
                            // An index whose description has no entries in bbnc is refused with a
                            // warning.
                            bool IndexValid = cache.axss.fwUB(instument?.InstrumentDescription).bbnc.Count > 0;
                            if( !IndexValid )
                            {
                                gl.bmf.yuf(
                                    "Index doesn't contains any symbol!",
                                    "Trading not allowed for this index",
                                    gl.bmi.OK, gl.bmj.Warning, true, (object)null, (string)null, true
                                );
                                return false;
                            }
                        }

                        // With a handler, its result is returned for this first matching account;
                        // without one the pass succeeds.
                        if( ValidateOrder != null )
                            return ValidateOrder( accs, accs[ i ], Instrument?.InstrumentDescription, Quantity, (double)(Instrument?.LotSize ?? 0), OrderType, TimeInForce, ExpireDate, DisclosedQuantity, ProductKind );

                        return true;
                    }
                    else
                    {
                        // Plain accounts receive the instrument description, the amount, the
                        // disclosed quantity and 1 through anch.
                        var descr = (instument != null) ? instument.InstrumentDescription : null;
                        accs[ i ].anch( descr, amount, disclosedQty, 1d );
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sends requests as transactions through the first account's cache. For groups, requests
        /// are bundled per instrument: requests for X, X and Y give two transactions, one carrying
        /// two requests and one carrying one. Otherwise the first request carries the whole list as
        /// one transaction. The list must not be empty.
        /// </summary>
        private void SubmitGroup( List< crm > accounts, List< ab.bvi > groupHashTableParams, bool isMAM )
        {
            // isMAM receives IsGroupOrder from Submit and false from SendOrders.
            if( isMAM )
            {
                var instrData = new Dictionary< InstrumentDescription, List< ab.bvi >>();

                foreach( var paramTable in groupHashTableParams )
                {
                    var instrDesc = paramTable.ayzf;

                    if( !instrData.ContainsKey( instrDesc ) )
                        instrData.Add( instrDesc, new List< ab.bvi >() );

                    instrData[ instrDesc ].Add( paramTable );
                }

                // The first request of each instrument bundle carries the bundle in aeql and is
                // the only one sent.
                foreach( var pair in instrData )
                {
                    var dataItm = pair.Value[ 0 ];
                    dataItm.aeql = pair.Value;
                    dataItm.azaf = ab.buz.UniqueTransaction;

                    SendTransaction( dataItm );
                }
            }
            else
            {
                // Index 0 throws on an empty list; Submit reaches this path only with at least one
                // request.
                var dataItem = groupHashTableParams[0];
                dataItem.aeql = groupHashTableParams;
                dataItem.azaf = ab.buz.IndividualTransactionByOrderInfo;

                SendTransaction( dataItem );
            }

            // Attaches OnOrderResult as the callback and sends through accounts[0]; when that
            // login is unknown nothing is sent and no result event follows.
            void SendTransaction( ab.bvi paramsTable )
            {
                paramsTable.aemz = new fe.caq( OnOrderResult );
                Account account = cache.axsl.ywYB(accounts[0].anbx);

                if( account != null )
                {
                    account.DataCache.axrd.amgx( paramsTable );
                }
            }
        }
        #endregion

        #region Public

        /// <summary>
        /// Copies the current properties into wgIB, running Price and StopPrice through Utils.abhs
        /// with 0 and a decimal conversion; the account comes from GetAccount, which resolves the
        /// accounts again.
        /// </summary>
        public wgIB ToOrderParameters()
        {
            var extraParamsObj = new wgIB
            {
                bbok = this.Side,
                bbon = this.Quantity,
                bboj = Instrument?.InstrumentDescription,
                bbop = Convert.ToDouble((decimal)Utils.abhs(this.Price, 0)),
                bboq = Convert.ToDouble((decimal)Utils.abhs(this.StopPrice, 0)),
                ywIB = this.TimeInForce,
                bbol = this.OrderType,
                bboi = this.GetAccount(),
                bbot = this.SequenceNumber,
                zgIB = ExternalId,
                bboo = this.DisclosedQuantity,
                bbor = AdvancedOptions,
                bbom = ProductKind,
                bboz = Flags
            };

            // Expiry is copied only for time in force 11003 or 11005.
            if( TimeInForce == 11003 ||
                TimeInForce == 11005
            )
            {
                extraParamsObj.bbos = ExpireDate;
            }

            return extraParamsObj;
        }

        /// <summary>
        /// Method implements the approach of detection of the account in order to trade
        /// </summary>
        /// <returns></returns>
        public Account GetAccount()
        {
            // Only the first resolved entry counts; the result is null when its login is not in
            // the cache or when AccountNames yields no entries.
            var accounts = GetAccounts();
            Account result = null;

            if( accounts.Count > 0 )
            {
                result = cache.axsl.ywYB(accounts[ 0 ].anbx);
            }

            return result;
        }

        /// <summary>
        /// Starts order trading process.
        /// </summary>
        /// <param name="oneClickTrading"></param>
        /// <returns>True: after all needed actions order operation have to be sent. Otherwise - False.</returns>
        public bool Submit( object oneClickTrading = null, bool isAsyncSubmit = true, object owner = null )
        {
            // PrepareSubmit returns the same parameters object even when it stops early, so a
            // cancellation ends here with no requests, the illegal-parameters message and
            // Completed(false).
            var submitOrderParameters = new SubmitParameters();

            SubmitParameters result = PrepareSubmit( submitOrderParameters, oneClickTrading, owner );

            return Submit( result, isAsyncSubmit );
        }

        /// <summary>
        /// With no requests: Completed(false), a message and false. Plain single-instrument
        /// requests go one by one through each request's account cache, on background tasks when
        /// isAsyncSubmit is true. Group or multi-instrument requests go to SubmitGroup on a
        /// background task when accounts exist; with no accounts nothing is sent. Every non-empty
        /// case returns true before sending completes.
        /// </summary>
        public bool Submit( SubmitParameters submitOrderParameters, bool isAsyncSubmit = true )
        {
            if( submitOrderParameters.Orders.Count == 0 )
            {
                Completed?.Invoke(false);
                Message?.Invoke( gw.ResourceTranslator.aajr("general.trading.illegalOrderParameters") );

                return false;
            }

            if( !submitOrderParameters.IsGroupOrder && !submitOrderParameters.HasMultipleInstruments )
            {
                foreach( var val in submitOrderParameters.Orders )
                {
                    if( isAsyncSubmit )
                    {
                        // Since C# 5 each foreach iteration has its own val, so every task sends
                        // its own request.
                        Task.Run(() => val.aemc.DataCache.axrd.amgw( val ));
                    }
                    else
                    {
                        val.aemc.DataCache.axrd.amgw( val );
                    }
                }
            }
            else if( submitOrderParameters.Accounts.Count > 0 )
            {
                Task.Run( () => SubmitGroup( submitOrderParameters.Accounts, submitOrderParameters.Orders, submitOrderParameters.IsGroupOrder ) );
            }

            return true;
        }

        /// <summary>
        /// Runs the checks in order (connection, accounts, account, instrument, route time in
        /// force, trailing stop, confirmation, session state) and then builds the requests. Each
        /// failure returns the object with no requests, which Submit reports as illegal parameters;
        /// null input returns null.
        /// </summary>
        public SubmitParameters PrepareSubmit( SubmitParameters submitOrderParameters, object oneClickTrading = null, object owner = null )
        {
            if( submitOrderParameters == null )
                return null;

            // When ServiceHub.Context.axos.azln is true the disconnected text is used and nothing
            // further is checked.
            if( be.ServiceHub.Context.axos.azln )
            {
                gl.bmf.yuf(gw.ResourceTranslator.aajr("panel.watchlist.cell.disconnected"), (string)null);
                return submitOrderParameters;
            }

            Message?.Invoke( gw.ResourceTranslator.aajr("general.confirmation") + "..." );

            List< crm > accounts = GetAccounts();

            // Accounts are added before validation, so even an early return carries the resolved
            // accounts.
            submitOrderParameters.Accounts.AddRange(accounts);

            // The raw field is passed, not the DisclosedQuantity property.
            if( !PrepareAccounts( accounts, Quantity, disclosedQuantity ) )
            {
                Message?.Invoke( gw.ResourceTranslator.aajr("general.trading.canceledByUser") );
                return submitOrderParameters;
            }

            Account acc1 = GetAccount();

            if( acc1 == null )
                return submitOrderParameters;

            Instrument instrument = Instrument;

            if( instrument == null )
                return submitOrderParameters;

            // Order type 10070 skips the route check and instead needs ctv.aoft(AdditionalData) to
            // be true.
            if( OrderType != 10070 )
            {
                var route = cache.axsm.egQB( instrument.RouteName );

                // When the route is not found, the time-in-force check is skipped and submission
                // continues.
                if( route != null )
                {
                    bool checkTif;
                    // For 10076 placed from the chart, the time in force must be allowed for
                    // either 10073 or 10030.
                    if( OrderType == 10076 && Origin == PlacedFrom.CHART_VISUAL )
                    {
                        checkTif = route.IsAllowableTif( TimeInForce, 10073 ) || route.IsAllowableTif( TimeInForce, 10030 );
                    }
                    else
                    {
                        checkTif = route.IsAllowableTif( TimeInForce, OrderType );
                    }

                    if( !checkTif )
                    {
                        gl.bmf.yuf(gw.ResourceTranslator.aajr("panels.visualTrading.TIFnotSupport"), (string)null);
                        return submitOrderParameters;
                    }
                }
            }
            else
            {
                if( ctv.aoft(AdditionalData) == false )
                    return submitOrderParameters;
            }

            // Only 10034 keeps or derives a trailing stop price from Utils.abau; every other type
            // clears it. The setter may still store null.
            if( OrderType == 10034 )
            {
                if( TrailingStopPrice == null )
                {
                    TrailingStopPrice = (double)Utils.abau( instrument, acc1, Side, (decimal)Price, true );
                }
            }
            else
            {
                TrailingStopPrice = null;
            }

            (bool popup, string confirmationRequest ) = Confirm(oneClickTrading, accounts, acc1, instrument, owner);

            // A refused confirmation ends with the canceled message and no requests.
            if( !popup )
            {
                Message?.Invoke( gw.ResourceTranslator.aajr("general.trading.canceledByUser") );
                return submitOrderParameters;
            }

            // The session check runs after confirmation: the first session must be in
            // SessionState.A, and an empty session list passes.
            if( be.ServiceHub.Context.axos.agoj.Count > 0 && be.ServiceHub.Context.axos.agoj[ 0 ].azkb != SessionState.A )
            {
                gl.bmf.yuf(gw.ResourceTranslator.aajr("panel.watchlist.cell.disconnected"), (string)null);
                return submitOrderParameters;
            }

            Message?.Invoke( gw.ResourceTranslator.aajr("general.trading.preparingRequest") );

            // Completed(true) is raised before any request is built, even if every account is
            // later skipped.
            Completed?.Invoke( true );

            // The group decision uses only the first account's group.
            submitOrderParameters.IsGroupOrder = accounts.Count > 0 && accounts[ 0 ].anby != null;

            // Group orders share one random client seed across all their requests; other orders
            // use -1.
            int clientSeed = -1;
            if( submitOrderParameters.IsGroupOrder )
            {
                clientSeed = new Random().Next();
            }

            for( int i = 0 ; i < accounts.Count ; i++ )
            {
                // Accounts marked ancf by PrepareAccounts are skipped without a message.
                if( !accounts[ i ].ancf )
                {
                    Account acc = cache.axsl.ywYB(accounts[i].anbx);

                    if( acc == null )
                    {
                        gl.bmf.yuf(gw.ResourceTranslator.aajr("general.trading.unknownAccount"), gw.ResourceTranslator.aajr("general.trading.tradeOperationError"),
                            gl.bmi.OK, gl.bmj.Warning, true, (object)null, (string)null, true);
                        continue;
                    }

                    // One request is built per instrument entry of the account. The route is the
                    // account's ancg when set, else the entry's own RouteId when the instrument
                    // has a route, else the instrument's RouteId (-1). Example: ancg -1 and
                    // instrument route 5 take the entry's route.
                    foreach( var kvp in accounts[ i ].ancb )
                    {
                        int routeId = instrument.RouteId;
                        if( accounts[ i ].ancg != -1 )
                        {
                            routeId = accounts[ i ].ancg;
                        }
                        else if( instrument.RouteId != -1 )
                        {
                            routeId = kvp.Key.RouteId;
                        }

                        // Once any account has more than one entry the flag stays true, which
                        // disables the per-request callback and sends via SubmitGroup.
                        submitOrderParameters.HasMultipleInstruments |= (accounts[ i ].ancb.Count > 1);

                        // The side comes from ancd only when it is positive; 0 or negative keeps
                        // this.Side.
                        int distribution = this.Side;
                        InstrumentDescription desc = kvp.Key;

                        // Quantities are taken as absolute values, so a negative andv of -3
                        // becomes 3.
                        double disclosedQty = 0;
                        double stopQty = 0;
                        if( accounts[ i ].ancb.ContainsKey( desc ) )
                        {
                            disclosedQty = Math.Abs( accounts[ i ].ancb[ desc ].andv );
                            stopQty = Math.Abs( accounts[ i ].ancb[ desc ].andw );

                            if( accounts[ i ].ancd.ContainsKey( desc ) )
                            {
                                if( accounts[ i ].ancd[ desc ] > 0 )
                                {
                                    distribution = accounts[ i ].ancd[ desc ];
                                }
                            }
                        }

                        // The expiry is kept only for 11003 and 11005; a per-account ancc entry
                        // replaces both time in force and expiry.
                        int timeInForce = this.TimeInForce;
                        DateTime expDate = DateTime.MinValue;

                        switch( timeInForce )
                        {
                            case 11003:
                            case 11005:
                                expDate = this.ExpireDate;
                                break;
                            default:
                                break;
                        }
                        if( accounts[ i ].ancc.ContainsKey( desc ) )
                        {
                            timeInForce = accounts[ i ].ancc[ desc ].anbv;
                            expDate = accounts[ i ].ancc[ desc ].anbw;
                        }

                        // A zero quantity shows a warning for that account and skips this request,
                        // while other accounts continue.
                        if( disclosedQty == 0 )
                        {
                            gl.bmf.yuf(
                                gw.ResourceTranslator.aajr("general.trading.account") + " " + acc.ToString() + "\n" +
                                    gw.ResourceTranslator.aajr("general.trading.illegalAmount"),
                                gw.ResourceTranslator.aajr("general.trading.tradeOperationError"), gl.bmi.OK, gl.bmj.Warning,
                                true, (object)null, (string)null, true);
                            continue;
                        }

                        Instrument instr = cache.axsq.GetByDescription(desc);

                        // For order type 10031 with zero offset, Price is overwritten from each
                        // instrument's quote for the chosen side, so after the loop it holds the
                        // last computed value.
                        if( OrderType == 10031 && LimitOffset == 0 )
                        {
                            Price = GetMarketPrice(instr, distribution, acc, QuoteValid.ValidForMarket);
                        }

                        // A per-account ance entry replaces ProductKind for this instrument.
                        ProductType productType = ProductKind;
                        if( accounts[ i ].ance.ContainsKey( desc ) )
                        {
                            productType = accounts[ i ].ance[ desc ];
                        }

                        // Only plain single-instrument orders get OnOrderResult here; group and
                        // multi-instrument requests get it in SubmitGroup.
                        ab.bvi order = acc.DataCache.axrd.amhl(
                            instr, distribution, disclosedQty, Price, StopPrice, timeInForce, OrderType, acc, routeId, SequenceNumber,
                            Note, string.Empty, string.IsNullOrEmpty( ExternalId ) ? "-1" : ExternalId, clientSeed, OrderFlags, expDate,
                            false, Hidden, Origin, Condition, stopQty,
                            submitOrderParameters.IsGroupOrder || submitOrderParameters.HasMultipleInstruments ? null : new fe.caq( OnOrderResult ),
                            ExtraOptions, AdditionalData, AdvancedOptions, productType, UserTag, MaxVisibleQuantity, Reference, TrailingStopPrice,
                            null, confirmationRequest, null, Flags, null );

                        submitOrderParameters.Orders.Add( order );

                        // The processing message is raised per request when there is only one
                        // account.
                        if( accounts.Count == 1 )
                        {
                            Message?.Invoke( gw.ResourceTranslator.aajr("general.trading.processingRequset") );
                        }
                    }
                }
            }

            return submitOrderParameters;
        }


        /// <summary>
        /// Sends one market-priced request per row as individual transactions. Connection and
        /// session checks come first. Each request uses the row's side, type, time in force and
        /// amount (also used as stop quantity), a NaN stop price, the instrument's route, an expiry
        /// from Utils.abgk and one shared random seed. Returns true once the background send is
        /// started.
        /// </summary>
        public bool SendOrders( object owner, Instrument instrument, List< dz.bxb > orderDataInfoList )
        {
            if( be.ServiceHub.Context.axos.azln )
            {
                gl.bmf.yuf(gw.ResourceTranslator.aajr("panel.watchlist.cell.disconnected"), (string)null);
                return false;
            }

            if( be.ServiceHub.Context.axos.agoj.Count > 0 && be.ServiceHub.Context.axos.agoj[ 0 ].azkb != SessionState.A )
            {
                gl.bmf.yuf(gw.ResourceTranslator.aajr("panel.watchlist.cell.disconnected"), (string)null);
                return false;
            }

            List< ab.bvi > orderParamsCollection = new List< ab.bvi >();

            var random = new Random();
            int clientSeed = random.Next();

            for( int i = 0 ; i < orderDataInfoList.Count ; i++ )
            {
                var itemData = orderDataInfoList[i];
                am.cif strategyRow = itemData.azed;
                Account account = itemData.azea;
                int orderType = (int)strategyRow.bahc;
                int routeId = instrument.RouteId;
                int side = strategyRow.bahd;
                double amount = strategyRow.bahb;
                double stopQty = strategyRow.bahb;
                int timeInForce = strategyRow.bahf;
                DateTime expDate = Utils.abgk( (int)strategyRow.bahc, Utils.aazf, Utils.aazg, Utils.aazh, instrument );
                ProductType productType = itemData.azec;

                // The price comes from the instrument's quote for the row's side and account and
                // can be NaN without a quote.
                double price = GetMarketPrice( instrument, side, account, QuoteValid.ValidForMarket );
                ab.bvi order = account.DataCache.axrd.amhl(instrument,
                    side, amount, price, double.NaN,
                    timeInForce, orderType, account, routeId, SequenceNumber,
                    Note, string.Empty,
                    string.IsNullOrEmpty( ExternalId ) ? "-1" : ExternalId,
                    clientSeed, OrderFlags, expDate,
                    false, false, Origin, Condition, stopQty,
                    null, null, AdditionalData, null, productType, null,
                    null, null, null, null, null, null, null, null);

                orderParamsCollection.Add( order );
            }

            // SubmitGroup sends through the first row's account login only; a null row or account
            // gives a null login.
            var accounts = new List< crm >()
            {
                new crm( orderDataInfoList.FirstOrDefault()?.azea?.AccountLogin, null, -1 )
            };

            Task.Run( () => SubmitGroup( accounts, orderParamsCollection, false ) );

            return true;
        }

        /// <summary>
        /// Rebuilds confirmationData from the current properties. It returns false, leaving the
        /// data null, without an instrument or account, or when order type 10031 with zero offset
        /// on a non-index instrument still has a NaN price and a price is required.
        /// </summary>
        public bool Prepare( be.bfb sessionSettings, bool priceRequired = true )
        {
            // Prepare for filling new data 
            // This would prevent from using expired or useless data really well
            confirmationData = null;

            Instrument instrument = Instrument;

            if( instrument == null )
                return false;

            Account acc = GetAccount();

            if( acc == null )
                return false;

            // For 10031 Price is always refreshed from the current quote, even when priceRequired
            // is false.
            if( OrderType == 10031 )
                Price = GetMarketPrice( instrument, Side, acc, QuoteValid.ValidForMarket );

            if( priceRequired && OrderType == 10031 && LimitOffset == 0d
                && !cache.axss.ggUB(instrument.InstrumentDescription)
                && double.IsNaN(Price))
            {
                return false;
            }

            // Only reached after all checks, so non-null data means the last Prepare succeeded.
            confirmationData = BuildConfirmationData(instrument, sessionSettings);

            return true;
        }

        /// <summary>
        /// Copies a basket order into the properties. Prices follow the order type: 10033, 10073,
        /// 10076 and 10060 take both prices directly; 10034 derives the price with Utils.abaw;
        /// other types use the protocol adapter from vgl.aqjp, or the price alone with a NaN stop
        /// price when there is none.
        /// </summary>
        public void LoadBasketOrder( csz basketOrder )
        {
            this.AccountNames = basketOrder.bazm;
            this.Instrument = basketOrder.bazi;
            this.Side = basketOrder.bbad;
            // The quantity passes through decimal before becoming a double.
            this.Quantity = (double)(decimal)basketOrder.bazx;
            // A basket value of -1 makes DisclosedQuantity fall back to Quantity on its next read.
            this.DisclosedQuantity = basketOrder.bazy;
            if( basketOrder.antf != null )
                this.Note = basketOrder.antf;
            this.OrderType = basketOrder.bbac;

            // Non-option instruments reset LimitOffset to 0; options keep the previous value.
            if( basketOrder.bazi.InstrType != InstrumentTypeEnum.OPTIONS )
                this.LimitOffset = 0d;

            if( basketOrder.bbae == 11003 ||
                basketOrder.bbae == 11005
            )
                ExpireDate = basketOrder.bbaj;

            if( this.OrderType == 10033
             || this.OrderType == 10073
             || this.OrderType == 10076
             || this.OrderType == 10060
            )
            {
                this.Price = basketOrder.bbaa;
                this.StopPrice = basketOrder.bbab;
            }
            else if( this.OrderType == 10034 )
            {
                this.Price = (double)Utils.abaw( basketOrder.bazi, basketOrder.bazn, basketOrder.bbad, (decimal)basketOrder.bbaa, false, false);
                this.StopPrice = basketOrder.bbab;
            }
            else
            {
                cwt protocolAdapter = be.ServiceHub.Context.udb.vgl.aqjp( this.OrderType );

                if( protocolAdapter != null )
                {
                    // NaN basket prices become 0 before the decimal cast, because casting NaN to
                    // decimal throws.
                    cxe args = new cxe
                    {
                        aqjs = be.ServiceHub.Context.udb.axsl.ywYB(basketOrder.bazm),
                        aqjr = basketOrder.bazi,
                        aqju = basketOrder.bbad,
                        aqku = !double.IsNaN(basketOrder.bbaa) ? (decimal)basketOrder.bbaa : 0,
                        aqkv = !double.IsNaN(basketOrder.bbab) ? (decimal)basketOrder.bbab : 0
                    };

                    protocolAdapter.__n70cfc62705e79a59819f1376( args, out decimal m1V, out decimal? m2V );

                    this.Price = (double)m1V;
                    // A missing second adapter value gives StopPrice 0, not NaN.
                    this.StopPrice = (double)(m2V ?? 0);
                }
                else
                {
                    this.Price = basketOrder.bbaa;
                    this.StopPrice = double.NaN;
                }
            }

            this.Condition = basketOrder.bbao;
            this.TimeInForce = basketOrder.bbae;
            if( basketOrder.bbae == 11003 || basketOrder.bbae == 11005 )
                this.ExpireDate = basketOrder.bbaj;

            this.AdvancedOptions = basketOrder.antb;

            this.ProductKind = basketOrder.anut;

            // For 10070 the "Price" entry found by gw.boa.zzz in the basket's additional data
            // receives the basket price; that additional data is then assigned to AdditionalData.
            if( this.OrderType == 10070 )
            {
                gw.boa param = gw.boa.zzz(basketOrder.anuu, "Price");
                if( param != null )
                    param.ayqs = basketOrder.bbaa;
            }

            this.Flags = basketOrder.bbap;
            this.AdditionalData = basketOrder.anuu;
        }

        /// <summary>
        /// Builds one request from the current properties for the first resolved account, with
        /// client seed -1 and no callback. A null account or instrument throws here, and the expire
        /// date is passed for any time in force.
        /// </summary>
        public ab.bvi CreateOrder()
        {
            Account account = GetAccount();

            return account.DataCache.axrd.amhl(
                Instrument,
                Side,
                Quantity,
                Price,
                StopPrice,
                TimeInForce,
                OrderType,
                account,
                Instrument.RouteId,
                SequenceNumber,
                Note,
                string.Empty,
                string.IsNullOrEmpty( ExternalId ) ? "-1" : ExternalId,
                -1,
                OrderFlags,
                ExpireDate,
                false,
                false,
                Origin,
                Condition,
                DisclosedQuantity,
                null,
                ExtraOptions,
                AdditionalData,
                AdvancedOptions,
                ProductKind,
                UserTag,
                MaxVisibleQuantity,
                Reference,
                null,
                null,
                null,
                null,
                Flags,
                null
            );
        }
        #endregion

        #region Static

        /// <summary>
        /// Returns NaN without an instrument, quote or side price. Casting NaN to decimal would
        /// throw, hence the checks before the decimal round trip, which keeps at most about 15
        /// significant digits.
        /// </summary>
        public static double GetMarketPrice( Instrument ins, int m_lBuySell, Account acc, QuoteValid quoteValid = QuoteValid.Valid )
        {
            Quote1Message q = ins?.GetLastQuote(quoteValid);

            if( q == null )
            {
                return double.NaN;
            }

            double templastPrice = ( m_lBuySell == SideSell ) ? q.BidSpread(acc, ins, true) : q.AskSpread(acc, ins, true);

            if( double.IsNaN( templastPrice ) )
            {
                return double.NaN;
            }

            return Convert.ToDouble( (decimal)templastPrice );
        }

        /// <summary>
        /// Order type 10070 allows any time in force except 11004, -1, 11005, 11006 and 11007.
        /// Otherwise a null instrument or order type 0 is refused. An index is allowed only when at
        /// least one constituent route exists and every non-null route allows it; a plain
        /// instrument needs its own route. Example: routes R1 allowing and R2 refusing give false.
        /// </summary>
        public static bool IsTifAllowed( Instrument instrument, int lTif, int m_lOrdType )
        {
            if( m_lOrdType == 10070 )
                return lTif != 11004
                       && lTif != -1
                       && lTif != 11005
                       && lTif != 11006
                       && lTif != 11007;

            if( instrument == null )
                return false;

            if( m_lOrdType == 0 )
                return false;

            be.DataCache dataCache = instrument.DataCache;

            if( dataCache.axqg.axss.ggUB(instrument.InstrumentDescription) )
            {
                cvf index = instrument as cvf;

                // Invalid combination - allow only index
                if( index == null )
                    return false;

                // The set removes duplicate routes; a null route found in the lookup is added but
                // skipped in the check below.
                HashSet<Route> routs = new HashSet<Route> ();
                foreach( Instrument inst in index.apgv )
                {
                    Route _route = dataCache.axqj.egQB(inst.RouteName);
                    routs.Add(_route );
                }

                bool allowableTif = routs.Count > 0;

                foreach( var route in routs )
                {
                    if( route != null )
                        allowableTif &= route.IsAllowableTif( lTif, m_lOrdType );
                }

                return allowableTif;
            }
            else
            {
                Route route = dataCache.axqj.egQB(instrument.RouteName);

                // Invalid combination - allow only valid route
                if( route == null )
                    return false;

                return route.IsAllowableTif( lTif, m_lOrdType );
            }
        }

        #endregion

        /// <summary>
        /// Filled by PrepareSubmit; IsGroupOrder and HasMultipleInstruments can be set only inside
        /// the assembly and decide whether Submit sends directly or through SubmitGroup.
        /// </summary>
        public class SubmitParameters
        {
            public List<ab.bvi> Orders { get; set; } = new List<ab.bvi>();
            public List<crm> Accounts { get; set; } = new List<crm>();
            public bool IsGroupOrder { get; internal set; }
            public bool HasMultipleInstruments { get; internal set; }
        }
    }
}
