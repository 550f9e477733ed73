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
    /// Request and answer for the request handlers: send a message, wait for its answer and write
    /// it into the terminal's request.
    /// </summary>
    internal partial class MessageCaches
    {
        /// <summary>
        /// Waits until messages will be received
        /// </summary>
        /// <typeparam name="T">Type of messages which should be received</typeparam>
        /// <param name="messageToSend">Message to wait for</param>
        /// <param name="outputVendorMessage">Wrapped response</param>
        /// <param name="timeout">Maximum wait timeout</param>
        public void SendAndGetList<T>(TradeMessageBase messageToSend, Messages3.BrokerResponseWriter outputVendorMessage, int timeout = 10000)
            where T : Message, Messages2.IMessageContract
        {
            long stampId = messageToSend.AssignRequestId();
            // The generic collector's eww list holds the entries gathered for this request; an
            // empty list falls back to the reject or timeout result. It is registered before the
            // send, so a reply that comes at once still finds it.
            au<T> messageFromServer = new au<T>();
            messageFromServer.ReferenceId = stampId;
            Register(messageFromServer);
            this._parent.SendRequest(messageToSend);

            WaitForResponse(messageFromServer, timeout);

            if (messageFromServer.eww.Count > 0)
            {
                outputVendorMessage.__n4c777afcf0a86ac4fdea8d31(true);
                outputVendorMessage.__ne5fdcf56870d3b243652fe88(messageFromServer.eww.ConvertAll(x => (Message)x));
            }
            else
            {
                // Get error
                BusinessReject error = messageFromServer.ResultMessage as BusinessReject; 
                if (error != null)
                {
                    outputVendorMessage.__n4c777afcf0a86ac4fdea8d31(false);                    
                    outputVendorMessage.__n146a0da73d7621d7d2d5cfa0(error.GetComment());
                }
                else
                {
                    outputVendorMessage.__n4c777afcf0a86ac4fdea8d31(false);
                    outputVendorMessage.__n146a0da73d7621d7d2d5cfa0("Timout");
                }                
            }
        }
    }
}
