/*
 * Sends an empty code-466 request for portfolio models without waiting for a reply.
 */
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
  internal class PortfolioModelRequest : TradeMessageBase
  {
    public PortfolioModelRequest()
      : this(new FieldSet())
    {
    }

    public PortfolioModelRequest(FieldSet fieldSet)
      : base(fieldSet)
    {
      this.Code = 466;
      // Runs after the base constructor has assigned SequenceId, so RequestId equals it; this also
      // happens when an existing FieldSet is wrapped.
      this.SetField(this.fieldIds.RequestId, (int) this.ReadRequestId());
    }

    public static void ProcessPortfolioModelRequest(App.Trading.Gateway.ZaltalixGateway processor)
    {
      processor.SendRequest(new PortfolioModelRequest());
    }
  }
}
