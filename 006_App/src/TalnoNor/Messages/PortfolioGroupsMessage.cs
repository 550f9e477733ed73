/*
 * Turns a GroupListMessage into a code-474 request that carries one order-fields group per item,
 * in list order. The order cache sends it and waits for a single GroupsReply.
 */
using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
  internal class PortfolioGroupsMessage : TradeMessageBase
  {
    public PortfolioGroupsMessage()
      : this(new FieldSet())
    {
    }

    public PortfolioGroupsMessage(FieldSet fieldSet)
      : base(fieldSet)
    {
      this.Code = 474;
    }

    public void AddGroup(OrderFields group)
    {
      this.Fields.AddGroup(group);
    }

    public static void ProcessPortfolioGroups(MessageProcessor2 processor, Messages3.GroupListMessage message)
    {
      PortfolioGroupsMessage request = new PortfolioGroupsMessage();
      foreach (Messages3.GroupItem item in message.__n33fa6be97b060e4c0c3a8583())
      {
        OrderFields orderFields = new OrderFields();
        orderFields.Quantity = item.__n819cead1045a87ce08b327bc();
        orderFields.Side = item.__nb7290771fde1849cfcf7f1cd();
        orderFields.TimeInForce = item.__n469706a99d8e346df5364a12();
        int result;
        // AccountId is set only when the item's string parses as an int, so "7" gives 7. Any other
        // string leaves that group without an AccountId instead of failing the whole request.
        if (int.TryParse(item.__n18ec958686c56c2d1903d28a(), out result))
          orderFields.AccountId = result;
        request.AddGroup(orderFields);
      }
      processor.OrderCache.SendAndGetSingle<Messages2.GroupsReply>(request, message);
    }
  }
}
