using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using App.Decoders;
using com.TalnoNor.Trading;
using com.TalnoNor.Trading.commons.connection;
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using com.TalnoNor.Trading.Util.FullLogs;
using FieldModel;
using Gateway;
using Reports;
using LorbeVik.Cache.Instruments;
using LorbeVik.Connection;
using TalnoNor.Messages;
using ConnectionHandler = App.Trading.Gateway.LoginResponse;
using ConnectResultCode = App.Trading.Gateway.ConnectResultCode;
using SessionInfo = Gateway.SessionInfo;
namespace App.Messaging
{
/// <summary>
/// The session's records of the full protocol log.
/// </summary>
internal partial class MessageProcessor
{
    /// <summary>
	/// Prints responce to the log file
	/// </summary>
	/// <param name="message">Any responce message</param>
	/// <param name="code">Any message's code attached from outside</param>
	/// <param name="output">True if the message is sent to the server, false if it comes from it</param>
	/// <param name="msgLength">Length of the message</param>
	partial void RaiseFullLogRecord(FieldSet message, short code, bool output, int msgLength)
    {
        Action<App.Content2.MessageRecord> sendFullLogMessage = App.Content2.ContentRegistry.ContentCreated;
        if (sendFullLogMessage != null)
        {
            App.Content2.MessageRecord foFullLogMessageEventArgs = new App.Content2.MessageRecord();
            foFullLogMessageEventArgs.Code = code;
            foFullLogMessageEventArgs.Payload = ReportBase.CreateFromCode(code, message, foFullLogMessageEventArgs.Id);
            foFullLogMessageEventArgs.Side = output ? FulLogMessageDirection.Output : FulLogMessageDirection.Input;
            foFullLogMessageEventArgs.Length = msgLength;
            foFullLogMessageEventArgs.Mode = aaz.Mode;
            if (SessionHolder != null)
            {
                foFullLogMessageEventArgs.Session = SessionHolder.SessionId;
                foFullLogMessageEventArgs.Address = SessionHolder.ConnectedTo;
            }
            else
            {
                foFullLogMessageEventArgs.Address = socketConnector.ConnectedTo;
            }

            sendFullLogMessage(foFullLogMessageEventArgs);
        }
    }
}
}
