/*
 * Copies a link's id, title, URL, browser flag, resource type and parameters from the field set
 * into a single ExternalLinkMessage.
 */
using com.TalnoNor.Trading.message;
using FieldModel;

namespace App.Decoders
{
  internal class ExternalLinkDecoder : IMessageConverter
  {
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      App.Alerts.ExternalLinkMessage link = new App.Alerts.ExternalLinkMessage();
      link.LinkId = fieldSet.GetLong(fields.Id);
      link.Title = fieldSet.GetString(fields.Name);
      link.Url = fieldSet.GetString(fields.FieldExternalLinkUrl);
      link.IsEnabled = fieldSet.GetBool(fields.FieldExternalLinkClientUseInternalBrowser);
      // The int is cast straight to the enum, so a value with no named member passes through
      // unchanged.
      link.LinkType = (CommonLib.ExternalLinks.ExternalLinkType) fieldSet.GetInt(fields.FieldExternalResource);
      link.Target = fieldSet.GetString(fields.FieldExternalLinkParameters);
      return new Message[1]
      {
        link
      };
    }
  }
}
