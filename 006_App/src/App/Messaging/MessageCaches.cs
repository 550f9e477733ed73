using InstrumentModels;
using __nace610bb5dc23c8bbc321a66;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using System;
using System.Collections.Generic;
using System.Threading;
using TalnoNor.Messages;

namespace App.Messaging
{
    /// <summary>
    /// Utility class for easy vendor message wrappers management.
    /// </summary>
    internal partial class MessageCaches
    {
        #region Fields

        /// <summary>
        /// List of wrappers.
        /// </summary>
        private List<OrderMatcher> pendingRequests;

        /// <summary>
        /// The processor the requests are sent through.
        /// </summary>
        private readonly App.Trading.Gateway.ZaltalixGateway _parent;

        #endregion

        #region Constructors

        /// <summary>
        /// Default constructor.
        /// </summary>
        /// <param name="parent">Parent</param>
        public MessageCaches(App.Trading.Gateway.ZaltalixGateway parent)
        {                   
            _parent = parent;
            pendingRequests = new List<OrderMatcher>();           
        }

        #endregion

        #region Public members

        /// <summary>
        /// Client thread will be waiting until for the answer from Server
        /// </summary>
        /// <param name="wrapper">>Wrapper of Vendor message.</param>
        public void WaitForResponse(OrderMatcher wrapper, int timeOut, int delay = 25)
        {
            // A collector that was already registered is not added twice; it is removed again when
            // the wait ends, whatever the outcome.
            lock (pendingRequests)
            {
                if (!pendingRequests.Contains(wrapper))
                {
                    pendingRequests.Add(wrapper);
                }
            }

            RequestWaitState connection = wrapper.Tracker;

            if (connection != null)
            {
                // The connection's method is called with true before polling and false after it,
                // framing the wait.
                connection.SetWaiting(true);

                // Polls every delay ms, up to timeOut / delay times. With 10000 and 25 that is 400
                // checks; a timeout shorter than the delay gives zero checks.
                ThreadPoolHost.WaitUntil(delay, timeOut / delay, IsResponseReady, wrapper);

                connection.SetWaiting(false);
            }
            else if (wrapper.ResultMessage == null)
            {
                // With no connection on the collector, it waits on an event handed to the
                // collector, presumably set when the reply arrives. If a result is already
                // present, there is no wait.
                ManualResetEvent locker = new ManualResetEvent(false);
                wrapper.CompletionSignal = locker;

                locker.Reset();

                locker.WaitOne(timeOut);
            }

            // Removal also runs after a timeout, so a late reply finds no collector to match and
            // TryDispatch returns false.
            lock (pendingRequests)
            {
                pendingRequests.Remove(wrapper);
            }
        }

        #endregion

        #region Requests

        /// <summary>
        /// Waits until message will be received
        /// </summary>
        /// <typeparam name="T">Type of message which should be received</typeparam>
        /// <param name="messageToSend">Message to wait for</param>
        /// <param name="outputVendorMessage">Wrapped response</param>
        public void SendAndGetSingle<T>(TradeMessageBase messageToSend, global::Connections.TerminalMessage outputVendorMessage)
            where T : Message
        {
            long stampId = messageToSend.AssignRequestId();
            OrderMatcher messageFromServer = new OrderMatcher();
            messageFromServer.ReferenceId = stampId;
            // Registered before the send, so a reply that comes at once still finds it.
            Register(messageFromServer);
            this._parent.SendRequest(messageToSend);

            // Fixed 10 second wait. A reply of another type that is not a reject is reported as
            // "Timout".
            WaitForResponse(messageFromServer, 10000);

            T message = messageFromServer.ResultMessage as T;
            if (message != null)
            {
                outputVendorMessage.IsLast = true;
                outputVendorMessage.SourceMessage = message;
            }
            else
            {
                // Get error
                BusinessReject error = messageFromServer.ResultMessage as BusinessReject;                
                if (error != null)
                {
                    outputVendorMessage.IsLast = false;
                    // The reject reason is narrowed to short before being widened back to int.
                    outputVendorMessage.Sequence = (int)(short)error.GetRejectReason();
                    outputVendorMessage.azpe = error.GetComment();
                }
                else
                {
                    outputVendorMessage.IsLast = false;
                    outputVendorMessage.azpe = "Timout";
                }                
            }            
        }

        #endregion

        #region Internal members

        internal void ScheduleCleanup()
        {            
            ThreadPool.QueueUserWorkItem(CompleteExpired, null);
        }

        /// <summary>
        /// Takes all pending collectors under the lock and aborts them outside it, so Abort never
        /// runs while the list is locked.
        /// </summary>
        private void CompleteExpired(object nil)
        {
            OrderMatcher[] wrappers;

            lock (pendingRequests)
            {
                if (pendingRequests.Count == 0) { return; }
                wrappers = pendingRequests.ToArray();
                pendingRequests.Clear();
            }

            foreach (OrderMatcher wrapper in wrappers)
            {
                wrapper.Abort();
            }
        }

        /// <summary>
        /// Polling stops early when the connection's flag is set or the parent is disconnected, not
        /// only when a result arrives.
        /// </summary>
        private bool IsResponseReady(object obj)
        {
            OrderMatcher wrapper = (OrderMatcher)obj;
            RequestWaitState connection = wrapper.Tracker;

            if (connection != null &&
                connection.IsCompleted)
            {
                return true;
            }

            if (!_parent.Connected)
            {
                return true;
            }

            return wrapper.ResultMessage != null;
        }

        /// <summary>
        /// Try to take in trust vendor message answer.
        /// </summary>
        /// <param name="msg">>Vendor message.</param>
        /// <returns>Accepted Vendor message.</returns>
        public bool TryDispatch(Message msg)
        {
            try
            {                               
                lock (pendingRequests)
                {                    
                    for (int i = 0; i < pendingRequests.Count; i++ )
                    {
                        OrderMatcher wrapper = pendingRequests[i];
                        if (wrapper.Matches(msg, out string cid))
                        {
                            wrapper.ResultText = cid;
                            wrapper.Complete(msg);

                            return true;
                        }
                    }                    
                }
            }
            catch (Exception ex)
            {
                Utils.LogException(ex);
            }

            return false;
        }

        /// <summary>
        /// Adds message wrapper to vendor wrapper managers queue
        /// </summary>
        /// <param name="wrapper">Vendor message wrapper</param>
        public void Register(OrderMatcher wrapper)
        {
            lock (pendingRequests)
            {
                pendingRequests.Add(wrapper);
            }
        }

        /// <summary>
        /// Removes message wrapper from vendor wrapper managers queue
        /// </summary>
        /// <param name="wrapper">Vendor message wrapper</param>
        public void Unregister(OrderMatcher wrapper)
        {
            lock (pendingRequests)
            {
                pendingRequests.Remove(wrapper);
            }
        }

        #endregion
    }
}
