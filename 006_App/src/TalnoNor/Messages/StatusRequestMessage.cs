/*
 * Code-442 status request, sent without waiting for a reply. The getters read the Password field
 * as text and the Id field as a long.
 */
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
  internal class StatusRequestMessage : TradeMessageBase
  {
    public StatusRequestMessage()
      : this(new FieldSet())
    {
    }

    public StatusRequestMessage(FieldSet fieldSet)
      : base(fieldSet)
    {
      this.Code = 442;
    }

    public string GetText()
    {
      return (string) this.GetField(this.fieldIds.Password);
    }

    public long GetRequestId()
    {
      return (long) this.GetField(this.fieldIds.Id);
    }

    public static void SendRequest(App.Trading.Gateway.ZaltalixGateway processor)
    {
      processor.SendRequest(new StatusRequestMessage());
    }
  }
}
