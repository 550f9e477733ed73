/*
 * Builds one daily-bar message for a tradable instrument from the field set. Most price and size
 * values are read as nullable values. The last-trade time is set only when its field is present.
 * The venue is turned into a name through the route directory, using the route id already stored
 * on the message.
 */
using com.TalnoNor.Trading.message;
using FieldModel;
using Gateway;

namespace App.Decoders
{
  internal class InstrumentDayBarDecoder : IMessageConverter
  {
    private IRouteDirectory routeDirectory;

    internal InstrumentDayBarDecoder(IRouteDirectory parentDecoder)
    {
      this.routeDirectory = parentDecoder;
    }

    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      com.TalnoNor.Trading.message.InstrumentDayBarMessage dayBarMessage = new com.TalnoNor.Trading.message.InstrumentDayBarMessage();
      // The numeric tradable id is stored as its decimal string, for example 1234 becomes "1234".
      dayBarMessage.TradableId = fieldSet.GetLong(fields.TradableInstrumentId).ToString();
      dayBarMessage.QuoteRouteId = fieldSet.GetInt(fields.RouteId);
      dayBarMessage.Open = fieldSet.GetNullableDouble(fields.Open);
      dayBarMessage.High = fieldSet.GetNullableDouble(fields.High);
      dayBarMessage.Low = fieldSet.GetNullableDouble(fields.Low);
      dayBarMessage.TodayClosePrice = fieldSet.GetNullableDouble(fields.MainClosePrice);
      dayBarMessage.PreviousClosePrice = fieldSet.GetNullableDouble(fields.ClosePrice);
      dayBarMessage.Ticks = fieldSet.GetNullableLong(fields.Ticks);
      dayBarMessage.Volume = fieldSet.GetNullableDouble(fields.Volume);
      dayBarMessage.OpenInterest = fieldSet.GetNullableLong(fields.OpenInterest);
      dayBarMessage.SettlementPrice = fieldSet.GetNullableDouble(fields.SettlementPrice);
      dayBarMessage.PrevSettlementPrice = fieldSet.GetNullableDouble(fields.PrevSettlementPrice);
      dayBarMessage.LastPrice = fieldSet.GetNullableDouble(fields.LastPrice);
      dayBarMessage.LastSize = fieldSet.GetNullableDouble(fields.LastSize);
      // When the field is absent, LastTime is not assigned and keeps the message's initial value.
      if (fieldSet.HasField(fields.LastTradeDate))
        dayBarMessage.LastTime = fieldSet.GetDateTime(fields.LastTradeDate);
      dayBarMessage.FiftyTwoWeekHighPrice = fieldSet.GetNullableDouble(fields.FiftyTwoWeekHighPrice);
      dayBarMessage.FiftyTwoWeekLowPrice = fieldSet.GetNullableDouble(fields.FiftyTwoWeekLowPrice);
      // The bar type arrives as a byte and is mapped to a local history type by
      // InstrumentMessage.GetLocalHistoryType.
      dayBarMessage.InstrumentBarType = com.TalnoNor.Trading.message.InstrumentMessage.GetLocalHistoryType((int) fieldSet.GetByte(fields.InstrumentBarType));
      dayBarMessage.ReferencePrice = fieldSet.GetNullableDouble(fields.ReferencePrice);
      // Reads QuoteRouteId from the message, so it must be assigned before this line. Without a
      // venue field, LastVenue is null.
      dayBarMessage.LastVenue = fieldSet.HasField(fields.FieldVenue) ?  routeDirectory.GetRouteName(dayBarMessage.QuoteRouteId, fieldSet.GetShort(fields.FieldVenue)) : null;
      return new Message[1]{ dayBarMessage };
    }
  }
}
