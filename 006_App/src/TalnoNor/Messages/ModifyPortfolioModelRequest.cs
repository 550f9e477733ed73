/*
 * Builds the code-476 request that modifies a portfolio model. ProcessModifyPortfolioModel copies
 * the ids, name, description and cash value from the incoming message's model data. It then
 * appends one price group for the cash allocation and one per allocation item in list order. The
 * order cache sends the request and waits for a single reply of type CreateModelReply.
 * AllocationContext only carries the request so that a delegate can add each item.
 */
using System;

using App.Messaging;
using FieldModel;

namespace TalnoNor.Messages
{
  internal class ModifyPortfolioModelRequest : TradeMessageBase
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

    public double CashValue
    {
      get
      {
        return (double) this.GetField(this.fieldIds.LiquidationLevel);
      }
      set
      {
        this.SetField(this.fieldIds.LiquidationLevel, (object) value);
      }
    }

    /// <summary>
    /// Wraps the value in a new AllocationItem and then goes through AddAllocation, so the cash
    /// entry gets the same group layout as every other allocation.
    /// </summary>
    public void AddCashAllocation(double cashValue)
    {
      var allocation = new __nce42c24654897b368fa7de9c.AllocationItem();
      allocation.__n7bd2c32a43ca94cde6afe3e5(cashValue);
      this.AddAllocation(allocation);
    }

    /// <summary>
    /// Maps one allocation onto a new price group appended to Fields; groups stay in the order they
    /// were added.
    /// </summary>
    public void AddAllocation(__nce42c24654897b368fa7de9c.AllocationItem allocation)
    {
      var priceFields = new OrderPriceFields();
      int result;
      // TradableId is set only when the string is non-empty and parses as an int: "42" gives 42,
      // while "" or "abc" leave it unset.
      if (!string.IsNullOrEmpty(allocation.__n27860f58c29b16bc5eb9c328()) && int.TryParse(allocation.__n27860f58c29b16bc5eb9c328(), out result))
        priceFields.TradableId = new long?((long) result);
      // QuoteRouteId is copied only when a value is present; otherwise the group leaves it unset.
      if (allocation.__n33d8cf3bfe3681804e7098f3().HasValue)
        priceFields.QuoteRouteId = new int?(allocation.__n33d8cf3bfe3681804e7098f3().Value);
      // Price is always set, whatever the other two inputs hold.
      priceFields.Price = allocation.__n98ffea02654120c599c7f50a();
      this.Fields.AddGroup(priceFields);
    }

    public ModifyPortfolioModelRequest()
      : this(new FieldSet())
    {
    }

    public ModifyPortfolioModelRequest(FieldSet fieldSet)
      : base(fieldSet)
    {
      this.Code = 476;
    }

    public static void ProcessModifyPortfolioModel(MessageProcessor2 processor, Messages3.ModifyModelMessage message)
    {
      var context = new AllocationContext();
      context.Model = new ModifyPortfolioModelRequest();
      __nce42c24654897b368fa7de9c.ModifyModelData modelData = message.__naaace8685ce04d3f264c2bf1();
      context.Model.ModelId = modelData.__ncc419fc31c693eb7fb507f29();
      context.Model.ModelVersion = modelData.__n819cead1045a87ce08b327bc();
      context.Model.Name = modelData.__n07e9fded7beda5b66f6838c3();
      context.Model.Description = modelData.__nb7cf30940c56c12473b2e2d9();
      context.Model.CashValue = modelData.__ned4fbf2a2f10b0f2f0df1cdc();
      // The cash allocation is added before the list items, so it is always the first price group.
      context.Model.AddCashAllocation(modelData.__nc4930c325d5c11c7da3a65a6());
      // ForEach runs ApplyAllocation on each item, appending its group after the cash group; an
      // empty list leaves only the cash group.
      System.Action<__nce42c24654897b368fa7de9c.AllocationItem> action = new System.Action<__nce42c24654897b368fa7de9c.AllocationItem>(context.ApplyAllocation);
      modelData.__n2ad60beada28c0e77b661826().ForEach(action);
      processor.OrderCache.SendAndGetSingle<Messages2.CreateModelReply>(context.Model, message);
    }

    private sealed class AllocationContext
    {
      public ModifyPortfolioModelRequest Model;

      public AllocationContext()
      {
      }

      internal void ApplyAllocation(__nce42c24654897b368fa7de9c.AllocationItem x)
      {
        this.Model.AddAllocation(x);
      }
    }
  }
}
