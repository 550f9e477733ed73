/*
 * Edits an existing order or open position and sends the change requests. Edits are held in fields
 * that start at -1, MinValue, null or unset, and each getter falls back to the live order's value
 * until its field is assigned. Execute calls GetChangeFlags to work out which parts changed, asks
 * the user through Confirm, and then runs a chain of steps that stops at the first step returning
 * false. For a position the chain is an expert-mode price check followed by stop-loss and
 * take-profit steps; for any other order it is one order-body step. The protection steps may
 * cancel an existing protective order, then send create or modify requests and poll a flag that a
 * reply callback sets, for up to about 30 seconds. The permission flags come from ExerciseChecker
 * in the constructor and again whenever IsGroupModify changes; they decide which edits are read
 * and which are compared.
 */
using System;

using System.Collections;

using System.Collections.Generic;

using System.Linq;


using System.Threading;

using com.TalnoNor.Trading.util;

using com.TalnoNor.Trading.cache;

using com.TalnoNor.Trading.controls.element;

using com.TalnoNor.Trading.commons;



namespace Trading.Orders

{
    /// <summary>
    /// One instance covers one edit session on one order or position. Callers set the public edit
    /// properties, then call ExecuteModify or ModifyAsync once; the result string comes back from
    /// the reply, or as an error-code string when a step throws.
    /// </summary>
    public class OrderModifier

    {

        /// <summary>
        /// The order or position being edited, taken from the constructor. Order throws when it is
        /// null, so every getter that goes through Order fails rather than reading defaults.
        /// </summary>
        private OrderPosition orderPosition;

        /// <summary>
        /// Stays null unless the trailing-stop-by-price rule allowed the setter. BuildConfirmation
        /// prefers it over Price for order type 10034.
        /// </summary>
        private double? trailingStop;

        /// <summary>
        /// Read once in the constructor from the order's rule set, so later rule changes do not
        /// affect this instance.
        /// </summary>
        public readonly bool CanCorrectTrailingStop;

        /// <summary>
        /// Marks an explicit assignment of Comment. Once it is set, the stored text is returned
        /// even when that text is "-1", which is also the default.
        /// </summary>
        private bool commentSet;

        public readonly com.TalnoNor.Trading.util.PlacedFrom ModifyFrom;

        /// <summary>
        /// Filled by Execute from GetChangeFlags before any step runs. ModifyOrderBody,
        /// ModifyProtection and BuildConfirmation read it to skip or include work.
        /// </summary>
        public ReportFlags ChangeFlags;

        public System.Action Finished;

        /// <summary>
        /// Optional. Each step calls it with a localized progress message just before it sends a
        /// request.
        /// </summary>
        public System.Action<string> StatusReporter;

        /// <summary>
        /// Passed into create requests. Confirm sets abva on it to whether the user answered Yes.
        /// </summary>
        public bq.ConfirmationDialog Confirmation;

        /// <summary>
        /// Called by Confirm with the user's answer, even a refusal, just before Confirm throws on
        /// No.
        /// </summary>
        public System.Action<bool> ResultCallbackHandler;

        /// <summary>
        /// Starts as the order's own SlTpHolder. GetChangeFlags compares it with that holder
        /// through afqb and afqc to detect SL and TP edits, and ModifyOrderBody sends a body
        /// request whenever it is non-null.
        /// </summary>
        public at.OrderRequest SlTpSettings;

        /// <summary>
        /// Mask applied last in GetChangeFlags. A part that changed but is not in this mask is
        /// treated as unchanged, and its step is skipped.
        /// </summary>
        private ReportFlags allowedChanges = ReportFlags.Body | ReportFlags.SL | ReportFlags.TP;

        /// <summary>
        /// The value -1 here and in the next three fields means "not edited", and the getters then
        /// fall back to live values. As a result, assigning -1 on purpose reads back as no edit.
        /// </summary>
        private double price = -1;

        private double stopPrice = -1;

        private double quantity = -1;

        private double limit = -1;

        /// <summary>
        /// Unused by the getter until commentSet is true; Comment builds its default from the order
        /// instead.
        /// </summary>
        private string comment = "-1";

        /// <summary>
        /// Reply text of the last request. ModifyOrderBody writes it from the synchronous reply and
        /// ReplyHandler writes it from the callback; Execute logs it and returns it.
        /// </summary>
        private string result = "";

        /// <summary>
        /// The live price used to detect a price edit, rounded by the instrument when aoxo is
        /// present. For order type 10034 it is the distance between baxv and ReferencePrice: for
        /// example, baxv 105.5 and ReferencePrice 100 give 5.5 before rounding. Orders that are
        /// neither protective orders nor positions give NaN.
        /// </summary>
        private double OriginalPrice
        {
            get
            {
                double value = double.NaN;
                ProtectiveOrder protectiveOrder = Order as ProtectiveOrder;
                if (protectiveOrder != null)
                {
                    value = protectiveOrder.baxv;
                }
                else
                {
                    OpenPosition position = Order as OpenPosition;
                    if (position != null)
                    {
                        value = position.baxv;
                    }
                }
                if (protectiveOrder != null && protectiveOrder.OrderType == 10034)
                {
                    value = Math.Abs(protectiveOrder.baxv - protectiveOrder.ReferencePrice);
                }
                value = orderPosition.aoxo != null ? orderPosition.aoxo.roundPrice(value) : value;
                return value;
            }
        }

        public ReportFlags AllowedChanges
        {
            get
            {
                return allowedChanges;
            }
            set
            {
                allowedChanges = value;
            }
        }

        /// <summary>
        /// Every Order-based property throws "Order not found" when the constructor received null.
        /// </summary>
        public OrderPosition Order
        {
            get
            {
                if (orderPosition == null)
                {
                    throw new System.Exception("Order not found");
                }
                return orderPosition;
            }
        }

        /// <summary>
        /// Permission is checked first, so when price editing is not allowed even an assigned price
        /// is ignored and the rounded original comes back. Next comes the assigned price, then the
        /// live price. Order type 10034 converts the live value through Utils.abhk with the
        /// account, side and instrument. Any other kind of order gives NaN.
        /// </summary>
        public double Price
        {
            get
            {
                if (!allowModifyPrice)
                {
                    return OriginalPrice;
                }
                if (price != -1)
                {
                    return price;
                }
                ProtectiveOrder protectiveOrder = Order as ProtectiveOrder;
                if (protectiveOrder != null)
                {
                    if (OrderType == 10034)
                    {
                        return com.TalnoNor.Trading.util.Utils.abhk(Instrument, Order.baxr, Side, protectiveOrder.baxv);
                    }
                    return protectiveOrder.baxv;
                }
                OpenPosition position = Order as OpenPosition;
                if (position != null)
                {
                    return position.baxv;
                }
                return double.NaN;
            }
            // For a protective order of type 10034, the new value is also written into the
            // confirmation item labelled "Tr. Stop Price", if that item exists, so a confirmation
            // already built shows the edit.
            set
            {
                price = value;
                ProtectiveOrder protectiveOrder = orderPosition as ProtectiveOrder;
                if (protectiveOrder != null && protectiveOrder.OrderType == 10034 && ConfirmationItems != null)
                {
                    bq.OrderProperty property = bq.OrderProperty.aahe(ConfirmationItems, "Tr. Stop Price");
                    if (property != null)
                        property.ayng = price;
                }
            }
        }

