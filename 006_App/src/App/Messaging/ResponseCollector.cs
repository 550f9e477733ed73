/*
 * Collects typed responses for one request reference id into Messages until a message reports
 * ResponseEnd. A matching message of another type that is an AbstractCommand is stored instead,
 * and handling stops.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using ProviderMessages;
using TradingMessages;
namespace App.Messaging
{
internal sealed class ResponseCollector<T> : ProviderMessHandler where T : Message, IResponseEnd
{
/// <summary>
/// Loaded data
/// </summary>
internal List<T> Messages { get; private set; }

internal ResponseCollector()
{
Messages = new List<T>();
}

public override bool HandleResponse(Message msg, out string comment)
{
comment = null;
if (msg == null) return false;
// Messages for other requests are rejected before any type check.
if (RequestReferenceId != msg.ReqerenceId) return false;
var msgQuote = msg as T;
if (msgQuote == null)
{
var absCommand = msg as AbstractCommand;
if (absCommand != null)
{
AbstractCommand = absCommand;
return true;
}
return false;
}
msgQuote.IsMyMessage = true;
Messages.Add(msgQuote);
// Returns the message's end flag, so it is true only on the final part.
return msgQuote.ResponseEnd;
}
}
}
