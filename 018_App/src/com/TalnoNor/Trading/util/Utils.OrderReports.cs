/*
 * Builds report messages for orders and positions, and answers order-entry checks for stop-loss
 * and take-profit orders. BuildOrderReportMessages looks up the account, instrument and route for
 * an OpenOrderMessage in the trade manager caches. It turns the order's attributes into named
 * DetailField pairs, then picks a field list and a headline text by execution type. Fields whose
 * value is null or empty are dropped before the rest are packed into DetailMessage objects.
 * IsStopOrderStatusOpen chooses whether its price field is labelled as a stop price, and
 * IsStopLossAllowed and IsTakeProfitAllowed share IsAllowedSlTp, which combines account rules,
 * route time-in-force support and instrument order-type support.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using App.Alerts;
using App.Messages2;
using Charting;
using Core.Enums;
using OrderTypes;
using TradeHistory;
using LorbeVik.Cache.Orders;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.commons;
using com.TalnoNor.Trading.message;

namespace com.TalnoNor.Trading.util
{
    using ColumnKind = com.TalnoNor.Trading.cache.RiskPlanColumn;

    public partial class Utils
    {
        /// <summary>
        /// Side code compared with an order's BuySell value; IsSlTpOnValidSide treats every value
        /// other than this one as the opposite side.
        /// </summary>
        private const int SideBuy = 10000;
        /// <summary>
        /// Order-type codes compared with the integer OrderType of orders and with the type passed
        /// to route and instrument checks. Stop, trailing stop and stop-limit are grouped as
        /// stop-style types in ResolveOrderPrice and IsStopOrderStatusOpen, and limit, stop and
        /// trailing stop decide the close-order labels in BuildOrderReportMessages.
        /// </summary>
        private const int OrderTypeLimit = 10030;
        private const int OrderTypeMarket = 10031;
        private const int OrderTypeStopMarket = 10033;
        private const int OrderTypeTrailingStop = 10034;
        private const int OrderTypeStopLimit = 10072;
        private const int OrderTypeStop = 10073;
        /// <summary>
        /// Good-till-date and good-till-time codes; only these two make BuildOrderReportMessages
        /// append the expiry to the TIF name.
        /// </summary>
        private const int TifGoodTillDate = 11003;
        private const int TifGoodTillTime = 11005;

        //------------------------------------------------------------------------------------------
        /// <summary> 
        ///  Дефолтный лот с учетом продуктового типа
        /// </summary>
        /// <param name="account"></param>
        /// <returns></returns>
        //------------------------------------------------------------------------------------------
        static double GetDefaultRiskValue(Account account)
        {
            // Reads the account's default product types from the risk plan cache, queried with
            // ProductType.General.
            List<ProductType> defaultFeatures = account.RiskPlan.RiskPlanCache.GetDefaultRiskFeature<List<ProductType>>(ColumnKind.PRODUCT_TYPES, ProductType.General);
            // With more than one default product type, Intraday is used; with exactly one, that
            // one is used. First throws InvalidOperationException on an empty list, so the cache
            // must return at least one entry.
            ProductType defaultFeature = defaultFeatures.Count > 1 ? ProductType.Intraday : defaultFeatures.First();
            // The result is the first entry of the LOT_SIZES list for the chosen product type;
            // FirstOrDefault yields 0 when that list is empty.
            return account.RiskPlan.RiskPlanCache.GetDefaultRiskFeature<List<double>>(ColumnKind.LOT_SIZES, defaultFeature).FirstOrDefault();
        }

        //------------------------------------------------------------------------------------------
        public static double ResolveOrderPrice(double limitPrice, double stopPrice, OrderPriceKind selectedPriceType, int orderType = 0, bool supportNaN = false)
        //------------------------------------------------------------------------------------------
        {
            // Stop, trailing stop and stop-limit orders take a different mapping from price kind
            // to price than every other type. Example: a stop-limit order with limitPrice 101 and
            // stopPrice 100 returns 101 for STOP and 0 (NaN with supportNaN) for LIMIT, while a
            // plain limit order with the same prices returns 101 for LIMIT and 100 for STOP.
            bool isOrderTypeWithStop = orderType == OrderTypeStop ||
                                       orderType == OrderTypeTrailingStop ||
                                       orderType == OrderTypeStopLimit;

            // For the stop-style types, LIMIT yields no price: NaN when the caller can handle it,
            // otherwise 0.
            if (selectedPriceType == OrderPriceKind.LIMIT && isOrderTypeWithStop)
            {
                return supportNaN ? double.NaN : 0;
            }
            else if (selectedPriceType == OrderPriceKind.STOP && isOrderTypeWithStop)
            {
                // For the stop-style types, STOP returns limitPrice, not stopPrice.
                return limitPrice;
            }

            // The remaining cases cover orderType left at its default 0 and every non-stop type.
            if (selectedPriceType == OrderPriceKind.LIMIT)
            {
                return limitPrice;
            }
            else if (selectedPriceType == OrderPriceKind.STOP)
            {
                return stopPrice;
            }
            else
            {
                // Any price kind other than LIMIT and STOP falls back to limitPrice.
                return limitPrice;
            }
        }


        //------------------------------------------------------------------------------------------
        /// <summary>
        ///  Used for checking sl/tp price relative to parent orders price.
        /// </summary>
        /// <param name="parentOrderPrice"></param>
        /// <param name="parentOrderBuySell"></param>
        /// <param name="sltpPrice"></param>
        /// <returns>
        ///  True - if sl/tp price are correct relative to parent order price
        ///  False - if sl/tp price isn't correct relative to parent order price
        /// </returns>
        public static bool IsSlTpOnValidSide(double parentOrderPrice, int parentOrderBuySell, double sltpPrice, bool sl)
        //------------------------------------------------------------------------------------------
        {
            bool isValid = false;
            // When sl is false the price is checked as a take-profit. Every comparison is
            // inclusive, so a price equal to the parent price passes on either side.
            if (!sl)
            {
                // For a buy parent, SL must be at or below the parent price and TP at or above it.
                // A sell parent mirrors this. Example: buy parent at 100 accepts SL 95 and TP 105.
                if (parentOrderBuySell == SideBuy)
                {
                    isValid = sltpPrice >= parentOrderPrice;
                }
                else
                {
                    isValid = sltpPrice <= parentOrderPrice;
                }
            }
            else
            {
                // Stop-loss branch, the mirror of the take-profit one. Example: a sell parent at
                // 100 accepts SL 104 and rejects SL 99.
                if (parentOrderBuySell == SideBuy)
                {
                    isValid = sltpPrice <= parentOrderPrice;
                }
                else
                {
                    isValid = sltpPrice >= parentOrderPrice;
                }
            }

            return isValid;
        }

        //------------------------------------------------------------------------------------------
        public static bool IsStopLossAllowed(IInstrument symbol, Account account)
        //------------------------------------------------------------------------------------------
        {
            // A stop-loss is tested with a stop order type; IsAllowedSlTp picks between
            // stop-market and plain stop.
            return IsAllowedSlTp(symbol, account, true);
        }

        //------------------------------------------------------------------------------------------
        public static bool IsTakeProfitAllowed(IInstrument symbol, Account account)
        //------------------------------------------------------------------------------------------
        {
            // A take-profit is tested with the limit order type.
            return IsAllowedSlTp(symbol, account, false);
        }

        //------------------------------------------------------------------------------------------
        /// <summary>
        /// Checks whether SL (or TP) orders are allowed for the instrument and account.
        /// </summary>
        /// <param name="instrument"></param>
        /// <param name="account"></param>
        /// <param name="isSL"></param>
        /// <returns></returns>
        //------------------------------------------------------------------------------------------
        private static bool IsAllowedSlTp(IInstrument instrument, Account account, bool isSL)
        //------------------------------------------------------------------------------------------
        {
            // Any exception from the caches or rule lookups is logged and reported as not allowed.
            try
            {
                // The order type tested against route and instrument. A take-profit is a limit
                // order; a stop-loss is a stop-market order when IsHeartbeatOk is true and a plain
                // stop order otherwise.
                int type = isSL ? (IsHeartbeatOk ? OrderTypeStopMarket : OrderTypeStop) : OrderTypeLimit;

                // A null instrument refuses SL/TP before any rule is read.
                if (instrument == null)
                {
                    return false;
                }
                bool isAllowedSlTp = false;
                if (account != null)
                {
                    // Multi-asset accounts never get SL/TP here; other accounts need the
                    // FUNCTION_SLTP rule in their own data cache.
                    isAllowedSlTp = account.AccountType != AccountType.MultiAsset && account.DataCache.Rules.IsAllowed("FUNCTION_SLTP", account);
                }
                else
                {
                    // Without an account, the trade manager's global function flag decides.
                    isAllowedSlTp = TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_SLTP", null);
                }

                // A refused rule ends the check before any route lookup.
                if (!isAllowedSlTp)
                    return false;

                // The route is found by the instrument's route name, not by id.
                Route route = TradeApplication.Instance.TradeManager.DCache.RouteCache.FindRouteByName(instrument.RouteName);
                if (route == null)
                {
                    // An unknown route still permits SL/TP only when the instrument's route name
                    // is the tester route name. In that case the TIF, order-type and portfolio
                    // checks are skipped.
                    return instrument.RouteName == LorbeVik.Cache.Routes.RouteNames.TESTER.ToString();
                }
                
                bool isAllowableTif = false;
                // At least one TIF code from ActiveTradeManager.TifCodes must be allowed on the
                // route for the chosen order type. The loop keeps scanning after a match, but the
                // flag is never reset, so one match is enough.
                for (int i = 0; i < ActiveTradeManager.TifCodes.Length; i++)
                {
                    int tif = ActiveTradeManager.TifCodes[i];
                    if (route.IsAllowableTif(tif, type)) isAllowableTif = true;
                }


                // The instrument itself must also accept the chosen order type.
                bool isAllowableType = instrument.IsAllowOrderType(type);
                // Portfolio instruments are excluded even when every other check passes.
                bool isAllGood = (!(instrument is global::Trading.Orders.PortfolioInstrument) && isAllowedSlTp && isAllowableTif && isAllowableType);
                return isAllGood;
            }
            catch (Exception e)
            {
                LogException(e, "Utils.IsAllowedSlTp(IInstrument, Account, isSL)"); 
                return false;
            }
        }

        //------------------------------------------------------------------------------------------
        /// <summary>
        /// Проверка возможности выставления стопов по нетто-позиции.
        /// </summary>
        /// <param name="symbol"></param>
        /// <param name="account"></param>
        /// <returns></returns>
        //------------------------------------------------------------------------------------------
        public static bool IsSlTpEnabledForPosition(IInstrument symbol, Account account)
        //------------------------------------------------------------------------------------------
        {
            // A null instrument returns false before any rule is read.
            if (symbol == null)
                return false;
            // The flag read here is a disabling one: when FUNCTION_DISABLE_SL_TP_FOR_POSITION is
            // allowed, the method ends up returning false.
            bool isAllowedSlTp = false;
            if (account != null)
            {
                // Multi-asset accounts make the rule check false, so they always get true from
                // this method.
                isAllowedSlTp = account.AccountType != AccountType.MultiAsset && account.DataCache.Rules.IsAllowed("FUNCTION_DISABLE_SL_TP_FOR_POSITION", account);
            }
            else
            {
                // With no account, the global function flag is inverted the same way.
                isAllowedSlTp = TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_DISABLE_SL_TP_FOR_POSITION", null);
            }

            return !isAllowedSlTp;
        }

        //------------------------------------------------------------------------------------------
        /// <summary>
        /// Determines whether a sl/tp/trailing sl order is in one of the listed statuses
        /// </summary>
        /// <param name="orderType">order type</param>
        /// <param name="orderStatus">order status</param>
        /// <returns>whether order type is sl/tp/trailing sl and its status is one of the listed ones</returns>
        //------------------------------------------------------------------------------------------
        public static bool IsStopOrderStatusOpen(int orderType, OrderStatus? orderStatus)
        //------------------------------------------------------------------------------------------
        {
            // Only stop, stop-limit and trailing-stop types qualify; every other type returns
            // false whatever its status.
            if (orderType == OrderTypeStop || orderType == OrderTypeStopLimit || orderType == OrderTypeTrailingStop)
            {
                // The listed statuses include canceled, refused and unplaced as well as live ones,
                // and a null status matches none of them. BuildOrderReportMessages uses the result
                // to label the price field as a stop price.
                if (orderStatus == OrderStatus.STATUS_PENDING_NEW
                    || orderStatus == OrderStatus.STATUS_NEW
                    || orderStatus == OrderStatus.STATUS_OFF_MARKET
                    || orderStatus == OrderStatus.STATUS_REPLACED
                    || orderStatus == OrderStatus.STATUS_CANCELED
                    || orderStatus == OrderStatus.STATUS_REFUSED
                    || orderStatus == OrderStatus.STATUS_ACCEPTED
                    || orderStatus == OrderStatus.STATUS_UNPLACED
                )
                {
                    return true;
                }
                return false;
            }

            return false;
        }

        //------------------------------------------------------------------------------------------
        public static DetailMessage[] BuildOrderReportMessages(OpenOrderMessage order)
        //------------------------------------------------------------------------------------------
        {
            // Removed orders produce no report messages.
            if (order.ExecutionType == OrderExecutionType.REMOVED)
            {
                return new DetailMessage[] { };
            }

            // Nothing is reported when the SSR service is disabled in the trade manager. Both
            // early returns give an empty array, not null.
            if (!TradeApplication.Instance.TradeManager.IsSsrServiceEnabled)
            {
                return new DetailMessage[] { };
            }


            // mergeCountCreate becomes the Bold flag of the report message; only a NEW market
            // order clears it.
            var mergeCountCreate = true;

            // isClose is true for any order not marked open, and hasIsCloseFlag narrows it to
            // close orders of limit, stop or trailing-stop type. NEW and PENDING_NEW add a Close
            // prefix only when isClose holds and hasIsCloseFlag does not, while fill messages say
            // close whenever isClose holds.
            var isClose = !order.IsOpen;
            var hasIsCloseFlag = isClose &&
                                   (order.OrderType == OrderTypeLimit ||
                                    order.OrderType == OrderTypeStop ||
                                    order.OrderType == OrderTypeTrailingStop);

            // The default type label is the English order-type name. The three checks below
            // replace it for close orders that are tied to another order or to a position.
            string generatedType = OrderTypeMapper.GetOrderTypeName(order.OrderType, "EN");

            // A BoundToOrderId or PositionId other than "-1" marks the order as attached. Example:
            // a closing limit order with PositionId "42" is reported as TP, a closing stop as SL
            // and a closing trailing stop as Tr. stop loss.
            if ((order.OrderType == OrderTypeLimit && isClose) &&
                (!string.Equals(order.BoundToOrderId, "-1") || !string.Equals(order.PositionId, "-1")))
            {
                generatedType = "TP";                
            }

            if ((order.OrderType == OrderTypeStop && isClose) &&
                (!string.Equals(order.BoundToOrderId, "-1") || !string.Equals(order.PositionId, "-1")))
            {
                generatedType = "SL";
            }

            if ((order.OrderType == OrderTypeTrailingStop && isClose) &&
                (!string.Equals(order.BoundToOrderId, "-1") || !string.Equals(order.PositionId, "-1")))
            {
                generatedType = "Tr. stop loss";
            }

            // dataCache supplies the instrument lookup below and the route lookup by id further
            // down.
            DataCache2 dataCache = TradeApplication.Instance != null ? TradeApplication.Instance.TradeManager.DCache : null;

            // routeInstrument comes from the trade manager's instrument list by tradable id and
            // route id. It drives price formatting, the margin asset and the hidden-route check,
            // while instrument below drives the name, exchange and SL/TP formatting.
            IInstrument routeInstrument = TradeApplication.Instance.TradeManager.Instruments.FindInstrument(order.TradableId, order.RouteID);

            #region amountsFilled

            string amountsFilled = null;
            // For filled or partially filled orders the amount shown is the last fill amount when
            // present; every other status shows the order quantity.
            if (order.OrderStatus.HasValue
                && (order.OrderStatus.Value == OrderStatus.STATUS_FILLED || order.OrderStatus.Value == OrderStatus.STATUS_PARTIALLY_FILLED)
            )
            {
                if (order.LastAmount.HasValue)
                {
                    amountsFilled = order.LastAmount.Value.ToString();
                }
                else
                {
                    amountsFilled = order.Quantity.ToString();
                }
            }
            else
            {
                amountsFilled = order.Quantity.ToString();
            }

            #endregion

            #region refusedAmount

            // refusedAmount stays 0 unless the order is canceled and still found in the open
            // orders cache. It is then the cached order amount minus the number parsed back from
            // amountsFilled. Example: a cached amount of 10 with amountsFilled "4" gives 6.
            double refusedAmount = 0;

            if (order.ExecutionType == OrderExecutionType.CANCELED)
            {
                ProtectiveOrder request = TradeApplication.Instance.TradeManager.DCache?.OpenOrdersCache.FindOrder(order.OrderNumber.ToString());
                if (request != null)
                {
                    refusedAmount = request.Amount - ParseNumber(amountsFilled);
                }
            }

            #endregion

            #region account

            // The account can be null when the cache lacks it; the User and Account fields then
            // hold null and are dropped by the filter at the end.
            var account = TradeApplication.Instance.TradeManager.DCache?.AccountCache.FindAccount(order.Account);

            #endregion

            #region Recorded Data

            IInstrument instrument = null;
            if (dataCache != null)
            {
                // Second instrument lookup, through the data cache; it stays null when there is no
                // data cache.
                instrument = dataCache.Instruments.GetInstrumentByTradableRoute(order.TradableId, order.RouteID);
            }

            // Every field is built up front, including ones a given execution type won't use; the
            // switch below only chooses which fields to include and in what order.
            DetailField userProperty = new DetailField
            {
                Name = "AdditionalProperty.User",
                Value = account?.UserLogin
            };

            DetailField accountProperty = new DetailField
            {
                Name = "AdditionalProperty.Account",
                Value = account?.AccountLogin
            };

            DetailField orderNumberProperty = new DetailField
            {
                Name = "AdditionalProperty.Order number",
                Value = order.OrderNumber
            };

            DetailField instrumentTypeProperty = new DetailField
            {
                Name = "AdditionalProperty.InstrumentType",
                Value = GetInstrumentCategory(instrument)
            };

            DetailField instrumentProperty;
            // The instrument name falls back to the raw tradable id when the instrument isn't
            // cached, so this field is only dropped if the tradable id is also empty.
            if (instrument != null)
            {
                instrumentProperty = new DetailField
                {
                    Name = "AdditionalProperty.Instrument",
                    Value = instrument.ShortName
                };
            }
            else
            {
                instrumentProperty = new DetailField
                {
                    Name = "AdditionalProperty.Instrument",
                    Value = order.TradableId
                };
            }

            DetailField exchangeTradingProperty = new DetailField
            {
                Name = "AdditionalProperty.ExchangeTrading",
                Value = instrument?.TradingExchange
            };

            DetailField amountProperty = new DetailField
            {
                Name = "AdditionalProperty.Amount",
                Value = amountsFilled
            };

            // Time is left null for an unset update time (DateTime.MinValue), which drops the
            // field; otherwise the ticks pass through toTicks before being printed.
            DetailField amountTime = new DetailField
            {
                Name = "AdditionalProperty.Time",
                Value = order.LastUpdateTime == DateTime.MinValue
                    ? null
                    : toTicks(order.LastUpdateTime.Ticks).ToString()
            };

            DetailField amountFilledProperty = new DetailField
            {
                Name = "AdditionalProperty.Amount filled",
                Value = amountsFilled
            };

            // Refused Amount is always a non-empty string, even at 0, so it survives the filter
            // whenever a case selects it.
            DetailField refusedAmountProperty = new DetailField
            {
                Name = "AdditionalProperty.Refused Amount",
                Value = refusedAmount.ToString()
            };

            DetailField createdByProperty = new DetailField
            {
                Name = "AdditionalProperty.Created by",
                Value = order.OrderCreatedByUser
            };

            DetailField operationProperty = new DetailField
            {
                Name = "AdditionalProperty.Operation",
                Value = ActiveTradeManager.GetOrderSideName(order.BuySell)
            };

            DetailField typeProperty = new DetailField
            {
                Name = "AdditionalProperty.Type",
                Value = generatedType
            };

            // For good-till-date and good-till-time orders the expiry is appended to the TIF name.
            // Good-till-time always shows date and time in dd.MM.yyyy HH:mm form. Good-till-date
            // shows that form only when FUNCTION_SHOW_TIME_FOR_GTD is allowed, and otherwise the
            // culture's short date.
            string tifName = ActiveTradeManager.GetTifName(order.TimeInForce);
            if (order.TimeInForce == TifGoodTillDate || order.TimeInForce == TifGoodTillTime)
            {
                bool showTime = TradeApplication.Instance.TradeManager.IsFunctionAllowed("FUNCTION_SHOW_TIME_FOR_GTD") || order.TimeInForce == TifGoodTillTime;
                tifName = tifName + " " + (showTime ? " " + order.ExpireTime.ToString("dd.MM.yyyy HH:mm") : order.ExpireTime.ToShortDateString());
            }

            DetailField tifProperty = new DetailField
            {
                Name = "AdditionalProperty.TIF",
                Value = tifName
            };

            // An unset (default) product type leaves the name empty, which drops the productType
            // field.
            string productTypeName = string.Empty;
            if (order.ProductType != default(ProductType))
            {
                productTypeName = order.ProductType.ToString();
            }

            // The route id is taken from routeInstrument when instrument was found, and from the
            // order otherwise.
            int orderRouteId = instrument != null ? routeInstrument.RouteId : order.RouteID;

            // An unknown route id gives an empty route name, which drops the Route field.
            Route orderRoute = dataCache.RouteCache.FindRouteById(orderRouteId);

            DetailField route = new DetailField
            {
                Name = "AdditionalProperty.Route",
                Value = orderRoute != null ? orderRoute.Name : ""
            };

            // The label reads Stop price for stop-style orders in the statuses
            // IsStopOrderStatusOpen lists. A price of 0 or -1 means no price and leaves the value
            // null. Any other price is formatted by routeInstrument unless the order was manual or
            // no instrument is known; then up to sixteen decimals are printed without trailing
            // zeros.
            DetailField priceProperty = new DetailField
            {
                Name = IsStopOrderStatusOpen(order.OrderType, order.OrderStatus) ? "AdditionalProperty.Stop price" : "AdditionalProperty.Price",
                Value = order.Price == 0 ? null : order.Price != -1d 
                                                        ? routeInstrument != null && (!order.OrderWasManual.HasValue || !order.OrderWasManual.Value)
                                                            ? routeInstrument.formatPrice(order.Price, true)
                                                            : order.Price.ToString("0.################")
                                                        : null
            };

            // The separate stop price field is set only for a positive StopLimit value, formatted
            // by routeInstrument when one is known.
            DetailField priceStop = new DetailField
            {
                Name = "AdditionalProperty.Stop price",
                Value = order.StopLimit > 0 ? routeInstrument != null ? routeInstrument.formatPrice(order.StopLimit, true) : order.StopLimit.ToString() : null
            };

            // The SL/TP trigger field is null when no trigger is set; null entries in the selected
            // list are skipped at the end.
            DetailField sltpTriggerType = !order.SLTPTriggerPrice.HasValue
                ? null
                : new DetailField()
                {
                    Name = "panel.newOrderEntry.SLTPTrigger",
                    Value = Localization2.Translate(EnumDescriptionExtensions.GetDescription<TriggerPrice>(order.SLTPTriggerPrice.Value))
                };

            // Last fill price follows the same formatting rule as the main price, and is null when
            // no last price exists.
            DetailField lastFillPrice = new DetailField
            {
                Name = "AdditionalProperty.Last fill price",
                Value = !order.LastPrice.HasValue
                            ? null
                            : (routeInstrument != null && (!order.OrderWasManual.HasValue || !order.OrderWasManual.Value)
                                ? routeInstrument.formatPrice(order.LastPrice.Value, true)
                                : order.LastPrice.Value.ToString("0.################"))
            };

            // -1 is the no-group value here and "-1" the no-bound-order value below; the field is
            // then null and omitted.
            DetailField groupID = new DetailField
            {
                Name = "AdditionalProperty.Order groupID",
                Value = order.OrderGroupId != -1L ? order.OrderGroupId.ToString() : null
            };

            DetailField boundToOrderId = new DetailField
            {
                Name = "AdditionalProperty.Bound to order",
                Value = order.BoundToOrderId != "-1" ? order.BoundToOrderId : null
            };

            // Position ID is only selected in the FILLED case, in place of Bound to order for
            // close orders and for orders not bound to another order.
            DetailField posID = new DetailField
            {
                Name = "Position ID",
                Value = order.PositionId
            };

            DetailField commentsProperty = new DetailField()
            {
                Name = "AdditionalProperty.Comment",
                Value = order.Comment
            };

            // Field names from here on are plain keys without the AdditionalProperty prefix.
            DetailField additTypeProduct = new DetailField() {Name = "productType", Value = productTypeName};

            DetailField routeProperty = new DetailField
            {
                Name = "RouteId",
                Value = order.RouteID.ToString()
            };

            DetailField tradableIdProperty = new DetailField
            {
                Name = "TradableId",
                Value = order.TradableId
            };

            // Asset used to format the margin: the account's default balance asset for
            // non-multi-asset accounts, otherwise the asset named by routeInstrument's Exp2,
            // otherwise null.
            Asset asset = account != null && account.AccountType != AccountType.MultiAsset && account.assetBalanceDefault != null ? account.assetBalanceDefault.Asset :
                routeInstrument != null && !string.IsNullOrEmpty(routeInstrument.Exp2) && TradeApplication.Instance.TradeManager != null && TradeApplication.Instance.TradeManager.DCache != null ? TradeApplication.Instance.TradeManager.DCache.FindAssetByName(routeInstrument.Exp2) :
                                                                                    null;
            // Zero margin is left null and omitted. Without an asset the raw number is printed,
            // and the field is only selected in the REFUSED case.
            string initialMargin = order.InitMargin == 0 ? null : asset != null ? asset.formatTruncatePrice(order.InitMargin) : order.InitMargin.ToString();
                                    
            DetailField initialMarginProperty = new DetailField
            {
                Name = "AdditionalProperty.Init. margin req.",
                Value = initialMargin
            };

            // Send from is the client panel id prefixed with AdditionalProperty., so it is never
            // empty.
            DetailField sendFromProperty = new DetailField
            {
                Name = "AdditionalProperty.Send from",
                Value = "AdditionalProperty." + order.ClientPanelId.ToString()
            };

            List<DetailField> selectedLabels = new List<DetailField>();

            // Comments starting with Basket are blanked, which removes the Comment field from
            // every report that lists it.
            if (!string.IsNullOrEmpty(order.Comment) && order.Comment.StartsWith("Basket"))
            {
                commentsProperty = new DetailField()
                {
                    Name = "AdditionalProperty.Comment",
                    Value = ""
                };
            }

            // commentsTrace has a null value, so the filter always drops it even though every list
            // includes it.
            DetailField commentsTrace = new DetailField()
            {
                Name = "Comments",
                Value = null
            };

            // isPoints adds a points suffix to offset values when the global offset mode is points
            // and an instrument is known.
            bool isPoints = instrument != null && Utils.OffsetMode == OffsetModeView.Points;

            #region Additional SL/TP Params

            // NaN means the order has no stop-loss value. POINTS and POINTS_OFFSET values are
            // labelled and formatted as a price, OFFSET as a plain offset, and any other type as a
            // trailing offset.
            DetailField slPrice = null;
            if (!double.IsNaN(order.StopLossPriceValue))
            {
                if (order.StopLossPriceType == OffsetType.POINTS || order.StopLossPriceType == OffsetType.POINTS_OFFSET)
                {
                    slPrice = new DetailField
                    {
                        Name = "AdditionalProperty.SL price",
                        Value = instrument != null ? instrument.formatPrice(order.StopLossPriceValue, true) : order.StopLossPriceValue.ToString()
                    };
                }
                else if (order.StopLossPriceType == OffsetType.OFFSET)
                {
                    slPrice = new DetailField
                    {
                        Name = "SL offset",
                        Value = (instrument != null ? instrument.formatOffset(order.StopLossPriceValue, false, false) : order.StopLossPriceValue.ToString()) + (instrument != null && isPoints ? " points" : "")
                    };
                }
                else // Trailing offset
                {
                    slPrice = new DetailField
                    {
                        Name = "Tr. SL offset",
                        Value = (instrument != null ? instrument.formatOffset(order.StopLossPriceValue, false, false) : order.StopLossPriceValue.ToString()) + (instrument != null && isPoints ? " points" : "")
                    };
                }
            }

            DetailField slLimitPrice = null;
            // The SL limit value is shown as a price only for POINTS; POINTS_OFFSET and every
            // other type are shown as an offset, unlike the SL price above.
            if (!double.IsNaN(order.StopLossLimitPriceValue))
            {
                if (order.StopLossPriceType == OffsetType.POINTS)
                {
                    slLimitPrice = new DetailField
                    {
                        Name = "AdditionalProperty.SL limit price",
                        Value = instrument != null ? instrument.formatPrice(order.StopLossLimitPriceValue, true) : order.StopLossLimitPriceValue.ToString()
                    };
                }
                else
                {
                    slLimitPrice = new DetailField
                    {
                        Name = "SL limit offset",
                        Value = (instrument != null ? instrument.formatOffset(order.StopLossLimitPriceValue, false, false) : order.StopLossLimitPriceValue.ToString()) + (instrument != null && isPoints ? " points" : "")
                    };
                }
            }

            DetailField slTriggerType = null;
            // The SL trigger field exists only when the order carries an SL trigger; its text is
            // the translated description of the trigger value.
            if (order.SLTriggerPrice.HasValue)
            {
                slTriggerType = new DetailField()
                {
                    Name = "panel.newOrderEntry.SLTrigger",
                    Value = Localization2.Translate(EnumDescriptionExtensions.GetDescription<TriggerPrice>(order.SLTriggerPrice.Value))
                };
            }

            DetailField tpPrice = null;
            // TP has no trailing variant: any type other than POINTS or POINTS_OFFSET is shown as
            // an offset.
            if (!double.IsNaN(order.TakeProfitPriceValue))
            {
                if (order.TakeProfitPriceType == OffsetType.POINTS || order.TakeProfitPriceType == OffsetType.POINTS_OFFSET)
                {
                    tpPrice = new DetailField
                    {
                        Name = "TP price",
                        Value = instrument != null ? instrument.formatPrice(order.TakeProfitPriceValue, true) : order.TakeProfitPriceValue.ToString()
                    };
                }
                else
                {
                    tpPrice = new DetailField
                    {
                        Name = "TP offset",
                        Value = (instrument != null ? instrument.formatOffset(order.TakeProfitPriceValue, false, false) : order.TakeProfitPriceValue.ToString()) + (instrument != null && isPoints ? " points" : "")
                    };
                }
            }

            DetailField tpTriggerType = null;
            if (order.TPTriggerPrice.HasValue)
            {
                tpTriggerType = new DetailField()
                {
                    Name = "panel.newOrderEntry.TPTrigger",
                    Value = Localization2.Translate(EnumDescriptionExtensions.GetDescription<TriggerPrice>(order.TPTriggerPrice.Value))
                };
            }

            #endregion

            #endregion

            // allowInReport false suppresses the message entirely, and addRefused asks for a
            // second partial-reject message ahead of the main one.
            string msgText = null;
            bool allowInReport = true;
            bool addRefused = false;

            // The execution type comes from the message, else is mapped from the order status,
            // else is UNKNOWN, which reaches the default case.
            OrderExecutionType execType = order.ExecutionType.HasValue ? order.ExecutionType.Value : order.OrderStatus.HasValue ? OrderStatusMapper.MapStatusToExecutionType(order.OrderStatus.Value) : OrderExecutionType.UNKNOWN;
            switch (execType)
            {
                // Pending states build their text and fields but clear allowInReport, so
                // PENDING_NEW, PENDING_EXECUTION and PENDING_CANCEL all return an empty array.
                case OrderExecutionType.PENDING_NEW:
                    if (isClose && !hasIsCloseFlag)
                    {
                        msgText = "Close " + generatedType + " order received by broker";
                    }
                    else
                    {
                        msgText = generatedType + " order received by broker";
                    }

                    selectedLabels.AddRange(new[] { userProperty, accountProperty, orderNumberProperty, 
                        boundToOrderId, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty,
                        route, amountProperty, createdByProperty, operationProperty, typeProperty, tifProperty, 
                        additTypeProduct, priceProperty, priceStop, sltpTriggerType, lastFillPrice, 
                        commentsTrace, amountTime, sendFromProperty });

                    allowInReport = false;
                    break;

                case OrderExecutionType.PENDING_EXECUTION:
                    // The PENDING_EXECUTION, PENDING_CANCEL and PENDING_REPLACE headlines are
                    // fixed keys that leave out the type name.
                    msgText = "AdditionalProperty.Order received by STP";
                    selectedLabels.AddRange(new[] { userProperty, accountProperty, orderNumberProperty, 
                        boundToOrderId, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty,
                        route, amountProperty, createdByProperty, operationProperty, typeProperty, 
                        tifProperty, additTypeProduct, priceProperty, priceStop, sltpTriggerType, 
                        lastFillPrice, commentsTrace, amountTime, sendFromProperty });
                    allowInReport = false;
                    break;

                case OrderExecutionType.PENDING_CANCEL:
                    msgText = "AdditionalProperty.Cancel request received by STP";
                    selectedLabels.AddRange(new[] { userProperty, accountProperty, orderNumberProperty, 
                        boundToOrderId, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty,
                        route, amountProperty, createdByProperty, operationProperty, typeProperty, 
                        tifProperty, additTypeProduct, priceProperty, priceStop, sltpTriggerType, 
                        lastFillPrice, commentsTrace, amountTime, sendFromProperty });
                    allowInReport = false;
                    break;

                // PENDING_REPLACE, unlike the other pending states, keeps allowInReport and is
                // reported.
                case OrderExecutionType.PENDING_REPLACE:
                    msgText = "AdditionalProperty.Replace request received by STP";
                    selectedLabels.AddRange(new[] { userProperty, accountProperty, orderNumberProperty, 
                        boundToOrderId, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty,
                         route, amountProperty, createdByProperty, operationProperty, typeProperty, 
                        tifProperty, additTypeProduct, priceProperty, priceStop, sltpTriggerType, 
                        lastFillPrice, commentsTrace, amountTime, sendFromProperty });
                    break;
                
                // From RESTATED on, most field lists also carry the SL/TP price, offset and
                // trigger fields.
                case OrderExecutionType.RESTATED:
                    msgText = generatedType + " order restated";
                    selectedLabels.AddRange(new[] { userProperty, accountProperty, orderNumberProperty, 
                          boundToOrderId, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty,
                          route, amountProperty, createdByProperty, operationProperty, typeProperty, 
                          tifProperty, additTypeProduct, priceProperty, priceStop, sltpTriggerType, lastFillPrice, 
                          slPrice, slLimitPrice, slTriggerType, tpPrice, tpTriggerType, commentsTrace, 
                          amountTime, sendFromProperty });
                break;

                case OrderExecutionType.ACTIVATED:
                    msgText = generatedType + " order activated";
                    selectedLabels.AddRange(new[] { userProperty, accountProperty, orderNumberProperty, 
                          boundToOrderId, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty,
                          route, amountProperty, createdByProperty, operationProperty, typeProperty, 
                          tifProperty, additTypeProduct, priceProperty, priceStop, sltpTriggerType, lastFillPrice,  
                          slPrice, slLimitPrice, slTriggerType, tpPrice, tpTriggerType, commentsTrace, 
                          amountTime, sendFromProperty });
                    break;

                case OrderExecutionType.NEW:
                    if (isClose && !hasIsCloseFlag)
                    {
                        msgText = "Close " + generatedType + " order created";
                    }
                    else
                    {
                        msgText = generatedType + " order created";
                    }
                    // Status suffixes: off market and unplaced extend the text, while waiting
                    // market replaces the whole headline.
                    if (order.OrderStatus == OrderStatus.STATUS_OFF_MARKET)
                    {
                        msgText += " is off market";
                    }
                    if (order.OrderStatus == OrderStatus.STATUS_UNPLACED)
                    {
                        msgText += " is unplaced";
                    }
                    if (order.OrderStatus == OrderStatus.STATUS_WAITING_MARKET)
                    {
                        msgText = generatedType + " order is awaiting market";
                    }
                    selectedLabels.AddRange(new[] { userProperty, accountProperty, orderNumberProperty, 
                          boundToOrderId, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty,
                          route, amountProperty, createdByProperty, operationProperty, typeProperty, 
                          tifProperty, additTypeProduct, priceProperty, priceStop, sltpTriggerType, lastFillPrice,
                          slPrice, slLimitPrice, slTriggerType, tpPrice, tpTriggerType, commentsTrace, 
                          amountTime, sendFromProperty });

                    // Market orders drop the price field and are not marked bold.
                    if (order.OrderType == OrderTypeMarket)
                    {
                        selectedLabels.Remove(priceProperty);
                        mergeCountCreate = false;
                    }
                break;

                case OrderExecutionType.REPLACED:
                    // A close order that is active, not managed in the cache, and replaced with
                    // unchanged price, TIF, quantity and type counts as no real change and returns
                    // no messages.
                    if (isClose && hasIsCloseFlag)
                    {
                        var oldOrder = TradeApplication.Instance.TradeManager.DCache?.OpenOrdersCache.FindOrder(order.OrderNumber);

                        if (oldOrder != null && ((!oldOrder.IsManaged &&
                            order.RealActive &&
                            order.Price == oldOrder.Price &&
                            order.TimeInForce == oldOrder.TimeInForce &&
                            order.Quantity == oldOrder.Amount &&
                            order.OrderType == oldOrder.OrderType)))
                        {                            
                            //Skip report
                            return new DetailMessage[] { };
                        }
                    }

                    msgText = generatedType + " order replaced";                   
                    selectedLabels.AddRange(new[] { userProperty, accountProperty, orderNumberProperty, 
                          boundToOrderId, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty,
                          route, amountProperty, createdByProperty, operationProperty, typeProperty, 
                          tifProperty,  additTypeProduct, priceProperty, priceStop, sltpTriggerType, lastFillPrice, 
                          slPrice, slLimitPrice, slTriggerType, tpPrice, tpTriggerType, commentsTrace, 
                          amountTime, sendFromProperty });
                break;

                case OrderExecutionType.CANCELED:
                    // A market order whose comment is rollback position, in any letter case, gets
                    // its own headline instead of the canceled text.
                    if (!string.IsNullOrEmpty(order.Comment) && (order.Comment.ToLower() == "rollback position") && order.OrderType == OrderTypeMarket)
                    {
                        msgText = "AdditionalProperty.Rollback position";
                    }
                    else
                    {
                        msgText = generatedType + " order canceled";
                    }
                    selectedLabels.AddRange(new[] { userProperty, accountProperty, orderNumberProperty, 
                          boundToOrderId, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty,
                          route, amountProperty, createdByProperty, operationProperty, typeProperty, 
                          tifProperty, additTypeProduct, priceProperty, priceStop, sltpTriggerType, lastFillPrice, slPrice, slLimitPrice, 
                          slTriggerType, tpPrice, tpTriggerType, commentsTrace, amountTime, sendFromProperty });
                    break;

                case OrderExecutionType.REFUSED:
                    // The rejected report is the only one that lists the initial margin
                    // requirement; it also lists the main comment, as FILLED and the default case
                    // do.
                    msgText = generatedType + " order rejected";
                    selectedLabels.AddRange(new[] { userProperty, accountProperty, orderNumberProperty, 
                          boundToOrderId, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty,
                          route, amountProperty, createdByProperty, operationProperty, typeProperty, 
                          tifProperty,  additTypeProduct, priceProperty, priceStop, sltpTriggerType, lastFillPrice, slPrice, 
                          slLimitPrice, slTriggerType, tpPrice, tpTriggerType, initialMarginProperty, commentsTrace, amountTime, 
                          commentsProperty, sendFromProperty });
                break;

                case OrderExecutionType.PART_FILLED:
                    // Fill messages say close for any order that isn't open.
                    if (isClose || hasIsCloseFlag)
                    {
                        msgText = "Partially filled close " + generatedType + " order";
                    }
                    else
                    {
                        msgText = "Partially filled " + generatedType + " order";
                    }
                    selectedLabels.AddRange(new[] { userProperty, accountProperty, orderNumberProperty, 
                          boundToOrderId, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty,
                          route, amountProperty, createdByProperty, operationProperty, typeProperty, 
                          tifProperty, additTypeProduct, priceProperty, priceStop, sltpTriggerType, lastFillPrice, 
                          commentsTrace, amountTime, sendFromProperty });
                break;

                case OrderExecutionType.FILLED:
                    if (isClose || hasIsCloseFlag)
                    {
                        msgText = "Filled close " + generatedType + " order";
                    }
                    else
                    {
                        msgText = "Filled " + generatedType + " order";
                    }

                    if (order.ExecutionType == OrderExecutionType.REFUSED)
                    {
                        addRefused = true;
                    }

                    if (order.ExecutionType == OrderExecutionType.CANCELED && refusedAmount != 0)
                    {
                        msgText = generatedType + " order partially reject";

                        selectedLabels.AddRange(new[]{userProperty, accountProperty, orderNumberProperty,
                            !isClose && !hasIsCloseFlag && order.BoundToOrderId != "-1" ? boundToOrderId : posID, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty,
                            route, amountFilledProperty, refusedAmountProperty, createdByProperty, operationProperty,
                            typeProperty, tifProperty, additTypeProduct, priceProperty, slPrice, slLimitPrice, slTriggerType, tpPrice, tpTriggerType,
                            priceStop, sltpTriggerType, lastFillPrice, commentsTrace, amountTime, commentsProperty, sendFromProperty});
                    }
                    else
                    {
                        // Bound to order is shown for an open order bound to another order;
                        // otherwise Position ID takes its place in the same slot.
                        selectedLabels.AddRange(new[] { userProperty, accountProperty, orderNumberProperty, 
                            !isClose && !hasIsCloseFlag && order.BoundToOrderId != "-1" ? boundToOrderId : posID, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty,
                            route, amountProperty, createdByProperty, operationProperty, typeProperty, 
                            tifProperty, additTypeProduct, priceProperty, slPrice, slLimitPrice, slTriggerType, tpPrice, tpTriggerType, 
                            priceStop, sltpTriggerType, lastFillPrice, commentsTrace, amountTime, commentsProperty, sendFromProperty });
                    }

                break;

                case OrderExecutionType.ACCEPTED:
                    msgText = generatedType + " order accepted";
                    selectedLabels.AddRange(new[] { userProperty, accountProperty, orderNumberProperty, 
                          boundToOrderId, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty,
                          route, amountProperty, createdByProperty, operationProperty, typeProperty, 
                          tifProperty, additTypeProduct, priceProperty, priceStop, sltpTriggerType, lastFillPrice, commentsTrace, amountTime, sendFromProperty });
                break;

                default:
                    // Unmapped execution types still produce a report, with the type named in the
                    // text.
                    msgText = "Unknown message exectionType " + execType;
                    selectedLabels.AddRange(new[] { userProperty, accountProperty, orderNumberProperty, 
                          boundToOrderId, groupID, instrumentProperty, instrumentTypeProperty, exchangeTradingProperty, 
                          route, amountProperty, createdByProperty, operationProperty, typeProperty, 
                          tifProperty, additTypeProduct, priceProperty, priceStop, sltpTriggerType, lastFillPrice, commentsTrace, amountTime, commentsProperty, sendFromProperty });
                break;
            }

            // Route id and tradable id close every list, whatever the case.
            selectedLabels.AddRange(new[] { routeProperty, tradableIdProperty });

            if (order.ExecutionType == OrderExecutionType.ACTIVATED)
            {
                msgText = generatedType + " order activated";
            }

            // A comment containing Mutual tags the headline, after every other text change.
            if (!string.IsNullOrEmpty(order.Comment) && order.Comment.Contains("Mutual"))
            {
                msgText += " (Mutual)";
            }

            if (selectedLabels.Count == 0)
            {
                throw new ArgumentException("Error selectedLabels is empty, can't Utils.GenerateReportMessage(OpenOrderMessage order) ");
            }

            List<string[]> additionAttribute = new List<string[]>();
            // Null fields and empty values are dropped, so the report shows only populated
            // attributes, in the order the case listed them.
            foreach (DetailField prop in selectedLabels)
            {
                if (prop == null || String.IsNullOrEmpty(prop.Value))
                {
                    continue;
                }

                prop.Value = (prop.Value != null ? prop.Value : "");

                // When routeInstrument hides routes, the Route field is left out even if it has a
                // value.
                if (routeInstrument != null && routeInstrument.IsHideRouteMode && route == prop)
                    continue;

                additionAttribute.Add(new string[] { prop.Name, prop.Value});
            }
            if (allowInReport)
            {
                // Each message carries LogCateg "1" and the order's Roundtrip; Bold comes from
                // mergeCountCreate.
                DetailMessage label = new DetailMessage(){Name = msgText, Data = additionAttribute.ToArray(), LogCateg = "1", Bold = mergeCountCreate};
                label.Roundtrip = order.Roundtrip;
                if (addRefused)
                {
                    msgText = "Partially reject " + generatedType + " order";
                    DetailMessage label2 = new DetailMessage() { Name = msgText, Data = additionAttribute.ToArray(), LogCateg = "1"};
                    label2.Roundtrip = order.Roundtrip;
                    return new DetailMessage[] { label2, label };
                }
                return new[] { label };
            }
            // Suppressed pending states end here with an empty array.
            return new DetailMessage[] { };
        }

        //------------------------------------------------------------------------------------------
        public static DetailMessage BuildPositionReportMessage(PositionMessage position)
        //------------------------------------------------------------------------------------------
        {
            // A position message yields a report only when ModifiedAmount is set; otherwise null
            // is returned, not an empty message.
            DetailMessage label = null;
            if (position.ModifiedAmount.HasValue)
            {
                // The account and instrument lookups can both fail; their rows then hold empty
                // strings rather than being dropped.
                Account account = TradeApplication.Instance.TradeManager.DCache?.AccountCache.FindAccount(position.Account);
                IInstrument instrument = TradeApplication.Instance.TradeManager.Instruments.FindInstrument(position.TradableId, position.RouteId);

                // Unlike order reports, rows are added in a fixed order without any filtering, so
                // the message always has six rows.
                List<string[]> additionAttribute =  new List<string[]>();
                additionAttribute.Add(new string[] { "AdditionalProperty.User", account?.UserLogin ?? string.Empty});
                additionAttribute.Add(new string[] { "AdditionalProperty.Account", account?.AccountLogin ?? string.Empty });
                additionAttribute.Add(new string[] { "AdditionalProperty.posId", position.PositionId ?? string.Empty});
                additionAttribute.Add(new string[] { "AdditionalProperty.Instrument", instrument?.DisplayName ?? string.Empty});                
                additionAttribute.Add(new string[] { "AdditionalProperty.Amount" , position.ModifiedAmount.Value.ToString()});
                // ProductType must be set whenever ModifiedAmount is, since reading Value on an
                // empty nullable throws InvalidOperationException.
                additionAttribute.Add( new string[] { "AdditionalProperty.productType", CachedInstrument.GetProductTypeName(instrument, position.ProductType.Value)});
                List<string[]> selectedLabels = additionAttribute;
                // Unlike order reports, no LogCateg, Bold or Roundtrip is set on this message.
                label = new DetailMessage() { Name = "AdditionalProperty.productTypeModified", Data = selectedLabels.ToArray()};
            }

            return label;
        }
    }
}
