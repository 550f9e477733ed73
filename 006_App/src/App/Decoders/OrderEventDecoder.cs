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

    /// <summary>
    /// The top-level fields describe the markup itself, and each element of group 43 holds one
    /// instrument type's rates taken from nested group 41.
    /// </summary>
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      Messages2.CrossMarkupMessage markup = new Messages2.CrossMarkupMessage();
      markup.Id = fieldSet.GetLong(fields.Id);
      markup.Name = fieldSet.GetString(fields.Name);
      markup.Description = fieldSet.GetString(fields.Description);
      markup.CounterAccountId = fieldSet.GetInt(fields.CounterAccountId);
      markup.MarkupMeasure = fieldSet.GetInt(fields.CrossMarkupMeasure);
      foreach (FieldSet groupFields in fieldSet.GetGroups(43))
      {
        List<FieldSet> nestedGroup = groupFields.GetGroups(41);
        Messages2.CrossRateEntry[] rates = new Messages2.CrossRateEntry[nestedGroup.Count];
        for (int index = 0; index < nestedGroup.Count; ++index)
        {
          rates[index] = new Messages2.CrossRateEntry();
          rates[index].Asset1Name = nestedGroup[index].GetString(fields.NameExp1);
          rates[index].Asset2Name = nestedGroup[index].GetString(fields.NameExp2);
          rates[index].Price = nestedGroup[index].GetDouble(fields.CrossMarkup);
        }
        int num = groupFields.GetInt(fields.FieldInstrumentTypeId);
        // An instrument type id of -2 marks the default rate set; if that type appears more than
        // once, the later group replaces the earlier one.
        if (num == -2)
          markup.DefaultMarkups = rates;
        else
          markup.InstrumentTypeMarkups.Add(new Messages2.InstrumentTypeMarkup(num, (int) groupFields.GetByte(fields.MarkupFormulaType), rates));
      }
      return new Message[1]
      {
        markup
      };
    }
  }
}
