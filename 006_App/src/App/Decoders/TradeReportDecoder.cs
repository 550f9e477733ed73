/*
 * Builds one custom list message with its id, name, description, raw payload, language aliases and
 * list kind, plus any tradable ids as strings.
 */
using System.Collections.Generic;
using System.Linq;
using com.TalnoNor.Trading.message;
using FieldModel;

namespace App.Decoders
{
  internal class TradeReportDecoder : IMessageConverter
  {
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      App.Messages.CustomListMessage report = new App.Messages.CustomListMessage();
      // The id is read as a long and then cast to the int ListId.
      report.ListId = (int) fieldSet.GetValueAs<long>(fields.Id);
      report.ListName = fieldSet.GetValueAs<string>(fields.Name);
      report.Description = fieldSet.GetValueAs<string>(fields.Description);
      report.Payload = fieldSet.GetValueAs<byte[]>(fields.RawBytes);
      report.Aliases = InstrumentParser.ParseLanguageAliases(fieldSet);
      report.Kind = (global::Trading.CustomLists.ProductKind) fieldSet.GetValueAs<int>(fields.FieldListType);
      // Ids are added only when the field is present. For example, {5, 7} adds "5" and "7" to
      // whatever Entries already holds.
      if (fieldSet.HasField(fields.FieldTradableInstrumentIds))
        report.Entries.AddRange(fieldSet.GetValueAs<long[]>(fields.FieldTradableInstrumentIds).Select<long, string>(x => x.ToString()).ToList<string>());
      return new Message[1]
      {
        report
      };
    }
  }
}
