/*
 * Turns the scalper panel's commands into trading requests: buy, sell, close, reverse and
 * sell-at-level orders, closing the current position, cancelling working orders and moving a found
 * order's price. Each order command first picks a price path from its trading model, then calls
 * ValidateOrder, and only then fills the shared orderBuilder and calls PlaceOrder. ValidateOrder
 * combines the optional lot checks with a net-position limit against ClosePositionVolume. Cancel
 * and close requests run on the thread pool, and cancel results come back through
 * OnCancelOrdersCompleted, which moves back to the control's thread before showing an error.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Windows.Forms;
using App.Panels;
using Core2;
using Instruments2;
using MessageFactories;
using Messages;
using Parties;
using Pricing;
using Resources;
using RssManagement;
using Screens;
using com.TalnoNor.Trading.cache;
using com.TalnoNor.Trading.util;

using CloseCallback = Connections.ResultCallback;
using CloseRequest = Connections.OrderResult;
using TradeItem = OrderTypes.PositionBase;
using OrderSide = App.Alerts.OffsetType;
using MarketDepth2 = Charting3.SpreadBook;
using DepthSide = Charting3.QuoteCacheBase;
using ISettingsProvider = QuickTableControls.ISettingsProvider;
using ClosePositionOrder = App.Messages.OrderDetailsMessage;
using ClosePositionMessageFactory = MessageFactories.ClosePositionOrderFactory;
using static OrderEntry.OrderEntryExtensions;
namespace Scalper
{
    public partial class ScalperControl : Control, ILocalizable, IQuoteListener, IPropertyProvider, ISettingsProvider
    {
        /// <summary>
        /// Checks that new position do not exceed position limit
        /// </summary>
        /// <param name="newAmount">Amount that will be used</param>
        /// <param name="operation">Buy or sell</param>
        /// <returns>True if passes limit check</returns>
        private bool ValidateOrder(double newAmount = 0, int operation = 10000)
        {
            // With useTicketRules set, every check below is skipped, including the canPlaceOrders
            // refusal and the position limit, so the method returns true at once.
            if (useTicketRules) return true;

            OrderTypes.Position2 position;

            if (!useTicketRules)
            {
                // The warning is shown before returning false, so a caller that gets false needs
                // no message of its own.
                if (!canPlaceOrders)
                {
                    List<LocalizedMessage> warnMessages = new List<LocalizedMessage>() { new LocalizedMessage("Scalper.refuse") };
                    List<LocalizedMessage> additionalMessages = new List<LocalizedMessage>() { new LocalizedMessage("Scalper.Trading is not supported") };
                    MainForm.Instance.Warnings.ShowWarning(warnMessages, additionalMessages);
                    return false;
                }

                // Callers that pass no amount (ClosePositions, CancelOrders, the Move methods)
                // leave newAmount at 0, so for them only the canPlaceOrders and position-limit
                // checks apply.
                if (newAmount != 0)
                {
                    double buyMaxLots = Trading.Orders.LotLimits.GetMinOrderLots(Instrument, TradingAccount, SelectedProductType);
                    double sellMaxLots = Trading.Orders.LotLimits.GetMaxOrderLots(Instrument, TradingAccount, SelectedProductType);
                    decimal lotStep = Trading.Orders.LotLimits.GetLotStep(TradingAccount, Instrument, SelectedProductType);

                    // ValidateLots signals a pass with a null or empty string; any other text is
                    // shown to the user untranslated as the detail line.
                    string error = ValidateLots(buyMaxLots, sellMaxLots, lotStep, newAmount);
                    if (!string.IsNullOrEmpty(error))
                    {
                        List<LocalizedMessage> warnMessages = new List<LocalizedMessage>() { new LocalizedMessage("Scalper.refuse")};
                        List<LocalizedMessage> additionalMessages = new List<LocalizedMessage>() { new LocalizedMessage(error, MessageTranslation.Raw, MessageFormat.Text) };
                        MainForm.Instance.Warnings.ShowWarning(warnMessages, additionalMessages);
                        return false;
                    }
                }
            }


            // The position is read once into a local, so the sign and amount below both come from
            // the same object even if currentPosition is replaced meanwhile.
            position = currentPosition;

            double total = 0;
            if (position != null)
            {
                // The current amount is signed as positive for side 10000 and negative otherwise.
                // A position of 5 on side 10000 contributes +5, and the same position on the other
                // side contributes -5.
                total += ((TradeItem)position).GetAmount() * (((TradeItem)position).GetSide() == 10000 ? 1 : -1);
            }

            // The order amount gets the same signing from the operation, so total is the expected
            // net position after the order fills. For example, +5 held and a 3-lot order with
            // operation 10001 gives total 5 - 3 = 2.
            newAmount = operation == 10000 ? newAmount : -newAmount;
            total += newAmount;

            // Only the size of the net result is limited. With ClosePositionVolume 4 and +5 held,
            // a 3-lot order on side 10000 gives total 8 and goes on to the next check, while a
            // 3-lot order on side 10001 gives total 2 and passes at once.
            if (Math.Abs(total) > ClosePositionVolume)
            {
                // An order that leaves the net position smaller than the one held is still allowed
                // above the limit. With ClosePositionVolume 4 and 10 held, a 3-lot reducing order
                // gives total 7, and since 10 > 7 it returns true.
                if (position != null && Math.Abs(((TradeItem)position).GetAmount()) > Math.Abs(total))
                {
                    return true;
                }
                List<LocalizedMessage> warnMessages = new List<LocalizedMessage>() { new LocalizedMessage("Scalper.refuse")};
                List<LocalizedMessage> additionalMessages = new List<LocalizedMessage>() { new LocalizedMessage("Scalper.ExpectedPositionLimitExceed")};
                MainForm.Instance.Warnings.ShowWarning(warnMessages, additionalMessages);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Cancels previously placed orders after position were closed
        /// </summary>
        private void CancelOrdersAfterClose()
        {
            // Like the other cancel helper, this does nothing when orders cannot be placed or when
            // ticket rules are in use.
            if (!canPlaceOrders || useTicketRules) return;

            if (CancewelroTofterClosing)
            {
                Utils.Log("Cancel all orders",
                    "Scalper: Cancel all orders after close position",
                    EventCategory.Warning);
                // CancelOrders is called only when FindOrder returns null, and it runs its own
                // trading and ValidateOrder checks before sending anything.
                if (FindOrder == null) CancelOrders();
            }
        }

        /// <summary>
        /// Cancels previously placed orders before position were opened
        /// </summary>
        private void CancelOrdersBeforeOpen()
        {
            if (!canPlaceOrders || useTicketRules) return;

            if (CancelOrderBeforeOpening)
            {
                Utils.Log("Cancel all orders",
                    "Scalper: Cancel all orders before open position",
                    EventCategory.Warning);
                // The warning is logged whenever the setting is on, but orders are cancelled only
                // when FindOrder returns an order.
                if (FindOrder != null) CancelOrders();
            }
        }

        /// <summary>
        /// Resolves the base price used for the limit price calculation
        /// </summary>
        /// <param name="curTradingModel">Model that we are using</param>
        /// <returns>Base price</returns>
        private double ResolveLimitPrice(ScalperTradingModel curTradingModel)
        {
            // Falls back to scalperLevelPrice when the offset type is neither Bid (the fixed level) nor Last. It
            // also falls back when Last is chosen but no last quote exists yet.
            double distance = scalperLevelPrice;

            // Only the Bid and Last cases change the starting value. Bid returns fixedLevelPrice
            // directly, with no instrument check.
            switch (curTradingModel.ScalperLevelOffsetLimitType)
            {
                case ScalperLevelOffsetLimitType.Bid:
                    distance = fixedLevelPrice;
                    break;

                case ScalperLevelOffsetLimitType.Last:
                    if (instrument != null && instrument.LastQuote != null)
                    {
                        // The last price is read through Level1 for the current account; LastQuote
                        // is only checked for null, not used for the price.
                        distance = instrument.Level1.getLastPrice(account, true);
                    }
                    break;
            }

            return distance;
        }

        /// <summary>
        /// Calculates price for the given amount from market depth
        /// </summary>
        /// <param name="amount">Order amount</param>
        /// <param name="buysell">Action to buy or sell</param>
        /// <returns>Calculated price</returns>
        private double CalculateVolumePrice(double amount, int buysell)
        {
            try
            {
                // Every failure path here returns 0, the same price the Market branch of the
                // callers sends.
                if (instrument == null)
                {
                    return 0;
                }
                MarketDepth2 depth = DepthProvider.GetMarketDepth(Instrument, TradingAccount);
                if (depth == null)
                {
                    return 0;
                }
                // Side 10000 fills against the bid book and any other side against the ask book,
                // both taken for TradingAccount.
                DepthSide executor = (buysell == 10000 ? depth.GetBidBook(TradingAccount) : depth.GetAskBook(TradingAccount));
                return executor == null ? 0 : executor.GetFillPrice(amount, instrument);
            }
            catch (Exception ex)
            {
                // Exceptions from depth lookup or GetFillPrice are logged and turned into a 0
                // price instead of reaching the order command.
                Utils.LogException(ex);
                return 0;
            }
        }

        /// <summary>
        /// Places an order on side 10000 using buyTradingModel to choose between a market price, a
        /// limit price offset from ResolveLimitPrice, or a depth fill price.
        /// </summary>
        public void PlaceBuyOrder()
        {
            if (IsTradingEnabled)
            {
                var placedFrom = 10031;
                double price = 0;
                int bidask = 10000;
                double amount = CurrentModel.Quantity;

                // With usePositionAmount set and a position open, the whole position amount
                // replaces the model quantity for both the limit check and the order.
                if (currentPosition != null && usePositionAmount)
                {
                    amount = ((TradeItem)currentPosition).GetAmount();
                }

                ScalperTradingModel model = buyTradingModel;
                // ShowAskLine overrides the model's type, so the order goes out on the Market path
                // with price 0 and placedFrom 10031 whatever the model says.
                if (ShowAskLine || model.ScalperTradingModelType == ScalperTradingModelType.Market)
                {
                    placedFrom = 10031;
                    price = 0;
                }
                else if (model.ScalperTradingModelType == ScalperTradingModelType.Limit)
                {
                    placedFrom = 10030;

                    if (instrument != null)
                    {
                        // The buy side passes the negated LimitOffset, while PlaceSellOrder passes
                        // it unchanged, so the two sides move in opposite directions from the same
                        // base price. With no instrument the price falls back to 0.
                        price = (double)instrument.CalculatePrice(ResolveLimitPrice(model), (decimal)(-model.LimitOffset), true);
                    }
                    else
                    {
                        price = 0;
                    }
                }
                else if (model.ScalperTradingModelType == ScalperTradingModelType.PutOverVolume)
                {
                    placedFrom = 10030;
                    // The price comes from the depth book for model.Volume, not for the order
                    // amount, and is 0 when depth is missing.
                    price = CalculateVolumePrice(model.Volume, bidask);
                }

                // The check runs after the price is worked out but before the builder is touched,
                // so a refused order leaves orderBuilder unchanged.
                if (!ValidateOrder(amount, bidask))
                {
                    return;
                }

                // orderBuilder is shared by every order command, so the source and tag are set
                // again just before each PlaceOrder call.
                orderBuilder.SetPlacedFrom(PlacedFrom.SCALPER);
                orderBuilder.SetOrderTag(Utils.GetOrderTag(account, instrument));

                // Time in force and expiration are both derived from placedFrom, so the Market and
                // Limit paths can get different validity.
                PlaceOrder(orderBuilder, instrument, account, placedFrom, price, bidask, amount, Utils.GetDefaultTif(placedFrom, instrument), SelectedProductType, 0, false, false, 0, OrderSide.Limit, null, false, 0, OrderSide.Limit, Utils.GetExpireTime(placedFrom, Utils.ExpirationMode, Utils.ExpirationDate, Utils.ExpirationTime, instrument), false, 0, 0, true);
            }
        }

        /// <summary>
        /// Mirrors PlaceBuyOrder for side 10001, using sellTradingModel and an unnegated limit
        /// offset.
        /// </summary>
        public void PlaceSellOrder()
        {
            if (IsTradingEnabled)
            {
                var placedFrom = 10031;
                double price = 0;
                int bidask = 10001;
                double amount = CurrentModel.Quantity;

                if (currentPosition != null && usePositionAmount)
                {
                    amount = ((TradeItem)currentPosition).GetAmount();
                }

                ScalperTradingModel model = sellTradingModel;
                if (ShowAskLine || model.ScalperTradingModelType == ScalperTradingModelType.Market)
                {
                    placedFrom = 10031;
                    price = 0;
                }
                else if (model.ScalperTradingModelType == ScalperTradingModelType.Limit)
                {
                    placedFrom = 10030;

                    if (instrument != null)
                    {
                        // Unlike the buy path, the offset is passed as it is, so for the same
                        // model the sell limit sits on the other side of the base price.
                        price = (double)instrument.CalculatePrice(ResolveLimitPrice(model), (decimal)model.LimitOffset, true);
                    }
                    else
                    {
                        price = 0;
                    }
                }
                else if (model.ScalperTradingModelType == ScalperTradingModelType.PutOverVolume)
                {
                    placedFrom = 10030;
                    // The depth side follows bidask, so side 10001 fills against the ask book in
                    // CalculateVolumePrice.
                    price = CalculateVolumePrice(model.Volume, bidask);
                }

                if (!ValidateOrder(amount, bidask))
                {
                    return;
                }

                orderBuilder.SetPlacedFrom(PlacedFrom.SCALPER);
                orderBuilder.SetOrderTag(Utils.GetOrderTag(account, instrument));

                PlaceOrder(orderBuilder, instrument, account, placedFrom, price, bidask, amount, Utils.GetDefaultTif(placedFrom, instrument), SelectedProductType, 0, false, false, 0, OrderSide.Limit, null, false, 0, OrderSide.Limit, Utils.GetExpireTime(placedFrom, Utils.ExpirationMode, Utils.ExpirationDate, Utils.ExpirationTime, instrument), false, 0, 0, true);
            }
        }

        /// <summary>
        /// Sends an order for the current position using closeTradingModel; nothing happens when
        /// trading is off or no position is open.
        /// </summary>
        public void PlaceClosingOrder()
        {
            if (IsTradingEnabled && currentPosition != null)
            {
                var placedFrom = 10031;
                double price = 0;
                // bidask is taken straight from the position's side and drives the model slot, the
                // offset sign, the depth side and the limit check.
                int bidask = ((TradeItem)currentPosition).GetSide();
                double amount = CurrentModel.Quantity;

                // Here the position amount replaces the quantity whenever usePositionAmount is
                // set, since a position is already known to exist.
                if (usePositionAmount)
                {
                    amount = ((TradeItem)currentPosition).GetAmount();
                }

                ScalperTradingModel model = closeTradingModel;
                if (ShowAskLine || model.ScalperTradingModelType == ScalperTradingModelType.Market)
                {
                    placedFrom = 10031;
                    price = 0;
                }
                else if (model.ScalperTradingModelType == ScalperTradingModelType.Limit)
                {
                    placedFrom = 10030;

                    // This writes into the shared closeTradingModel, so the side slot chosen here
                    // remains for later uses of that model.
                    if (bidask == 10000)
                    {
                        model.ScalperOrderType = ScalperOrderType.Buy;
                    }
                    else
                    {
                        model.ScalperOrderType = ScalperOrderType.Sell;
                    }

                    // The offset sign depends on the side. Side 10000 sends -LimitOffset, so an
                    // offset of 2 becomes -2, and any other side sends +2. Unlike the buy path,
                    // instrument is not checked for null before CalculatePrice.
                    price = (double)instrument.CalculatePrice(ResolveLimitPrice(model), (decimal)(-model.LimitOffset * (bidask == 10000 ? 1 : -1)), true);
                }
                else if (model.ScalperTradingModelType == ScalperTradingModelType.PutOverVolume)
                {
                    placedFrom = 10030;
                    price = CalculateVolumePrice(model.Volume, bidask);
                }

                if (!ValidateOrder(amount, bidask))
                {
                    return;
                }

                orderBuilder.SetPlacedFrom(PlacedFrom.SCALPER);
                orderBuilder.SetOrderTag(Utils.GetOrderTag(account, instrument));
                PlaceOrder(orderBuilder, instrument, account, placedFrom, price, bidask, amount, Utils.GetDefaultTif(placedFrom, instrument), SelectedProductType, 0, false, false, 0, OrderSide.Limit, null, false, 0, OrderSide.Limit, Utils.GetExpireTime(placedFrom, Utils.ExpirationMode, Utils.ExpirationDate, Utils.ExpirationTime, instrument), false, 0, 0, true);
            }
        }

        /// <summary>
        /// Sends an order on the side opposite the current position using reverseTradingModel;
        /// nothing happens without an open position.
        /// </summary>
        public void PlaceReversingOrder()
        {
            if (IsTradingEnabled && currentPosition != null)
            {
                var placedFrom = 10031;
                double price = 0;
                // Side 10000 maps to 10001 and any other side maps to 10000, so the order always
                // opposes the position.
                int bidask = ((TradeItem)currentPosition).GetSide() == 10000 ? 10001 : 10000;
                double amount = CurrentModel.Quantity;

                // The model quantity is capped at the position amount. With a quantity of 10 and a
                // position of 4, the amount sent is 4.
                if (amount > ((TradeItem)currentPosition).GetAmount())
                {
                    amount = ((TradeItem)currentPosition).GetAmount();
                }

                // When usePositionAmount is set, this overrides the cap above with the full
                // position amount.
                if (currentPosition != null && usePositionAmount)
                {
                    amount = ((TradeItem)currentPosition).GetAmount();
                }

                ScalperTradingModel model = reverseTradingModel;
                if (ShowAskLine || model.ScalperTradingModelType == ScalperTradingModelType.Market)
                {
                    placedFrom = 10031;
                    price = 0;
                }
                else if (model.ScalperTradingModelType == ScalperTradingModelType.Limit)
                {
                    placedFrom = 10030;

                    // Like the close path, this writes the side slot into the shared
                    // reverseTradingModel.
                    if (bidask == 10000)
                    {
                        model.ScalperOrderType = ScalperOrderType.Buy;
                    }
                    else
                    {
                        model.ScalperOrderType = ScalperOrderType.Sell;
                    }

                    placedFrom = 10030;
                    // For a buy-side reverse order the offset is negative and for a sell-side one
                    // it is positive, the same signs PlaceBuyOrder and PlaceSellOrder use.
                    price = (double)instrument.CalculatePrice(ResolveLimitPrice(model), (decimal)(model.LimitOffset * (bidask == 10000 ? -1 : 1)), true);
                }
                else if (model.ScalperTradingModelType == ScalperTradingModelType.PutOverVolume)
                {
                    placedFrom = 10030;
                    // As in the other paths, a missing depth book gives price 0 while placedFrom
                    // stays 10030.
                    price = CalculateVolumePrice(model.Volume, bidask);
                }

                if (!ValidateOrder(amount, bidask))
                {
                    return;
                }

                orderBuilder.SetPlacedFrom(PlacedFrom.SCALPER);
                orderBuilder.SetOrderTag(Utils.GetOrderTag(account, instrument));

                PlaceOrder(orderBuilder, instrument, account, placedFrom, price, bidask, amount, Utils.GetDefaultTif(placedFrom, instrument), SelectedProductType, 0, false, false, 0, OrderSide.Limit, null, false, 0, OrderSide.Limit, Utils.GetExpireTime(placedFrom, Utils.ExpirationMode, Utils.ExpirationDate, Utils.ExpirationTime, instrument), false, 0, 0, true);
            }
        }

        /// <summary>
        /// The stop flag is written both on the control and on scalperLevelSettings, so code
        /// reading either one sees the scalper as stopped.
        /// </summary>
        public void StopScalper()
        {
            scalperStopped = true;
            scalperLevelSettings.scalperStopped = true;
        }

        /// <summary>
        /// Closes the current position with a single close message instead of an opposing order,
        /// after the trading, limit and close-allowance checks.
        /// </summary>
        public void ClosePositionAtMarket()
        {
            try
            {
                if (!IsTradingEnabled)
                {
                    return;
                }

                if (!ValidateOrder())
                {
                    return;
                }
                OrderTypes.Position2 position = currentPosition;
                if (position == null)
                {
                    return;
                }

                // Verifying position status
                if (!TradeHistory.TradeAllowance.CheckPositionClose(position, false, false).IsAllowed)
                {
                    // A position whose close the TradeAllowance check does not allow is left alone
                    // without a message from this method.
                    return;
                }

                // The message is built on the calling thread from the local position, so later
                // changes to currentPosition do not affect the request.
                ClosePositionOrder reversePositionMessage = ClosePositionMessageFactory.Create(position, PlacedFrom.SCALPER);
                // Sending runs on the thread pool; an exception thrown inside SendClosePosition
                // surfaces on the task and is not caught by the catch below.
                Task.Run(() => ((TradeItem)position).GetAccount().DataCache.SendClosePosition(reversePositionMessage));
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Closing runs before cancelling, and each of the two calls repeats the trading and
        /// ValidateOrder checks on its own.
        /// </summary>
        public void CloseAllPositionsAndOrders()
        {
            if (!IsTradingEnabled)
            {
                return;
            }

            // If ValidateOrder refuses inside ClosePositions, CancelOrders runs the same check and
            // is refused as well.
            ClosePositions();
            CancelOrders();
        }

        /// <summary>
        /// Closes only the current position for this control, passing it as a one-item list to the
        /// shared close panel logic.
        /// </summary>
        public void ClosePositions()
        {
            try
            {
                if (!IsTradingEnabled)
                {
                    return;
                }

                if (!ValidateOrder())
                {
                    return;
                }
                OrderTypes.Position2 position = currentPosition;
                if (position != null)
                {
                    // The first argument to ClosePositions is false here; the list holds the
                    // locally read position, so a null currentPosition sends nothing.
                    CloseAllPositionsPanel.ClosePositions(false, new ArrayList(new OrderTypes.Position2[] { position }), PlacedFrom.SCALPER);
                }

            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Cancels every working order that GroupOrdersByPrice returns for this account, instrument
        /// and product type, on both bid and ask sides.
        /// </summary>
        public void CancelOrders()
        {
            try
            {
                if (!IsTradingEnabled)
                {
                    return;
                }
                if (!ValidateOrder())
                {
                    return;
                }

                List<String> ids = new List<string>();
                // Orders are gathered per price level; passing -1 and null here means the grouping
                // is not narrowed to a single level by this call.
                List<PriceLevelInfo> activeOrders = GroupOrdersByPrice(account, instrument, GetOrderPrice, -1, null, SelectedProductType);
                // Each price level holds separate bid and ask lists, and both are drained into one
                // id list so a single cancel request covers them.
                for (int j = 0; j < activeOrders.Count; j++)
                {
                    for (int asks = 0; asks < activeOrders[j].ViewedBidOrders.Count; asks++)
                    {
                        ids.Add(((TradeItem)activeOrders[j].ViewedBidOrders[asks]).GetId());
                    }

                    for (int asks = 0; asks < activeOrders[j].ViewedAskOrders.Count; asks++)
                    {
                        ids.Add(((TradeItem)activeOrders[j].ViewedAskOrders[asks]).GetId());
                    }
                }

                // No request is sent when there are no ids, so OnCancelOrdersCompleted is not
                // called in that case.
                if (ids.Count > 0)
                {
                    // The cancel request runs on the thread pool, so its completion callback may
                    // arrive on a worker thread.
                    Task.Run(() => global::Charting.UserSession.Current.DCache.ConnectionManager.CancelOrders(ids, OnCancelOrdersCompleted, null, PlacedFrom.SCALPER));
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }
        }

        /// <summary>
        /// Receives the cancel result; it may be called off the UI thread and shows an error only
        /// when the message text reports one.
        /// </summary>
        private void OnCancelOrdersCompleted(CloseRequest parameter)
        {
            try
            {
                // When called from another thread, the method reposts itself to the control's
                // thread and returns; the error check then runs on the second call.
                if (InvokeRequired)
                {
                    BeginInvoke(new CloseCallback(OnCancelOrdersCompleted), parameter);
                }
                else
                    if (parameter != null && !String.IsNullOrEmpty(parameter.Message) && parameter.Message.IndexOf("error") != -1)
                {
                    // Only messages containing the lowercase text "error" are shown, because
                    // IndexOf here is case-sensitive; exceptions from showing it are swallowed.
                    Utils.ShowError(parameter.Message);
                }
            }
            catch { }
        }

        /// <summary>
        /// Moves the found order's price by awayOffset, or in OffsetOnBQML mode by the level
        /// distance from PriceCalculator, then modifies it without market flagging.
        /// </summary>
        public void MoveOrderAway()
        {
            if (!CanModifyProtection(true))
            {
                return;
            }

            if (!ValidateOrder())
            {
                return;
            }

            OrderTypes.Position2 order = FindOrder;
            if (order != null)
            {
                // In OffsetOnBQML mode the distance comes from PriceCalculator for awayLevelCount
                // levels from the order's price; otherwise the fixed awayOffset is used.
                double number = offsetMode == OffsetModeView.OffsetOnBQML ? PriceCalculator.GetQuoteTrueNthTradeable(((TradeItem)order).GetSide() == 10000, true, ((TradeItem)order).GetPrice(), awayLevelCount, ((TradeItem)order).GetOrderType()) : awayOffset;
                // Side 10000 gets a negative offset and other sides a positive one. The cast
                // truncates toward zero, so a distance of 2.7 on side 10000 gives -2.
                double price = (double)((TradeItem)order).Instrument.CalculatePrice(((TradeItem)order).GetPrice(), (int)((((TradeItem)order).GetSide() == 10000 ? -1 : 1) * number), true);
                ModifyPositionAction(order, price, false, PlacedFrom.SCALPER);
            }
        }

        /// <summary>
        /// Moves the found order's price by closerOffset or closerLevelCount, in the direction
        /// opposite MoveOrderAway.
        /// </summary>
        public void MoveOrderCloser()
        {
            if (!CanModifyProtection(false))
            {
                return;
            }

            if (!ValidateOrder())
            {
                return;
            }

            OrderTypes.Position2 order = FindOrder;
            if (order != null)
            {
                double number = offsetMode == OffsetModeView.OffsetOnBQML ? PriceCalculator.GetQuoteTrueNthTradeable(((TradeItem)order).GetSide() == 10000, false, ((TradeItem)order).GetPrice(), closerLevelCount, ((TradeItem)order).GetOrderType()) : closerOffset;
                // The signs are the reverse of MoveOrderAway: side 10000 gets a positive offset,
                // and the int cast truncates the same way, so 2.7 gives 2.
                double price = (double)((TradeItem)order).Instrument.CalculatePrice(((TradeItem)order).GetPrice(), (int)((((TradeItem)order).GetSide() == 10000 ? 1 : -1) * number), true);
                ModifyPositionAction(order, price, false, PlacedFrom.SCALPER);
            }
        }

        /// <summary>
        /// Moves the found order to a market-derived price with marketOffset applied; this is the
        /// only move that passes true to ModifyPositionAction.
        /// </summary>
        public void MoveOrderToMarket()
        {
            if (!CanModifyProtection(true))
            {
                return;
            }

            if (!ValidateOrder())
            {
                return;
            }

            OrderTypes.Position2 order = FindOrder;
            // The order is left unchanged when its instrument has no last quote yet, since
            // GetMarketPrice is not called in that case.
            if (order != null && ((TradeItem)order).Instrument != null && ((TradeItem)order).Instrument.LastQuote != null)
            {
                double price = (double)Utils.GetMarketPrice(((TradeItem)order).Instrument, ((TradeItem)order).GetOrderType(), ((TradeItem)order).GetSide(), (decimal)marketOffset, false, false);
                ModifyPositionAction(order, price, true, PlacedFrom.SCALPER);
            }
        }

        /// <summary>
        /// Sends a side 10001 order at scalperLevelPrice without consulting any trading model or
        /// the ShowAskLine setting.
        /// </summary>
        public void PlaceSellAtLevel()
        {
            if (!IsTradingEnabled)
            {
                return;
            }

            // The limit check uses the amount that is sent, the full position amount when
            // usePositionAmount is set.
            double amount = CurrentModel.Quantity;
            if (currentPosition != null && usePositionAmount)
            {
                amount = ((TradeItem)currentPosition).GetAmount();
            }

            // Side 10001 matches PlaceSellOrder, so the same signed total and limit rules apply to
            // this order.
            if (!ValidateOrder(amount, 10001))
            {
                return;
            }

            orderBuilder.SetPlacedFrom(PlacedFrom.SCALPER);
            orderBuilder.SetOrderTag(Utils.GetOrderTag(account, instrument));

            // The order is sent with placedFrom 10030 at scalperLevelPrice, with the default validity of a market order (GetDefaultTif)
            // and no expiration time.
            PlaceOrder(orderBuilder, instrument, account, 10030, scalperLevelPrice, 10001, amount, Utils.GetDefaultTif(10030, instrument), SelectedProductType, 0, false, false, 0, OrderSide.Limit, null, false, 0, OrderSide.Limit, null, false, 0, 0, true);
        }

    }
}
