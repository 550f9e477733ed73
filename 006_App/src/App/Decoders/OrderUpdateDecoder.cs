/*
 * Builds one custodial plan message. Each entry in group 81 becomes a fee row with a rate and a
 * rate type.
 */
using com.TalnoNor.Trading.message;
using FieldModel;
using Gateway;

namespace App.Decoders
{
  internal class OrderUpdateDecoder : IMessageConverter
  {
    private IRouteDirectory routeDirectory;

    internal OrderUpdateDecoder(IRouteDirectory parentDecoder)
    {
      this.routeDirectory = parentDecoder;
    }

    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      App.Messages.CustodialPlanMessage plan = new App.Messages.CustodialPlanMessage();
      plan.PlanId = fieldSet.GetLong(fields.FieldCustodialPlanId);
      plan.PlanName = fieldSet.GetStringOrNull(fields.Name);
      foreach (FieldSet feeFields in fieldSet.GetGroups(81))
      {
        OrderTypes.MarkupRow fee = new OrderTypes.MarkupRow();
        // The instrument id is stored as a string, for example 42 becomes "42". When the field is
        // absent, Code is not assigned.
        if (feeFields.HasField(fields.InstrumentId))
          fee.Code = feeFields.GetInt(fields.InstrumentId).ToString();
        // Tier is set only when the instrument type id is present; otherwise it is not assigned.
        if (feeFields.HasField(fields.FieldInstrumentTypeId))
          fee.Tier = new int?(feeFields.GetInt(fields.FieldInstrumentTypeId));
        // Rate and measure are read whatever fields the entry has.
        fee.Rate = feeFields.GetDouble(fields.FieldCustodialFee);
        fee.RateType = feeFields.GetInt(fields.FieldCustodialMeasure);
        plan.Items.Add(fee);
      }
      return new Message[1]
      {
        plan
      };
    }
  }
}
