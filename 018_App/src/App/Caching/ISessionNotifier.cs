/*
 * Exposes a non-generic ArrayList of subscriptions and two events, typed with TradeHistory
 * delegates, for connection and status changes.
 */
using System.Collections;
using CodeModel;
using ICSharpCode.SharpDevelop.Dom;
using Runtime.Shared;

namespace App.Caching
{
    public interface ISessionNotifier
    {
        ArrayList Subscriptions
        {
            get;
        }

        event TradeHistory.OrderHistoryEventHandler ConnectionChanged;

        event TradeHistory.OrderNumberEventHandler StatusChanged;
    }
}
