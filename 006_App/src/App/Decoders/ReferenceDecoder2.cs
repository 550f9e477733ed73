/*
 * Wraps the whole field set in a single HistoricalBarsRequest.
 */
using com.TalnoNor.Trading.message;
using FieldModel;
using Gateway;

namespace App.Decoders
{
  internal class ReferenceDecoder2 : IMessageConverter
  {
    private IRouteDirectory routeDirectory;

    public ReferenceDecoder2(IRouteDirectory parentDecoder)
    {
      this.routeDirectory = parentDecoder;
    }

    public Message[] ConvertFields(FieldSet fieldSet)
    {
      return new Message[1]
      {
        new TalnoNor.Messages.HistoricalBarsRequest(fieldSet)
      };
    }
  }
}