        /// <summary>
        /// Orders that are not protective orders have no stop price, so 0.0 is returned.
        /// </summary>
        public double StopPrice
        {
            get
            {
                if (stopPrice != -1)
                {
                    return stopPrice;
                }
                ProtectiveOrder protectiveOrder = Order as ProtectiveOrder;
                if (protectiveOrder == null)
                {
                    return 0.0;
                }
                return protectiveOrder.StopLimit;
            }
            set
            {
                stopPrice = value;
            }
        }

        public double? TrailingStop
        {
            get
            {
                return trailingStop;
            }
            // The assignment is dropped silently when the trailing-stop-by-price rule is not
            // allowed, and the getter keeps returning the previous value.
            set
            {
                if (com.TalnoNor.Trading.cache.Rules.isAllowedRule("FUNCTION_TRAILING_STOP_BY_PRICE", null))
                {
                    trailingStop = value;
                }
            }
        }

        /// <summary>
        /// Falls back to the live amount baxu. For a group edit, ModifyOrderBody sums the amounts
        /// of the whole group instead of reading this value.
        /// </summary>
        public double Quantity
        {
            get
            {
                if (quantity == -1)
                {
                    return orderPosition.baxu;
                }
                return quantity;
            }
            set
            {
                quantity = value;
            }
        }

        /// <summary>
        /// Falls back to the protective order's DisclosedQuantity. Positions have no limit, so -1.0
        /// is returned for them.
        /// </summary>
        public double Limit
        {
            get
            {
                if (limit != -1)
                {
                    return limit;
                }
                ProtectiveOrder protectiveOrder = orderPosition as ProtectiveOrder;
                if (protectiveOrder != null)
                {
                    return protectiveOrder.DisclosedQuantity;
                }
                return -1.0;
            }
            set
            {
                limit = value;
            }
        }

        /// <summary>
        /// The default for a protective order is its OcoGroupId when that is not empty, otherwise
        /// BoundToOrderId. Positions get "-1". GetChangeFlags compares this value with
        /// BoundToOrderId, so a default taken from a non-empty OcoGroupId counts as a body change
        /// unless the two values match.
        /// </summary>
        public string Comment
        {
            get
            {
                if (commentSet)
                {
                    return comment;
                }
                ProtectiveOrder protectiveOrder = Order as ProtectiveOrder;
                if (protectiveOrder != null)
                {
                    if (!string.IsNullOrEmpty(protectiveOrder.OcoGroupId))
                    {
                        return protectiveOrder.OcoGroupId;
                    }
                    return protectiveOrder.BoundToOrderId;
                }
                return "-1";
            }
            set
            {
                commentSet = true;
                comment = value;
            }
        }

        public bool IsActivated
        {
            get
            {
                ProtectiveOrder protectiveOrder = Order as ProtectiveOrder;
                return protectiveOrder != null && protectiveOrder.IsProtective;
            }
        }

        /// <summary>
        /// Null for positions and plain orders. Only protective orders carry an SL/TP trigger
        /// price.
        /// </summary>
        public com.TalnoNor.Trading.commons.TriggerPrice? TriggerPriceType
        {
            get
            {
                ProtectiveOrder protectiveOrder = Order as ProtectiveOrder;
                if (protectiveOrder == null)
                {
                    return null;
                }
                return protectiveOrder.SlTpTriggerPrice;
            }
        }

        public com.TalnoNor.Trading.cache.ProductType ProductKind
        {
            get
            {
                // Null-safe: a missing order or a missing aoxy both give ProductType.General,
                // unlike the properties that throw through Order.
                return orderPosition?.aoxy ?? com.TalnoNor.Trading.cache.ProductType.General;
            }
        }

        public bool IsGroupModify
        {
            get
            {
                return isGroupModify;
            }
            // Permissions depend on the group flag, so they are recomputed on every assignment.
            set
            {
                isGroupModify = value;
                RefreshPermissions();
            }
        }

        public string ExtraInfo
        {
            get
            {
                return extraInfo;
            }
            set
            {
                extraInfo = value;
            }
        }

        public string ClientTag
        {
            get
            {
                return clientTag;
            }
            internal set
            {
                clientTag = value;
            }
        }

        /// <summary>
        /// Positions always report 10031, and any assigned value is ignored for them. A protective
        /// order reports the assigned type when one is set, else its own type. Anything else also
        /// reports 10031.
        /// </summary>
        public int OrderType
        {
            get
            {
                if (Order is OpenPosition)
                {
                    return 10031;
                }
                ProtectiveOrder protectiveOrder = Order as ProtectiveOrder;
                if (protectiveOrder != null)
                {
                    if (orderType == -1)
                    {
                        return protectiveOrder.OrderType;
                    }
                    return orderType;
                }
                return 10031;
            }
            set
            {
                orderType = value;
            }
        }

        /// <summary>
        /// An assigned value wins. Otherwise a protective order's own time in force is used, and 0
        /// for anything else.
        /// </summary>
        public int TimeInForce
        {
            get
            {
                if (timeInForce != -1)
                {
                    return timeInForce;
                }
                ProtectiveOrder protectiveOrder = orderPosition as ProtectiveOrder;
                if (protectiveOrder == null)
                {
                    return 0;
                }
                return protectiveOrder.TimeInForce;
            }
            set
            {
                timeInForce = value;
            }
        }

        public long ExpiryTicks
        {
            // The stored -1 reads as 0 here. GetChangeFlags tests the raw field, so an expiry only
            // counts as edited after an explicit assignment.
            get
            {
                if (expiryTicks == -1)
                {
                    return 0L;
                }
                return expiryTicks;
            }
            set
            {
                expiryTicks = value;
            }
        }

        public DateTime ActivationTime
        {
            // DateTime.MinValue means unset. The fallback is the protective order's ExpireTime, or
            // MinValue for positions.
            get
            {
                if (activationTime != DateTime.MinValue)
                {
                    return activationTime;
                }
                ProtectiveOrder protectiveOrder = Order as ProtectiveOrder;
                if (protectiveOrder != null)
                {
                    return protectiveOrder.ExpireTime;
                }
                return DateTime.MinValue;
            }
            set
            {
                activationTime = value;
            }
        }

        public int Side
        {
            // -1 means unset, and the live side baxt is used in that case.
            get
            {
                if (side == -1)
                {
                    return orderPosition.baxt;
                }
                return side;
            }
            set
            {
                side = value;
            }
        }

        public GAIB Instrument
        {
            get
            {
                return Order.baxo;
            }
        }

        public bool ConfirmBeforeModify
        {
            get
            {
                return confirmBeforeModify;
            }
            // Defaults to true. When it is false, Confirm shows no dialog and proceeds as if the
            // user answered Yes.
            set
            {
                confirmBeforeModify = value;
            }
        }

