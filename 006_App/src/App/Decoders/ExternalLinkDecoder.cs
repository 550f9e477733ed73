using com.TalnoNor.Trading.message;
using FieldModel;

namespace App.Decoders
{
  internal class ExternalLinkDecoder : IMessageConverter
  {
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      ProtocolFields fields = ProtocolFields.Instance;
      Messages2.ExternalLinkMessage link = new Messages2.ExternalLinkMessage();
      link.SetId(fieldSet.GetLong(fields.Id));
      link.SetName(fieldSet.GetString(fields.Name));
      link.SetUrl(fieldSet.GetString(fields.FieldExternalLinkUrl));
      link.SetUseInternalBrowser(fieldSet.GetBool(fields.FieldExternalLinkClientUseInternalBrowser));
      // The resource type is a raw int cast to ExternalLinkType; values outside the enum are
      // passed through unchanged.
      link.SetResourceType((CommonLib.ExternalLinks.ExternalLinkType) fieldSet.GetInt(fields.FieldExternalResource));
      link.SetParameters(fieldSet.GetString(fields.FieldExternalLinkParameters));
      return new Message[1]
      {
        link
      };
    }
  }
}
