/*
 * Decides whether an incoming trading message answers a request a caller waits on, and holds that
 * caller's result. Matches tries the reference id first, then the client order id, then the order
 * number, which it learns from the first matching OpenOrderMessage. After that it tries dialog,
 * position, close, comment and multi-item messages in turn. AwaitingPosition, SkipFilled and
 * ActiveOnly narrow what counts as a match. Complete stores the result, runs TextSelector and
 * releases CompletionSignal, and Abort does the same with no message.
 */
namespace App.Messaging
{
    using com.TalnoNor.Trading.message;
    using Messages2;
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Threading;
    using LorbeVik.Cache.Orders;
    using TalnoNor.Messages;

    internal partial class OrderMatcher
    {
        /// <summary>
        /// -1 means not yet known; Matches fills it from the first OpenOrderMessage carrying
        /// ClientOrderId, and every order-number check is skipped while it stays at or below 0.
        /// </summary>
        internal long OrderNumber = -1L;
        internal long PositionNumber = -1L;
        internal string ClientOrderId = "-2";
        internal List<string> Tags;
        public long ReferenceId = -1L;
        internal Stopwatch Timer;
        internal bool ActiveOnly = true;
        /// <summary>
        /// When set, a message with the right ClientOrderId matches only if it is an order dialog,
        /// and open order messages are no longer matched by order number.
        /// </summary>
        internal bool AwaitingPosition;
        /// <summary>
        /// Cleared by the order dialog for StopLossOrderNumber; while set, a PositionMessage with a
        /// positive Amount and StopLossOrderId "-1" does not match.
        /// </summary>
        internal bool StopLossPending;
        internal bool TakeProfitPending;
        internal string StopLossOrderNumber;
        internal string TakeProfitOrderNumber;
        internal bool SkipFilled;
        /// <summary>
        /// The wait state a blocking caller polls, when it gave one.
        /// </summary>
        internal __nace610bb5dc23c8bbc321a66.RequestWaitState Tracker;