        public ProtectionFlags Settings
        {
            get
            {
                return settings;
            }
            set
            {
                settings = value;
            }
        }

        public string Venue
        {
            get
            {
                return venue;
            }
            set
            {
                venue = value;
            }
        }

        public int? Duration
        {
            get
            {
                return duration;
            }
            set
            {
                duration = value;
            }
        }

        public string LastResult
        {
            get
            {
                return lastResult;
            }
            set
            {
                lastResult = value;
            }
        }

        public bool? OverrideFlag
        {
            get
            {
                return overrideFlag;
            }
            set
            {
                overrideFlag = value;
            }
        }

        public bool? SlFlag
        {
            get
            {
                return slFlag;
            }
            set
            {
                slFlag = value;
            }
        }

        public bool? TpFlag
        {
            get
            {
                return tpFlag;
            }
            set
            {
                tpFlag = value;
            }
        }

        public bool IsSltpInOffsetAllowed
        {
            // Evaluated on every read, with no account, so a rule change takes effect at once.
            get
            {
                return hv.AppContext.axjs.ugo.vnw("FUNCTION_TRAILING_SLTP_INOFFSET", (com.TalnoNor.Trading.cache.Account)null);
            }
        }

        private bool CanModifyAmount
        {
            get
            {
                return allowModifyAmount;
            }
        }

        /// <summary>
        /// An assigned offset wins. Otherwise the order's own baym is used, which may also be null.
        /// </summary>
        public short? PriceOffset
        {
            get
            {
                return priceOffset ?? orderPosition.baym;
            }
            internal set
            {
                priceOffset = value;
            }
        }

        /// <summary>
        /// These fields use -1 or MinValue for "not assigned", the same way as the price and
        /// quantity fields above.
        /// </summary>
        private int orderType = -1;

        private int timeInForce = -1;

        private long expiryTicks = -1L;

        private DateTime activationTime = DateTime.MinValue;

        private int side = -1;

        private bool isGroupModify;

        private string extraInfo;

        private string clientTag;

        /// <summary>
        /// Created empty in the constructor. It is filled when BuildOrderSummary hands it to the
        /// confirmation builder, and searched by the Price setter.
        /// </summary>
        public System.Collections.ArrayList ConfirmationItems;

        private string venue;

        private int? duration;

        private string lastResult;

        private bool? overrideFlag;

        private bool confirmBeforeModify = true;

        private ProtectionFlags settings = new ProtectionFlags();

        private bool? slFlag;

        private bool? tpFlag;

        /// <summary>
        /// Set only by RefreshPermissions. The amount, price and stop-price flags gate getters and
        /// comparisons in this class.
        /// </summary>
        private bool allowModifyOrderType;

        private bool allowModifyAmount;

        private bool allowModifyPrice;

        private bool allowModifyStopPrice;

        private bool allowModifyTif;

        private short? priceOffset;

        /// <summary>
        /// SlTpSettings starts as the order's own holder, so it has a value before any edit.
        /// Permissions are read last because RefreshPermissions needs orderPosition already stored.
        /// </summary>
        public OrderModifier(OrderPosition ordPos, com.TalnoNor.Trading.util.PlacedFrom modifyFrom)
        {
            orderPosition = ordPos;
            SlTpSettings = ordPos.SlTpHolder;
            ModifyFrom = modifyFrom;
            ConfirmationItems = new System.Collections.ArrayList();
            CanCorrectTrailingStop = Order.baxp.axlk.IsAllowed("ALLOW_CORRECT_SL_TRAILING_STOP");
            RefreshPermissions();
        }

        /// <summary>
        /// Runs the whole blocking path, including the Thread.Sleep polling loops, on a
        /// task-factory thread, and returns its result string.
        /// </summary>
        public async System.Threading.Tasks.Task<string> ModifyAsync()
        {
            return await System.Threading.Tasks.Task<string>.Factory.StartNew(RunModify);
        }

        public string ExecuteModify()
        {
            return OrderModifier.Execute(this);
        }

        /// <summary>
        /// Passes the stored price when one was assigned, which bypasses the permission check in
        /// Price. For order type 10073 the price is also sent in the stop-price slot. The summary
        /// is kept in LastResult, which ModifyOrderBody later passes into its modify request.
        /// </summary>
        public string BuildOrderSummary(string warning)
        {
            string summary = new dz.ConfirmationBuilder
            {
                aysm = Order.baxo,
                ayso = Order.baxr,
                aysp = Side,
                aysq = OrderType,
                aysr = true,
                ayss = ((SlTpSettings == null) ? at.OrderRequest.ayyp : SlTpSettings),
                ayst = Order is OpenPosition,
                aysu = Quantity,
                aysv = ((price != -1.0) ? price : Price),
                aysw = ((OrderType == 10073) ? ((price != -1.0) ? price : Price) : ((stopPrice != -1.0) ? stopPrice : StopPrice)),
                aysx = Limit,
                aysy = Order.IsActivatedLimit
            }.aeet(true, null, ConfirmationItems, warning);
            LastResult = summary;
            return summary;
        }

        /// <summary>
        /// ChangeFlags are computed first because Confirm and BuildConfirmation read them. Confirm
        /// runs before the no-change test, so the dialog can appear and the call can still return
        /// the no-changes error. Any exception, including "Cancelled by user" or a failed cancel,
        /// becomes an error-code string and is not rethrown.
        /// </summary>
        private static string Execute(OrderModifier data)
        {
            try
            {
                data.ChangeFlags = data.GetChangeFlags();
                List<DataFilterHandler> list = new List<DataFilterHandler>();
                if (data.Order is OpenPosition)
                {
                    list.Add(OrderModifier.CheckExpertModeWarnings);
                    list.Add(OrderModifier.ModifyStopLoss);
                    list.Add(OrderModifier.ModifyTakeProfit);
                }
                else
                {
                    list.Add(OrderModifier.ModifyOrderBody);
                }
                OrderModifier.Confirm(data);
                // Returns early only when nothing changed and there are no SL/TP settings.
                // Non-null settings always let the steps run.
                if (data.ChangeFlags == ReportFlags.None && data.SlTpSettings == null)
                {
                    return "<error code>No changes in order</error code>";
                }
                int num = 0;
                // Steps run in list order. A step returning false stops the rest, and data.result
                // then holds whatever the last reply wrote.
                while (num < list.Count && list[num](data))
                {
                    num++;
                }
                com.TalnoNor.Trading.util.Utils.abkw(data.result);
                return data.result;
            }
            catch (System.Exception ex)
            {
                return "<error code>" + ex.Message + "</error code>";
            }
        }

