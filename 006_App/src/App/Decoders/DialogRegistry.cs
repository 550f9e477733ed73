/*
 * Keeps one process-wide map from order id to dialog id. SetDialog adds an entry or replaces an
 * existing one. GetDialog returns -1 for an order that was never registered.
 */
using System.Collections.Generic;

namespace App.Decoders
{
  internal class DialogRegistry
  {
    private Dictionary<long, long> dialogsByOrder;
    internal static readonly DialogRegistry Instance;

    internal void SetDialog(long orderId, long dialogId) => this.dialogsByOrder[orderId] = dialogId;

    internal long GetDialog(long orderId)
    {
      return !this.dialogsByOrder.ContainsKey(orderId) ? -1L : this.dialogsByOrder[orderId];
    }

    private DialogRegistry() => this.dialogsByOrder = new Dictionary<long, long>();

    static DialogRegistry() => DialogRegistry.Instance = new DialogRegistry();
  }
}
