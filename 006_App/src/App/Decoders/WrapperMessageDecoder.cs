/*
 * Wraps the whole field set in a single SerializableMessage.
 */
using com.TalnoNor.Trading.message;
using FieldModel;

namespace App.Decoders
{
  internal class WrapperMessageDecoder : IMessageConverter
  {
    public Message[] ConvertFields(FieldSet fieldSet)
    {
      return new Message[1]{ new TalnoNor.Messages.SerializableMessage(fieldSet) };
    }
  }
}