        /// <summary>
        /// Skipped when no body change was found, unless SlTpSettings is set. It then sends one
        /// modify request with the merged current and edited values. Its return value is
        /// OrderFactory.anqb applied to the reply text.
        /// </summary>
        private static bool ModifyOrderBody(OrderModifier data)
        {
            if ((data.ChangeFlags & ReportFlags.Body) != ReportFlags.Body && data.SlTpSettings == null)
            {
                return true;
            }
            string orderId = data.Order.baxq;
            // Amounts are held as decimal so that sums over a group do not collect binary rounding
            // error.
            decimal d = (decimal)data.Quantity;
            decimal d2 = (decimal)data.Limit;
            data.StatusReporter?.Invoke(bq.Localizer.aaqt("screen.modifyOrder.modifyingOrder"));
            // A group edit addresses the group id and sends the total amount and total limit of
            // every order in the group. For example, orders of 100 and 50 give 150, and the edited
            // Quantity is not used.
            if (data.IsGroupModify)
            {
                orderId = data.Order.bayd.ToString();
                List<ProtectiveOrder> source = hv.AppContext.axjs.ugo.axns.__n6f0c0daacd278087c82a693c(data.Order.bayd);
                d = 0.0m;
                d2 = 0.0m;
                for (int i = 0; i < source.Count; i++)
                {
                    d += (decimal)source[i].baxu;
                    d2 += (decimal)source[i].DisclosedQuantity;
                }
            }
            bool enforceMTF = false;
            if (data.Order is ProtectiveOrder protectiveOrder)
            {
                // Protective SL or TP orders set enforceMTF on the request. Other orders send
                // false.
                enforceMTF = protectiveOrder.IsSLOrder || protectiveOrder.IsTPOrder;
            }
            ib.OrderFactory axml = data.Order.aoxp.axml;
            hr.ModifyRequest param = ib.OrderFactory.anov(orderId, data.Order.aoxo, Convert.ToDouble(d), data.OrderType, data.TimeInForce, data.Price, data.StopPrice, data.Comment, data.Order.baxr, data.Order.baxt, null, data.ActivationTime, enforceMTF, data.ModifyFrom, Convert.ToDouble(d2), data, default(double?), data.LastResult, data.ClientTag, data.OverrideFlag);
            data.result = axml.anpi(param).ahqq;
            return ib.OrderFactory.anqb(data.result, null);
        }

        /// <summary>
        /// Skipped entirely when Utils.aawq is true. Otherwise it gathers price warnings for an
        /// edited, enabled SL (passing ayys as the trailing flag) and an edited, enabled TP. When
        /// any warning text exists, it asks Yes/No and throws on anything but Yes. Whenever it
        /// returns normally it therefore returns true.
        /// </summary>
        private static bool CheckExpertModeWarnings(OrderModifier data)
        {
            hw.DialogResult answer = hw.DialogResult.Yes;
            if (!com.TalnoNor.Trading.util.Utils.aawq)
            {
                string text = "";
                at.OrderRequest slTpHolder = data.Order.SlTpHolder;
                at.OrderRequest request = data.SlTpSettings;
                if (slTpHolder.afqb(request) && request.ayyq)
                {
                    text += OrderModifier.CheckProtectionPrice(data.Order, request.afpm, request.afpp, true, request.ayys, false);
                }
                if (slTpHolder.afqc(request) && request.ayyr)
                {
                    text += OrderModifier.CheckProtectionPrice(data.Order, request.afpo, request.afpr, false, false, false);
                }
                if (!string.IsNullOrEmpty(text))
                {
                    bool dontShow = false;
                    answer = hw.Dialogs.zak(bq.Localizer.aaqt("general.trading.expertMode.Warning") + " " + bq.Localizer.aaqt(text) + "\n" + bq.Localizer.aaqt("general.trading.expertMode.AreYouSureContinue"), bq.BindingRules.aanq(), hw.DialogButtons.YesNo, ref dontShow, (GAIB)null, (com.TalnoNor.Trading.cache.Account)null, (object)null, (string)null, true);
                    if (answer != hw.DialogResult.Yes)
                    {
                        throw new System.Exception("Cancelled by user");
                    }
                }
            }

            return answer == hw.DialogResult.Yes;
        }

        private static bool ModifyStopLoss(OrderModifier data)
        {
            return OrderModifier.ModifyProtection(com.TalnoNor.Trading.cache.SLTPOrder.SL, data);
        }

        private static bool ModifyTakeProfit(OrderModifier data)
        {
            return OrderModifier.ModifyProtection(com.TalnoNor.Trading.cache.SLTPOrder.TP, data);
        }

