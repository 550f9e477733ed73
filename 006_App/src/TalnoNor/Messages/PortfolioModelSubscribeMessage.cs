/*
 * Builds the code-469 portfolio-model subscription request from the incoming message. The model id
 * and version, the subscribe mode and an optional count are mapped onto protocol fields. The order
 * cache sends the request and waits for a single PortfolioModelReply. Mode is stored as its int
 * value and read back by unboxing that int.
 */
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
  internal class PortfolioModelSubscribeMessage : TradeMessageBase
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

    public int ModelVersion
    {
      get
      {
        return (int) this.GetField(this.fieldIds.FieldPortfolioModelId);
      }
      set
      {
        this.SetField(this.fieldIds.FieldPortfolioModelId, (object) value);
      }
    }

    public Messages2.SubscribeMode Mode
    {
      get
      {
        // Unboxes an int before converting it to the enum, so the field must hold a boxed int, as
        // the setter writes.
        return (Messages2.SubscribeMode) (int) this.GetField(this.fieldIds.FieldStatus);
      }
      set
      {
        this.SetField(this.fieldIds.FieldStatus, (object) (int) value);
      }
    }

    /// <summary>
    /// Count is kept in the AccountId field.
    /// </summary>
    public int Count
    {
      get
      {
        return (int) this.GetField(this.fieldIds.AccountId);
      }
      set
      {
        this.SetField(this.fieldIds.AccountId, (object) value);
      }
    }

    public PortfolioModelSubscribeMessage()
      : this(new FieldSet())
    {
    }

    public PortfolioModelSubscribeMessage(FieldSet fieldSet)
      : base(fieldSet)
    {
      this.Code = 469;
    }

    public static void ProcessPortfolioModelSubscribe(MessageProcessor2 processor, Messages3.__n60e2432e005231e6d2018f47 message)
    {
      PortfolioModelSubscribeMessage request = new PortfolioModelSubscribeMessage();
      request.ModelId = message.__ncc419fc31c693eb7fb507f29();
      request.ModelVersion = message.__n819cead1045a87ce08b327bc();
      request.Mode = message.__n37f53bda27ad2fbe1097a9bd();
      int result;
      // Count is set only when the string parses as an int, so "10" gives 10; otherwise the field
      // stays unset.
      if (int.TryParse(((Messages3.BrokerResponseWriter) message).__n18ec958686c56c2d1903d28a(), out result))
        request.Count = result;
      processor.OrderCache.SendAndGetSingle<Messages2.PortfolioModelReply>(request, message);
    }
  }
}
