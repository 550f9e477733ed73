/*
 * Collects a user's edits to an existing pending order (cwg) or open position (cxk) and turns them
 * into modify, place and cancel requests. Callers set override properties whose sentinel defaults
 * (-1, null, DateTime.MinValue, "-1") make each getter fall back to the wrapped order's own value.
 * DetectChanges compares these effective values with the order and builds qwIB flags. ModifyOrder
 * or ModifyAsync then runs ModifyCore, which detects changes, may build default stop settings,
 * asks for confirmation through BuildRequest and BuildConfirmation, and runs step delegates in
 * order until one returns false. The SL/TP steps block the calling thread, polling for up to 30
 * seconds for a service callback or for a cancelled order to leave the cache.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.controls.element;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using LorbeVik.Cache.Orders;
using aa;
using ab;
using eq;
using fd;
using fe;
using gl;
using gw;

namespace OrderEditing
{
    /// <summary>
    /// One instance serves one modification at a time. It holds the wrapped order, the caller's
    /// overrides and the response text that the static step methods write into resultText.
    /// ModifyCore runs DetectChanges again on every call, so ChangeFlags always reflects the
    /// overrides as they are at that moment.
    /// </summary>
    public class OrderModifier
    {
        /// <summary>
        /// The order or position being modified. It can only be set through the constructor, every
        /// fallback getter reads it, and the Order property throws when it is null.
        /// </summary>
        private csw orderOrPosition;
        private double? slPrice;
        private double? slLimitPrice;
        /// <summary>
        /// Trigger price for the SL side. It is passed to CheckSltpPrice and to new SL placements,
        /// and the confirmation shows it.
        /// </summary>
        public TriggerPrice? SlTriggerPrice;
        private double? tpPrice;
        /// <summary>
        /// Trigger price for the TP side, used the same way as SlTriggerPrice.
        /// </summary>
        public TriggerPrice? TpTriggerPrice;
        private decimal? slLimitOffset;
        private double? trailingStopPrice;
        /// <summary>
        /// Records whether HasSlOrder was assigned. Until it is, the getter derives its answer from
        /// the position's NwEB order type instead of reading hasSlOrder.
        /// </summary>
        private bool hasSlOrderSet;
        private bool hasSlOrder;
        public readonly bool CanCorrectTrailingStop;
        /// <summary>
        /// A separate flag is needed because comment has no free sentinel. Once OrderComment is
        /// assigned, the assigned value is returned as it is, even "-1" or null.
        /// </summary>
        private bool commentSet;
        public readonly PlacedFrom ModifySource;
        /// <summary>
        /// Each step tests its own bit and returns early without it: ABAB for the order itself in
        /// ModifyPendingOrder, KAAB for SL and KQAB for TP in ModifySltp.
        /// </summary>
        public qwIB ChangeFlags;
        public Action ResetCallback;
        /// <summary>
        /// Optional. It receives translated progress texts before each request is sent; when null,
        /// no progress is reported.
        /// </summary>
        public Action<string> StatusReporter;
        /// <summary>
        /// Receives abok, which tells whether the confirmation was accepted. It is also passed on
        /// to new SL/TP placement requests.
        /// </summary>
        public bqr ConfirmationContext;
        public Action<bool> ConfirmationCallback;
        private bwm stopSettings;
        private TriggerPrice? triggerPriceOverride;
        private bool groupModify;
        private string customComment;
        public ArrayList ParameterList;
        private string extraTag;
        private int? expiryOverride;
        private string lastResult;
        /// <summary>
        /// The five allowModify flags come from LoadPermissions and are refreshed whenever
        /// GroupModify changes. DetectChanges and EffectivePrice use them to ignore fields the user
        /// may not edit.
        /// </summary>
        private bool allowModifyOrderType;
        private bool allowModifyAmount;
        private bool allowModifyPrice;
        private bool allowModifyStopPrice;
        private bool allowModifyTif;
        private short? routeCode;
        /// <summary>
        /// Mask of the changes ModifyCore may act on. By default it holds all three bits, so every
        /// detected change is reported; clearing a bit suppresses that step even when the value
        /// differs.
        /// </summary>
        private qwIB allowedChanges = qwIB.ABAB | qwIB.KAAB | qwIB.KQAB;
        /// <summary>
        /// These -1 values mean "not overridden". Each matching getter returns the order's own
        /// value while the field holds exactly -1, so -1 itself can never be submitted as an
        /// override.
        /// </summary>
        private double price = -1.0;
        private double limitPrice = -1.0;
        private decimal slOffset = -1m;
        private decimal tpOffset = -1m;
        private double currentPrice = -1.0;
        private double orderLimit = -1.0;
        private string comment = "-1";
        /// <summary>
        /// Last service response text. ModifyPendingOrder and the SL/TP callback write it, and
        /// ModifyCore returns it.
        /// </summary>
        private string resultText = "";
        private int orderType = -1;
        private int timeInForce = -1;
        private long goodTillTicks = -1L;
        private DateTime expiryTime = DateTime.MinValue;
        private int orderSide = -1;
        /// <summary>
        /// When true, Confirm shows a dialog if there is request text or Utils.aare is set. When
        /// false, the change is treated as accepted without asking.
        /// </summary>
        private bool confirmRequired = true;
        private rwIB orderRulesAccess = new rwIB();

        /// <summary>
        /// Reads the correct-trailing-stop permission once and copies an existing trigger price
        /// from a pending order (cwg.apze). It then loads edit permissions for the non-group case;
        /// setting GroupModify later reloads them.
        /// </summary>
        public OrderModifier(csw ordPos, PlacedFrom modifyFrom)
        {
            this.orderOrPosition = ordPos;
            this.ModifySource = modifyFrom;
            this.ParameterList = new ArrayList();
            CanCorrectTrailingStop = Order.baxs.axqe.IsAllowed("ALLOW_CORRECT_SL_TRAILING_STOP");
            cwg cwg = ordPos as cwg;
            if (cwg != null)
            {
                this.TriggerPriceOverride = cwg.apze;
            }
            this.LoadPermissions();
        }

        public qwIB AllowedChanges
        {
            get
            {
                return this.allowedChanges;
            }
            set
            {
                this.allowedChanges = value;
            }
        }

        /// <summary>
        /// Guarded accessor used by most getters. A null order surfaces here as an exception, which
        /// ModifyCore turns into an error string.
        /// </summary>
        public csw Order
        {
            get
            {
                if (this.orderOrPosition == null)
                {
                    throw new Exception("Order not found");
                }
                return this.orderOrPosition;
            }
        }

        /// <summary>
        /// Price to submit. Without price permission, the rounded original price is returned and
        /// any override is ignored. Otherwise a set override wins. Failing that, a pending order
        /// gives baxy, converted through Utils.abaw when OrderType is 10034, a position gives baxy,
        /// and any other object gives NaN.
        /// </summary>
        public double EffectivePrice
        {
            get
            {
                if (!this.allowModifyPrice)
                {
                    return this.OriginalPrice;
                }
                if (this.price != (-1.0))
                {
                    return this.price;
                }
                cwg cwg = this.Order as cwg;
                if (cwg != null)
                {
                    if (this.OrderType == 10034)
                        return (double)Utils.abaw(this.Instrument, this.Order.baxu, this.OrderSide, cwg.baxy);
                    return (double)cwg.baxy;
                }
                cxk cxk = this.Order as cxk;
                if (cxk != null)
                {
                    return (double)cxk.baxy;
                }
                return double.NaN;
            }
            set
            {
                // The override is also written into the "Tr. Stop Price" entry of ParameterList,
                // but only when the wrapped order's own bbim is 10034. That keeps the entry and
                // the override at the same value.
                this.price = value;
                cwg cwg = this.orderOrPosition as cwg;
                if (cwg != null && cwg.bbim == 10034 && this.ParameterList != null)
                {
                    boa boa = boa.zzz(this.ParameterList, "Tr. Stop Price");
                    if (boa != null)
                    {
                        boa.ayqs = this.price;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the override, else the pending order's bbit, else 0.0 for positions. Unlike
        /// EffectivePrice it ignores the allowModifyStopPrice flag; DetectChanges applies that flag
        /// instead.
        /// </summary>
        public double EffectiveLimitPrice
        {
            get
            {
                if (this.limitPrice != (-1.0))
                {
                    return this.limitPrice;
                }
                cwg cwg = this.Order as cwg;
                if (cwg != null)
                {
                    return (double)cwg.bbit;
                }
                return 0.0;
            }
            set
            {
                this.limitPrice = value;
            }
        }

        /// <summary>
        /// A set SlOffset takes precedence. The price is then derived through CalculateSlFromOffset
        /// on every read, so it follows later changes to the order price. HasSlOrder only ever sees
        /// the stored slPrice.
        /// </summary>
        public double? SlPrice
        {
            get
            {
                if (this.SlOffset != (-1m))
                {
                    return new double?(this.CalculateSlFromOffset(false));
                }
                return this.slPrice;
            }
            set
            {
                this.slPrice = value;
            }
        }

        /// <summary>
        /// Same pattern as SlPrice, driven by SlLimitOffset. A non-null SlLimitOffset makes
        /// CalculateSlFromOffset use it in place of SlOffset.
        /// </summary>
        public double? SlLimitPrice
        {
            get
            {
                if (this.SlLimitOffset != null)
                {
                    return new double?(this.CalculateSlFromOffset(true));
                }
                return this.slLimitPrice;
            }
            set
            {
                this.slLimitPrice = value;
            }
        }

        /// <summary>
        /// A TpOffset other than -1 derives the price through CalculateTpFromOffset on every read;
        /// otherwise the stored value is returned.
        /// </summary>
        public double? TpPrice
        {
            get
            {
                if (this.TpOffset != (-1m))
                {
                    return new double?(this.CalculateTpFromOffset());
                }
                return this.tpPrice;
            }
            set
            {
                this.tpPrice = value;
            }
        }

        /// <summary>
        /// The offsets are write-only from outside. For the SL and TP offsets, -1 means unset; the
        /// SL limit offset uses null for that.
        /// </summary>
        public decimal SlOffset
        {
            private get
            {
                return this.slOffset;
            }
            set
            {
                this.slOffset = value;
            }
        }

        public decimal? SlLimitOffset
        {
            private get
            {
                return this.slLimitOffset;
            }
            set
            {
                this.slLimitOffset = value;
            }
        }

        public decimal TpOffset
        {
            private get
            {
                return this.tpOffset;
            }
            set
            {
                this.tpOffset = value;
            }
        }

        /// <summary>
        /// An assignment is silently dropped unless the FUNCTION_TRAILING_STOP_BY_PRICE rule is
        /// allowed, so the value can stay null after a set.
        /// </summary>
        public double? TrailingStopPrice
        {
            get
            {
                return this.trailingStopPrice;
            }
            set
            {
                if (Rules.isAllowedRule("FUNCTION_TRAILING_STOP_BY_PRICE", null))
                {
                    this.trailingStopPrice = value;
                }
            }
        }

        /// <summary>
        /// False whenever no stored SL price exists, whatever the flag says. With a stored price,
        /// an explicit assignment wins. Otherwise it is true only for a position whose NwEB order
        /// has bbim 10034; for pending orders it is false, because the cxk cast yields null.
        /// </summary>
        public bool HasSlOrder
        {
            get
            {
                return this.slPrice == null ? false : (!this.hasSlOrderSet ? (this.orderOrPosition as cxk)?.NwEB?.bbim == 10034 : this.hasSlOrder);
            }
            set
            {
                this.hasSlOrderSet = true;
                this.hasSlOrder = value;
            }
        }

        /// <summary>
        /// Returns the override or the order's baxx. This is the value ModifySltp passes as the
        /// amount, and the confirmation multiplies it by LotSize.
        /// </summary>
        public double CurrentPrice
        {
            get
            {
                return (this.currentPrice == (-1.0)) ? this.orderOrPosition.baxx : this.currentPrice;
            }
            set
            {
                this.currentPrice = value;
            }
        }

        /// <summary>
        /// Returns the override, else the pending order's bbjb, else -1.0 for positions. For a
        /// position without an override, BuildRequest and ModifySltp therefore receive -1.0.
        /// </summary>
        public double OrderLimit
        {
            get
            {
                if (this.orderLimit != (-1.0))
                {
                    return this.orderLimit;
                }
                cwg cwg = this.orderOrPosition as cwg;
                if (cwg != null)
                {
                    return cwg.bbjb;
                }
                return -1.0;
            }
            set
            {
                this.orderLimit = value;
            }
        }

        /// <summary>
        /// After an assignment, the assigned value is returned. Otherwise a pending order yields
        /// bbiz when it is non-empty, else bbiy, and positions yield "-1". DetectChanges compares
        /// this value against bbiy only, so for an order whose non-empty bbiz differs from bbiy,
        /// the default value is reported as a change.
        /// </summary>
        public string OrderComment
        {
            get
            {
                if (this.commentSet)
                {
                    return this.comment;
                }
                cwg cwg = this.Order as cwg;
                if (cwg != null)
                {
                    if (!string.IsNullOrEmpty(cwg.bbiz))
                    {
                        return cwg.bbiz;
                    }
                    return cwg.bbiy;
                }
                return "-1";
            }
            set
            {
                this.commentSet = true;
                this.comment = value;
            }
        }

        /// <summary>
        /// True when CalculateOrderPrice replaced the computed order price with the market quote.
        /// It is recomputed on every read, and when there is no last quote no replacement takes
        /// place.
        /// </summary>
        public bool IsAggressive
        {
            get
            {
                bool flag;
                double num;
                double num2;
                this.CalculateOrderPrice(true, out num, out num2, out flag);
                return flag;
            }
        }

        /// <summary>
        /// The assignment also copies the pending order's existing SL and TP trigger prices (apzf,
        /// apzg) into the new object when the order has them. This overwrites any afch/afcj values
        /// already set on it.
        /// </summary>
        public bwm StopSettings
        {
            get
            {
                return this.stopSettings;
            }
            set
            {
                this.stopSettings = value;
                cwg cwg = this.orderOrPosition as cwg;
                if (cwg != null)
                {
                    if (cwg.HasSL)
                    {
                        this.stopSettings.afch = cwg.apzf;
                    }
                    if (cwg.HasTP)
                    {
                        this.stopSettings.afcj = cwg.apzg;
                    }
                }
            }
        }

        /// <summary>
        /// Falls back to ProductType.General when there is no order.
        /// </summary>
        public ProductType ProductKind
        {
            get
            {
                return this.orderOrPosition?.anpe ?? ProductType.General;
            }
        }

        /// <summary>
        /// Set from the pending order in the constructor, and during SL/TP modification from the
        /// existing child order. BuildConfirmation uses it when the order has no apze of its own.
        /// </summary>
        public TriggerPrice? TriggerPriceOverride
        {
            get
            {
                return this.triggerPriceOverride;
            }
            private set
            {
                this.triggerPriceOverride = value;
            }
        }

        /// <summary>
        /// Makes the steps act on every order or position that shares the wrapped order's bayg. The
        /// setter reloads permissions because whg receives the group flag.
        /// </summary>
        public bool GroupModify
        {
            get
            {
                return this.groupModify;
            }
            set
            {
                this.groupModify = value;
                this.LoadPermissions();
            }
        }

        public string CustomComment
        {
            get
            {
                return this.customComment;
            }
            set
            {
                this.customComment = value;
            }
        }

        /// <summary>
        /// True in three cases: the stop settings put both SL and TP into non-zero modes (ignored
        /// when azck is set, and TP counts only when azcn is not set), the order type is 10076 or
        /// 10034, or the pending order itself has non-zero bbif and bbie. Offset-based orders skip
        /// default stop settings and the position price warnings.
        /// </summary>
        private bool IsOffsetBased
        {
            get
            {
                if (this.StopSettings != null && !this.StopSettings.azck)
                {
                    bool slInOffset = this.StopSettings.afci != 0;
                    bool tpInOffset = !this.StopSettings.azcn && this.StopSettings.afck != 0;
                    if (slInOffset && tpInOffset)
                    {
                        return true;
                    }
                }
                if (this.OrderType == 10076 || this.OrderType == 10034)
                {
                    return true;
                }
                cwg cwg = this.Order as cwg;
                return cwg != null && cwg.bbif != 0 && cwg.bbie != 0;
            }
        }

        /// <summary>
        /// Price of the unmodified order, which is baxy for either kind. A pending order of type
        /// 10034 instead uses the distance |baxy - apzc|; for example, 1.2050 and 1.2000 give
        /// 0.0050. The value is rounded with anou.roundPrice when anou exists, and it stays NaN for
        /// objects of neither kind.
        /// </summary>
        private double OriginalPrice
        {
            get
            {
                double num = double.NaN;
                cwg cwg = this.Order as cwg;
                if (cwg != null)
                {
                    num = (double)cwg.baxy;
                }
                else
                {
                    cxk cxk = this.Order as cxk;
                    if (cxk != null)
                    {
                        num = (double)cxk.baxy;
                    }
                }
                if (cwg != null && cwg.bbim == 10034)
                {
                    num = Math.Abs((double)(cwg.baxy - cwg.apzc));
                }
                num = ((this.orderOrPosition.anou != null) ? this.orderOrPosition.anou.roundPrice(num) : num);
                return num;
            }
        }

        /// <summary>
        /// Re-evaluated on every read, so a permission change takes effect immediately.
        /// </summary>
        public bool IsTrailingSltpInOffset
        {
            get
            {
                return be.ServiceHub.Context.udb.vmb("FUNCTION_TRAILING_SLTP_INOFFSET", (Account)null);
            }
        }

        /// <summary>
        /// ModifySltp uses this to decide whether an existing child order receives the modifier's
        /// amount and limit or keeps its own.
        /// </summary>
        private bool AmountModifiable
        {
            get
            {
                return this.allowModifyAmount;
            }
        }

        /// <summary>
        /// Returns the internal override, else the order's bayz. Only the pending-order
        /// confirmation reads it.
        /// </summary>
        public short? RouteCode
        {
            get
            {
                return this.routeCode ?? this.orderOrPosition.bayz;
            }
            internal set
            {
                this.routeCode = value;
            }
        }

        /// <summary>
        /// Runs the same blocking ModifyOrder on a thread-pool task, so the polling waits in the
        /// SL/TP steps do not hold the caller's thread. Failures still arrive as error strings,
        /// because ModifyCore catches exceptions.
        /// </summary>
        public async Task<string> ModifyAsync()
        {
            return await Task<string>.Factory.StartNew(this.RunModify);
        }

        /// <summary>
        /// Synchronous entry point. It returns the service response text or an "&lt;error
        /// code&gt;...&lt;/error code&gt;" string.
        /// </summary>
        public string ModifyOrder()
        {
            return OrderModifier.ModifyCore(this);
        }

        /// <summary>
        /// Packs the effective values into a btk and lets adtg format them together with
        /// ParameterList. The text is stored in LastResult, shown by Confirm and later passed to
        /// the pending-order modify request. SL and TP prices that are null or -1 go in as 0.0, and
        /// aywg/aywh flag which of them are real. For order type 10073 the limit field repeats the
        /// price instead of the limit price.
        /// </summary>
        public string BuildRequest()
        {
            btk request = new btk
            {
                ayvu = this.Order.baxr,
                ayvw = this.Order.baxu,
                ayvx = this.OrderSide,
                ayvy = this.OrderType
            };
            request.ayvz = (this.TpPrice != null && this.TpPrice.Value != -1.0) ? this.TpPrice.Value : 0.0;
            request.aywb = (this.SlPrice != null && this.SlPrice.Value != -1.0) ? this.SlPrice.Value : 0.0;
            request.aywc = new double?((this.SlLimitPrice != null && this.SlLimitPrice.Value != -1.0) ? this.SlLimitPrice.Value : 0.0);
            request.aywe = true;
            request.aywg = this.SlPrice != null && this.SlPrice.Value != -1.0;
            request.aywh = this.TpPrice != null && this.TpPrice.Value != -1.0;
            request.aywf = (this.Order is cxk);
            request.aywl = this.CurrentPrice;
            // Unlike EffectivePrice, this uses a set override even when price edits are not
            // permitted.
            request.aywm = ((this.price != (-1.0)) ? this.price : this.EffectivePrice);
            request.aywn = ((this.OrderType == 10073) ? ((this.price != (-1.0)) ? this.price : this.EffectivePrice) : ((this.limitPrice != (-1.0)) ? this.limitPrice : this.EffectiveLimitPrice));
            request.aywo = this.OrderLimit;
            request.aywp = this.Order.IsActivatedLimit;
            string text = request.adtg(true, null, this.ParameterList, null);
            this.LastResult = text;
            return text;
        }

        /// <summary>
        /// Positions always report 10031 and ignore any override. Pending orders report the
        /// override or their bbim, and any other object also reports 10031.
        /// </summary>
        public int OrderType
        {
            get
            {
                if (this.Order is cxk)
                {
                    return 10031;
                }
                cwg cwg = this.Order as cwg;
                if (cwg != null)
                {
                    if (this.orderType == (-1))
                    {
                        return cwg.bbim;
                    }
                    return this.orderType;
                }
                else
                {
                    return 10031;
                }
            }
            set
            {
                this.orderType = value;
            }
        }

        /// <summary>
        /// Returns the override, else the pending order's bbiu, else 0 for positions.
        /// </summary>
        public int TimeInForce
        {
            get
            {
                if (this.timeInForce != (-1))
                {
                    return this.timeInForce;
                }
                cwg cwg = this.orderOrPosition as cwg;
                if (cwg != null)
                {
                    return cwg.bbiu;
                }
                return 0;
            }
            set
            {
                this.timeInForce = value;
            }
        }

        /// <summary>
        /// An unset value reads as 0. DetectChanges checks the raw field, so an unset value never
        /// counts as a change for positions.
        /// </summary>
        public long GoodTillTicks
        {
            get
            {
                if (this.goodTillTicks == (-1L))
                {
                    return 0L;
                }
                return this.goodTillTicks;
            }
            set
            {
                this.goodTillTicks = value;
            }
        }

        /// <summary>
        /// Returns the override, else the pending order's bbiv, else DateTime.MinValue.
        /// </summary>
        public DateTime ExpiryTime
        {
            get
            {
                if (this.expiryTime != DateTime.MinValue)
                {
                    return this.expiryTime;
                }
                cwg cwg = this.Order as cwg;
                if (cwg != null)
                {
                    return cwg.bbiv;
                }
                return DateTime.MinValue;
            }
            set
            {
                this.expiryTime = value;
            }
        }

        /// <summary>
        /// Returns the override or baxw. ModifySltp derives the side for SL/TP orders by flipping
        /// this value.
        /// </summary>
        public int OrderSide
        {
            get
            {
                if (this.orderSide == (-1))
                {
                    return this.orderOrPosition.baxw;
                }
                return this.orderSide;
            }
            set
            {
                this.orderSide = value;
            }
        }

        public Instrument Instrument
        {
            get
            {
                return this.Order.baxr;
            }
        }

        public bool ConfirmRequired
        {
            get
            {
                return this.confirmRequired;
            }
            set
            {
                this.confirmRequired = value;
            }
        }

        /// <summary>
        /// Its tQIB switches DetectChanges into rule mode, where uAIB and uwIB gate the SL and TP
        /// change bits.
        /// </summary>
        public rwIB OrderRulesAccess
        {
            get
            {
                return this.orderRulesAccess;
            }
            set
            {
                this.orderRulesAccess = value;
            }
        }

        public string ExtraTag
        {
            get
            {
                return this.extraTag;
            }
            set
            {
                this.extraTag = value;
            }
        }

        /// <summary>
        /// Passed to every new SL/TP placement request, in both single and group mode.
        /// </summary>
        public int? ExpiryOverride
        {
            get
            {
                return this.expiryOverride;
            }
            set
            {
                this.expiryOverride = value;
            }
        }

        public string LastResult
        {
            get
            {
                return this.lastResult;
            }
            set
            {
                this.lastResult = value;
            }
        }

        /// <summary>
        /// Order of work: detect changes, pick steps by order kind, fill in default stop settings
        /// for pending orders that have none, then confirm. Confirm throws on refusal, and every
        /// exception, from the getters or the steps, becomes an error string. The no-change message
        /// is returned only when no flag is set and no stop settings exist. Otherwise the steps run
        /// in list order, the first false result stops the rest, and resultText is returned.
        /// </summary>
        private static string ModifyCore(OrderModifier data)
        {
            string result;
            try
            {
                data.ChangeFlags = data.DetectChanges();
                List<rAIB> list = new List<rAIB>();
                // Positions get three steps: a price warning check, then SL, then TP. Each SL/TP
                // step skips itself when its change bit is missing.
                if (data.Order is cxk)
                {
                    list.Add(new rAIB(OrderModifier.ModifyPosition));
                    list.Add(new rAIB(OrderModifier.ModifySl));
                    list.Add(new rAIB(OrderModifier.ModifyTp));
                }
                else if (data.StopSettings != null)
                {
                    list.Add(new rAIB(OrderModifier.ModifyPendingOrder));
                }
                else
                {
                    // Builds stop settings from the order's own SL/TP data. Unless the order is
                    // offset-based, this path leaves StopSettings non-null, so the no-change
                    // message cannot be returned for it.
                    OrderModifier.BuildDefaultStopSettings(data);
                    list.Add(new rAIB(OrderModifier.ModifyPendingOrder));
                }
                OrderModifier.Confirm(data);
                if (data.ChangeFlags == 0 && data.StopSettings == null)
                {
                    result = "<error code>No changes in order</error code>";
                }
                else
                {
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (!list[i](data))
                        {
                            break;
                        }
                    }
                    Utils.abek(data.resultText);
                    result = data.resultText;
                }
            }
            catch (Exception ex)
            {
                result = "<error code>" + ex.Message + "</error code>";
            }
            return result;
        }

        /// <summary>
        /// Copies the pending order's SL/TP modes and values into a new bwm. When a mode is 0 and
        /// its value is a number, the value is recomputed as a price from EffectivePrice and a tick
        /// distance: SL uses bbij, the SL limit uses bbik counted from the new SL price, and TP
        /// uses bbil with the opposite sign. For side 10000 the factor is -1, so bbij 20 becomes
        /// CalculatePrice(price, -20) and the TP moves by +bbil.
        /// </summary>
        private static void BuildDefaultStopSettings(OrderModifier data)
        {
            if (!data.IsOffsetBased)
            {
                cwg cwg = data.Order as cwg;
                if (cwg != null)
                {
                    bwm bwm = new bwm
                    {
                        afci = cwg.bbie,
                        afce = cwg.bbib,
                        afcf = cwg.bbic,
                        afck = cwg.bbif,
                        afcg = cwg.bbid
                    };
                    int num = (data.orderOrPosition.baxw == 10000) ? -1 : 1;
                    if (bwm.afci == 0 && !double.IsNaN(bwm.afce))
                    {
                        bwm.afce = (double)data.Instrument.CalculatePrice(data.EffectivePrice, (decimal)(cwg.bbij * num), true);
                        if (!double.IsNaN(bwm.afcf))
                        {
                            bwm.afcf = (double)data.Instrument.CalculatePrice(bwm.afce, (decimal)(cwg.bbik * num), true);
                        }
                    }
                    if (bwm.afck == 0 && !double.IsNaN(bwm.afcg))
                    {
                        bwm.afcg = (double)data.Instrument.CalculatePrice(data.EffectivePrice, (decimal)(cwg.bbil * -num), true);
                    }
                    // Assigning through the property also pulls in the order's trigger prices.
                    data.StopSettings = bwm;
                }
            }
        }

        /// <summary>
        /// Skips sending only when the order-change bit is missing and there are no stop settings;
        /// any stop settings force a modify request. The method returns cqe.amhq's verdict on the
        /// response, which decides whether ModifyCore runs further steps.
        /// </summary>
        private static bool ModifyPendingOrder(OrderModifier data)
        {
            if ((data.ChangeFlags & qwIB.ABAB) != qwIB.ABAB && data.StopSettings == null)
            {
                return true;
            }
            string text = data.Order.baxt;
            decimal d = (decimal)data.CurrentPrice;
            decimal d2 = (decimal)data.OrderLimit;
            if (data.StatusReporter != null)
            {
                data.StatusReporter(ResourceTranslator.aajr("screen.modifyOrder.modifyingOrder"));
            }
            // In group mode the request targets the group id and sends the sums of the members'
            // baxx and bbjb; members with 1000 and 2500 send 3500. The CurrentPrice and OrderLimit
            // overrides are discarded in this case.
            if (data.GroupModify)
            {
                text = data.Order.bayg.ToString();
                List<cwg> list = be.ServiceHub.Context.udb.axst.__n1927e5d2bac9327bff0d7fc4(data.Order.bayg);
                d = default(decimal);
                d2 = default(decimal);
                for (int i = 0; i < list.Count; i++)
                {
                    d += (decimal)list[i].baxx;
                    d2 += (decimal)list[i].bbjb;
                }
            }
            bool flag = false;
            cwg cwg = data.Order as cwg;
            if (cwg != null)
            {
                // Marks the request when the pending order is itself an SL or TP order.
                flag = (cwg.IsSLOrder || cwg.IsTPOrder);
            }
            cqe orderService = data.Order.anov.axrd;
            bvj modifyOrderRequest = cqe.amgm(
                text,
                data.Order.anou,
                (double)d,
                data.OrderType,
                data.TimeInForce,
                data.EffectivePrice,
                data.EffectiveLimitPrice,
                data.OrderComment,
                data.Order.baxu,
                data.Order.baxw,
                null,
                data.ExpiryTime,
                flag,
                data.ModifySource,
                (double)d2,
                data,
                null,
                data.LastResult);
            // The response text becomes what ModifyCore returns.
            data.resultText = orderService.amgz(modifyOrderRequest).agqm;

            return cqe.amhq(data.resultText, null);
        }

        /// <summary>
        /// Sends nothing. It checks the new SL and TP against the market with CheckSltpPrice and,
        /// if any warning text results, asks the user; any answer other than agjk throws "Cancelled
        /// by user". The check is skipped when Utils.aaqc is set or the position is offset-based,
        /// and NaN prices are never checked. When it returns, the result is true.
        /// </summary>
        private static bool ModifyPosition(OrderModifier data)
        {
            bmh answer = bmh.agjk;
            if (!Utils.aaqc && !data.IsOffsetBased)
            {
                string text = "";
                if (data.SlPrice != null && !double.IsNaN(data.SlPrice.Value))
                {
                    // HasSlOrder is passed as the flag that disables the checks, so an SL of that
                    // kind never triggers a warning.
                    text += OrderModifier.CheckSltpPrice(data.Order, data.SlPrice.Value, data.SlTriggerPrice, true, data.HasSlOrder, false);
                }
                if (data.TpPrice != null && !double.IsNaN(data.TpPrice.Value))
                {
                    text += OrderModifier.CheckSltpPrice(data.Order, data.TpPrice.Value, data.TpTriggerPrice, false, false, false);
                }
                if (!string.IsNullOrEmpty(text))
                {
                    bool flag2 = false;
                    answer = bmf.yug(ResourceTranslator.aajr("general.trading.expertMode.Warning") + " " + ResourceTranslator.aajr(text) + "\n" + ResourceTranslator.aajr("general.trading.expertMode.AreYouSureContinue"), OrderParser.aago(), bmi.ahbl, ref flag2, (Instrument)null, (Account)null, (object)null, (string)null, true);
                    if (answer != bmh.agjk)
                    {
                        throw new Exception("Cancelled by user");
                    }
                }
            }
            return true;
        }

        private static bool ModifySl(OrderModifier data)
        {
            return OrderModifier.ModifySltp(SLTPOrder.SL, data);
        }

        private static bool ModifyTp(OrderModifier data)
        {
            return OrderModifier.ModifySltp(SLTPOrder.TP, data);
        }

        /// <summary>
        /// Handles one side, SL or TP. It returns true when that side's change bit is missing.
        /// Otherwise it first lets CancelSltp cancel what it selects, returns true when the new
        /// price is null because the removal is then complete, and else places or modifies the
        /// SL/TP orders. The onReplaced callback stores the response and sets done. The method then
        /// blocks in WaitForResult and returns done, so a 30-second timeout yields false and stops
        /// ModifyCore's remaining steps.
        /// </summary>
        private static bool ModifySltp(SLTPOrder orderSLTP, OrderModifier data)
        {
            bool done = false;
            caq onReplaced = delegate (car parameter)
            {
                data.resultText = parameter.agqm;
                done = true;
            };
            if ((orderSLTP == SLTPOrder.SL && (data.ChangeFlags & qwIB.KAAB) != qwIB.KAAB) || (orderSLTP == SLTPOrder.TP && (data.ChangeFlags & qwIB.KQAB) != qwIB.KQAB))
            {
                return true;
            }
            OrderModifier.CancelSltp(orderSLTP, data);
            if ((orderSLTP == SLTPOrder.SL && data.SlPrice == null) || (orderSLTP == SLTPOrder.TP && data.TpPrice == null))
            {
                return true;
            }
            if (data.StatusReporter != null)
            {
                if (orderSLTP == SLTPOrder.SL)
                {
                    data.StatusReporter(ResourceTranslator.aajr("screen.modifyOrder.settingSLOrder"));
                }
                else if (orderSLTP == SLTPOrder.TP)
                {
                    data.StatusReporter(ResourceTranslator.aajr("screen.modifyOrder.settingTPOrder"));
                }
            }
            // The SL/TP order goes on the side opposite OrderSide: 10000 and 10001 swap, and any
            // other value passes through unchanged.
            int num = data.OrderSide;
            if (data.OrderSide == 10000)
            {
                num = 10001;
            }
            else if (data.OrderSide == 10001)
            {
                num = 10000;
            }
            // A zero CurrentPrice on a pending order is replaced by baxx. The value d then decides
            // below whether an existing child order keeps its own amount.
            decimal d = (decimal)data.CurrentPrice;
            cwg cwg = data.Order as cwg;
            if (d == 0m && cwg != null)
            {
                d = (decimal)data.Order.baxx;
            }
            string text = "";
            // Users with FUNCTION_USERSADMIN send null in this argument of amhl; everyone else
            // sends an empty string.
            if (be.ServiceHub.Context.udb.vmb("FUNCTION_USERSADMIN", (Account)null))
            {
                text = null;
            }

            double num3;
            double stopPrice = 0.0;
            TriggerPrice? triggerPrice = (orderSLTP == SLTPOrder.SL) ? data.SlTriggerPrice : data.TpTriggerPrice;
            // TP uses type 10071 and SL uses 10072. An SL with a positive limit price sends the
            // limit as the price and the SL price as the stop price, and switches to 10033 only
            // when the position already has an SL order. An SL without a limit becomes 10075 when
            // HasSlOrder is true.
            int num4 = (orderSLTP == SLTPOrder.SL) ? 10072 : 10071;
            if (orderSLTP == SLTPOrder.SL)
            {
                if (data.SlLimitPrice.GetValueOrDefault() > 0.0 && data.SlLimitPrice != null)
                {
                    if (((data.Order as cxk)?.NwEB) != null)
                    {
                        num4 = 10033;
                    }
                    num3 = data.SlLimitPrice.Value;
                    stopPrice = data.SlPrice.Value;
                }
                else
                {
                    if (data.HasSlOrder)
                    {
                        num4 = 10075;
                    }
                    num3 = data.SlPrice.Value;
                }
            }
            else
            {
                num3 = data.TpPrice.Value;
            }
            cwg cwg2 = null;
            cxk cxk = data.Order as cxk;
            if (cxk != null)
            {
                cwg2 = ((orderSLTP == SLTPOrder.SL) ? cxk.NwEB : cxk.OgEB);
            }
            // Shifts an SL of the HasSlOrder kind by the change in the pending order's price. This
            // needs the permission, a type other than 10034 and a price that is not aggressive.
            // The shift is |new - old|, positive when the new price is lower and negated for sides
            // other than 10000. With old 1.2000, new 1.1990 and side 10000, the SL value grows by
            // 0.0010.
            if (cwg != null && data.CanCorrectTrailingStop && orderSLTP == SLTPOrder.SL && data.HasSlOrder && data.EffectivePrice != (double)cwg.baxy && data.OrderType != 10034 && !data.IsAggressive)
            {
                double num5 = (double)Math.Abs((decimal)data.EffectivePrice - (decimal)cwg.baxy) * ((data.EffectivePrice < (double)cwg.baxy) ? 1 : -1) * ((data.Order.baxw == 10000) ? 1 : -1);
                num3 = (double)((decimal)num3 + (decimal)num5);
            }
            // Single mode places a new request via amhl/amgw when the position has no child order
            // for this side, which is always the case for pending orders. Otherwise it modifies
            // that child via amgm/amgz.
            if (!data.GroupModify)
            {
                // The default expiry is one year after Utils.aytr. When the resolved time in force
                // is 11003, the pending order's own expiry is used instead, in local time.
                DateTime expirationDate = Utils.aytr.AddYears(1);
                int tif = OrderModifier.ResolveTimeInForce(data.Order, num4);
                if (tif == 11003 && cwg != null)
                {
                    expirationDate = cwg.bbiv.ToLocalTime();
                }
                cqe orderService = data.Order.baxs.axrd;
                if (cwg2 == null)
                {
                    bvi placeRequest = orderService.amhl(data.Order.anou, num, data.CurrentPrice, num3, stopPrice, tif, num4, data.Order.baxu, data.Order.baxz, 0L, "", text, data.Order.baxt, -1, data.ConfirmationContext, expirationDate, false, false, data.ModifySource, null, -1.0, onReplaced, null, null, null, data.ProductKind, data.ExtraTag, data.ExpiryOverride, null, data.TrailingStopPrice, null, null, triggerPrice, null, null);
                    orderService.amgw(placeRequest);
                }
                else
                {
                    data.TriggerPriceOverride = cwg2.apze;
                    // The child keeps its own baxx and bbjb unless amount edits are allowed and d
                    // is non-zero.
                    double amount = (data.AmountModifiable && d != 0m) ? ((double)d) : cwg2.baxx;
                    double limit = (data.AmountModifiable && d != 0m) ? data.OrderLimit : cwg2.bbjb;
                    bvj modifyOrderRequest = cqe.amgm(cwg2.baxt, data.Order.anou, amount, num4, cwg2.bbiu, num3, stopPrice, cwg2.bbiy, data.Order.baxu, cwg2.baxw, onReplaced, cwg2.bbiv, true, data.ModifySource, limit, data, null, null);
                    orderService.amgz(modifyOrderRequest);
                }
            }
            else
            {
                // Group mode finds members by bayg, using different cache lookups for positions
                // and orders, and only when Order.bayf is set. Otherwise the list stays empty,
                // nothing is sent, and WaitForResult runs its full 30 seconds before this step
                // returns false.
                List<csw> list = new List<csw>();
                if (data.Order.bayf)
                {
                    if (data.Order is cxk)
                    {
                        list = be.ServiceHub.Context.udb.axst.__ne8933b6692509dd26f377f77(data.Order.bayg).Cast<csw>().ToList<csw>();
                    }
                    else
                    {
                        list = be.ServiceHub.Context.udb.axst.__n1927e5d2bac9327bff0d7fc4(data.Order.bayg).Cast<csw>().ToList<csw>();
                    }
                }
                for (int i = 0; i < list.Count; i++)
                {
                    csw csw = list[i];
                    cwg sltpOrder = null;
                    cxk cxk2 = csw as cxk;
                    if (cxk2 != null)
                    {
                        sltpOrder = ((orderSLTP == SLTPOrder.SL) ? cxk2.NwEB : cxk2.OgEB);
                    }
                    // Members without anou are skipped entirely.
                    if (csw.anou != null)
                    {
                        DateTime expirationDate;
                        if (cwg == null || OrderModifier.ResolveTimeInForce(csw, num4) != 11003)
                        {
                            expirationDate = Utils.aytr.AddYears(1);
                        }
                        else
                        {
                            expirationDate = cwg.bbiv.ToLocalTime();
                        }
                        cqe orderService = csw.baxs.axrd;
                        if (sltpOrder == null)
                        {
                            // New orders for group members are sent with amount 0.0, extra tag
                            // "-1" and no trailing stop price, which differs from the single case.
                            bvi placeRequest = orderService.amhl(csw.anou, num, 0.0, num3, stopPrice, OrderModifier.ResolveTimeInForce(csw, num4), num4, csw.baxu, csw.baxz, 0L, "", text, csw.baxt, -1, data.ConfirmationContext, expirationDate, false, false, data.ModifySource, null, -1.0, onReplaced, null, null, null, data.ProductKind, "-1", data.ExpiryOverride, null, null, null, null, triggerPrice, null, null);
                            orderService.amgw(placeRequest);
                        }
                        else
                        {
                            data.TriggerPriceOverride = sltpOrder.apze;
                            bvj modifyOrderRequest = cqe.amgm(sltpOrder.baxt, csw.anou, sltpOrder.baxx, num4, sltpOrder.bbiu, num3, stopPrice, sltpOrder.bbiy, csw.baxu, sltpOrder.baxw, onReplaced, sltpOrder.bbiv, true, data.ModifySource, sltpOrder.bbjb, data, null, null);
                            orderService.amgz(modifyOrderRequest);
                        }
                    }
                }
            }
            // done may already be true if the service invoked onReplaced synchronously; the wait
            // then ends at once. In group mode the first callback ends the wait.
            OrderModifier.WaitForResult(ref done);
            return done;
        }

        /// <summary>
        /// Cancels existing SL or TP orders when the new value removes them (the position has that
        /// child and the new price is null), and always when GroupModify is set. After each cancel,
        /// act throws if the response contains "&lt;error code". Otherwise it polls the order cache
        /// every 100 ms until the cancelled id disappears or 30 seconds pass; a timeout is not
        /// treated as an error.
        /// </summary>
        private static void CancelSltp(SLTPOrder orderSLTP, OrderModifier data)
        {
            Action<string, string> act = delegate (string res, string orderId)
            {
                if (res.IndexOf("<error code") != -1)
                {
                    throw new Exception(((orderSLTP == SLTPOrder.SL) ? "SL" : "TP") + " was not cancelled");
                }
                if (string.IsNullOrEmpty(orderId))
                {
                    return;
                }
                int num = 0;
                while (true)
                {
                    cwg pending = be.ServiceHub.Context.udb.axst.__ne20cf5967873fb9dedf6909a(orderId);
                    if (num >= 30000 || pending == null)
                    {
                        break;
                    }
                    Thread.Sleep(100);
                    num += 100;
                }
            };
            cxk cxk = data.Order as cxk;
            if ((orderSLTP == SLTPOrder.SL && cxk?.NwEB != null && data.SlPrice == null) || (orderSLTP == SLTPOrder.TP && cxk?.OgEB != null && data.TpPrice == null) || data.GroupModify)
            {
                if (data.StatusReporter != null)
                {
                    if (orderSLTP == SLTPOrder.SL)
                    {
                        data.StatusReporter(ResourceTranslator.aajr("screen.modifyOrder.removingSLOrder"));
                    }
                    else
                    {
                        data.StatusReporter(ResourceTranslator.aajr("screen.modifyOrder.removingTPOrder"));
                    }
                }
                // Single mode cancels only this position's child. sltpOrder is non-null here,
                // because reaching this point without GroupModify requires that child to exist.
                if (!data.GroupModify)
                {
                    cwg sltpOrder = (orderSLTP == SLTPOrder.SL) ? cxk?.NwEB : cxk?.OgEB;
                    bvd cancelRequest = cqe.amgk(sltpOrder, null, null, data.ModifySource);
                    string agqm = data.Order.baxs.axrd.amgy(cancelRequest).agqm;
                    act(agqm, sltpOrder?.baxt);
                    return;
                }
                List<csw> list = new List<csw>();
                if (data.Order.bayf)
                {
                    if (data.Order is cxk)
                    {
                        list = be.ServiceHub.Context.udb.axst.__ne8933b6692509dd26f377f77(data.Order.bayg).Cast<csw>().ToList<csw>();
                    }
                    else
                    {
                        list = be.ServiceHub.Context.udb.axst.__n1927e5d2bac9327bff0d7fc4(data.Order.bayg).Cast<csw>().ToList<csw>();
                    }
                }
                // Only positions that report HasSL/HasTP for this side and have anou are
                // cancelled; pending orders in the group are skipped.
                foreach (csw csw in list)
                {
                    cxk cxk2 = csw as cxk;
                    if (cxk2 != null)
                    {
                        if ((orderSLTP == SLTPOrder.SL && cxk2.HasSL) || (orderSLTP == SLTPOrder.TP && cxk2.HasTP))
                        {
                            if (csw.anou != null)
                            {
                                cwg sltpOrder = (orderSLTP == SLTPOrder.SL) ? cxk2.NwEB : cxk2.OgEB;
                                bvd cancelRequest = cqe.amgk(sltpOrder, null, null, data.ModifySource);
                                string agqm = data.Order.baxs.axrd.amgy(cancelRequest).agqm;
                                act(agqm, sltpOrder?.baxt);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Picks the first time in force that the order's route allows for the given order type, in
        /// this order: 10008, the pending order's own bbiu, 10011, 10010, 11000, 11003. It returns
        /// 10008 when nothing matches, when no route is found, or when the order is null.
        /// </summary>
        public static int ResolveTimeInForce(csw ordOrPos, int orderType)
        {
            int result;
            if (ordOrPos == null)
            {
                result = 10008;
            }
            else
            {
                Route route = ordOrPos.baxs.axqj.egQB(ordOrPos.bayl);
                if (route != null)
                {
                    if (route.IsAllowableTif(10008, orderType))
                    {
                        result = 10008;
                    }
                    else
                    {
                        cwg cwg = ordOrPos as cwg;
                        if (cwg != null && route.IsAllowableTif(cwg.bbiu, orderType))
                        {
                            result = cwg.bbiu;
                        }
                        else if (route.IsAllowableTif(10011, orderType))
                        {
                            result = 10011;
                        }
                        else if (route.IsAllowableTif(10010, orderType))
                        {
                            result = 10010;
                        }
                        else if (route.IsAllowableTif(11000, orderType))
                        {
                            result = 11000;
                        }
                        else if (route.IsAllowableTif(11003, orderType))
                        {
                            result = 11003;
                        }
                        else
                        {
                            result = 10008;
                        }
                    }
                }
                else
                {
                    result = 10008;
                }
            }
            return result;
        }

        /// <summary>
        /// Returns translated warning lines, each prefixed by a newline, when a new SL or TP lies
        /// on the wrong side of the reference price. It returns null when the price is acceptable,
        /// when there is no quote valid for the market, or when ts is set. The reference is the bid
        /// or ask chosen by the trigger price, or by side when there is none (bid for 10000, ask
        /// otherwise). With isOrder, the pending order's own price replaces it.
        /// </summary>
        private static string CheckSltpPrice(csw ordOrPos, double newPrice, TriggerPrice? triggerPrice, bool sl, bool ts, bool isOrder)
        {
            Quote1Message quote = ordOrPos.baxr.GetLastQuote(QuoteValid.ValidForMarket);
            if (quote == null)
            {
                return null;
            }
            double marketPrice;
            if (triggerPrice != null)
            {
                marketPrice = (triggerPrice.Value == TriggerPrice.Bid) ? quote.BidSpread(ordOrPos.baxu, ordOrPos.anou, true) : quote.AskSpread(ordOrPos.baxu, ordOrPos.anou, true);
            }
            else
            {
                marketPrice = (ordOrPos.baxw == 10000) ? quote.BidSpread(ordOrPos.baxu, ordOrPos.anou, true) : quote.AskSpread(ordOrPos.baxu, ordOrPos.anou, true);
            }
            if (isOrder)
            {
                cwg cwg = ordOrPos as cwg;
                if (cwg != null)
                {
                    marketPrice = cwg.baxy;
                }
            }
            string text = null;
            // For side 10001 an SL must lie above the reference and a TP below it; for any other
            // side the reverse holds. An equal price also warns, and SL warnings are suppressed
            // for an activated limit. For example, side 10000 with bid 1.2050 and SL 1.2100 gives
            // the slLessBid text.
            if (!ts)
            {
                if (sl)
                {
                    if (ordOrPos.baxw == 10001)
                    {
                        if (newPrice <= marketPrice && !ordOrPos.IsActivatedLimit)
                        {
                            text = text + "\n" + ResourceTranslator.aajr(isOrder ? "panel.positions.checkSLTP.slMoreOrder" : "panel.positions.checkSLTP.slMoreAsk");
                        }
                    }
                    else if (newPrice >= marketPrice && !ordOrPos.IsActivatedLimit)
                    {
                        text = text + "\n" + ResourceTranslator.aajr(isOrder ? "panel.positions.checkSLTP.slLessOrder" : "panel.positions.checkSLTP.slLessBid");
                    }
                }
                else if (ordOrPos.baxw == 10001)
                {
                    if (newPrice >= marketPrice)
                    {
                        text = text + "\n" + ResourceTranslator.aajr(isOrder ? "panel.positions.checkSLTP.tpLessOrder" : "panel.positions.checkSLTP.tpLessMarket");
                    }
                }
                else if (newPrice <= marketPrice)
                {
                    text = text + "\n" + ResourceTranslator.aajr(isOrder ? "panel.positions.checkSLTP.tpMoreOrder" : "panel.positions.checkSLTP.tpMoreMarket");
                }
            }
            return text;
        }

        /// <summary>
        /// Sleeps in 100 ms steps until the flag turns true or 30000 ms have passed. The ref points
        /// at ModifySltp's captured local, so it sees the value the callback writes.
        /// </summary>
        private static void WaitForResult(ref bool allowNextStep)
        {
            for (int waited = 0; !allowNextStep && waited < 30000; waited += 100)
            {
                Thread.Sleep(100);
            }
        }

        /// <summary>
        /// Builds the qwIB flags from three independent checks: the order itself (ABAB), SL (KAAB)
        /// and TP (KQAB). Each bit is kept only when AllowedChanges contains it. Prices are
        /// compared after conversion to decimal, which rounds each double to 15 significant digits,
        /// so tiny binary differences do not count. When OrderRulesAccess.tQIB is set, rule mode
        /// drops the unconditional SL/TP triggers, and uAIB/uwIB can clear the SL and TP results.
        /// </summary>
        public qwIB DetectChanges()
        {
            qwIB changes = 0;
            cwg cwg = this.Order as cwg;
            cxk cxk = this.Order as cxk;
            // Starts as changed, so an object of neither kind is always reported as changed.
            bool orderChanged = true;
            if (cxk != null)
            {
                // A position counts as unchanged when side, amount and good-till time are each
                // unset or equal. The instrument is compared by reference.
                if (ReferenceEquals(cxk.baxr, this.Instrument)
                    && (this.orderSide == -1 || cxk.baxw == this.orderSide)
                    && (this.currentPrice == -1.0 || (decimal)cxk.baxx == (decimal)this.currentPrice)
                    && (this.goodTillTicks == -1L || be.ServiceHub.Context.DateNormalizer.wsc(cxk.bayd, cxk.baxs) == new DateTime(this.GoodTillTicks)))
                {
                    orderChanged = false;
                }
            }
            else if (cwg != null)
            {
                // A pending order is unchanged when every compared field matches. Amount and limit
                // are ignored without amount permission, price without price permission, and limit
                // price without stop-price permission; order type, time in force and comment are
                // always compared.
                if (((decimal)cwg.baxx == (decimal)this.CurrentPrice || !this.allowModifyAmount)
                    && ((decimal)cwg.bbjb == (decimal)this.OrderLimit || !this.allowModifyAmount)
                    && cwg.bbim == this.OrderType
                    && cwg.bbiu == this.TimeInForce
                    && (!this.allowModifyPrice || (decimal)this.OriginalPrice == (decimal)this.EffectivePrice)
                    && (!this.allowModifyStopPrice || (decimal)cwg.bbit == (decimal)this.EffectiveLimitPrice)
                    && cwg.bbiy == this.OrderComment)
                {
                    orderChanged = false;
                }
                // An explicit price on a 10034 order always counts as a change, even when it
                // equals the current value.
                if (this.OrderType == 10034 && this.price != -1.0)
                {
                    orderChanged = true;
                }
                // For time in force 11003 or 11005, an expiry override that differs from bbiv also
                // counts as a change.
                if (!orderChanged && (this.TimeInForce == 11003 || this.TimeInForce == 11005))
                {
                    if (cwg.bbiv != this.expiryTime && this.expiryTime != DateTime.MinValue)
                    {
                        orderChanged = true;
                    }
                }
            }
            bool useRules = this.OrderRulesAccess.tQIB;
            if (orderChanged && (this.AllowedChanges & qwIB.ABAB) == qwIB.ABAB)
            {
                changes |= qwIB.ABAB;
            }
            bool priceChanged = false;
            if (cwg != null)
            {
                // True when the order price changed or, for an offset-based 10033 order, the limit
                // price changed. It is only computed for pending orders.
                priceChanged = (decimal)cwg.baxy != (decimal)this.EffectivePrice || (this.IsOffsetBased && cwg.bbim == 10033 && (decimal)cwg.bbit != (decimal)this.EffectiveLimitPrice);
            }
            bool slChanged = false;
            if (!useRules && this.HasSlOrder)
            {
                slChanged = true;
            }
            // For a position with an SL child, each of these counts as a change: removing the SL,
            // a 10034 child (outside rule mode), a different SL price, or a different SL limit
            // price. The current SL is the child's bbit for type 10033 and its baxy otherwise.
            if (cxk?.NwEB != null)
            {
                if (this.SlPrice == null)
                {
                    slChanged = true;
                }
                if (!useRules && cxk.NwEB.bbim == 10034)
                {
                    slChanged = true;
                }
                if (this.SlPrice != null)
                {
                    double currentSl = cxk.NwEB.bbim == 10033 ? cxk.NwEB.bbit : cxk.NwEB.baxy;
                    if (currentSl != (double)(decimal)this.SlPrice.Value)
                    {
                        // With an SL offset, the prices may differ while the tick distance from
                        // the position's baxy still matches SlOffset; only a tick mismatch counts.
                        if (this.SlOffset != -1m)
                        {
                            if (this.Order.anou.CaclulateTicks(cxk.baxy, (decimal)currentSl - (decimal)cxk.baxy, false) != this.SlOffset)
                            {
                                slChanged = true;
                            }
                        }
                        else
                        {
                            slChanged = true;
                        }
                    }
                    // The child's baxy is compared with the new limit price directly as doubles,
                    // without the decimal conversion.
                    if (this.SlLimitPrice != null && cxk.NwEB.baxy != this.SlLimitPrice.Value)
                    {
                        slChanged = true;
                    }
                }
                if (!useRules && priceChanged)
                {
                    slChanged = true;
                }
            }
            else if (this.SlPrice != null)
            {
                // With no SL child yet, any new SL price is a change.
                slChanged = true;
            }
            bool tpChanged = false;
            // The TP checks follow the SL rules, without the 10034 and limit-price cases.
            if (cxk?.OgEB != null)
            {
                if (this.TpPrice == null)
                {
                    tpChanged = true;
                }
                if (this.TpPrice != null)
                {
                    if (cxk.OgEB.baxy != (double)(decimal)this.TpPrice.Value)
                    {
                        if (this.TpOffset != -1m)
                        {
                            if (this.Order.anou.CaclulateTicks(cxk.baxy, (decimal)cxk.OgEB.baxy - (decimal)cxk.baxy, false) != this.TpOffset)
                            {
                                tpChanged = true;
                            }
                        }
                        else
                        {
                            tpChanged = true;
                        }
                    }
                }
                if (!useRules && priceChanged)
                {
                    tpChanged = true;
                }
            }
            else if (this.TpPrice != null)
            {
                tpChanged = true;
            }
            // In rule mode, missing uAIB or uwIB rights suppress the SL or TP result regardless of
            // the checks above.
            if (useRules && !this.OrderRulesAccess.uAIB)
            {
                slChanged = false;
            }
            if (useRules && !this.OrderRulesAccess.uwIB)
            {
                tpChanged = false;
            }
            if (slChanged && (this.AllowedChanges & qwIB.KAAB) == qwIB.KAAB)
            {
                changes |= qwIB.KAAB;
            }
            if (tpChanged && (this.AllowedChanges & qwIB.KQAB) == qwIB.KQAB)
            {
                changes |= qwIB.KQAB;
            }
            return changes;
        }

        /// <summary>
        /// The dictionary must contain all five keys; a missing key throws KeyNotFoundException
        /// from the indexer, which escapes the constructor or the GroupModify setter.
        /// </summary>
        private void LoadPermissions()
        {
            Dictionary<string, bool> permissions = be.bea.whg(this.orderOrPosition, this.GroupModify);
            this.allowModifyOrderType = permissions["allowModifyOrderType"];
            this.allowModifyAmount = permissions["allowModifyAmount"];
            this.allowModifyPrice = permissions["allowModifyPrice"];
            this.allowModifyStopPrice = permissions["allowModifyStopPrice"];
            this.allowModifyTif = permissions["allowModifyTif"];
        }

        /// <summary>
        /// Computes a base order price and replaces it with the market quote in the cases below;
        /// aggressive reports whether that replacement happened. Both out prices receive the same
        /// final value. The base price depends on the type: 10033 and types with ParameterList
        /// entries (not in OrderParser.aaeu, not 10070) go through Utils.abfu, 10034 through
        /// Utils.abau, positions take baym, and everything else takes EffectivePrice.
        /// </summary>
        private void CalculateOrderPrice(bool isSL, out double currentOrderPrice, out double correctedOrderPrice, out bool aggresive)
        {
            double basePrice = this.EffectivePrice;
            double baseLimitPrice = this.EffectiveLimitPrice;
            double orderPrice;
            if (this.OrderType == 10033)
            {
                orderPrice = (double)Utils.abfu(isSL, 10033, this.orderOrPosition.baxw == 10000, 0m, 0m, (decimal)basePrice, (decimal)baseLimitPrice);
            }
            else if (this.OrderType == 10034)
            {
                orderPrice = (double)Utils.abau(this.Instrument, this.Order.baxu, this.OrderSide, (decimal)this.EffectivePrice, false);
            }
            else if (this.Order is cxk)
            {
                orderPrice = this.Order.baym;
            }
            else if (this.ParameterList != null && this.ParameterList.Count > 0 && !OrderParser.aaeu.Contains(this.OrderType) && this.OrderType != 10070)
            {
                decimal valueA;
                decimal valueB;
                Utils.abaz(this.Instrument, this.Order.baxu, this.OrderType, out valueA, out valueB);
                orderPrice = (double)Utils.abfu(isSL, this.OrderType, this.orderOrPosition.baxw == 10000, valueB, valueA, (decimal)basePrice, (decimal)baseLimitPrice);
            }
            else
            {
                orderPrice = basePrice;
            }
            double corrected = orderPrice;
            // When a quote exists, the market price is the ask for side 10000 and the bid
            // otherwise. A position then always gets the market price, while a pending order keeps
            // its own price unless one of the cases below applies.
            if (this.orderOrPosition.anou != null && this.orderOrPosition.anou.LastQuote != null)
            {
                double marketPrice = this.orderOrPosition.baxw == 10000
                    ? this.orderOrPosition.anou.LastQuote.AskSpread(this.orderOrPosition.baxu, this.orderOrPosition.anou, true)
                    : this.orderOrPosition.anou.LastQuote.BidSpread(this.orderOrPosition.baxu, this.orderOrPosition.anou, true);
                corrected = marketPrice;
                cwg cwg = this.orderOrPosition as cwg;
                if (cwg != null)
                {
                    // Replacement cases for pending orders: type 10030 above the ask for side
                    // 10000 or below the bid for 10001; types 10073/10033 below the ask for 10000
                    // or above the bid for 10001; 10034 below the ask for 10000 or above the bid
                    // for 10001. For example, side 10000, type 10030, price 1.2100 and ask 1.2050
                    // give corrected 1.2050 and aggressive true.
                    if (cwg.baxw == 10000 && cwg.bbim == 10030 && orderPrice > marketPrice)
                    {
                        corrected = marketPrice;
                    }
                    else if (cwg.baxw == 10001 && cwg.bbim == 10030 && orderPrice < marketPrice)
                    {
                        corrected = marketPrice;
                    }
                    else if (cwg.baxw == 10001 && (cwg.bbim == 10073 || cwg.bbim == 10033) && orderPrice > marketPrice)
                    {
                        corrected = marketPrice;
                    }
                    else if (cwg.baxw == 10000 && (cwg.bbim == 10073 || cwg.bbim == 10033) && orderPrice < marketPrice)
                    {
                        corrected = marketPrice;
                    }
                    else if (cwg.bbim == 10034 && ((cwg.baxw == 10000 && orderPrice < marketPrice) || (cwg.baxw == 10001 && orderPrice > marketPrice)))
                    {
                        corrected = marketPrice;
                    }
                    else if (this.orderType == 10031)
                    {
                        // This reads the orderType field, not the property, so only an explicit
                        // 10031 override lands here.
                        corrected = marketPrice;
                    }
                    else
                    {
                        corrected = orderPrice;
                    }
                }
            }
            aggresive = orderPrice != corrected;
            currentOrderPrice = corrected;
            correctedOrderPrice = corrected;
        }

        /// <summary>
        /// Turns SlOffset, or SlLimitOffset when isSLLimit is set, into a price around the
        /// corrected order price. CalculateOffset converts the signed tick count, and the result is
        /// subtracted for side 10000 and added otherwise. If CalculateOffset yields 0.0020 at
        /// 1.2000, side 10000 gives 1.1980. isSLLimit requires a non-null SlLimitOffset, which the
        /// SlLimitPrice getter ensures.
        /// </summary>
        private double CalculateSlFromOffset(bool isSLLimit)
        {
            double currentOrderPrice;
            double correctedOrderPrice;
            bool aggressive;
            this.CalculateOrderPrice(true, out currentOrderPrice, out correctedOrderPrice, out aggressive);
            decimal offset = this.Order.baxr.CalculateOffset(currentOrderPrice, (isSLLimit ? this.SlLimitOffset.Value : this.SlOffset) * (this.OrderSide == 10000 ? -1 : 1), false);
            double result = (double)offset;
            if (this.OrderSide == 10000)
            {
                result = currentOrderPrice - result;
            }
            else
            {
                result = currentOrderPrice + result;
            }
            // When the rule check for type 10034 reports whv, HasSlOrder is true and rule mode is
            // off, the raw offset is returned instead of a price.
            be.beh rulesRequest = new be.beh(new List<Account> { this.orderOrPosition.baxu }, this.orderOrPosition.baxr, 10034, this.orderOrPosition.anpe);
            rulesRequest.ayaq = true;
            if (be.bea.wfl(rulesRequest).whv && this.HasSlOrder && !this.OrderRulesAccess.tQIB)
            {
                result = (double)offset;
            }
            return result;
        }

        /// <summary>
        /// Mirrors the SL calculation with opposite signs: the offset is added for side 10000 and
        /// subtracted otherwise. An offset of 0.0030 at 1.2000 gives 1.2030 for side 10000. No rule
        /// override applies here.
        /// </summary>
        private double CalculateTpFromOffset()
        {
            double currentOrderPrice;
            double correctedOrderPrice;
            bool aggressive;
            this.CalculateOrderPrice(false, out currentOrderPrice, out correctedOrderPrice, out aggressive);
            cwg cwg = this.orderOrPosition as cwg;
            if (cwg != null && cwg.bbim == 10033)
            {
                currentOrderPrice = correctedOrderPrice;
            }
            double result = (double)this.Order.baxr.CalculateOffset(currentOrderPrice, this.TpOffset * (this.OrderSide == 10000 ? 1 : -1), false);
            if (this.OrderSide == 10000)
            {
                result = currentOrderPrice + result;
            }
            else
            {
                result = currentOrderPrice - result;
            }
            return result;
        }

        /// <summary>
        /// BuildRequest always runs first, so LastResult is refreshed even when no dialog is shown.
        /// The dialog appears only when confirmation is required and there is request text or
        /// Utils.aare is set. Utils.aare is passed by ref, so the dialog can change it for later
        /// calls. Without a dialog the answer stays agjk, meaning accepted. Both the context and
        /// the callback learn the outcome before a refusal throws "Cancelled by user".
        /// </summary>
        private static void Confirm(OrderModifier data)
        {
            bmh answer = bmh.agjk;
            string text = data.BuildRequest();
            if (data.ConfirmRequired)
            {
                if (!string.IsNullOrEmpty(text) || Utils.aare)
                {
                    string message;
                    string title;
                    if (data.Order is cxk)
                    {
                        message = ResourceTranslator.aajr("screen.confirmation.ModifyPosition.Message");
                        title = ResourceTranslator.aajr("screen.confirmation.ModifyPosition");
                    }
                    else
                    {
                        message = ResourceTranslator.aajr("screen.confirmation.ModifyOrder.Message");
                        title = ResourceTranslator.aajr("screen.confirmation.ModifyOrder");
                    }
                    answer = bmf.yuh(OrderModifier.BuildConfirmation(data).__n1cc6c975e5ea172dd1d230f8(), message, title, bmi.ahbl, ref Utils.aare, null, null, Utils.aare, text, AdvancedMessageBoxIcon.Question, "");
                }
            }
            if (data.ConfirmationContext != null)
            {
                data.ConfirmationContext.abok = answer == bmh.agjk;
            }
            if (data.ConfirmationCallback != null)
            {
                data.ConfirmationCallback(answer == bmh.agjk);
            }
            if (answer != bmh.agjk)
            {
                throw new Exception("Cancelled by user");
            }
        }

        /// <summary>
        /// Turns the effective SL/TP values into display texts, either as offsets or as prices, and
        /// fills a cwi for the confirmation dialog. Positions start from Utils.abei; pending orders
        /// start from Utils.abeg with price, limit and amount texts. Objects of neither kind yield
        /// null.
        /// </summary>
        public static cwi BuildConfirmation(OrderModifier data)
        {
            string slText = null;
            string slLimitText = null;
            string tpText = null;
            cxk cxk = data.Order as cxk;
            cwg cwg = data.Order as cwg;
            // An SL or TP counts as present when a new price is set or the position already has
            // that child.
            bool hasSl = data.SlPrice != null || cxk?.NwEB != null;
            bool hasTp = data.TpPrice != null || cxk?.OgEB != null;
            double slPrice = double.NaN;
            double? slLimitPrice = null;
            if (hasSl)
            {
                if (data.SlPrice != null)
                {
                    slPrice = data.SlPrice.Value;
                }
                else if (data.HasSlOrder)
                {
                    slPrice = cwg?.bbjp ?? 0.0;
                }
                if (data.SlLimitPrice != null || data.Order.HasStopLossLimit)
                {
                    slLimitPrice = data.SlLimitPrice ?? cxk?.NwEB?.baxy;
                }
            }
            // tpPrice is the backing field, not TpPrice, so it is NaN unless a TP price was
            // assigned directly. Offset TPs are shown through TpOffset in the offset branch below.
            double tpPrice = data.tpPrice.GetValueOrDefault(double.NaN);
            // Offset display applies only to pending orders: either the order is offset-based, or
            // the stop settings mark SL (Offset or Trailing) or TP (Offset) as an offset.
            bool offsetBased = data.IsOffsetBased && !(data.Order is cxk);
            bool slOffsetMode = !(data.Order is cxk) && data.StopSettings != null && (data.StopSettings.afci == am.cht.Offset || data.StopSettings.afci == am.cht.Trailing);
            bool tpOffsetMode = !(data.Order is cxk) && data.StopSettings != null && data.StopSettings.afck == am.cht.Offset;
            bool slAsOffset;
            bool tpAsOffset;
            // SL shown as an offset: stop-settings values win, then SlOffset, and otherwise the
            // tick distance from the Utils.abfu base price is computed. For an SL of the
            // HasSlOrder kind, slPrice is already treated as the tick count.
            if (offsetBased || slOffsetMode)
            {
                slAsOffset = true;
                decimal valueA;
                decimal valueB;
                Utils.abaz(data.Instrument, data.Order.baxu, data.OrderType, out valueA, out valueB);
                if (data.StopSettings != null && !double.IsNaN(data.StopSettings.afce))
                {
                    slText = data.Order.anou.formatOffset(data.StopSettings.afce, false, false);
                    if (!double.IsNaN(data.StopSettings.afcf))
                    {
                        slLimitText = data.Order.anou.formatOffset(data.StopSettings.afcf, false, false);
                    }
                }
                else if (data.SlOffset != -1m)
                {
                    slText = data.Instrument.formatOffset(data.SlOffset, false, true);
                    if (data.SlLimitOffset != null)
                    {
                        slLimitText = data.Instrument.formatOffset(data.SlLimitOffset.Value, false, true);
                    }
                }
                else if (hasSl && !double.IsNaN(slPrice))
                {
                    decimal basePrice = Utils.abfu(true, data.OrderType, data.OrderSide == 10000, valueB, valueA, (decimal)data.EffectivePrice, data.OrderType == 10073 ? (decimal)data.EffectivePrice : (decimal)data.EffectiveLimitPrice);
                    decimal slTicks = data.HasSlOrder ? (decimal)slPrice : data.Instrument.CaclulateTicks((double)basePrice, (decimal)slPrice - basePrice, false);
                    slText = data.Instrument.formatOffset(slTicks, data.HasSlOrder, true);
                    if (slLimitPrice != null && !data.HasSlOrder)
                    {
                        decimal limitTicks = data.Instrument.CaclulateTicks(slPrice, (decimal)(slLimitPrice.Value - slPrice), false);
                        slLimitText = data.Instrument.formatOffset(limitTicks, data.HasSlOrder, true);
                    }
                }
            }
            else
            {
                // SL shown as a price: pending orders of type 10034 and SLs of the HasSlOrder kind
                // are still shown as offsets. When stop settings exist they replace the text, and
                // they clear it when afce is NaN.
                bool isTrailingOrder = cwg != null && cwg.bbim == 10034;
                slAsOffset = isTrailingOrder || data.HasSlOrder;
                if (hasSl && !double.IsNaN(slPrice))
                {
                    if (isTrailingOrder || data.HasSlOrder)
                    {
                        if (data.SlOffset == -1m)
                        {
                            if (cxk != null)
                            {
                                if (data.TrailingStopPrice != null)
                                {
                                    slText = data.Order.anou.formatPrice(data.TrailingStopPrice.Value, true);
                                }
                                else if (data.ModifySource == PlacedFrom.CHART_VISUAL)
                                {
                                    // For a change made on the chart, the SL value is turned into
                                    // a price from baym and then back into a tick distance from
                                    // the position's baxy, with the sign set by OrderSide.
                                    decimal chartPrice = data.Order.baxr.CalculatePrice(data.Order.baym, data.OrderSide == 10000 ? -(decimal)slPrice : (decimal)slPrice, false);
                                    slText = data.Order.anou.formatOffset(data.Order.baxr.CaclulateTicks(cxk.baxy, (decimal)cxk.baxy - chartPrice, false), true, false);
                                }
                                else
                                {
                                    slText = data.Order.anou.formatOffset(slPrice, true, false);
                                }
                            }
                            else
                            {
                                slText = data.Order.anou.formatOffset(slPrice, true, false);
                            }
                        }
                        else
                        {
                            slText = data.Order.anou.formatOffset(Utils.abav(data.Instrument, data.Order.baxu, data.OrderSide, (decimal)slPrice, false), false, false);
                        }
                    }
                    else
                    {
                        slText = data.Order.anou.formatPrice(slPrice, true);
                        if (slLimitPrice != null)
                        {
                            slLimitText = data.Order.anou.formatPrice(slLimitPrice.Value, true);
                        }
                    }
                }
                if (data.StopSettings != null)
                {
                    if (!double.IsNaN(data.StopSettings.afce))
                    {
                        if (data.StopSettings.afci == am.cht.Trailing)
                        {
                            slText = data.Order.anou.formatOffset(data.StopSettings.afce, true, false);
                        }
                        else
                        {
                            slText = data.Order.anou.formatPrice(data.StopSettings.afce, true);
                            if (!double.IsNaN(data.StopSettings.afcf))
                            {
                                slLimitText = data.Order.anou.formatPrice(data.StopSettings.afcf, true);
                            }
                        }
                    }
                    else
                    {
                        slLimitText = null;
                        slText = null;
                    }
                }
            }
            // TP text follows the same priority as SL: stop-settings afcg, then TpOffset, then the
            // tick distance from the base price.
            if (offsetBased || tpOffsetMode)
            {
                tpAsOffset = true;
                decimal valueA;
                decimal valueB;
                Utils.abaz(data.Instrument, data.Order.baxu, data.OrderType, out valueA, out valueB);
                if (data.StopSettings != null && !double.IsNaN(data.StopSettings.afcg))
                {
                    tpText = data.Order.anou.formatOffset(data.StopSettings.afcg, false, false);
                }
                else if (data.TpOffset != -1m)
                {
                    tpText = data.Instrument.formatOffset(data.TpOffset, false, true);
                }
                else if (hasTp && !double.IsNaN(tpPrice))
                {
                    decimal basePrice = Utils.abfu(false, data.OrderType, data.OrderSide == 10000, valueB, valueA, (decimal)data.EffectivePrice, data.OrderType == 10073 ? (decimal)data.EffectivePrice : (decimal)data.EffectiveLimitPrice);
                    tpText = data.Instrument.formatOffset(data.Instrument.CaclulateTicks((double)basePrice, (decimal)tpPrice - basePrice, false), false, true);
                }
            }
            else
            {
                tpAsOffset = false;
                if (hasTp && !double.IsNaN(tpPrice))
                {
                    tpText = data.Order.anou.formatPrice(tpPrice, true);
                }
                if (data.StopSettings != null)
                {
                    tpText = !double.IsNaN(data.StopSettings.afcg) ? data.Order.anou.formatPrice(data.StopSettings.afcg, true) : null;
                }
            }
            if (cxk != null)
            {
                cwi confirmation = Utils.abei(cxk, data.GroupModify);
                confirmation.bbjy = data.Order;
                confirmation.bbka = slText;
                confirmation.bbkc = slLimitText;
                confirmation.bbkb = data.SlTriggerPrice;
                confirmation.bbkd = tpText;
                confirmation.bbke = data.TpTriggerPrice;
                confirmation.bbkf = data.HasSlOrder;
                // Marks the SL as an offset, except when a trailing stop price was given as a
                // price.
                confirmation.bbkg = slAsOffset && data.TrailingStopPrice == null;
                confirmation.bbkh = tpAsOffset;
                confirmation.bbki = Utils.aazt;
                return confirmation;
            }
            if (cwg != null)
            {
                string priceText;
                if (data.OrderType != 10034)
                {
                    priceText = data.Instrument.formatPrice(data.EffectivePrice, true);
                }
                else if (data.TrailingStopPrice == null)
                {
                    // For a 10034 order without a trailing stop price, the raw EffectivePrice is
                    // shown unformatted.
                    priceText = data.EffectivePrice.ToString();
                }
                else
                {
                    priceText = data.Instrument.formatPrice(data.TrailingStopPrice.Value, true);
                }
                string limitText = data.OrderType == 10073 ? data.Instrument.formatPrice(data.EffectivePrice, true) : data.Instrument.formatPrice(data.EffectiveLimitPrice, true);
                // The amount shown is CurrentPrice times LotSize unless DateNormalizer.aybk is
                // set; 3 with a lot size of 100000 shows 300000.
                double amount = data.CurrentPrice * (be.ServiceHub.Context.DateNormalizer.aybk ? 1 : data.Instrument.LotSize);
                string accountLogin = data.groupModify ? string.Empty : data.Order.baxu.AccountLogin;
                cwi confirmation = Utils.abeg(data.OrderType, data.OrderSide, amount, data.TimeInForce, priceText, limitText, accountLogin, data.Order.baxr, data.ProductKind, null, data.groupModify, null, data.TrailingStopPrice != null, null, data.RouteCode, null, null, null, null);
                confirmation.bbjy = data.Order;
                confirmation.bbka = slText;
                confirmation.bbkc = slLimitText;
                confirmation.bbkd = tpText;
                // True for HasSlOrder, or for stop settings with an SL in Trailing mode whose
                // value is not -1.
                confirmation.bbkf = data.HasSlOrder || (data.StopSettings != null && data.StopSettings.afce != -1.0 && data.StopSettings.afci == am.cht.Trailing);
                confirmation.bbkg = slAsOffset;
                confirmation.bbkh = tpAsOffset;
                confirmation.bbki = Utils.aazt;
                // The order's own trigger prices take precedence over the overrides and stop
                // settings.
                confirmation.bbjz = cwg.apze ?? data.TriggerPriceOverride;
                confirmation.bbkb = cwg.apzf ?? data.StopSettings?.afch;
                confirmation.bbke = cwg.apzg ?? data.StopSettings?.afcj;
                // Single mode identifies the order by its id; group mode identifies it by the
                // group id.
                if (!data.GroupModify)
                {
                    confirmation.aqff(OrderConfirmationParameter.OrderId, cwg.baxt);
                }
                else
                {
                    confirmation.aqff(OrderConfirmationParameter.GroupId, cwg.bayg.ToString());
                }
                return confirmation;
            }
            return null;
        }

        /// <summary>
        /// Instance method used as the task body in ModifyAsync.
        /// </summary>
        private string RunModify()
        {
            return this.ModifyOrder();
        }
    }
}