        /// <summary>
        /// Returns true without doing anything when this kind's change flag is not set, so the
        /// chain carries on. It cancels first, and stops there when the settings remove this kind
        /// (ayyu for SL, ayyw for TP). Otherwise it creates a protective order if none exists, or
        /// modifies the existing one. It then waits on the reply flag and returns it; false after a
        /// timeout stops the chain.
        /// </summary>
        private static bool ModifyProtection(com.TalnoNor.Trading.cache.SLTPOrder orderSLTP, OrderModifier data)
        {
            ReplyHandler handler = new ReplyHandler();
            handler.Modifier = data;
            handler.ReplyReceived = false;
            ae.ResultCallback callback = new ae.ResultCallback(handler.OnReply);
            bool isSl = orderSLTP == com.TalnoNor.Trading.cache.SLTPOrder.SL;
            // && binds tighter than ||, so this reads as "SL without the SL flag, or TP without
            // the TP flag".
            if (isSl && (data.ChangeFlags & ReportFlags.SL) != ReportFlags.SL || orderSLTP == com.TalnoNor.Trading.cache.SLTPOrder.TP && (data.ChangeFlags & ReportFlags.TP) != ReportFlags.TP)
            {
                return true;
            }
            OpenPosition slTpHolder = data.Order as OpenPosition;
            at.OrderRequest slTpSettings = data.SlTpSettings;
            // Must come before the early returns below, so that a removal cancels the old order
            // even though nothing new is sent.
            OrderModifier.CancelProtection(orderSLTP, data);
            if (isSl && slTpSettings.ayyu)
            {
                return true;
            }
            if (orderSLTP == com.TalnoNor.Trading.cache.SLTPOrder.TP && slTpSettings.ayyw)
            {
                return true;
            }

            if (data.StatusReporter != null)
            {
                if (isSl)
                {
                    data.StatusReporter(bq.Localizer.aaqt("screen.modifyOrder.settingSLOrder"));
                }
                else if (orderSLTP == com.TalnoNor.Trading.cache.SLTPOrder.TP)
                {
                    data.StatusReporter(bq.Localizer.aaqt("screen.modifyOrder.settingTPOrder"));
                }
            }
            dz.SltpOrderRequest sltpRequest = OrderModifier.BuildSltpRequest(orderSLTP, data, slTpHolder);
            int sltpSide = sltpRequest.aegm;
            int sltpOrderType = sltpRequest.aegk;
            double sltpPrice = sltpRequest.aegn;
            double sltpStopPrice = sltpRequest.aego;
            int sltpTimeInForce = sltpRequest.aegl;
            // New protective orders expire one year after Utils.ayqi.
            DateTime expireTime = com.TalnoNor.Trading.util.Utils.ayqi.AddYears(1);
            decimal d = (decimal)data.Quantity;
            string warning = "";
            // Users with the users-admin rule send a null warning; everyone else sends an empty
            // string.
            if (hv.AppContext.axjs.ugo.vnw("FUNCTION_USERSADMIN", (com.TalnoNor.Trading.cache.Account)null))
            {
                warning = null;
            }
            com.TalnoNor.Trading.commons.TriggerPrice? triggerPrice = isSl ? data.SlTpSettings.afpp : data.SlTpSettings.afpr;
            bool? direct = isSl ? data.SlFlag : data.TpFlag;
            ProtectiveOrder slTpOrder = isSl ? slTpHolder.StopLoss : slTpHolder.TakeProfit;
            if (!data.IsGroupModify)
            {
                ib.OrderFactory axml = data.Order.baxp.axml;
                if (slTpOrder == null)
                {
                    hr.CreateRequest createRequest = axml.anpw(data.Order.aoxo, sltpSide, data.Quantity, sltpPrice, sltpStopPrice, sltpTimeInForce, sltpOrderType, data.Order.baxr, data.Order.baxw, 0L, "", warning, data.Order.baxq, -1, data.Confirmation, expireTime, false, false, data.ModifyFrom, null, -1.0, callback, null, null, null, data.ProductKind, data.Venue, data.Duration, null, data.TrailingStop, default(long?), null, triggerPrice, default(short?), null, default(double?), null, direct);
                    axml.anpf(createRequest);
                }
                else
                {
                    // The edited amount and limit are used only when amount edits are allowed and
                    // the amount is not zero. Otherwise the existing order's baxu and
                    // DisclosedQuantity are kept. For example, Quantity 0 keeps the old amount.
                    double amount = (data.CanModifyAmount && d != decimal.Zero) ? Convert.ToDouble(d) : slTpOrder.baxu;
                    double orderLimit = (data.CanModifyAmount && d != decimal.Zero) ? data.Limit : slTpOrder.DisclosedQuantity;
                    hr.ModifyRequest modifyRequest = ib.OrderFactory.anov(slTpOrder.baxq, slTpOrder.baxo, amount, sltpOrderType, slTpOrder.TimeInForce, sltpPrice, sltpStopPrice, slTpOrder.BoundToOrderId, slTpOrder.baxr, slTpOrder.baxt, callback, slTpOrder.ExpireTime, true, data.ModifyFrom, orderLimit, null, default(double?), null, null, slTpOrder.IsAllowOtherTrading);
                    axml.anpi(modifyRequest);
                }
            }
            else
            {
                List<OpenPosition> list = new List<OpenPosition>();
                // The list is filled only when bayc is true. Otherwise no request is sent for the
                // group, and the wait below runs until it times out.
                if (data.Order.bayc)
                {
                    list = hv.AppContext.axjs.ugo.axns.__ne280c07eb9ab7f3aeecdc592(slTpHolder.bayd);
                }
                for (int i = 0; i < list.Count; i++)
                {
                    OpenPosition position = list[i];
                    ProtectiveOrder protectiveOrder = isSl ? position.StopLoss : position.TakeProfit;
                    if (position.aoxo == null)
                    {
                        continue;
                    }
                    ib.OrderFactory factory = position.baxp.axml;
                    if (protectiveOrder == null)
                    {
                        // A group create sends amount 0.0 and venue "-1". Where the
                        // single-position call passes the request's time in force, it passes
                        // ResolveProtectionType for that position.
                        hr.CreateRequest createRequest = factory.anpw(position.aoxo, sltpSide, 0.0, sltpPrice, sltpStopPrice, OrderModifier.ResolveProtectionType(position, sltpOrderType), sltpOrderType, position.baxr, position.baxw, 0L, "", warning, position.baxq, -1, data.Confirmation, expireTime, false, false, data.ModifyFrom, null, -1.0, callback, null, null, null, data.ProductKind, "-1", data.Duration, null, default(double?), default(long?), null, triggerPrice, default(short?), null, default(double?), null, direct);
                        factory.anpf(createRequest);
                        continue;
                    }
                    // A group modify keeps each order's own amount, type, time in force and
                    // expiry, and changes only its price and stop price.
                    hr.ModifyRequest modifyRequest = ib.OrderFactory.anov(protectiveOrder.baxq, protectiveOrder.baxo, protectiveOrder.baxu, protectiveOrder.OrderType, protectiveOrder.TimeInForce, sltpPrice, sltpStopPrice, protectiveOrder.BoundToOrderId, protectiveOrder.baxr, protectiveOrder.baxt, callback, protectiveOrder.ExpireTime, true, data.ModifyFrom, protectiveOrder.DisclosedQuantity, data, default(double?), null, null, protectiveOrder.IsAllowOtherTrading);
                    factory.anpi(modifyRequest);
                }
            }
            // All requests share one handler, so the first reply from any of them sets the flag
            // and ends the wait.
            OrderModifier.WaitForReply(ref handler.ReplyReceived);
            return handler.ReplyReceived;
        }

