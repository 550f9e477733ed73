/*
 * Builds one quote snapshot for a route and tradable instrument. Any price or volume missing from
 * the field set becomes NaN.
 */
using com.TalnoNor.Trading.message;
using com.TalnoNor.Trading.util;
using FieldModel;

namespace App.Decoders
{
  internal class QuoteSnapshotDecoder : IMessageConverter
  {
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ReferenceModels.ClientNumberHandler quote = new ReferenceModels.ClientNumberHandler();
      ProtocolFields fields = ProtocolFields.Instance;
      quote.SetRouteId(fieldSet.GetInt(fields.RouteId));
      quote.SetTradableId(fieldSet.GetLong(fields.TradableInstrumentId).ToString());
      // The null-coalescing default turns a missing bid into double.NaN; every setter below
      // follows the same pattern.
      quote.SetBid(fieldSet.GetNullableDouble(fields.Bid) ?? double.NaN);
      quote.SetBidVolume(fieldSet.GetNullableDouble(fields.BidVolume) ?? double.NaN);
      quote.SetAsk(fieldSet.GetNullableDouble(fields.Ask) ?? double.NaN);
      quote.SetAskVolume(fieldSet.GetNullableDouble(fields.AskVolume) ?? double.NaN);
      quote.SetLastPrice(fieldSet.GetNullableDouble(fields.LastPrice) ?? double.NaN);
      quote.SetLastSize(fieldSet.GetNullableDouble(fields.LastSize) ?? double.NaN);
      quote.SetHigh(fieldSet.GetNullableDouble(fields.High) ?? double.NaN);
      quote.SetLow(fieldSet.GetNullableDouble(fields.Low) ?? double.NaN);
      quote.SetVolume(fieldSet.GetNullableDouble(fields.Volume) ?? double.NaN);
      quote.SetClosePrice(fieldSet.GetNullableDouble(fields.ClosePrice) ?? double.NaN);
      // The timestamp is the server time at the moment of decoding, not a value read from the
      // field set.
      quote.SetTime(Utils.ServerTime);
      return new Message[1]
      {
        quote
      };
    }
  }
}
