using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.message;
using FieldModel;

namespace App.Decoders
{
  internal class TradeReportDecoder : IMessageConverter
  {
    /// <summary>
    /// The id is read as a long and narrowed to int, so values outside the int range wrap around.
    /// </summary>
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      ReferenceModels.TradeReport report = new ReferenceModels.TradeReport();
      report.SetId((int) fieldSet.GetValueAs<long>(fields.Id));
      report.SetName(fieldSet.GetValueAs<string>(fields.Name));
      report.SetDescription(fieldSet.GetValueAs<string>(fields.Description));
      report.SetImage(fieldSet.GetValueAs<byte[]>(fields.FieldImage));
      report.SetLanguageAliases(InstrumentParser.ParseLanguageAliases(fieldSet));
      report.SetKind((ReferenceTypes.ReportKind) fieldSet.GetValueAs<int>(fields.FieldKind));
      // Tradable instrument ids arrive as longs and are stored as strings; the list is left as it
      // is when the field is missing.
      if (fieldSet.HasField(fields.FieldTradableInstrumentIds))
        report.GetTradableInstrumentIds().AddRange((IEnumerable<string>) fieldSet.GetValueAs<long[]>(fields.FieldTradableInstrumentIds).Select<long, string>(x => x.ToString()).ToList<string>());
      return new Message[1]
      {
        report
      };
    }
  }
}
