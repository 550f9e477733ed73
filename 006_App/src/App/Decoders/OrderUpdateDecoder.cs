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

    /// <summary>
    /// Builds one custodial plan with a fee for each element of group 81.
    /// </summary>
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      ReferenceModels.CustodialPlan plan = new ReferenceModels.CustodialPlan();
      plan.SetId(fieldSet.GetLong(fields.FieldCustodialPlanId));
      plan.SetName(fieldSet.GetStringOrNull(fields.Name));
      foreach (FieldSet feeFields in fieldSet.GetGroups(81))
      {
        InstrumentModels.CustodialFee fee = new InstrumentModels.CustodialFee();
        // Instrument id and instrument type id are both optional; each is set only when present,
        // and the instrument id is stored as a string.
        if (feeFields.HasField(fields.InstrumentId))
          fee.SetInstrumentId(feeFields.GetInt(fields.InstrumentId).ToString());
        if (feeFields.HasField(fields.FieldInstrumentTypeId))
          fee.SetInstrumentTypeId(new int?(feeFields.GetInt(fields.FieldInstrumentTypeId)));
        fee.SetFee(feeFields.GetDouble(fields.FieldCustodialFee));
        fee.SetMeasure(feeFields.GetInt(fields.FieldCustodialMeasure));
        plan.GetFees().Add(fee);
      }
      return new Message[1]
      {
        plan
      };
    }
  }
}
