/*
 * Builds and sends the request that cancels a portfolio model. The static handler copies the model
 * id and system id from a ModelSelectionRequest into a new message, stamps a request id and hands
 * it to the gateway without waiting for a reply. ModelVersion maps to the FieldPortfolioModelId
 * field and PortfolioId maps to FieldPortfolioSystemId.
 */
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
  internal class CancelPortfolioModelMessage : TradeMessageBase
  {
    public int ModelVersion
    {
      get
      {
        return (int) this.GetField(this.fieldIds.FieldPortfolioModelId);
      }
      set
      {
        this.SetField(this.fieldIds.FieldPortfolioModelId, value);
      }
    }

    public int PortfolioId
    {
      get
      {
        return (int) this.GetField(this.fieldIds.FieldPortfolioSystemId);
      }
      set
      {
        this.SetField(this.fieldIds.FieldPortfolioSystemId, value);
      }
    }

    public CancelPortfolioModelMessage()
      : this(new FieldSet())
    {
    }

    public CancelPortfolioModelMessage(FieldSet fieldSet)
      : base(fieldSet)
    {
      this.Code = CODE_SELVIFEN_CANCEL_PORTFOLIO_MODEL_MESSAGE;
    }

    public static void ProcessCancelPortfolioModel(App.Trading.Gateway.ZaltalixGateway processor, global::Connection.ModelSelectionRequest message)
    {
      CancelPortfolioModelMessage request = new CancelPortfolioModelMessage();
      request.ModelVersion = message.ModelId;
      request.PortfolioId = message.SystemId;
      // Copies the SequenceId set at construction into RequestId; it runs before SendRequest so
      // the sent fields already carry it.
      request.AssignRequestId();
      processor.SendRequest(request);
    }
  }
}
