/*
 * Declares the delegates of script runtime events. ScriptPrintHandler passes the application, the
 * script indicator and the text, and PrintEventHandler passes only a ScriptMessage. Every other
 * delegate passes the IScriptRuntime that raised the event along with one message, closed position
 * or order-history object. PrintEventHandler, TradeMessageEventHandler, ClosedPositionEventHandler
 * and OrderBookEventHandler are the types of IScriptRuntime's four events.
 */
using TradeHistory;
using Charting;
using System.Collections.Immutable;
using System.Runtime.CompilerServices;

namespace Indicators
{
    public delegate void ScriptPrintHandler(TradeApplication app, ScriptIndicator sender, string message);

    public delegate void PrintEventHandler(ScriptMessage alert);

    public delegate void TradeMessageEventHandler(IScriptRuntime sender, com.TalnoNor.Trading.message.Message message);

    public delegate void ClosedPositionEventHandler(IScriptRuntime sender, com.TalnoNor.Trading.cache.ClosedPosition closedPosition);

    public delegate void ClosePositionEventHandler(IScriptRuntime sender, com.TalnoNor.Trading.message.ClosePositionMessage closedPosition);

    public delegate void OrderBookEventHandler(IScriptRuntime sender, com.TalnoNor.Trading.cache.OrderHistory message);

    public delegate void PositionEventHandler(IScriptRuntime sender, com.TalnoNor.Trading.message.PositionMessage message);

    public delegate void OpenOrderEventHandler(IScriptRuntime sender, com.TalnoNor.Trading.message.OpenOrderMessage message);

    public delegate void OrderDialogEventHandler(IScriptRuntime sender, com.TalnoNor.Trading.message.OrderDialogMessage message);
}