        public virtual bool Matches(Message message, out string comment)
        {
            comment = null;
            if (message == null)
            {
                return false;
            }
            // Order dialogs pass only with code 0x1a, so every dialog branch below sees only that
            // code.
            if ((message is OrderDialogMessage) && (message.Code != 0x1a))
            {
                return false;
            }
            // A reference id match wins outright; a BusinessReject still matches but hands its
            // text back through comment.
            if (this.ReferenceId == message.ReqerenceId)
            {
                BusinessReject reject = message as BusinessReject;
                if (reject == null)
                {
                    return true;
                }
                comment = reject.GetComment();
                return true;
            }
            OpenOrderMessage order = message as OpenOrderMessage;
            OrderDialogMessage dialog = message as OrderDialogMessage;
            if (this.ClientOrderId == message.ClientOrderId)
            {
                if (order != null)
                {
                    // long.TryParse writes 0 on failure, so the value is reset to -1 to keep the
                    // not-yet-known marker.
                    if ((this.OrderNumber == -1L) && !long.TryParse(order.OrderNumber, out this.OrderNumber))
                    {
                        this.OrderNumber = -1L;
                    }
                    if ((this.PositionNumber == -1L) && !long.TryParse(order.PositionId, out this.PositionNumber))
                    {
                        this.PositionNumber = -1L;
                    }
                }
                // With SkipFilled set, an order still in STATUS_NEW does not match, and the wait
                // goes on.
                if (((order != null) && this.SkipFilled) && (order.OrderStatus == OrderStatus.STATUS_NEW))
                {
                    return false;
                }
                if (this.AwaitingPosition && (dialog == null))
                {
                    return false;
                }
                return true;
            }
            if (this.OrderNumber <= 0L)
            {
                return false;
            }
            // While waiting for a position, the closing orders bound to this order are remembered
            // as the stop-loss or take-profit order, keeping the first of each, so the dialog
            // check below can tell when both are confirmed.
            if (((this.AwaitingPosition && (this.OrderNumber != -1L)) && (order != null)) && (order.BoundToOrderId == this.OrderNumber.ToString()))
            {
                bool closing = !order.IsOpen;
                bool takeProfit = closing && (order.OrderType == 10030);
                if ((closing && ((order.OrderType == 10073) || (order.OrderType == 10034))) && string.IsNullOrEmpty(this.StopLossOrderNumber))
                {
                    this.StopLossOrderNumber = order.OrderNumber;
                }
                if (takeProfit && string.IsNullOrEmpty(this.TakeProfitOrderNumber))
                {
                    this.TakeProfitOrderNumber = order.OrderNumber;
                }
            }
            string str = this.OrderNumber.ToString();
            if (dialog != null)
            {
                // Records whether anything was pending before this message, so the match below
                // fires only on the dialog that clears the last pending flag and not on every
                // later dialog.
                bool flag = this.StopLossPending || this.TakeProfitPending;
                if ((((message is OrderDialogMessage) && (message.Code == 0x1a)) && (this.AwaitingPosition && this.StopLossPending)) && (this.StopLossOrderNumber == dialog.OrderId))
                {
                    this.StopLossPending = false;
                }
                if ((((message is OrderDialogMessage) && (message.Code == 0x1a)) && (this.AwaitingPosition && this.TakeProfitPending)) && (this.TakeProfitOrderNumber == dialog.OrderId))
                {
                    this.TakeProfitPending = false;
                }
                if ((this.AwaitingPosition && flag) && (!this.StopLossPending && !this.TakeProfitPending))
                {
                    return true;
                }
                return (dialog.OrderId == str);
            }
            // Order messages match here only when no position is awaited and they are not skipped
            // as new; otherwise they fall through to the type checks below.
            if (((order != null) && !this.AwaitingPosition) && !(this.SkipFilled && (order.OrderStatus == OrderStatus.STATUS_NEW)))
            {
                if ((order.OrderNumber == str) || (order.OrderGroupId.ToString() == str))
                {
                    // A filled order never matches here, and with ActiveOnly an inactive one does
                    // not either.
                    if ((this.ActiveOnly && !order.Active) || (order.OrderStatus == OrderStatus.STATUS_FILLED))
                    {
                        return false;
                    }
                    return true;
                }
                return false;
            }
            if (message is PositionMessage)
            {
                // While a stop loss is pending, a position with a positive Amount and no stop-loss
                // order attached yet does not match; the take-profit check below works the same
                // way.
                if ((this.StopLossPending && (((PositionMessage) message).Amount > 0.0)) && (((PositionMessage) message).StopLossOrderId == "-1"))
                {
                    return false;
                }
                if ((this.TakeProfitPending && (((PositionMessage) message).Amount > 0.0)) && (((PositionMessage) message).TakeProfitOrderId == "-1"))
                {
                    return false;
                }
                if (this.PositionNumber.ToString() == ((PositionMessage) message).PositionId)
                {
                    return true;
                }
                // The position's own id or any of its order ids may carry the order number, e.g.
                // CloseOrderId "42" for OrderNumber 42.
                return (((PositionMessage) message).OpenOrderId == str) || (((PositionMessage) message).CloseOrderId == str) || ((((PositionMessage) message).PositionId == str) || ((((PositionMessage) message).StopLossOrderId == str) || ((PositionMessage) message).TakeProfitOrderId == str));
            }
            if (message is ClosePositionMessage)
            {
                return ((((ClosePositionMessage) message).Id == str) || (((ClosePositionMessage) message).CloseOrderId == str));
            }
            if (message is OrderCommentUpdate)
            {
                comment = ((OrderCommentUpdate) message).GetComment();
                return (((OrderCommentUpdate) message).GetOrderId() == this.OrderNumber);
            }
            if (message is OrderCommentRequest)
            {
                comment = ((OrderCommentRequest) message).GetComment();
                return (((OrderCommentRequest) message).GetOrderId() == this.OrderNumber);
            }
            if (message is MultiItemMessage)
            {
                return (this.ReferenceId == ((MultiItemMessage) message).GetReferenceId());
            }
            return false;
        }

        public Message ResultMessage
        {
            get
            {
                return this.resultMessage;
            }
            set
            {
                this.resultMessage = value;
            }
        }

        public string ResultText
        {
            get
            {
                return this.resultText;
            }
            set
            {
                this.resultText = value;
            }
        }

        public ManualResetEvent CompletionSignal
        {
            get
            {
                return this.completionSignal;
            }
            set
            {
                this.completionSignal = value;
            }
        }

        internal void Complete(Message message)
        {
            // ResultMessage is stored first, Tracker is marked complete before ResultText is
            // computed, and CompletionSignal is set last.
            this.ResultMessage = message;
            if (this.Tracker != null)
            {
                this.Tracker.IsCompleted = true;
            }
            // An exception from TextSelector is swallowed and leaves ResultText as it was, so the
            // signal below is still set.
            try
            {
                if (this.TextSelector != null)
                {
                    this.ResultText = this.TextSelector(message);
                }
            }
            catch
            {
            }
            // Setting the event can throw, for instance on a disposed handle; that is swallowed so
            // this step never throws.
            try
            {
                if (this.CompletionSignal != null)
                {
                    this.CompletionSignal.Set();
                }
            }
            catch
            {
            }
        }

        public void Abort()
        {
            // Completes with no message: ResultMessage becomes null and TextSelector, if one is
            // set, is called with null.
            this.Complete(null);
        }

        private Message resultMessage;
        private string resultText;
        private ManualResetEvent completionSignal;
        internal Func<Message, string> TextSelector;
    }
}
