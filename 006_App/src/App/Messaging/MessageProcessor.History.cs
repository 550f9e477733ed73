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
/// History requests of the session, each over a socket of its own.
/// </summary>
internal partial class MessageProcessor
{
    /// <summary>
	/// Sends quote message to the server
	/// </summary>
	/// <param name="message">Quote request message</param>
	/// <returns>Quote response message</returns>
	internal PositionFilter SendMessage(TradeRecord message)
    {
        return socketConnector.LoadHistory(message);
    }

    /// <summary>
    /// The history loader's name of SendMessage(TradeRecord): the server's bars of the request.
    /// </summary>
    internal PositionFilter GetHistory(TradeRecord message)
    {
        return SendMessage(message);
    }
}
}