        /// <summary>
        /// Cancels only when this kind is being removed now, meaning the holder still has it but
        /// the new settings remove it, or in any group edit. Each synchronous reply goes to
        /// CancelWaiter, which throws on an error reply and then waits for the order to leave the
        /// cache. That exception ends Execute with an error string.
        /// </summary>
        private static void CancelProtection(com.TalnoNor.Trading.cache.SLTPOrder orderSLTP, OrderModifier data)
        {
            CancelWaiter waiter = new CancelWaiter();
            waiter.Kind = orderSLTP;
            System.Action<string, string> action = waiter.WaitForCancel;
            OpenPosition position = data.Order as OpenPosition;
            at.OrderRequest slTpHolder = position.SlTpHolder;
            // Because of operator precedence, IsGroupModify alone satisfies the condition for
            // either kind.
            if (orderSLTP == com.TalnoNor.Trading.cache.SLTPOrder.SL && !slTpHolder.ayyu && data.SlTpSettings.ayyu || (orderSLTP == com.TalnoNor.Trading.cache.SLTPOrder.TP && !slTpHolder.ayyw && data.SlTpSettings.ayyw || data.IsGroupModify))
            {
                if (data.StatusReporter != null)
                {
                    if (orderSLTP == com.TalnoNor.Trading.cache.SLTPOrder.SL)
                    {
                        data.StatusReporter(bq.Localizer.aaqt("screen.modifyOrder.removingSLOrder"));
                    }
                    else
                    {
                        data.StatusReporter(bq.Localizer.aaqt("screen.modifyOrder.removingTPOrder"));
                    }
                }
                if (!data.IsGroupModify)
                {
                    ProtectiveOrder protectiveOrder = ((orderSLTP == com.TalnoNor.Trading.cache.SLTPOrder.SL) ? position.StopLoss : position.TakeProfit);
                    hr.CancelRequest param = ib.OrderFactory.anot(protectiveOrder, new ae.ResultCallback(OrderModifier.LogErrorResult), null, data.ModifyFrom);
                    string reply = data.Order.baxp.axml.anph(param).ahqq;
                    action(reply, protectiveOrder?.baxq);
                }
                else
                {
                    // Only group positions that have an instrument and actually hold this kind of
                    // protective order get a cancel request.
                    foreach (OpenPosition groupPosition in hv.AppContext.axjs.ugo.axns.__ne280c07eb9ab7f3aeecdc592(position.bayd))
                    {
                        if (groupPosition.baxo != null && ((orderSLTP == com.TalnoNor.Trading.cache.SLTPOrder.SL && groupPosition.HasSL) || (orderSLTP == com.TalnoNor.Trading.cache.SLTPOrder.TP && groupPosition.HasTP)))
                        {
                            ProtectiveOrder protectiveOrder2 = ((orderSLTP == com.TalnoNor.Trading.cache.SLTPOrder.SL) ? groupPosition.StopLoss : groupPosition.TakeProfit);
                            hr.CancelRequest param2 = ib.OrderFactory.anot(protectiveOrder2, new ae.ResultCallback(OrderModifier.LogErrorResult), null, data.ModifyFrom);
                            string reply2 = data.Order.baxp.axml.anph(param2).ahqq;
                            action(reply2, protectiveOrder2?.baxq);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Logs the callback text only when it contains "error"; every other reply is ignored.
        /// </summary>
        private static void LogErrorResult(ae.ResultArgs parameter)
        {
            if (parameter != null && !string.IsNullOrEmpty(parameter.ahqq) && parameter.ahqq.IndexOf("error") != -1)
            {
                com.TalnoNor.Trading.util.Utils.abkw(parameter.ahqq);
            }
        }

        /// <summary>
        /// Returns the first candidate that ExerciseChecker.wmy accepts for the order's instrument
        /// and type. The candidates are tried in a fixed order: 10008, the protective order's own
        /// time in force, 10011, 10010, 11000, 11003. When none passes, and also for a null order,
        /// it returns 10008.
        /// </summary>
        public static int ResolveProtectionType(OrderPosition ordOrPos, int orderType)
        {
            if (ordOrPos == null)
            {
                return 10008;
            }
            GAIB aoxo = ordOrPos.aoxo;
            if (hv.ExerciseChecker.wmy(10008, aoxo, orderType))
            {
                return 10008;
            }
            ProtectiveOrder protectiveOrder = ordOrPos as ProtectiveOrder;
            if (protectiveOrder != null && hv.ExerciseChecker.wmy(protectiveOrder.TimeInForce, aoxo, orderType))
            {
                return protectiveOrder.TimeInForce;
            }
            if (hv.ExerciseChecker.wmy(10011, aoxo, orderType))
            {
                return 10011;
            }
            if (hv.ExerciseChecker.wmy(10010, aoxo, orderType))
            {
                return 10010;
            }
            if (hv.ExerciseChecker.wmy(11000, aoxo, orderType))
            {
                return 11000;
            }
            if (hv.ExerciseChecker.wmy(11003, aoxo, orderType))
            {
                return 11003;
            }
            return 10008;
        }

        /// <summary>
        /// Compares a new SL or TP price with a reference price and returns localized warning
        /// lines, or null. The reference is the bid or ask spread chosen by the trigger price, or
        /// by the side when no trigger is given (baxt 10000 uses bid). When isOrder is true, the
        /// reference becomes the order's own price. Null is returned when there is no valid quote,
        /// when ts is true, or when the price sits on the expected side.
        /// </summary>
        private static string CheckProtectionPrice(OrderPosition ordOrPos, double newPrice, com.TalnoNor.Trading.commons.TriggerPrice? triggerPrice, bool sl, bool ts, bool isOrder)
        {
            com.TalnoNor.Trading.message.Quote1Message lastQuoteFromCacheOrWait = ordOrPos.baxo.GetLastQuote(com.TalnoNor.Trading.cache.QuoteValid.ValidForMarket);
            if (lastQuoteFromCacheOrWait == null)
            {
                return null;
            }
            double num;
            if (triggerPrice.HasValue)
            {
                num = ((triggerPrice.Value == com.TalnoNor.Trading.commons.TriggerPrice.Bid) ? lastQuoteFromCacheOrWait.BidSpread(ordOrPos.baxr, ordOrPos.aoxo, true) : lastQuoteFromCacheOrWait.AskSpread(ordOrPos.baxr, ordOrPos.aoxo, true));
            }
            else
            {
                num = ((ordOrPos.baxt == 10000) ? lastQuoteFromCacheOrWait.BidSpread(ordOrPos.baxr, ordOrPos.aoxo, true) : lastQuoteFromCacheOrWait.AskSpread(ordOrPos.baxr, ordOrPos.aoxo, true));
            }
            if (isOrder && ordOrPos is ProtectiveOrder protectiveOrder)
            {
                num = protectiveOrder.baxv;
            }
            string text = null;
            if (!ts)
            {
                // For baxt 10001, an SL at or below the reference warns and a TP at or above it
                // warns; the other side is mirrored. SL warnings are suppressed for activated
                // limits. For example, with baxt not 10001, a reference of 1.2000 and an SL of
                // 1.2050, the result is the slLessBid line.
                if (sl)
                {
                    if (ordOrPos.baxt == 10001)
                    {
                        if (newPrice <= num && !ordOrPos.IsActivatedLimit)
                        {
                            if (isOrder)
                            {
                                text = text + "\n" + bq.Localizer.aaqt("panel.positions.checkSLTP.slMoreOrder");
                            }
                            else
                            {
                                text = text + "\n" + bq.Localizer.aaqt("panel.positions.checkSLTP.slMoreAsk");
                            }
                        }
                    }
                    else if (newPrice >= num && !ordOrPos.IsActivatedLimit)
                    {
                        if (isOrder)
                        {
                            text = text + "\n" + bq.Localizer.aaqt("panel.positions.checkSLTP.slLessOrder");
                        }
                        else
                        {
                            text = text + "\n" + bq.Localizer.aaqt("panel.positions.checkSLTP.slLessBid");
                        }
                    }
                }
                else if (ordOrPos.baxt == 10001)
                {
                    if (newPrice >= num)
                    {
                        if (isOrder)
                        {
                            text = text + "\n" + bq.Localizer.aaqt("panel.positions.checkSLTP.tpLessOrder");
                        }
                        else
                        {
                            text = text + "\n" + bq.Localizer.aaqt("panel.positions.checkSLTP.tpLessMarket");
                        }
                    }
                }
                else if (newPrice <= num)
                {
                    if (isOrder)
                    {
                        text = text + "\n" + bq.Localizer.aaqt("panel.positions.checkSLTP.tpMoreOrder");
                    }
                    else
                    {
                        text = text + "\n" + bq.Localizer.aaqt("panel.positions.checkSLTP.tpMoreMarket");
                    }
                }
            }
            return text;
        }

        /// <summary>
        /// Polls every 100 ms for at most 300 rounds, roughly 30 seconds, and returns either way.
        /// The caller reads the flag itself to tell success from a timeout.
        /// </summary>
        private static void WaitForReply(ref bool allowNextStep)
        {
            int num = 0;
            while (!allowNextStep && num < 30000)
            {
                Thread.Sleep(100);
                num += 100;
            }
        }

        /// <summary>
        /// The body flag starts true and is cleared only when every compared field matches. The
        /// result is then masked by AllowedChanges. SL and TP changes come from the holder's afqb
        /// and afqc comparisons against SlTpSettings.
        /// </summary>
        public ReportFlags GetChangeFlags()
        {
            ReportFlags flags = ReportFlags.None;
            bool flag = true;

            // For a position, only instrument, side, quantity and expiry are compared; price, stop
            // and comment edits are not checked here.
            if (Order is OpenPosition position)
            {
                // For a position, a field left at -1 counts as unchanged. An edited quantity is
                // compared with the position's amount. The instrument is compared by reference.
                if (ReferenceEquals(position.baxo, Instrument) && (side == -1 || position.baxt == side) && (quantity == -1.0 || (decimal)position.baxu == (decimal)quantity) && (expiryTicks == -1 || hv.AppContext.axjs.ListService.wxt(position.baya, position.baxp) == new DateTime(ExpiryTicks)))
                {
                    flag = false;
                }
            }
            else if (Order is ProtectiveOrder protectiveOrder)
            {
                // Values are compared after converting double to decimal, which rounds to 15
                // significant digits. So 0.1 + 0.2, stored as 0.30000000000000004, equals 0.3.
                // Fields the user is not permitted to edit are treated as matching.
                if (((decimal)protectiveOrder.baxu == (decimal)Quantity || !allowModifyAmount) && ((decimal)protectiveOrder.DisclosedQuantity == (decimal)Limit || !allowModifyAmount) && protectiveOrder.OrderType == OrderType && protectiveOrder.TimeInForce == TimeInForce && (!allowModifyPrice || (decimal)OriginalPrice == (decimal)Price) && (!allowModifyStopPrice || (decimal)protectiveOrder.StopLimit == (decimal)StopPrice) && protectiveOrder.BoundToOrderId == Comment)
                {
                    flag = false;
                }
                // An assigned price on order type 10034 always counts as a body change, even when
                // it equals the original.
                if (OrderType == 10034 && price != -1)
                {
                    flag = true;
                }
                // For time in force 11003 or 11005, an assigned activation time that differs from
                // ExpireTime marks a change that the other comparisons missed.
                if (!flag && (TimeInForce == 11003 || TimeInForce == 11005) && protectiveOrder.ExpireTime != activationTime && activationTime != DateTime.MinValue)
                {
                    flag = true;
                }
            }
            if (flag && (AllowedChanges & ReportFlags.Body) == ReportFlags.Body)
            {
                flags |= ReportFlags.Body;
            }
            at.OrderRequest slTpHolder = Order.SlTpHolder;
            at.OrderRequest request = SlTpSettings;
            bool flag2 = slTpHolder.afqb(request);
            bool flag3 = slTpHolder.afqc(request);
            if (flag2 && (AllowedChanges & ReportFlags.SL) == ReportFlags.SL)
            {
                flags |= ReportFlags.SL;
            }
            if (flag3 && (AllowedChanges & ReportFlags.TP) == ReportFlags.TP)
            {
                flags |= ReportFlags.TP;
            }
            return flags;
        }

        /// <summary>
        /// The dictionary indexer throws KeyNotFoundException if ExerciseChecker.wmp omits any of
        /// these keys.
        /// </summary>
        private void RefreshPermissions()
        {
            Dictionary<string, bool> dictionary = hv.ExerciseChecker.wmp(orderPosition, IsGroupModify);
            allowModifyOrderType = dictionary["allowModifyOrderType"];
            allowModifyAmount = dictionary["allowModifyAmount"];
            allowModifyPrice = dictionary["allowModifyPrice"];
            allowModifyStopPrice = dictionary["allowModifyStopPrice"];
            allowModifyTif = dictionary["allowModifyTif"];
        }

        /// <summary>
        /// Builds the confirmation first because its parameters supply the warning for the summary.
        /// The dialog shows only when the summary is not empty or Utils.aaxs is set, and it may
        /// update aaxs by reference. With no dialog, the answer stays Yes. The answer reaches
        /// Confirmation and the callback before a refusal throws.
        /// </summary>
        private static void Confirm(OrderModifier data)
        {
            hw.DialogResult answer = hw.DialogResult.Yes;
            if (data.ConfirmBeforeModify)
            {
                string messageText;
                string captionText;
                if (data.Order is OpenPosition)
                {
                    messageText = bq.Localizer.aaqt("screen.confirmation.ModifyPosition.Message");
                    captionText = bq.Localizer.aaqt("screen.confirmation.ModifyPosition");
                }
                else
                {
                    messageText = bq.Localizer.aaqt("screen.confirmation.ModifyOrder.Message");
                    captionText = bq.Localizer.aaqt("screen.confirmation.ModifyOrder");
                }
                OrderTypeConfirmation confirmation = OrderModifier.BuildConfirmation(data);
                string summary = data.BuildOrderSummary(confirmation.GetConfirmParameters().ayiz);
                if (!string.IsNullOrEmpty(summary) || com.TalnoNor.Trading.util.Utils.aaxs)
                {
                    answer = hw.Dialogs.zal(confirmation.GetConfirmParameters(), messageText, captionText, hw.DialogButtons.YesNo, ref com.TalnoNor.Trading.util.Utils.aaxs, null, null, com.TalnoNor.Trading.util.Utils.aaxs, summary, com.TalnoNor.Trading.controls.element.AdvancedMessageBoxIcon.Question, "");
                }
            }
            if (data.Confirmation != null)
            {
                data.Confirmation.abva = answer == hw.DialogResult.Yes;
            }
            if (data.ResultCallbackHandler != null)
            {
                data.ResultCallbackHandler(answer == hw.DialogResult.Yes);
            }
            if (answer != hw.DialogResult.Yes)
            {
                throw new System.Exception("Cancelled by user");
            }
        }

        /// <summary>
        /// Collects confirmation rows for an edited, non-removed SL and TP. Positions then go to
        /// Utils.abku. A protective order adds its own row and goes to Utils.abks, tagged with its
        /// order id, or with its group id in a group edit. Any other order gives null.
        /// </summary>
        public static OrderTypeConfirmation BuildConfirmation(OrderModifier data)
        {
            ConfirmationState state = new ConfirmationState();
            // For order type 10034 the shown price is the trailing stop when set, else Price. For
            // order type 10073 Price also fills the stop slot.
            double arg = ((data.OrderType == 10034) ? (data.TrailingStop ?? data.Price) : data.Price);
            double arg2 = ((data.OrderType == 10073) ? data.Price : data.StopPrice);
            com.TalnoNor.Trading.cache.Account baxr = data.Order.baxr;
            // The shown amount is in units unless ListService.axxc is set. For example, Quantity 2
            // with LotSize 100 shows 200.
            double num = data.Quantity * (hv.AppContext.axjs.ListService.axxc ? 1 : data.Instrument.LotSize);
            state.Items = new List<ConfirmationRow>();
            at.OrderRequest request = data.SlTpSettings ?? at.OrderRequest.ayyp;
            if ((data.ChangeFlags & ReportFlags.SL) == ReportFlags.SL && !request.ayyu)
            {
                dz.SltpOrderRequest sltpRequest = OrderModifier.BuildSltpRequest(com.TalnoNor.Trading.cache.SLTPOrder.SL, data, data.Order);
                state.Items.Add(new ConfirmationRow
                {
                    atyb = baxr,
                    atyc = data.Instrument,
                    atyd = num,
                    atye = sltpRequest.aegm,
                    atyf = sltpRequest.aegp,
                    atyh = sltpRequest.aegk,
                    atyi = sltpRequest.aego,
                    atyj = data.ProductKind,
                    atym = sltpRequest.aegl,
                    atyn = false,
                    atyo = false,
                    atyp = sltpRequest.aegq
                });
            }
            if ((data.ChangeFlags & ReportFlags.TP) == ReportFlags.TP && !request.ayyw)
            {
                dz.SltpOrderRequest sltpRequest2 = OrderModifier.BuildSltpRequest(com.TalnoNor.Trading.cache.SLTPOrder.TP, data, data.Order);
                state.Items.Add(new ConfirmationRow
                {
                    atyb = baxr,
                    atyc = data.Instrument,
                    atyd = num,
                    atye = sltpRequest2.aegm,
                    atyf = sltpRequest2.aegp,
                    atyh = sltpRequest2.aegk,
                    atyi = sltpRequest2.aego,
                    atyj = data.ProductKind,
                    atym = sltpRequest2.aegl,
                    atyn = false,
                    atyo = false,
                    atyp = sltpRequest2.aegq
                });
            }
            if (data.Order is OpenPosition slTpHolder)
            {
                // The state's method is passed as a delegate, so the rows are read when the
                // confirmation asks for them, not at this point.
                return com.TalnoNor.Trading.util.Utils.abku(slTpHolder, data.SlTpSettings, data.IsGroupModify, data.OverrideFlag, data.SlFlag, data.TpFlag, state.GetConfirmParameters);
            }
            if (data.Order is ProtectiveOrder order)
            {
                state.Items.Add(new ConfirmationRow
                {
                    atyb = baxr,
                    atyc = data.Instrument,
                    atyd = num,
                    atye = data.Side,
                    atyf = arg,
                    atyh = data.OrderType,
                    atyi = arg2,
                    atyj = data.ProductKind,
                    atym = data.TimeInForce,
                    atyn = false,
                    atyp = (data.OverrideFlag ?? order.IsAllowOtherTrading)
                });
                string purePrice = data.Instrument.formatPrice(arg, true);
                string purePrice2 = data.Instrument.formatPrice(arg2, true);
                OrderTypeConfirmation confirmation = com.TalnoNor.Trading.util.Utils.abks(data.OrderType, data.Side, num, data.TimeInForce, purePrice, purePrice2, data.isGroupModify ? string.Empty : data.Order.baxr.AccountLogin, data.Order.baxo, data.ProductKind, data.SlTpSettings, null, data.isGroupModify, null, data.TrailingStop != null, null, data.PriceOffset, null, null, null, state.GetConfirmParametersForUi, null, data.OverrideFlag ?? order.IsAllowOtherTrading);
                confirmation.Leg = data.Order;
                if (!data.IsGroupModify)
                {
                    confirmation.AddExtraParameter(LorbeVik.Cache.Orders.OrderConfirmationParameter.OrderId, order.baxq);
                }
                else
                {
                    confirmation.AddExtraParameter(LorbeVik.Cache.Orders.OrderConfirmationParameter.GroupId, order.bayd.ToString());
                }
                return confirmation;
            }
            return null;
        }

        /// <summary>
        /// Order-style targets send OverrideFlag as the direct flag. Positions send TpFlag or
        /// SlFlag for the matching kind. The resolver delegate lets OffsetModeCalculator ask
        /// ResolveProtectionType about this particular target.
        /// </summary>
        private static dz.SltpOrderRequest BuildSltpRequest(com.TalnoNor.Trading.cache.SLTPOrder kind, OrderModifier data, OrderPosition orderOrPos)
        {
            LevelResolver resolver = new LevelResolver();
            resolver.Target = orderOrPos;
            bool? direct = data.OverrideFlag;
            if (resolver.Target is OpenPosition)
            {
                direct = ((kind == com.TalnoNor.Trading.cache.SLTPOrder.TP) ? data.TpFlag : data.SlFlag);
            }
            return dz.OffsetModeCalculator.aefz(kind, data.SlTpSettings, data.Side, data.TrailingStop, direct, resolver.ResolveLevelType);
        }

        private string RunModify()
        {
            return ExecuteModify();
        }

        /// <summary>
        /// One instance per protection step. OnReply stores the reply text in the modifier and
        /// raises the flag that WaitForReply polls; the callback can arrive on another thread.
        /// </summary>
        private sealed class ReplyHandler
        {
            public OrderModifier Modifier;

            public bool ReplyReceived;

            internal void OnReply(ae.ResultArgs parameter)
            {
                Modifier.result = parameter.ahqq;
                ReplyReceived = true;
            }
        }

        private sealed class CancelWaiter
        {
            public com.TalnoNor.Trading.cache.SLTPOrder Kind;

            /// <summary>
            /// Throws when the cancel reply contains "&lt;error code". Otherwise it polls the cache
            /// lookup every 100 ms, for at most 300 rounds, until the order is gone. A timeout
            /// returns without error.
            /// </summary>
            internal void WaitForCancel(string res, string orderId)
            {
                if (res.IndexOf("<error code") != -1)
                {
                    throw new System.Exception(((Kind == com.TalnoNor.Trading.cache.SLTPOrder.SL) ? "SL" : "TP") + " was not cancelled");
                }
                if (!string.IsNullOrEmpty(orderId))
                {
                    for (int k = 0; k < 30000; k += 100)
                    {
                        if (hv.AppContext.axjs.ugo.axns.__ne4d597b6da9e937c9f868d23(orderId) == null)
                        {
                            break;
                        }
                        System.Threading.Thread.Sleep(100);
                    }
                }
            }
        }

        /// <summary>
        /// Holds the confirmation rows. Both methods build the same parameters from the live Items
        /// list, so rows added after a delegate was handed out are still included.
        /// </summary>
        private sealed class ConfirmationState
        {
            public List<ConfirmationRow> Items;

            internal System.Collections.Generic.SortedDictionary<LorbeVik.Cache.Orders.OrderConfirmationParameter, string> GetConfirmParameters()
            {
                return OrderConfirmationBuilder.BuildConfirmations(Items);
            }

            internal System.Collections.Generic.SortedDictionary<LorbeVik.Cache.Orders.OrderConfirmationParameter, string> GetConfirmParametersForUi()
            {
                return OrderConfirmationBuilder.BuildConfirmations(Items);
            }
        }

        /// <summary>
        /// Binds a target order to ResolveProtectionType, so a callback taking only the order type
        /// can resolve it for that order.
        /// </summary>
        private sealed class LevelResolver
        {
            public OrderPosition Target;

            internal int ResolveLevelType(int ot)
            {
                return OrderModifier.ResolveProtectionType(Target, ot);
            }
        }
    }
}
