/*
 * Wraps the id of a removed external link in a single ExternalLinkRemoveMessage.
 */
using com.TalnoNor.Trading.message;
using FieldModel;

namespace App.Decoders
{
  internal class SimpleStatusDecoder : IMessageConverter
  {
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      App.Alerts.ExternalLinkRemoveMessage status = new App.Alerts.ExternalLinkRemoveMessage();
      status.RemovedLinkId = fieldSet.GetLong(fields.Id);
      return new Message[1]
      {
        status
      };
    }
  }
}
