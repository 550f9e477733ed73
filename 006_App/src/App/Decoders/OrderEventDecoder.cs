/*
 * Builds one cross-rates plan from the header fields plus group 43. Each group-43 entry contains a
 * nested group 41 of base, quote and markup rows, which are turned into CrossRate objects.
 */
using System.Collections.Generic;
using com.TalnoNor.Trading.message;
using FieldModel;

namespace App.Decoders
{
  internal class OrderEventDecoder : IMessageConverter
  {
    internal OrderEventDecoder()
    {
    }

    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      App.Alerts.CrossRatesPlanMessage markup = new App.Alerts.CrossRatesPlanMessage();
      markup.PlanId = fieldSet.GetLong(fields.Id);
      markup.PlanName = fieldSet.GetString(fields.Name);
      markup.Description = fieldSet.GetString(fields.Description);
      markup.Tier = fieldSet.GetInt(fields.CounterAccountId);
      markup.Kind = fieldSet.GetInt(fields.CrossMarkupMeasure);
      foreach (FieldSet groupFields in fieldSet.GetGroups(43))
      {
        List<FieldSet> nestedGroup = groupFields.GetGroups(41);
        App.Alerts.CrossRate[] rates = new App.Alerts.CrossRate[nestedGroup.Count];
        for (int index = 0; index < nestedGroup.Count; ++index)
        {
          rates[index] = new App.Alerts.CrossRate();
          rates[index].Base = nestedGroup[index].GetString(fields.NameExp1);
          rates[index].Quote = nestedGroup[index].GetString(fields.NameExp2);
          rates[index].Price = nestedGroup[index].GetDouble(fields.CrossMarkup);
        }
        // An entry whose instrument type id is -2 sets the message's own CrossRates, and if
        // several entries have -2, the last one wins. Any other id adds a plan entry carrying that
        // id, the markup formula type and the rates.
        int num = groupFields.GetInt(fields.FieldInstrumentTypeId);
        if (num == -2)
          markup.CrossRates = rates;
        else
          markup.Plans.Add(new App.Alerts.CrossRatePlanEntry(num, (int) groupFields.GetByte(fields.MarkupFormulaType), rates));
      }
      return new Message[1]
      {
        markup
      };
    }
  }
}
