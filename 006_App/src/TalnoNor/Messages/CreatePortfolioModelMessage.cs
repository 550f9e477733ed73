/*
 * Builds the code-465 request that creates a portfolio model from a CreateModelRequest. The system
 * id, name and description go into fields, and one price group with Price 100.0 is appended. The
 * order cache then sends the request and waits for a single PortfolioModelMessage reply tied to
 * the original request. ModelId reads and writes the FieldPortfolioSystemId field.
 */
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
  internal class CreatePortfolioModelMessage : TradeMessageBase
  {
    public int ModelId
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

    public string Name
    {
      get
      {
        return (string) this.GetField(this.fieldIds.Name);
      }
      set
      {
        this.SetField(this.fieldIds.Name, value);
      }
    }

    public string Description
    {
      get
      {
        return (string) this.GetField(this.fieldIds.Description);
      }
      set
      {
        this.SetField(this.fieldIds.Description, value);
      }
    }

    public CreatePortfolioModelMessage()
      : this(new FieldSet())
    {
    }

    public CreatePortfolioModelMessage(FieldSet fieldSet)
      : base(fieldSet)
    {
      this.Code = 465;
    }

    /// <summary>
    /// Appends a new price group on every call, so calling it twice leaves two groups, each with
    /// Price 100.0.
    /// </summary>
    public void SetDefaultWeight()
    {
      OrderPriceFields priceFields = new OrderPriceFields();
      priceFields.Price = 100.0;
      this.Fields.AddGroup(priceFields);
    }

    public static void ProcessCreatePortfolioModel(App.Trading.Gateway.ZaltalixGateway processor, global::Connection.CreateModelRequest message)
    {
      CreatePortfolioModelMessage request = new CreatePortfolioModelMessage();
      request.ModelId = message.SystemId;
      request.Name = message.Name;
      request.Description = message.Description;
      request.SetDefaultWeight();
      processor.OrderCache.SendAndGetSingle<App.Alerts.PortfolioModelMessage>(request, message);
    }
  }
}
