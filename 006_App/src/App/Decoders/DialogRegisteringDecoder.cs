using com.TalnoNor.Trading.message;
using FieldModel;
using Gateway;

namespace App.Decoders
{
  internal class DialogRegisteringDecoder : IMessageConverter
  {
    private IRouteDirectory routeDirectory;

    public DialogRegisteringDecoder(IRouteDirectory parentDecoder)
    {
      this.routeDirectory = parentDecoder;
    }

    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      TalnoNor.Messages.OrderRequest2 request = new TalnoNor.Messages.OrderRequest2(fieldSet);
      // The dialog id is derived from the request's hash code, so it is not guaranteed to be
      // unique. Math.Abs throws OverflowException if the hash code is int.MinValue.
      int dialogId = System.Math.Abs(request.GetHashCode());
      DialogRegistry.Instance.SetDialog(request.GetOrderId(), dialogId);
      request.GetInstrumentId().ToString();
      return new Message[1]{ request };
    }
  }
}
