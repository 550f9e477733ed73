using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
  /// <summary>
  /// Code 465 message. ModelId is stored in the PortfolioSystemId field.
  /// </summary>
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
        this.SetField(this.fieldIds.FieldPortfolioSystemId, (object) value);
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
        this.SetField(this.fieldIds.Name, (object) value);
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
        this.SetField(this.fieldIds.Description, (object) value);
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
    /// Adds a single allocation group priced at 100.0 and never checks for groups that are already
    /// present. Calling it twice adds two groups.
    /// </summary>
    public void SetDefaultWeight()
    {
      OrderPriceFields priceFields = new OrderPriceFields();
      priceFields.Price = 100.0;
      this.Fields.AddGroup(priceFields);
    }

    public static void ProcessCreatePortfolioModel(MessageProcessor2 processor, Messages3.CreateModelMessage message)
    {
      CreatePortfolioModelMessage request = new CreatePortfolioModelMessage();
      request.ModelId = message.__ncc419fc31c693eb7fb507f29();
      request.Name = message.__nc05c2d9f9a6b95a7fd07a704();
      request.Description = message.__nd6e24b6e4414bfe23c1e7fa1();
      request.SetDefaultWeight();
      processor.OrderCache.SendAndGetSingle<Messages2.CreateModelReply>(request, message);
    }
  }
}
