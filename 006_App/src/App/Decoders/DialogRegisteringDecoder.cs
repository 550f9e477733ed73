/*
 * Wraps an incoming order request, gives it a new dialog id and records the link from order id to
 * dialog id in the shared DialogRegistry, so later lookups by order id can find it.
 */
using com.TalnoNor.Trading.message;
using FieldModel;
using Gateway;

namespace App.Decoders
{
  internal class DialogRegisteringDecoder : IMessageConverter
  {
    private IRouteDirectory routeDirectory;
    /// <summary>
    /// Starts at zero, so Interlocked.Increment hands out 1 first, then 2, and so on.
    /// </summary>
    private static int nextDialogId;

    public DialogRegisteringDecoder(IRouteDirectory parentDecoder)
    {
      this.routeDirectory = parentDecoder;
    }

    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      TalnoNor.Messages.OrderRequest2 request = new TalnoNor.Messages.OrderRequest2(fieldSet);
      // The dialog id is taken from a shared counter, so each request gets its own id.
      int dialogId = System.Threading.Interlocked.Increment(ref nextDialogId);
      // If the same order id is registered again, its earlier dialog id is overwritten.
      DialogRegistry.Instance.SetDialog(request.GetOrderId(), dialogId);
      request.GetInstrumentId().ToString();
      return new Message[1]{ request };
    }
  }
}
